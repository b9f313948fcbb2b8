/*
 * View model for one skin entry, holding a display name, a key and an icon, plus a checked flag
 * that notifies bindings.
 */
using DevExpress.Mvvm;

namespace Zenmetra.ViewModels {
    public class SkinItemViewModel : ViewModelBase {
        public string Name { get; set; }

        public string Key { get; set; }

        public string Icon { get; set; }

        private bool _IsChecked;
        public bool IsChecked {
            get { return _IsChecked; }
            set {
                // An equal value is skipped, so reassigning the current state raises no change
                // notification.
                if (_IsChecked != value) {
                    _IsChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }
        }

        public SkinItemViewModel() {
            _IsChecked = false;
        }
    }
}
