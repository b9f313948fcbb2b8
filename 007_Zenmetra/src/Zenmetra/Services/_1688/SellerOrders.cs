/*
 * Plain data holders for a seller-side order. SellerOrder groups a BaseInfo, a NativeLogistics,
 * lists of ProductItem and TradeTerm, untyped extra attributes and an OrderRateInfo, and
 * SellerOrderResult wraps one SellerOrder under result. SellerOrders carries only the baseInfo,
 * productItems and tradeTerms parts of that shape. Each class is private fields behind get/set
 * properties with no checks, so any value, including null or a negative number, is stored and
 * returned exactly as given.
 */
using System.Collections.Generic;

namespace Zenmetra.Services._1688 {
    /// <summary>
    /// One line of an order. The money-like values (itemAmount, price, refund, entryDiscount) are
    /// doubles, so sums of them carry binary rounding: for example 0.1 + 0.2 yields
    /// 0.30000000000000004, not 0.3.
    /// </summary>
    public class ProductItem {
        private string _cargoNumber;
        
        /// <summary>
        /// Kept apart from price and quantity. Nothing here derives or checks it, so a price of 2.5
        /// with quantity 4 does not force itemAmount to 10.
        /// </summary>
        private double _itemAmount;
        
        private string _name;
        
        private double _price;
        
        private long _productID;
        
        /// <summary>
        /// Declared with the fully qualified List name, which is the same type as the short List
        /// imported above.
        /// </summary>
        private System.Collections.Generic.List<string> _productImgUrl;
        
        private string _productSnapshotUrl;
        
        private int _quantity;
        
        private double _refund;
        
        /// <summary>
        /// skuID, subItemID and specId are stored independently, and nothing keeps them consistent
        /// with each other or with skuInfos.
        /// </summary>
        private long _skuID;
        
        private string _status;
        
        private long _subItemID;
        
        private string _type;
        
        private string _unit;
        
        /// <summary>
        /// Elements are typed only as object, so a reader must check or cast each element before
        /// using it.
        /// </summary>
        private System.Collections.Generic.List<object> _guaranteesTerms;
        
        /// <summary>
        /// Held separately from cargoNumber, and neither value is copied into the other.
        /// </summary>
        private string _productCargoNumber;
        
        private System.Collections.Generic.List<SkuInfo> _skuInfos;
        
        private double _entryDiscount;
        
        private string _specId;
        
        public string cargoNumber {
            get {
                return this._cargoNumber;
            }
            set {
                this._cargoNumber = value;
            }
        }
        
        public double itemAmount {
            get {
                return this._itemAmount;
            }
            set {
                this._itemAmount = value;
            }
        }
        
        public string name {
            get {
                return this._name;
            }
            set {
                this._name = value;
            }
        }
        
        public double price {
            get {
                return this._price;
            }
            set {
                this._price = value;
            }
        }
        
        public long productID {
            get {
                return this._productID;
            }
            set {
                this._productID = value;
            }
        }
        
        /// <summary>
        /// The getter returns the stored list itself, so adding to the returned list changes this
        /// item. The setter keeps the caller's reference, not a copy, so later edits through either
        /// reference are seen by both.
        /// </summary>
        public System.Collections.Generic.List<string> productImgUrl {
            get {
                return this._productImgUrl;
            }
            set {
                this._productImgUrl = value;
            }
        }
        
        public string productSnapshotUrl {
            get {
                return this._productSnapshotUrl;
            }
            set {
                this._productSnapshotUrl = value;
            }
        }
        
        public int quantity {
            get {
                return this._quantity;
            }
            set {
                this._quantity = value;
            }
        }
        
        public double refund {
            get {
                return this._refund;
            }
            set {
                this._refund = value;
            }
        }
        
        public long skuID {
            get {
                return this._skuID;
            }
            set {
                this._skuID = value;
            }
        }
        
        public string status {
            get {
                return this._status;
            }
            set {
                this._status = value;
            }
        }
        
        public long subItemID {
            get {
                return this._subItemID;
            }
            set {
                this._subItemID = value;
            }
        }
        
        public string type {
            get {
                return this._type;
            }
            set {
                this._type = value;
            }
        }
        
        public string unit {
            get {
                return this._unit;
            }
            set {
                this._unit = value;
            }
        }
        
        public System.Collections.Generic.List<object> guaranteesTerms {
            get {
                return this._guaranteesTerms;
            }
            set {
                this._guaranteesTerms = value;
            }
        }
        
        public string productCargoNumber {
            get {
                return this._productCargoNumber;
            }
            set {
                this._productCargoNumber = value;
            }
        }
        
        /// <summary>
        /// Null until assigned. Iterating it on a fresh item throws a NullReferenceException.
        /// </summary>
        public List<SkuInfo> skuInfos {
            get {
                return this._skuInfos;
            }
            set {
                this._skuInfos = value;
            }
        }
        
        public double entryDiscount {
            get {
                return this._entryDiscount;
            }
            set {
                this._entryDiscount = value;
            }
        }
        
        public string specId {
            get {
                return this._specId;
            }
            set {
                this._specId = value;
            }
        }
        
        /// <summary>
        /// Sets nothing. Numbers start at 0 and strings and lists at null, so an unset quantity
        /// reads the same as an explicit 0.
        /// </summary>
        public ProductItem() {
        }
    }
    
    /// <summary>
    /// One payment stage of an order, identified by phase, with its amount in phasAmount.
    /// </summary>
    public class TradeTerm {
        private string _payStatus;
        
        private string _payWay;
        
        private double _phasAmount;
        
        private long _phase;
        
        /// <summary>
        /// A plain string that is never parsed here, so its format is whatever was assigned.
        /// </summary>
        private string _payTime;
        
        public string payStatus {
            get {
                return this._payStatus;
            }
            set {
                this._payStatus = value;
            }
        }
        
        public string payWay {
            get {
                return this._payWay;
            }
            set {
                this._payWay = value;
            }
        }
        
        public double phasAmount {
            get {
                return this._phasAmount;
            }
            set {
                this._phasAmount = value;
            }
        }
        
        public long phase {
            get {
                return this._phase;
            }
            set {
                this._phase = value;
            }
        }
        
        public string payTime {
            get {
                return this._payTime;
            }
            set {
                this._payTime = value;
            }
        }
        
        public TradeTerm() {
        }
    }
    
    /// <summary>
    /// The two statuses are bare ints with no defined range. A new instance reports 0 for both,
    /// which cannot be told apart from a status set to 0.
    /// </summary>
    public class OrderRateInfo {
        private int _buyerRateStatus;
        
        private int _sellerRateStatus;
        
        public int buyerRateStatus {
            get {
                return this._buyerRateStatus;
            }
            set {
                this._buyerRateStatus = value;
            }
        }
        
        public int sellerRateStatus {
            get {
                return this._sellerRateStatus;
            }
            set {
                this._sellerRateStatus = value;
            }
        }
        
        public OrderRateInfo() {
        }
    }
    
    /// <summary>
    /// Each member is an independent reference. Nothing ties tradeTerms amounts to the productItems
    /// totals or checks either against baseInfo.
    /// </summary>
    public class SellerOrder {
        private BaseInfo _baseInfo;
        
        private NativeLogistics _nativeLogistics;
        
        private List<ProductItem> _productItems;
        
        private List<TradeTerm> _tradeTerms;
        
        /// <summary>
        /// Untyped like guaranteesTerms, and null until assigned.
        /// </summary>
        private List<object> _extAttributes;
        
        private OrderRateInfo _orderRateInfo;
        
        public BaseInfo baseInfo {
            get {
                return this._baseInfo;
            }
            set {
                this._baseInfo = value;
            }
        }
        
        public NativeLogistics nativeLogistics {
            get {
                return this._nativeLogistics;
            }
            set {
                this._nativeLogistics = value;
            }
        }
        
        public List<ProductItem> productItems {
            get {
                return this._productItems;
            }
            set {
                this._productItems = value;
            }
        }
        
        public List<TradeTerm> tradeTerms {
            get {
                return this._tradeTerms;
            }
            set {
                this._tradeTerms = value;
            }
        }
        
        /// <summary>
        /// Returns and stores the list by reference, the same as productItems and tradeTerms.
        /// </summary>
        public List<object> extAttributes {
            get {
                return this._extAttributes;
            }
            set {
                this._extAttributes = value;
            }
        }
        
        public OrderRateInfo orderRateInfo {
            get {
                return this._orderRateInfo;
            }
            set {
                this._orderRateInfo = value;
            }
        }
        
        /// <summary>
        /// Leaves every member null, so code reading, for example, baseInfo or productItems.Count
        /// on a new order must assign them first or test for null.
        /// </summary>
        public SellerOrder() {
        }
    }
    
    /// <summary>
    /// A single wrapper around one SellerOrder. result stays null until set, so reading
    /// result.baseInfo on a fresh instance throws a NullReferenceException.
    /// </summary>
    public class SellerOrderResult {
        private SellerOrder _result;
        
        public SellerOrder result {
            get {
                return this._result;
            }
            set {
                this._result = value;
            }
        }
        
        public SellerOrderResult() {
        }
    }
    
    /// <summary>
    /// Despite the plural name, it holds one baseInfo plus the two lists, not a collection of
    /// SellerOrder. It lacks nativeLogistics, extAttributes and orderRateInfo.
    /// </summary>
    public class SellerOrders {
        private BaseInfo _baseInfo;
        
        private List<ProductItem> _productItems;
        
        private List<TradeTerm> _tradeTerms;
        
        public BaseInfo baseInfo {
            get {
                return this._baseInfo;
            }
            set {
                this._baseInfo = value;
            }
        }
        
        /// <summary>
        /// Shares the list reference with whoever assigned it, in the same way as the matching
        /// member of SellerOrder.
        /// </summary>
        public List<ProductItem> productItems {
            get {
                return this._productItems;
            }
            set {
                this._productItems = value;
            }
        }
        
        public List<TradeTerm> tradeTerms {
            get {
                return this._tradeTerms;
            }
            set {
                this._tradeTerms = value;
            }
        }
        
        /// <summary>
        /// Like the other constructors, it creates no lists, so productItems and tradeTerms start
        /// as null rather than empty.
        /// </summary>
        public SellerOrders() {
        }
    }
}
