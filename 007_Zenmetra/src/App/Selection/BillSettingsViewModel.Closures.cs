using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;

namespace App.Selection
{
    // The compiler-generated closures whose declarations the numbered pieces of this class lost:
    // a label matches its check box when its caption is the check box's content, as in
    // FieldItemMatches.
    internal partial class BillSettingsViewModel
    {
        private sealed class ItemMatcher
        {
            public CheckBoxData Item;

            public bool Matches(PrintItem p)
            {
                return TradeManagement.TradeListViewModel.StringEquals(GetFieldCaption((FieldItem)p), Item.Content);
            }
        }

        private sealed class CheckBoxCapture
        {
            public CheckBoxData Item;

            public bool Matches(PrintItem p)
            {
                return TradeManagement.TradeListViewModel.StringEquals(GetFieldCaption((FieldItem)p), TradeManagement.TradeListViewModel.GetCheckBoxContent(Item));
            }
        }
    }
}
