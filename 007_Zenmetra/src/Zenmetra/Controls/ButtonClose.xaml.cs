/*
 * A close button that acts on whichever Window hosts it. A window named win_float is hidden and
 * the FloatBall instance is shown in its place. Any other window is closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VisualTreeSearch;

namespace Zenmetra.Controls
{
    /// <summary>
    /// ButtonClose.xaml 的交互逻辑
    /// </summary>
    public partial class ButtonClose : UserControl
    {
        public ButtonClose()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // This walks up the visual tree from the button. If the control is not inside a
            // Window, the click does nothing.
            var win = VisualTreeFinder.FindAncestor<Window>(this);

            if (win != null)
            {
                if (win.Name.Equals("win_float"))
                {
                    win.Hide();
                    (FloatBall.Instance).Show();
                }
                else
                {
                    win.Close();
                }
            }
        }
    }
}
