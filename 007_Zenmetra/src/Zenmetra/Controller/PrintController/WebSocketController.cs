using System;
using WebSocket4Net;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using System.Collections.Generic;
using System.Linq;
using SuperSocket.ClientEngine;
using log4net;
using Zenmetra.Utility;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;

using Microsoft.Win32;
using Zenmetra.BLL;
using System.Reflection;

namespace Zenmetra.Controller.PrintController
{
    /// <summary>
    /// One instance owns one socket and one set of per-trade state fields. Print, Prints and the
    /// value helpers all read and write the same _currentTrade and _loginInfo, so calls on one
    /// instance must not overlap.
    /// </summary>
    public class WebSocketController
    {
        /// <summary>
        /// Created and opened in the constructor. Every request in this class goes out through this
        /// socket, and every reply comes back through OnMessageReceived.
        /// </summary>
        private readonly WebSocket Socket;
        /// <summary>
        /// Used by both print paths: GetByTradeNo loads each merged trade, and UpdatePrintNoV2
        /// stores the waybill fields on it.
        /// </summary>
        private Trade bll = new Trade();
        private UserDlyForms _userDlyFormsBll = new UserDlyForms();
        /// <summary>
        /// Only used in Print's MdType 1 branch, to load the trades whose SellerRecvRefund values
        /// are summed into the COD and receiver-pay amounts.
        /// </summary>
        private Trade _tradeListBll = new Trade();
        /// <summary>
        /// Static, so it is shared by every instance and by the heartbeat task. Each sender assigns
        /// it and then copies it into its request straight away.
        /// </summary>
        private static string _lastRequestId = "";
        /// <summary>
        /// The logger is named after this class through reflection on the static constructor's
        /// declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds the raw registry value read in the static constructor. It is typed object, so it
        /// is null-checked and converted with ToString before use.
        /// </summary>
        private static object _installPath;
        /// <summary>
        /// Root for the template PNG and JSON files under 200-SystemFolder\TemplateFile. It is set
        /// once per process and used by both print paths.
        /// </summary>
        private static string _templateRootPath;
        /// <summary>
        /// Built lazily by GenActualValue from UcodeKeyIds. Each key is the string LookupString
        /// returns for an id, and the value is that id's position in the array, which is the case
        /// number in GenActualValue's switch.
        /// </summary>
        private static Dictionary<string, int> _ucodeIndex;
        /// <summary>
        /// Order matters: the entry at position i selects case i in GenActualValue. There are 59
        /// entries, matching cases 0 to 58, so inserting, removing or reordering one shifts every
        /// later case. Two ids that resolve to the same string would make Dictionary.Add throw
        /// while the index is being built.
        /// </summary>
        private static readonly int[] UcodeKeyIds =
        {
            17250, 17272, 17296, 17326, 17352, 17378, 17404, 17426, 17446, 17472,
            17492, 17510, 17080, 17530, 17542, 17558, 17574, 17590, 17610, 20828,
            17636, 17658, 17678, 17698, 17724, 17752, 17776, 17800, 17824, 17850,
            17868, 17892, 17910, 17930, 17948, 17972, 17998, 18034, 18058, 18084,
            18112, 18146, 18158, 18172, 18186, 18200, 18226, 18252, 18282, 20846,
            18304, 18338, 18380, 18422, 18474, 20868, 20890, 20914, 20936
        };
        /// <summary>
        /// Backing delegates for the public events. They are null-checked and invoked directly when
        /// raised, and the add/remove accessors below replace them atomically.
        /// </summary>
        private EventHandler<CNPrintEventArgs> _printEvent;
        private EventHandler<DocumentStatusEventArgs> _documentStatusEvent;
        private EventHandler<ErrorEventArgs> _errorEvent;
        private EventHandler<SetPrinterEventArgs> _setPrinterEvent;
        private EventHandler<CNPrintersEventArgs> _printersEvent;

        /// <summary>
        /// The trade whose properties GetPrefix reads through reflection. Print and Prints set it
        /// before generating custom-area values for that trade.
        /// </summary>
        public TradeInfo _currentTrade;
        /// <summary>
        /// Shop and sender details for the trade being printed, loaded by ShopId. The sender fields
        /// read it without a null check, while GenActualValue's cases check it for null.
        /// </summary>
        private LoginInfo _loginInfo;
        /// <summary>
        /// Assigned by Prints only. The batch loop iterates this field rather than the parameter.
        /// </summary>
        private IEnumerable<TradeInfo> _currentTrades;

        /// <summary>
        /// The accessors reproduce what a field-like event does, without a lock. They read the
        /// current delegate, build a combined one, and publish it with CompareExchange only if the
        /// field still holds what was read. Otherwise they retry with the value another thread
        /// stored.
        /// </summary>
        public event EventHandler<CNPrintEventArgs> PrintEvent
        {
            // If another thread adds a handler between the read and the CompareExchange, the
            // exchange returns that newer delegate. The loop then combines again, so neither
            // handler is lost.
            add
            {
                EventHandler<CNPrintEventArgs> previousHandler;
                EventHandler<CNPrintEventArgs> currentHandler = this._printEvent;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<CNPrintEventArgs> newHandler = (EventHandler<CNPrintEventArgs>)Delegate.Combine(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<CNPrintEventArgs>>(ref _printEvent, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            // Delegate.Remove returns the list unchanged when the handler is not subscribed.
            // Removing an unknown handler therefore just completes after one successful exchange.
            remove
            {
                EventHandler<CNPrintEventArgs> previousHandler;
                EventHandler<CNPrintEventArgs> currentHandler = this._printEvent;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<CNPrintEventArgs> newHandler = (EventHandler<CNPrintEventArgs>)Delegate.Remove(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<CNPrintEventArgs>>(ref _printEvent, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        /// <summary>
        /// Raised by OnMessageReceived when a reply's cmd is "printDocumentStatus". It uses the
        /// same compare-and-swap subscription pattern as PrintEvent.
        /// </summary>
        public event EventHandler<DocumentStatusEventArgs> PrintDocumentStatusEvent
        {
            add
            {
                EventHandler<DocumentStatusEventArgs> previousHandler;
                EventHandler<DocumentStatusEventArgs> currentHandler = this._documentStatusEvent;

                do
                {
                    previousHandler = currentHandler;
                    EventHandler<DocumentStatusEventArgs> newHandler =
                        (EventHandler<DocumentStatusEventArgs>)Delegate.Combine(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DocumentStatusEventArgs>>(
                        ref _documentStatusEvent, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                EventHandler<DocumentStatusEventArgs> previousHandler;
                EventHandler<DocumentStatusEventArgs> currentHandler = this._documentStatusEvent;

                do
                {
                    previousHandler = currentHandler;
                    EventHandler<DocumentStatusEventArgs> newHandler =
                        (EventHandler<DocumentStatusEventArgs>)Delegate.Remove(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DocumentStatusEventArgs>>(
                        ref _documentStatusEvent, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        /// <summary>
        /// Raised from every catch block in the request methods, from OnMessageReceived failures
        /// and from socket errors. The args carry only the exception message.
        /// </summary>
        public event EventHandler<ErrorEventArgs> ErrorEvent
        {
            add
            {
                EventHandler<ErrorEventArgs> previousHandler;
                EventHandler<ErrorEventArgs> currentHandler = this._errorEvent;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<ErrorEventArgs> newHandler =
                        (EventHandler<ErrorEventArgs>)Delegate.Combine(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ErrorEventArgs>>(
                        ref _errorEvent, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                EventHandler<ErrorEventArgs> previousHandler;
                EventHandler<ErrorEventArgs> currentHandler = this._errorEvent;

                do
                {
                    previousHandler = currentHandler;
                    EventHandler<ErrorEventArgs> newHandler =
                        (EventHandler<ErrorEventArgs>)Delegate.Remove(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ErrorEventArgs>>(
                        ref _errorEvent, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        /// <summary>
        /// Raised for replies whose cmd is "printer.set", which answer SetPrinterSize and
        /// SetPrinterLogo. Replies to SetPrinter's "exception.printer.set" have no branch and raise
        /// nothing.
        /// </summary>
        public event EventHandler<SetPrinterEventArgs> SetPrinterEvent
        {
            add
            {
                EventHandler<SetPrinterEventArgs> previousHandler;
                EventHandler<SetPrinterEventArgs> currentHandler = this._setPrinterEvent;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<SetPrinterEventArgs> newHandler = (EventHandler<SetPrinterEventArgs>)Delegate.Combine(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SetPrinterEventArgs>>(ref _setPrinterEvent, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                EventHandler<SetPrinterEventArgs> previousHandler;
                EventHandler<SetPrinterEventArgs> currentHandler = this._setPrinterEvent;

                do
                {
                    previousHandler = currentHandler;
                    EventHandler<SetPrinterEventArgs> newHandler =
                        (EventHandler<SetPrinterEventArgs>)Delegate.Remove(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SetPrinterEventArgs>>(
                        ref _setPrinterEvent, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        /// <summary>
        /// Raised for "getPrinters" replies, which HeartBeatStart requests every three seconds. The
        /// sender argument passed is the string "printer.set", not "getPrinters".
        /// </summary>
        public event EventHandler<CNPrintersEventArgs> CNPrintEvent
        {
            add
            {
                EventHandler<CNPrintersEventArgs> previousHandler;

                EventHandler<CNPrintersEventArgs> currentHandler = this._printersEvent;

                do
                {
                    previousHandler = currentHandler;

                    EventHandler<CNPrintersEventArgs> newHandler =
                        (EventHandler<CNPrintersEventArgs>)Delegate.Combine(previousHandler, value);

                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<CNPrintersEventArgs>>(
                        ref _printersEvent, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                EventHandler<CNPrintersEventArgs> previousHandler;

                EventHandler<CNPrintersEventArgs> currentHandler = this._printersEvent;

                do
                {

                    previousHandler = currentHandler;

                    EventHandler<CNPrintersEventArgs> newHandler =
                        (EventHandler<CNPrintersEventArgs>)Delegate.Remove(previousHandler, value);

                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<CNPrintersEventArgs>>(
                        ref _printersEvent, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        /// <summary>
        /// Runs once per process, before the first instance is created. It reads a registry value
        /// with "" as the default. An empty result falls back to SysConfig.DataRootPath; otherwise
        /// a looked-up subfolder is appended to the install path.
        /// </summary>
        static WebSocketController()
        {
            _installPath = global::App.Dashboard.MainWindowViewModel.ReadRegistryValue(LookupString(21268), LookupString(21340), "");
            // Both null and an empty string choose the fallback. The null check comes first,
            // because ToString on a null object would throw.
            if (_installPath == null || string.IsNullOrEmpty(_installPath.ToString()))
            {
                _templateRootPath = SysConfig.DataRootPath;
            }
            else
            {
                // Path.Combine inserts a separator only when needed, so an install path with or
                // without a trailing backslash gives the same root.
                _templateRootPath = Path.Combine(_installPath.ToString(), LookupString(21374));
            }
        }

        /// <summary>
        /// 构造函数实始化Socket项目
        /// </summary>
        public WebSocketController()
        {

            // 实始化方法（并未建立任何连接）
            Socket = new WebSocket("ws://127.0.0.1:20250", "", null, null, "", "", WebSocketVersion.None, null);

            // The four handlers are attached before Open, so an Opened or Error event raised
            // during connection still reaches them. Any exception here is logged and swallowed,
            // leaving an instance whose socket may not be open.
            try
            {
                // 连接服务器成功事件（WebSocket连接成功，并不是Socket服务应用连接成功！！！）
                Socket.Opened += new EventHandler(WebSockOpened);
                // 连接错误事件
                Socket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(WebSockError);
                // 收到服务端消息事件
                Socket.MessageReceived += new EventHandler<MessageReceivedEventArgs>(OnMessageReceived);
                // 断开连接
                Socket.Closed += new EventHandler(WebSockClosed);

                // 打开WebSocket 连接
                Socket.Open();
            }
            catch (Exception e)
            {
                log.ErrorFormat("WebSocket连接异常", e);
            }
        }

        /// <summary>
        /// Every resource text in this class is fetched by numeric id here: property names, format
        /// strings, suffixes and separators. What each id resolves to is defined by the resource
        /// table, not by this class.
        /// </summary>
        private static string LookupString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// 断开WebSocket 连接
        /// </summary>
        public void Close()
        {
            // Closes the socket; the Closed handler does nothing. Nothing in this class reopens
            // the connection afterwards, so later sends go through a closed socket.
            Socket.Close();
        }

        /// <summary>
        /// Formats the synchronized local time as year, month, day, hour, minute, second and three
        /// millisecond digits, 17 characters in all. Two reads within the same millisecond return
        /// the same id.
        /// </summary>
        public string RequestId
        {
            //需要返回 yyyyMMddhhmmssfff 精确到毫秒
            get
            {
                var requestid = Clock.SyncSession.GetLocalNow().ToString("yyyyMMddhhmmssfff");
                return requestid;
            }
        }

        /// <summary>
        /// 批量打印
        /// </summary>
        public void Prints(IEnumerable<TradeInfo> currentTrades, KDPrintTemplate template, UserDlyFormsInfo model)
        {
            // Every trade goes into one request, sent once after the loop. An exception escaping
            // the per-trade DB block, such as a null _loginInfo while the sender fields are
            // filled, aborts the whole batch before Send. Nothing from that batch is printed.
            try
            {
                // Stored so the loop iterates the field. The last element's trade and login info
                // remain in _currentTrade and _loginInfo after the call.
                _currentTrades = currentTrades;

                // The nested task initializer has no new, so it sets properties on the task object
                // PrintRequest already holds. PrintRequest must therefore construct task and its
                // documents list itself.
                var request = new PrintRequest()
                {
                    cmd = "print",
                    version = "1.0",
                    requestID = RequestId,
                    task =
                        {
                            taskID = Clock.SyncSession.GetLocalNow().ToString("yyyyMMddhhmmssfff"),
                            preview = false,
                            previewType = "pdf",
                            printer = model.PrinterName
                        }
                };
                // Each iteration sets _currentTrade and _loginInfo first, because the custom-area
                // loop later in the same iteration reads them through GenActualValue.
                foreach (var t in _currentTrades)
                {
                    //拆单先更新
                    try
                    {
                        _currentTrade = t;
                        // This assignment sits inside the inner try. If the shop lookup throws,
                        // _loginInfo keeps the previous trade's value, or null on the first trade,
                        // and the sender fields below use that.
                        _loginInfo = LoginSupport.ShopLoader.LoadShopCollection().Get(t.ShopId);
                        // A merged shipment carries several trade numbers joined by '#'. For
                        // example, "A#B" updates trade A and then trade B with the same waybill
                        // number, print number and routing data.
                        var tradeNos = t.TradeNo.Split('#');
                        //拆单需要额外处理
                        foreach (var tradeNo in tradeNos)
                        {
                            // If a trade number is not found and this returns null, the next
                            // assignment throws. The catch then logs it and skips the remaining
                            // numbers, but printing still goes ahead for this trade.
                            var tempTradeInfo = bll.GetByTradeNo(t.ShopId, tradeNo);
                            tempTradeInfo.PrintNo = t.PrintNo;
                            tempTradeInfo.DlyBillNo = t.DlyBillNo;
                            tempTradeInfo.DlyForm = t.DlyForm;
                            tempTradeInfo.DlyCorpCode = t.DlyCorpCode;
                            tempTradeInfo.DlyCorp = model.DlyCorpName;
                            tempTradeInfo.MailnoPosition = t.MailnoPosition;
                            tempTradeInfo.PackageCenterCode = t.PackageCenterCode;
                            tempTradeInfo.PackageCenterName = t.PackageCenterName;
                            tempTradeInfo.RouteCode = t.RouteCode;
                            // Status 1 is written to every merged trade together with the waybill
                            // fields in a single UpdatePrintNoV2 call per trade.
                            tempTradeInfo.DlyBillStatus = 1;
                            tempTradeInfo.CodeValue = t.CodeValue ?? "";
                            tempTradeInfo.CodeTitle = t.CodeTitle;
                            bll.UpdatePrintNoV2(tempTradeInfo);
                        };
                    }
                    catch (Exception e)
                    {
                        log.ErrorFormat("WebSocketController单个打印,DB更新出错：{0}", e);
                    }

                    // The document id is the full TradeNo, '#' separators included, so one printed
                    // document represents all the merged trades.
                    var qrQQ_document = new Document();
                    qrQQ_document.documentID = t.TradeNo;
                    var qrQQ_content = new Content();
                    var qrQQ_data = new Data();
                    qrQQ_data.recipient.address.city = t.ReceiverCity;
                    qrQQ_data.recipient.address.district = t.ReceiverDistrict;
                    qrQQ_data.recipient.address.province = t.ReceiverState;
                    qrQQ_data.recipient.address.detail = t.ReceiverAddress;
                    qrQQ_data.recipient.mobile = t.ReceiverMobile;
                    qrQQ_data.recipient.name = t.ReceiverName;
                    qrQQ_data.recipient.phone = t.ReceiverPhone;
                    qrQQ_data.sender.address.city = _loginInfo.ShopCity;
                    qrQQ_data.sender.address.detail = _loginInfo.ShopAddress;
                    qrQQ_data.sender.address.district = _loginInfo.ShopDistrict;
                    qrQQ_data.sender.address.province = _loginInfo.ShopState;
                    qrQQ_data.sender.mobile = _loginInfo.SenderMobile;
                    qrQQ_data.sender.phone = _loginInfo.SenderPhone;
                    qrQQ_data.sender.name = _loginInfo.SenderName;
                    qrQQ_data.waybillCode = t.DlyBillNo;

                    // MdType 3 takes a local PNG named after DlyCorpTBCode. Any other type asks
                    // CNTemplateController for a template URL, using GetSlTemplate when the form
                    // name contains "三联" and GeTemplate otherwise.
                    string picUrl;
                    if (model.MdType == 3)
                    {
                        picUrl = string.Format(@"{0}\{1}.png", Path.Combine(_templateRootPath, @"200-SystemFolder\TemplateFile"), model.DlyCorpTBCode);
                    }
                    else
                    {
                        if (model.FormName.Contains("三联"))
                        {
                            var tempslTemplate = CNTemplateController.GetSlTemplate(model.DlyCorpTBCode);
                            picUrl = tempslTemplate.TemplateUrl;
                        }
                        else
                        {
                            var tempTemplate = CNTemplateController.GeTemplate(model.DlyCorpTBCode);
                            picUrl = tempTemplate.TemplateUrl;
                        }
                    }

                    qrQQ_content.templateURL = picUrl;


                    // Package-centre fields and the sort position fall back to "" when null;
                    // origin and route fields are passed through as they are.
                    qrQQ_data.routingInfo.consolidation.code = t.PackageCenterCode ?? "";
                    qrQQ_data.routingInfo.consolidation.name = t.PackageCenterName ?? "";
                    qrQQ_data.routingInfo.origin.code = t.DlyCorpCode;
                    qrQQ_data.routingInfo.origin.name = t.ShippingBranchName;
                    qrQQ_data.routingInfo.routeCode = t.RouteCode;
                    qrQQ_data.routingInfo.sortation.name = t.MailnoPosition ?? "";
                    qrQQ_data.shippingOption = new ShippingOption();
                    qrQQ_data.shippingOption.code = t.CodeValue ?? "";

                    // A services object is created only when at least one of the nine trade
                    // service fields is non-empty. When all are empty, services stays null.
                    if (!(String.IsNullOrEmpty(t.SVC_COD) &&
                        String.IsNullOrEmpty(t.SVCPROMISEDELIVERY) &&
                        String.IsNullOrEmpty(t.TIMED_DELIVERY) &&
                        String.IsNullOrEmpty(t.PAYMENT_TYPE) &&
                        String.IsNullOrEmpty(t.SVC_INSURE) &&
                        String.IsNullOrEmpty(t.DELIVERY_HEAVY) &&
                        String.IsNullOrEmpty(t.SVC_PRIOR_DELIVERY) &&
                        String.IsNullOrEmpty(t.SVC_VIP) &&
                        String.IsNullOrEmpty(t.SVC_RECEIVER_PAY)))
                    {
                        // Each service object is attached only for a non-empty field. The
                        // value-carrying ones copy the trade's text.
                        qrQQ_data.shippingOption.services = new services();
                        if (!string.IsNullOrEmpty(t.SVC_COD))
                        {
                            qrQQ_data.shippingOption.services.SVC_COD = new SVC_COD() { value = t.SVC_COD };
                        }
                        if (!string.IsNullOrEmpty(t.SVCPROMISEDELIVERY))
                        {
                            qrQQ_data.shippingOption.services.SVCPROMISEDELIVERY = new SVCPROMISEDELIVERY() { promise_type = t.SVCPROMISEDELIVERY };
                        }
                        if (!string.IsNullOrEmpty(t.TIMED_DELIVERY))
                        {
                            qrQQ_data.shippingOption.services.TIMED_DELIVERY = new TIMED_DELIVERY() { value = t.TIMED_DELIVERY };
                        }
                        if (!string.IsNullOrEmpty(t.PAYMENT_TYPE))
                        {
                            qrQQ_data.shippingOption.services.PAYMENT_TYPE = new PAYMENT_TYPE() { value = t.PAYMENT_TYPE };
                        }
                        if (!string.IsNullOrEmpty(t.SVC_INSURE))
                        {
                            qrQQ_data.shippingOption.services.SVC_INSURE = new SVC_INSURE() { value = t.SVC_INSURE };
                        }
                        if (!string.IsNullOrEmpty(t.DELIVERY_HEAVY))
                        {
                            // DELIVERY_HEAVY, SVC_PRIOR_DELIVERY and SVC_VIP carry no value: the
                            // presence of the object is the whole signal, whatever the trade's
                            // text is.
                            qrQQ_data.shippingOption.services.DELIVERY_HEAVY = new DELIVERY_HEAVY();
                        }
                        if (!string.IsNullOrEmpty(t.SVC_PRIOR_DELIVERY))
                        {
                            qrQQ_data.shippingOption.services.SVC_PRIOR_DELIVERY = new SVC_PRIOR_DELIVERY();
                        }
                        if (!string.IsNullOrEmpty(t.SVC_VIP))
                        {
                            qrQQ_data.shippingOption.services.SVC_VIP = new SVC_VIP();
                        }
                        if (!string.IsNullOrEmpty(t.SVC_RECEIVER_PAY))
                        {
                            qrQQ_data.shippingOption.services.SVC_RECEIVER_PAY = new SVC_RECEIVER_PAY() { value = t.SVC_RECEIVER_PAY };
                        }
                    }

                    // In Prints the title is set after the services block. Print sets it before,
                    // and the order does not change the result.
                    qrQQ_data.shippingOption.title = t.CodeTitle;
                    qrQQ_content.data = qrQQ_data;
                    qrQQ_document.contents.Add(qrQQ_content);

                    // Only the existence of the JSON file named after UserFormId is checked; its
                    // contents are not read. When it exists, a second content with the same-named
                    // PNG template is added for the custom area.
                    string qrQQ_ImageUrl = string.Format(@"{0}\{1}.json", Path.Combine(_templateRootPath, @"200-SystemFolder\TemplateFile"), model.UserFormId);

                    if (File.Exists(qrQQ_ImageUrl))
                    {
                        var qrQQ_qrCodeImage_content = new Content();
                        qrQQ_qrCodeImage_content.templateURL = string.Format(@"{0}\{1}.png", Path.Combine(_templateRootPath, @"200-SystemFolder\TemplateFile"), model.UserFormId);

                        var data = new Dictionary<string, string>();
                        // The first occurrence of a ucode wins across items, then barcodes, then
                        // QR codes. If an item and a barcode share ucode "x", the item's value,
                        // generated with its name, is kept.
                        foreach (var item in template.items)
                        {
                            //跳过打印参数重复项
                            if (data.ContainsKey(item.ucode))
                                continue;

                            data.Add(item.ucode, GenActualValue(item.ucode, item.name));
                        }

                        // Barcodes and QR codes pass an empty name. A ucode resolving to case 41
                        // therefore yields "" for them instead of a template text.
                        foreach (var barCode in template.BarCodes)
                        {
                            if (data.ContainsKey(barCode.Ucode))
                                continue;
                            data.Add(barCode.Ucode, GenActualValue(barCode.Ucode, ""));
                        }

                        foreach (var barCode in template.QrCodes)
                        {
                            if (data.ContainsKey(barCode.Ucode))
                                continue;
                            data.Add(barCode.Ucode, GenActualValue(barCode.Ucode, ""));
                        }

                        qrQQ_qrCodeImage_content.data = data;
                        qrQQ_document.contents.Add(qrQQ_qrCodeImage_content);
                    }
                    // The document is added only after both contents are built. A failure
                    // mid-document leaves earlier documents in the request, but the outer catch
                    // then skips Send entirely.
                    request.task.documents.Add(qrQQ_document);
                }

                // The whole batch is serialized and sent as one message. The matching replies
                // arrive later through OnMessageReceived, not as a return value.
                string jsons = JsonConvert.SerializeObject(request);
                Socket.Send(jsons);
            }
            catch (Exception e)
            {
                // Send failures and build failures both end here. They are logged and forwarded to
                // ErrorEvent subscribers, and nothing is rethrown.
                log.ErrorFormat("WebSocketController 单个打印发生异常：{0}", e);
                if (_errorEvent != null)
                {
                    _errorEvent("WebSocketController", new ErrorEventArgs() { ErrorMsg = e.Message });
                }
            }


        }

        /// <summary>
        /// 单个打印方法
        /// </summary>
        public void Print(TradeInfo tradeInfo, KDPrintTemplate template, bool isPreview, UserDlyFormsInfo model, bool is3pl = false)
        {
            // Print differs from Prints in four ways: one trade per request, TradeNo as the
            // request id, a randomized task id, and, for MdType 1, services taken from a per-form
            // config entry rather than from the trade's service fields.
            try
            {
                _currentTrade = tradeInfo;
                // Set before anything else, because both the sender fields and GenActualValue
                // depend on them. A null result makes the sender assignments throw into the outer
                // catch, and nothing is sent.
                _loginInfo = LoginSupport.ShopLoader.LoadShopCollection().Get(tradeInfo.ShopId);

                var request = new PrintRequest()
                {
                    cmd = "print",
                    version = "1.0",
                    requestID = tradeInfo.TradeNo,
                    task =
                        {
                            taskID = tradeInfo.PrintNo + new Random().Next(1000, 10000),
                            preview = isPreview,
                            previewType = "pdf",
                            printer = model.PrinterName
                        }
                };
                // The nested try keeps a DB update failure from stopping the print. The error is
                // logged, and the request is still built and sent with the data held in tradeInfo.
                try
                {
                    var ss = tradeInfo.TradeNo.Split('#');
                    TradeInfo curTrade;
                    string tradeNoStr;
                    //拆单先更新
                    for (int i = 0; i < ss.Length; i++)
                    {
                        tradeNoStr = ss[i];
                        // The same waybill fields are copied from tradeInfo onto each merged
                        // trade, then saved one at a time. A failure on the second number leaves
                        // the first already updated.
                        curTrade = bll.GetByTradeNo(tradeInfo.ShopId, tradeNoStr);
                        curTrade.PrintNo = tradeInfo.PrintNo; //单号
                        curTrade.DlyBillNo = tradeInfo.DlyBillNo;
                        curTrade.DlyForm = tradeInfo.DlyForm; //模板
                        curTrade.DlyCorpCode = tradeInfo.DlyCorpCode;
                        curTrade.DlyCorp = model.DlyCorpName;
                        curTrade.MailnoPosition = tradeInfo.MailnoPosition;
                        curTrade.PackageCenterCode = tradeInfo.PackageCenterCode;
                        curTrade.PackageCenterName = tradeInfo.PackageCenterName;
                        curTrade.RouteCode = tradeInfo.RouteCode;
                        curTrade.DlyBillStatus = 1;
                        curTrade.CodeValue = tradeInfo.CodeValue ?? "";
                        curTrade.CodeTitle = tradeInfo.CodeTitle;
                        bll.UpdatePrintNoV2(curTrade); //单条更新
                    }
                }
                catch (Exception e)
                {
                    log.ErrorFormat("WebSocketController单个打印,DB更新出错：{0}", e);
                }

                var qrQQ_document = new Document();
                qrQQ_document.documentID = tradeInfo.TradeNo;
                var qrQQ_content = new Content();
                var qrQQ_data = new Data();
                qrQQ_data.recipient.address.city = tradeInfo.ReceiverCity;
                qrQQ_data.recipient.address.district = tradeInfo.ReceiverDistrict;
                qrQQ_data.recipient.address.province = tradeInfo.ReceiverState;
                qrQQ_data.recipient.address.detail = tradeInfo.ReceiverAddress;
                qrQQ_data.recipient.mobile = tradeInfo.ReceiverMobile;
                qrQQ_data.recipient.name = tradeInfo.ReceiverName;
                qrQQ_data.recipient.phone = tradeInfo.ReceiverPhone;
                qrQQ_data.sender.address.city = _loginInfo.ShopCity;
                qrQQ_data.sender.address.detail = _loginInfo.ShopAddress;
                qrQQ_data.sender.address.district = _loginInfo.ShopDistrict;
                qrQQ_data.sender.address.province = _loginInfo.ShopState;
                qrQQ_data.sender.mobile = _loginInfo.SenderMobile;
                qrQQ_data.sender.phone = _loginInfo.SenderPhone;
                qrQQ_data.sender.name = _loginInfo.SenderName;
                qrQQ_data.waybillCode = tradeInfo.DlyBillNo;

                // Template selection matches Prints: a local PNG for MdType 3, otherwise the 三联 or
                // standard CN template for DlyCorpTBCode.
                string picUrl;
                if (model.MdType == 3)
                {
                    picUrl = string.Format(@"{0}\{1}.png", Path.Combine(_templateRootPath, @"200-SystemFolder\TemplateFile"), model.DlyCorpTBCode);
                }
                else
                {
                    if (model.FormName.Contains("三联"))
                    {
                        var templateInfo = CNTemplateController.GetSlTemplate(model.DlyCorpTBCode);
                        picUrl = templateInfo.TemplateUrl;
                    }
                    else
                    {
                        var templateInfo = CNTemplateController.GeTemplate(model.DlyCorpTBCode);
                        picUrl = templateInfo.TemplateUrl;
                    }
                }

                qrQQ_content.templateURL = picUrl;


                qrQQ_data.routingInfo.consolidation.code = tradeInfo.PackageCenterCode ?? "";
                qrQQ_data.routingInfo.consolidation.name = tradeInfo.PackageCenterName ?? "";
                qrQQ_data.routingInfo.origin.code = tradeInfo.DlyCorpCode;
                qrQQ_data.routingInfo.origin.name = tradeInfo.ShippingBranchName;
                qrQQ_data.routingInfo.routeCode = tradeInfo.RouteCode;
                qrQQ_data.routingInfo.sortation.name = tradeInfo.MailnoPosition ?? "";

                // Unlike Prints, services are never built from the trade's own fields here.
                // Outside MdType 1, services stays null.
                qrQQ_data.shippingOption = new ShippingOption();
                qrQQ_data.shippingOption.code = tradeInfo.CodeValue ?? "";
                qrQQ_data.shippingOption.title = tradeInfo.CodeTitle;

                // For MdType 1, the services come from either the 3PL promise or the per-form
                // config JSON. When neither applies, services stays null.
                if (model.MdType == 1)
                {
                    // The config key is a looked-up format filled with UserFormId, so each form
                    // can store its own service settings as JSON.
                    var serviceJson = ConfigAccess.AppConfigHelper.ReadConfigValue(string.Format(LookupString(20654), model.UserFormId));
                    // A 3PL call with a non-empty PROMISEDELIVERY takes precedence. The config
                    // JSON is then not read at all, and PROMISED_DELIVERY is the only service
                    // sent.
                    if (is3pl && !string.IsNullOrEmpty(tradeInfo.PROMISEDELIVERY))
                    {
                        qrQQ_data.shippingOption.services = new services();
                        qrQQ_data.shippingOption.services.PROMISED_DELIVERY = new PROMISED_DELIVERY() { value = tradeInfo.PROMISEDELIVERY };
                    }
                    else if (!string.IsNullOrEmpty(serviceJson))
                    {
                        // A JSON body of "null" deserializes to null, in which case no services
                        // object is created.
                        var expressService = JsonConvert.DeserializeObject<ExpressService>(serviceJson);
                        if (expressService != null)
                        {
                            // Backslashes are doubled and single quotes doubled, then a looked-up
                            // separator is replaced. The result is placed into a looked-up format
                            // string and passed to GetTradeList.
                            var tradeNos = tradeInfo.TradeNo.Replace("\\", "\\\\").Replace("'", "''").Replace(LookupString(19578), LookupString(20680));
                            var trades = _tradeListBll.GetTradeList(string.Format(LookupString(20686), tradeNos));
                            // Sums SellerRecvRefund over the returned trades, with a null list
                            // leaving 0. For example, 10.5 and 4.5 give 15, which ToString writes
                            // as "15" using the current culture.
                            double prices = 0d;
                            if (trades != null)
                            {
                                trades.ForEach(t => prices += t.SellerRecvRefund);
                            }

                            qrQQ_data.shippingOption.services = new services();
                            // The trade's own SVC_COD is set first. When the config's SVC_COD flag
                            // matches, it is overwritten by the summed price.
                            if (!string.IsNullOrEmpty(tradeInfo.SVC_COD))
                            {
                                qrQQ_data.shippingOption.services.SVC_COD = new SVC_COD() { value = tradeInfo.SVC_COD };
                            }
                            // The timed-delivery text is copied unless it equals a specific
                            // looked-up value, which suppresses the service.
                            if (!string.IsNullOrEmpty(expressService.TIMEDDELIVERY) && !expressService.TIMEDDELIVERY.Equals(LookupString(20724)))
                            {
                                qrQQ_data.shippingOption.services.TIMED_DELIVERY = new TIMED_DELIVERY() { value = expressService.TIMEDDELIVERY };
                            }
                            if (!string.IsNullOrEmpty(expressService.PAYMENT_TYPE))
                            {
                                qrQQ_data.shippingOption.services.PAYMENT_TYPE = new PAYMENT_TYPE() { value = expressService.PAYMENT_TYPE };
                            }
                            // SVC_COD, DELIVERY_HEAVY, SVC_PRIOR_DELIVERY, SVC_VIP and
                            // SVC_RECEIVER_PAY are each enabled only when the config text equals
                            // the same looked-up string. Any other text leaves them off.
                            if (!string.IsNullOrEmpty(expressService.SVC_COD) && expressService.SVC_COD.Equals(LookupString(20740)))
                            {
                                qrQQ_data.shippingOption.services.SVC_COD = new SVC_COD() { value = prices.ToString() };
                            }
                            if (!string.IsNullOrEmpty(expressService.DELIVERY_HEAVY) && expressService.DELIVERY_HEAVY.Equals(LookupString(20740)))
                            {
                                qrQQ_data.shippingOption.services.DELIVERY_HEAVY = new DELIVERY_HEAVY();
                            }
                            if (!string.IsNullOrEmpty(expressService.SVC_PRIOR_DELIVERY) && expressService.SVC_PRIOR_DELIVERY.Equals(LookupString(20740)))
                            {
                                qrQQ_data.shippingOption.services.SVC_PRIOR_DELIVERY = new SVC_PRIOR_DELIVERY();
                            }
                            if (!string.IsNullOrEmpty(expressService.SVC_VIP) && expressService.SVC_VIP.Equals(LookupString(20740)))
                            {
                                qrQQ_data.shippingOption.services.SVC_VIP = new SVC_VIP();
                            }
                            if (!string.IsNullOrEmpty(expressService.SVC_RECEIVER_PAY) && expressService.SVC_RECEIVER_PAY.Equals(LookupString(20740)))
                            {
                                qrQQ_data.shippingOption.services.SVC_RECEIVER_PAY = new SVC_RECEIVER_PAY() { value = prices.ToString() };
                            }
                        }
                    }
                }

                qrQQ_content.data = qrQQ_data;
                qrQQ_document.contents.Add(qrQQ_content);

                // The custom-area handling matches Prints: a file-existence check, then values for
                // items, barcodes and QR codes, with the first occurrence of each ucode kept.
                string qrQQ_ImageUrl = string.Format(@"{0}\{1}.json", Path.Combine(_templateRootPath, @"200-SystemFolder\TemplateFile"), model.UserFormId);
                if (File.Exists(qrQQ_ImageUrl))
                {
                    var qrQQ_qrCodeImage_content = new Content();
                    qrQQ_qrCodeImage_content.templateURL = string.Format(@"{0}\{1}.png", Path.Combine(_templateRootPath, @"200-SystemFolder\TemplateFile"), model.UserFormId);

                    var data = new Dictionary<string, string>();
                    foreach (KDPrintTemplateItem ktTempItem in template.items)
                    {
                        //跳过打印参数重复项
                        if (data.ContainsKey(ktTempItem.ucode))
                            continue;

                        data.Add(ktTempItem.ucode, GenActualValue(ktTempItem.ucode, ktTempItem.name));
                    }

                    foreach (var barCode in template.BarCodes)
                    {
                        if (data.ContainsKey(barCode.Ucode))
                            continue;
                        data.Add(barCode.Ucode, GenActualValue(barCode.Ucode, ""));
                    }

                    foreach (var barCode in template.QrCodes)
                    {
                        if (data.ContainsKey(barCode.Ucode))
                            continue;
                        data.Add(barCode.Ucode, GenActualValue(barCode.Ucode, ""));
                    }

                    qrQQ_qrCodeImage_content.data = data;
                    qrQQ_document.contents.Add(qrQQ_qrCodeImage_content);
                }

                request.task.documents.Add(qrQQ_document);
                // Sent as a single message; the print result arrives asynchronously as a "print"
                // reply and is raised through PrintEvent.
                string json = JsonConvert.SerializeObject(request);
                Socket.Send(json);
            }
            catch (Exception e)
            {
                log.ErrorFormat("WebSocketController 单个打印发生异常：{0}", e);
                if (_errorEvent != null)
                {
                    _errorEvent("WebSocketController", new ErrorEventArgs() { ErrorMsg = e.Message });
                }
            }
        }

        /// <summary>
        /// 设置打印机
        /// </summary>
        public void SetPrinter()
        {
            // No reply handler exists for "exception.printer.set", so this call has no event-based
            // completion. Only send failures are reported, through ErrorEvent.
            try
            {
                Guid id = Guid.NewGuid();
                // A fresh GUID is formatted with a looked-up format string and lower-cased. Each
                // request therefore gets a new id, which also becomes the shared _lastRequestId.
                _lastRequestId = id.ToString(LookupString(20746)).ToLower();
                Request request = new Request();
                request.cmd = "exception.printer.set";
                request.requestID = _lastRequestId;
                request.version = "1.0";
                string json = JsonConvert.SerializeObject(request);
                Socket.Send(json);
            }
            catch (Exception e)
            {
                if (_errorEvent != null)
                {
                    _errorEvent("WebSocketController", new ErrorEventArgs() { ErrorMsg = e.Message });
                }
            }
        }

        /// <summary>
        /// 设置打印机
        /// </summary>
        public void SetPrinterSize(string printer, bool needTopLogo, bool needBottomLogo, int width, int height, float offsetTop, float offsetLeft)
        {
            // Sends a full printer.set, with paper size, offsets and logo flags. The reply arrives
            // as a "printer.set" message and is raised through SetPrinterEvent.
            try
            {
                Guid id = Guid.NewGuid();
                _lastRequestId = id.ToString(LookupString(20746)).ToLower();
                PrinterRequest request = new PrinterRequest();
                request.cmd = "printer.set";
                request.requestID = _lastRequestId;
                request.version = "1.0";
                request.printer = new PrinterSet
                {
                    name = printer,
                    needTopLogo = needTopLogo,
                    needBottomLogo = needBottomLogo,
                    forceNoPageMargins = false,
                    horizontalOffset = offsetLeft,
                    verticalOffset = offsetTop,
                    paperSize = new paperSize
                    {
                        height = height,
                        width = width
                    }
                };
                string json = JsonConvert.SerializeObject(request);
                Socket.Send(json);
            }
            catch (Exception e)
            {
                if (_errorEvent != null)
                {
                    _errorEvent("WebSocketController", new ErrorEventArgs() { ErrorMsg = e.Message });
                }
            }
        }

        /// <summary>
        /// 设置打印机
        /// </summary>
        public void SetPrinterLogo(string printer, bool needTopLogo, bool needBottomLogo)
        {
            // Only the printer name and logo flags are set. Every other PrinterSet member keeps
            // the value the PrinterSet constructor gives it when serialized.
            try
            {
                Guid id = Guid.NewGuid();
                _lastRequestId = id.ToString(LookupString(20746)).ToLower();
                PrinterRequest request = new PrinterRequest();
                request.cmd = "printer.set";
                request.requestID = _lastRequestId;
                request.version = "1.0";
                var printerSet = new PrinterSet()
                {
                    name = printer,
                    needTopLogo = needTopLogo,
                    needBottomLogo = needBottomLogo
                };

                request.printer = printerSet;
                string json = JsonConvert.SerializeObject(request);
                Socket.Send(json);

                // Blocks the calling thread for three seconds after sending. A caller on the UI
                // thread freezes for that time, and the reply may arrive on the socket's thread
                // meanwhile.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3d));

            }
            catch (Exception e)
            {
                if (_errorEvent != null)
                {
                    _errorEvent("WebSocketController", new ErrorEventArgs() { ErrorMsg = e.Message });
                }
            }
        }

        #region 智能匹配--拼接实际文本信息
        /// <summary>
        /// With fromShop, this uses the shop's district and city; otherwise it reads the receiver's
        /// properties through GetPrefix. It returns "" when both are empty.
        /// </summary>
        private string GetShortAreaName(bool fromShop = true)
        {
            string district = string.Empty;
            string city = string.Empty;

            if (fromShop)
            {
                if (_loginInfo == null)
                {
                    return "";
                }
                district = _loginInfo.ShopDistrict;
                city = _loginInfo.ShopCity;
            }
            else
            {
                city = GetPrefix(LookupString(18774));
                district = GetPrefix(LookupString(18802));
            }

            if (string.IsNullOrEmpty(district) && string.IsNullOrEmpty(city))
            {
                return "";
            }

            // If the district is empty or lacks both looked-up suffixes, the city is returned with
            // the first suffix removed. Otherwise the district minus its last character is
            // returned; a 3-character district ending in a listed suffix returns its first 2
            // characters.
            if (string.IsNullOrEmpty(district) ||
                (!district.EndsWith(LookupString(19482)) && !district.EndsWith(LookupString(19488))))
            {
                return string.IsNullOrEmpty(city) ? "" : city.Replace(LookupString(19482), "");
            }

            return district.Substring(0, district.Length - 1);
        }

        /// <summary>
        /// Reads a public property of _currentTrade's runtime type by name through reflection. A
        /// blank name, an unknown property and a null value all give "", and every value is
        /// converted with Convert.ToString.
        /// </summary>
        private string GetPrefix(string name)
        {
            try
            {
                PropertyInfo property;

                if (!string.IsNullOrWhiteSpace(name))
                {
                    // IsNullOrWhiteSpace is checked first because GetProperty throws on a null
                    // name. A null _currentTrade throws here and is caught below, returning "".
                    property = _currentTrade.GetType().GetProperty(name);
                }
                else
                {
                    return "";
                }
                if (property != null)
                {
                    object value = property.GetValue(_currentTrade, null);
                    if (value == null)
                    {
                        return Convert.ToString("");
                    }
                    return Convert.ToString(value);
                }
                return "";
            }
            catch (Exception e)
            {
                log.ErrorFormat(LookupString(20818), e);
                return "";
            }
        }

        /// <summary>
        /// Returns "" when either part is empty. The four looked-up province substrings are tested
        /// in order, and the first match returns its fixed text in place of both province and city.
        /// Otherwise it returns the city alone or province followed by city.
        /// </summary>
        private string CombineProvinceCity(string province, string city, bool cityOnly)
        {
            if (string.IsNullOrEmpty(province) || string.IsNullOrEmpty(city))
            {
                return "";
            }
            if (province.Contains(LookupString(19584)))
            {
                return LookupString(19592);
            }
            if (province.Contains(LookupString(19602)))
            {
                return LookupString(19610);
            }
            if (province.Contains(LookupString(19620)))
            {
                return LookupString(19628);
            }
            if (province.Contains(LookupString(19638)))
            {
                return LookupString(19646);
            }
            return cityOnly ? city : province + city;
        }

        /// <summary>
        /// Reads the receiver state, city, district and address from the current trade. If the
        /// state or city is empty, the full form still returns district plus address, because
        /// CombineProvinceCity then contributes "".
        /// </summary>
        private string GetReceiverFullAddress(bool fullAddress)
        {
            string state = GetPrefix(LookupString(18744));
            string city = GetPrefix(LookupString(18774));
            string district = GetPrefix(LookupString(18802));
            string address = GetPrefix(LookupString(18838));

            if (!fullAddress)
            {
                return CombineProvinceCity(state, city, true);
            }
            return CombineProvinceCity(state, city, false) + district + address;
        }

        /// <summary>
        /// An empty value returns a looked-up default. Otherwise it counts the parts split on a
        /// looked-up separator, keeping empty ones: a value without the separator gives "1", and
        /// one separator gives "2".
        /// </summary>
        private string CountSegments(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return LookupString(19572);
            }
            string[] parts = value.Split(new string[] { LookupString(19578) }, StringSplitOptions.None);
            return parts.Length.ToString();
        }

        /// <summary>
        /// 智能匹配真实文本信息
        /// </summary>
        /// <param name="ucode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GenActualValue(string ucode, string name)
        {
            // A null ucode cannot be a dictionary key, so it goes straight to GetPrefix, whose
            // blank-name check returns "".
            if (ucode == null)
            {
                return GetPrefix(ucode);
            }

            // The index is built in a local variable and assigned only when complete, so another
            // thread sees either null or the full map. Two threads racing here may each build one,
            // and the result is the same.
            if (_ucodeIndex == null)
            {
                var ucodeIndex = new Dictionary<string, int>(UcodeKeyIds.Length);
                for (int i = 0; i < UcodeKeyIds.Length; i++)
                {
                    // Dictionary.Add throws if two ids resolve to the same text. That exception
                    // escapes to Print's or Prints' outer catch and stops the send.
                    ucodeIndex.Add(LookupString(UcodeKeyIds[i]), i);
                }
                _ucodeIndex = ucodeIndex;
            }

            int index;
            // A ucode not in the index is treated as a TradeInfo property name. An unrecognized
            // code therefore prints that property's value, or "" if no such property exists.
            if (!_ucodeIndex.TryGetValue(ucode, out index))
            {
                return GetPrefix(ucode);
            }

            string actualValue;
            // Cases 0 to 58 cover every index the dictionary can return, so the default branch is
            // reached only if a case is removed while the array keeps its length.
            switch (index)
            {
                case 0:
                    actualValue = GetPrefix(LookupString(18716));
                    break;
                case 1:
                    actualValue = GetShortAreaName(true);
                    break;
                case 2:
                    actualValue = GetReceiverFullAddress(true);
                    break;
                case 3:
                    actualValue = GetPrefix(LookupString(18744));
                    break;
                case 4:
                    actualValue = GetPrefix(LookupString(18774));
                    break;
                case 5:
                    actualValue = GetPrefix(LookupString(18802));
                    break;
                case 6:
                    actualValue = GetPrefix(LookupString(18838));
                    break;
                case 7:
                    actualValue = GetPrefix(LookupString(18872));
                    break;
                case 8:
                    // Uses the preferred property when non-empty and falls back to the property
                    // used by case 7.
                    var preferredValue = GetPrefix(LookupString(18902));
                    actualValue = string.IsNullOrEmpty(preferredValue) ? GetPrefix(LookupString(18872)) : preferredValue;
                    break;
                case 9:
                    actualValue = GetPrefix(LookupString(18934));
                    break;
                case 10:
                    actualValue = GetPrefix(LookupString(18960));
                    break;
                case 11:
                    actualValue = GetPrefix(LookupString(18984));
                    break;
                case 12:
                    // Wraps the case 11 property between two copies of the same looked-up text.
                    actualValue = LookupString(19002) + GetPrefix(LookupString(18984)) + LookupString(19002);
                    break;
                case 13:
                    actualValue = LookupString(19008);
                    break;
                case 14:
                    // Cases 14 to 18 use DateTime.Now directly, while case 55 and RequestId use
                    // Clock.SyncSession's synchronized time. The two sources can differ.
                    actualValue = DateTime.Now.Year.ToString();
                    break;
                case 15:
                    actualValue = DateTime.Now.Month.ToString();
                    break;
                case 16:
                    actualValue = DateTime.Now.Day.ToString();
                    break;
                case 17:
                    // Joins year, separator, month, separator and day without zero padding, so
                    // month 3 prints as "3" rather than "03".
                    actualValue = string.Concat(new object[]
                    {
                        DateTime.Now.Year, LookupString(19014), DateTime.Now.Month, LookupString(19014), DateTime.Now.Day
                    });
                    break;
                case 18:
                    actualValue = DateTime.Now.ToString(LookupString(19020));
                    break;
                case 19:
                    actualValue = GetPrefix(LookupString(20828));
                    break;
                case 20:
                    // The shop and sender cases return "" when no login info is loaded, instead of
                    // throwing as the sender fields in Print and Prints do.
                    actualValue = _loginInfo == null ? "" : _loginInfo.ShopName;
                    break;
                case 21:
                    actualValue = _loginInfo == null ? "" : _loginInfo.ShopUrl;
                    break;
                case 22:
                    actualValue = (_loginInfo == null || string.IsNullOrEmpty(_loginInfo.SenderName)) ? "" : _loginInfo.SenderName;
                    break;
                case 23:
                    actualValue = GetShortAreaName(false);
                    break;
                case 24:
                    actualValue = _loginInfo == null
                        ? ""
                        : CombineProvinceCity(_loginInfo.ShopState, _loginInfo.ShopCity, false) + _loginInfo.ShopDistrict + _loginInfo.ShopAddress;
                    break;
                case 25:
                    actualValue = _loginInfo == null ? "" : _loginInfo.ShopState;
                    break;
                case 26:
                    actualValue = _loginInfo == null ? "" : _loginInfo.ShopCity;
                    break;
                case 27:
                    actualValue = _loginInfo == null ? "" : _loginInfo.ShopDistrict;
                    break;
                case 28:
                    actualValue = _loginInfo == null ? "" : _loginInfo.ShopAddress;
                    break;
                case 29:
                    actualValue = _loginInfo == null ? "" : _loginInfo.SenderPhone;
                    break;
                case 30:
                    actualValue = _loginInfo == null ? "" : _loginInfo.SenderMobile;
                    break;
                case 31:
                    actualValue = _loginInfo == null ? "" : _loginInfo.SenderZip;
                    break;
                case 32:
                    actualValue = GetPrefix(LookupString(19062));
                    break;
                case 33:
                    var fullValue = GetPrefix(LookupString(19062));
                    // Keeps only the text before the first '#'. For a merged value "A#B" this
                    // gives "A", and an empty value gives "".
                    actualValue = fullValue.Length <= 0 ? string.Empty : fullValue.Split('#')[0];
                    break;
                case 34:
                    actualValue = GetPrefix(LookupString(19080));
                    break;
                case 35:
                    actualValue = GetPrefix(LookupString(19104));
                    break;
                case 36:
                    // Counts the segments of the same property that case 33 splits, using
                    // CountSegments' separator and empty default.
                    actualValue = CountSegments(GetPrefix(LookupString(19062)));
                    break;
                case 37:
                    actualValue = GetPrefix(LookupString(19130));
                    break;
                case 38:
                    actualValue = GetPrefix(LookupString(19158));
                    break;
                case 39:
                    actualValue = GetPrefix(LookupString(19180));
                    break;
                case 40:
                    actualValue = GetPrefix(LookupString(19198));
                    break;
                case 41:
                    // Returns the template item's own name. For barcodes and QR codes the name
                    // passed in is "", so this yields "".
                    actualValue = name;
                    break;
                case 42:
                    actualValue = GetPrefix(LookupString(19230));
                    break;
                case 43:
                    actualValue = GetPrefix(LookupString(19244));
                    break;
                case 44:
                    actualValue = GetPrefix(LookupString(19258));
                    break;
                case 45:
                    actualValue = GetPrefix(LookupString(19272));
                    break;
                case 46:
                    actualValue = GetPrefix(LookupString(19298));
                    break;
                case 47:
                    actualValue = GetPrefix(LookupString(19324));
                    break;
                case 48:
                    actualValue = GetPrefix(LookupString(19352));
                    break;
                case 49:
                    // GetPrefix never returns null, so these ?? fallbacks do not change the
                    // result. The looked-up format receives the first value, then the second.
                    var secondValue = GetPrefix(LookupString(20846)) ?? "";
                    var firstValue = GetPrefix(LookupString(19374)) ?? "";
                    actualValue = string.Format(LookupString(20960), firstValue, secondValue);
                    break;
                case 50:
                    actualValue = GetPrefix(LookupString(19374));
                    break;
                case 51:
                    actualValue = GetPrefix(LookupString(19406));
                    break;
                case 52:
                    actualValue = GetPrefix(LookupString(19444));
                    break;
                case 53:
                    // Passes the receiver state property through PrintTemplateHelper.ConvertText
                    // before printing.
                    actualValue = TemplatePrinting.PrintTemplateHelper.ConvertText(GetPrefix(LookupString(18744)));
                    break;
                case 54:
                    // Produces the same property as case 51.
                    actualValue = GetPrefix(LookupString(19406));
                    break;
                case 55:
                    actualValue = Clock.SyncSession.GetLocalNow().ToString(LookupString(20976));
                    break;
                case 56:
                    actualValue = GetPrefix(LookupString(20890));
                    break;
                case 57:
                    actualValue = GetPrefix(LookupString(20914));
                    break;
                case 58:
                    // Inserts the property into a looked-up format string.
                    actualValue = string.Format(LookupString(21018), GetPrefix(LookupString(20936)));
                    break;
                default:
                    actualValue = GetPrefix(ucode);
                    break;
            }
            return actualValue;
        }
        #endregion

        #region SOCKET操作事件

        /// <summary>
        /// 发送到应用端监听打印机方法
        /// </summary>      
        public void HeartBeatStart()
        {
            // 开始发送
            Task.Factory.StartNew(() =>
            {
                // The loop runs on a thread-pool task with no exit condition. Every three seconds
                // it sends getPrinters with a fresh id, and the replies are raised through
                // CNPrintEvent. An exception from Send ends the loop, and the task is not observed
                // here.
                Request request;
                while (true)
                {
                    Guid id = Guid.NewGuid();
                    _lastRequestId = id.ToString(LookupString(20746)).ToLower();
                    request = new Request();
                    request.cmd = "getPrinters";
                    request.requestID = _lastRequestId;
                    request.version = "1.0";
                    string json = JsonConvert.SerializeObject(request);
                    Socket.Send(json);
                    Thread.Sleep(TimeSpan.FromSeconds(3d));
                }
            });

        }

        /// <summary>
        /// 本地接收到服务端消息后出发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Declared outside the try so the catch can log the cmd when the first parse succeeded
            // but a later step failed.
            Response response = null;
            try
            {
                //侦听返回值
                var messageText = e.Message;
                CNPrinterResponse cnPrinterResponse;
                PrintResponse printResponse;
                SetPrinterResponse setPrinterResponse;
                DocumentStatusResponse documentStatusResponse;

                // The message is parsed twice: first as the generic Response to read cmd, then as
                // the typed response for that cmd. The typed parse happens only when a subscriber
                // exists.
                response = JsonConvert.DeserializeObject<Response>(messageText);
                if (response == null)
                {
                    return;
                }

                string cmd = response.cmd;
                // Null replies and replies without a cmd are dropped silently. So are cmds that
                // match none of the four branches, such as replies to exception.printer.set.
                if (cmd == null)
                {
                    return;
                }
                if (cmd == "printer.set")
                {
                    if (_setPrinterEvent != null)
                    {
                        setPrinterResponse = JsonConvert.DeserializeObject<SetPrinterResponse>(messageText);
                        _setPrinterEvent("printer.set", new SetPrinterEventArgs() { SetPrinterResponse = setPrinterResponse });
                    }
                }
                else if (cmd == "getPrinters")
                {
                    if (_printersEvent != null)
                    {
                        cnPrinterResponse = JsonConvert.DeserializeObject<CNPrinterResponse>(messageText);
                        // The sender string is "printer.set" even though this branch handles
                        // getPrinters replies. Subscribers should not rely on the sender to tell
                        // the two apart.
                        _printersEvent("printer.set", new CNPrintersEventArgs() { CNPrinterResponse = cnPrinterResponse });
                    }
                }
                else if (cmd == "print")
                {
                    if (_printEvent != null)
                    {
                        printResponse = JsonConvert.DeserializeObject<PrintResponse>(messageText);
                        _printEvent("print", new CNPrintEventArgs() { PrintResponse = printResponse });
                    }
                }
                else if (cmd == "printDocumentStatus")
                {
                    if (_documentStatusEvent != null)
                    {
                        documentStatusResponse = JsonConvert.DeserializeObject<DocumentStatusResponse>(messageText);
                        _documentStatusEvent("printDocumentStatus", new DocumentStatusEventArgs() { DocumentStatusResponse = documentStatusResponse });
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs only the cmd, or null when the first parse failed, not the raw message
                // text.
                log.ErrorFormat("WebSocketController.OnMessageReceived捕获异常,返回文本内容{0}，异常堆栈：{1}", response == null ? null : response.cmd, ex);

                if (_errorEvent != null)
                {
                    _errorEvent("WebSocketController", new ErrorEventArgs() { ErrorMsg = ex.Message });
                }
            }
        }

        /// <summary>
        /// WebSocket错误事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebSockError(object sender, EventArgs e)
        {
            // Converts the library's error into this class's ErrorEventArgs, forwarding only the
            // exception message.
            var eventArgs = e as SuperSocket.ClientEngine.ErrorEventArgs;

            if (_errorEvent != null)
            {
                _errorEvent("WebSocketController", new ErrorEventArgs() { ErrorMsg = eventArgs.Exception.Message });
            }
        }

        /// <summary>
        /// 与服务端连接成功事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void WebSockOpened(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// WebSocket关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void WebSockClosed(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
