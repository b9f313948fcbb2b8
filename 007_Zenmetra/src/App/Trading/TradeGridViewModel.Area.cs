/*
 * Runs the region filter popup of the trade grid. ApplyAreaCheckState ticks or unticks every entry
 * in AreaInfo whose content matches one of the strings held for the chosen region.
 * BuildAreaFilters turns the checked entries and the 县/乡/村/镇 flags into the two filter lists,
 * reruns FilterTrades over TradeList, sets AreaFilterIsChecked and closes the popup.
 * ToggleAreaFilter opens and closes it. ReloadTradeData calls RefreshLoginState before
 * RefreshTradeCount.
 */
using System.Collections.Generic;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.UI.Interactivity;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;
namespace App.Trading
{
    internal partial class TradeGridViewModel : Zenmetra.ViewModels.ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor
    {
        #region 方法
        /// <summary>
        /// 按区域勾选
        /// </summary>
        /// <param name="c"></param>
        void ApplyAreaCheckState(DevExpress.Xpf.Editors.CheckEdit c)
        {
            //是否选中，
            bool isCheck;
            string model;
            // A check box with no tag returns at once and no entry changes. The tag is read again
            // below and cast straight to AreaType, so any non-null tag must be an AreaType.
            if (GetTag(c) == null)
            {
                return;
            }
            // IsChecked is a nullable bool, so a check box left in the indeterminate (null) state
            // makes .Value throw here; only two-state check boxes work with this method.
            isCheck = c.IsChecked.Value;
            //区域
            AreaType areaenum = (AreaType)GetTag(c);
            // Every case runs the same scan and differs only in which array it reads. An AreaType
            // value with no case falls through and changes nothing.
            switch (areaenum)
            {
                case AreaType.华中:
                    // For each entry, the region's strings are tried in order. At the first one
                    // StringContains accepts, the entry is set to isCheck and the scan stops, so
                    // each entry is set at most once. Entries that match none keep their current
                    // state, so unticking a region clears only its own entries.
                    foreach (var data in AreaInfo)
                    {
                        // The region field is cast to string[], so it must hold a string array or
                        // the cast throws.
                        var strs = (string[])华中;
                        var j = 0;
                        while (j < strs.Length)
                        {
                            model = strs[j];
                            if (StringOperations.TextHelpers.StringContains(TradeManagement.TradeListViewModel.GetCheckBoxContent(data), model))
                            {
                                TradeManagement.TradeListViewModel.SetCheckBoxChecked(data, isCheck);
                                // Leaves only the inner while loop; the foreach goes on to the
                                // next entry.
                                break;
                            }
                            j++;
                        }
                    }
                    break;
                case AreaType.东北:
                    // Same scan as above, using the 东北 array.
                    foreach (var data in AreaInfo)
                    {
                        var strs = (string[])东北;
                        var j = 0;
                        while (j < strs.Length)
                        {
                            model = strs[j];
                            if (StringOperations.TextHelpers.StringContains(TradeManagement.TradeListViewModel.GetCheckBoxContent(data), model))
                            {
                                TradeManagement.TradeListViewModel.SetCheckBoxChecked(data, isCheck);
                                break;
                            }
                            j++;
                        }
                    }
                    break;
                case AreaType.西北:
                    // Same scan, using the 西北 array.
                    foreach (var data in AreaInfo)
                    {
                        var strs = (string[])西北;
                        var j = 0;
                        while (j < strs.Length)
                        {
                            model = strs[j];
                            if (StringOperations.TextHelpers.StringContains(TradeManagement.TradeListViewModel.GetCheckBoxContent(data), model))
                            {
                                TradeManagement.TradeListViewModel.SetCheckBoxChecked(data, isCheck);
                                break;
                            }
                            j++;
                        }
                    }
                    break;
                case AreaType.华北:
                    // Same scan, using the 华北 array.
                    foreach (var data in AreaInfo)
                    {
                        var strs = (string[])华北;
                        var j = 0;
                        while (j < strs.Length)
                        {
                            model = strs[j];
                            if (StringOperations.TextHelpers.StringContains(TradeManagement.TradeListViewModel.GetCheckBoxContent(data), model))
                            {
                                TradeManagement.TradeListViewModel.SetCheckBoxChecked(data, isCheck);
                                break;
                            }
                            j++;
                        }
                    }
                    break;
                case AreaType.江浙沪:
                    // Same scan, using the 江浙沪 array.
                    foreach (var data in AreaInfo)
                    {
                        var strs = (string[])江浙沪;
                        var j = 0;
                        while (j < strs.Length)
                        {
                            model = strs[j];
                            if (StringOperations.TextHelpers.StringContains(TradeManagement.TradeListViewModel.GetCheckBoxContent(data), model))
                            {
                                TradeManagement.TradeListViewModel.SetCheckBoxChecked(data, isCheck);
                                break;
                            }
                            j++;
                        }
                    }
                    break;
                case AreaType.华南:
                    // Same scan, using the 华南 array.
                    foreach (var data in AreaInfo)
                    {
                        var strs = (string[])华南;
                        var j = 0;
                        while (j < strs.Length)
                        {
                            model = strs[j];
                            if (StringOperations.TextHelpers.StringContains(TradeManagement.TradeListViewModel.GetCheckBoxContent(data), model))
                            {
                                TradeManagement.TradeListViewModel.SetCheckBoxChecked(data, isCheck);
                                break;
                            }
                            j++;
                        }
                    }
                    break;
                case AreaType.西南:
                    // Same scan, using the 西南 array.
                    foreach (var data in AreaInfo)
                    {
                        var strs = (string[])西南;
                        var j = 0;
                        while (j < strs.Length)
                        {
                            model = strs[j];
                            if (StringOperations.TextHelpers.StringContains(TradeManagement.TradeListViewModel.GetCheckBoxContent(data), model))
                            {
                                TradeManagement.TradeListViewModel.SetCheckBoxChecked(data, isCheck);
                                break;
                            }
                            j++;
                        }
                    }
                    break;
                case AreaType.港澳台:
                    // Same scan, using the 港澳台 array.
                    foreach (var data in AreaInfo)
                    {
                        var strs = (string[])港澳台;
                        var j = 0;
                        while (j < strs.Length)
                        {
                            model = strs[j];
                            if (StringOperations.TextHelpers.StringContains(TradeManagement.TradeListViewModel.GetCheckBoxContent(data), model))
                            {
                                TradeManagement.TradeListViewModel.SetCheckBoxChecked(data, isCheck);
                                break;
                            }
                            j++;
                        }
                    }
                    break;
                case AreaType.华东:
                    // Same scan, using the 华东 array.
                    foreach (var data in AreaInfo)
                    {
                        var strs = (string[])华东;
                        var j = 0;
                        while (j < strs.Length)
                        {
                            model = strs[j];
                            if (StringOperations.TextHelpers.StringContains(TradeManagement.TradeListViewModel.GetCheckBoxContent(data), model))
                            {
                                TradeManagement.TradeListViewModel.SetCheckBoxChecked(data, isCheck);
                                break;
                            }
                            j++;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// 刷新列表
        /// </summary>
        void RefreshTradeList()
        {
            // Filters the whole TradeList. BuildAreaFilters calls this only after it has rebuilt
            // both selection lists, so the filter works from the current choices.
            FilterTrades(TradeList);
        }
        /// <summary>
        /// 更新
        /// </summary>
        void ReloadTradeData()
        {
            // RefreshLoginState may return without doing anything, but RefreshTradeCount still
            // runs either way.
            RefreshLoginState();
            RefreshTradeCount();
        }
        // Rebuilt from its name and callers (as the trade list page's CheckLoginInfo): with a shop and a menu item selected, the list reloads on a task.
        void RefreshLoginState()
        {
            // Either lookup coming back null (no shop selected, or no left navigation item) ends
            // the method before any task starts.
            if (WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(Dashboard.MainWindowViewModel.GetShopsBinding(GetMainWindow())) == null || TradeManagement.TradeListViewModel.GetSelectedLeftNavItem(GetMainWindow()) == null)
                return;
            // ReloadTradeList is not called directly here. It is passed as an Action to StartTask
            // together with the factory from GetTaskFactory.
            TradeManagement.TradeListViewModel.StartTask(Orders.TradeFieldAccessors.GetTaskFactory(), new System.Action(ReloadTradeList));
        }
        /// <summary>
        /// 显示提示
        /// </summary>
        void ShowNotice()
        {
            // Both texts come from GetLocalizedText by numeric key and go to the main window's
            // confirm dialog.
            Dashboard.MainWindowViewModel.ShowConfirmDialog(GetLocalizedText(247042), GetLocalizedText(732));
        }
        /// <summary>
        /// 区域筛选窗口状态
        /// </summary>
        void ToggleAreaFilter()
        {
            // Plain toggle. BuildAreaFilters also sets this to false once the filters are applied.
            AreaFilterIsOpen = !AreaFilterIsOpen;
        }
        /// <summary>
        /// 区域确定
        /// </summary>
        void BuildAreaFilters()
        {
            List<CheckBoxData> list;
            // The loop walks a copy of AreaInfo, so later changes to AreaInfo itself do not alter
            // this pass.
            list = new List<CheckBoxData>();
            list.AddRange(AreaInfo);
            // The list is cleared first, so each confirm rebuilds the selection from scratch and
            // entries from earlier runs are neither repeated nor kept.
            ClearStringList(SelectedStateNameFilters);
            foreach (var t in list)
            {
                if (GetCheckBoxChecked(t))
                {
                    // The entry's content is cast to string, so every entry in AreaInfo is
                    // expected to carry string content.
                    SelectedStateNameFilters.Add((string)TradeManagement.TradeListViewModel.GetCheckBoxContent(t));
                }
            }
            ClearStringList(SelectedXianXiangCunFilters);
            // Each of the four flags adds one localized label, always in the order 县, 乡, 村, 镇. For
            // example, with only 乡 and 镇 set, the list ends up holding two labels.
            if (县IsChecked)
            {
                SelectedXianXiangCunFilters.Add((string)GetLocalizedText(19488));
            }
            if (乡IsChecked)
            {
                SelectedXianXiangCunFilters.Add((string)GetLocalizedText(247060));
            }
            if (村IsChecked)
            {
                SelectedXianXiangCunFilters.Add((string)GetLocalizedText(247066));
            }
            if (镇IsChecked)
            {
                SelectedXianXiangCunFilters.Add((string)GetLocalizedText(247072));
            }
            // This refresh runs before AreaFilterIsChecked is updated and before the popup closes.
            RefreshTradeList();
            // With two areas ticked and no flags set, the count is 2 and the filter shows as
            // active. With nothing ticked and no flags set, both counts are 0 and it shows as
            // inactive.
            if (SelectedStateNameFilters.Count > 0 || SelectedXianXiangCunFilters.Count > 0)
            {
                AreaFilterIsChecked = true;
            }
            else
            {
                AreaFilterIsChecked = false;
            }
            // The popup closes whatever the result, including when no filter was chosen.
            AreaFilterIsOpen = false;
        }
        #endregion
    }
}
