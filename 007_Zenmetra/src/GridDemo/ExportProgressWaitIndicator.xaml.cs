/*
 * A top-level window whose whole appearance comes from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GridDemo
{
    /// <summary>
    /// Interaction logic for ExportProgressWaitIndicator.xaml
    /// </summary>
    public partial class ExportProgressWaitIndicator : Window
    {
        public ExportProgressWaitIndicator()
        {
            // Loads that markup; generated fields for named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
