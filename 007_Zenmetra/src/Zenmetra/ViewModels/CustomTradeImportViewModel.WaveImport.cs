/*
 * Builds the custom order import screen. The constructor sets up the column choices and filter
 * conditions, then loads data with RefreshTradeData(false); the filter panel's refresh and
 * research actions reload the data. The shortcut keys bind Download and Import and clear Save.
 * Import reads rows from a fixed Excel template path and lets the user map file columns in a
 * dialog. It then hands the rows and the chosen mapping to CreateTradeOrder, and when its status
 * is 2 or more it adds one order line per row through OrderBll.
 */
using Zenmetra.Models;
using System;
using System.Windows;
using System.Windows.Threading;
using Zenmetra.Common.Models;
using Zenmetra.BLL;
using System.Linq;
using System.Collections.Generic;
using Zenmetra.Utility;
using System.Windows.Controls;
using Zenmetra.Common;
using Zenmetra.ViewModels.Models;
using System.IO;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Printing;
using System.Net.Http;
using DevExpress.Data;
using Microsoft.Win32;


namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 定制波次导单
    /// </summary>
    public partial class CustomTradeImportViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Bound list of workers; the setter raises change notification so bound views update when
        /// the whole collection is replaced.
        /// </summary>
        private ObservableCollection<Worker> _Workers;
        public ObservableCollection<Worker> Workers
        {
            get { return _Workers; }
            set
            {
                _Workers = value;
                RaisePropertyChanged(() => this.Workers);
            }
        }

        private List<WarehouseInfo> _Warehouses;
        public List<WarehouseInfo> Warehouses
        {
            get { return _Warehouses; }
            set
            {
                _Warehouses = value;
                RaisePropertyChanged(() => this.Warehouses);
            }
        }


        /// <summary>
        /// Order matters here: the column choices and filter conditions are set up before the first
        /// RefreshTradeData(false) call, which runs after IsCanRefresh is set to false.
        /// </summary>
        public CustomTradeImportViewModel(Window parentWindow)
        {
            IsCanRefresh = false;
            ParentWindow = parentWindow;
            InitColums();
            InitFilterData();
            RefreshTradeData(false);
        }



        private void InitColums()
        {

            // Fixed target fields offered in the mapping dialog after the file's own columns; each
            // pairs a display Mark with a field key Value.
            ComboxEditColsTemplate = new List<ComBoxEditData>()
            {
                new ComBoxEditData(){ Id=1, Mark="订单编号", Value="TradeNo"},
                new ComBoxEditData(){ Id=2, Mark="商品", Value="ItemName"},
                new ComBoxEditData(){ Id=3, Mark="商品编码", Value="ItemCode"},
                new ComBoxEditData(){ Id=4, Mark="订单数量", Value="Qty"},
                new ComBoxEditData(){ Id=5, Mark="订单明细号", Value="TradeOrderNo"},
            };
        }

        protected override void InitFilterData()
        {
            // The owner filter starts at the logged-in user's company.
            FilterVM.OwnerId = this.ViewState.LoginUser.CompanyId;

            // The warehouse dropdown names OwnerId as its parent, so its choices follow the
            // selected owner; the date range starts at today.
            FilterVM.RegisterCondition("客户", FilterType.Dropdown, "OwnerId", new { ReceiveDataUrl = UrlResource.ApiOwners_Select, PropertyText = "CompanyName", PropertyValue = "Id", ParentProperties = "Id", ChildProperties = "Name|RealName|Telephone" })
                    .RegisterCondition("仓库", FilterType.Dropdown, "WarehouseId", new { ReceiveDataUrl = UrlResource.ApiWarehouses_Select, PropertyText = "Name", PropertyValue = "Id", ParentProperties = "OwnerId" }, "OwnerId")
                    .RegisterCondition("验证时间", FilterType.DateRange, new string[] { "CreateStartTime", "CreateEndTime" }, new { NowRange = DateRange.today })
                    ;
            // Refresh passes false and research passes true straight through to RefreshTradeData.
            FilterVM.RegisterRefreshCommand(() => { RefreshTradeData(false); })
                    .RegisterReserchCommand(() => { RefreshTradeData(true); });

        }


        public override void RefreshShorcutKeys()
        {
            // Save is set to null so that shortcut has no action on this screen.
            CommandsModel.Save = null;

            CommandsModel.Download = new ExcuteCommand(DownloadTemplete);
            CommandsModel.Import = new ExcuteCommand(OpenBulkTrade);


        }

        public override void Clear()
        {
            base.Clear();
        }


        #region 同步订单

        //创建导入单据
        private void CreateTradeOrderExcute(List<ImportModel> importData, int tradeId, Zenmetra.Models.TradeInfo trade)
        {
            Zenmetra.Models.OrderInfo neworder;
            string[] sellArr;
            // Line numbers start at 1 and are appended to the trade number: trade T100 gives order
            // numbers T1001, T1002 and so on.
            int index = 1;
            foreach (ImportModel order in importData)
            {
                neworder = new Zenmetra.Models.OrderInfo();

                neworder.OrderNo = string.Format("{0}{1}", trade.TradeNo, index++);
                // The trimmed goods name is split on '/': "Mug/A12" gives ItemName Mug and
                // SellCode A12, and parts after the second are ignored. With no slash, the
                // untrimmed name is kept and SellCode is left unset.
                sellArr = order.GoodsName.Trim().Split(new char[] { '/' });
                if (sellArr.Length < 2)
                {
                    neworder.ItemName = order.GoodsName;
                }
                else
                {
                    neworder.ItemName = sellArr[0];
                    neworder.SellCode = sellArr[1];
                }

                neworder.DealCount = order.Count;
                neworder.TradeId = tradeId;

                // Lines are added one at a time in file order.
                OrderBll.Add(neworder);
            }

        }

        #endregion

        #region Bulk Import

        ///<summary>
        /// Imports the orders from the Excel template file.
        /// The command is bound to the Import menu button
        ///</summary>
        private void OpenBulkTrade()
        {
            // The file is read from this fixed relative path rather than one chosen by the user.
            string filename = "template/定制品订单导入模板-Template.xlsx";
            string from = string.Empty;

            string titlePreString = "请选择微店定制品订单导入模板-Template.xlsx文件,模板中的信息将被默认为订单的基本信息。";
            // Position of the header row within the list OpenExcel returns; that row holds only
            // raw cell text.
            int titleRowIndex = 0;

            string sheetName = "Sheet1";


            bool isCsv = false;

            if (isCsv)
            {
                System.Windows.MessageBox.Show("暂不支持csv格式文件");
            }
            else
            {
                try
                {
                    List<ImportModel> xlsxImpData = OpenExcel(filename, sheetName, titleRowIndex);

                    // Header cells become dialog entries numbered from 1; for example, index 0
                    // with header "Qty" is shown as 第1列:Qty. The fixed template fields follow
                    // them.
                    string[] head = xlsxImpData[titleRowIndex].ItemArray.ToArray();
                    List<ComBoxEditData> xlsxCols = new List<ComBoxEditData>();
                    for (int i = 0; i < head.Length; i++)
                    {
                        xlsxCols.Add(new ComBoxEditData() { Id = i, Text = string.Format("第{0}列:{1}", i + 1, head[i].Trim()) });
                    }
                    xlsxCols.AddRange(ComboxEditColsTemplate);
                    InputDialogBox _inputDialogBox = new InputDialogBox(titlePreString, xlsxCols, string.Empty);
                    // Nothing is imported unless the dialog returns true; Result carries the
                    // user's mapping text.
                    if (_inputDialogBox.DialogResult == true)
                    {
                        string cp = _inputDialogBox.Result;
                        var result = CreateTradeOrder(xlsxImpData, cp, titleRowIndex, filename, from);
                        // When Item1 is below 2, only the Item2 message is shown. Otherwise the
                        // first three Item3 entries are passed on as the rows, the trade id and
                        // the trade.
                        if (result.Item1 < 2)
                        {
                            MessageBox.Show(result.Item2, "提示", MessageBoxButton.OK);
                        }
                        else
                        {
                            CreateTradeOrderExcute(result.Item3[0], result.Item3[1], result.Item3[2]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while reading, mapping or creating lines lands here and is
                    // reported as a file-open failure with the exception message.
                    MessageBox.Show(string.Format("【Excel文件打开失败，请检查文件是否关闭！{0}】", ex.Message), "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                finally
                {
                    // The file at the template path is removed whether or not the import
                    // succeeded.
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                }
            }
        }



        /// <summary>
        /// 打开Excel文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private List<ImportModel> OpenExcel(string filePath, string sheetName, int titleRow)
        {
            // i counts only the header row and the kept rows, because the continue below skips the
            // increment.
            int i = 0;
            // errModel is filled for one row and replaced by a fresh instance after it is added to
            // result, so no two entries share one ItemArray.
            ImportModel errModel = new ImportModel();
            List<ImportModel> result = new List<ImportModel>();

            ExcelHelper excelHelper = new ExcelHelper(filePath);

            System.Data.DataTable table = excelHelper.ExcelToDataTable(sheetName, true);//sheetName为要转为的表名
            foreach (System.Data.DataRow row in table.Rows)
            {
                // The header row keeps only its cell text in ItemArray; none of the named fields
                // are set.
                if (i == titleRow)
                {
                    //每一行
                    foreach (var item in row.ItemArray.ToArray<object>())
                    {
                        errModel.ItemArray.Add(item.ToStringOrDefault());
                    }
                    result.Add(errModel);
                    errModel = new ImportModel();
                }
                else
                {
                    // Data rows are skipped when their first cell is empty or equals the fixed
                    // notice text in the template.
                    if (String.IsNullOrEmpty(row.ItemArray[0].ToStringOrDefault()) || row.ItemArray[0].ToStringOrDefault().Equals("注意：由于微店定制下单系统差别原因，请设计师在微店下定制订单，请在生产下载出货单后，删除单据中竟然产生的SKU这一列后，颜色与样式名称相连再通过模板导入。"))
                    {
                        continue;
                    }
                    //每一行
                    foreach (var item in row.ItemArray.ToArray<object>())
                    {
                        errModel.ItemArray.Add(item.ToStringOrDefault());
                    }
                    // Fields are taken by column position: 1 OrderNo, 2 TradeNo, 3 OrderTime, 5
                    // GoodsName, and 6 Count through ToInt. Columns 0, 4 and those past 6 are kept
                    // only in ItemArray.
                    int index = 0;
                    foreach (var item in errModel.ItemArray)
                    {
                        switch (index)
                        {
                            case 1: errModel.OrderNo = item.ToStringOrDefault(); break;
                            case 2: errModel.TradeNo = item.ToStringOrDefault(); break;
                            case 3: errModel.OrderTime = item.ToStringOrDefault(); break;
                            case 5: errModel.GoodsName = item.ToStringOrDefault(); break;
                            case 6: errModel.Count = item.ToStringOrDefault().ToInt(); break;
                            default:
                                break;
                        }
                        index++;
                    }
                    result.Add(errModel);
                    errModel = new ImportModel();
                }
                i++;
            }
            // The source file is deleted once the table has been read, before the caller's own
            // delete in its finally block.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            return result;
        }

        #endregion

    }
}
