using Zenmetra.Controls;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 菜单项id
    /// </summary>
    public delegate void CheckedTradeHandler(GridViewMenuId id);
}
