/*
 * Imports PDD orders by order number into the local trade and order tables. The user enters
 * comma-separated numbers and picks a shop whose ShopType is "PDD"; DownloadTrade checks the input
 * and hands the distinct numbers to a BackgroundWorker. For each number the worker calls
 * ZenmetraApiService.RetryPostTask, checks the reply and deserializes it into a PDDTrade, then
 * creates or updates a TradeInfo and its OrderInfo rows in one MySQL transaction. Every outcome
 * reaches the UI as a SearchPDDOrderMessage through ReportProgress, and ProgressChanged either
 * prepends it to SearchPDDOrderResult or shows it in SearchState. Freshs switches between the
 * input tab (0) and the result tab (1), and DownloadIsEnable stays false from the start of a run
 * until RunWorkerCompleted.
 */
using System;
using System.Linq;
using DevExpress.Mvvm;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Views;
using log4net;
using Zenmetra.Services.PDD;
using Zenmetra.Common.Models;
using MySql.Data.MySqlClient;
using System.Threading;
using AddressParsing;
using Clock;
using Dialogs;
using PddServices;
using RegionLookup;
using Serialization;
using StringOperations;

namespace Zenmetra.ViewModels
{
    public class SearchTradeForPDDTradeNoViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 搜索完成事件
        /// </summary>
        public event HandledEventHandler Complate;


        /// <summary>
        /// 日志
        /// </summary>
        private static readonly ILog log=LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 工作类
        /// </summary>
        private BackgroundWorker _BackgroundWorker1;

        //当前窗口
        private SearchTradeForPDDTradeNo _SearchView;

        /// <summary>
        /// Tab索引
        /// </summary>
        public int tabControlSelectedIndex;
        /// <summary>
        /// Selected tab of the view: Freshs sets 0 for the order-number input and 1 for the
        /// progress and results; PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public int TabControlSelectedIndex
        {
            get { return tabControlSelectedIndex; }
            set
            {
                if (tabControlSelectedIndex != value)
                {
                    tabControlSelectedIndex = value;
                    this.RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }
        /// <summary>
        /// Created on first access, so the constructor's handler wiring attaches DoWork,
        /// ProgressChanged and RunWorkerCompleted to this instance; an instance assigned later
        /// through the setter does not receive those handlers from this class.
        /// </summary>
        public BackgroundWorker BackgroundWorker1
        {
            get
            {
                if (_BackgroundWorker1 == null)
                    _BackgroundWorker1 = new BackgroundWorker();
                return _BackgroundWorker1;
            }
            set
            {
                _BackgroundWorker1 = value;
            }
        }

        //当前选择的商铺
        private LoginInfo _SelectShopItem;
        /// <summary>
        /// Besides the checks in DownloadTrade, the worker reads SellerId, SessionKey, ShopId,
        /// ShopType and ShopIdent from this object for every order in a run.
        /// </summary>
        public LoginInfo SelectShopItem
        {
            get { return _SelectShopItem; }
            set
            {
                if (_SelectShopItem != value)
                {
                    _SelectShopItem = value;
                    this.RaisePropertyChanged("SelectShopItem");
                }
            }
        }

        //当前的商铺列表信息
        private ObservableCollection<LoginInfo> _ShopInfos;

        /// <summary>
        /// Filled once in the constructor with only the shops that GetIsForPDD accepts.
        /// </summary>
        public ObservableCollection<LoginInfo> ShopInfos
        {
            get { return _ShopInfos; }
            set
            {
                if (_ShopInfos != value)
                {
                    _ShopInfos = value;
                    RaisePropertyChanged("ShopInfos");
                }
            }
        }

        //交易、订单数据操作
        private Zenmetra.BLL.Trade OpenTrade;
        /// <summary>
        /// OpenTrade and OpenOrder are created once in the constructor and reused by the worker for
        /// every imported order.
        /// </summary>
        private Zenmetra.BLL.Order OpenOrder;

        //订单号集合
        private string _OrderNos;
        /// <summary>
        /// Raw comma-separated input; DownloadTrade rewrites it in place (a trailing comma is
        /// removed) and Freshs(0) clears it.
        /// </summary>
        public string OrderNos
        {
            get { return _OrderNos; }
            set
            {
                if (_OrderNos != value)
                {
                    _OrderNos = value;
                    this.RaisePropertyChanged("OrderNos");
                }
            }
        }

        private string BackGroundMsg;

        //进度值
        private int _ProcessValue;
        /// <summary>
        /// Set by ProgressChanged to the loop index plus one, so after the first order it is 1;
        /// Freshs(1) resets it to 0 before a run.
        /// </summary>
        public int ProcessValue
        {
            get { return _ProcessValue; }
            set
            {
                if (_ProcessValue != value)
                {
                    _ProcessValue = value;
                    this.RaisePropertyChanged("ProcessValue");
                }
            }
        }

        //进度大小
        private int _ProcessMaximum;
        /// <summary>
        /// Set from the entry count before duplicates are removed, while the worker receives the
        /// distinct array.
        /// </summary>
        public int ProcessMaximum
        {
            get { return _ProcessMaximum; }
            set
            {
                if (_ProcessMaximum != value)
                {
                    _ProcessMaximum = value;
                    this.RaisePropertyChanged("ProcessMaximum");
                }
            }
        }

        //当前正在搜索的订单
        private string _SearchState;
        /// <summary>
        /// Shows the text of messages whose IsOutput is false, and the completion text once the
        /// worker finishes; Freshs(1) empties it.
        /// </summary>
        public string SearchState
        {
            get { return _SearchState; }
            set
            {
                if (_SearchState != value)
                {
                    _SearchState = value;
                    this.RaisePropertyChanged("SearchState");
                }
            }
        }
        //搜索结果
        private ObservableCollection<SearchPDDOrderMessage> _SearchPDDOrderResult;
        /// <summary>
        /// Holds only messages with IsOutput true, newest first, because ProgressChanged inserts at
        /// index 0.
        /// </summary>
        public ObservableCollection<SearchPDDOrderMessage> SearchPDDOrderResult
        {
            get { return _SearchPDDOrderResult; }
            set
            {
                if (_SearchPDDOrderResult != value)
                {
                    _SearchPDDOrderResult = value;
                    RaisePropertyChanged("SearchPDDOrderResult");
                }
            }
        }

        private bool _DownloadIsEnable;
        /// <summary>
        /// True on the input tab and after a run completes; Freshs(1) sets it false while the
        /// worker runs.
        /// </summary>
        public bool DownloadIsEnable
        {
            get { return _DownloadIsEnable; }
            set
            {
                if (_DownloadIsEnable != value)
                {
                    _DownloadIsEnable = value;
                    this.RaisePropertyChanged("DownloadIsEnable");
                }
            }
        }

        /// <summary>
        /// Builds the data objects, loads the PDD shops, binds the three commands, wires the worker
        /// events once, ties the view's Closed event to Complate and opens on the input tab.
        /// </summary>
        public SearchTradeForPDDTradeNoViewModel(SearchTradeForPDDTradeNo view)
        {
            _SearchView = view;
            OpenTrade = new Zenmetra.BLL.Trade();
            OpenOrder = new Zenmetra.BLL.Order();
            SearchPDDOrderResult = new ObservableCollection<SearchPDDOrderMessage>();
            ShopInfos = new ObservableCollection<LoginInfo>(LoginSupport.ShopLoader.LoadShopCollection().List.Where(GetIsForPDD));
            DownloadTradeCommand = new DelegateCommand(DownloadTrade);
            ReturnCommand = new DelegateCommand(FreshMethod);
            DownloadSearchTradeCommand = new DelegateCommand(daoruMethod);
            BackgroundWorker1.WorkerReportsProgress = true;
            BackgroundWorker1.DoWork += BackgroundWorker1_DoWork;
            BackgroundWorker1.ProgressChanged += BackgroundWorker1_ProgressChanged;
            BackgroundWorker1.RunWorkerCompleted += BackgroundWorker1_RunWorkerCompleted;
            _SearchView.Closed += this_Closed;
            Freshs(0);
        }

        public DelegateCommand DownloadTradeCommand
        {
            get;
            set;
        }

        public DelegateCommand ReturnCommand
        {
            get;
            set;
        }

        public DelegateCommand DownloadSearchTradeCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 打开导入方法
        /// </summary>
        private void daoruMethod()
        {
            // The dialog gets the current shop, which may be null; this view is closed first,
            // which raises Complate through this_Closed before the modal dialog is shown.
            DownPDDOrder down = new DownPDDOrder(this.SelectShopItem);
            _SearchView.Close();
            down.ShowDialog();
        }

        /// <summary>
        /// 刷新方法
        /// </summary>
        private void FreshMethod()
        {
            Freshs(0);
        }

        private void this_Closed(object sender, EventArgs e)
        {
            // Raises Complate with a new HandledEventArgs whenever the view closes, whether
            // through daoruMethod or otherwise; the Handled value is not read afterwards.
            if (Complate != null)
            {
                Complate(this, new HandledEventArgs());
            }
        }

        private void Freshs(int Tab)
        {
            // Tab 0 prepares a new entry: input tab, download enabled, order numbers cleared. Any
            // other value prepares a run: results tab, download disabled, progress, results and
            // status reset.
            if (Tab == 0)
            {
                this.TabControlSelectedIndex = 0;
                DownloadIsEnable = true;
                OrderNos = "";
            }
            else
            {
                this.TabControlSelectedIndex = 1;
                DownloadIsEnable = false;
                ProcessValue = 0;
                this.SearchPDDOrderResult.Clear();
                SearchState = "";
            }
        }

        /// <summary>
        /// 开始下载订单
        /// </summary>
        private void DownloadTrade()
        {
            string[] vals = null;
            string[] values = null;
            BackGroundMsg = "";

            // Checks run in this order: input present, shop selected, digits-only items, at most
            // 100 distinct numbers, then the shop's SellerId and ApiLicence; the first failure
            // shows a message and nothing starts.
            if (string.IsNullOrEmpty(OrderNos))
            {
                MessageBoxHelper.ShowMessage("请输入要查询的订单号");
                return;
            }

            if (SelectShopItem == null)
            {
                MessageBoxHelper.ShowMessage("请选择商铺");
                return;
            }

            OrderNos = OrderNos.Replace(",", ",");
            // Only one trailing comma is removed, so "1,2," becomes "1,2" before splitting.
            if (OrderNos.EndsWith(","))
            {
                OrderNos = OrderNos.Substring(0, OrderNos.Length - 1);
            }
            vals = OrderNos.Split(',');

            foreach (var item in vals)
            {
                // The pattern also matches an empty item, so input such as "1,,2" passes this
                // check with an empty entry.
                if (!Regex.IsMatch(item, @"^[0-9]*$"))
                {
                    MessageBoxHelper.ShowMessage("导入的数据中，存在非法字符串");
                    return;
                }
            }

            // The 100 limit applies after duplicates are removed: 120 entries containing 30
            // repeats give 90 numbers and pass.
            values = vals.Distinct().ToArray();

            if (values.Length > 100)
            {
                MessageBoxHelper.ShowMessage("查询的数量多于100条!");
                return;
            }

            try
            {
                // A SellerId of 0 or less, or a blank ApiLicence, stops the run; an exception
                // while reading these shows its message and also returns.
                if (SelectShopItem.SellerId <= 0)
                {
                    MessageBoxHelper.ShowMessage("商铺信息读取失败");
                    return;
                }

                if (string.IsNullOrWhiteSpace(SelectShopItem.ApiLicence))
                {
                    MessageBoxHelper.ShowMessage("该商铺未授权不能操作");
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage("读取信息错误:"+ex.Message);
                return;
            }

            ProcessMaximum = vals.Length;
            this.SearchPDDOrderResult.Clear();
            Freshs(1);

            // RunWorkerAsync throws if the worker is still busy; DownloadIsEnable is false from
            // Freshs(1) until RunWorkerCompleted sets it back.
            BackgroundWorker1.RunWorkerAsync(values);
        }

        /// <summary>
        /// 线程方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            SearchPDDOrderMessage message = null;
            // Argument is the distinct order-number array from DownloadTrade. Each number gets
            // exactly one final message with IsOutput true, and every report passes the loop index
            // i as progress.
            string[] arr = (string[])e.Argument;

            for (int i = 0; i < arr.Length; i++)
            {
                string TradeNo = arr[i];

                //当前正在查询的订单
                message = new SearchPDDOrderMessage();
                // This in-progress message has IsOutput false, so when it is reported
                // ProgressChanged writes its text to SearchState instead of the result list.
                message.TradeNo = TradeNo;
                message.Created = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
                message.IsSuccess = false;
                message.FontForeground = "";
                message.ErrorMsg = "正在查询订单:" + TradeNo;
                message.IsOutput = false;

                try
                {
                    // Waits one second before each API request, so a batch of 100 numbers takes at
                    // least 100 seconds.
                    Thread.Sleep(1000);

                    //通过订单号获取拼多多订单信息
                    ApiResult<string> apiresult = ZenmetraApiService.RetryPostTask(SyncSession.Token, SelectShopItem.SellerId, SelectShopItem.SessionKey, TradeNo);
                    // A failed API result, empty data, an undecodable payload or an order_sn
                    // different from the requested number each produce an error message and move
                    // on to the next number without touching the database.
                    if (!apiresult.result)
                    {
                        message = new SearchPDDOrderMessage();
                        message.TradeNo = TradeNo;
                        message.Created = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
                        message.IsSuccess = false;
                        message.FontForeground = "Ivory";
                        message.ErrorMsg = string.Format("通过拼多多接口获取交易数据失败：{0}{1}", apiresult.code,apiresult.msg);
                        message.IsOutput = true;
                        BackgroundWorker1.ReportProgress(i, message);
                        continue;
                    }

                    //如果返回结果为空，则报错
                    if (string.IsNullOrEmpty(apiresult.data))
                    {
                        message = new SearchPDDOrderMessage();
                        message.TradeNo = TradeNo;
                        message.Created = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
                        message.IsSuccess = false;
                        message.FontForeground = "Ivory";
                        message.ErrorMsg = "通过拼多多接口获取交易数据失败，返回数据为空";
                        message.IsOutput = true;
                        BackgroundWorker1.ReportProgress(i, message);
                        continue;
                    }

                    //此处开始转换数据格式
                    PDDTrade SearResult = PayloadDecoder.DeserializePayload<PDDTrade>(apiresult.data);
                    if (SearResult == null || string.IsNullOrWhiteSpace(SearResult.order_sn))
                    {
                        message = new SearchPDDOrderMessage();
                        message.TradeNo = TradeNo;
                        message.Created = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
                        message.IsSuccess = false;
                        message.FontForeground = "Ivory";
                        message.ErrorMsg = "通过拼多多接口获取交易数据失败：返回的数据无效";
                        message.IsOutput = true;
                        BackgroundWorker1.ReportProgress(i, message);
                        continue;
                    }

                    //判断从拼多多获取信息的订单号和搜索的订单号是否一致，不一致则跳过
                    if (!SearResult.order_sn.Equals(TradeNo)) 
                    {
                        message = new SearchPDDOrderMessage();
                        message.TradeNo = TradeNo;
                        message.Created = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
                        message.IsSuccess = false;
                        message.FontForeground = "Ivory";
                        message.ErrorMsg = "通过拼多多接口获取交易数据失败：拼多多订单号与查询的订单号不一致[" + SearResult.order_sn + "]";
                        message.IsOutput = true;
                        BackgroundWorker1.ReportProgress(i, message);
                        continue;
                    }

                    //根据订单号检测系统中是否已经存在该订单号对应的交易
                    try
                    {
                        // Existing trades are looked up by the shop's ShopId together with the
                        // order_sn returned by the API.
                        string tradeNo = SearResult.order_sn;
                        TradeInfo ExistsTrade = OpenTrade.GetByTradeNo(SelectShopItem.ShopId, tradeNo);
                        bool isFirst;
                        // No existing trade: a new TradeInfo is created for this shop and isFirst
                        // marks it for Add. With an existing trade, a LastUpdateTime later than
                        // updated_at is reported as a success and the number is skipped; an equal
                        // or earlier time falls through to an update. An empty or unparsable
                        // updated_at makes DateTime.Parse throw, which the inner catch reports.
                        if (ExistsTrade == null)//*没有，准备新建交易
                        {
                            isFirst = true;

                            ExistsTrade = new TradeInfo();
                            ExistsTrade.ShopType = SelectShopItem.ShopType;
                            ExistsTrade.ShopIdent = SelectShopItem.ShopIdent;
                            ExistsTrade.ShopId = SelectShopItem.ShopId;
                        }
                        else
                        {
                            //判断导入的交易是否已经是新的数据
                            //如果不是新的数据，则不须要导入
                            if (ExistsTrade.LastUpdateTime > DateTime.Parse(SearResult.updated_at))
                            {
                                message = new SearchPDDOrderMessage();
                                message.TradeNo = TradeNo;
                                message.Created = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
                                message.IsSuccess = true;
                                message.FontForeground = "DarkGoldenrod";
                                message.ErrorMsg = "该交易数据已经是最新的;可以直接在前台查询==》交易管理==》查询订单";
                                message.IsOutput = true;
                                BackgroundWorker1.ReportProgress(i, message);
                                continue;
                            }
                            else 
                            {
                                isFirst = false;
                            }
                        }

                        //支付时间
                        ExistsTrade.PayTime = (string.IsNullOrEmpty(SearResult.confirm_time))?ConstInfo.MySqlMaxDate:DateTime.Parse(SearResult.confirm_time);

                        //设置为可见
                        ExistsTrade.Visible = true;

                        //基础显示数据
                        ExistsTrade.TradeNo = tradeNo;
                        // Time fields map an empty string to ConstInfo.MySqlMaxDate and otherwise
                        // use DateTime.Parse, so an unparsable value throws into the inner catch;
                        // EndTime is always MySqlMaxDate. BuyerIdent, BuyerName and ReceiverName
                        // all come from receiver_name.
                        ExistsTrade.BuyerIdent = SearResult.receiver_name ?? "";
                        ExistsTrade.BuyerName = SearResult.receiver_name ?? "";
                        ExistsTrade.Type = "";
                        ExistsTrade.TypeDesc = "";
                        ExistsTrade.PostFee = SearResult.postage;
                        ExistsTrade.PayFeePoint = 0;
                        // TotalCash, PayFeeTotal and SellerRecvRefund all take the same pay_amount
                        // value.
                        ExistsTrade.TotalCash = SearResult.pay_amount;
                        ExistsTrade.PayFeeTotal = SearResult.pay_amount;
                        ExistsTrade.SellerRecvRefund = SearResult.pay_amount;
                        // The numeric order_status is stored as text here and also converted,
                        // together with refund_status, into StateInt and StateDesc.
                        ExistsTrade.State = SearResult.order_status.ToString();

                        //设置交易状态
                        ExistsTrade.StateInt = (int)AddressSplitter.GetTradeStatus(SearResult.order_status.ToString(), SearResult.refund_status.ToString());
                        //设置交易状态名称
                        ExistsTrade.StateDesc = AddressSplitter.ExtractDetail(SearResult.order_status.ToString());

                        //买家备注
                        ExistsTrade.BuyerRemark = TextHelpers.TruncateText(SearResult.remark ?? "", 255, true).Replace("\r", "").Replace("\n", "");

                        //设置收货人姓名
                        ExistsTrade.ReceiverName = SearResult.receiver_name ?? "";

                        //收货人电话
                        bool isMobile = TextHelpers.IsValidAltFormat(SearResult.receiver_phone ?? "");
                        // When IsValidAltFormat accepts the phone value it is stored as
                        // ReceiverMobile with ReceiverPhone empty; otherwise the reverse.
                        if (isMobile)
                        {
                            ExistsTrade.ReceiverPhone = "";
                            ExistsTrade.ReceiverMobile = SearResult.receiver_phone ?? "";
                        }
                        else
                        {
                            ExistsTrade.ReceiverPhone = SearResult.receiver_phone ?? "";
                            ExistsTrade.ReceiverMobile = "";
                        }

                        //订单创建时间
                        ExistsTrade.CreateTime = (string.IsNullOrEmpty(SearResult.created_time))?ConstInfo.MySqlMaxDate:DateTime.Parse(SearResult.created_time);
                        //交易结束时间
                        ExistsTrade.EndTime = ConstInfo.MySqlMaxDate;
                        //发货时间
                        ExistsTrade.ConsignTime = (String.IsNullOrEmpty(SearResult.shipping_time))?ConstInfo.MySqlMaxDate:DateTime.Parse(SearResult.shipping_time);
                        //卖家备注 
                        ExistsTrade.SellerRemark = TextHelpers.TruncateText(SearResult.remark ?? "", 255, true).Replace("\r", "").Replace("\n", "");

                        //物流公司的ID
                        ExistsTrade.TransportType = "";
                        //发票抬头的值
                        ExistsTrade.InvoiceTitle = "";
                        //发票内容值 
                        ExistsTrade.InvoiceContent = "";
                        //买家邮编
                        ExistsTrade.ReceiverZip = "";

                        //拆分收货地址
                        SearResult.province = SearResult.province.Replace("省", "").Replace("壮族自治区", "").Replace("维吾尔自治区", "").Replace("回族自治区", "").Replace("自治区", "");
                        // province has already lost its suffixes before splitting, for example
                        // "广东省" becomes "广东". The longer suffixes are removed before the bare one,
                        // so "广西壮族自治区" becomes "广西" rather than "广西壮族". RegionId is resolved from
                        // the split parts, so it must come after this step.
                        Tuple<string, string, string, string> address = AddressSplitter.SplitAddress(SearResult.province, SearResult.city, SearResult.town, SearResult.address);
                        ExistsTrade.ReceiverState = address.Item1;
                        ExistsTrade.ReceiverCity = address.Item2;
                        ExistsTrade.ReceiverDistrict = address.Item3;
                        ExistsTrade.ReceiverAddress = address.Item4;

                        //货到付款费用
                        ExistsTrade.CodFee = 0;

                        //最后更新时间
                        ExistsTrade.LastUpdateTime = (string.IsNullOrEmpty(SearResult.updated_at))?ConstInfo.MySqlMaxDate:DateTime.Parse(SearResult.updated_at);

                        //货到付款状态
                        ExistsTrade.CodStatus = "";

                        //地区编号
                        ExistsTrade.RegionId = RegionResolver.ResolveRegionIdFiltered(ExistsTrade.ReceiverState, ExistsTrade.ReceiverCity, ExistsTrade.ReceiverDistrict);

                        //退款状态
                        ExistsTrade.RefundStatus = (int)AddressSplitter.GetRefundType(SearResult.refund_status.ToString());
 
                        // Builds a comma-joined title from all item names and totals the piece
                        // count and price over item_list; an empty list leaves an empty title with
                        // both totals at 0.
                        string str = "";
                        int count = 0;
                        double money = 0;

                        //拼接交易商品信息,计算交易商品件数和总价
                        foreach (PDDOrder pddOrder in SearResult.item_list)
                        {
                            str += pddOrder.goods_name + ",";
                            count += pddOrder.goods_count;
                            // goods_price is multiplied by goods_count for each line. Lines
                            // (price 10, count 3) and (price 5, count 1) give GoodsMoney 35 and
                            // GoodsAmount 4.
                            money += pddOrder.goods_price * pddOrder.goods_count;
                        }

                        //设置交易的商品总价
                        ExistsTrade.GoodsMoney = money;

                        // Drops the trailing separator, so names A and B give "A,B".
                        if (str.Length > 0)
                        {
                            str = str.Substring(0, str.Length - 1);
                        }

                        //设置交易所有订单的购买件数
                        ExistsTrade.GoodsAmount = count;
                        //手工调整价
                        ExistsTrade.DiscountFee = SearResult.discount_amount;

                        //订单商品标题
                        ExistsTrade.GoodsTitle = TextHelpers.TruncateText(str, 255, true);

                        //操作人
                        ExistsTrade.OrderTaker = "";
                        //组合商品名称
                        ExistsTrade.ComboInfo = "";

                        //开启事务，由于导入交易和导入订单的操作必须保持一致性，要么一起成功，要么一起失败
                        MySqlTransaction trans = DbAccess.GetDbTransaction();
                        // The trade row and all of its order rows are written through this one
                        // transaction, so they are committed together or not at all.
                        string _DlyCorp = "";
                        string _DlyBillNo = "";
                        // With tradeFlag nonzero, both branches below set SellerFlag to it; an
                        // existing trade keeps its own SellerFlag only when tradeFlag is 0.
                        int tradeFlag = 206;

                        try
                        {
                            try
                            {
                                //设置物流信息
                                if (!(string.IsNullOrEmpty(_DlyCorp) && string.IsNullOrEmpty(_DlyBillNo)))
                                {

                                    ExistsTrade.DlyCorp = _DlyCorp;
                                    ExistsTrade.DlyBillNo = _DlyBillNo;
                                }

                                //设置交易物流状态
                                if (ExistsTrade.StateInt == 3 || ExistsTrade.StateInt == 5)
                                {
                                    // When StateInt is 3 or 5, the delivery, ship-bill and ship
                                    // statuses become 2, 2 and 1; any other state resets all three
                                    // to 0.
                                    ExistsTrade.DlyBillStatus = 2;
                                    ExistsTrade.ShipBillStatus = 2;
                                    ExistsTrade.ShipStatus = 1;
                                }
                                else
                                {
                                    ExistsTrade.DlyBillStatus = 0;
                                    ExistsTrade.ShipBillStatus = 0;
                                    ExistsTrade.ShipStatus = 0;
                                }

                                //设置交易标记
                                if (isFirst)
                                {
                                    ExistsTrade.SellerFlag = tradeFlag;
                                }
                                else
                                {
                                    ExistsTrade.SellerFlag = tradeFlag == 0 ? ExistsTrade.SellerFlag : tradeFlag;
                                }
                                //存在即修改，不存在即新增
                                //如果是新创建的交易数据添加交易
                                //否则修改交易
                                if (isFirst)
                                {
                                    // Add returns the new TradeId, which every order row below
                                    // needs, so the trade must be written before the order loop.
                                    ExistsTrade.TradeId = OpenTrade.Add(ExistsTrade, trans);
                                }
                                else
                                {
                                    OpenTrade.Update(ExistsTrade, trans);
                                }

                                //添加订单数据到订单表中
                                foreach (PDDOrder pddOrder in SearResult.item_list)
                                {
                                    //订单数据
                                    OrderInfo pddInfo = new OrderInfo();
                                    pddInfo.TradeId = ExistsTrade.TradeId;
                                    pddInfo.OriginalName = pddOrder.goods_name ?? "";
                                    pddInfo.ItemName = pddOrder.goods_name ?? "";
                                    pddInfo.DealPrice = pddOrder.goods_price;
                                    pddInfo.DealCount = pddOrder.goods_count;
                                    pddInfo.StockCode = pddOrder.sku_id;
                                    pddInfo.StockAttr = pddOrder.goods_spec ?? "";
                                    pddInfo.SellCode = pddOrder.outer_id ?? "";
                                    pddInfo.ItemCode = pddOrder.goods_id ?? "";
                                    // The key combines trade id, goods id and SKU id, for example
                                    // TradeId 12, goods_id "A" and sku_id 7 give "12_A_7"; GetBy
                                    // uses it so a repeated import updates the same order row
                                    // instead of adding one.
                                    pddInfo.OrderNo = string.Format("{0}_{1}_{2}", ExistsTrade.TradeId, pddOrder.goods_id, pddOrder.sku_id);

                                    //存在即修改，不存在即新增
                                    OrderInfo ObjInfo = OpenOrder.GetBy(ExistsTrade.TradeId, pddInfo.OrderNo, trans);

                                    // The existing OrderId is copied onto the new object so that
                                    // Update targets the stored row.
                                    if (ObjInfo != null)
                                    {
                                        pddInfo.OrderId = ObjInfo.OrderId;
                                        OpenOrder.Update(pddInfo, trans);
                                    }
                                    else
                                    {
                                        OpenOrder.Add(pddInfo, trans);
                                    }
                                }

                                // Reached only when the trade and every order row are written; an
                                // exception earlier skips Commit, so nothing from this number is
                                // committed.
                                trans.Commit();

                                // Reports the in-progress message, which goes to SearchState; the
                                // final result for this number is reported after the try block.
                                BackgroundWorker1.ReportProgress(i, message);
                            }
                            finally
                            {
                                // Closes the connection whether or not the commit happened, before
                                // the outer finally disposes the transaction.
                                trans.Connection.Close();
                            }
                        }
                        finally
                        {
                            if (trans != null)
                            {
                                trans.Dispose();
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Catches failures from the lookup, field mapping and database writes,
                        // reports them with the exception text and moves to the next number;
                        // unlike the outer catch it does not log.
                        message = new SearchPDDOrderMessage();
                        message.TradeNo = TradeNo;
                        message.Created = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
                        message.IsSuccess = false;
                        message.FontForeground = "Ivory";
                        message.ErrorMsg = "通过拼多多接口获取交易数据失败：下载失败[" + ex.Message + "]";
                        message.IsOutput = true;
                        BackgroundWorker1.ReportProgress(i, message);
                        continue;
                    }

                    // Reached only after a successful commit; every earlier outcome ended with
                    // continue.
                    message = new SearchPDDOrderMessage();
                    message.TradeNo = TradeNo;
                    message.Created = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
                    message.IsSuccess = true;
                    message.FontForeground = "DarkGoldenrod";
                    message.ErrorMsg = "下载完成";
                    message.IsOutput = true;
                    BackgroundWorker1.ReportProgress(i, message);
                }
                catch (Exception ex)
                {
                    // Catches failures outside the database block, such as the API call or
                    // deserialization, logs them with the order number and reports them; the loop
                    // then carries on with the next number.
                    log.ErrorFormat("线程发生异常,订单号[{0}]:{1}", TradeNo, ex);

                    message = new SearchPDDOrderMessage();
                    message.TradeNo = TradeNo;
                    message.Created = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
                    message.IsSuccess = false;
                    message.FontForeground = "Ivory";
                    message.ErrorMsg = "下载失败: " + ex.Message;
                    message.IsOutput = true;
                    BackgroundWorker1.ReportProgress(i, message);

                }
            }
        }

        /// <summary>
        /// 通线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that started the run when that thread has
            // a synchronization context, such as the UI thread. Adding 1 to the index makes the
            // bar count finished entries: index 0 shows 1.
            this.ProcessValue = e.ProgressPercentage + 1;
            SearchPDDOrderMessage message = (SearchPDDOrderMessage)e.UserState;
            if (message.IsOutput)
            {
                // Inserting at 0 keeps the newest outcome at the top of the list.
                this.SearchPDDOrderResult.Insert(0, message);
            }
            else
            {
                this.SearchState = message.ErrorMsg;
            }
        }

        /// <summary>
        /// 通线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Runs after the loop ends; per-number errors were already caught inside DoWork, so
            // this only updates the status and enables another download.
            SearchState = "查询完成";
            DownloadIsEnable = true;
        }

        private static bool GetIsForPDD(object Shope)
        {
            // Used as the Where filter when loading shops; the argument is cast to LoginInfo, and
            // ShopType must equal "PDD" exactly, case included.
            return (Shope as LoginInfo).ShopType.Equals("PDD");
        }
    }
}
