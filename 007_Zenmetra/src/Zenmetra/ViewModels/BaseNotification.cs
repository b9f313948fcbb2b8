using System.ComponentModel;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Change notification for the hot-print items (FieldItemBase and the items built on it).
    /// </summary>
    public class BaseNotification : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
