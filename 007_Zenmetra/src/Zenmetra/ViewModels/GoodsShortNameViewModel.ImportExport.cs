/*
 * Lets the user export goods short-name records to a comma-separated text file and import such a
 * file back. The two directions use the same nine columns in the same order: shop type, shop
 * ident, item, sell and stock codes, original name, short name, picture URL and state. On export,
 * goods are loaded for the current shop or for all shops, and each row's shop is found by ShopId.
 * On import, shops are matched by a "ShopType_ShopIdent" key, and the parsed rows are saved in one
 * batch. InitializeView and ClearFilterState refresh the view for the shop selected in
 * ShoplistBinding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    public partial class GoodsShortNameViewModel: ZenmetraViewModel
    {
        void InitializeView()
        {
            // When no shop is selected the method returns here, so the filter text and the time
            // label keep their earlier values.
            CurrentLoginInfo = ShoplistBinding.ShoplistSelectedItem;
            if (CurrentLoginInfo == null)
            {
                return;
            }

            ClearFilterState();
            MenoFiltertext = CurrentLoginInfo.FilterWords;

            // Held as object so the conversion below can replace it with a DateTime; if
            // Convert.ToDateTime throws, the current time is shown instead.
            object time = CurrentLoginInfo.LastDownloadGoods;
            try
            {
                time = Convert.ToDateTime(time);
            }
            catch
            {
                time = DateTime.Now;
            }

            // ToString on the boxed DateTime uses the current culture's format; the label text
            // means "last import time".
            UpdateTimeText= "上次导入时间 " +time.ToString();
        }

        private LoginInfo CurrentLoginInfo
        {
            get { return currentLoginInfo; }
            set { currentLoginInfo = value; }
        }

        void ClearFilterState()
        {
            // Called both when the view initialises and after a completed import.
            LoadShopInBackground(null);
        }

        void ImportGoods()
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "Txt(*.Txt)|*.Txt";
            // ShowDialog returns a nullable bool that is true only when the user confirmed a file.
            bool? isOpen =openFileDialog.ShowDialog();
            if (isOpen.HasValue&&isOpen.Value)
            {
                // The chosen path must contain the same resource string that ends the default
                // export file name; otherwise only a message is shown and nothing is read.
                if (openFileDialog.FileName.Contains(Resources2.ResourceLookup.GetString2(232022)))
                {
                    // The import runs synchronously, and only after it returns are the message and
                    // the refresh shown.
                    ReadGoodsFile(openFileDialog);
                    ShowMessageWithOptions(Resources2.ResourceLookup.GetString2(284706), "提示");
                    ClearFilterState();
                }
                else
                {
                    ShowSimpleMessage(Resources2.ResourceLookup.GetString2(284674));
                }
            }
        }

        void ExportGoods()
        {
            Views.GoodsExport goodsExport = new Views.GoodsExport();
            // Maps ShopId to shop so WriteGoodsFile can fill the shop type and ident columns;
            // every exported goods ShopId must be a key here.
            Dictionary<int, ShopInfo> dMap = new Dictionary<int, ShopInfo>();
            bool? isopen = goodsExport.ShowDialog();

            if (isopen.HasValue && isopen.Value)
            {
                List<GoodsInfo> list = null;
                BLL.Goods goodsBLL = new BLL.Goods();
                // Default file name, replaced in the current-shop branch below.
                string name = Resources2.ResourceLookup.GetString2(284276) + DateTime.Now.ToString(Resources2.ResourceLookup.GetString2(284292)) + Resources2.ResourceLookup.GetString2(232022);

                // The dialog's view model decides whether only the selected shop or every shop is
                // exported.
                if (GetExportType(GetExportViewModel(goodsExport)) == ExportShopType.Current)
                {
                    if (CurrentLoginInfo == null)
                    {
                        Dialogs.MessageBoxHelper.ShowMessage(Resources2.ResourceLookup.GetString2(283500), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }
                    // The filter string limits the query to the current shop's goods.
                    list = goodsBLL.GetModelList("ShopId='" + CurrentLoginInfo.ShopId + "'");
                    dMap.Add(CurrentLoginInfo.ShopId, CurrentLoginInfo);
                    // Minute precision (yyyyMMddHHmm), so two exports in the same minute suggest
                    // the same name.
                    name = "sku简称导出_" + CurrentLoginInfo.ShopIdent + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";
                }
                else
                {
                    // An empty filter loads all goods, and the matching all-shop list follows.
                    list = goodsBLL.GetModelList("");
                    BLL.Shop shopBLL=new BLL.Shop();
                    List<ShopInfo> listShop = shopBLL.GetModelList("");
                    foreach (ShopInfo source in listShop)
                    {
                        dMap.Add(source.ShopId, source);
                    }
                }

                // True only when the list is non-null and holds at least one item.
                if ((list == null ? 0 : (list.Count > 0?1:0)) != 0)
                {
                    Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                    saveFileDialog.Filter = Resources2.ResourceLookup.GetString2(284410);
                    // FilterIndex is 1-based, so this preselects the second filter pair.
                    saveFileDialog.FilterIndex = 2;
                    saveFileDialog.RestoreDirectory = true;
                    saveFileDialog.FileName = name;

                    bool? ishaveopen = saveFileDialog.ShowDialog();

                    if (ishaveopen.HasValue && ishaveopen.Value)
                    {
                        try
                        {
                            WriteGoodsFile(list, dMap, saveFileDialog.FileName);
                            Dialogs.MessageBoxHelper.ShowMessage(Resources2.ResourceLookup.GetString2(284498), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        }
                        catch (Exception ex)
                        {
                            Dialogs.MessageBoxHelper.ShowMessage(ex.ToString(), "导出失败", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        }
                    }
                }
                else
                {
                    Dialogs.MessageBoxHelper.ShowMessage("没有数据", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                }
            }
        }

        static void WriteGoodsFile(List<GoodsInfo> list, Dictionary<int, ShopInfo> dMap, object fileName)
        {
            // fileName arrives as object and is cast to string; the file is created or overwritten
            // and written as UTF-8.
            System.IO.Stream fs = System.IO.File.Create((string)fileName);
            System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, Encoding.UTF8);
            string firstLine = "";
            string sign = ",";
            try
            {
                // Nine column names in the order each row is written below and parsed by
                // ReadGoodsFile.
                firstLine += (("店铺类型" + sign) + "店铺账号" + sign) + "ApiSkuCode" + sign + "商家自编码" + sign + "仓库自编码" + sign + "原商品名称" + sign + "商品简称" + sign + "图片URL" + sign + "商品状态" + "\n";
                sw.WriteLine(firstLine);
                string info = "";
                for (int i = 0; (i < list.Count ? 1 : 0) != 0; i++)
                {
                    // Looks up the row's shop by ShopId; a goods row whose ShopId is not in dMap
                    // makes the indexer throw, and that is reported in the catch below.
                    ShopInfo shop = dMap[list[i].ShopId];
                    // Commas are stripped from the code and name fields so a row splits into nine
                    // parts, and the names also lose CR and LF so a record stays on one line; for
                    // example an original name "a,b\nc" is written as "abc".
                    info = ((((((((shop.ShopType + sign) + shop.ShopIdent + sign) + (list[i].ItemCode ?? "").Replace(sign, "")) + sign) + (list[i].SellCode ?? "").Replace(sign, "")) + sign) + (list[i].StockCode ?? "").Replace(sign, "")) + sign) + (list[i].OriginalName ?? "").Replace(sign, "").Replace("\r", "").Replace("\n", "") + sign + (list[i].ShortName ?? "").Replace(sign, "").Replace("\r", "").Replace("\n", "") + sign + list[i].PicUrl + sign + list[i].State;
                    sw.WriteLine(info);
                }
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                Dialogs.MessageBoxHelper.ShowMessage(ex.ToString(), "导出失败", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            finally
            {
                sw.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Builds a lookup keyed by ShopType + "_" + ShopIdent, the same pair the export writes in
        /// its first two columns; Add throws if two shops share that pair.
        /// </summary>
        void ReadGoodsFile(Microsoft.Win32.OpenFileDialog openFileDialog)
        {
            char[] sign = { ',' };
            List<GoodsInfo> goodsList = new List<GoodsInfo>();
            Dictionary<string, ShopInfo> dMap = new Dictionary<string, ShopInfo>();
            BLL.Shop shopBLL = new BLL.Shop();
            List<ShopInfo> list = shopBLL.GetModelList("");
            foreach (ShopInfo info2 in list)
            {
                dMap.Add(info2.ShopType + "_" + info2.ShopIdent, info2);
            }

            string path = openFileDialog.FileName;
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // The file is decoded as GB2312.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(fs, Encoding.GetEncoding("GB2312")))
                {
                    sr.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                    // The header row is read and discarded.
                    string firstLine = sr.ReadLine();//先把第一行读过去
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        GoodsInfo model = new GoodsInfo();
                        string[] str = line.Split(sign);
                        // Only lines splitting into exactly nine fields are parsed; any other line
                        // is skipped after a one-second pause.
                        bool columns = str.Length == 9;
                        if (!columns)
                        {
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            try
                            {
                                // An unknown shop key throws KeyNotFoundException, and a
                                // non-numeric state throws in Convert.ToInt32; both are logged
                                // with the raw line and the row is dropped.
                                ShopInfo shopInfo = dMap[str[0] + "_" + str[1]];
                                if (shopInfo != null)
                                {
                                    model.ShopId = shopInfo.ShopId;
                                    model.ItemCode = str[2];
                                    model.SellCode = str[3];
                                    model.StockCode = str[4];
                                    model.OriginalName = str[5];
                                    model.ShortName = str[6];
                                    model.PicUrl = str[7];
                                    // Trim lets a state like " 1 " parse as 1.
                                    model.State = Convert.ToInt32(str[8].Trim());
                                    goodsList.Add(model);
                                }
                            }
                            catch (Exception exe)
                            {
                                logger.Error(Utility.TJsonHelp.ObjectToJson(exe) + "." + line);
                            }
                        }
                    }
                }
            }
            BLL.Goods goodsBLL = new BLL.Goods();
            // All collected rows go to UpdateAndAdd in one call after the file is closed, even
            // when the list is empty.
            goodsBLL.UpdateAndAdd(goodsList);
        }
    }
}
