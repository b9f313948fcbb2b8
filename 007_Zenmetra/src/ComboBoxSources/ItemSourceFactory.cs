/*
 * Builds combo-box item lists for several kinds of marks, where each item pairs an enum value with
 * a display text and an image path, and reads selected values back out of items. Each public list
 * builder creates an empty collection and hands it to AddMarkColorList with an array of image
 * names and the values of one enum, and that method walks the two in step. FindItemByValue maps a
 * stored value back to its item. The read helpers turn a selected item, or the lack of one, into a
 * value, with a fallback when nothing is chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Zenmetra.ViewModels;

namespace ComboBoxSources
{
    internal static class ItemSourceFactory
    {
        /// <summary>
        /// 颜色标记列表
        /// </summary>
        public static ObservableCollection<ImageComboBoxItem> ColorMarkItems()
        {
            ObservableCollection<ImageComboBoxItem> marks = new ObservableCollection<ImageComboBoxItem>();
            // Color marks get no name helper, so their items carry an empty display text and show
            // only the image.
            AddMarkColorList(marks, ColorList, Enum.GetValues(typeof(ColorMarks)), null);
            return marks;
        }
        private static readonly object[] ColorList =
        {
            Resources2.ResourceLookup.GetString2(1210),
            Resources2.ResourceLookup.GetString2(1190),
            Resources2.ResourceLookup.GetString2(1230),
            Resources2.ResourceLookup.GetString2(1220),
            Resources2.ResourceLookup.GetString2(1240),
            Resources2.ResourceLookup.GetString2(1200),
            Resources2.ResourceLookup.GetString2(1250)
        };
        /// <summary>
        /// 标记列表
        /// </summary>
        public static ObservableCollection<ImageComboBoxItem> FlagItems()
        {
            ObservableCollection<ImageComboBoxItem> marks = new ObservableCollection<ImageComboBoxItem>();
            AddMarkColorList(marks, FlagList, Enum.GetValues(typeof(Flags)), new FlagsHelper());
            return marks;
        }
        private static readonly object[] FlagList =
        {
            Resources2.ResourceLookup.GetString2(1270),
            Resources2.ResourceLookup.GetString2(1292),
            Resources2.ResourceLookup.GetString2(1314),
            Resources2.ResourceLookup.GetString2(1336),
            Resources2.ResourceLookup.GetString2(1358),
            Resources2.ResourceLookup.GetString2(1380)
        };
        /// <summary>
        /// 打印标记列表
        /// </summary>
        public static ObservableCollection<ImageComboBoxItem> PrintMarkItems()
        {
            ObservableCollection<ImageComboBoxItem> marks = new ObservableCollection<ImageComboBoxItem>();
            AddMarkColorList(marks, PrintMarkList, Enum.GetValues(typeof(PrintMarks)), new PrintMarksHelper());
            return marks;
        }
        private static readonly object[] PrintMarkList =
        {
            Resources2.ResourceLookup.GetString2(1190),
            Resources2.ResourceLookup.GetString2(1200),
            Resources2.ResourceLookup.GetString2(1210),
            Resources2.ResourceLookup.GetString2(1220),
            Resources2.ResourceLookup.GetString2(1230),
            Resources2.ResourceLookup.GetString2(1240),
            Resources2.ResourceLookup.GetString2(1250),
            Resources2.ResourceLookup.GetString2(1260)
        };

        /// <summary>
        /// 物流标记列表
        /// </summary>
        public static ObservableCollection<ImageComboBoxItem> DeliveryMarkItems()
        {
            ObservableCollection<ImageComboBoxItem> marks = new ObservableCollection<ImageComboBoxItem>();
            // Image names come from PrintMarkList, so DeliveryMarks must have no more values than
            // that array's eight entries.
            AddMarkColorList(marks, PrintMarkList, Enum.GetValues(typeof(DeliveryMarks)), new DeliveryMarksHelper());
            return marks;
        }


        /// <summary>
        /// An item counts as a match only when its value is actually of type State and equals
        /// state. When nothing matches, the first item is returned. Null comes back only for a null
        /// or empty list.
        /// </summary>
        public static ImageComboBoxItem FindItemByValue<State>(IList<ImageComboBoxItem> source, State state)
        {
            if (source != null && source.Count > 0)
            {
                foreach (var x in source)
                {
                    if (x.ItemValue is State && EqualityComparer<State>.Default.Equals((State)x.ItemValue, state))
                    {
                        return x;
                    }
                }
                return source[0];
            }
            return null;
        }

        public static T ReadItemValue<T>(object item)
        {
            // No selection means a null item, or an item whose ItemValue is the same object as the
            // empty-string literal.
            if (item == null || ((ValueTextItem)item).ItemValue == (object)"")
            {
                Type itemType = typeof(T);
                // Integer types get -1 (255 for a byte) as the "nothing chosen" value; other
                // types get their default.
                if (itemType == typeof(Byte) || itemType == typeof(Int32) || itemType == typeof(Int16) || itemType == typeof(long))
                {
                    // Convert.ChangeType(-1, typeof(byte)) would overflow, so a byte takes a
                    // separate unchecked cast that wraps -1 to 255.
                    return itemType == typeof(Byte) ? (T)(object)unchecked((byte)-1) : (T)Convert.ChangeType(-1, itemType);
                }
                return default(T);
            }
            else
            {
                // The cast throws InvalidCastException unless the stored value is exactly T; for
                // example, a boxed int does not unbox as long.
                return (T)((ValueTextItem)item).ItemValue;
            }
        }

        /// <summary>
        /// Untyped counterpart of ReadItemValue: it returns the stored value as is, or a boxed int
        /// -1 when there is no item or its value is the empty-string object.
        /// </summary>
        public static object ReadNonEmptyItemValue(object item)
        {
            if (item != null && GetItemValue(item) != (object)"")
            {
                return GetItemValue(item);
            }
            return -1;
        }

        internal static object GetItemValue(object item)
        {
            return ((ValueTextItem)item).ItemValue;
        }

        /// <summary>
        /// Pairs values with nameList by position, so the nth value gets the path "image/mark_" +
        /// nameList[n] + ".png". A helper, when given, supplies the display text from the int
        /// value. Both lists are dynamic, so mismatched lengths surface only at run time as an
        /// index error.
        /// </summary>
        private static void AddMarkColorList(ObservableCollection<ImageComboBoxItem> source, dynamic nameList, dynamic values, IEnumNameHelper helper, bool isClear = false)
        {
            if (isClear)
                source.Clear();

            int index = 0;
            // Each enum value is unboxed straight to int, which only works when the enum's
            // underlying type is int.
            foreach (int item in values)
            {
                string name = "image/mark_" + (string)nameList[index++] + ".png";
                if (helper == null)
                {
                    source.Add(new ImageComboBoxItem("", item, name));
                }
                else
                {
                    source.Add(new ImageComboBoxItem(helper.GetName(item), item, name));
                }            
            }
        }
    }
}
