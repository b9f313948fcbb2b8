using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// Opened by the ImportOriginalSetting menu. Nothing in the code says what it shows or does (no
    /// view model, no caller reads it), so it is an empty dialog.
    /// </summary>
    public partial class ImportOriginalSetting : BaseWindow
    {
        public ImportOriginalSetting()
        {
            InitializeComponent();
        }
    }
}
