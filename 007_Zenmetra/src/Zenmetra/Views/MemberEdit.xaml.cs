using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// MemberEdit.xaml 的交互逻辑
    /// </summary>
    public partial class MemberEdit : BaseWindow
    {
        /// <summary>
        /// 初始化MemberEdit控件
        /// </summary>
        public MemberEdit(Zenmetra.Models.HisMemberInfo member)
        {
            // Loads the XAML layout; must run before its elements are touched.
            InitializeComponent();
            var viewModel = new MemberRegionBinding.MemberRegionViewModel(member);
            viewModel.SyncRegionFromMember();
            DataContext = viewModel;
        }

        // The pickers cascade only on the user's choice: the member's own region, selected before
        // the window is loaded, keeps its city and district.
        private void OnStateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (IsLoaded)
                ((MemberRegionBinding.MemberRegionViewModel)DataContext).RegionBingding.StateChangedCommand.Execute(null);
        }

        private void OnCityChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (IsLoaded)
                ((MemberRegionBinding.MemberRegionViewModel)DataContext).RegionBingding.CityChangedCommand.Execute(null);
        }
    }
}
