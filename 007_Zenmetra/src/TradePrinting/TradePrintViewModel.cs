/*
 * Gathers the trades handed in through SetTrades, looks up each trade's order lines and the
 * product positions through the BLL objects, and merges the lines into merchandise entries keyed
 * by item name, stock attribute and sell code. BuildTradeList then turns those entries into sorted
 * grid rows and a DataTable that Print passes to the print window. ReloadPrintState should run
 * after SetTrades and SetLoginUser. Grid must be assigned before Loaded and Print. _merchandises,
 * _itemCounts, _positions and _printNoIndex are shared between LoadTrades, AddAttribute and
 * BuildTradeList, and LoadTrades refills them on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using Zenmetra.Helper;
using Zenmetra.ViewModels;

namespace TradePrinting
{
    /// <summary>
    /// Each bindable setter here raises change notification only when the new value differs:
    /// reference equality for collections, value equality for the rest.
    /// </summary>
    internal class TradePrintViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Holds the result of the last LoadTrades call made by ReloadPrintState. It is true only
        /// when every trade had a usable print number. It decides whether box text is shown.
        /// </summary>
        private bool _hasPrintNo;
        /// <summary>
        /// Rebuilt by every BuildTradeList call. It holds at most one table, which Print looks up
        /// by name.
        /// </summary>
        private DataSet _printData;
        /// <summary>
        /// Keyed by item name, separator, stock attribute, separator, sell code. Each entry gathers
        /// every order line with that key.
        /// </summary>
        private Dictionary<string, Merchandise> _merchandises;
        /// <summary>
        /// Sum of DealCount per item name across all orders of all trades. It feeds each row's
        /// AllCount.
        /// </summary>
        private Dictionary<string, int> _itemCounts;
        private Zenmetra.BLL.Order _orderBll;
        private Zenmetra.BLL.ProductPos _productPosBll;
        /// <summary>
        /// Maps a BN to its positions. When one BN has several positions, they are joined with a
        /// separator string.
        /// </summary>
        private Hashtable _positions;
        /// <summary>
        /// Used as a set of print numbers that already have an index.
        /// </summary>
        private Dictionary<string, string> _seenPrintNos;
        /// <summary>
        /// Maps each print number to its 1-based order of first appearance among the trades.
        /// </summary>
        private Hashtable _printNoIndex;
        /// <summary>
        /// Holds only the order list of the trade most recently queried in LoadTrades.
        /// </summary>
        private List<Zenmetra.Models.OrderInfo> _orders;
        /// <summary>
        /// Scratch state shared by LoadTrades and AddAttribute while one order line is merged.
        /// </summary>
        private Merchandise _currentMerchandise;
        private MerchandiseAttribute _currentAttribute;
        private int _orderBySelectedIndex;
        private ObservableCollection<PrintTrade> _tradeList;
        private Visibility _printNoVisibility;
        private int _printNoSelectedIndex;
        private ObservableCollection<CodeNameListItem> _printNoList;
        private Visibility _errMessageVisibility;
        private string _errMessageText;
        private LoginInfo _loginUser;
        private List<Zenmetra.Models.TradeInfo> _trades;
        private ListColumnsHelper _columnsHelper;

        /// <summary>
        /// Only creates empty collections, the BLL objects and the commands. Trades, login user,
        /// grid and column helper are supplied afterwards by the owner.
        /// </summary>
        public TradePrintViewModel()
        {
            _merchandises = new Dictionary<string, Merchandise>();
            _itemCounts = new Dictionary<string, int>();
            _orderBll = new Zenmetra.BLL.Order();
            _productPosBll = new Zenmetra.BLL.ProductPos();
            _positions = new Hashtable();
            _seenPrintNos = new Dictionary<string, string>();
            _printNoIndex = new Hashtable();
            _orders = new List<Zenmetra.Models.OrderInfo>();
            OrderByChangedCommand = new DelegateCommand(OnOrderByChanged);
            UpdateBnAndPostionCommand = new DelegateCommand(UpdateBnAndPosition);
            PrintPreCommand = new DelegateCommand(PrintPreview);
            PrintCommand = new DelegateCommand(PrintDirect);
        }

        private LoginInfo GetLoginUser()
        {
            return _loginUser;
        }

        public void SetLoginUser(LoginInfo loginUser)
        {
            _loginUser = loginUser;
        }

        private List<Zenmetra.Models.TradeInfo> GetTrades()
        {
            return _trades;
        }

        public void SetTrades(List<Zenmetra.Models.TradeInfo> trades)
        {
            _trades = trades;
        }

        public GridControl Grid { get; set; }

        public ListColumnsHelper GetColumnsHelper()
        {
            return _columnsHelper;
        }

        public void SetColumnsHelper(ListColumnsHelper columnsHelper)
        {
            _columnsHelper = columnsHelper;
        }

        /// <summary>
        /// 0 sorts rows by bill number, 1 by position and 2 by merchandise name. Any other value
        /// makes BuildTradeList leave the grid empty.
        /// </summary>
        public int OrderBySelectedIndex
        {
            get { return _orderBySelectedIndex; }
            set
            {
                if (_orderBySelectedIndex == value)
                    return;
                _orderBySelectedIndex = value;
                RaisePropertyChanged(LookupString(272850));
            }
        }

        public ObservableCollection<PrintTrade> TradeList
        {
            get { return _tradeList; }
            set
            {
                if (ReferenceEquals(_tradeList, value))
                    return;
                _tradeList = value;
                RaisePropertyChanged(LookupString(164018));
            }
        }

        public Visibility PrintNoVisibility
        {
            get { return _printNoVisibility; }
            set
            {
                if (_printNoVisibility == value)
                    return;
                _printNoVisibility = value;
                RaisePropertyChanged(LookupString(272894));
            }
        }

        public int PrintNoSelectedIndex
        {
            get { return _printNoSelectedIndex; }
            set
            {
                if (_printNoSelectedIndex == value)
                    return;
                _printNoSelectedIndex = value;
                RaisePropertyChanged(LookupString(272932));
            }
        }

        public ObservableCollection<CodeNameListItem> PrintNoList
        {
            // When the field is null, a new empty collection is returned each time without being
            // stored, so Print can iterate it safely.
            get { return _printNoList ?? new ObservableCollection<CodeNameListItem>(); }
            set
            {
                if (ReferenceEquals(_printNoList, value))
                    return;
                _printNoList = value;
                RaisePropertyChanged(LookupString(272976));
            }
        }

        public Visibility ErrMessageVisibility
        {
            get { return _errMessageVisibility; }
            set
            {
                if (_errMessageVisibility == value)
                    return;
                _errMessageVisibility = value;
                RaisePropertyChanged(LookupString(273002));
            }
        }

        public string ErrMessageText
        {
            get { return _errMessageText; }
            set
            {
                if (_errMessageText == value)
                    return;
                _errMessageText = value;
                RaisePropertyChanged(LookupString(273046));
            }
        }

        public DelegateCommand OrderByChangedCommand { get; set; }

        public DelegateCommand UpdateBnAndPostionCommand { get; set; }

        public DelegateCommand PrintPreCommand { get; set; }

        public DelegateCommand PrintCommand { get; set; }

        public void Loaded(Window win)
        {
            // Grid must already be set, and RestoreColumns depends on the helper created here.
            SetColumnsHelper(new ListColumnsHelper(Grid, LookupString(273078)));
        }

        public void RestoreColumns()
        {
            // Requires Loaded to have run first, because the helper is null until then.
            GetColumnsHelper().SaveLayout();
        }

        /// <summary>
        /// Reloads positions and orders, sets which header area is visible, applies the per-shop
        /// sort setting, then rebuilds the rows.
        /// </summary>
        public void ReloadPrintState()
        {
            _hasPrintNo = LoadTrades();
            // Set on every reload but only visible when some trade has no print number. Print then
            // uses it as the header text.
            ErrMessageText = LookupString(273106);
            if (_hasPrintNo)
            {
                PrintNoVisibility = Visibility.Visible;
                // When print numbers exist, the first one is selected.
                PrintNoSelectedIndex = 0;
                ErrMessageVisibility = Visibility.Collapsed;
            }
            else
            {
                PrintNoVisibility = Visibility.Collapsed;
                ErrMessageVisibility = Visibility.Visible;
            }

            // Reads the shop's configured sort order for the logged-in user. A non-empty value
            // that matches none of the three strings leaves OrderBySelectedIndex unchanged.
            string orderBy = ConfigAccess.AppConfigHelper.GetConfigValueForShop(LookupString(273168), GetLoginUser());
            if (string.IsNullOrEmpty(orderBy))
                OrderBySelectedIndex = 0;
            else if (orderBy.Equals(LookupString(72452)))
                OrderBySelectedIndex = 0;
            else if (orderBy.Equals(LookupString(72470)))
                OrderBySelectedIndex = 1;
            else if (orderBy.Equals(LookupString(74244)))
                OrderBySelectedIndex = 2;

            // Uses the cached merchandise and _hasPrintNo just filled by LoadTrades.
            BuildTradeList(_hasPrintNo, _merchandises, OrderBySelectedIndex);
        }

        private void OnOrderByChanged()
        {
            // Only re-sorts the data already merged. Nothing is read from the BLL again.
            BuildTradeList(_hasPrintNo, _merchandises, OrderBySelectedIndex);
        }

        private void UpdateBnAndPosition()
        {
            // After the modal dialog is confirmed, positions and orders are reloaded so rows pick
            // up the changed data.
            Zenmetra.BnAndPostion dialog = new Zenmetra.BnAndPostion();
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                _merchandises.Clear();
                // The return value is dropped here, so _hasPrintNo and the header visibility keep
                // their values from the last ReloadPrintState.
                LoadTrades();
                BuildTradeList(_hasPrintNo, _merchandises, OrderBySelectedIndex);
            }
        }

        private void PrintPreview()
        {
            Print(true);
        }

        private void PrintDirect()
        {
            Print(false);
        }

        private void BuildPositionMap(List<Zenmetra.Models.ProductPosInfo> positionList)
        {
            // Rebuilt from scratch on each load. For example, BN A listed twice with positions P1
            // and P2 ends as P1, separator, P2, in list order.
            _positions.Clear();
            if (positionList != null && positionList.Count > 0)
            {
                foreach (Zenmetra.Models.ProductPosInfo position in positionList)
                {
                    if (_positions.ContainsKey(position.BN))
                        _positions[position.BN] = string.Concat(_positions[position.BN], LookupString(190106), position.Pos);
                    else
                        _positions.Add(position.BN, position.Pos);
                }
            }
        }

        /// <summary>
        /// Two passes over the trades. The first decides whether all trades carry print numbers and
        /// numbers them in order. The second fetches each trade's orders and merges every line into
        /// _merchandises through AddAttribute.
        /// </summary>
        private bool LoadTrades()
        {
            List<Zenmetra.Models.ProductPosInfo> positionList = _productPosBll.GetList();
            BuildPositionMap(positionList);
            _merchandises.Clear();
            if (_itemCounts != null)
                _itemCounts.Clear();
            _seenPrintNos.Clear();
            if (_printNoIndex != null)
                _printNoIndex.Clear();
            if (_orders != null)
                _orders.Clear();
            // Starts true. The first trade with an empty print number, or one equal to the
            // resource value, turns it false for good.
            bool hasPrintNo = true;
            // Clears the list first, so the combo shows nothing if the load fails before the list
            // is filled.
            PrintNoList = null;
            try
            {
                if (GetTrades() != null && GetTrades().Count > 0)
                {
                    List<CodeNameListItem> printNoItems = new List<CodeNameListItem>();
                    int printNoCount = 0;
                    foreach (Zenmetra.Models.TradeInfo trade in GetTrades())
                    {
                        if (hasPrintNo && (string.IsNullOrEmpty(trade.PrintNo) || trade.PrintNo.Equals(LookupString(19572))))
                            hasPrintNo = false;

                        // Null print numbers are never indexed, but empty strings are. For trades
                        // with print numbers X, Y, X, X gets 1 and Y gets 2.
                        if (trade.PrintNo != null && !_seenPrintNos.ContainsKey(trade.PrintNo))
                        {
                            if (_printNoIndex == null)
                                _printNoIndex = new Hashtable();
                            _printNoIndex.Add(trade.PrintNo, ++printNoCount);
                            _seenPrintNos.Add(trade.PrintNo, trade.PrintNo);
                            // The display text is built from a resource format using the print
                            // number and its index.
                            printNoItems.Add(new CodeNameListItem(trade.PrintNo, string.Format(LookupString(273216), trade.PrintNo, printNoCount)));
                        }
                    }
                    PrintNoList = new ObservableCollection<CodeNameListItem>(printNoItems);

                    // Runs after the first loop has finished, so hasPrintNo here is final for
                    // every trade, not only those seen so far.
                    foreach (Zenmetra.Models.TradeInfo trade in GetTrades())
                    {
                        // The query text is a resource prefix followed by the trade id. _orders is
                        // replaced on each trade.
                        _orders = _orderBll.GetModelList(LookupString(273258) + trade.TradeId);
                        if (_orders != null && _orders.Count > 0)
                        {
                            foreach (Zenmetra.Models.OrderInfo order in _orders)
                            {
                                // Accumulates the total per item name across all variants. For
                                // example, lines of 2 and 3 for one item give 5.
                                if (_itemCounts.ContainsKey(order.ItemName))
                                    _itemCounts[order.ItemName] = _itemCounts[order.ItemName] + order.DealCount;
                                else
                                    _itemCounts.Add(order.ItemName, order.DealCount);

                                // A null sell code adds nothing to the key, and AddAttribute
                                // receives it as an empty string.
                                string[] keyParts = new string[5];
                                keyParts[0] = order.ItemName;
                                keyParts[1] = LookupString(273282);
                                keyParts[2] = order.StockAttr;
                                keyParts[3] = LookupString(273282);
                                keyParts[4] = order.SellCode ?? "";
                                string key = string.Concat(keyParts);

                                // A merchandise entry is created only the first time its key
                                // appears. AddAttribute may return a new list, so its result is
                                // stored back.
                                if (!_merchandises.ContainsKey(key))
                                {
                                    _currentMerchandise = new Merchandise();
                                    _currentMerchandise.Title = order.ItemName;
                                    _merchandises.Add(key, _currentMerchandise);
                                }
                                // The sell code is passed as billNumber. AddAttribute also uses it
                                // as the key into _positions.
                                _merchandises[key].AttributeList = AddAttribute(key, order.StockAttr, trade.PrintNo, hasPrintNo, trade.BuyerIdent, trade.BuyerRemark, order.DealCount, order.SellCode ?? "");
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure while loading shows a message and drops all merged merchandise. The
                // hasPrintNo value worked out so far is still returned, and _itemCounts may stay
                // partly filled.
                Dialogs.MessageBoxHelper.ShowCaptionMessage(LookupString(273292), LookupString(110746));
                _merchandises.Clear();
            }
            return hasPrintNo;
        }

        /// <summary>
        /// Flattens each attribute of each merchandise into one row, sorts the rows by orderBy, and
        /// fills a single DataTable whose first column is a 1-based row number in sorted order.
        /// </summary>
        private void BuildTradeList(bool showBox, Dictionary<string, Merchandise> merchandises, int orderBy)
        {
            // Both are reset before any early return. With no rows, or an unknown sort index, the
            // grid ends empty and Print finds no table.
            TradeList = null;
            int rowNumber = 0;
            _printData = new DataSet();
            List<PrintTrade> trades = new List<PrintTrade>();
            List<PrintTrade> sortedTrades = new List<PrintTrade>();

            if (merchandises != null && merchandises.Count > 0)
            {
                foreach (KeyValuePair<string, Merchandise> merchandise in merchandises)
                {
                    foreach (MerchandiseAttribute attribute in merchandise.Value.AttributeList)
                    {
                        PrintTrade trade = new PrintTrade();
                        trade.BillNumber = attribute.BillNumber;
                        trade.MerchandisePos = attribute.Position;
                        trade.MerchandiseName = merchandise.Value.Title;
                        // Takes the first non-empty segment of the merchandise key, which is the
                        // item name when it is non-empty, to look up the total in _itemCounts.
                        string itemName = merchandise.Key.Split(new string[] { LookupString(273282) }, StringSplitOptions.RemoveEmptyEntries)[0];
                        trade.AllCount = string.IsNullOrEmpty(itemName) ? 0 : _itemCounts[itemName];
                        trade.MerchandiseAtt = attribute.MerchandiseAtt;
                        trade.Count = attribute.AttCount;
                        // Box text is blanked when print numbers are not in use, both here and in
                        // the table.
                        trade.Box = !showBox ? "" : attribute.BoxNum;
                        trade.Message = attribute.Message;
                        trades.Add(trade);
                    }
                }
            }

            if (trades.Count <= 0)
                return;

            IEnumerable<PrintTrade> ordered = null;
            switch (orderBy)
            {
                case 0:
                    // OrderBy is stable, so rows with equal sort values keep the order in which
                    // they were built.
                    ordered = trades.Select(x => x).OrderBy(x => x.BillNumber);
                    break;
                case 1:
                    ordered = trades.Select(x => x).OrderBy(x => x.MerchandisePos);
                    break;
                case 2:
                    ordered = trades.Select(x => x).OrderBy(x => x.MerchandiseName);
                    break;
            }

            if (ordered == null)
                return;

            // Print finds this table by the same name string.
            DataTable table = new DataTable(LookupString(273322));
            // Nine string columns. GetColumnName covers the eight after the row-number column, in
            // the same order.
            table.Columns.Add(LookupString(36176), typeof(string));
            table.Columns.Add(LookupString(36190), typeof(string));
            table.Columns.Add(LookupString(36198), typeof(string));
            table.Columns.Add(LookupString(36230), typeof(string));
            table.Columns.Add(LookupString(38230), typeof(string));
            table.Columns.Add(LookupString(36264), typeof(string));
            table.Columns.Add(LookupString(38250), typeof(string));
            table.Columns.Add(LookupString(38264), typeof(string));
            table.Columns.Add(LookupString(36296), typeof(string));
            foreach (PrintTrade trade in ordered)
            {
                DataRow row = table.NewRow();
                // The row number is counted in sorted order, not the order in which rows were
                // built.
                row[LookupString(36176)] = ++rowNumber;
                row[LookupString(36190)] = trade.BillNumber;
                row[LookupString(36198)] = trade.MerchandisePos;
                row[LookupString(36230)] = trade.MerchandiseName;
                row[LookupString(38230)] = trade.AllCount;
                row[LookupString(36264)] = trade.MerchandiseAtt;
                row[LookupString(38250)] = trade.Count;
                if (!showBox)
                    row[LookupString(38264)] = "";
                else
                    row[LookupString(38264)] = trade.Box;
                row[LookupString(36296)] = trade.Message;
                table.Rows.Add(row);
            }
            _printData.Tables.Add(table);
            sortedTrades.AddRange(ordered);
            // The grid gets the same sorted sequence that filled the print table, so rows on
            // screen and on paper match.
            TradeList = new ObservableCollection<PrintTrade>(sortedTrades);
        }

        /// <summary>
        /// Finds the entry in the merchandise's list with the same attribute text, then adds
        /// dealCount to it, updates its box text and remark and refreshes its position. If none
        /// matches, a new entry is added. Returns the list, which may be newly created, for the
        /// caller to store.
        /// </summary>
        private List<MerchandiseAttribute> AddAttribute(string key, string attributeText, string printNo, bool hasPrintNo, string buyerIdent, string buyerRemark, int dealCount, string billNumber)
        {
            _currentMerchandise = _merchandises[key];
            List<MerchandiseAttribute> attributes = _currentMerchandise.AttributeList;
            bool found = false;
            int index = 0;
            // A remark that is only whitespace is ignored.
            bool hasRemark = buyerRemark != null && buyerRemark.Trim().Length > 0;

            if (attributes != null && attributes.Count > 0)
            {
                foreach (MerchandiseAttribute item in attributes)
                {
                    // Since the dictionary key already includes the attribute text, a match here
                    // is the entry made by an earlier order line with the same key.
                    if (item.MerchandiseAtt.Equals(attributeText))
                    {
                        found = true;
                        _currentAttribute = item;
                        break;
                    }
                    index++;
                }

                if (found)
                {
                    _currentMerchandise.Count = _currentMerchandise.Count + dealCount;
                    attributes[index].AttCount += dealCount;
                    attributes[index].BillNumber = billNumber;
                    // The Hashtable indexer gives null for an unknown sell code, so the position
                    // then becomes empty.
                    attributes[index].Position = _positions[billNumber] == null ? "" : _positions[billNumber].ToString();
                    // Box text is a list of segments joined by a separator. Each segment holds a
                    // prefix, the batch index, a marker and a count.
                    if (hasPrintNo)
                    {
                        string[] boxes = attributes[index].BoxNum.Split(new string[] { LookupString(190106) }, StringSplitOptions.None);
                        bool boxFound = false;
                        if (boxes.Length > 0)
                        {
                            for (int j = 0; j < boxes.Length; j++)
                            {
                                // A segment belongs to this batch when it contains the whole batch
                                // index followed by the marker. Its count is the part after the second
                                // split and is rebuilt with the added quantity. For example, batch
                                // 2 holding 3, plus a line of 2, becomes batch 2 holding 5.
                                if (IsBatchSegment(boxes[j], string.Concat(GetPrintNoIndex(printNo), LookupString(273352))))
                                {
                                    boxFound = true;
                                    // Takes the text after the second separator string as the
                                    // count. If it is not a number, the exception reaches the
                                    // catch in LoadTrades.
                                    int boxCount = Convert.ToInt32(boxes[j].Split(new string[] { LookupString(19002) }, StringSplitOptions.None)[1]);
                                    // Each matching segment is rebuilt with the larger count. The
                                    // other segments stay as they were.
                                    boxes[j] = string.Concat(new object[] { LookupString(264178), GetPrintNoIndex(printNo), LookupString(273352), boxCount + dealCount });
                                }
                            }

                            if (!boxFound)
                            {
                                // No segment exists yet for this batch, so a new one with this
                                // line's quantity is added to the end.
                                attributes[index].BoxNum = string.Concat(new object[] { attributes[index].BoxNum, LookupString(273360), GetPrintNoIndex(printNo), LookupString(273352), dealCount });
                                if (hasRemark)
                                    _currentAttribute.Message = string.Concat(new string[] { _currentAttribute.Message, LookupString(190106), buyerIdent, LookupString(82836), buyerRemark });
                            }
                            else
                            {
                                // Joins the segments again in their original order, including the
                                // one just updated.
                                attributes[index].BoxNum = "";
                                attributes[index].BoxNum += boxes[0];
                                for (int j = 1; j < boxes.Length; j++)
                                    attributes[index].BoxNum = string.Concat(attributes[index].BoxNum, LookupString(190106), boxes[j]);
                                if (hasRemark)
                                    _currentAttribute.Message = string.Concat(new string[] { _currentAttribute.Message, LookupString(190106), buyerIdent, LookupString(82836), buyerRemark });
                            }
                        }
                        else
                        {
                            attributes[index].BoxNum = string.Concat(new object[] { LookupString(264178), GetPrintNoIndex(printNo), LookupString(273352), dealCount });
                            if (hasRemark)
                                _currentAttribute.Message = string.Concat(buyerIdent, LookupString(82836), buyerRemark);
                        }
                    }
                    else
                    {
                        // Without print numbers only the remark is added. Quantities are already
                        // counted above.
                        if (hasRemark)
                            _currentAttribute.Message = string.Concat(new string[] { _currentAttribute.Message, LookupString(190106), buyerIdent, LookupString(82836), buyerRemark });
                    }
                }
                else
                {
                    // A new attribute text for this merchandise gets its own entry, starting with
                    // this line's quantity and its first batch segment.
                    _currentAttribute = new MerchandiseAttribute();
                    _currentAttribute.MerchandiseAtt = attributeText;
                    _currentAttribute.AttCount += dealCount;
                    _currentAttribute.BillNumber = billNumber;
                    _currentAttribute.Position = _positions[billNumber] == null ? "" : _positions[billNumber].ToString();
                    if (hasPrintNo)
                        _currentAttribute.BoxNum = string.Concat(new object[] { LookupString(264178), GetPrintNoIndex(printNo), LookupString(273352), dealCount });
                    _currentMerchandise.Count = _currentMerchandise.Count + dealCount;
                    if (hasRemark)
                        _currentAttribute.Message = string.Concat(buyerIdent, LookupString(82836), buyerRemark);
                    attributes.Add(_currentAttribute);
                }
            }
            else
            {
                // The first line for a merchandise creates its list. The caller stores the
                // returned list on the entry.
                attributes = new List<MerchandiseAttribute>();
                _currentAttribute = new MerchandiseAttribute();
                _currentAttribute.MerchandiseAtt = attributeText;
                if (hasPrintNo)
                    _currentAttribute.BoxNum = string.Concat(new object[] { LookupString(264178), GetPrintNoIndex(printNo), LookupString(273352), dealCount });
                _currentAttribute.AttCount += dealCount;
                _currentMerchandise.Count = _currentMerchandise.Count + dealCount;
                _currentAttribute.BillNumber = billNumber;
                _currentAttribute.Position = _positions[billNumber] == null ? "" : _positions[billNumber].ToString();
                if (hasRemark)
                    _currentAttribute.Message = string.Concat(buyerIdent, LookupString(82836), buyerRemark);
                attributes.Add(_currentAttribute);
            }
            return attributes;
        }

        private string GetPrintNoIndex(string printNo)
        {
            // Returns an empty string for a print number with no index. It is only called when
            // hasPrintNo is true, so the print number is set and was indexed by LoadTrades.
            return _printNoIndex[printNo] == null ? "" : _printNoIndex[printNo].ToString();
        }

        /// <summary>
        /// Looks for token at the start of segment or right after a non-digit, so the index is
        /// matched whole. For example, with a marker M, the token 2M does not match the 2M inside
        /// 12M, because a digit comes before it.
        /// </summary>
        private static bool IsBatchSegment(string segment, string token)
        {
            int pos = segment.IndexOf(token, StringComparison.Ordinal);
            while (pos >= 0)
            {
                if (pos == 0 || !char.IsDigit(segment[pos - 1]))
                    return true;
                // Searching again from pos + 1 also checks occurrences that overlap the one just
                // rejected.
                pos = segment.IndexOf(token, pos + 1, StringComparison.Ordinal);
            }
            return false;
        }

        private void Print(bool isPreview)
        {
            // With no built table, or a table with no rows, nothing happens.
            bool hasRows = _printData != null
                && _printData.Tables[LookupString(273322)] != null
                && _printData.Tables[LookupString(273322)].Rows.Count != 0;
            if (!hasRows)
                return;

            // If this check fails, a message is shown and nothing is printed.
            if (!PrintTools.PrintCheckHelper.ValidateTradeGroups(1, null))
            {
                Dialogs.MessageBoxHelper.ShowMessage(LookupString(273368));
                return;
            }

            // The header text is the error message when that is showing. Otherwise it is every
            // print number's display name, joined with a separator in list order.
            string printNoText = "";
            if (ErrMessageVisibility == Visibility.Visible)
            {
                printNoText = ErrMessageText;
            }
            else if (PrintNoVisibility == Visibility.Visible)
            {
                foreach (CodeNameListItem item in PrintNoList)
                {
                    if (printNoText.Length > 0)
                        printNoText = printNoText + LookupString(273406);
                    printNoText = printNoText + item.Name;
                }
            }

            List<string> hiddenColumns = new List<string>();
            // Grid column i is mapped to table column i + 1. The grid must therefore have at most
            // eight columns, in the table's order after the row number.
            for (int i = 0; i < Grid.Columns.Count; i++)
            {
                if (!Grid.Columns[i].Visible)
                    hiddenColumns.Add(GetColumnName(i));
            }

            // Opens modally. isPreview chooses preview or direct printing, and hidden grid columns
            // are passed along by their table names.
            Zenmetra.PickingPrint printWindow = new Zenmetra.PickingPrint(isPreview, _printData, printNoText, hiddenColumns, GetLoginUser());
            printWindow.ShowDialog();
        }

        private string GetColumnName(int index)
        {
            // These ids must match the ones used as column names in BuildTradeList, or the
            // hidden-column names will not match the table.
            string[] names = new string[8];
            names[0] = LookupString(36190);
            names[1] = LookupString(36198);
            names[2] = LookupString(36230);
            names[3] = LookupString(38230);
            names[4] = LookupString(36264);
            names[5] = LookupString(38250);
            names[6] = LookupString(38264);
            names[7] = LookupString(36296);
            return names[index];
        }

        private static string LookupString(int id)
        {
            // Every displayed string, property name, key separator and column name comes from this
            // lookup by numeric id. An id used in several places must stay the same in all of
            // them.
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
