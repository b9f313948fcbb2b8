/*
 * Extension methods for a DevExpress GridControl that work with two separate kinds of selection.
 * One is the grid's own highlighted rows, read through SelectedItems and SelectedItem. The other
 * is the IsSelected check flag carried by each row object that implements ISelectable. Some
 * methods copy or flip the highlight onto the flag, and others set or read the flag by walking the
 * visible rows through their row handles. Every method returns early or does nothing when the grid
 * or its DataContext is null, so a grid that is not yet bound is left untouched.
 */
namespace Zenmetra
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using DevExpress.Xpf.Grid;
    using Zenmetra.Models;
    using System.Collections.Generic;
    using System.Linq;

    public static class GridControlExtensions
    {
        /// <summary>
        /// 选中所有
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Ext_SelectAll(this GridControl gc)
        {
            // Besides the null checks, the grid must have an enumerable ItemsSource, otherwise
            // nothing is changed.
            if (gc == null || gc.DataContext == null
                || (gc.ItemsSource is IEnumerable) == false)
            {
                return;
            }

            // Walks by visible index, so only rows the grid currently shows are affected. Each
            // visible index is turned into a row handle, and negative handles are skipped. A row
            // is flagged only when its handle is zero or above and its object implements
            // ISelectable.
            int rowCount = gc.VisibleRowCount;

            for (int i = 0; i < rowCount; i++)
            {
                int rowHandle = gc.GetRowHandleByVisibleIndex(i);
                if (rowHandle >= 0 && gc.GetRow(rowHandle) is ISelectable)
                {
                    ISelectable item = gc.GetRow(rowHandle) as ISelectable;
                    item.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// 取消选中所有
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Ext_UnSelectAll(this GridControl gc)
        {
            if (gc == null || gc.DataContext == null
                || (gc.ItemsSource is IEnumerable) == false)
            {
                return;
            }

            // Same walk as Ext_SelectAll but clears the flag instead of setting it, so for visible
            // rows the two calls undo each other.
            int rowCount = gc.VisibleRowCount;

            for (int i = 0; i < rowCount; i++)
            {
                int rowHandle = gc.GetRowHandleByVisibleIndex(i);
                if (rowHandle >= 0 && gc.GetRow(rowHandle) is ISelectable)
                {
                    ISelectable item = gc.GetRow(rowHandle) as ISelectable;
                    item.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// 选择高亮行
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Ext_SelectHighlight(this GridControl gc)
        {
            if (gc != null && gc.DataContext != null)
            {
                // Copies the grid's highlight onto the check flag. Each highlighted row object
                // gets IsSelected set, while rows that are not highlighted keep whatever flag they
                // had.
                foreach (object item in gc.SelectedItems)
                {
                    ((ISelectable)item).IsSelected = true;
                }
            }
        }

        /// <summary>
        /// 按索引选择行
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Ext_SelectHighlight(this GridControl gc, Int32 index)
        {
            // The index goes straight to GetRow, so it is read as a row handle, not as a visible
            // index.
            if (gc != null && gc.DataContext != null)
            {
                ((ISelectable)gc.GetRow(index)).IsSelected = true;
            }
        }

        /// <summary>
        /// 取消选中高亮项
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Ext_UnSelectHighlight(this GridControl gc)
        {
            if (gc != null && gc.DataContext != null)
            {
                // Clears the flag only on highlighted rows, so checked rows that are not
                // highlighted stay checked.
                foreach (object item in gc.SelectedItems)
                {
                    ((ISelectable)item).IsSelected = false;
                }
            }
        }

        /// <summary>
        /// 选中与指定订单号相同的行
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Ext_UnSelectTrades(this GridControl gc, List<TradeInfo> trades)
        {
            {
                // Also returns early on a null list, because the list is searched for each row
                // below.
                if (gc == null || gc.DataContext == null
                    || trades == null)
                {
                    return;
                }

                // Runs only when the grid is bound to a sequence of TradeInfo; any other source
                // leaves the flags as they are.
                if (gc.ItemsSource is IEnumerable<TradeInfo>)
                {
                    int rowCount = gc.VisibleRowCount;

                    for (int i = 0; i < rowCount; i++)
                    {
                        int rowHandle = gc.GetRowHandleByVisibleIndex(i);
                        if (rowHandle >= 0 && gc.GetRow(rowHandle) is TradeInfo)
                        {
                            var item = gc.GetRow(rowHandle) as TradeInfo;

                            // Matches rows by TradeNo and sets their flag to true. For example,
                            // with rows numbered 1, 2 and 3 and a list holding trade 2, only the
                            // second row gets checked. Rows not in the list are left as they were,
                            // not cleared. Each row scans the whole list, so the cost grows with
                            // rows times trades.
                            if (trades.Any(r => r.TradeNo.Equals(item.TradeNo)))
                            {
                                item.IsSelected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 反选高亮行
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Ext_InvertSelectHighlight(this GridControl gc)
        {
            ISelectable row;

            if (gc != null && gc.DataContext != null)
            {
                foreach (object item in gc.SelectedItems)
                {
                    row = (ISelectable)item;
                    // Flips each highlighted row's flag. With two highlighted rows, one checked
                    // and one not, the first becomes unchecked and the second checked.
                    row.IsSelected = !row.IsSelected;
                }
            }
        }

        /// <summary>
        /// 获取所有选中高亮行
        /// </summary>
        /// <returns>
        /// 高亮行集合
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<T> Ext_GetSelectedHighlight<T>(this GridControl gc) where T : ISelectable
        {
            List<T> result = new List<T>();

            if (gc == null || gc.DataContext == null)
            {
                return result;
            }

            // Returns the highlighted rows cast to T, in the order SelectedItems gives them; their
            // IsSelected flag is not consulted.
            foreach (object item in gc.SelectedItems)
            {
                result.Add((T)item);
            }

            return result;
        }

        /// <summary>
        /// 获取所有选择项
        /// </summary>
        /// <returns>
        /// 选择项集合
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<T> Ext_GetSelectedChecked<T>(this GridControl gc, Boolean isDefReturnFirstHighlight = false) where T : ISelectable
        {
            List<T> result = new List<T>();

            if (gc == null || gc.DataContext == null)
            {
                return result;
            }

            {
                // If the source is not a sequence of T, the result stays empty even when checked
                // rows exist.
                if (gc.ItemsSource is IEnumerable<T>)
                {
                    int rowCount = gc.VisibleRowCount;

                    for (int i = 0; i < rowCount; i++)
                    {
                        int rowHandle = gc.GetRowHandleByVisibleIndex(i);
                        if (rowHandle >= 0 && gc.GetRow(rowHandle) is ISelectable)
                        {
                            var item = gc.GetRow(rowHandle) as ISelectable;

                            if (item.IsSelected == true)
                            {
                                result.Add((T)item);
                            }
                        }
                    }

                    // The fallback applies only when no visible row is checked. It adds the
                    // highlighted item, which is default(T) when nothing is highlighted, so for
                    // reference types the list can then hold a single null entry.
                    if (isDefReturnFirstHighlight && result.Count == 0)
                    {
                        result.Add(Ext_GetSelectedHighlightItem<T>(gc));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 获取高亮项
        /// </summary>
        /// <returns>
        /// 选择项
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Ext_GetSelectedHighlightItem<T>(this GridControl gc) where T : ISelectable
        {
            // Reads SelectedItem, the grid's highlighted item, not the check flag, and returns
            // default(T) when there is none.
            if (gc == null || gc.DataContext == null || gc.SelectedItem == null)
            {
                return default(T);
            }

            return (T)gc.SelectedItem;
        }

        /// <summary>
        /// 获取第一个选择项
        /// </summary>
        /// <returns>
        /// 选择项
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Ext_GetSelectedCheckedItem<T>(this GridControl gc, Boolean isDefReturnFirstHighlight = false) where T : ISelectable
        {
            T result = default(T);

            if (gc == null || gc.DataContext == null)
            {
                return result;
            }

            {
                if (gc.ItemsSource is IEnumerable<T>)
                {
                    int rowCount = gc.VisibleRowCount;

                    // Same visible-row walk as Ext_GetSelectedChecked, but it stops at the first
                    // checked row, so the result is the topmost checked visible row.
                    for (int i = 0; i < rowCount; i++)
                    {
                        int rowHandle = gc.GetRowHandleByVisibleIndex(i);
                        if (rowHandle >= 0 && gc.GetRow(rowHandle) is ISelectable)
                        {
                            var item = gc.GetRow(rowHandle) as ISelectable;

                            if (item.IsSelected == true)
                            {
                                result = (T)item;
                                break;
                            }
                        }
                    }

                    // A result equal to default(T) means no checked row was found. Only then, and
                    // only if the caller asked for it, is the highlighted item used instead.
                    if (isDefReturnFirstHighlight && EqualityComparer<T>.Default.Equals(result, default(T)))
                    {
                        result = Ext_GetSelectedHighlightItem<T>(gc);
                    }
                }
            }

            return result;
        }
    }
}
