/*
 * Shows day-by-day analysis for one shop by binding an AnalyseByDayViewModel. The Left and Right
 * arrow keys run its TimeBackwardCommand and TimeForwardCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;

namespace Zenmetra.Views
{
    /// <summary>
    /// AnalyseByDay.xaml 的交互逻辑
    /// </summary>
    public partial class AnalyseByDay : BaseWindow
    {
        public AnalyseByDay(int shopId)
        {
            InitializeComponent();
            ViewModel = new AnalyseByDayViewModel(shopId);
            DataContext = ViewModel;
            ViewModel.Init();
        }

        /// <summary>
        /// The key handler reads this property, so replacing it without resetting DataContext
        /// splits keys and bindings across two models.
        /// </summary>
        public AnalyseByDayViewModel ViewModel { get; set; }

        private void BaseWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Any other key is ignored, and both commands are executed with a null parameter.
            if (e.Key != Key.Left && e.Key != Key.Right)
                return;

            if (e.Key == Key.Left)
            {
                ViewModel.TimeBackwardCommand.Execute(null);
            }
            else if (e.Key == Key.Right)
            {
                ViewModel.TimeForwardCommand.Execute(null);
            }
        }
    }
}
