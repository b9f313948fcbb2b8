/*
 * Holds two commands for upgrade-related actions; each private method starts a shell process with
 * a string looked up from resources by its numeric id.
 */
using DevExpress.Mvvm;
using App.ProcessLauncher;
using Resources2;
using Zenmetra.ViewModels;

namespace Zenmetra.ViewModels.Upgrade
{
    internal class UpgradeViewModel : ZenmetraViewModel
    {
        public DelegateCommand ToUpgradeCommand { get; set; }

        public DelegateCommand SelAdvantageCommand { get; set; }

        private void ToUpgrade()
        {
            ShellLauncher.TryStartProcess(ResourceLookup.GetString2(300286));
        }

        private void SelAdvantage()
        {
            ShellLauncher.TryStartProcess(ResourceLookup.GetString2(300568));
        }
    }
}
