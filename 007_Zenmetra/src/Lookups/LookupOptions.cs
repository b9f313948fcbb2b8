/*
 * Supplies four image combo box item lists; each is built by ItemSourceFactory the first time its
 * property is read, then kept in a static field, so later reads return that same collection and
 * any edit to it is seen by every user.
 */
using System.Collections.ObjectModel;
using ComboBoxSources;
using Zenmetra.ViewModels;

namespace Lookups
{
    internal static class LookupOptions
    {
        /// <summary>
        /// Backing caches for the properties below; each stays null until its property is first
        /// read.
        /// </summary>
        private static ObservableCollection<ImageComboBoxItem> memoFlags;
        private static ObservableCollection<ImageComboBoxItem> printStatus;
        private static ObservableCollection<ImageComboBoxItem> shippingStatus;
        private static ObservableCollection<ImageComboBoxItem> colors;

        public static ObservableCollection<ImageComboBoxItem> MemoFlags
        {
            get
            {
                // The factory runs only while the field is null, so a null result would make the
                // next read call it again.
                if (memoFlags == null)
                    memoFlags = ItemSourceFactory.FlagItems();
                return memoFlags;
            }
        }

        public static ObservableCollection<ImageComboBoxItem> PrintStatus
        {
            get
            {
                if (printStatus == null)
                    printStatus = ItemSourceFactory.PrintMarkItems();
                return printStatus;
            }
        }

        public static ObservableCollection<ImageComboBoxItem> ShippingStatus
        {
            get
            {
                if (shippingStatus == null)
                    shippingStatus = ItemSourceFactory.DeliveryMarkItems();
                return shippingStatus;
            }
        }

        public static ObservableCollection<ImageComboBoxItem> Colors
        {
            get
            {
                if (colors == null)
                    colors = ItemSourceFactory.ColorMarkItems();
                return colors;
            }
        }
    }
}
