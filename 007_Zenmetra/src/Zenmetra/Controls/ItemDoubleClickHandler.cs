using System.Windows.Input;

namespace Zenmetra.Controls
{
    /// <summary>
    /// 表格行双击委托
    /// </summary>
    public delegate void ItemDoubleClickHandler(object sender, MouseButtonEventArgs e);

}
