/*
 * Minimizes the window containing this button, found afresh on each click by walking up the visual
 * tree; the click does nothing if no ancestor Window exists.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenmetra.Controls
{
    /// <summary>
    /// ButtonMinimized.xaml 的交互逻辑
    /// </summary>
    public partial class ButtonMinimized : UserControl
    {
        public ButtonMinimized()
        {
                  InitializeComponent();
        }

        private void ButtonMinimized_Click(object sender, RoutedEventArgs e)
        {
                  Window win = VisualTreeSearch.VisualTreeFinder.FindAncestor<Window>(this);
                  if (win != null)
                  {
                            win.WindowState = System.Windows.WindowState.Minimized;
                  }
        }
    }
}
