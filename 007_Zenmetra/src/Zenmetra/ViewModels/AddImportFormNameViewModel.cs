/*
 * Edits a single form name in a dialog. On save, the name is checked against a pattern read from
 * the resource lookup, a message is shown, and the window's dialog result is set to false when the
 * check fails or true when it passes. FormName raises change notification only on a real change.
 */
using DevExpress.Mvvm;
using System.Text.RegularExpressions;
using System.Windows;


namespace Zenmetra.ViewModels
{
    public class AddImportFormNameViewModel : ZenmetraViewModel
    {
        private string _FormName;
        public string FormName
        {
            get
            {
                return _FormName;
            }
            set
            {
                if (_FormName != value)
                {
                    _FormName = value;
                    RaisePropertyChanged("FormName");
                }
            }
        }

        protected override void SaveCommandExecute(Window win)
        {
            // A null name is tested as an empty string, because Regex.IsMatch throws on null
            // input.
            if (!Regex.IsMatch(FormName ?? string.Empty, GetLocalizedText(140316)))
            {
                Dialogs.MessageBoxHelper.ShowMessage("请设置表单名称！", "温馨提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // Setting DialogResult closes a window opened with ShowDialog, and the caller
                // receives false.
                win.DialogResult = false;
            }
            else
            {
                Dialogs.MessageBoxHelper.ShowMessage(GetLocalizedText(140344));
                win.DialogResult = true;
            }
            
        }

        private static string GetLocalizedText(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
