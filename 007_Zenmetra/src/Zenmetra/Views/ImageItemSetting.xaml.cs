using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// 图片设置: the image file and original-size flag of one designer image.
    /// </summary>
    public partial class ImageItemSetting : BaseWindow
    {
        public ImageItemSettingViewModel ViewModel { get; private set; }

        public ImageItemSetting(PrintItem item)
        {
            InitializeComponent();
            ViewModel = new ImageItemSettingViewModel(item);
            ViewModel.Init();
            DataContext = ViewModel;
        }
    }
}
