/*
 * Trade editing contract: delete highlighted or checked trades, edit, and apply GridViewMenuId
 * check actions.
 */
namespace Zenmetra.ViewModels.TradeEditing
{
    internal interface ITradeEditor
    {
        void DeleteHighlightTrade();
        void EditTrade();
        void DeleteCheckedTrade();
        void CheckedTrade(GridViewMenuId menuId);
    }
}
