/*
 * Code-behind for a trade-number import window that builds an ImportTradeNoViewModel and makes it
 * the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// ImportTradeNo.xaml 的交互逻辑
    /// </summary>
    public partial class ImportTradeNo : BaseWindow
    {
        private static ImportTradeNo instance;
        public ImportTradeNoViewModel viewModel;

        /// <summary>
        /// Creates one shared window on the first call and returns that same object afterwards;
        /// windows made through the public constructor are not tracked here.
        /// </summary>
        internal static ImportTradeNo GetInstance()
        {
            if (instance == null)
                instance = new ImportTradeNo();
            return instance;
        }

        public ImportTradeNo()
        {
            InitializeComponent();
            viewModel = new ImportTradeNoViewModel();
            DataContext = viewModel;
        }
    }
}
