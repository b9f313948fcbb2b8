/*
 * Window that creates a ShortenURLBaiduViewModel, binds it as DataContext and exposes it through
 * the ViewModel property.
 */
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    public partial class ShortenURLBaidu : BaseWindow
    {
        public ShortenURLBaidu()
        {
            InitializeComponent();
            ViewModel = new ShortenURLBaiduViewModel();
            this.DataContext = ViewModel;           
        }

        public ShortenURLBaiduViewModel ViewModel { get; set; }
    }
}
