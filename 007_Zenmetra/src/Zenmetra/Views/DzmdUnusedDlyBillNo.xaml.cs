namespace Zenmetra.Views
{
    public partial class DzmdUnusedDlyBillNo : Zenmetra.Controls.BaseWindow
    { 
    }
}
