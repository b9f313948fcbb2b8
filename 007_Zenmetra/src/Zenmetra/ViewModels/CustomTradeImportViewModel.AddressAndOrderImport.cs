/*
 * Imports delivery addresses and customer orders for the custom trade screen. ImportAddress cleans
 * each address row and resolves its region names and postcode through a RegionBindingViewModel. It
 * then collects validation messages, writes them to a timestamped log file when there are any,
 * saves every row and shows a summary. ImportOrders reads a user-chosen text or CSV file and
 * groups its rows by order number into trades. Each trade is saved before its order lines, the
 * trades are queued on CustomTradePayViewModel and submitted once, and counts are reported. The
 * two methods share no fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.Mvvm;
using Microsoft.Win32;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using Zenmetra.Views;
using System.Windows;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;

namespace Zenmetra.ViewModels
{
    public partial class CustomTradeImportViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 导入地址
        /// </summary>
        public void ImportAddress(List<ImportAddress> addresses)
        {
            // This view instance is used afterwards only to call ShowMessage with the final
            // summary.
            CustomTradeImportView importView = new CustomTradeImportView();
            importView.Close();

            // An empty list does nothing: no message is shown and nothing is saved.
            if (addresses.Count > 0)
            {
                foreach (ImportAddress address in addresses)
                {
                    // "_x0020_" is turned back into a space in the name. Blank fields become null,
                    // so the checks below treat blank and missing values alike.
                    address.Name = string.IsNullOrEmpty(address.Name) ? null : address.Name.Replace("_x0020_"," ");
                    // Both the ASCII space and the full-width ideographic space (U+3000) are
                    // trimmed from the ends.
                    address.Mobile = string.IsNullOrEmpty(address.Mobile) ? null : address.Mobile.Trim(new char[] { ' ', '　' }); ;
                    address.Phone = string.IsNullOrEmpty(address.Phone) ? null : address.Phone.Trim(new char[] { ' ', '　' }); ;
                    address.State = string.IsNullOrEmpty(address.State) ? null : address.State.Trim(new char[] { ' ', '　' }); ;
                    address.City = string.IsNullOrEmpty(address.City) ? null : address.City.Trim(new char[] { ' ', '　' }); ;
                    address.District = string.IsNullOrEmpty(address.District) ? null : address.District.Trim(new char[] { ' ', '　' }); ;
                    address.Address = string.IsNullOrEmpty(address.Address) ? null : address.Address.Trim(new char[] { ' ', '　' }); ;
                    // A fresh region model is used for each address. Only its SelectedCity and
                    // SelectedDistrict are read back, so the typed city and district are replaced
                    // by the model's names.
                    RegionBindingViewModel regionModel = new RegionBindingViewModel();
                    regionModel.SelectState(address.State);
                    regionModel.SelectCity(address.City);
                    regionModel.SelectDistrict(address.District);
                    // A province or city that is not found leaves the city null, which the
                    // province message below reports.
                    address.City = regionModel.SelectedCity != null ? regionModel.SelectedCity.Name : null;
                    // With no district found, the district falls back to the city name, which may
                    // itself be null.
                    address.District = regionModel.SelectedDistrict != null ? regionModel.SelectedDistrict.Name : address.City;
                    // The postcode prefers the district's ZipCode, then the city's ZipCode, and
                    // otherwise is null.
                    address.PostCode = regionModel.SelectedDistrict != null ? regionModel.SelectedDistrict.ZipCode : regionModel.SelectedCity != null ? regionModel.SelectedCity.ZipCode : null;
                }

                // Each message lists the names of the offending rows joined by ';'. The messages
                // are built even when no row fails and are only appended by the matching checks
                // below.
                string errorMobileString = string.Format("地址 {0} 收货人长度超过25限制", string.Join(";", addresses.Where(m => m.Mobile != null && m.Mobile.Length > 25).Select(m => m.Name).ToList()));
                // Phone must be exactly 11 digits starting with 13, 14, 15, 17 or 18. For example,
                // 13812345678 passes and 12812345678 fails. The second placeholder lists the
                // failing numbers.
                string errorPhoneString = string.Format("地址 {0} 收货人手机：{1}不符合手机的格式", string.Join(";", addresses.Where(m => m.Phone != null && new Regex(@"^(13|14|15|18|17)\d{9}$").IsMatch(m.Phone) == false).Select(m => m.Name).ToList()), string.Join(";", addresses.Where(m => m.Phone != null && new Regex(@"^(13|14|15|18|17)\d{9}$").IsMatch(m.Phone) == false).Select(m => m.Phone).ToList()));
                // Mobile is checked against this pattern: an optional 1xx or area-code prefix,
                // then 7–8 digits, one digit or hyphen, and 3–4 digits. Without the prefix it
                // needs at least 11 characters, so an 11-digit number such as 13812345678 passes.
                string errorTelString = string.Format("地址 {0} 收件人：{1}不符合电话的格式", string.Join(";", addresses.Where(m => m.Mobile != null && new Regex(@"^(1[0-9][0-9]|0[0-9]{2,3}-?)?\d{7,8}[\d-]\d{3,4}$").IsMatch(m.Mobile) == false).Select(m => m.Name).ToList()), string.Join(";", addresses.Where(m => m.Mobile != null && new Regex(@"^(1[0-9][0-9]|0[0-9]{2,3}-?)?\d{7,8}[\d-]\d{3,4}$").IsMatch(m.Mobile) == false).Select(m => m.Mobile).ToList()));
                // A state that was given but left City null after the lookup is reported as a
                // province that was not found.
                string errorProvinceString = string.Format("地址 {0} 省查询出错：未找到该省", string.Join(";", addresses.Where(m => m.State != null && m.City == null).Select(m => m.Name).ToList()));
                string errorCityString = string.Format("地址 {0} 市查询出错：[1]市-[2]区/县-[3]镇/街道，都是参照国标GBT2260-2007中国行政区划代码进行查询，为空则无该市信息", string.Join(";", addresses.Where(m => m.City != null && m.District == null).Select(m => m.Name).ToList()));
                string errorDistrict = string.Format("地址 {0} 区查询出错：[1]市-[2]区/县-[3]镇/街道，都是参照国标GBT2260-2007中国行政区划代码进行查询，为空则无该区/镇信息", string.Join(";", addresses.Where(m => m.District != null && m.Address == null).Select(m => m.Name).ToList()));
                // errorString collects one line per failed check, each ending in CRLF. If it stays
                // empty, the plain completion message is used.
                string  errorString = string.Empty;
                string msg = string.Empty;
                if (addresses.Where(m => m.Mobile != null && m.Mobile.Length > 25).ToList().Count > 0)
                    errorString += errorMobileString + "\r\n";
                if (addresses.Where(m => m.Phone != null && new Regex(@"^(13|14|15|18|17)\d{9}$").IsMatch(m.Phone) == false).ToList().Count > 0)
                    errorString += errorPhoneString + "\r\n";
                if (addresses.Where(m => m.Mobile != null &&new Regex(@"^(1[0-9][0-9]|0[0-9]{2,3}-?)?\d{7,8}[\d-]\d{3,4}$").IsMatch(m.Mobile) == false).ToList().Count > 0)
                    errorString += errorTelString + "\r\n";
                if (addresses.Where(m => m.State != null && m.City == null).ToList().Count > 0)
                    errorString += errorProvinceString + "\r\n";
                if (addresses.Where(m => m.City != null && m.District == null).ToList().Count > 0)
                    errorString += errorCityString + "\r\n";
                if (addresses.Where(m => m.District != null && m.Address == null).ToList().Count > 0)
                    errorString += errorDistrict + "\r\n";

                if (errorString == string.Empty)
                    msg = "导入地址完成";
                else
                {
                    msg = string.Format("导入地址完成，可能出现以下错误{0}", errorString);
                    System.IO.StreamWriter write;
                    // The fixed-name file is opened in the working directory and written from its
                    // end. Encoding.Default writes with the system's ANSI code page.
                    var stream = System.IO.File.Open("错误日志.txt", FileMode.OpenOrCreate);
                    stream.Seek(0, SeekOrigin.End);
                    write = new StreamWriter(stream, Encoding.Default);
                    // The timestamp makes each renamed log file distinct per second.
                    string filePath = string.Format("错误日志_{0}.txt",DateTime.Now.ToString("yyyyMMddhhmmss"));

                    write.Write(errorString);
                    write.Flush();
                    write.Close();

                    // After writing, the file is renamed to the timestamped name. File.Move throws
                    // if that name already exists, and nothing here catches it.
                    System.IO.File.Move("错误日志.txt", filePath);
                }
                // All addresses are saved, including those named in the messages above; the
                // messages are informational only.
                StoragePackBLL.ImportStoragePackAddress(addresses);
                importView.ShowMessage(msg);
            }
        }

        /// <summary>
        /// 导入顾客订单
        /// </summary>
        public void ImportOrders()
        {
            // Only .txt and .csv files are offered. ShowDialog returns a nullable bool, so the
            // import runs only on an explicit true.
            OpenFileDialog openOrderFileDialog = new OpenFileDialog();
            openOrderFileDialog.Filter = "查询文件|*.txt;*.csv";
            openOrderFileDialog.FilterIndex = 1;
            openOrderFileDialog.RestoreDirectory = true;
            if (openOrderFileDialog.ShowDialog() == true)
            {
                string path = openOrderFileDialog.FileName;
                CustomTradeImportView tradeView = new CustomTradeImportView();

                try
                {
                    // The wait indicator is closed in the finally block for every outcome,
                    // including exceptions.
                    base.ShowWaitting("正在导入自定义订单");

                    List<ImportModel> listOrder= new List<ImportModel>();
                    List<string> listErrorOrderId = new List<string>();
                    List<TradeInfo> tradeList = new List<TradeInfo>();
                    // Encoding.Default reads the file with the system's ANSI code page, matching
                    // the encoding the address log is written with.
                    using (StreamReader reader = new StreamReader(path, Encoding.Default))//如果txt有中文字符，指定一下编码
                    {
                        string line = reader.ReadLine();
                        while (line != null)
                        {
                            // Any line containing the column-title text is treated as a header and
                            // skipped. Every other line, blank ones included, is parsed by the
                            // ImportModel constructor.
                            if (!line.ToLower().Contains("订单编号"))
                            {
                                listOrder.Add(new ImportModel(line));
                            }

                            line = reader.ReadLine();
                        }
                    }

                    // Rows sharing an OrderNumber become one trade with several order lines.
                    var grouptemp = listOrder.GroupBy(m => m.OrderNumber).ToList();
                    for (int i = 0; i < grouptemp.Count(); i++)
                    {
                        TradeInfo trade = new TradeInfo();
                        trade.TradeNo = grouptemp[i].Key;
                        // Receiver fields come from the first row of the group only; later rows
                        // contribute just their goods.
                        trade.ReceiverName = grouptemp[i].First().ReceiverName.Trim();
                        // The row's ReceiverPhone is stored as the trade's ReceiverMobile, and
                        // below the row's ReceiverMobile as ReceiverPhone.
                        if (!string.IsNullOrEmpty(grouptemp[i].First().ReceiverPhone))
                        {
                            trade.ReceiverMobile = grouptemp[i].First().ReceiverPhone.Trim();
                        }
                        if (!string.IsNullOrEmpty(grouptemp[i].First().ReceiverMobile))
                        {
                            trade.ReceiverPhone = grouptemp[i].First().ReceiverMobile.Trim();
                        }

                        trade.Orders = new List<OrderInfo>();

                        trade.ReceiverAddress = grouptemp[i].First().ReceiverAddress.Trim();
                        // A trade with an empty receiver name is skipped before anything is saved,
                        // and its number is reported at the end.
                        if (string.IsNullOrEmpty(trade.ReceiverName))
                        {
                            listErrorOrderId.Add(trade.TradeNo);
                            continue;
                        }
                        // For "A/B/C/detail", State is A, City B, District C and the address is
                        // "detail". For "A/B", District is null and the address is B. Parts
                        // between index 2 and the last one are dropped. With no '/', the whole
                        // text is the State and City, District and the address are null.
                        var tempString = trade.ReceiverAddress.Split('/');
                        trade.ReceiverState = tempString[0];
                        trade.ReceiverCity = tempString.Length < 2 ? null : tempString[1];
                        trade.ReceiverDistrict = tempString.Length < 3 ? null : tempString[2];
                        // With two or more parts, the address becomes the last part, so the
                        // original full text is replaced.
                        trade.ReceiverAddress = (tempString.Length < 2 ? null : tempString[tempString.Length - 1]);
                        // The trade is saved before its orders because each order line needs the
                        // returned trade id.
                        int tradeId = BLLFactoryZenmetra.CreateTradeConverteBLL().ImportOrders(trade, "CustomOrder");

                        // Order numbers restart at 1 per trade. For example, trade T100 with two
                        // rows gets T100_1 and T100_2.
                        int index = 1;
                        grouptemp[i].ToList().ForEach(order =>
                        {
                            OrderInfo orderInfo = new OrderInfo();
                            orderInfo.TradeId = tradeId;
                            orderInfo.OrderNo = trade.TradeNo + "_" + index++;
                            // For example, "Pen/P01" gives ItemName "Pen" and SellCode "P01".
                            // Without '/', the untrimmed name is used and SellCode is left unset.
                            // Parts after the second are ignored.
                            string[] goods = order.GoodsName.Trim().Split(new char[] { '/' });
                            if (goods.Length < 2)
                            {
                                orderInfo.ItemName = order.GoodsName;
                            }
                            else
                            {
                                orderInfo.ItemName = goods[0];
                                orderInfo.SellCode = goods[1];
                            }
                            orderInfo.DealCount = order.Count;
                            OrderBll.AddOrder(orderInfo);
                        });

                        tradeList.Add(trade);
                        
                        // Trades are queued on the shared TradeList and submitted together once
                        // after the loop.
                        CustomTradePayViewModel.TradeList.Add(trade);
                    }
                    CustomTradePayViewModel.SubmitTrade();

                    // The shown count is the number of saved trades, followed by their receiver
                    // names.
                    tradeView.ShowMessage(string.Format("成功导入{0}条订单<{1}>，请到订单管理界面下载电子面单<{2}>", tradeList.Count, string.Join(",", tradeList.Select(m => m.ReceiverName).ToList()), tradeList.Count));

                    this.RaiseGetTradeCountEvent("CustomTrade");
                    if ((bool)System.Windows.Application.Current.Resources["UseSound"])
                    {
                        SpeechWorker speech = new SpeechWorker();
                        // The spoken count uses listOrder.Count, the number of parsed rows, while
                        // the shown message counts trades.
                        speech.SpeakAsync(string.Format("成功导入{0}条订单。请到订单管理界面下载电子面单", listOrder.Count));
                    }
                    // ShowError is used for both outcomes: the list of trades skipped for having
                    // no receiver, or the all-succeeded text.
                    if (listErrorOrderId.Count > 0)
                        tradeView.ShowError("有" + listErrorOrderId.Count.ToString() + "个订单没有收获人，导入失败：" + string.Join(",", listErrorOrderId.ToArray()));
                    else
                        tradeView.ShowError("恭喜，所有订单全部导入成功!");

                    Thread.Sleep(5);
                }
                catch (Exception ex)
                {
                    // An exception from reading, parsing or saving is shown here. Trades and
                    // orders already saved before it are not undone here.
                    base.ShowError(ex);
                }
                finally
                {
                    base.CloseWaitting();
                }
            }
        }
    }
}
