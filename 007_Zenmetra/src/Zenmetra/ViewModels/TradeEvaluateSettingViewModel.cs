using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// View model of the evaluation settings window (TradeEvaluateSetting). The batch path passes
    /// the selected trades in TradeList; the content-setting path passes none. SuccessTradeList
    /// collects the trades evaluated, which the caller then drops from its list.
    /// </summary>
    public class TradeEvaluateSettingViewModel : ZenmetraViewModel
    {
        public List<MyTrade> SuccessTradeList { get; set; }
        public LoginInfo LoginInfor { get; set; }
        public List<MyTrade> TradeList { get; set; }
        public bool IsBatchEvaluate { get; private set; }

        public void CheckState()
        {
            IsBatchEvaluate = TradeList != null;
        }
    }
}
