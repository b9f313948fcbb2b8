using DevExpress.Xpf.Grid;

namespace Zenmetra.Controls
{
    /// <summary>
    /// The grid the program's pages and windows place in XAML (controls:MyGridControl); it is the
    /// DevExpress GridControl under the program's own name.
    /// </summary>
    public class MyGridControl : GridControl
    {
    }
}
