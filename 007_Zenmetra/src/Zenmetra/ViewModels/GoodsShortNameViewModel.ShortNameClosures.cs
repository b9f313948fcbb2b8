/*
 * Nested helper classes hold state for deferred work on the short-name view model. One passes
 * captured shorts items to SaveShortNames. The other refreshes the filter text, the update-time
 * label and the goods list, then closes a progress window.
 */
using System;
using Zenmetra.Models;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public partial class GoodsShortNameViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Both fields must be set before ApplyShortsItems runs, as it takes no arguments.
        /// </summary>
        private sealed class ShortsItemsCapture
        {
            public ItemShorts shorts;
            public GoodsShortNameViewModel ViewModel;

            public void ApplyShortsItems()
            {
                ViewModel.SaveShortNames(shorts.Items);
            }
        }

        private sealed partial class GoodsHelpers
        {
            public GoodsShortNameViewModel ViewModel;
            public ProgressWindow waitWin;

            public void RunShortNameUpdate()
            {
                try
                {
                    ViewModel.MenoFiltertext = global::App.Orders.TradeFieldAccessors.GetFilterWords(ViewModel.CurrentLoginInfo).ToString();
                    ViewModel.UpdateTimeText = (string)ConcatStrings(LoadString(284814), GetLastDownloadTime(ViewModel.CurrentLoginInfo).ToString());
                    ViewModel.RefreshGoodsList();
                    // This close call comes after the refresh inside the try, so if an earlier
                    // step throws, the window stays open and only the error is logged.
                    TradeManagement.TradeListViewModel.CloseProgressWindow(waitWin);
                }
                catch (Exception e)
                {
                    LogError(GoodsShortNameViewModel.logger, DocumentFormatting.ValueFormatter.ConcatObjects(LoadString(284854), e));
                }
            }
        }
    }
}
