/*
 * Code-behind for a settings window over a list of print items. The constructor builds the view
 * model from the items and the isDz flag and lets it initialise with this window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// FieldLabelItemSetting.xaml 的交互逻辑
    /// </summary>
    public partial class FieldLabelItemSetting : BaseWindow
    {

        public FieldLabelItemSettingViewModel ViewModel { get; private set; }
        public FieldLabelItemSetting(List<PrintItem> labelItems,bool isDz = false)
        {
            InitializeComponent();
            var viewModel = new FieldLabelItemSettingViewModel(labelItems, isDz);
            // Init runs before DataContext is set, so bindings first see the initialised view
            // model.
            viewModel.Init(this);
            this.DataContext = viewModel;
            ViewModel = viewModel;
        }
    }
}
