/*
 * Shows the trade memo window for one shop login. The constructor builds a TradeMemoViewModel from
 * the login and trade list, binds it as the data context, and starts ExportTrades straight away.
 * While the view model reports IsRunning, the window refuses to close. Otherwise the shop's
 * qrcode.jpg file is deleted on close.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using Zenmetra.Controls;
using System.ComponentModel;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using Zenmetra.ViewModels;
using System.Net.Http;
using Newtonsoft.Json;
using TradeMemoSync;
using LoginSupport;
using Dialogs;

namespace Zenmetra {
    /// <summary>
    /// FlagMemoSave.xaml 的交互逻辑
    /// </summary>
    public partial class FlagMemoSave : BaseWindow {
        string QRImgFile;

        private TradeMemoViewModel ViewModel { get; set; }

        public FlagMemoSave()
        {
            InitializeComponent();
        }

        public FlagMemoSave(LoginInfo loginInfo, List<TradeInfo> tradeList)
            : this()
        {
            var model = new TradeMemoViewModel();
            model.SetLoginInfo(loginInfo);
            model.TradeList = tradeList;
            model.Title = string.Format("运单数据 --- {0}", ShopTypeInfo.ShopType2Cn(loginInfo.ShopType));
            DataContext = model;
            ViewModel = model;
            // The path comes from the shop key, so OnClosing deletes the same file this window
            // uses.
            QRImgFile = System.IO.Path.Combine(ShopLoader.GetShopKey(loginInfo), "qrcode.jpg");
            model.ExportTrades();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling here keeps the window open while work is running, and leaves the QR file
            // in place.
            if (ViewModel.IsRunning)
            {
                MessageBoxHelper.ShowMessage("正在处理中，请稍后再关闭窗口。");
                e.Cancel = true;
                return;
            }
            // Errors during deletion are swallowed, so a missing or locked file never stops the
            // window from closing.
            try
            {
                if (File.Exists(QRImgFile))
                {
                    File.Delete(QRImgFile);
                }
            }
            catch
            { }
        }
    }
}
