/*
 * Imports custom trades from two CSV files in two stages: a checking pass over the order file,
 * then a build pass that turns each order line into a TradeInfo whose item lines become OrderInfo
 * records. The first pass stops the whole import if the CSV parser returns no record for a line,
 * if a trade number is empty, or if any trade number repeats. Only when that pass succeeds does
 * the second pass rewind the same stream and read it again. For each order line the item file is
 * reopened and scanned from its top, keeping only rows whose first column matches the trade
 * number. Built trades are appended to TradeTList while status text and the progress bar report
 * progress, and every exit path resets the import state to 0. The remaining static helpers each
 * cast object arguments to a model, view-model or BLL type and get or set one member, throwing
 * InvalidCastException on a wrong type.
 */
using Zenmetra.Models;
using Zenmetra.Utility;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Zenmetra.ViewModels
{
    public partial class CustomTradeImportViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Runs once before the type is first used and creates the Trade and Order BLL objects held
        /// in the static TradeBll and OrderBll, so every instance of this view model shares the
        /// same two objects.
        /// </summary>
        static CustomTradeImportViewModel()
        {
            TradeBll = new Zenmetra.BLL.Trade();
            OrderBll = new Zenmetra.BLL.Order();
        }

        /// <summary>
        /// The first line of OrderTFilePath and of ItemTFilePath is skipped unread, so both files
        /// need a header row. The method returns nothing: its results reach callers only through
        /// TradeTList, the progress bar and the status text.
        /// </summary>
        private void ImportTrades2()
        {
            string message;
            try
            {
                // Marks the import as running. Every return below is preceded by
                // SetImportState(0), so the state goes back to 0 whatever the outcome.
                SetImportState(1);
                SetStatusT(GetResourceText(232500));

                #region 获取Excel中的数据
                System.Threading.Thread.Sleep(1000);
                // FileMode.Open throws if the file is missing, and the outermost catch reports
                // that. The stream stays open across both passes and is released when this using
                // block ends, including on the early returns.
                using (System.IO.FileStream orderFileStream = new System.IO.FileStream(OrderTFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    // Counts the lines read so far, header included, so excelRowCount + 1 is the
                    // one-based line number of the current line; a failure on the third physical
                    // line reports 3.
                    int excelRowCount = 0;// 当前行数
                    // Holds each distinct trade number once, in first-seen order. Its count later
                    // sets the progress maximum and the totals in the status text.
                    List<string> tradeNoSampleList = new List<string>();// 可重复项
                    // Holds trade numbers seen more than once, each listed once however often it
                    // repeats.
                    List<string> tradeNoRepeatList = new List<string>();// 重复项
                    // Column indexes into the order file: trade number, receiver fields, remarks
                    // and post fee.
                    int columnTradeNo = 0;
                    int columnBuyerRemark = 13;
                    int columnReceiverName = 2;
                    int columnReceiverState = 5;
                    int columnReceiverCity = 6;
                    int columnReceiverDistrict = 7;
                    int columnReceiverAddress = 8;
                    int columnReceiverMobile = 3;
                    int columnReceiverZip = 9;
                    int columnSellerRemark = 12;
                    int columnPostFee = 14;
                    // Column indexes into the item file, which also has the trade number in column
                    // 0. Values 2 and 5 also appear among the order-file indexes, but here they
                    // point at item-file columns.
                    int columnItemName = 2;
                    int columnSellCode = 1;
                    int columnDealCount = 5;
                    int columnDealPrice = 6;
                    int columnStockAttr = 3;

                    // Decodes with the encoding returned by
                    // StringOperations.TextHelpers.GetDefaultEncoding, cast to
                    // System.Text.Encoding. The item file is read the same way below.
                    System.IO.StreamReader orderStreamReader = new System.IO.StreamReader(orderFileStream, (System.Text.Encoding)StringOperations.TextHelpers.GetDefaultEncoding());
                    orderStreamReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                    string strOrderLine = string.Empty;
                    try
                    {
                        while ((strOrderLine = orderStreamReader.ReadLine()) != null)
                        {
                            // The first line is taken as the header and is never parsed.
                            if (excelRowCount < 1)
                            {
                                excelRowCount++;
                                continue;// 跳过标题行
                            }

                            // Only the first record that CsvParser.ParseCsv returns for the line is used. An
                            // empty result stops the whole import.
                            string[][] arrayOrderRows = CsvParsing.CsvParser.ParseCsv(strOrderLine);
                            if (arrayOrderRows.Length == 0)
                            {
                                message = (string)Application.Current.FindResource("CSVParseError");
                                MessageBox.Show(Application.Current.MainWindow, message, (string)Application.Current.FindResource("ErrorMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                SetStatusT(message);
                                SetImportState(0);
                                return;
                            }
                            string[] arrayOrderColumns = arrayOrderRows[0];
                            // A record too short for a column index throws
                            // IndexOutOfRangeException, and the catch below reports it as a
                            // ReadFileError for this line.
                            string tradeNo = arrayOrderColumns[columnTradeNo];
                            if (GoodsShortNameViewModel.IsNullOrEmptyString(tradeNo))
                            {
                                MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource("TradenoNullMsg"), (string)Application.Current.FindResource("ErrorMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Question);
                                SetStatusT((string)Application.Current.FindResource("TradenoNullMsg"));
                                SetImportState(0);
                                return;
                            }

                            string tradeNoS = tradeNo;
                            // A trade number seen before goes to the repeat list. With numbers A,
                            // B, A, A the sample list ends as A, B and the repeat list as A.
                            if (tradeNoSampleList.Contains(tradeNoS))// 重复
                            {
                                if (!tradeNoRepeatList.Contains(tradeNoS))
                                {
                                    tradeNoRepeatList.Add(tradeNoS);
                                }
                            }
                            else
                            {
                                tradeNoSampleList.Add(tradeNoS);
                            }
                            excelRowCount++;

                        }

                        // Any duplicate blocks the whole import. The numbers are joined with
                        // commas and the last comma is cut, so repeats A and C show as A,C.
                        // Because Count > 0 guarantees at least one comma, the Substring length is
                        // never negative.
                        if (tradeNoRepeatList.Count > 0)
                        {
                            message = string.Empty;
                            foreach (string s in tradeNoRepeatList)
                            {
                                message += (s + ",");
                            }

                            MessageBox.Show(Application.Current.MainWindow, string.Format((string)Application.Current.FindResource("TradenoRepeatMsg"), message.Substring(0, message.Length - 1)), (string)Application.Current.FindResource("ErrorMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Question);
                            SetStatusT((string)Application.Current.FindResource("TradenoRepeatMsg"));
                            SetImportState(0);
                            return;
                        }
                        SetStatus((string)Application.Current.FindResource("FinishReadFile"));
                        System.Threading.Thread.Sleep(1000);
                    }
                    catch (Exception)
                    {
                        // Any exception in the first pass, from reading, parsing or indexing,
                        // stops the import and reports the one-based line.
                        MessageBox.Show(Application.Current.MainWindow, string.Format((string)Application.Current.FindResource("ReadFileError"), (excelRowCount + 1)), (string)Application.Current.FindResource("ErrorMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Question);
                        SetStatusT((string)Application.Current.FindResource("CSVContentError"));
                        SetImportState(0);
                        return;
                    }

                    // The progress bar counts distinct trade numbers. After the duplicate check
                    // this equals the number of data lines in the order file.
                    ProgressBarTMaximum = tradeNoSampleList.Count;
                    #region 读取数据行

                    Zenmetra.Models.TradeInfo tradeInfo = null;
                    Zenmetra.Models.OrderInfo orderInfo = null;
                    List<Zenmetra.Models.OrderInfo> orderInfoList = null;
                    SetStatusT(string.Format((string)Application.Current.FindResource("StartImport"), tradeNoSampleList.Count));
                    // Counters restart for the second pass. excelRowCount again counts lines
                    // including the header, and rowIndex is the one-based data-line number shown
                    // in progress messages.
                    excelRowCount = 0;
                    int rowIndex = 1;
                    // Rewinds the same stream so the order file is read again from the top after
                    // the first pass reached its end.
                    orderStreamReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                    while ((strOrderLine = orderStreamReader.ReadLine()) != null)
                    {
                        try
                        {
                            // The continue skips the increments at the end of the loop body, so
                            // the header is counted here instead.
                            if (excelRowCount < 1)
                            {
                                excelRowCount++;
                                continue;// 跳过标题行
                            }
                            // Same parse rule as the first pass: only the first record is used,
                            // and an empty result stops the import.
                            string[][] arrayOrderRows = CsvParsing.CsvParser.ParseCsv(strOrderLine);
                            if (arrayOrderRows.Length == 0)
                            {
                                message = (string)Application.Current.FindResource("CSVParseError");
                                MessageBox.Show(Application.Current.MainWindow, message, (string)Application.Current.FindResource("ErrorMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                SetStatusT(message);
                                SetImportState(0);
                                return;
                            }
                            string[] arrayOrderColumns = arrayOrderRows[0];

                            #region Packup orderInfo
                            // A fresh trade and item list is made for each order line. The outer
                            // variables carry the latest one to TradeTList.Add after the try.
                            tradeInfo = new TradeInfo();
                            orderInfoList = new List<OrderInfo>();
                            tradeInfo.TradeNo = arrayOrderColumns[columnTradeNo];//平台交易单号
                            // Fixed values mark the trade as coming from a custom file: ShopId
                            // -100, Source 1, the literal ShopType below, and a cleared error
                            // flag.
                            tradeInfo.ShopId = -100;
                            tradeInfo.BuyerRemark = arrayOrderColumns[columnBuyerRemark];
                            tradeInfo.ReceiverName = arrayOrderColumns[columnReceiverName];
                            tradeInfo.ReceiverState = arrayOrderColumns[columnReceiverState];
                            tradeInfo.ReceiverCity = arrayOrderColumns[columnReceiverCity];
                            tradeInfo.ReceiverDistrict = arrayOrderColumns[columnReceiverDistrict];
                            tradeInfo.ReceiverAddress = arrayOrderColumns[columnReceiverAddress];
                            string receiverMobile = arrayOrderColumns[columnReceiverMobile];
                            // An empty mobile cell leaves ReceiverMobile unset; otherwise the cell
                            // goes through ReplaceText with the resource text 74514 and an empty
                            // string.
                            if (!GoodsShortNameViewModel.IsNullOrEmptyString(receiverMobile))
                            {
                                tradeInfo.ReceiverMobile = SearchTradeForTradeNoViewModel.ReplaceText(receiverMobile, GetResourceText(74514), "");
                            }
                            // A blank post-fee cell counts as 0; any other value goes through
                            // ConvertStringToDouble. If that throws, the catch for this line
                            // reports it and ends the import.
                            SearchTradeForTradeNoViewModel.SetTradePostFee(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(arrayOrderColumns[columnPostFee]) ? 0d : ConvertStringToDouble(arrayOrderColumns[columnPostFee]));
                            SetTradeReceiverZip(tradeInfo, arrayOrderColumns[columnReceiverZip]);
                            tradeInfo.SellerRemark = arrayOrderColumns[columnSellerRemark];
                            tradeInfo.Source = 1;
                            tradeInfo.CreateTime = DateTime.Now;
                            tradeInfo.ShopType = "自定义订单";
                            SetTradeErrorFlag(tradeInfo, false);
                            int totalProductCount = 0;//订单总数
                            string goodsTitle = string.Empty;
                            // The item file is opened and read from its start once per order line.
                            // For example, 100 trades against 2,000 item lines means 200,000 lines
                            // read. A missing item file throws here and is reported as a
                            // ReadFileRowError for the current order line.
                            using (System.IO.FileStream itemFileStream = new System.IO.FileStream(ItemTFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                            {
                                System.IO.StreamReader itemStreamReader = new System.IO.StreamReader(itemFileStream, (System.Text.Encoding)StringOperations.TextHelpers.GetDefaultEncoding());
                                itemStreamReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                                string strItemLine = string.Empty;
                                int itemRowCount = 0;
                                while ((strItemLine = itemStreamReader.ReadLine()) != null)
                                {
                                    try
                                    {
                                        // The header of the item file is skipped on every scan.
                                        if (itemRowCount < 1)
                                        {
                                            itemRowCount++;
                                            continue;// 跳过标题行
                                        }

                                        string[][] arrayItemRows = CsvParsing.CsvParser.ParseCsv(strItemLine);
                                        if (arrayItemRows.Length == 0)
                                        {
                                            message = (string)Application.Current.FindResource("CSVParseError");
                                            MessageBox.Show(Application.Current.MainWindow, message, (string)Application.Current.FindResource("ErrorMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                            SetStatusT(message);
                                            SetImportState(0);
                                            return;
                                        }

                                        string[] arrayItemColumns = arrayItemRows[0];
                                        // Only item rows whose column 0 matches the trade number
                                        // by StringEqualsValue are kept; others are counted and
                                        // skipped. A trade with no matching rows keeps an empty
                                        // Orders list and a goods amount of 0.
                                        if (!StringEqualsValue(ThreePlTradeViewModel.GetTradeNo(tradeInfo), arrayItemColumns[columnTradeNo]))
                                        {
                                            itemRowCount++;
                                            continue;// 非当前订单
                                        }

                                        orderInfo = new OrderInfo();
                                        // Item name, sell code and stock attribute each pass
                                        // through InvokeHelperWithFlag with 255, 50 and 255 and
                                        // the flag true.
                                        global::App.Orders.TradeFieldAccessors.SetOrderItemName(orderInfo, InvokeHelperWithFlag(arrayItemColumns[columnItemName], 255, true));
                                        // For every matching row the goods title grows by the
                                        // resource text 20680 plus the item name, so the title
                                        // starts with that text even for the first item.
                                        goodsTitle = goodsTitle + GetResourceText(20680) + GetOrderItemName(orderInfo);
                                        global::App.Orders.TradeFieldAccessors.SetOrderOriginalName(orderInfo, GetOrderItemName(orderInfo));
                                        // The order number is the GetMd5Hash of the stored item
                                        // name followed by the raw stock-attribute cell. Two rows
                                        // with the same name and stock attribute therefore get the
                                        // same order number.
                                        string orderKey = GetOrderItemName(orderInfo) + arrayItemColumns[columnStockAttr];
                                        global::App.Orders.TradeFieldAccessors.SetOrderNo(orderInfo, GetMd5Hash(orderKey));
                                        global::App.Orders.TradeFieldAccessors.SetOrderSellCode(orderInfo, InvokeHelperWithFlag(arrayItemColumns[columnSellCode], 50, true));
                                        global::App.Orders.TradeFieldAccessors.SetOrderStockAttr(orderInfo, InvokeHelperWithFlag(arrayItemColumns[columnStockAttr], 255, true));
                                        // Blank price and count cells become 0; other values go
                                        // through ConvertStringToDouble and ConvertStringToInt.
                                        global::App.Orders.TradeFieldAccessors.SetOrderDealPrice(orderInfo, GoodsShortNameViewModel.IsNullOrEmptyString(arrayItemColumns[columnDealPrice]) ? 0d : ConvertStringToDouble(arrayItemColumns[columnDealPrice]));
                                        global::App.Orders.TradeFieldAccessors.SetOrderDealCount(orderInfo, GoodsShortNameViewModel.IsNullOrEmptyString(arrayItemColumns[columnDealCount]) ? 0 : ConvertStringToInt(arrayItemColumns[columnDealCount]));
                                        // Sums quantities across the trade's items; rows with
                                        // counts 2 and 3 give a goods amount of 5.
                                        totalProductCount += GetOrderDealCount(orderInfo);
                                        orderInfoList.Add(orderInfo);
                                        itemRowCount++;
                                    }
                                    catch (Exception ex)
                                    {
                                        // Item-row errors report itemRowCount + 1, the one-based
                                        // line in the item file, with the exception text, and end
                                        // the import.
                                        message = string.Format((string)GetResourceText(232792), (itemRowCount + 1), ex.Message);
                                        MessageBox.Show(Application.Current.MainWindow, message, (string)Application.Current.FindResource("ErrorMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                        SetStatusT(message);
                                        SetImportState(0);
                                        return;
                                    }
                                }
                                itemStreamReader.Close();
                            }
                            // Totals are stored only after the whole item file has been scanned.
                            // The title goes through InvokeHelperWithFlag with 255, like the item
                            // name.
                            SetTradeGoodsAmount(tradeInfo, totalProductCount);
                            SetTradeGoodsTitle(tradeInfo, InvokeHelperWithFlag(goodsTitle, 255, true));
                            tradeInfo.Orders = orderInfoList;
                            #endregion

                            // Progress moves by one per built trade; rowIndex and the
                            // distinct-trade count fill the ImportComplate format.
                            ProgressBarTValue += 1;
                            SetStatusT(string.Format((string)Application.Current.FindResource("ImportComplate"), rowIndex, tradeNoSampleList.Count));
                        }
                        catch (Exception ex)
                        {
                            // Any other failure while building this trade, such as a short order
                            // record or a missing item file, reports the order file's one-based
                            // line and ends the import. Trades already added to TradeTList stay
                            // there.
                            message = string.Format((string)Application.Current.FindResource("ReadFileRowError"), (excelRowCount + 1), ex.Message);
                            MessageBox.Show(Application.Current.MainWindow, message, (string)Application.Current.FindResource("ErrorMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            SetStatusT(message);
                            SetImportState(0);
                            return;
                        }
                        // These lines run only when the try finishes normally, so only fully built
                        // trades are added.
                        excelRowCount++;
                        rowIndex++;
                        // TradeTList is appended to and not cleared in this method, so entries
                        // already in it remain and count in the final total.
                        TradeTList.Add(tradeInfo);
                    }
                    orderStreamReader.Close();
                    // The distinct-trade count fills the first two format arguments and
                    // TradeTList.Count fills the third.
                    SetStatusT(string.Format((string)Application.Current.FindResource("ImportComplateMsg"), tradeNoSampleList.Count, tradeNoSampleList.Count, TradeTList.Count));
                    SetImportState(0);
                    #endregion
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Catches failures outside the per-line handlers, such as opening the order file.
                // Unlike the other boxes in this method, this one has no owner window.
                MessageBox.Show(ex.Message, (string)Application.Current.FindResource("ErrorMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                SetImportState(0);
            }

        }

        /// <summary>
        /// Returns the looked-up text as object; callers cast it to string or pass it to
        /// string.Format and concatenation.
        /// </summary>
        internal static object GetResourceText(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Casts the target to CustomTradeImportViewModel and the name to string before raising the
        /// notification; a wrong type throws InvalidCastException.
        /// </summary>
        internal static void NotifyPropertyChanged(object viewModel, object propertyName)
        {
            ((CustomTradeImportViewModel)viewModel).RaisePropertyChanged((string)propertyName);
        }

        internal static bool IsNotEqual(object left, object right)
        {
            // Uses the string != operator, an ordinal, case-sensitive value comparison: two nulls
            // count as equal, and null differs from an empty string.
            return (string)left != (string)right;
        }

        internal static void SetTitle(object viewModel, object title)
        {
            ((ZenmetraViewModel)viewModel).Title = (string)title;
        }

        internal static void SetTradeErrorFlag(object trade, bool value)
        {
            ((TradeInfo)trade).IsHasError = value;
        }

        internal static void SetIsAdd(object model, bool value)
        {
            ((ImportModel)model).IsAdd = value;
        }

        internal static void SetCount(object model, int value)
        {
            ((ImportModel)model).Count = value;
        }

        internal static object WrapObject(object value)
        {
            // Reads the configuration value whose key is the given string through
            // ConfigAccess.AppConfigHelper.ReadConfigValue and returns it unchanged.
            return ConfigAccess.AppConfigHelper.ReadConfigValue((string)value);
        }

        internal static bool IsBlank(object value)
        {
            // True for null, empty or whitespace-only text, so a string of two spaces gives true.
            return string.IsNullOrWhiteSpace((string)value);
        }

        internal static MessageBoxResult ShowMessageBox(object text)
        {
            // Shows a box with no owner, an empty caption and only an OK button, and returns the
            // button pressed.
            return MessageBox.Show((string)text);
        }

        internal static object GetSelectedState(object viewModel)
        {
            // Returns SelectedState as object; the caller decides what type to cast it to.
            return ((RegionBindingViewModel)viewModel).SelectedState;
        }

        internal static object GetSelectedCity(object viewModel)
        {
            return ((RegionBindingViewModel)viewModel).SelectedCity;
        }

        /// <summary>
        /// These setters cast the first argument to TradeInfo and string values from object. A
        /// non-string value throws InvalidCastException, while null passes through as null.
        /// </summary>
        internal static void SetSource(object trade, short source)
        {
            ((Zenmetra.Models.TradeInfo)trade).Source = source;
        }

        internal static void SetTradeNo(object trade, object tradeNo)
        {
            ((Zenmetra.Models.TradeInfo)trade).TradeNo = (string)tradeNo;
        }

        internal static void SetShopId(object trade, int shopId)
        {
            ((Zenmetra.Models.TradeInfo)trade).ShopId = shopId;
        }

        internal static void SetBuyerName(object trade, object buyerName)
        {
            ((Zenmetra.Models.TradeInfo)trade).BuyerName = (string)buyerName;
        }

        internal static object GetBuyerName(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).BuyerName;
        }

        internal static void SetReceiverName(object trade, object receiverName)
        {
            ((Zenmetra.Models.TradeInfo)trade).ReceiverName = (string)receiverName;
        }

        internal static void SetReceiverMobile(object trade, object receiverMobile)
        {
            ((Zenmetra.Models.TradeInfo)trade).ReceiverMobile = (string)receiverMobile;
        }

        internal static void SetReceiverPhone(object trade, object receiverPhone)
        {
            ((Zenmetra.Models.TradeInfo)trade).ReceiverPhone = (string)receiverPhone;
        }

        internal static void SetBuyerIdent(object trade, object buyerIdent)
        {
            ((Zenmetra.Models.TradeInfo)trade).BuyerIdent = (string)buyerIdent;
        }

        internal static void SetSellerRemark(object trade, object sellerRemark)
        {
            ((Zenmetra.Models.TradeInfo)trade).SellerRemark = (string)sellerRemark;
        }

        internal static object GetRegionName(object region)
        {
            return ((Zenmetra.Models.RegionInfo)region).Name;
        }

        internal static void SetReceiverState(object trade, object receiverState)
        {
            ((Zenmetra.Models.TradeInfo)trade).ReceiverState = (string)receiverState;
        }

        internal static void SetReceiverCity(object trade, object receiverCity)
        {
            ((Zenmetra.Models.TradeInfo)trade).ReceiverCity = (string)receiverCity;
        }

        internal static DateTime GetNow()
        {
            // Local time, the same clock ImportTrades2 uses for CreateTime.
            return DateTime.Now;
        }

        internal static void SetCreateTime(object trade, DateTime createTime)
        {
            ((Zenmetra.Models.TradeInfo)trade).CreateTime = createTime;
        }

        internal static void SetPayTime(object trade, DateTime payTime)
        {
            ((Zenmetra.Models.TradeInfo)trade).PayTime = payTime;
        }

        internal static void SetReceiverAddress(object trade, object receiverAddress)
        {
            ((Zenmetra.Models.TradeInfo)trade).ReceiverAddress = (string)receiverAddress;
        }

        internal static object GetSelectedDistrict(object viewModel)
        {
            return ((RegionBindingViewModel)viewModel).SelectedDistrict;
        }

        internal static void SetReceiverDistrict(object trade, object receiverDistrict)
        {
            ((Zenmetra.Models.TradeInfo)trade).ReceiverDistrict = (string)receiverDistrict;
        }

        internal static void SetBuyerRemark(object trade, object buyerRemark)
        {
            ((Zenmetra.Models.TradeInfo)trade).BuyerRemark = (string)buyerRemark;
        }

        internal static void SetShopType(object trade, object shopType)
        {
            ((Zenmetra.Models.TradeInfo)trade).ShopType = (string)shopType;
        }

        internal static object GetViewModel(object window)
        {
            // Casts the window to SelectTimes and returns its ViewModel; any other window type
            // throws InvalidCastException.
            return ((SelectTimes)window).ViewModel;
        }

        internal static int GetNumber(object model)
        {
            return ((SelectTimesModel)model).Number;
        }

        internal static Guid NewGuid()
        {
            // Returns a new GUID on each call.
            return Guid.NewGuid();
        }

        /// <summary>
        /// Returns whatever Zenmetra.BLL.Trade.Add returns for the trade. Both arguments must be of
        /// the cast types or InvalidCastException is thrown.
        /// </summary>
        internal static int AddTrade(object tradeBll, object trade)
        {
            return ((Zenmetra.BLL.Trade)tradeBll).Add((Zenmetra.Models.TradeInfo)trade);
        }

        internal static object GetExceptionMessage(object exception)
        {
            // Returns Message as object; a non-Exception argument throws InvalidCastException.
            return ((Exception)exception).Message;
        }
    }
}
