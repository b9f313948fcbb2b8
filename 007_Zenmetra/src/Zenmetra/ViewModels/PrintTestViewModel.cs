/*
 * Opens printing windows from bound DevExpress commands, either with generated sample trades or
 * without data. The two print commands pass a count to TradeHandle, which builds that many sample
 * trades and stamps each with the current DlyFrom. SplitDlyForms then groups the trades by that
 * value. TradeHandle hands the groups, plus the stored user forms keyed by form name, to a modal
 * PrintDlyAndInvoice dialog. The remaining commands open a LockPrinter window or bring up the
 * Designer window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
namespace Zenmetra.ViewModels
{
    public class PrintTestViewModel : ZenmetraViewModel
    {
        #region 命令
        public DevExpress.Mvvm.DelegateCommand OutSizeCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand DesignCommand { get; set; }

        #endregion 命令 命令 

        /// <summary>
        /// Opens a new, non-modal LockPrinter window each time the command runs.
        /// </summary>
        private void OutSize()
        {
            new LockPrinter(1).Show();
        }
        /// <summary>
        /// Reuses the Designer instance when one exists, so repeated commands focus that window
        /// instead of opening another; Activate brings it to the front.
        /// </summary>
        private void Design()
        {
            if (Views.Designer.Instance == null)
            {
                Views.Designer designer = new Views.Designer(null, false);
                designer.Show();
                designer.Activate();
            }
            else
            {  
                Views.Designer.Instance.Show();
                Views.Designer.Instance.Activate();
            }
        }

        #region 命令
        public DevExpress.Mvvm.DelegateCommand PrintCommand { get; set; }

        public DevExpress.Mvvm.DelegateCommand MutilePrintCommand { get; set; }

        /// <summary>
        /// Generates and prints a single sample trade.
        /// </summary>
        private void JDA5Print()
        {
            TradeHandle(1);
        }

        /// <summary>
        /// Generates four sample trades, numbered 0 to 3, and prints them together.
        /// </summary>
        private void SFPrint()
        {
            TradeHandle(4);
        }

        #endregion 命令 命令 

        #region 事件处理
        string dlyFrom;
        /// <summary>
        /// Raises PropertyChanged so bindings refresh. TradeHandle reads this value when it builds
        /// each trade, so a change only affects trades generated afterwards.
        /// </summary>
        public string DlyFrom { get { return dlyFrom; } set { dlyFrom = value; RaisePropertyChanged("DlyFrom"); } }
        /// <summary>
        /// 生成测试订单并打开打印窗口
        /// </summary>
        /// <param name="count">测试订单数量</param>
        private void TradeHandle(int count)
        {
            // Each trade gets a numbered identity. With count 4, TradeId runs from 4399 to 4402
            // and TradeNo from Sample_0 to Sample_3. Every other field is fixed sample data.
            List<TradeInfo> trades = new List<TradeInfo>();
            for (int i = 0; i < count; i++)
            {
                TradeInfo trade = new TradeInfo();
                trade.TradeId = 4399 + i;
                trade.BuyerName = string.Concat("Sample_Buyer_", i.ToString());
                trade.ReceiverName = "Sample_Receiver_";
                trade.ReceiverMobile = "Sample_Receiver_Mobile";
                trade.ReceiverState = "湖北";
                trade.ReceiverCity = "十堰";
                trade.ReceiverDistrict = "茅箭区";
                trade.ReceiverAddress = "示例大道1号 示例广场";
                trade.ReceiverZip = "440001";
                trade.ReceiverPhone = "";
                trade.PayTime = new DateTime(2011, 8, 15);
                trade.ConsignTime = new DateTime(1980, 1, 10);
                trade.EndTime = DateTime.Now;
                trade.ShipStatus = 0;
                trade.RefundStatus = 0;
                trade.GoodsAttr = "";
                trade.TradeRemark = "";
                trade.Memo1 = "";
                trade.Memo2 = "";
                trade.ColorMark = 0;
                trade.SellerFlag = 206;
                trade.OrderGoodsDesc = "";
                trade.ShipBillStatus = 0;
                trade.DlyBillStatus = 0;
                trade.SendSMSTimes = 0;
                trade.DiscountFee = 0.00;
                trade.ShopIdent = "";
                trade.ShopType = "";
                trade.GoodsTitle = string.Concat("Sample_ConsignGoogs_", i.ToString());
                trade.GoodsAmount = 1;
                trade.CreateTime = new DateTime(2008, 8, 10);
                trade.GoodsSellCode = "Sample_GoodsSellCode_";
                // Every trade in one run gets the same form name, so SplitDlyForms always produces
                // exactly one group.
                trade.DlyForm = DlyFrom;
                trade.OrderTaker = "";
                trade.GoodsMoney = 0.00;
                trade.State = "";
                trade.StateDesc = "";
                trade.StateInt = 2;
                trade.PostFee = 0.00;
                trade.PayFeePoint = 0.00;
                trade.PayFeeTicket = 0.00;
                trade.CodFee = 0.00;
                trade.PayFeeTotal = 0.01;
                trade.TotalCash = 0.01;
                trade.TotalPostFee = 0.00;
                trade.TradeNo = string.Concat("Sample_", i.ToString());
                trade.BuyerEmail = "";
                trade.InvoiceTitle = "";
                trade.Visible = false;
                trade.PrintNo = "";
                trade.BuyerIdent = string.Concat("Sample_Buyer_Ident_", i.ToString());
                trade.SellerRemark = "";
                trade.BuyerRecvRefund = 0.00;
                trade.SellerRecvRefund = 0.00;
                trade.BuyerRemark = "";
                trade.ComboInfo = "";
                trade.DlyBillNo = "";
                trade.DlyCorp = "";
                trade.DlyCorpCode = "";
                trade.InvoiceContent = "";
                // Marks the trade as selected.
                trade.IsSelected = true;
                trade.LastUpdateTime = DateTime.Now;
                trade.TransportType = "";
                trade.Type = "";
                trade.TypeDesc = "";
                trade.WuliuId = "";

                trades.Add(trade);
            }
            // This runs outside the try block, so an exception here is not caught by the handler
            // below.
            Dictionary<string, List<TradeInfo>> dlyTrades = this.SplitDlyForms(trades);

            try
            {
                UserDlyForms userDlyFormsBll = new UserDlyForms();
                Dictionary<string, UserDlyFormsInfo> dic = new Dictionary<string, UserDlyFormsInfo>();
                List<UserDlyFormsInfo> listsInfo = userDlyFormsBll.GetList();
                // The Where filter runs lazily and checks dic as it grows, so when several entries
                // share a FormName, only the first one is kept and no duplicate-key exception
                // occurs.
                foreach (var info in listsInfo.Where(info => !dic.ContainsKey(info.FormName)))
                {
                    dic.Add(info.FormName, info);
                }
                PrintDlyAndInvoice frm = new PrintDlyAndInvoice(dlyTrades, dic, false, false, false, false, 0);


                // Blocks until the dialog closes.
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any failure while loading the forms, building the dialog or showing it is logged
                // with its stack trace and then swallowed, so the command just returns.
                log.Error(string.Concat("WIN10入口:", ex.ToString()));

            }
        }
        #endregion 事件处理

        /// <summary>
        /// Groups trades into lists keyed by DlyForm. A trade whose DlyForm is null or empty goes
        /// under a fixed fallback key. Keys keep the order in which they were first seen, and each
        /// list keeps the input order of its trades.
        /// </summary>
        private Dictionary<string, List<TradeInfo>> SplitDlyForms(List<TradeInfo> listsInfo)
        {
            Dictionary<string, List<TradeInfo>> dicFormTradeInfo = new Dictionary<string, List<TradeInfo>>();
            string strFrom = null;
            foreach (TradeInfo trade in listsInfo)
            {

                bool isNeedSet = string.IsNullOrEmpty(trade.DlyForm);
                strFrom = isNeedSet ? "方式信息未知" : trade.DlyForm;
                if (dicFormTradeInfo.ContainsKey(strFrom))
                {
                    dicFormTradeInfo[strFrom].Add(trade);//如果类型重复，存储到对应队列
                }
                else
                {
                    List<TradeInfo> newList = new List<TradeInfo>();
                    newList.Add(trade);
                    dicFormTradeInfo.Add(strFrom, newList);

                }
            }
            return dicFormTradeInfo;
        }
        #region 构造函数

        /// <summary>
        /// GetCurrentMethod inside this static initializer resolves to PrintTestViewModel, so log
        /// entries are named after this class.
        /// </summary>
        static readonly log4net.ILog log =
                   log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Binds each command to its handler.
        /// </summary>
        public PrintTestViewModel()
        {
            OutSizeCommand = new DevExpress.Mvvm.DelegateCommand(OutSize);
            DesignCommand = new DevExpress.Mvvm.DelegateCommand(Design);
            PrintCommand = new DevExpress.Mvvm.DelegateCommand(JDA5Print);
            MutilePrintCommand = new DevExpress.Mvvm.DelegateCommand(SFPrint);
        }

        #endregion 构造函数
    }
}
