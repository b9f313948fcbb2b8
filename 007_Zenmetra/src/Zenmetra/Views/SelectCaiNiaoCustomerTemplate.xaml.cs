/*
 * Window code-behind that creates a SelectCaiNiaoCustomerTemplateViewModel from trade, work-type
 * and shop arguments, gives it the window's ComboBoxEdit control, initialises it and then binds
 * it.
 */
namespace Zenmetra.Views
{
    using System.Collections.Generic;
    using System.Windows;
    using Models;
    using ViewModels;

    public partial class SelectCaiNiaoCustomerTemplate : Zenmetra.Controls.BaseWindow
    {
        public SelectCaiNiaoCustomerTemplateViewModel ViewModel { get; set; }

        /// <summary>
        /// Chains to the main constructor with a null trade list and a null shop, so only the work
        /// type is supplied.
        /// </summary>
        public SelectCaiNiaoCustomerTemplate(CnWorkType cnWorkType) : this(null, cnWorkType, null)
        {
        }

        public SelectCaiNiaoCustomerTemplate(List<TradeInfo> tradeInfos, CnWorkType cnWorkType, ShopInfo shopInfo)
        {            
            this.InitializeComponent();
            SelectCaiNiaoCustomerTemplateViewModel vm=new SelectCaiNiaoCustomerTemplateViewModel(tradeInfos,cnWorkType, shopInfo);
            // The control is assigned before Init is called, so the view model already holds it
            // when Init runs.
            vm.ComboBoxEdit = this.ComboBoxEdit;
            vm.Init();
            this.DataContext = vm;
            this.ViewModel = vm;
        }
    }
}
