using RulesEditor;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Adds or edits one shipping rule (region, waybill format, priority); a successful save
    /// returns true from ShowDialog.
    /// </summary>
    public partial class SetLogisticsRules : BaseWindow
    {
        internal RulesEditViewModel ViewModel { get; private set; }

        public SetLogisticsRules(ActionType actionType, int listTemPrommId, RulesInfo rulesInfo)
        {
            InitializeComponent();
            ViewModel = new RulesEditViewModel(actionType, listTemPrommId, rulesInfo);
            DataContext = ViewModel;
        }

        // A user's pick reloads the level below, as SelectState/SelectCity do for code.
        private void OnStateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ViewModel.RegionBingding.StateChangedCommand.Execute(null);
        }

        private void OnCityChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ViewModel.RegionBingding.CityChangedCommand.Execute(null);
        }
    }
}
