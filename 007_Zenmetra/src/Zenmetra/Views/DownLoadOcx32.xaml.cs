using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Downloads the print plug-in into the Plugin folder, showing the progress.
    /// </summary>
    public partial class DownLoadOcx32 : BaseWindow
    {
        public DownLoadOcx32ViewModel ViewModel { get; private set; }

        public DownLoadOcx32()
        {
            InitializeComponent();
            ViewModel = new DownLoadOcx32ViewModel(this);
            DataContext = ViewModel;
        }
    }
}
