/*
 * Code-behind for a window that creates its own AddCNTemplateViewModel and exposes it both as the
 * binding context and through the ViewModel property.
 */
namespace Zenmetra.Views
{
    using Models;
    using System.Windows;
    using ViewModels;
    public partial class AddCNTemplate : Zenmetra.Controls.BaseWindow
    {
        public AddCNTemplateViewModel ViewModel { get; set; }
        public AddCNTemplate()
        {
            this.InitializeComponent();
            AddCNTemplateViewModel vm = new AddCNTemplateViewModel();
            this.ViewModel = vm;
            this.DataContext = vm;
            // The title is set in code after InitializeComponent, so it replaces any title given
            // in the markup.
            this.Title = "增加快递渠道";
        }

    }
}
