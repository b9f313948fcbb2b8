/*
 * Builds the data behind delivery-bill printing. It hands out a daily print stamp, installs a
 * bundled font once, and groups trades by shop. It also checks whether the chosen shops' bill
 * settings use more than one page size, and fills a DeliveryDataSet with one bill row per trade,
 * one item row per order line and one buyer row per distinct delivery number. Callers usually
 * group trades with GroupTradesByShop, check the groups with HasMixedPageSizes, then call
 * BuildDeliveryDataSet once per shop with that shop's trades and its ShopInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

using log4net;

using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.IO;
using System.Runtime.InteropServices;

using ConfigAccess;
using Filtering;
using PrintTools;
using StringOperations;

namespace DeliveryBills
{
    class DeliveryBillBuilder
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One static Goods instance is shared by every BuildDeliveryDataSet call, which uses it to
        /// look up item pictures.
        /// </summary>
        private static Zenmetra.BLL.Goods _goodsRepo = new Zenmetra.BLL.Goods();

        #region DllImport API
        /// <summary>
        /// 安装字体
        /// </summary>
        /// <param name="fontFileName"></param>
        /// <returns></returns>
        [DllImport("GDI32.dll", SetLastError = true, EntryPoint = "AddFontResource")]
        public static extern int AddFontResource(string fontFileName);
        /// <summary>
        /// 删除字体
        /// </summary>
        /// <param name="fontFileName"></param>
        /// <returns></returns>
        [DllImport("GDI32.dll", SetLastError = true, EntryPoint = "RemoveFontResource")]
        public static extern bool RemoveFontResource(string fontFileName);
        /// <summary>
        /// 广播字体改变消息
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport("user32.dll", SetLastError = true, EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        #endregion

        #region 获取单号

        /// <summary>
        /// 获取单号
        /// </summary>
        /// <param name="save">是否保存</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String ReadLastPrintStamp(bool save)
        {
            // The stamp is the eight-digit day followed by a counter padded by
            // TextHelpers.IntToPaddedString to width 5. The counter restarts whenever the stored
            // value belongs to another day.
            DateTime current = System.DateTime.Now;
            String day = current.ToString("yyyyMMdd");
            String no = AppConfigHelper.ReadConfigValue("OrderNo");
            if (String.IsNullOrWhiteSpace(no))
            {
                // The application config is checked first. The INI file is only a fallback and is
                // never written back here.
                no = IniAccess.GetString(SysConfig.FXConfigFile, "SYS", "OrderNo", "");
            }
            if (!String.IsNullOrEmpty(no))
            {
                // Suppose the stored value is today's day followed by 00041. The prefix is
                // stripped, 41 is parsed and incremented, and the result is today's day plus 42
                // padded to width 5.
                if (no.StartsWith(day, StringComparison.Ordinal))
                {
                    no = no.Substring(8);
                }
                else
                {
                    no = "";
                }
            }
            int i = 0;
            if (no.Length > 0)
            {
                // int.Parse is not guarded, so a stored suffix that is not digits throws out of
                // this method.
                i = int.Parse(no);
            }
            no = TextHelpers.IntToPaddedString(i + 1, 5);
            // With save false the next stamp is only previewed, so repeated calls return the same
            // value until one call saves.
            if (save)
            {
                AppConfigHelper.SaveConfig("OrderNo", day + no);
            }
            return day + no;
        }
        #endregion

        /// <summary>
        /// 加载字体
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool InstallFontResource()
        {
            // The font file name and the target name prefix both come from the resource table.
            string fonfile = Resources2.ResourceLookup.GetString2(210462);
            string formPath = Environment.GetEnvironmentVariable("FONTS");
            if (String.IsNullOrEmpty(formPath))
            {
                return false;
            }
            String filename = System.IO.Path.Combine(formPath, Resources2.ResourceLookup.GetString2(210514) + fonfile);
            // An existing target file counts as already installed and returns false, so a second
            // run does not copy the font again.
            if (File.Exists(filename))
            {
                return false;
            }
            try
            {
                File.Copy(System.IO.Path.Combine(SysConfig.RootPath, fonfile), filename);
                AddFontResource(filename);
                // HWND_BROADCAST (0xFFFF) and WM_FONTCHANGE (0x001D) are the standard Win32
                // values; the broadcast tells running windows to refresh their font lists.
                IntPtr HWND_BROADCAST = new IntPtr(0xffff);
                int WM_FONTCHANGE = 29;
                SendMessage(HWND_BROADCAST, WM_FONTCHANGE, IntPtr.Zero, IntPtr.Zero);
                IniAccess.WriteString(SysConfig.FXConfigFile, "SYS", "14SmfontPath", Resources2.ResourceLookup.GetString2(20740));
                return true;
            }
            catch 
            {
                // Any failure in copying or registering clears the INI font path, so nothing
                // points at a font that was not installed.
                IniAccess.WriteString(SysConfig.FXConfigFile, "SYS", "14SmfontPath", "");
                return false;
            }
        }
        /// <summary>
        /// 按店铺将订单分组
        /// </summary> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, List<TradeInfo>> GroupTradesByShop(List<TradeInfo> orderList)
        {
            Dictionary<string, List<TradeInfo>> pershop = new Dictionary<string, List<TradeInfo>>();
            List<TradeInfo> templist = null;
            string key = String.Empty;
            // A null or empty list gives null rather than an empty dictionary, so callers must
            // null-check.
            if (orderList != null && orderList.Count > 0)
            {
                foreach (TradeInfo item in orderList)
                {
                    // Keys are the ShopId as a string, which matches the string comparison in
                    // HasMixedPageSizes. Trades keep their input order within each shop's list.
                    key = item.ShopId.ToString();
                    if (!pershop.ContainsKey(key))
                    {
                        templist = new List<TradeInfo>();
                        templist.Add(item);
                        pershop.Add(key, templist);
                    }
                    else
                    {
                        pershop[key].Add(item);
                    }
                }
                return pershop;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 发货单模板验证
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean HasMixedPageSizes(Dictionary<string, List<TradeInfo>> pershop, List<DeliveryBillSettingInfo> setList)
        {
            List<string> templist = new List<string>();
            String key = String.Empty;
            DeliveryBillSettingInfo temp = null;
            foreach (var item in pershop)
            {
                // Shops with no matching setting are skipped and do not count as a page size.
                temp = setList.Find(o => o.ShopId.ToString().Equals(item.Key));
                if (temp != null)
                {
                    // Width and height are joined into one key. For example, two shops with the
                    // same width and height add one key and give false, while a third shop with a
                    // different size makes two keys and gives true.
                    key = temp.PageWidth + temp.PageHeight;
                    //作为多店铺多模板判断
                    if (!templist.Contains(key))
                    {
                        templist.Add(key);
                    }
                }
            }
            if (templist.Count > 1)
            { return true; }
            else
            { return false; }
        }

        /// <summary>
        /// 绑定发货单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DeliveryDataSet BuildDeliveryDataSet(List<TradeInfo> orderList, object obj)
        {
            var result = new DeliveryDataSet();
            // obj must be a ShopInfo. Null returns null, while any other type throws inside the
            // try, is logged and returns null.
            if (obj == null)
            {
                return null;
            }

            try
            {
                // The item serial number is not reset per trade, so items are numbered
                // continuously across every bill in the data set.
                int i = 1;

                Zenmetra.BLL.ShippingSetting ssBLL = new Zenmetra.BLL.ShippingSetting();
                ShippingSettingInfo ssModel = ssBLL.GetModel(((ShopInfo)obj).ShopId);

                // A missing shipping or bill setting becomes a default object, so the flags below
                // read as their defaults instead of failing.
                if (ssModel == null)
                {
                    ssModel = new ShippingSettingInfo();
                }
                DeliveryBillSettingInfo setting = new Zenmetra.BLL.DeliveryBillSetting().GetModel(((ShopInfo)obj).ShopId);
                if (setting == null)
                {
                    setting = new DeliveryBillSettingInfo();
                }
                String type = setting.PaperType;
                if (type.Equals("连接打印机"))
                {
                    // For the "连接打印机" paper type, a per-shop XML under the upload folder, named by
                    // shop type and shop ident, can override the product-attribute and
                    // buyer-message flags. The value "1" turns a flag on; anything else turns it
                    // off.
                    String path = System.IO.Path.Combine(System.IO.Path.Combine(PrintCheckHelper.GetRootPath(), "upload"), String.Format("{0}_{1}.xml", ((ShopInfo)obj).ShopType, ((ShopInfo)obj).ShopIdent));

                    if (File.Exists(path))
                    {
                        List<String> printSetting = Xmlname(path);
                        if (printSetting.Count > 0)
                        {
                            ssModel.MerchandiseAtt = printSetting[0].Equals("1") ? true : false;
                            ssModel.BuyerMessage = printSetting[1].Equals("1") ? true : false;
                        }
                    }

                }
                foreach (TradeInfo ord in orderList)
                {
                    DeliveryDataSet.DeliveryBillRow row = result.DeliveryBill.NewDeliveryBillRow();
                    row.DeliveryNO = String.IsNullOrEmpty(ord.PrintNo) ? string.Empty : ord.PrintNo;
                    row.BuyerId = "会员名:" + (String.IsNullOrEmpty(ord.BuyerIdent) ? "" : ord.BuyerIdent);
                    row.ShipAddr = "地址:" + (TradeMerger.BuildFullAddress(ord, ""));
                    row.ShipName = "收件人:" + (String.IsNullOrEmpty(ord.ReceiverName) ? "" : ord.ReceiverName);
                    row.OrderNo = String.IsNullOrEmpty(ord.TradeNo) ? "" : ord.TradeNo;
                    row.SellerMemo = String.IsNullOrEmpty(ord.SellerRemark) ? "" : ord.SellerRemark;
                    row.BuyerMemo = !ssModel.BuyerMessage ? "" : String.IsNullOrEmpty(ord.BuyerRemark) ? "" : ord.BuyerRemark;
                    row.SellerId = "卖家帐号:" + (String.IsNullOrEmpty(((ShopInfo)obj).ShopIdent) ? "" : ((ShopInfo)obj).ShopIdent);
                    row.ShopName = String.IsNullOrEmpty(((ShopInfo)obj).ShopName) ? "" : ((ShopInfo)obj).ShopName;
                    row.TotalFreightFee = (decimal)ord.PostFee;
                    row.TotalDiscount = 0;
                    // A nonzero SellerRecvRefund replaces PayFeeTotal as the bill total.
                    if (ord.SellerRecvRefund == 0) { row.TotalPrice = (decimal)ord.PayFeeTotal; } else { row.TotalPrice = (decimal)ord.SellerRecvRefund; }

                    row.SellerPost = String.IsNullOrEmpty(((ShopInfo)obj).SenderZip) ? "" : ((ShopInfo)obj).SenderZip;
                    row.BuyerPost = String.IsNullOrEmpty(ord.ReceiverZip) ? "" : ord.ReceiverZip;
                    string telephone = "";
                    string phone = String.IsNullOrEmpty(ord.ReceiverPhone) ? "" : ord.ReceiverPhone;
                    string mobile = String.IsNullOrEmpty(ord.ReceiverMobile) ? "" : ord.ReceiverMobile;
                    // For "连接打印机" every available number is shown. For other paper types the
                    // BuyerPhone flag governs the mobile number and BuyerTelephone the landline.
                    // With both numbers present and only BuyerTelephone set, or neither flag set,
                    // the landline alone is printed.
                    if (phone.Length > 0 && mobile.Length > 0)
                    {
                        if (!type.Equals("连接打印机"))
                        {
                            if (ssModel.BuyerPhone && ssModel.BuyerTelephone)
                            {
                                telephone = String.Format("{0}/{1}", phone, mobile);
                            }
                            else if (ssModel.BuyerPhone)
                            {
                                telephone = mobile;
                            }
                            else
                            {
                                telephone = phone;
                            }
                        }
                        else
                        {
                            telephone = String.Format("{0}/{1}", phone, mobile);
                        }
                    }
                    else if (mobile.Length > 0)
                    {
                        if (!type.Equals("连接打印机"))
                        {
                            if (ssModel.BuyerPhone)
                            {
                                telephone = mobile;
                            }
                        }
                        else
                        {
                            telephone = mobile;
                        }
                    }
                    else if (phone.Length > 0)
                    {
                        if (!type.Equals("连接打印机"))
                        {
                            if (ssModel.BuyerTelephone)
                            {
                                telephone = phone;
                            }
                        }
                        else
                        {
                            telephone = phone;
                        }
                    }
                    // An empty result leaves BuyerTel blank instead of printing a bare label.
                    row.BuyerTel = String.IsNullOrEmpty(telephone) ? "" : "电话:" + telephone;
                    row.CreateDate = String.IsNullOrEmpty(ord.CreateTime.ToString()) ? "" : "下单时间:" + ord.CreateTime.ToString("yyyy-MM-dd HH:mm");

                    row.Destination = String.IsNullOrEmpty(ord.ReceiverCity) ? "" : ord.ReceiverCity;
                    row.DlyCompany = "物流公司:" + (String.IsNullOrEmpty(ord.DlyCorp) ? "" : ord.DlyCorp);
                    row.DlyNum = "物流单号:" + (String.IsNullOrEmpty(ord.DlyBillNo) ? "" : ord.DlyBillNo);
                    row.CodFee = ord.CodFee;
                    row.InvoiceTitle = "发票:" + ord.InvoiceTitle ?? "";
                    Zenmetra.BLL.Order orderRepo = new Zenmetra.BLL.Order();
                    // The order lines are loaded with a separate query per trade, filtered by
                    // TradeId.
                    var itemList = orderRepo.GetModelList(String.Format(" TradeId = {0}", ord.TradeId));
                    int itemCount = 0;
                    foreach (OrderInfo item in itemList)
                    {
                        DeliveryDataSet.DeliveryItemsRow Itemsrow = null;
                        Itemsrow = result.DeliveryItems.NewDeliveryItemsRow();
                        Itemsrow.ItemSN = i++;
                        Itemsrow.OrderNo = row.OrderNo;
                        Itemsrow.ProductBn = item.SellCode ?? "";
                        Itemsrow.ProductName = item.ItemName;
                        GoodsInfo goodsInfo = _goodsRepo.GetModel(((ShopInfo)obj).ShopId, item.ItemCode);
                        if (goodsInfo != null && !String.IsNullOrEmpty(goodsInfo.PicUrl))
                        {
                            // For the "淘宝" shop type, a "_50x50.jpg" suffix is added to the
                            // picture address. Other shop types use the address unchanged.
                            Itemsrow.ProductURL = ((ShopInfo)obj).ShopType == "淘宝" ? String.Format("{0}_50x50.jpg", goodsInfo.PicUrl) : goodsInfo.PicUrl;
                        }
                        Itemsrow.ProductProps = ssModel.MerchandiseAtt ? (String.IsNullOrEmpty(item.StockAttr.Trim()) ? "" : "商品属性:" + item.StockAttr.Trim() + "") : "";
                        Itemsrow.BuyNum = item.DealCount;
                        Itemsrow.ProductPrice = (decimal)item.DealPrice;
                        // The buyer message goes only on the first item row of each trade, so it
                        // appears once per bill.
                        Itemsrow.BuyerMemo = !ssModel.BuyerMessage ? "" : (itemCount == 0 ? String.IsNullOrEmpty((ord.BuyerRemark ?? "").Trim()) ? "" : "买家留言:" + ord.BuyerRemark.Trim() : "");
                        Itemsrow.FreightFee = ord.PostFee == 0 ? 0 : (decimal)ord.PostFee;
                        // Discount is DiscountFee minus AdjustPrice. For example, price 10, count
                        // 2, DiscountFee 3 and AdjustPrice 1 give Discount 2 and TotalPrice 18.
                        Itemsrow.Discount = (decimal)(-1 * item.AdjustPrice + item.DiscountFee);
                        Itemsrow.TotalPrice = (decimal)(item.DealPrice * item.DealCount - item.DiscountFee + item.AdjustPrice);
                        result.DeliveryItems.AddDeliveryItemsRow(Itemsrow);
                        // The bill's TotalDiscount is the sum of its item discounts. The bill row
                        // is added only after its items, so the sum is complete.
                        row.TotalDiscount += Itemsrow.Discount;
                        itemCount++;
                    }
                    result.DeliveryBill.AddDeliveryBillRow(row);
                }
                // Bills sharing a delivery number collapse into one buyer row taken from the first
                // such bill. Bills without a number each get their own row, with a running index
                // in place of the number.
                Hashtable buyerDeliveryNo = new Hashtable();
                int maxrow = 0;
                if (result.DeliveryBill != null)
                {
                    foreach (DeliveryDataSet.DeliveryBillRow item in result.DeliveryBill)
                    {
                        if (String.IsNullOrEmpty(item.DeliveryNO) || item.DeliveryNO.Equals(""))
                        {
                            // For example, bills numbered A, A and empty give two buyer rows. The
                            // first ends in "|A" and the last in "|0".
                            result.DeliveryBuyers.AddDeliveryBuyersRow(item.BuyerId + "|" + item.OrderNo, item.ShipAddr, item.ShipName + "|" + maxrow);
                            maxrow++;
                        }
                        else
                        {
                            if (!buyerDeliveryNo.ContainsKey(item.DeliveryNO))
                            {
                                buyerDeliveryNo.Add(item.DeliveryNO, item);
                                result.DeliveryBuyers.AddDeliveryBuyersRow(item.BuyerId + "|" + item.OrderNo, item.ShipAddr, item.ShipName + "|" + item.DeliveryNO);
                            }
                        }
                    }
                }
                else
                {
                    // A failure while building is logged and returns null, the same as a null shop
                    // argument.
                    return null;
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("显示订单失败（detail）:{0}", ex);
                // A partly built data set would print without the slips that were not reached.
                return null;
            }
            return result;

        }


        /// <summary>
        /// Reads the two print flags from the second top-level node of the file, at child positions
        /// 9 and 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<String> Xmlname(string s)
        {
            List<String> settingList = new List<string>();
            XmlDocument xmlDoc;
            try
            {
                xmlDoc = new XmlDocument();
                // A null resolver keeps Load from fetching external resources such as DTDs.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(s);
                settingList.Add(xmlDoc.ChildNodes[1].ChildNodes[9].InnerText);
                settingList.Add(xmlDoc.ChildNodes[1].ChildNodes[10].InnerText);
            }
            catch (Exception) { }
            return settingList;

        }
    }
}
