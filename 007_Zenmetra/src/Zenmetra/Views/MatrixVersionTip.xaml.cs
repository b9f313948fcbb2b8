namespace Zenmetra.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Zenmetra.ViewModels;
    using Zenmetra.Controls;

    public partial class MatrixVersionTip : BaseWindow
    {
        /// <summary>
        /// Shows the tip text, as VersionTip shows its message.
        /// </summary>
        public MatrixVersionTip(string tipText)
        {
            InitializeComponent();
            this.DataContext = new { ContentMsg = tipText };
        }
    }
}
