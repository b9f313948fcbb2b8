using System;
using System.Windows;
using System.Windows.Input;
using App.Dashboard;

namespace Zenmetra
{
    /// <summary>
    /// 主窗口：one per process; the other parts reach it and its view model through the static accessors below.
    /// </summary>
    public partial class MainWindow : Window
    {
        internal static MainWindow mainWin;
        internal static MainWindowViewModel view;

        public MainWindow()
        {
            InitializeComponent();
            view = new MainWindowViewModel();
            view.MainStyleWrap = MainStyleWrap;
            view.LeftNavTree = LeftNavTree;
            DataContext = view;
            mainWin = this;
            Loaded += delegate
            {
                RefreshShopList();
                view.InitializeMainWindow();
            };
        }

        internal static MainWindow GetInstance() { return mainWin; }
        internal static MainWindow GetCurrentWindow() { return mainWin; }
        internal static MainWindow Instance { get { return mainWin; } }
        internal static MainWindow Instances { get { return mainWin; } }
        internal static MainWindow GetMainWindow() { return mainWin; }
        internal static MainWindow GetMainWindowHandle() { return mainWin; }
        internal static MainWindow GetMainWindowInstant() { return mainWin; }
        internal static MainWindow GetSingleMainWindowObj() { return mainWin; }
        internal static MainWindow GetActiveWindow() { return mainWin; }

        internal static MainWindowViewModel ViewModel { get { return view; } }
        internal static MainWindowViewModel GetViewModel() { return view; }
        internal static MainWindowViewModel GetCurrentViewModel() { return view; }
        internal static MainWindowViewModel GetMainViewModel() { return view; }
        internal static MainWindowViewModel GetMainWindowViewModel() { return view; }
        internal static MainWindowViewModel GetMainWindowInstance() { return view; }

        internal void RefreshShopList()
        {
            view.LoadShops();
        }

        /// <summary>
        /// Shows a message in the window's notice line; may be called from any thread.
        /// </summary>
        internal void NoticeMsg(string msg)
        {
            Dispatcher.Invoke(new Action(delegate { NoticeText.Text = msg; }));
        }

        /// <summary>
        /// Shows the vendor's system tip in the notice line.
        /// </summary>
        internal void ShowAd()
        {
            NoticeText.Text = view.SystemTipContent;
        }

        private void MemberTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            view.SetSelectedNode(e.NewValue as Zenmetra.ViewModels.PropertyNodeItem);
        }

        private void LeftNavTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ICommand command = view.LeftNavItemClickCommand;
            if (e.NewValue != null && command != null)
            {
                command.Execute(e.NewValue);
            }
        }
    }
}
