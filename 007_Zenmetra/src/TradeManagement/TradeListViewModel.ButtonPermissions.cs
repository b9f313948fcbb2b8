/*
 * Maps the id of a selected left navigation item to the set of toolbar buttons shown in the trade
 * list. ToggleVisibilityBasedOnTag reads the id through GetNavItemId and clears the checked filter
 * items. It then collapses every button it manages and disables the clear bill number action. A
 * switch on the id then turns on only the buttons for that id's group. Because each call starts
 * again from the all-collapsed state, the result depends only on the current id and not on any
 * earlier selection.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        #region 按钮权限
        /// <summary>
        ///  根据Tag切换待处理按钮可见状态。
        /// </summary>
        /// <param name="c"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ToggleVisibilityBasedOnTag(MainLeftNavItem c)
        {
            // The switch below compares this id against fixed integer cases, so an item whose id
            // matches no case falls through to default.
            var tag = GetNavItemId(c);
            // This runs before the switch and for every tag, including unknown ones, so switching
            // navigation items always resets the checked filters.
            ClearValueItems(CheckedFilterList);

            // Every managed button is collapsed first so the switch only has to turn buttons on;
            // without this reset, buttons shown for the previous tag would stay visible after
            // moving to a tag that does not list them.
            ThinkNoVisibility = Visibility.Collapsed;
            NoPayVisibility = Visibility.Collapsed;
            SendMsgVisibility = Visibility.Collapsed;

            ImportDlyBillNoVisibility = Visibility.Collapsed;
            DropDlyBillNoVisibility = Visibility.Collapsed;
            DlyMsgVisibility = Visibility.Collapsed;
            DlyBillNoCancelVisibility = Visibility.Collapsed;
            // This is the only flag here that controls enabled state rather than visibility; it is
            // reset to false on every call and set back to true only for 700, 701 and 702.
            ClearDlyBillNoIsEnabled = false;

            MarkDeliveryVisibility = Visibility.Collapsed;
            DelayDeliveryVisibility = Visibility.Collapsed;
            DeliveryResendVisibility = Visibility.Collapsed;

            PrintVisibility = Visibility.Collapsed;

            TradeComplateVisibility = Visibility.Collapsed;
            AllPaidTradeVisibility = Visibility.Collapsed;

            MsgRechargeVisibility = Visibility.Collapsed;
            OrtherVisibility = Visibility.Collapsed;

            LogisticDetectVisibility = Visibility.Collapsed;
            SmartwlAssistantVisibility = Visibility.Collapsed;

            // Adjacent ids often share one case body, for example 100, 101 and 102 all show
            // exactly NoPay and Orther.
            switch (tag)
            {
                case 100:
                case 101:
                case 102:
                    NoPayVisibility = Visibility.Visible;
                    OrtherVisibility = Visibility.Visible;
                    break;
                // 200 shows Print and Orther, while 201 and 202 below show Print alone.
                case 200:
                    PrintVisibility = Visibility.Visible;
                    OrtherVisibility = Visibility.Visible;
                    break;
                case 201:
                case 202:
                    PrintVisibility = Visibility.Visible;
                    break;
                // 203 is the only 200-range id that adds ThinkNo, MarkDelivery and the two
                // logistics buttons, and it leaves Orther collapsed.
                case 203:
                    ThinkNoVisibility = Visibility.Visible;
                    MarkDeliveryVisibility = Visibility.Visible;
                    PrintVisibility = Visibility.Visible;

                    LogisticDetectVisibility = Visibility.Visible;
                    SmartwlAssistantVisibility = Visibility.Visible;
                    break;
                // 300 turns on every visibility flag except SendMsg, DropDlyBillNo and
                // MsgRecharge, which no case sets, and DeliveryResend.
                case 300:
                    ThinkNoVisibility = Visibility.Visible;
                    NoPayVisibility = Visibility.Visible;

                    ImportDlyBillNoVisibility = Visibility.Visible;
                    DlyMsgVisibility = Visibility.Visible;
                    DlyBillNoCancelVisibility = Visibility.Visible;

                    MarkDeliveryVisibility = Visibility.Visible;
                    DelayDeliveryVisibility = Visibility.Visible;

                    PrintVisibility = Visibility.Visible;

                    TradeComplateVisibility = Visibility.Visible;
                    AllPaidTradeVisibility = Visibility.Visible;

                    OrtherVisibility = Visibility.Visible;

                    LogisticDetectVisibility = Visibility.Visible;
                    SmartwlAssistantVisibility = Visibility.Visible;
                    break;
                // All five ids from 500 to 504 get the same buttons; unlike 300, this group adds
                // DeliveryResend but omits NoPay, DlyMsg, DelayDelivery and TradeComplate.
                case 500:
                case 501:
                case 502:
                case 503:
                case 504:
                    ThinkNoVisibility = Visibility.Visible;

                    ImportDlyBillNoVisibility = Visibility.Visible;
                    DlyBillNoCancelVisibility = Visibility.Visible;

                    MarkDeliveryVisibility = Visibility.Visible;
                    DeliveryResendVisibility = Visibility.Visible;

                    PrintVisibility = Visibility.Visible;

                    AllPaidTradeVisibility = Visibility.Visible;

                    OrtherVisibility = Visibility.Visible;

                    LogisticDetectVisibility = Visibility.Visible;
                    SmartwlAssistantVisibility = Visibility.Visible;
                    break;
                case 600:
                case 601:
                case 602:
                    ThinkNoVisibility = Visibility.Visible;

                    ImportDlyBillNoVisibility = Visibility.Visible;
                    // Within the 600 group only 601 adds DropDlyBillNo; for 600 or 602 it stays
                    // collapsed from the reset above.
                    if (tag == 601)
                    {
                        DropDlyBillNoVisibility = Visibility.Visible;
                    }
                    DlyMsgVisibility = Visibility.Visible;
                    DlyBillNoCancelVisibility = Visibility.Visible;

                    MarkDeliveryVisibility = Visibility.Visible;
                    DelayDeliveryVisibility = Visibility.Visible;
                    DeliveryResendVisibility = Visibility.Visible;

                    PrintVisibility = Visibility.Visible;

                    TradeComplateVisibility = Visibility.Visible;

                    OrtherVisibility = Visibility.Visible;

                    LogisticDetectVisibility = Visibility.Visible;
                    SmartwlAssistantVisibility = Visibility.Visible;
                    break;
                // This group has no ImportDlyBillNo or MarkDelivery button but enables the clear
                // bill number action.
                case 700:
                case 701:
                    ThinkNoVisibility = Visibility.Visible;

                    DlyMsgVisibility = Visibility.Visible;
                    DlyBillNoCancelVisibility = Visibility.Visible;
                    ClearDlyBillNoIsEnabled = true;

                    DelayDeliveryVisibility = Visibility.Visible;
                    DeliveryResendVisibility = Visibility.Visible;

                    PrintVisibility = Visibility.Visible;

                    TradeComplateVisibility = Visibility.Visible;

                    OrtherVisibility = Visibility.Visible;

                    LogisticDetectVisibility = Visibility.Visible;
                    SmartwlAssistantVisibility = Visibility.Visible;
                    break;
                // 702 keeps the same buttons as 700 and 701 except ThinkNo, LogisticDetect and
                // SmartwlAssistant, which stay collapsed.
                case 702:
                    DlyMsgVisibility = Visibility.Visible;
                    DlyBillNoCancelVisibility = Visibility.Visible;
                    ClearDlyBillNoIsEnabled = true;

                    DelayDeliveryVisibility = Visibility.Visible;
                    DeliveryResendVisibility = Visibility.Visible;

                    PrintVisibility = Visibility.Visible;

                    TradeComplateVisibility = Visibility.Visible;

                    OrtherVisibility = Visibility.Visible;
                    break;
                // Only Orther is shown for 900.
                case 900:
                    OrtherVisibility = Visibility.Visible;
                    break;
                // 1000 shows DlyBillNoCancel without ImportDlyBillNo or DlyMsg.
                case 1000:
                    ThinkNoVisibility = Visibility.Visible;

                    DlyBillNoCancelVisibility = Visibility.Visible;

                    PrintVisibility = Visibility.Visible;

                    OrtherVisibility = Visibility.Visible;

                    LogisticDetectVisibility = Visibility.Visible;
                    SmartwlAssistantVisibility = Visibility.Visible;
                    break;
                // 1100 matches 1000 minus ThinkNo and DlyBillNoCancel.
                case 1100:
                    PrintVisibility = Visibility.Visible;

                    OrtherVisibility = Visibility.Visible;

                    LogisticDetectVisibility = Visibility.Visible;
                    SmartwlAssistantVisibility = Visibility.Visible;
                    break;
                // 1200 is the only id outside the 100 and 300 groups that shows NoPay.
                case 1200:
                    ThinkNoVisibility = Visibility.Visible;
                    NoPayVisibility = Visibility.Visible;

                    DlyMsgVisibility = Visibility.Visible;
                    DlyBillNoCancelVisibility = Visibility.Visible;

                    DelayDeliveryVisibility = Visibility.Visible;

                    PrintVisibility = Visibility.Visible;

                    TradeComplateVisibility = Visibility.Visible;

                    OrtherVisibility = Visibility.Visible;
                    break;
                // An unmatched id leaves every button collapsed and the clear action disabled,
                // after the filter list has already been cleared.
                default:
                    break;
            }
        }
        #endregion
    }
}
