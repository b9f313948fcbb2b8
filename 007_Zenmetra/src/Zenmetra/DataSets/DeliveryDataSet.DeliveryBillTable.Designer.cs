namespace Zenmetra {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class DeliveryDataSet : global::System.Data.DataSet {
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class DeliveryBillDataTable : global::System.Data.TypedTableBase<DeliveryBillRow> {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public DeliveryBillRow AddDeliveryBillRow(string BillNo, string OrderNos, string OrderNo, string BuyerId, string ShipAddr, string ShipName, string SellerId, string ShopName, string ShopUrl, string SellerMemo, string BuyerMemo, System.DateTime DeliveryDate, int ItemsCount, decimal TotalFreightFee, decimal TotalDiscount, decimal TotalPrice, string CustomText1, string BillTitle, string StubName, string DeliveryNO, string BuyerTel, string PrintCode, string SellerName, string SellerMobile, string SellerPhone, string SellerAdd, string Destination, string SellerPost, string BuyerPost, string DlyCompany, string DlyNum, double CodFee, string CreateDate) {
                DeliveryBillRow rowDeliveryBillRow = ((DeliveryBillRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        BillNo,
                        OrderNos,
                        OrderNo,
                        BuyerId,
                        ShipAddr,
                        ShipName,
                        SellerId,
                        ShopName,
                        ShopUrl,
                        SellerMemo,
                        BuyerMemo,
                        DeliveryDate,
                        ItemsCount,
                        TotalFreightFee,
                        TotalDiscount,
                        TotalPrice,
                        CustomText1,
                        BillTitle,
                        StubName,
                        DeliveryNO,
                        BuyerTel,
                        PrintCode,
                        SellerName,
                        SellerMobile,
                        SellerPhone,
                        SellerAdd,
                        Destination,
                        SellerPost,
                        BuyerPost,
                        DlyCompany,
                        DlyNum,
                        CodFee,
                        CreateDate};
                rowDeliveryBillRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowDeliveryBillRow);
                return rowDeliveryBillRow;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public override global::System.Data.DataTable Clone() {
                DeliveryBillDataTable cln = ((DeliveryBillDataTable)(base.Clone()));
                cln.InitializeColumns();
                return cln;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataTable CreateInstance() {
                return new DeliveryBillDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            internal void InitializeColumns() {
                this.columnBillNo = base.Columns["BillNo"];
                this.columnOrderNos = base.Columns["OrderNos"];
                this.columnOrderNo = base.Columns["OrderNo"];
                this.columnBuyerId = base.Columns["BuyerId"];
                this.columnShipAddr = base.Columns["ShipAddr"];
                this.columnShipName = base.Columns["ShipName"];
                this.columnSellerId = base.Columns["SellerId"];
                this.columnShopName = base.Columns["ShopName"];
                this.columnShopUrl = base.Columns["ShopUrl"];
                this.columnSellerMemo = base.Columns["SellerMemo"];
                this.columnBuyerMemo = base.Columns["BuyerMemo"];
                this.columnDeliveryDate = base.Columns["DeliveryDate"];
                this.columnItemsCount = base.Columns["ItemsCount"];
                this.columnTotalFreightFee = base.Columns["TotalFreightFee"];
                this.columnTotalDiscount = base.Columns["TotalDiscount"];
                this.columnTotalPrice = base.Columns["TotalPrice"];
                this.columnCustomText1 = base.Columns["CustomText1"];
                this.columnBillTitle = base.Columns["BillTitle"];
                this.columnStubName = base.Columns["StubName"];
                this.columnDeliveryNO = base.Columns["DeliveryNO"];
                this.columnBuyerTel = base.Columns["BuyerTel"];
                this.columnPrintCode = base.Columns["PrintCode"];
                this.columnSellerName = base.Columns["SellerName"];
                this.columnSellerMobile = base.Columns["SellerMobile"];
                this.columnSellerPhone = base.Columns["SellerPhone"];
                this.columnSellerAdd = base.Columns["SellerAdd"];
                this.columnDestination = base.Columns["Destination"];
                this.columnSellerPost = base.Columns["SellerPost"];
                this.columnBuyerPost = base.Columns["BuyerPost"];
                this.columnDlyCompany = base.Columns["DlyCompany"];
                this.columnDlyNum = base.Columns["DlyNum"];
                this.columnCodFee = base.Columns["CodFee"];
                this.columnCreateDate = base.Columns["CreateDate"];
            }
        }
    }
}
