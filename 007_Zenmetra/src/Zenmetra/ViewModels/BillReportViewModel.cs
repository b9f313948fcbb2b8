/*
 * Builds a delivery-bill report from a DeliveryDataSet and either shows it in a ReportViewer
 * (preview) or prints it straight away with a small progress window. The caller sets Win and
 * MyReportViewer, since Init, OnLoad, SetUIData and Print all use them. SetUIData must run before
 * the report renders, because the subreport handler reads the dataset it stores. Init calls
 * SetReport, which loads the shop's settings, runs label generation or bill saving, and points the
 * viewer at the report definition. OnLoad then hooks onlocalreport_SubreportProcessing, which
 * fills each subreport instance with one buyer's merged bill and item rows, and either refreshes
 * the viewer or calls Print, whose page and end events update MsgInfo and close the window.
 */
using App.Reporting;
using ConfigAccess;
using DeliveryBills;
using DevExpress.Data;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Dialogs;
using log4net;
using Microsoft.Reporting.WinForms;
using PrintTools;
using ShippingLabels;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Common.Models;

namespace Zenmetra.ViewModels
{
    public class BillReportViewModel : ZenmetraViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region other fields

        #region member fields

        /// <summary>
        /// Initial window title, copied to Title in the constructor and replaced by resource text
        /// in print mode.
        /// </summary>
        private string _Title = "订单详情";
        /// <summary>
        /// Read-only view of the preview flag passed to the constructor.
        /// </summary>
        public bool IsPreview
        {
            get { return _IsPreview; }
        }
        /// <summary>
        /// Source rows for every subreport; SetUIData stores it, and the subreport handler writes
        /// delivery numbers back into its bill rows.
        /// </summary>
        private DeliveryDataSet _dsDelivery;
        /// <summary>
        /// Position of the next DeliveryBuyers row to hand to a subreport.
        /// </summary>
        private int _CurrentReportIndex;
        /// <summary>
        /// Created lazily by Print and set back to null after each attempt, so every call builds a
        /// new document.
        /// </summary>
        private EMFStreamPrintDocument _document;
        private bool _IsPreview = false;
        /// <summary>
        /// Incremented by every PrintPage event and shown through MsgInfo.
        /// </summary>
        private int _pageNum = 0;
        /// <summary>
        /// When true, a buyer whose bills have no DeliveryNO gets one from
        /// DeliveryBillBuilder.ReadLastPrintStamp(true).
        /// </summary>
        private bool _GenPrintNo = false;
        /// <summary>
        /// Counts how often each trimmed buyer id plus address plus ship name has been rendered;
        /// the count picks the stub label.
        /// </summary>
        private Dictionary<string, int> _PageDic = new Dictionary<string, int>();
        /// <summary>
        /// SetReport does nothing when this is null, while SetUIData and the subreport handler read
        /// it directly.
        /// </summary>
        private ShopInfo _shopInfo=null;
        /// <summary>
        /// When true, StubName is blanked; otherwise it is chosen from the page count in _PageDic.
        /// </summary>
        private bool _PrintStub=false;

        /// <summary>
        /// Defaults used until SetReport reads shop config and delivery-bill settings; _PaperType
        /// decides between the "command" path and the label builder.
        /// </summary>
        private string _BillTitle = LookupText(74352);
        private string _CustomText1 = LookupText(74390);
        private string _PaperType = LookupText(19572);

        #endregion

        #region public properties
        
        /// <summary>
        /// Config entries consulted by shop id for the copy count and the stub labels.
        /// </summary>
        private System.Collections.Generic.List<AppConfigInfo> _appConfigList = null;
        private ShippingSetting ShipBLL = new ShippingSetting();
        private ShippingSettingInfo shipModel = null;
        /// <summary>
        /// Replaced with an empty instance when the shop has no stored settings, so later reads of
        /// its properties do not meet a null object.
        /// </summary>
        private DeliveryBillSettingInfo settingModel = null;
        private DeliveryBillSetting settingBLL = new DeliveryBillSetting();
        /// <summary>
        /// Built on the first non-"command" SetReport call and reused by later calls.
        /// </summary>
        private ShippingLabelBuilder printHelper = null;
       
        private Visibility _MsgInfoVisibility;
        /// <summary>
        /// Shown in print mode to carry the page progress text; OnLoad always sets it opposite to
        /// ReportViewerVisibility.
        /// </summary>
        public Visibility MsgInfoVisibility
        {
            get
            {
                return _MsgInfoVisibility;
            }

            set
            {
                if (this._MsgInfoVisibility != value)
                {
                    _MsgInfoVisibility = value;
                    this.RaisePropertyChanged("MsgInfoVisibility");
                }

            }
        }

        private Visibility _ReportViewerVisibility;

        public Visibility ReportViewerVisibility
        {
            get { return _ReportViewerVisibility; }
            set
            {
                if (_ReportViewerVisibility != value)
                {
                    _ReportViewerVisibility = value;
                    RaisePropertyChanged("ReportViewerVisibility");
                }
            }
        }

        private string _MsgInfo = "";
        /// <summary>
        /// Progress text rewritten on each printed page.
        /// </summary>
        public string MsgInfo
        {
            get { return _MsgInfo; }
            set
            {
                if (this._MsgInfo != value)
                {
                    _MsgInfo = value;
                    this.RaisePropertyChanged("MsgInfo");
                }

            }
        }

        private ReportViewer _ViewerReport;
        /// <summary>
        /// Host of the LocalReport that SetReport configures, SetUIData feeds, OnLoad renders and
        /// Print disposes.
        /// </summary>
        public ReportViewer MyReportViewer
        {
            get
            {
                return _ViewerReport;
            }
            set
            {
                if (this._ViewerReport != value)
                {
                    _ViewerReport = value;
                    RaisePropertyChanged("MyReportViewer");
                }
            }
        }

        private Window _Win;
        /// <summary>
        /// Init sets its state, OnLoad resizes it, and the print paths close it with a
        /// DialogResult.
        /// </summary>
        public Window Win
        {
            get
            {
                return _Win;
            }
            set
            {
                if (this._Win != value)
                {
                    _Win = value;
                    this.RaisePropertyChanged("Win");
                }
            }
        }
        #endregion

        #endregion

        

        /// <summary>
        /// Only stores its arguments; no settings are loaded until Init runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BillReportViewModel(bool isPreview, List<AppConfigInfo> appConfigList, ShopInfo shopInfo)
        {
            Title = _Title;
            _IsPreview = isPreview;
            _shopInfo = shopInfo;
            _appConfigList = appConfigList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
            // The report is configured before the window state changes; print mode minimises the
            // window because the viewer is never shown there.
            SetReport();
            if (!_IsPreview)
            {
                this.Win.WindowState = WindowState.Minimized;
            }
            else
            {
                this.Win.WindowState = WindowState.Maximized;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnLoad()
        {
            // Subreport data is supplied only through this handler, so it is attached before the
            // refresh or the print that renders the report.
            MyReportViewer.LocalReport.SubreportProcessing += new SubreportProcessingEventHandler(onlocalreport_SubreportProcessing);
            if (_IsPreview)
            {
                MsgInfoVisibility = Visibility.Hidden;
                ReportViewerVisibility = Visibility.Visible;
                MyReportViewer.RefreshReport();
            }
            else
            {
                // Print mode shrinks the window to 320x240 for the progress message and prints at
                // once.
                Title = LookupText(274686);
                this.Win.Width = 320;
                this.Win.Height = 240;
                ReportViewerVisibility = Visibility.Hidden;
                MsgInfoVisibility = Visibility.Visible;
                Print();
            }


        }


        /// <summary>
        /// Any exception is logged and swallowed, which leaves the report path and parameters
        /// unset; a failed label or bill step shows a message and also stops before them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetReport()
        {
            try
            {
                if (_shopInfo == null) { return; }
                // A shop-level value overrides the bill title; an empty result falls back to the
                // default text.
                _BillTitle = Convert.ToString(AppConfigHelper.GetConfigValueForShop(LookupText(74322), _shopInfo));
                if (string.IsNullOrEmpty(_BillTitle))
                {
                    _BillTitle = LookupText(74352);
                }
                _CustomText1 = Convert.ToString(AppConfigHelper.GetConfigValueForShop(LookupText(74362), _shopInfo));
                if (string.IsNullOrEmpty(_CustomText1))
                {
                    _CustomText1 = LookupText(74390);
                }
                shipModel = ShipBLL.GetModel(_shopInfo.ShopId);
                if (shipModel == null)
                {
                    shipModel = new ShippingSettingInfo();
                }
                settingModel = settingBLL.GetModel(_shopInfo.ShopId);
                if (settingModel == null)
                {
                    settingModel = new DeliveryBillSettingInfo();
                }
                string printMode = settingModel.PrintMode;
                _PaperType = settingModel.PaperType;
                string billCountPerPage = settingModel.BillCountPerPage;
                string printStub = settingModel.PrintStub;

                // Any paper type other than "command" goes through ShippingLabelBuilder; "command"
                // goes through ApiWrappers.TrySaveBill. Either returning false ends setup.
                if (!_PaperType.Equals("command"))
                {
                    if (printHelper == null)
                    {
                        printHelper = new ShippingLabelBuilder(_shopInfo);
                        // A size of 0 means unset and takes the resource default; otherwise the
                        // number is used as text.
                        printHelper.TitleSize = (shipModel.TitleSize == 0) ? LookupText(60720) : shipModel.TitleSize.ToString();
                        printHelper.SetPrefix((shipModel.ContentSize == 0) ? LookupText(60728) : shipModel.ContentSize.ToString());
                    }

                    bool result = printHelper.GenerateShippingLabels(printMode, _PaperType, billCountPerPage, settingModel.PrintBarcode.Equals(LookupText(23066)), printStub);
                    if (!result)
                    {
                        MessageBoxHelper.ShowMessage("操作失败", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    ApiWrappers apiWrappers = new ApiWrappers(printStub, settingModel, _shopInfo);
                    bool params0 = apiWrappers.TrySaveBill();
                    if (!params0)
                    {
                        MessageBoxHelper.ShowMessage("操作失败", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                // The definition is expected at <root>/TBC/Bill_Detail.rdlc.
                string reportPath = Path.Combine(Path.Combine(PrintCheckHelper.GetRootPath(), "TBC"), "Bill_Detail.rdlc");
                try
                {
                    // The file is opened only to check that it can be read and to log the outcome;
                    // a failure is logged and the path is still assigned.
                    System.IO.FileStream reportDefinition = new System.IO.FileStream(reportPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    reportDefinition.Dispose();
                    Logger.InfoFormat("订单详情模板读取成功:文件路径:{0}", reportPath);
                }
                catch
                {
                    Logger.ErrorFormat("订单详情模板读取失败:文件路径:{0}", reportPath);
                }

                MyReportViewer.LocalReport.ReportPath = reportPath;
                MyReportViewer.LocalReport.EnableExternalImages = true;

                // DecimalPosition goes to the report as "0" when the setting is empty.
                ReportParameter rp = new ReportParameter("DecimalPosition", string.IsNullOrEmpty(settingModel.DecimalPosition) ? "0" : settingModel.DecimalPosition);
                MyReportViewer.LocalReport.SetParameters(new ReportParameter[] { rp });
                MyReportViewer.LocalReport.Refresh();

            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("订单详情初始化失败:{0}", ex);
            }
        }

        /// <summary>
        /// Builds a separate DeliveryDataSet for one buyer: its matching bill rows are merged into
        /// the first bill row, which carries totals and shop labels, and the rows go out as
        /// DS_DeliveryBill and DS_DeliveryItem.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void onlocalreport_SubreportProcessing(object sender, SubreportProcessingEventArgs e)
        {
            // Runs once per subreport instance and takes buyers strictly in DeliveryBuyers row
            // order, so _CurrentReportIndex is reset by SetUIData, starts again at the first buyer
            // when a later render (the preview's print layout) comes past the last one, and is
            // advanced exactly once per call at the end.
            if (_CurrentReportIndex >= _dsDelivery.DeliveryBuyers.Count)
            {
                // Clearing the counts on wrap makes stub numbering start again at 1 for the next
                // pass.
                _CurrentReportIndex = 0;
                _PageDic.Clear();
            }
            DeliveryDataSet.DeliveryBuyersRow buyer = _dsDelivery.DeliveryBuyers[_CurrentReportIndex];
            string buyerId = buyer.BuyerId;
            string shipAddr = buyer.ShipAddr;
            string shipName = buyer.ShipName;

            // Keeps the text before the first '|'; with no '|' or a leading one the whole id is
            // kept, e.g. "A1|2" gives "A1" and "|x" stays "|x".
            int separatorIndex = buyerId.IndexOf('|');
            if (separatorIndex <= 0)
            {
                separatorIndex = buyerId.Length;
            }
            buyerId = buyerId.Substring(0, separatorIndex);

            string pageKey = buyerId + shipAddr + shipName;
            // First sight of a key gives 1, and each repeat adds one, so the third render of the
            // same buyer gets 3.
            int pageIndex = 1;
            if (_PageDic.ContainsKey(pageKey))
            {
                pageIndex = _PageDic[pageKey] + 1;
            }
            _PageDic[pageKey] = pageIndex;

            var dsDelivery = new DeliveryDataSet();
            string separator = LookupText(74466);
            // Takes the text after the last separator; with no separator LastIndexOf returns -1,
            // so +1 keeps the whole string.
            string orderNo = buyerId.Substring(buyerId.LastIndexOf(separator) + 1);
            string shipNo = shipName.Substring(shipName.LastIndexOf(separator) + 1);
            // An empty ship number, or one containing the marker text, becomes the sentinel that
            // switches the lookup below from ship number to order number.
            if (string.IsNullOrEmpty(shipNo) || shipNo.Contains(LookupText(74472)))
            {
                shipNo = LookupText(19572);
            }

            DeliveryDataSet.DeliveryBillRow[] billRows;
            if (!shipNo.Equals(LookupText(19572)))
            {
                billRows = (DeliveryDataSet.DeliveryBillRow[])_dsDelivery.DeliveryBill.Select(LookupText(74520) + shipNo + LookupText(74514));
            }
            else
            {
                billRows = (DeliveryDataSet.DeliveryBillRow[])_dsDelivery.DeliveryBill.Select(LookupText(74492) + orderNo + LookupText(74514));
            }

            List<string> orderNos = new List<string>();
            string deliveryNo = "";
            // Uses the first bill row's number when present; otherwise a new stamp only when
            // _GenPrintNo is set, else an empty string.
            if (billRows.Length <= 0 || billRows[0].DeliveryNO == "")
            {
                if (_GenPrintNo)
                {
                    deliveryNo = DeliveryBillBuilder.ReadLastPrintStamp(true);
                }
            }
            else
            {
                deliveryNo = billRows[0].DeliveryNO;
            }

            int itemsCount = 0;
            decimal totalFreightFee = 0;
            decimal totalDiscount = 0;
            decimal totalPrice = 0;
            string sellerMemo = string.Empty;
            string invoiceTitle = string.Empty;

            foreach (DeliveryDataSet.DeliveryBillRow billRow in billRows)
            {
                // Writing the number back onto the source row lets later renders of the same
                // bills, such as copies, find it instead of taking a new stamp.
                billRow.DeliveryNO = deliveryNo;
                dsDelivery.DeliveryBill.ImportRow(billRow);
                orderNos.Add(billRow.OrderNo);
                totalFreightFee += billRow.TotalFreightFee;
                totalDiscount += billRow.TotalDiscount;
                totalPrice += billRow.TotalPrice;
                // The first non-empty memo is taken as is and later non-empty ones get a
                // separator; memos "a", "" and "b" give "a", then the separator, then "b".
                sellerMemo += string.IsNullOrEmpty(sellerMemo) ? billRow.SellerMemo : (string.IsNullOrEmpty(billRow.SellerMemo) ? "" : LookupText(74548) + billRow.SellerMemo);
                // A separator goes before each title once any text exists, so titles "X", "" and
                // "Y" give X, separator, separator, Y.
                if (!string.IsNullOrEmpty(invoiceTitle))
                {
                    invoiceTitle += LookupText(20680);
                }
                invoiceTitle += billRow.InvoiceTitle;

                // Items of each order are taken in RecID order, and their BuyNum values add to
                // itemsCount.
                DataRow[] itemRows = _dsDelivery.DeliveryItems.Select(LookupText(74492) + billRow.OrderNo + LookupText(74514), "RecID");
                foreach (DeliveryDataSet.DeliveryItemsRow itemRow in itemRows)
                {
                    dsDelivery.DeliveryItems.ImportRow(itemRow);
                    itemsCount += itemRow.BuyNum;
                }
            }

            // Only the first imported bill row receives the merged totals and labels; any further
            // imported rows keep their own values.
            if (dsDelivery.DeliveryBill.Count > 0)
            {
                DeliveryDataSet.DeliveryBillRow bill = dsDelivery.DeliveryBill[0];
                bill.OrderNos = LookupText(74616) + string.Join(LookupText(74548), orderNos.ToArray());
                bill.ItemsCount = itemsCount;
                bill.TotalFreightFee = totalFreightFee;
                bill.TotalDiscount = totalDiscount;
                bill.TotalPrice = totalPrice;
                bill.SellerMemo = LookupText(74630) + (string.IsNullOrEmpty(sellerMemo) ? "" : sellerMemo);
                bill.InvoiceTitle = invoiceTitle;

                // On "command" paper the raw number goes to PrintCode and a prefixed copy to
                // DeliveryNO; other paper types use the mode and barcode settings to show it
                // either as barcode or as text.
                if (_PaperType.Equals("command"))
                {
                    bill.PrintCode = bill.DeliveryNO;
                    bill.DeliveryNO = LookupText(74644) + bill.DeliveryNO;
                }
                else
                {
                    if (settingModel.PrintMode == LookupText(75882) || !settingModel.PrintBarcode.Equals(LookupText(23066)))
                    {
                        bill.PrintCode = "";
                        bill.DeliveryNO = LookupText(74644) + bill.DeliveryNO;
                    }
                    else
                    {
                        bill.PrintCode = bill.DeliveryNO;
                        bill.DeliveryNO = "";
                    }

                    // The order number is kept only when its setting matches and the print mode is
                    // not the one compared here.
                    if (!settingModel.OrderNo.Equals(LookupText(23066)) || settingModel.PrintMode.Equals(LookupText(75882)))
                    {
                        bill.OrderNo = "";
                    }
                    else
                    {
                        bill.OrderNo = orderNo;
                    }
                }

                if (_PrintStub)
                {
                    bill.StubName = "";
                }
                else
                {
                    // Only page counts 1 to 4 have a label; from the fifth render on StubName
                    // keeps the imported row's value.
                    switch (pageIndex)
                    {
                        case 1:
                            bill.StubName = LookupText(275024) + AppConfigHelper.GetConfigValueOrEmpty(_appConfigList, LookupText(275030), _shopInfo.ShopId);
                            break;
                        case 2:
                            bill.StubName = LookupText(275052) + AppConfigHelper.GetConfigValueOrEmpty(_appConfigList, LookupText(275058), _shopInfo.ShopId);
                            break;
                        case 3:
                            bill.StubName = LookupText(275082) + AppConfigHelper.GetConfigValueOrEmpty(_appConfigList, LookupText(275088), _shopInfo.ShopId);
                            break;
                        case 4:
                            bill.StubName = LookupText(275110) + AppConfigHelper.GetConfigValueOrEmpty(_appConfigList, LookupText(275116), _shopInfo.ShopId);
                            break;
                    }
                }

                bill.BillTitle = _BillTitle;
                bill.CustomText1 = _CustomText1;
                bill.ShopName = LookupText(74658) + (_shopInfo.ShopName ?? "");
                // The URL line is filled only when the shipping setting enables it and the shop
                // has a URL.
                if (shipModel.ShopURL)
                {
                    bill.ShopUrl = string.IsNullOrEmpty(_shopInfo.ShopUrl) ? "" : LookupText(74668) + _shopInfo.ShopUrl;
                }
                else
                {
                    bill.ShopUrl = "";
                }
                bill.SellerName = LookupText(74682) + (_shopInfo.SenderName ?? "");
                bill.SellerMobile = LookupText(74696) + (_shopInfo.SenderMobile ?? "");
                bill.SellerPhone = LookupText(74706) + (_shopInfo.SenderPhone ?? "");
                string Region = "{0}{1}{2}{3}";
                // State, city, district and address are joined with no separator.
                bill.SellerAdd = LookupText(74716) + string.Format(Region, _shopInfo.ShopState, _shopInfo.ShopCity, _shopInfo.ShopDistrict, _shopInfo.ShopAddress);
            }

            // Renumbers the imported items 1..n in import order for the item list.
            int itemSn = 1;
            foreach (DeliveryDataSet.DeliveryItemsRow row in dsDelivery.DeliveryItems)
            {
                row.ItemSN = itemSn++;
            }
            e.DataSources.Add(new ReportDataSource("DS_DeliveryBill", dsDelivery.DeliveryBill));
            e.DataSources.Add(new ReportDataSource("DS_DeliveryItem", dsDelivery.DeliveryItems));
            // Advanced after the data sources are attached, so the next subreport instance takes
            // the next buyer.
            _CurrentReportIndex++;
            // Queues one print record per printed page, after its data sources are attached.
            if (!_IsPreview)
            {
                CallForwarder.DeliverySyncWorker.QueuePrintRecord("", "", "", shipAddr.Replace(LookupText(210582), ""), "", false, shipNo, orderNo);
            }
        }

        /// <summary>
        /// Stores the dataset and flags, resets the buyer index, expands DeliveryBuyers for extra
        /// copies and registers it as DS_DeliveryBuyer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetUIData(DeliveryDataSet dsDelivery, bool genPrintNo, bool printStub)
        {
            _GenPrintNo = genPrintNo;
            _CurrentReportIndex = 0;
            _dsDelivery = dsDelivery;
            _PrintStub = printStub;
            // A copy count of N inserts N-1 rows before each buyer; an empty value or one of 1 or
            // less adds none.
            string copies = AppConfigHelper.GetConfigValueOrEmpty(_appConfigList, LookupText(275198), _shopInfo.ShopId);
            // Walking backward keeps inserts from shifting rows not yet visited; with N=3 and
            // buyers [A,B] the result is A2,A1,A,B2,B1,B.
            for (int index = _dsDelivery.DeliveryBuyers.Count - 1; index >= 0; index--)
            {
                if (string.IsNullOrEmpty(copies))
                {
                    continue;
                }
                for (int copy = 0; copy < Convert.ToInt32(copies) - 1; copy++)
                {
                    DeliveryDataSet.DeliveryBuyersRow newRow = _dsDelivery.DeliveryBuyers.NewDeliveryBuyersRow();
                    newRow.BuyerId = _dsDelivery.DeliveryBuyers[index].BuyerId + LookupText(143360) + (copy + 1);
                    newRow.ShipAddr = _dsDelivery.DeliveryBuyers[index].ShipAddr;
                    newRow.ShipName = _dsDelivery.DeliveryBuyers[index].ShipName;
                    _dsDelivery.DeliveryBuyers.Rows.InsertAt(newRow, index);
                }
            }
            // Added to, not replacing, any data sources already on the report.
            MyReportViewer.LocalReport.DataSources.Add(new ReportDataSource("DS_DeliveryBuyer", _dsDelivery.DeliveryBuyers));
        }

        /// <summary>
        /// Returns false when the document cannot be built or reports an ErrorMessage, true once
        /// Print returns, and on a print exception closes the window with DialogResult false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Print()
        {
            if (_document == null)
            {
                try
                {
                    _document = new EMFStreamPrintDocument(MyReportViewer.LocalReport, "Report_Bill_Deilvery_Item", _shopInfo);
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                    return false;
                }
                if (_document.ErrorMessage != string.Empty)
                {
                    MessageBoxHelper.ShowMessage(_document.ErrorMessage);
                    _document = null;
                    return false;
                }
            }
            try
            {
                _document.DocumentName = LookupText(74352);
                // Handlers go onto each newly built document: PrintPage updates progress and
                // EndPrint closes the window.
                _document.EndPrint += new System.Drawing.Printing.PrintEventHandler(printDoc_EndPrint);
                _document.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(printDoc_PrintPage);
                _document.Print();
                _document = null;
                return true;
            }
            catch (Exception ex)
            {
                _document = null;
                MessageBoxHelper.ShowMessage(ex.Message);
                Win.DialogResult = new bool?(false);
                this.Win.Close();
            }
            finally
            {
                // Runs whenever the try block is entered, so the LocalReport cannot be rendered
                // again afterwards; the two early returns above skip it.
                MyReportViewer.LocalReport.Dispose();
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void printDoc_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            // Ending the print job closes the window as a success.
            Win.DialogResult = new bool?(true);
            this.Win.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void printDoc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            ++_pageNum;
            MsgInfo = "正在打印第" + _pageNum + "页";
        }

        /// <summary>
        /// All display text, prefixes and filter fragments used above come from this numeric
        /// resource lookup.
        /// </summary>
        private static string LookupText(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
