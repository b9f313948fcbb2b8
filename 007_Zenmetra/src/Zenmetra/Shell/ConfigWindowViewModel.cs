/*
 * Backs a configuration window by overriding the base view model's save and close handlers, each
 * of which receives the Window to shut. Saving writes IsMemoryAccount as "false" through
 * AppConfigHelper and closes the window itself, without calling the base save handler. Closing
 * first stores the current date and an incremented counter in the TempCountInfo section of the
 * file named by SysConfig.FXConfigFile, then hands off to the base close handler. A bindable
 * enabled flag notifies the UI only when its value actually changes.
 */
using System;
using System.Windows;
using Zenmetra.Utility;
using DevExpress.Mvvm;
using Zenmetra.ViewModels;
using App.ProcessLauncher;
using ConfigAccess;

namespace Zenmetra.Shell
{
    class ConfigWindowViewModel:ZenmetraViewModel
    {
        private object state;
        private int tempCount;
        private bool btnUnShowIsEnabled;
        private DelegateCommand helpCommand;
        public DevExpress.Mvvm.DelegateCommand HelpCommand
        {
            get
            {
                return helpCommand;
            }

            set
            {
                helpCommand = value;
            }
        }

        public bool BtnUnShowIsEnabled
        {
            get
            {
                return btnUnShowIsEnabled;
            }

            set
            {
                // The equality check skips redundant PropertyChanged events, so bindings refresh
                // only on a real change.
                if (btnUnShowIsEnabled != value)
                {
                    btnUnShowIsEnabled = value;
                    RaisePropertyChanged("BtnUnShowIsEnabled");
                }
            }
        }

        private void OpenHelp()
        {
            ShellLauncher.TryStartProcess("HelpUrl");
        }

        protected override void SaveCommandExecute(Window win)
        {
            AppConfigHelper.SaveConfig("IsMemoryAccount", "false");
            win.Close();
        }

        protected override void CloseCommandExecute(Window win)
        {
            string tempCountDate;
            DateTime now = DateTime.Now;

            // The format is a four-digit year, then a two-digit month and day, separated by
            // hyphens.
            tempCountDate = now.ToString("yyyy-MM-dd");
            IniAccess.WriteString(SysConfig.FXConfigFile, "TempCountInfo", "TempCountDate", tempCountDate);
            // The stored value is one more than the field, so a tempCount of 3 is written as "4".
            IniAccess.WriteString(SysConfig.FXConfigFile, "TempCountInfo", "TempCount", (tempCount + 1).ToString());
            base.CloseCommandExecute(win);
        }
    }
}
