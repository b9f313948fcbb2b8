/*
 * An embeddable control, not a window, whose whole appearance comes from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GridDemo
{
    /// <summary>
    /// Interaction logic for ExportWaitIndicator.xaml
    /// </summary>
    public partial class ExportWaitIndicator : UserControl
    {
        public ExportWaitIndicator()
        {
            // Loads that markup before the host can display the control.
            InitializeComponent();
        }
    }
}
