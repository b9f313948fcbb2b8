/*
 * Collects the inputs of an order search dialog and, when the dialog is confirmed, turns them into
 * a string of SQL conditions on order columns. The constructor seeds every choice list with a
 * neutral first entry: a flag item valued 900, a blank comparison operator, and an "all" region
 * with RegionId -1. GetFilter skips any input still holding its neutral value. SaveCommandExecute
 * builds the filter, keeps it in _statusText (read back through GetStatusText), runs the base save
 * and then sets DialogResult. The IDataErrorInfo members report invalid dates and negative amounts
 * to bound controls.
 */
namespace OrderManagement
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using MySql.Data.MySqlClient;
    using RegionLookup;
    using Zenmetra.Models;
    using Zenmetra.ViewModels;


    /// <summary>
    /// View model for the order search dialog; each input property raises a change notification
    /// only when its value actually changes, and IDataErrorInfo supplies per-property validation
    /// messages.
    /// </summary>
    class OrderEditViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Fills the choice lists and sets defaults. RegionBingding must exist before InitRegions
        /// runs, because InitRegions writes into its States list.
        /// </summary>
        public OrderEditViewModel()
        {
            FlagInfo = ComboBoxSources.ItemSourceFactory.FlagItems();
            // Puts a blank flag item valued 900 at the top; with SellerFlag set to 900 it starts
            // selected, and GetFilter treats 900 as "no flag condition".
            FlagInfo.Insert(0, new ImageComboBoxItem("", 900, ""));
            SellerFlag = 900;
            ComparisonOperatorsMoney = new ObservableCollection<ValueTextItem>();
            // The blank operator comes first, so neither amount adds a condition until the user
            // picks an operator.
            foreach (string op in new[] { "", ">", ">=", "=", "<=", "<" })
            {
                ComparisonOperatorsMoney.Add(new ValueTextItem(op, op));
            }
            // Both amount comparisons default to the same blank item from this one shared list.
            SelectedOperatorMoney = ComparisonOperatorsMoney[0];
            SelectedOperatorPostFee = ComparisonOperatorsMoney[0];
            // The chained assignment gives all three properties the same instant, so the date
            // pickers are capped at the moment the dialog was opened.
            ToDate = ToDateMaxValue = FromDateMaxValue = DateTime.Now;
            // AddMonths clamps to the last valid day, so if ToDate falls on the 31st and the
            // previous month has 30 days, FromDate lands on the 30th.
            FromDate = ToDate.AddMonths(-1);
            RegionBingding = new RegionBindingViewModel();
            InitRegions();
        }


        /// <summary>
        /// Flag choices from the shared factory, plus the placeholder item inserted in the
        /// constructor.
        /// </summary>
        private ObservableCollection<ImageComboBoxItem> _flagInfo;
        public ObservableCollection<ImageComboBoxItem> FlagInfo
        {
            get
            {
                return _flagInfo;
            }
            set
            {
                if (_flagInfo != value)
                {
                    _flagInfo = value;
                    RaisePropertyChanged("FlagInfo");
                }
            }
        }


        /// <summary>
        /// Start of the search range; GetFilter uses only its date part, from midnight on.
        /// </summary>
        private DateTime _fromDate;
        public DateTime FromDate
        {
            get
            {
                return _fromDate;
            }
            set
            { 
                if (_fromDate != value)
                {
                    _fromDate = value;  
                    RaisePropertyChanged("FromDate");   
                }
            }
        }


        /// <summary>
        /// End of the search range; GetFilter widens it to 23:59:59 on the same day, so the whole
        /// day is included.
        /// </summary>
        private DateTime _toDate;
        public DateTime ToDate
        {
            get
            {
                return _toDate;
            }
            set
            {
                if (_toDate != value)
                {
                    _toDate = value;
                    RaisePropertyChanged("ToDate");
                }
            }
        }





        /// <summary>
        /// 开始日期的可选择的最大范围
        /// </summary>
        private DateTime _fromDateMaxValue;
        public DateTime FromDateMaxValue
        {
            get
            {
                return _fromDateMaxValue;
            }
            set
            {
                if (_fromDateMaxValue != value)
                {
                    _fromDateMaxValue = value;
                    RaisePropertyChanged("FromDateMaxValue");
                }
            }
        }
        /// <summary>
        /// 结束日期的可选择的最大范围
        /// </summary>
        private DateTime _toDateMaxValue;
        public DateTime ToDateMaxValue
        {
            get
            {
                return _toDateMaxValue;
            }
            set
            {
                if (_toDateMaxValue != value)
                {
                    _toDateMaxValue = value;
                    RaisePropertyChanged("ToDateMaxValue");
                }
            }
        }


        /// <summary>
        /// Matched exactly against the GoodsTitle column when it is not empty.
        /// </summary>
        private string _goodsTitle;
        public string GoodsTitle
        {
            get
            {
                return _goodsTitle;
            }
            set
            {
                if (_goodsTitle != value)
                {
                    _goodsTitle = value;
                    RaisePropertyChanged("GoodsTitle");
                }
            }
        }
        /// <summary>
        /// Written against the SellerRemark column, not a column of the same name.
        /// </summary>
        private string _sellerMemo;
        public string SellerMemo
        {
            get
            {
                return _sellerMemo;
            }
            set
            {
                if (_sellerMemo != value)
                {
                    _sellerMemo = value;
                    RaisePropertyChanged("SellerMemo");
                }
            }
        }

        /// <summary>
        /// Written against the BuyerRemark column.
        /// </summary>
        private string _buyerMemo;
        public string BuyerMemo
        {
            get
            {
                return _buyerMemo;
            }
            set
            {
                if (_buyerMemo != value)
                {
                    _buyerMemo = value;
                    RaisePropertyChanged("BuyerMemo");
                }
            }
        }

        /// <summary>
        /// Flag value to filter on; 900 (the placeholder) and any value of 0 or below add no
        /// condition.
        /// </summary>
        private int _sellerFlag;

        public int SellerFlag
        {
            get { return _sellerFlag; }
            set
            {
                if (_sellerFlag != value)
                {
                    _sellerFlag = value;
                    RaisePropertyChanged("SellerFlag");
                }
            }
        }


        /// <summary>
        /// Shared by both amount comparisons; ItemValue and ItemText are the same operator text.
        /// </summary>
        private ObservableCollection<ValueTextItem> _comparisonOperatorsMoney;
        public ObservableCollection<ValueTextItem> ComparisonOperatorsMoney
        {
            get
            {
                return _comparisonOperatorsMoney;
            }
            set
            {
                if (_comparisonOperatorsMoney != value)
                {
                    _comparisonOperatorsMoney = value;
                    RaisePropertyChanged("ComparisonOperatorsMoney");
                }
            }
        }


        /// <summary>
        /// Compared against TotalCash in GetFilter. It must not be null once the dialog is confirmed.
        /// </summary>
        private ValueTextItem _selectedOperatorMoney;
        public ValueTextItem SelectedOperatorMoney
        {
            get
            {
                return _selectedOperatorMoney;
            }
            set
            {
                if (_selectedOperatorMoney != value)
                {
                    _selectedOperatorMoney = value;
                    RaisePropertyChanged("SelectedOperatorMoney");
                }
            }
        }

        /// <summary>
        /// Compared against PostFee in GetFilter. It must not be null once the dialog is
        /// confirmed.
        /// </summary>
        private ValueTextItem _selectedOperatorPostFee;
        public ValueTextItem SelectedOperatorPostFee
        {
            get
            {
                return _selectedOperatorPostFee;
            }
            set
            {
                if (_selectedOperatorPostFee != value)
                {
                    _selectedOperatorPostFee = value;
                    RaisePropertyChanged("SelectedOperatorPostFee");
                }
            }
        }

        /// <summary>
        /// Amount compared against TotalCash with SelectedOperatorMoney; the indexer flags values
        /// below 0.
        /// </summary>
        private double _totolMoney;
        public double TotolMoney
        {
            get
            {
                return _totolMoney;
            }
            set
            {
                if (_totolMoney != value)
                {
                    _totolMoney = value;
                    RaisePropertyChanged("TotolMoney");
                }
            }
        }

        /// <summary>
        /// Amount compared against PostFee with SelectedOperatorPostFee; the indexer flags values
        /// below 0.
        /// </summary>
        private double _totalPostFee;
        public double TotalPostFee
        {
            get
            {
                return _totalPostFee;
            }
            set
            {
                if (_totalPostFee != value)
                {
                    _totalPostFee = value;
                    RaisePropertyChanged("TotalPostFee");
                }
            }

        }
        /// <summary>
        /// Written against the BuyerIdent column.
        /// </summary>
        private string _buyerNick;
        //买家昵称
        public string BuyerNick
        {
            get
            {
                return _buyerNick;
            }
            set
            {
                if (_buyerNick != value)
                {
                    _buyerNick = value;
                    RaisePropertyChanged("BuyerNick");
                }
            }
        }

        private string _receiverState;
        public string ReceiverState
        {
            get
            {
                return _receiverState;
            }
            set
            {
                if (_receiverState != value)
                {
                    _receiverState = value;
                    RaisePropertyChanged("ReceiverState");
                }
            }
        }

        private string _receiverCity;
        public string ReceiverCity
        {
            get
            {
                return _receiverCity;
            }
            set
            {
                if (_receiverCity != value)
                {
                    _receiverCity = value;
                    RaisePropertyChanged("ReceiverCity");
                }
            }
        }

        private string _receiverDistrict;
        public string ReceiverDistrict
        {
            get
            {
                return _receiverDistrict;
            }
            set
            {
                if (_receiverDistrict != value)
                {
                    _receiverDistrict = value;
                    RaisePropertyChanged("ReceiverDistrict");
                }
            }
        }

        private string _receiverAddress; 
        public string ReceiverAddress
        {
            get
            {
                return _receiverAddress;
            }
            set
            {
                if (_receiverAddress != value)
                {
                    _receiverAddress = value;
                    RaisePropertyChanged("ReceiverAddress");
                }
            }
        }
        private string _receiverMobile;
        public string ReceiverMobile
        {
            get
            {
                return _receiverMobile;
            }
            set
            {
                if (_receiverMobile != value)
                {
                    _receiverMobile = value;
                    RaisePropertyChanged("ReceiverMobile");
                }
            }
        }

        private string _receiverName;
        //收件人
        public string ReceiverName
        {
            get
            {
                return _receiverName;
            }
            set
            {
                if (_receiverName != value)
                {
                    _receiverName = value;
                    RaisePropertyChanged("ReceiverName");
                }
            }
        }

        private string _receiverPhone;
        public string ReceiverPhone
        {
            get
            {
                return _receiverPhone;
            }
            set
            {
                if (_receiverPhone != value)
                {
                    _receiverPhone = value;
                    RaisePropertyChanged("ReceiverPhone");
                }
            }
        }
         



        /// <summary>
        /// Matched exactly against the TradeNo column.
        /// </summary>
        private string _tradeNo;
        public string TradeNo
        {
            get
            {
                return _tradeNo;
            }
            set
            {
                if (_tradeNo != value)
                {
                    _tradeNo = value;
                    RaisePropertyChanged("TradeNo");
                }
            }
        }

        /// <summary>
        /// Matched exactly against the DlyBillNo column.
        /// </summary>
        private string _dlyBillNo;
        public string DlyBillNo
        {
            get
            {
                return _dlyBillNo;
            }
            set
            {
                if (_dlyBillNo != value)
                {
                    _dlyBillNo = value;
                    RaisePropertyChanged("DlyBillNo");
                }
            }
        }

        /// <summary>
        /// Holds the state, city and district lists and their selections; GetFilter takes the
        /// region conditions from these selections.
        /// </summary>
        private RegionBindingViewModel _regionBingding;
        public RegionBindingViewModel RegionBingding
        {
            get
            {
                return _regionBingding;
            }
            set
            {
                if (_regionBingding != value)
                {
                    _regionBingding = value;
                    RaisePropertyChanged("RegionBingding");
                }
            }
        }


        /// <summary>
        /// Filter string built by the last confirmed save; it stays null until SaveCommandExecute
        /// has run.
        /// </summary>
        private string _statusText;
        public string GetStatusText()
        {
            return _statusText;
        }

        private void SetStatusText(string value)
        {
            _statusText = value;
        }


        /// <summary>
        /// Loads the default state list and puts an "all" entry first. Its RegionId of -1 fails
        /// GetFilter's RegionId &gt; 0 test, so having it selected adds no state condition. Its
        /// display name comes from the resource lookup.
        /// </summary>
        private void InitRegions()
        {
            RegionInfo all = new RegionInfo();
            all.Name = Resources2.ResourceLookup.GetString2(141898);
            all.ParentId = -1;
            all.RegionId = -1;
            all.Type = 0;
            all.ZipCode = "";
            // The list is replaced first and the entry inserted afterwards; the other order would
            // lose the "all" entry when States is reassigned.
            RegionBingding.States = RegionResolver.GetDefaultRegions();
            RegionBingding.States.Insert(0, all);
            RegionBingding.SelectState(all);
        }


        /// <summary>
        /// The filter is stored before the base save runs and before DialogResult is set, so it is
        /// already available when the dialog closes.
        /// </summary>
        protected override void SaveCommandExecute(Window obj)
        {
            SetStatusText(GetFilter());
            base.SaveCommandExecute(obj);
            obj.DialogResult = true;
        }


        /// <summary>
        /// MySqlHelper.EscapeString escapes quote and backslash characters so the value can sit
        /// between the single quotes that GetFilter puts around it.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return MySqlHelper.EscapeString(value);
        }


        /// <summary>
        /// Builds the filter from the current inputs. Null or empty text fields add nothing. Text
        /// fields must match exactly (=), so partial text finds no rows.
        /// </summary>
        private string GetFilter()
        {

            StringBuilder sb = new StringBuilder();
            // Example: a FromDate of 10:30 on some day becomes 00:00:00 that day, and any ToDate
            // time becomes 23:59:59 on its day, so both end days are fully covered.
            DateTime from = FromDate.Date, to = new DateTime(ToDate.Year, ToDate.Month, ToDate.Day, 23, 59, 59);
            // The date condition is always written, so the result is never empty and its first
            // part begins with AND like every other part.
            sb.Append(" AND CreateTime >= '"+from.ToString("yyyy-MM-dd HH:mm:ss") +"' AND CreateTime <= '"+ to.ToString("yyyy-MM-dd HH:mm:ss") +"' ");
            if (!string.IsNullOrEmpty(this.GoodsTitle))
            {
                sb.Append(" AND GoodsTitle = '" + EscapeSql(GoodsTitle) + "' ");
            }
            if (!string.IsNullOrEmpty(this.BuyerMemo))
            {
                sb.Append(" AND BuyerRemark = '" + EscapeSql(BuyerMemo) + "' ");

            }
            // The operator text from ItemValue is written straight into the SQL, followed by the
            // amount with no space, so ">=" and 100 give " AND TotalCash >=100". Negative amounts add
            // no condition, which matches the validation message for them.
            if (!string.IsNullOrEmpty(SelectedOperatorMoney.ItemValue.ToString()) && TotolMoney >= 0)
            {
                sb.Append(" AND TotalCash ").Append(SelectedOperatorMoney.ItemValue).Append(TotolMoney);
            }


            //与总运费比较
            if (!string.IsNullOrEmpty(SelectedOperatorPostFee.ItemValue.ToString()) && TotalPostFee >= 0)
            {
                sb.Append(" AND PostFee ").Append(SelectedOperatorPostFee.ItemValue).Append(TotalPostFee);
            }


            // Example: SellerFlag 3 adds " AND SellerFlag = 3"; 0, negative values and the
            // placeholder 900 add nothing.
            if (this.SellerFlag > 0 && this.SellerFlag != 900)
            {
                sb.AppendFormat(" AND SellerFlag = "+this.SellerFlag);
            }

            if (!string.IsNullOrEmpty(this.SellerMemo))
            {
                sb.Append(" AND SellerRemark = '" + EscapeSql(SellerMemo) + "' ");
            }
            if (!string.IsNullOrEmpty(this.BuyerNick))
            {
                sb.Append(" AND BuyerIdent = '" + EscapeSql(BuyerNick) + "' ");
            }
            if (!string.IsNullOrEmpty(this.ReceiverName))
            {
                sb.Append(" AND ReceiverName = '" + EscapeSql(ReceiverName) + "' ");
            }
            if (!string.IsNullOrEmpty(this.TradeNo))
            {
                sb.Append(" AND TradeNo = '" + EscapeSql(TradeNo) + "' ");
            }
            if (!string.IsNullOrEmpty(this.DlyBillNo))
            {
                sb.Append(" AND DlyBillNo = '" + EscapeSql(DlyBillNo) + "' ");
            }
            // Each region level is tested on its own; a null selection or an "all" entry with
            // RegionId -1 adds no condition for that level.
            if (RegionBingding.SelectedState != null && RegionBingding.SelectedState.RegionId > 0)
            {
                // The state name is passed through RegionResolver.TranslateRegionCode before it is
                // written, while city and district use the selected Name directly.
                sb.Append(" AND ReceiverState = '" + RegionResolver.TranslateRegionCode(this.RegionBingding.SelectedState.Name) + "' ");
            }
            if (RegionBingding.SelectedCity != null && RegionBingding.SelectedCity.RegionId > 0)
            {
                sb.Append(" AND ReceiverCity = '" + this.RegionBingding.SelectedCity.Name + "' ");
            }
            if (RegionBingding.SelectedDistrict != null && RegionBingding.SelectedDistrict.RegionId > 0)
            {
                sb.Append(" AND ReceiverDistrict = '" + this.RegionBingding.SelectedDistrict.Name + "' ");
            }
            // Mobile, phone and address, like the other text fields, are escaped and matched
            // exactly.
            if (!string.IsNullOrEmpty(this.ReceiverMobile))//收件人手机
            {
                sb.Append(" AND ReceiverMobile = '" + EscapeSql(ReceiverMobile) + "' ");

            }

            if (!string.IsNullOrEmpty(this.ReceiverPhone))
            {
                sb.Append(" AND ReceiverPhone = '" + EscapeSql(ReceiverPhone) + "' ");
            }

            if(!string.IsNullOrEmpty(this.ReceiverAddress))
            {
                sb.Append(" AND ReceiverAddress = '" + EscapeSql(ReceiverAddress) + "' ");
            }
            // Parts are appended in a fixed order: date, text, amounts, flag, then region and
            // contact fields.
            return sb.ToString();
        }

         

        /// <summary>
        /// Null means the object as a whole reports no error; all checks happen per property in the
        /// indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Binding asks with a property name and gets a message, or null when the value is valid.
        /// Names not listed in the switch always return null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {

                string result = null;
                string name = columnName;
                switch (name)
                {
                    // FromDate and ToDate share the same check, so whichever picker is being
                    // validated reports a reversed range; equal dates pass. The message says the
                    // start date should be earlier than the end date.
                    case "FromDate":
                        if (this.FromDate > this.ToDate)
                        {
                            result = "开始日期应小于结束日期";
                        }
                        break;
                    case "ToDate":
                        if (this.FromDate > this.ToDate)
                        {
                            result = "开始日期应小于结束日期";
                        }
                        break;
                    // The message says comparing numbers below 0 is not allowed; GetFilter skips
                    // such amounts in the same way.
                    case "TotalPostFee":
                        if (this.TotalPostFee < 0)
                        {
                            result = "不允许比较小于0的数字";
                        }
                        break;
                    // The case key must match the property name exactly as it is spelled, or this
                    // check never runs.
                    case "TotolMoney":
                        if (this.TotolMoney < 0)
                        {
                            result = "不允许比较小于0的数字";
                        }
                        break;
                }



                return result;
            }
        }
    }
}
