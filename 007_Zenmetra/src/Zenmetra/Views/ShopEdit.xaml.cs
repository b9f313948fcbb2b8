/*
 * Window for creating or editing a shop. Each public constructor runs the parameterless one first,
 * then builds a ShopEditViewModel with an action type and either an existing ShopInfo or a
 * customized flag and shop type, and passes it to InitView. InitView initializes the view model,
 * sizes the window, and only then binds it as DataContext. A preview button shows an image from
 * the shop's directory in a popup, and closing the window sends a notification through the
 * statistics model.
 */
using System;
using log4net;
using Microsoft.Win32;
using System.Windows;
using Zenmetra.Models;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using LoginSupport;
using Notifications;
using ShopEditing;

namespace Zenmetra.Views
{
    /// <summary>
    /// ShopEdit.xaml 的交互逻辑
    /// </summary>
    public partial class ShopEdit : BaseWindow
    {
         private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
         private ShopInfo _shopEmp;
         private StatisticStayView _model;
       
        public ShopEdit()
        {
            InitializeComponent();
           
            if(Height>540) this.Height = 540;
            _model = new StatisticStayView(Zenmetra.ViewModels.Models.StatisticStayEnum.店铺信息);
        }

        /// <summary>
        /// Only this constructor stores the shop, so only windows opened with a ShopInfo can show a
        /// preview.
        /// </summary>
        public ShopEdit(ActionType actionType, ShopInfo shopInfo) : this()
        {
            _shopEmp = shopInfo;
            var viewModel = new ShopEditViewModel();
            viewModel.SetActionType(actionType);
            viewModel.ShopInfo = shopInfo;
            InitView(viewModel);
        }

        public ShopEdit(ActionType actionType, bool isCustomized, string shopType) : this()
        {
            var viewModel = new ShopEditViewModel();
            viewModel.SetActionType(actionType);
            viewModel.SetIsCustomized(isCustomized);
            viewModel.ShopType = shopType;
            InitView(viewModel);
        }

        private void InitView(ShopEditViewModel viewModel)
        {
            viewModel.InitializeView();
            AdjustHeight(viewModel);
            DataContext = viewModel;
        }

        /// <summary>
        /// Non-customized shops get 540 and customized ones 395.
        /// </summary>
        private void AdjustHeight(ShopEditViewModel viewModel)
        {
            if (!viewModel.GetIsCustomized()) this.Height = 540;
            else this.Height = 395;
        }

        private void prema_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no stored shop the handler returns without opening the popup.
                if (_shopEmp != null)
                {
                    // The preview is the file 0001.jpg in the directory resolved from the shop's
                    // type and ident.
                    var path = System.IO.Path.Combine(ShopLoader.ResolveShopDirectory(_shopEmp.ShopType, _shopEmp.ShopIdent), "0001.jpg");
                    if (System.IO.File.Exists(path))
                    {
                        var bytes = System.IO.File.ReadAllBytes(path);
                        preImg.Source = new ImageSourceConverter().ConvertFrom(bytes) as BitmapSource;
                    }
                    else preImg.Source = null;
                }
                else return;
            }catch(Exception ex)
            {
                Logger.ErrorFormat("{0}", ex);
                preImg.Source = null;
            }
            Pop.IsOpen = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs on every close, before the base handler.
            _model.Notify("shopedit");
            base.OnClosed(e);
        }
    }
}
