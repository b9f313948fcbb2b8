/*
 * Handles a region check box: when it changes, every entry in AreaInfo whose check box content
 * contains one of that region's names is set to the region box's checked state. Each AreaType case
 * runs the same two nested loops and differs only in the name array it reads. Two refresh helpers
 * sit beside it: one passes TradeList to ApplyFilters, and one calls CheckLoginInfo,
 * RefreshTradeCount and TrackStatistic in that order.
 */
using DevExpress.Xpf.Editors;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.Models;
using Zenmetra.ViewModels.NavigationEvents;

namespace TradeManagement
{
    // 页面数据参数
    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        /// <summary>
        /// 当地区复选框选中时执行
        /// </summary>
        private void SyncAreaCheckStates(CheckEdit c)
        {
            bool @checked = default;
            AreaType areaType = default;
            // A check box without a tag is not a region box, so it returns early and leaves every
            // area entry unchanged.
            if (GetElementTag(c) == null) return;
            // IsChecked is nullable, so Value throws InvalidOperationException when the box is in
            // the indeterminate state. Region boxes must therefore be two-state.
            @checked = c.IsChecked.Value;
            // The tag is read a second time and cast to AreaType to pick which name array to match
            // against.
            areaType = (AreaType)GetElementTag(c);
            switch (areaType)
            {
                case AreaType.华南:
                    // Each entry is tested against the names in turn, and the inner break stops at
                    // the first match. For example, if an entry's content contains two names from
                    // m_HuaNan, it is still set only once. Entries that match no name keep
                    // whatever state they had.
                    foreach (var codeInfo in AreaInfo)
                        foreach (var name in (string[])m_HuaNan)
                            if (ContainsText(GetCheckBoxContent(codeInfo), name))
                            {
                                // The entry is given the region box's own state, so checking the
                                // region checks all matching entries and unchecking it clears them
                                // all.
                                SetCheckBoxChecked(codeInfo, @checked);
                                break;
                            }
                    break;
                case AreaType.华东:
                    foreach (var codeInfo in AreaInfo)
                        foreach (var name in (string[])m_HuaDong)
                            if (ContainsText(GetCheckBoxContent(codeInfo), name))
                            {
                                SetCheckBoxChecked(codeInfo, @checked);
                                break;
                            }
                    break;
                case AreaType.东北:
                    foreach (var codeInfo in AreaInfo)
                        foreach (var name in (string[])m_DongBei)
                            if (ContainsText(GetCheckBoxContent(codeInfo), name))
                            {
                                SetCheckBoxChecked(codeInfo, @checked);
                                break;
                            }
                    break;
                case AreaType.华中:
                    foreach (var codeInfo in AreaInfo)
                        foreach (var name in (string[])m_HuaZhong)
                            if (ContainsText(GetCheckBoxContent(codeInfo), name))
                            {
                                SetCheckBoxChecked(codeInfo, @checked);
                                break;
                            }
                    break;
                case AreaType.华北:
                    foreach (var codeInfo in AreaInfo)
                        foreach (var name in (string[])m_HuaBei)
                            if (ContainsText(GetCheckBoxContent(codeInfo), name))
                            {
                                SetCheckBoxChecked(codeInfo, @checked);
                                break;
                            }
                    break;
                case AreaType.西北:
                    foreach (var codeInfo in AreaInfo)
                        foreach (var name in (string[])m_XiBei)
                            if (ContainsText(GetCheckBoxContent(codeInfo), name))
                            {
                                SetCheckBoxChecked(codeInfo, @checked);
                                break;
                            }
                    break;
                case AreaType.西南:
                    foreach (var codeInfo in AreaInfo)
                        foreach (var name in (string[])m_XiNan)
                            if (ContainsText(GetCheckBoxContent(codeInfo), name))
                            {
                                SetCheckBoxChecked(codeInfo, @checked);
                                break;
                            }
                    break;
                // This case is the only one whose array name differs from its AreaType: 江浙沪 reads
                // m_ChangJiang.
                case AreaType.江浙沪:
                    foreach (var codeInfo in AreaInfo)
                        foreach (var name in (string[])m_ChangJiang)
                            if (ContainsText(GetCheckBoxContent(codeInfo), name))
                            {
                                SetCheckBoxChecked(codeInfo, @checked);
                                break;
                            }
                    break;
                case AreaType.港澳台:
                    foreach (var codeInfo in AreaInfo)
                        foreach (var name in (string[])m_GangAoTai)
                            if (ContainsText(GetCheckBoxContent(codeInfo), name))
                            {
                                SetCheckBoxChecked(codeInfo, @checked);
                                break;
                            }
                    break;
                // Any AreaType value without a case of its own changes no entries.
                default:
                    break;
            }
        }

        /// <summary>
        /// 刷新订单列表
        /// </summary>
        private void RefreshTradeView() => ApplyFilters(TradeList);
        /// <summary>
        /// 刷新订单统计
        /// </summary>
        private void RefreshTradeStatistics()
        {
            // The login check runs before the count is refreshed. The refresh is then recorded
            // under StatisticEnums.刷新, but only after RefreshTradeCount has returned.
            CheckLoginInfo();
            RefreshTradeCount();
            TrackStatistic(StatisticEnums.刷新);
        }
    }
}
