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
        /// The page has no element for the tip text yet, so it is not shown.
        /// </summary>
        public MatrixVersionTip(string tipText)
        {
            InitializeComponent();
        }
    }
}
