/*
 * Turns a list of trades into an Excel workbook of picking rows, with one table per batch of
 * slots. RefreshData must run after TradeList is assigned: it loads product positions keyed by BN,
 * groups the trades by PrintNo in first-seen order, and restores the saved sort choice and batch
 * size. ExportData then walks the slots in batches on a worker thread. For each batch, GroupOrders
 * loads the order lines and folds them into itemDic through GetMerchandiseAttList, and CreateTable
 * turns itemDic into a sorted table. The grouping state lives in shared fields that GroupOrders
 * clears at the start of every batch, so batches must be built one after another.
 */
using DevExpress.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Reflection;
using Zenmetra.Models;
using Microsoft.Win32;
using System.Diagnostics;
using Zenmetra.ViewModels;
using System.Threading.Tasks;
using System.Data;
using log4net;
using ConfigAccess;
using Dialogs;
using SpreadsheetExport;

namespace TradeExport
{
    /// <summary>
    /// Bound to the export window's options and commands; the window passed to ExportCommand is
    /// closed with DialogResult true after a finished export.
    /// </summary>
    internal class TradeExportViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Trades of each slot keyed by PrintNo; built by ByTheGeZiGroup and read batch by batch in
        /// ExportData.
        /// </summary>
        private Dictionary<string, List<TradeInfo>> tradeLs;
        /// <summary>
        /// PrintNo values in the order they were first seen; ExportData walks this list by index to
        /// pick slots out of tradeLs, so batches follow this order.
        /// </summary>
        private List<string> printNos = new List<string>();
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region 将属性变成依赖属性

        /// <summary>
        /// Maps a product BN to its position text; when a BN has several positions they are joined
        /// with "C". It is looked up by an order line's SellCode, and a missing key yields null,
        /// which becomes an empty position.
        /// </summary>
        private Hashtable attrCountDic = new Hashtable();

        /// <summary>
        /// Per-batch groups keyed by item name, a space, stock attribute and sell code; each value
        /// holds its title and attribute rows and is the input to CreateTable.
        /// </summary>
        private Dictionary<string, Merchandise> itemDic = new Dictionary<string, Merchandise>();

        /// <summary>
        /// PrintNo values already numbered in the current batch, used by GroupOrders only to tell
        /// whether a slot has been seen.
        /// </summary>
        private Dictionary<string, string> printNoDic = new Dictionary<string, string>();

        /// <summary>
        /// Query text built by GroupOrders for the current batch, one select per slot joined by
        /// union; ExportData copies it into sqlList after each batch.
        /// </summary>
        private StringBuilder sb = new StringBuilder();

        /// <summary>
        /// PrintNo to its 1-based number within the current batch, in first-seen order; created on
        /// first use and read through buHuoL to label box counts.
        /// </summary>
        private Hashtable printNoNumDic;
        /// <summary>
        /// Item name to the summed deal count of all its order lines in the batch, shown in the
        /// 总商品数 column.
        /// </summary>
        private Dictionary<string, int> merchandisetAllCountDic = new Dictionary<string, int>();
        /// <summary>
        /// Merchandise being updated by the current GetMerchandiseAttList call.
        /// </summary>
        private Merchandise MarchanfiseMixedCount;
        /// <summary>
        /// Attribute row last found or created by GetMerchandiseAttList; the remark updates are
        /// written to it.
        /// </summary>
        private MerchandiseAttribute amodel;
        /// <summary>
        /// One query text per batch, in the same order as the tables handed to the workbook writer.
        /// </summary>
        private List<string> sqlList = new List<string>();
        /// <summary>
        /// Result of GroupOrders for the current batch: true only when every trade in it has a real
        /// slot, which lets CreateTable fill 箱数.
        /// </summary>
        private bool ByGrid;
        /// <summary>
        /// Column names the user left unchecked, set from Stata at export time; CreateTable neither
        /// adds nor fills these.
        /// </summary>
        private List<string> headerLst = new List<string>();

        /// <summary>
        /// Trades to export; must be set before RefreshData, which enumerates it and reads its
        /// Count.
        /// </summary>
        public List<TradeInfo> TradeList
        {
            get
            { return this.tradeList; }
            set
            { this.tradeList = value; }
        }

        private List<TradeInfo> tradeList;

        /// <summary>
        /// Each bound property below raises PropertyChanged only when the new value differs, so
        /// assigning the same value again does not refresh the view.
        /// </summary>
        public string TradesNumText
        {
            get
            { return this.tradesNumText; }
            set
            {
                if (tradesNumText != value)
                {
                    this.tradesNumText = value;
                    RaisePropertyChanged("TradesNumText");
                }
            }
        }

        private string tradesNumText;
        /// <summary>
        /// Number of distinct slots, set by RefreshData.
        /// </summary>
        public string GeZiText
        {
            get
            { return this.geZiText; }
            set
            {
                if (geZiText != value)
                {
                    this.geZiText = value;
                    RaisePropertyChanged("GeZiText");
                }
            }
        }

        private string geZiText;

        /// <summary>
        /// Slots per batch, that is per exported table, kept as text. ExportData converts it with
        /// Convert.ToInt32, so non-numeric text fails the export, and zero or a negative value puts
        /// all slots in one table.
        /// </summary>
        public string NumText
        {
            get
            { return this.numText; }
            set
            {
                if (numText != value)
                {
                    this.numText = value;
                    RaisePropertyChanged("NumText");
                }
            }
        }

        private string numText;
        /// <summary>
        /// Sort choice: 0 sorts by 坐标, 1 by bn, 2 by 货品. Any other value gives unsorted rows,
        /// because CreateTable's sort condition matches none of them.
        /// </summary>
        public int OrderBySelectedIndex
        {
            get
            { return this.orderBySelectedIndex; }
            set
            {
                if (orderBySelectedIndex != value)
                {
                    this.orderBySelectedIndex = value;
                    RaisePropertyChanged("OrderBySelectedIndex");
                }
            }
        }

        private int orderBySelectedIndex;

        /// <summary>
        /// Column switches read by Stata; a cleared switch removes its column from the export. Note
        /// that this one controls 坐标, while checkPos controls bn.
        /// </summary>
        public bool checkBN
        {
            get { return this._checkBN; }
            set
            {
                if (_checkBN != value)
                {
                    this._checkBN = value;
                    RaisePropertyChanged("checkBN");
                }
            }
        }

        private bool _checkBN;

        public bool checkPos
        {
            get { return this._checkPos; }
            set
            {
                if (_checkPos != value)
                {
                    this._checkPos = value;
                    RaisePropertyChanged("checkPos");
                }
            }
        }

        private bool _checkPos;

        public bool checkName
        {
            get { return this._checkName; }
            set
            {
                if (_checkName != value)
                {
                    this._checkName = value;
                    RaisePropertyChanged("checkName");
                }
            }
        }

        private bool _checkName;

        public bool checkAllCount
        {
            get { return this._checkAllCount; }
            set
            {
                if (_checkAllCount != value)
                {
                    this._checkAllCount = value;
                    RaisePropertyChanged("checkAllCount");
                }
            }
        }

        private bool _checkAllCount;

        public bool checkAtt
        {
            get { return this._checkAtt; }
            set
            {
                if (_checkAtt != value)
                {
                    this._checkAtt = value;
                    RaisePropertyChanged("checkAtt");
                }
            }
        }

        private bool _checkAtt;

        public bool checkCount
        {
            get { return this._checkCount; }
            set
            {
                if (_checkCount != value)
                {
                    this._checkCount = value;
                    RaisePropertyChanged("checkCount");
                }
            }
        }

        private bool _checkCount;

        public bool checkBox
        {
            get { return this._checkBox; }
            set
            {
                if (_checkBox != value)
                {
                    this._checkBox = value;
                    RaisePropertyChanged("checkBox");
                }
            }
        }

        private bool _checkBox;

        public bool chkSellerMemo
        {
            get { return this._chkSellerMemo; }
            set
            {
                if (_chkSellerMemo != value)
                {
                    this._chkSellerMemo = value;
                    RaisePropertyChanged("chkSellerMemo");
                }
            }
        }

        private bool _chkSellerMemo;

        public bool checkMessage
        {
            get { return this._checkMessage; }
            set
            {
                if (_checkMessage != value)
                {
                    this._checkMessage = value;
                    RaisePropertyChanged("checkMessage");
                }
            }
        }

        private bool _checkMessage;

        /// <summary>
        /// Bound to the export button; RefreshData turns it on only when there are trades, and
        /// ExportData turns it off while an export runs.
        /// </summary>
        public bool ExportIsEnabled
        {
            get { return this.exportIsEnabled; }
            set
            {
                if (exportIsEnabled != value)
                {
                    this.exportIsEnabled = value;
                    RaisePropertyChanged("ExportIsEnabled");
                }
            }
        }

        private bool exportIsEnabled;

        #endregion 将属性变成依赖属性

        #region 创建命令

        /// <summary>
        /// Opens the BN/position editor and regroups the trades when it is confirmed.
        /// </summary>
        public DelegateCommand UpdateDataCommand { set; get; }

        /// <summary>
        /// Takes the owning window so the worker can post UI work to its Dispatcher and close it
        /// when done.
        /// </summary>
        public DelegateCommand<Window> ExportCommand { set; get; }

        #endregion 创建命令

        #region 无参数构造函数

        public TradeExportViewModel()
        {
            UpdateDataCommand = new DelegateCommand(UpdateData);
            ExportCommand = new DelegateCommand<Window>(ExportData);
        }

        #endregion 无参数构造函数

        #region 自定义方法

        /// <summary>
        /// Order matters here. Positions are loaded before grouping, and NumText defaults to the
        /// slot count so that one batch holds every slot. LoadSettingData runs afterwards so the
        /// saved sort and batch size override those defaults. All column switches are then reset to
        /// on.
        /// </summary>
        public void RefreshData()
        {
            ByTheOrder(new Zenmetra.BLL.ProductPos().GetList());
            tradeLs = ByTheGeZiGroup(TradeList);
            TradesNumText = string.Format("共{0}条交易", TradeList.Count);
            GeZiText = tradeLs.Count.ToString();
            NumText = tradeLs.Count.ToString();
            OrderBySelectedIndex = 0;
            LoadSettingData();
            // ExportIsEnabled is only ever set to true here, so with no trades it keeps its
            // earlier value.
            if (TradeList.Count > 0)
            {
                ExportIsEnabled = true;
            }

            checkBN = true;
            checkPos = true;
            checkName = true;
            checkAllCount = true;
            checkAtt = true;
            checkCount = true;
            checkBox = true;
            chkSellerMemo = true;
            checkMessage = true;
        }

        /// <summary>
        /// Rebuilds attrCountDic from the product position list; a null or empty list leaves it
        /// empty, so every later position lookup yields an empty string.
        /// </summary>
        private void ByTheOrder(List<ProductPosInfo> ls)
        {
            //商品属性bn对应位置
            attrCountDic.Clear();
            if (ls != null && ls.Count > 0)
            {
                foreach (ProductPosInfo pos in ls)
                {
                    if (attrCountDic.ContainsKey(pos.BN))
                    {
                        // The Hashtable returns object, so + concatenates strings: an existing
                        // "A1" and a new "B2" become "A1CB2".
                        attrCountDic[pos.BN] = attrCountDic[pos.BN] + "C" + pos.Pos;
                    }
                    else
                    {
                        attrCountDic.Add(pos.BN, pos.Pos);
                    }
                }
            }
        }

        /// <summary>
        /// 根据格子分组
        /// </summary>
        private Dictionary<string, List<TradeInfo>> ByTheGeZiGroup(List<TradeInfo> data)
        {
            // Groups trades by PrintNo, keeping each slot's trades in input order, and appends
            // each new PrintNo to printNos; e.g. trades in slots B, A, B give printNos B, A, with
            // B holding two trades.
            Dictionary<string, List<TradeInfo>> list = new Dictionary<string, List<TradeInfo>>();
            string printNo = null;
            List<TradeInfo> linkTemp = null;
            foreach (TradeInfo item in data)
            {
                printNo = item.PrintNo;
                if (!list.ContainsKey(printNo))
                {
                    linkTemp = new List<TradeInfo>();
                    linkTemp.Add(item);
                    list.Add(printNo, linkTemp);
                    printNos.Add(printNo);
                }
                else
                {
                    list[printNo].Add(item);
                }
            }
            return list;
        }

        private void UpdateData()
        {
            Zenmetra.BnAndPostion bnWindow = new Zenmetra.BnAndPostion();
            bool? result = bnWindow.ShowDialog();
            // Positions are reloaded before regrouping so GroupOrders sees the BN positions just
            // edited.
            if (result == true)
            {
                ByTheOrder(new Zenmetra.BLL.ProductPos().GetList());
                itemDic.Clear();
                GroupOrders(TradeList);
            }
        }

        /// <summary>
        /// Folds one order line into the attribute rows of the merchandise stored under iMixeder,
        /// which must already be in itemDic, and returns the list for the caller to store back. A
        /// row with the same stock attribute gains dealCount; otherwise a new row is added. When
        /// flag is true, the row's BoxNum records per-slot counts as "C"-separated
        /// "&lt;n&gt;层&lt;count&gt;" tokens, where n is the slot's batch number. Remarks are kept
        /// as "&lt;buyer&gt;：&lt;text&gt;" entries joined by "C".
        /// </summary>
        private List<MerchandiseAttribute> GetMerchandiseAttList(string iMixeder, string stockAttr, string printNo, bool flag, string BuyerIden, string BuyerRemark, string SellerRemark, int dealCount, string SellCode)
        {
            MarchanfiseMixedCount = itemDic[iMixeder];
            List<MerchandiseAttribute> attributList = MarchanfiseMixedCount.AttributeList;
            // has and index locate the matching row; amodel is left pointing at it so the remark
            // updates below apply to that row.
            bool has = false;
            int index = 0;
            if (attributList != null && attributList.Count > 0)
            {
                foreach (MerchandiseAttribute attmodel in attributList)
                {
                    if (attmodel.MerchandiseAtt.Equals(stockAttr))
                    {
                        has = true;
                        amodel = attmodel;
                        break;
                    }
                    index++;
                }
                if (has)
                {
                    // Both totals grow by the same deal count: the merchandise Count and the row's
                    // AttCount.
                    MarchanfiseMixedCount.Count += dealCount;

                    //将属性数量加上
                    attributList[index].AttCount += dealCount;

                    // BillNumber and Position are overwritten with this line's sell code and its
                    // BN position, so the row keeps the values of the last line folded in.
                    attributList[index].BillNumber = SellCode;
                    #region 计算坐标位置
                    attributList[index].Position = attrCountDic[SellCode] == null ? "" : attrCountDic[SellCode].ToString();

                    #endregion

                    //找到A B对应的箱数要是有多个一起相加
                    #region 多层箱数相加
                    if (flag)
                    {
                        // Splits BoxNum on "C". A BoxNum built here starts with "C", so the first
                        // token is empty: "C1层2C3层1" gives "", "1层2" and "3层1".
                        var orderStr = attributList[index].BoxNum.Split(new string[] { "C" }, StringSplitOptions.None);
                        //是否找到了
                        var isHasFind = false;
                        if (orderStr.Length > 0)
                        {

                            for (int j = 0; j < orderStr.Length; j++)
                            {
                                // Matching the prefix with 层 included keeps slot 1 from matching a
                                // "11层" token.
                                if (orderStr[j].StartsWith(buHuoL(printNo) + "层"))
                                {
                                    isHasFind = true;
                                    // The count after 层 is parsed and raised in place: slot 1 with
                                    // deal count 3 turns "1层2" into "1层5". arr is the same array
                                    // as orderStr, so the rebuild below sees the change.
                                    var model = Convert.ToInt32(orderStr[j].Split(new string[] { "层" }, StringSplitOptions.None)[1]);
                                    string[] arr = orderStr;
                                    arr[j] = buHuoL(printNo) + "层" + (model + dealCount);
                                }
                            }
                            if (!isHasFind)
                            {
                                // This is the first line for this slot in this row, so a new token
                                // is appended: "C3层1" becomes "C3层1C1层3" for slot 1 and count 3.
                                attributList[index].BoxNum = attributList[index].BoxNum + "C" + buHuoL(printNo) + "层" + dealCount + "";

                                if (BuyerRemark != null && BuyerRemark.Trim().Length > 0)
                                    amodel.Message = amodel.Message + "C" + BuyerIden + "：" + BuyerRemark;


                                if (SellerRemark != null && SellerRemark.Trim().Length > 0)
                                    amodel.SellerMemo = amodel.SellerMemo + "C" + BuyerIden + "：" + SellerRemark;
                            }
                            else
                            {
                                // Rejoins the tokens with "C"; the leading empty token restores
                                // the leading "C", so the example above becomes "C1层5C3层1".
                                attributList[index].BoxNum = "";
                                attributList[index].BoxNum = attributList[index].BoxNum + orderStr[0];
                                for (int j = 1; j < orderStr.Length; j++)
                                {
                                    attributList[index].BoxNum = attributList[index].BoxNum + "C" + orderStr[j];
                                }
                                if (BuyerRemark != null && BuyerRemark.Trim().Length > 0)
                                    amodel.Message = amodel.Message + "C" + BuyerIden + "：" + BuyerRemark;

                                if (SellerRemark != null && SellerRemark.Trim().Length > 0)
                                    amodel.SellerMemo = amodel.SellerMemo + "C" + BuyerIden + "：" + SellerRemark;
                            }

                        }
                        else
                        {
                            attributList[index].BoxNum = "C" + buHuoL(printNo) + "层" + dealCount;
                            if (BuyerRemark != null && BuyerRemark.Trim().Length > 0)
                                amodel.Message = BuyerIden + "：" + BuyerRemark;

                            if (SellerRemark != null && SellerRemark.Trim().Length > 0)
                                amodel.SellerMemo = BuyerIden + "：" + SellerRemark;
                        }

                    }
                    //不需要计算箱数
                    else
                    {
                        // Without box counting, only the remarks accumulate.
                        if (BuyerRemark != null && BuyerRemark.Trim().Length > 0)
                            amodel.Message = amodel.Message + "C" + BuyerIden + "：" + BuyerRemark;
                        if (SellerRemark != null && SellerRemark.Trim().Length > 0)
                            amodel.SellerMemo = amodel.SellerMemo + "C" + BuyerIden + "：" + SellerRemark;
                    }
                    #endregion
                }
                else
                {
                    // No row exists yet for this stock attribute, so a new one is started from the
                    // line's values and appended to the existing list.
                    amodel = new MerchandiseAttribute();
                    amodel.MerchandiseAtt = stockAttr;
                    if (flag)
                    {
                        // String += treats a null BoxNum as empty, so a null start becomes just
                        // the new token, e.g. "C2层4" for slot 2 and count 4.
                        amodel.BoxNum += "C" + buHuoL(printNo) + "层" + dealCount + "";
                    }

                    amodel.AttCount += dealCount;
                    MarchanfiseMixedCount.Count += dealCount;

                    amodel.BillNumber = SellCode;

                    #region 计算坐标位置
                    // The Hashtable returns null for a sell code with no BN position, which gives
                    // an empty Position.
                    amodel.Position = attrCountDic[SellCode] == null ? "" : attrCountDic[SellCode].ToString();
                    #endregion
                    if (BuyerRemark != null && BuyerRemark.Trim().Length > 0)
                        amodel.Message = BuyerIden + "：" + BuyerRemark;

                    if (SellerRemark != null && SellerRemark.Trim().Length > 0)
                        amodel.SellerMemo = BuyerIden + "：" + SellerRemark;

                    attributList.Add(amodel);
                }
            }
            else
            {
                // The merchandise had no rows, so a fresh list with this single row is returned
                // and the caller's assignment attaches it.
                attributList = new List<MerchandiseAttribute>();
                amodel = new MerchandiseAttribute();
                amodel.MerchandiseAtt = stockAttr;
                if (flag)
                {
                    amodel.BoxNum += "C" + buHuoL(printNo) + "层" + dealCount + "";
                }

                amodel.AttCount += dealCount;
                MarchanfiseMixedCount.Count += dealCount;
                amodel.BillNumber = SellCode;
                #region 计算坐标位置
                amodel.Position = attrCountDic[SellCode] == null ? "" : attrCountDic[SellCode].ToString();

                #endregion

                if (BuyerRemark != null && BuyerRemark.Trim().Length > 0)
                    amodel.Message = BuyerIden + "：" + BuyerRemark;

                if (SellerRemark != null && SellerRemark.Trim().Length > 0)
                    amodel.SellerMemo = BuyerIden + "：" + SellerRemark;

                attributList.Add(amodel);
            }
            return attributList;
        }

        /// <summary>
        /// Returns the slot's 1-based number within the current batch. GroupOrders numbers every
        /// PrintNo of the batch before any lookup; an unknown PrintNo would make ToString fail on
        /// null.
        /// </summary>
        private string buHuoL(string p)
        {
            return printNoNumDic[p].ToString();
        }

        /**
 * 读取保存的选项
 * 
 * */
        private void LoadSettingData()
        {
            // Missing or empty settings leave the current values in place; a saved index is parsed
            // with Convert.ToInt32, so non-numeric text throws.
            string orderIndex = AppConfigHelper.ReadConfigValue(Constant.ORDERBY_SELECTEDINDEX);
            string inputNum = AppConfigHelper.ReadConfigValue(Constant.INPUT_NUM);
            if (!string.IsNullOrEmpty(orderIndex))
                OrderBySelectedIndex = Convert.ToInt32(orderIndex);
            if (!string.IsNullOrEmpty(inputNum))
                NumText = inputNum;
        }

        /**
 * 保存选项
 * 
 * */
        private void SettingData()
        {
            // Stores the sort choice and batch size for LoadSettingData to read on the next
            // refresh.
            AppConfigHelper.SaveConfig(Constant.ORDERBY_SELECTEDINDEX, OrderBySelectedIndex.ToString());
            AppConfigHelper.SaveConfig(Constant.INPUT_NUM, NumText);
        }

        /** 
 * 创建结果表
 * 
 * */
        private DataTable CreateTable(bool ByGrid, Dictionary<string, Merchandise> size, string orderby)
        {
            // Builds one result table from a batch's merchandise groups, with one row per
            // attribute row. Columns listed in headerLst are left out; 序号 is always present
            // because Stata never lists it. Rows are sorted by orderby only when that column
            // exists, then renumbered and copied into dtreturn.
            int num = 0;
            DataTable dt = new DataTable("zenmetra");
            if (!headerLst.Contains("序号"))
                dt.Columns.Add("序号", typeof(string));
            if (!headerLst.Contains("坐标"))
                dt.Columns.Add("坐标", typeof(string));
            if (!headerLst.Contains("bn"))
                dt.Columns.Add("bn", typeof(string));
            if (!headerLst.Contains("货品"))
                dt.Columns.Add("货品", typeof(string));
            if (!headerLst.Contains("总商品数"))
                dt.Columns.Add("总商品数", typeof(string));
            if (!headerLst.Contains("属性"))
                dt.Columns.Add("属性", typeof(string));
            if (!headerLst.Contains("数量"))
                dt.Columns.Add("数量", typeof(string));
            if (!headerLst.Contains("箱数"))
                dt.Columns.Add("箱数", typeof(string));
            if (!headerLst.Contains("买家留言"))
                dt.Columns.Add("买家留言", typeof(string));
            if (!headerLst.Contains("客服备注"))
                dt.Columns.Add("客服备注", typeof(string));

            // Cloned before any row is added, so it has the same schema but none of the unsorted
            // rows.
            DataTable dtreturn = dt.Clone();
            DataRow row = null;
            if (size != null && size.Count > 0)
            {
                foreach (var keys in size)
                {
                    // The first attribute row of each group is added here and the remaining ones
                    // in the loop below, both filled the same way: 坐标 takes BillNumber and bn
                    // takes Position. GroupOrders always attaches a list with at least one row.
                    row = dt.NewRow();

                    #region 添加信息
                    //加序号
                    if (!headerLst.Contains("序号"))
                        row["序号"] = ++num;
                    //加坐标
                    if (!headerLst.Contains("坐标"))
                        row["坐标"] = keys.Value.AttributeList[0].BillNumber;
                    //加位置
                    if (!headerLst.Contains("bn"))
                        row["bn"] = keys.Value.AttributeList[0].Position;
                    //加商品
                    if (!headerLst.Contains("货品"))
                        row["货品"] = keys.Value.Title;
                    //总商品数
                    if (!headerLst.Contains("总商品数"))
                    {
                        var itemName = keys.Value.Title;
                        // An empty title shows 0. Otherwise this is the batch total for that item
                        // name, repeated on every row of the item.
                        row["总商品数"] = string.IsNullOrEmpty(itemName) ? 0 : merchandisetAllCountDic[itemName];

                    }
                    //加属性
                    if (!headerLst.Contains("属性"))
                        row["属性"] = keys.Value.AttributeList[0].MerchandiseAtt;
                    //加商品数量
                    if (!headerLst.Contains("数量"))
                        row["数量"] = keys.Value.AttributeList[0].AttCount;
                    //加箱号
                    if (ByGrid)
                    {
                        // Box counts are shown only when the batch's ByGrid is true; otherwise the
                        // cell is left blank.
                        if (!headerLst.Contains("箱数"))
                            row["箱数"] = keys.Value.AttributeList[0].BoxNum;
                    }
                    else
                    { if (!headerLst.Contains("箱数"))
                            row["箱数"] = ""; }
                    //加买家留言
                    if (!headerLst.Contains("买家留言"))
                        row["买家留言"] = keys.Value.AttributeList[0].Message;

                    if (!headerLst.Contains("客服备注"))
                        row["客服备注"] = keys.Value.AttributeList[0].SellerMemo;
                    #endregion

                    dt.Rows.Add(row);

                    //添加多属性信息
                    for (int jIndex = 1; jIndex < keys.Value.AttributeList.Count; jIndex++)
                    {
                        row = dt.NewRow();
                        if (!headerLst.Contains("序号"))
                            row["序号"] = ++num;
                        if (!headerLst.Contains("坐标"))
                            row["坐标"] = keys.Value.AttributeList[jIndex].BillNumber;
                        if (!headerLst.Contains("bn"))
                            row["bn"] = keys.Value.AttributeList[jIndex].Position;
                        if (!headerLst.Contains("货品"))
                            row["货品"] = keys.Value.Title;
                        if (!headerLst.Contains("总商品数"))
                        {
                            var itemName = keys.Value.Title;
                            row["总商品数"] = string.IsNullOrEmpty(itemName) ? 0 : merchandisetAllCountDic[itemName];
                        }
                        if (!headerLst.Contains("属性"))
                            row["属性"] = keys.Value.AttributeList[jIndex].MerchandiseAtt;
                        if (!headerLst.Contains("数量"))
                            row["数量"] = keys.Value.AttributeList[jIndex].AttCount;
                        if (ByGrid)
                        {
                            if (!headerLst.Contains("箱数"))
                                row["箱数"] = keys.Value.AttributeList[jIndex].BoxNum;
                        }
                        else
                        {
                            if (!headerLst.Contains("箱数"))
                                row["箱数"] = "";
                        }
                        if (!headerLst.Contains("买家留言"))
                            row["买家留言"] = keys.Value.AttributeList[jIndex].Message;
                        if (!headerLst.Contains("客服备注"))
                            row["客服备注"] = keys.Value.AttributeList[jIndex].SellerMemo;
                        dt.Rows.Add(row);
                    }
                }
            }
            //排序
            if (dt.Rows.Count > 0)
            {
                DataRow[] rowsResult = null;
                num = 0;
                // && binds tighter than ||, so each sort choice is paired with the presence of its
                // own column. Sorting is attempted only when the chosen column is in the table;
                // otherwise rows keep the order they were added. All columns are strings, so
                // sorting is textual and "10" comes before "9".
                if (OrderBySelectedIndex == 0 && !headerLst.Contains("坐标") || OrderBySelectedIndex == 1 && !headerLst.Contains("bn") || OrderBySelectedIndex == 2 && !headerLst.Contains("货品"))
                    rowsResult = dt.Select("1=1", orderby);
                else
                    rowsResult = dt.Select("1=1");
                foreach (DataRow itemRow in rowsResult)
                {
                    // Numbers are reassigned after sorting so 序号 runs 1, 2, 3 down the sorted
                    // rows, replacing the numbers given while building.
                    itemRow["序号"] = ++num;
                    object[] row1 = itemRow.ItemArray;
                    dtreturn.Rows.Add(row1);
                }
            }
            return dtreturn;
        }

        /**
         * 不导出的列
         * */
        private List<string> Stata()
        {
            // Lists the columns whose switches are cleared: checkBN maps to 坐标, checkPos to bn,
            // checkName to 货品, checkAllCount to 总商品数, checkAtt to 属性, checkCount to 数量, checkBox
            // to 箱数, chkSellerMemo to 客服备注 and checkMessage to 买家留言.
            List<string> itemstitle = new List<string>();
            if (!checkBN)
                itemstitle.Add("坐标");
            if (!checkPos)
                itemstitle.Add("bn");
            if (!checkName)
                itemstitle.Add("货品");
            if (!checkAllCount)
                itemstitle.Add("总商品数");
            if (!checkAtt)
                itemstitle.Add("属性");
            if (!checkCount)
                itemstitle.Add("数量");
            if (!checkBox)
                itemstitle.Add("箱数");
            if (!chkSellerMemo)
                itemstitle.Add("客服备注");
            if (!checkMessage)
                itemstitle.Add("买家留言");
            return itemstitle;
        }

        private void ExportData(Window win)
        {
            // Exports all slots in batches of NumText slots, one table per batch, into the file
            // the user picks. It then offers to show the file in Explorer and closes the window.
            // With no trades it returns without changing anything.
            if (TradeList.Count == 0)
                return;
            // Export stays disabled while running and is turned back on when the save dialog is
            // cancelled or the export fails.
            ExportIsEnabled = false;
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Excel 97-2003工作簿 (*.xls)|*.xls";
            // The default name is a yyyyMMddHHmmss timestamp followed by 统计表.
            sfd.FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + "统计表";
            bool? result = sfd.ShowDialog();
            if (result != true)
            {
                ExportIsEnabled = true;
                return;
            }
            try
            {
                // Column exclusions are computed, and the sort choice and batch size saved, before
                // the worker starts.
                headerLst = Stata();
                SettingData();
                int currentIndex = 0;
                // Convert.ToInt32 throws on non-numeric text, which lands in the catch below and
                // re-enables the button.
                int num = Convert.ToInt32(NumText);
                List<DataTable> tableList = new List<DataTable>();
                List<TradeInfo> data = new List<TradeInfo>();
                DataTable dt = null;
                string orderby = OrderBySelectedIndex == 0 ? "坐标" : OrderBySelectedIndex == 1 ? "bn" : "货品";
                bool isFinished = false;
                WorkbookExporter helper = new WorkbookExporter();
                sqlList.Clear();
                // The loop runs on a worker thread, so this catch only sees failures raised before
                // the task starts; an exception thrown inside the task is reported by the
                // continuation below.
                Task.Factory.StartNew(() =>
                {
                    // Each pass covers slots currentIndex to end-1. With 7 slots and num 3, the
                    // batches are slots 0-2, 3-5 and 6, giving three tables.
                    while (currentIndex < tradeLs.Count)
                    {
                        int end = currentIndex + num;
                        if (end > tradeLs.Count)
                            end = tradeLs.Count;
                        if (num <= 0)
                            end = tradeLs.Count;
                        while (currentIndex < end)
                        {
                            // Collects the trades of every slot in the batch. At the batch's last
                            // slot they are grouped, the batch's query text and table are stored,
                            // and the per-batch collections are cleared for the next batch.
                            List<TradeInfo> tradeInfotList = tradeLs[printNos[currentIndex]];
                            foreach (TradeInfo item in tradeInfotList)
                            {
                                data.Add(item);
                            }
                            if (currentIndex == end - 1)
                            {
                                ByGrid = GroupOrders(data);
                                sqlList.Add(sb.ToString());
                                dt = CreateTable(ByGrid, itemDic, orderby);
                                tableList.Add(dt);
                                data.Clear();
                                itemDic.Clear();
                            }
                            // isFinished is set at the last slot overall, so the workbook is
                            // written once, after the final batch.
                            if (currentIndex == tradeLs.Count - 1)
                                isFinished = true;
                            currentIndex++;
                        }

                        if (isFinished)
                        {
                            // All tables and query texts are written to the file together.
                            helper.WriteAllTables(tableList, sqlList, sfd.FileName);
                            tableList.Clear();
                            // Message boxes and DialogResult need the UI thread, so they are
                            // posted through the window's Dispatcher.
                            win.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (MessageBoxResult.OK == MessageBoxHelper.ShowMessage("表格已导出，是否继续导出？", "提示"
                                    , MessageBoxButton.OKCancel, MessageBoxImage.Exclamation))
                                {
                                    try
                                    {
                                        // Opens Explorer with the new file selected.
                                        Process.Start("explorer.exe", "/select," + sfd.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBoxHelper.ShowCaptionMessage(ex.Message, "提示");
                                        // If Explorer cannot be started, the message is shown and
                                        // the window stays open, because DialogResult is not set.
                                        return;
                                    }
                                }
                                // The window closes with DialogResult true whether the user chose
                                // OK or Cancel.
                                win.DialogResult = true;
                            }));
                        }
                    }
                }).ContinueWith(t => win.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBoxHelper.ShowCaptionMessage(t.Exception.InnerException.Message, "提示");
                    log.Debug("文件生成失败，失败原因：" + t.Exception.InnerException.Message);
                    ExportIsEnabled = true;
                })), TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception err)
            {
                MessageBoxHelper.ShowCaptionMessage(err.Message, "提示");
                log.Debug("文件生成失败，失败原因：" + err.Message);
                ExportIsEnabled = true;
            }
        }

        #endregion

        #region 导出方法

        /// <summary>
        /// Groups a batch of trades into itemDic and returns whether box counts apply. First, every
        /// distinct PrintNo gets a 1-based number in first-seen order and a select line in sb. Then
        /// each trade's order lines are loaded and folded into itemDic and merchandisetAllCountDic.
        /// </summary>
        private bool GroupOrders(List<TradeInfo> ls)
        {
            // Clears all per-batch state so each batch starts with no items, totals, slots or
            // query text.
            itemDic.Clear();
            merchandisetAllCountDic.Clear();
            printNoDic.Clear();
            sb.Remove(0, sb.Length);
            if (printNoNumDic != null)
                printNoNumDic.Clear();
            bool result = true;
            try
            {
                if (ls != null && ls.Count > 0)
                {
                    int num = 0;
                    foreach (TradeInfo model in ls)
                    {
                        if (result == true)
                        {
                            // The flag turns false for any trade whose PrintNo is 线上单 or empty,
                            // and never turns back. It is settled over all trades before any line
                            // is folded in, so box counting is all or nothing per batch.
                            if (model.PrintNo.Equals("线上单") || string.IsNullOrEmpty(model.PrintNo))
                                result = false;
                        }
                        if (!printNoDic.ContainsKey(model.PrintNo))
                        {
                            if (printNoNumDic == null)
                                printNoNumDic = new Hashtable();
                            // Slots B, A, B are numbered B=1 and A=2; buHuoL reads these numbers
                            // for the 层 tokens.
                            printNoNumDic.Add(model.PrintNo, ++num);

                            printNoDic.Add(model.PrintNo, model.PrintNo);
                            // Each slot adds one select ending in " union ", with backslashes and
                            // single quotes doubled inside the quoted PrintNo. The text is only
                            // collected into sqlList and written with the workbook.
                            sb.Append("select * from posiontion_bn where PrintNo='" + model.PrintNo.Replace("\\", "\\\\").Replace("'", "''") + "' and num= " + num + "  union ");
                        }

                    }
                    foreach (TradeInfo model in ls)
                    {
                        // Loads the trade's order lines; trades without any are skipped.
                        List<OrderInfo> olist = new Zenmetra.BLL.Order().GetModelList("TradeId=" + model.TradeId);
                        if (olist != null && olist.Count > 0)
                        {
                            if (olist != null && olist.Count > 0)
                            {
                                foreach (OrderInfo orderInfo in olist)
                                {
                                    // Per-item totals of this batch, shown as 总商品数.
                                    if (!merchandisetAllCountDic.ContainsKey(orderInfo.ItemName))
                                    {
                                        merchandisetAllCountDic.Add(orderInfo.ItemName, orderInfo.DealCount);
                                    }
                                    else
                                    {
                                        merchandisetAllCountDic[orderInfo.ItemName] = merchandisetAllCountDic[orderInfo.ItemName] + orderInfo.DealCount;
                                    }
                                    // Lines share a group only when item name, stock attribute and
                                    // sell code all match: item "T" with attribute "Red" and code
                                    // "S1" gives the key "T RedS1".
                                    var itemMixed = orderInfo.ItemName + " " + orderInfo.StockAttr + orderInfo.SellCode;
                                    if (!itemDic.ContainsKey(itemMixed))
                                    {
                                        Merchandise mh = new Merchandise();
                                        mh.Title = orderInfo.ItemName;
                                        itemDic.Add(itemMixed, mh);
                                    }

                                    //把该商品的数量
                                    itemDic[itemMixed].AttributeList = GetMerchandiseAttList(itemMixed, orderInfo.StockAttr, model.PrintNo, result, model.BuyerIdent, model.BuyerRemark, model.SellerRemark, orderInfo.DealCount, orderInfo.SellCode);

                                }
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failure while grouping goes to the caller, and itemDic stays usable for the
                // next grouping. In the export, the task's continuation reports it.
                throw;
            }
            return result;
        }

        #endregion
    }
}
