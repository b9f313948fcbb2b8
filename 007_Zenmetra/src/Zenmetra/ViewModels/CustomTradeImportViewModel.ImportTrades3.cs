/*
 * Loads trades from two CSV files into TradeTList: an order file at OrderTFilePath with one trade
 * per line, and an item file at ItemTFilePath whose lines join to trades through the value in
 * column 0. ImportTrades3 reads the order file twice. The first pass checks that every data line
 * has an ID and that no ID repeats, and the second builds one TradeInfo per line. For each trade
 * it scans the whole item file again to gather the matching OrderInfo items. The first line of
 * each file is skipped as a header, progress is reported through IsBusy, StatusMSG and the
 * ProgressBarT properties, and any failure stops the import with a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.Windows.Controls;
using System.Windows;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;
using System.IO;
using System.Windows.Interactivity;
using System.Threading;
using Zenmetra.BLL;
using Zenmetra.Common.Models;

namespace Zenmetra.ViewModels
{
    public partial class CustomTradeImportViewModel: ZenmetraViewModel
    {
        #region Method

        /// <summary>
        /// Trades added to TradeTList before a failure stay there, because every error path simply
        /// returns. The finally block clears IsBusy on every exit, including those early returns.
        /// </summary>
        void ImportTrades3()
        {
            try
            {
                IsBusy = true;
                StatusMSG = "正在执行...";
                Thread.Sleep(1000);
                int index = 0;
                List<string> tidList = new List<string>();
                List<string> duplicateList = new List<string>();
                int tidIndex = 0;
                // These are zero-based column positions in a parsed row. The order file uses
                // columns 0, 4 and 6 to 12, and the item file uses columns 0 to 5 through the
                // product indexes, so payTimeIndex and productEmployeeNumIndex are both 4 but
                // refer to different files.
                int payTimeIndex = 4;
                int receiverNameIndex = 8;
                int receiverInfoIndex = 9;
                int receiverMobileIndex = 10;
                int receiverLocationIndex = 11;
                int productPriceIndex = 6;
                int productCountIndex = 7;
                int prefePriceIndex = 12;
                int productNameIndex = 2;
                int productNumIDIndex = 1;
                int productOuterIIDIndex = 5;
                int productEmployeeNumIndex = 4;
                int productHandMarkIndex = 3;
                using (FileStream fs = new FileStream(OrderTFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    int i = 0;
                    // The reader has no using of its own, but its stream fs does, so the file is
                    // closed on every exit, including the returns inside the loops.
                    StreamReader sr = new StreamReader(fs, Encoding.Default);
                    sr.BaseStream.Seek(0, SeekOrigin.Begin);
                    string lineT = string.Empty;
                    try
                    {
                        while ((lineT = sr.ReadLine()) != null)
                        {
                            // i counts lines read, including the header, so when a line fails i is
                            // its zero-based position and i + 1 in the catch message is its
                            // one-based line number.
                            if (i <= 0)
                            {
                                i++;
                                continue;
                            }

                            // Only the first parsed row, trs[0], is used, and an empty parse
                            // result aborts the whole import. A line with no fields makes
                            // trows[tidIndex] throw, which lands in the catch below.
                            string[][] trs = CsvParsing.CsvParser.ParseCsv(lineT);

                            if(trs.Length == 0)
                            {
                                string msg = Normal.FormatString(Languag.IDST_String133);
                                MessageBox.Show((Window)ShopLogin.LoginFlow.GetMainWindow(), msg, FxResources.Information, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                StatusMSG = msg;
                                return;
                            }
                            string[] trows = trs[0];

                            string ttid = trows[tidIndex];

                            if (StringUtils.IsNullOrEmpty(ttid))
                            {
                                MessageBox.Show((Window)ShopLogin.LoginFlow.GetMainWindow(), Languag.IDST_String362, FxResources.Information, MessageBoxButton.OK, MessageBoxImage.Question);
                                StatusMSG = Languag.IDST_String362;
                                return;
                            }

                            //判断是不是已经存在了
                            string tt = ttid;
                            // tidList keeps each ID once in file order, and duplicateList keeps
                            // each repeated ID once. For example, IDs A, B, A, A give tidList [A,
                            // B] and duplicateList [A]. Contains is a linear scan, so this pass
                            // grows quadratically with the number of lines.
                            if (!tidList.Contains(tt))
                            {
                                tidList.Add(tt);
                            }
                            else
                            {
                                if (!duplicateList.Contains(tt))
                                {
                                    duplicateList.Add(tt);

                                }
                            }

                            i++;
                        }

                        // Any repeat aborts before any trade is built. Substring drops the
                        // trailing comma, so the duplicates A and C are shown as "A,C".
                        if(duplicateList.Count > 0)
                        {
                            string ssMsg = string.Empty;
                            foreach (var mm in duplicateList)
                            {
                                ssMsg += mm + ",";
                            }
                            MessageBox.Show((Window)ShopLogin.LoginFlow.GetMainWindow(), Normal.FormatString(Languag.IDST_String363, ssMsg.Substring(0, ssMsg.Length - 1)), FxResources.Information, MessageBoxButton.OK, MessageBoxImage.Question);
                            StatusMSG = Languag.IDST_String364;
                            return;
                        }

                        Debug.Log.Info("正在构造数据...");
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show((Window)ShopLogin.LoginFlow.GetMainWindow(), "处理订单第" + (i + 1) + "行数据失败！", FxResources.Information, MessageBoxButton.OK, MessageBoxImage.Question);
                        StatusMSG = "订单文件文件数据解析失败！";
                        return;
                    }

                    //构造数据集
                    ProgressBarTMaximum  = tidList.Count;

                    TradeInfo ttrade = null;
                    Zenmetra.Models.OrderInfo torder = null;
                    List<Zenmetra.Models.OrderInfo> torderList = null;

                    StatusMSG = Normal.FormatString(Languag.IDST_String365, tidList.Count);

                    //总数
                    int index2 = 1;
                    index = 0;
                    // Rewinds the stream to read the order file a second time, and the header is
                    // skipped again through index.
                    sr.BaseStream.Seek(0, SeekOrigin.Begin);
                    while ((lineT = sr.ReadLine()) != null)
                    {

                        // index plays the same role as i in the first pass and is reported as
                        // index + 1 on error. index2 counts trades from 1 for the progress text.
                        if (index <= 0)
                        {
                            index ++;
                            continue;
                        }

                        try
                        {
                            string[][] trs = CsvParsing.CsvParser.ParseCsv(lineT);

                            if (trs.Length == 0)
                            {
                                string msg = Normal.FormatString(Languag.IDST_String133);
                                MessageBox.Show((Window)ShopLogin.LoginFlow.GetMainWindow(), msg, FxResources.Information, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                StatusMSG = msg;
                                return;
                            }
                            string[] trows = trs[0];
                            ttrade = new TradeInfo();
                            torderList = new List<Zenmetra.Models.OrderInfo>();
                            // Column 0 becomes the trade ID, which is later matched against the
                            // item file. Column 4 is the order time and column 8 the receiver
                            // name. Column 10 is stored in ReceiverAddress and column 11 in
                            // ReceiverPhone. Columns 6 and 7 fill FreightTotal and FreightActual,
                            // and column 12 fills CreateTime. An empty numeric field becomes 0,
                            // and an empty column 12 becomes the current time.
                            ttrade.platformUserID = trows[tidIndex];
                            ttrade.srcPlatformID = -100;
                            ttrade.orderTime = trows[payTimeIndex];
                            ttrade.ReceiverName = trows[receiverNameIndex];
                            string loca = trows[receiverInfoIndex];
                            // Column 9 is split on commas into state, city and district. "S,C"
                            // sets only the state and city and leaves ReceiverDistrict unset, and
                            // any parts after the third are ignored.
                            string[] locas = loca.Split(',');
                            if (locas.Length > 0)
                                ttrade.ReceiverState = locas[0];
                            if (locas.Length > 1)
                                ttrade.ReceiverCity = locas[1];
                            if (locas.Length > 2)
                                ttrade.ReceiverDistrict = locas[2];
                            ttrade.ReceiverAddress = trows[receiverMobileIndex];
                            ttrade.ReceiverPhone = trows[receiverLocationIndex];
                            ttrade.FreightTotal = StringUtils.IsNullOrEmpty(trows[productPriceIndex])? 0d: TypeConvert.StringToDouble(trows[productPriceIndex]);
                            ttrade.FreightActual = StringUtils.IsNullOrEmpty(trows[productCountIndex]) ? 0d : TypeConvert.StringToDouble(trows[productCountIndex]);
                            ttrade.IsEhaisoping = 1;
                            ttrade.CreateTime = StringUtils.IsNullOrEmpty(trows[prefePriceIndex]) ? DateTime.Now : ConvertStringToDateTime(trows[prefePriceIndex]);
                            ttrade.TradeRemark = "2014年第一预料数据";
                            ttrade.IsHasError = false;

                            int weight = 0;
                            string ss = string.Empty;
                            // The item file is opened and read end to end once for every trade, so
                            // 3 trades and 100 item lines mean 300 item lines parsed. Items match
                            // a trade by exact string equality of column 0 with the trade ID.
                            using (FileStream fs2 = new FileStream(ItemTFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                            {
                                StreamReader sr2 = new StreamReader(fs2, Encoding.Default);
                                sr2.BaseStream.Seek(0, SeekOrigin.Begin);
                                string lineT2 = string.Empty;
                                int index3 = 0;
                                while ((lineT2 = sr2.ReadLine()) != null)
                                {
                                    
                                    try
                                    {
                                        // index3 counts item lines including the header, so index3
                                        // + 1 in the error message is the one-based line number
                                        // within the item file.
                                        if (index3 <= 0)
                                        {
                                            index3 ++;
                                            continue;
                                        }

                                        string[][] trs2 = CsvParsing.CsvParser.ParseCsv(lineT2);

                                        if(trs2.Length == 0)
                                        {
                                            string msg = Normal.FormatString(Languag.IDST_String133);
                                            MessageBox.Show((Window)ShopLogin.LoginFlow.GetMainWindow(), msg, FxResources.Information, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                            StatusMSG = msg;
                                            return;
                                        }
                                        string[] trows2 = trs2[0];
                                        if (trows2[tidIndex] == ttrade.platformUserID)
                                        {
                                            torder = new Zenmetra.Models.OrderInfo();
                                            torder.ItemName = (string)InvokeHelperWithFlag(trows2[productNameIndex], 255, true);
                                            // ss collects the item names, each prefixed by a
                                            // semicolon, so names X and Y give ";X;Y", which later
                                            // becomes the trade's noteInfo.
                                            ss += ";" + torder.ItemName;
                                            torder.OriginalName = torder.ItemName;
                                            // The key is the item name as returned by
                                            // InvokeHelperWithFlag joined with the raw column 3
                                            // value, so two items with the same name and column 3
                                            // get the same OrderNo.
                                            string orderKey = torder.ItemName + trows2[productHandMarkIndex];
                                            torder.OrderNo = (string)GetMd5Hash(orderKey);
                                            torder.outerPlatProductNum = (string)InvokeHelperWithFlag(trows2[productNumIDIndex], 50, true);
                                            torder.HandMark = (string)InvokeHelperWithFlag(trows2[productHandMarkIndex], 255, true);
                                            // Column 4 fills DealPrice and column 5 fills
                                            // DealCount, and an empty field gives 0.
                                            torder.DealPrice = StringUtils.IsNullOrEmpty(trows2[productEmployeeNumIndex]) ? 0d : TypeConvert.StringToDouble(trows2[productEmployeeNumIndex]);
                                            torder.DealCount = StringUtils.IsNullOrEmpty(trows2[productOuterIIDIndex]) ? 0: StringUtils.ToInt(trows2[productOuterIIDIndex]);
                                            // weight is the sum of DealCount over the matched
                                            // items. For example, amounts 2 and 3 give 5.
                                            weight += torder.DealCount;
                                            torderList.Add(torder);
                                        }
                                        index3 ++;
                                    }
                                    catch (Exception ex)
                                    {
                                        string ssMsg = Normal.FormatString(Languag.IDST_String366, index3 + 1, Normal.GetErrorMsg(ex));
                                        MessageBox.Show((Window)ShopLogin.LoginFlow.GetMainWindow(), ssMsg, FxResources.Information, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                        StatusMSG = ssMsg; 
                                        return;
                                    }
                                }

                                sr2.Close();
                            }

                            // A trade with no matching item lines is still built, with weight 0,
                            // an empty Orders list and noteInfo derived from an empty string.
                            ttrade.weight = weight;
                            ttrade.noteInfo = (string)InvokeHelperWithFlag(ss, 255, true);
                            ttrade.Orders = torderList;

                            //赋值
                            ProgressBarTValue += 1;

                            StatusMSG = Normal.FormatString(Languag.IDST_String368, index2, tidList.Count);
                            
                        }
                        catch (Exception ex)
                        {
                            // The trade for this line is not added to TradeTList, since the Add
                            // comes after the try block and the catch returns.
                            string ssMsg = Normal.FormatString(Languag.IDST_String369, index + 1, Normal.GetErrorMsg(ex));
                            MessageBox.Show((Window)ShopLogin.LoginFlow.GetMainWindow(), ssMsg, FxResources.Information, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            StatusMSG = ssMsg; 
                            return;
                        }
                        index++;
                        index2++;

                        // A trade is appended only after its line and all its items built without
                        // an exception. Every error path returns before reaching this point.
                        this.TradeTList.Add(ttrade);
                    }

                    sr.Close();

                    // The summary passes the distinct ID count twice and the current size of
                    // TradeTList. Nothing in this method clears that list, so the size includes
                    // anything already in it.
                    StatusMSG = Normal.FormatString(Languag.IDST_String370, tidList.Count, tidList.Count, TradeTList.Count);
                    IsBusy = false;
                }
                
            }
            catch (Exception ex)
            {
                // This handler covers failures outside the inner handlers, such as the order file
                // failing to open, and its message box has no owner window.
                MessageBox.Show(Normal.GetErrorMsg(ex), FxResources.Information, MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            finally
            {
                IsBusy = false;
            }
        }


        #endregion

    }
}
