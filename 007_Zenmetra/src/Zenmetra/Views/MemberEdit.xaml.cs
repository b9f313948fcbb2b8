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
    }
}
