using System.Windows.Controls;

namespace Zenmetra.Controls
{
    /// <summary>
    /// Base of the pages shown in the main window's frame (root of the TradePageView and
    /// MemberPageView XAML).
    /// </summary>
    public class BasePage : Page
    {
    }
}
