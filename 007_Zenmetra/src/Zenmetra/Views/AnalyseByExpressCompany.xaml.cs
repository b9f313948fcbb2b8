/*
 * Code-behind for a window that creates its view model from a shop id, binds it as the data
 * context and then initializes it. The view model is kept in a field exposed through the ViewModel
 * property.
 */
#pragma warning disable CS1591

namespace Zenmetra.Views
{
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// AnalyseByExpressCompany
    /// </summary>
    public partial class AnalyseByExpressCompany : Zenmetra.Controls.BaseWindow {
        
        private Zenmetra.ViewModels.AnalyseByExpressCompanyViewModel viewModel;

        /// <summary>
        /// The shop id goes only to the view model's constructor; the window keeps no copy of it.
        /// </summary>
        public AnalyseByExpressCompany(int shopId) {
            this.InitializeComponent();
            this.ViewModel = new Zenmetra.ViewModels.AnalyseByExpressCompanyViewModel(shopId);
            this.DataContext = this.ViewModel;
            // Init is called after DataContext is assigned, so whatever it loads lands on the
            // instance the bindings already use.
            this.ViewModel.Init();
        }

        /// <summary>
        /// 属性
        /// </summary>
        public Zenmetra.ViewModels.AnalyseByExpressCompanyViewModel ViewModel {
            get {
                return this.viewModel;
            }
            set {
                this.viewModel = value;
            }
        }
    }
}

#pragma warning restore CS1591
