/*
 * View-model state for a shell view: an advance flag plus version and build text, each setter
 * raising change notification only when the value changes, with property names fetched from
 * ResourceLookup by numeric key; OpenLink passes a looked-up string to ShellLauncher to start a
 * process.
 */
using App.ProcessLauncher;
using DevExpress.Mvvm;
using Resources2;
using Zenmetra.ViewModels;

namespace Shell.Input
{
    internal class MainViewModel : ZenmetraViewModel
    {
        public DelegateCommand MouseDownCommand { get; set; }

        public bool IsAdvance
        {
            get
            {
                return _isAdvance;
            }
            set
            {
                // Equal values return early, so bound views get no redundant notification.
                if (_isAdvance == value)
                {
                    return;
                }
                _isAdvance = value;
                RaisePropertyChanged(ResourceLookup.GetString2(255436));
            }
        }

        bool _isAdvance;

        object _ver;

        public string Ver
        {
            get
            {
                return (string)_ver;
            }
            set
            {
                // _ver is held as object and cast back to string, so this compares string contents
                // and setting the same text again raises nothing.
                if ((string)_ver != value)
                {
                    _ver = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(205548));
                }
            }
        }

        object _build;

        public string Build
        {
            get
            {
                return (string)_build;
            }
            set
            {
                if ((string)_build != value)
                {
                    _build = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(322240));
                }
            }
        }

        void OpenLink()
        {
            // The launch target comes from ResourceLookup by key rather than from a literal.
            ShellLauncher.TryStartProcess(ResourceLookup.GetString2(322324));
        }
    }
}
