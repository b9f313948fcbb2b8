namespace Updater.ViewModel
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;

    /// <summary>
    /// What MainWindow.xaml binds: texts, button and progress visibilities, progress values and the tab shown.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _appName, _checkStatus, _currentStatus, _downlaodUrl;
        private Visibility _btnCancelVisibility, _btnNextVisibility, _btnFinishVisibility, _currentProgressVisibility, _totalVisibility;
        private double _currentProgressValue, _totalProgressValue;
        private int _tabSelectedIndex;

        public string AppName { get { return _appName; } set { Set(ref _appName, value); } }
        public string CheckStatus { get { return _checkStatus; } set { Set(ref _checkStatus, value); } }
        public string CurrentStatus { get { return _currentStatus; } set { Set(ref _currentStatus, value); } }
        public string DownlaodUrl { get { return _downlaodUrl; } set { Set(ref _downlaodUrl, value); } }
        public Visibility BtnCancelVisibility { get { return _btnCancelVisibility; } set { Set(ref _btnCancelVisibility, value); } }
        public Visibility BtnNextVisibility { get { return _btnNextVisibility; } set { Set(ref _btnNextVisibility, value); } }
        public Visibility BtnFinishVisibility { get { return _btnFinishVisibility; } set { Set(ref _btnFinishVisibility, value); } }
        public Visibility CurrentProgressVisibility { get { return _currentProgressVisibility; } set { Set(ref _currentProgressVisibility, value); } }
        public Visibility TotalVisibility { get { return _totalVisibility; } set { Set(ref _totalVisibility, value); } }
        public double CurrentProgressValue { get { return _currentProgressValue; } set { Set(ref _currentProgressValue, value); } }
        public double TotalProgressValue { get { return _totalProgressValue; } set { Set(ref _totalProgressValue, value); } }
        public int TabSelectedIndex { get { return _tabSelectedIndex; } set { Set(ref _tabSelectedIndex, value); } }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
