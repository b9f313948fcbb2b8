// The parts of the typed DataSet that the generator emits and that no piece holds: the data set's
// constructor and tables, the tables' constructors, columns, rows and row-change events. The
// DeliveryBill table follows the 35-column piece (DeliveryDataSet.2.Designer.cs, the one with
// InvoiceTitle and MergedId, which the callers read); column names stay the hidden lookups.
using System.Data;

namespace Zenmetra
{
    public partial class DeliveryDataSet
    {
        private DeliveryBillDataTable tableDeliveryBill;
        private DeliveryItemsDataTable tableDeliveryItems;
        private DeliveryBuyersDataTable tableDeliveryBuyers;

        public DeliveryDataSet()
        {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        public DeliveryBillDataTable DeliveryBill { get { return this.tableDeliveryBill; } }
        public DeliveryItemsDataTable DeliveryItems { get { return this.tableDeliveryItems; } }
        public DeliveryBuyersDataTable DeliveryBuyers { get { return this.tableDeliveryBuyers; } }

        private void InitClass()
        {
            this.DataSetName = "DeliveryDataSet";
            this.EnforceConstraints = true;
            this.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
            this.tableDeliveryBill = new DeliveryBillDataTable();
            base.Tables.Add(this.tableDeliveryBill);
            this.tableDeliveryItems = new DeliveryItemsDataTable();
            base.Tables.Add(this.tableDeliveryItems);
            this.tableDeliveryBuyers = new DeliveryBuyersDataTable();
            base.Tables.Add(this.tableDeliveryBuyers);
        }

        public delegate void DeliveryBillRowChangeEventHandler(object sender, DeliveryBillRowChangeEvent e);
        public delegate void DeliveryItemsRowChangeEventHandler(object sender, DeliveryItemsRowChangeEvent e);
        public delegate void DeliveryBuyersRowChangeEventHandler(object sender, DeliveryBuyersRowChangeEvent e);

        public partial class DeliveryBillDataTable
        {
            private DataColumn billNoColumn, orderNosColumn, orderNoColumn, buyerIdColumn, shipAddrColumn, shipNameColumn, sellerIdColumn,
                shopNameColumn, shopUrlColumn, sellerMemoColumn, buyerMemoColumn, customText1Column, billTitleColumn, stubNameColumn, deliveryNOColumn,
                buyerTelColumn, printCodeColumn, sellerNameColumn, sellerMobileColumn, sellerPhoneColumn, sellerAddColumn, destinationColumn, sellerPostColumn,
                buyerPostColumn, dlyCompanyColumn, dlyNumColumn, invoiceTitleColumn, createDateColumn,
                deliveryDateColumn, itemsCountColumn, totalFreightFeeColumn, totalDiscountColumn, totalPriceColumn, codFeeColumn, mergedIdColumn;
            private DeliveryBillRowChangeEventHandler deliveryBillRowChangingHandler, deliveryBillRowChangedHandler,
                deliveryBillRowDeletingHandler, deliveryBillRowDeletedHandler;

            public DeliveryBillDataTable()
            {
                this.TableName = "DeliveryBill";
                this.BeginInit();
                this.CreateColumns();
                this.EndInit();
            }

            public int Count { get { return this.Rows.Count; } }
            public DeliveryBillRow this[int index] { get { return (DeliveryBillRow)this.Rows[index]; } }

            public DataColumn OrderNosColumn { get { return this.orderNosColumn; } }
            public DataColumn OrderNoColumn { get { return this.orderNoColumn; } }
            public DataColumn BuyerIdColumn { get { return this.buyerIdColumn; } }
            public DataColumn ShipAddrColumn { get { return this.shipAddrColumn; } }
            public DataColumn ShipNameColumn { get { return this.shipNameColumn; } }
            public DataColumn SellerIdColumn { get { return this.sellerIdColumn; } }
            public DataColumn ShopNameColumn { get { return this.shopNameColumn; } }
            public DataColumn ShopUrlColumn { get { return this.shopUrlColumn; } }
            public DataColumn SellerMemoColumn { get { return this.sellerMemoColumn; } }
            public DataColumn BuyerMemoColumn { get { return this.buyerMemoColumn; } }
            public DataColumn ItemsCountColumn { get { return this.itemsCountColumn; } }
            public DataColumn TotalFreightFeeColumn { get { return this.totalFreightFeeColumn; } }
            public DataColumn TotalDiscountColumn { get { return this.totalDiscountColumn; } }
            public DataColumn TotalPriceColumn { get { return this.totalPriceColumn; } }
            public DataColumn CustomText1Column { get { return this.customText1Column; } }
            public DataColumn BillTitleColumn { get { return this.billTitleColumn; } }
            public DataColumn StubNameColumn { get { return this.stubNameColumn; } }
            public DataColumn DeliveryNOColumn { get { return this.deliveryNOColumn; } }
            public DataColumn BuyerTelColumn { get { return this.buyerTelColumn; } }
            public DataColumn PrintCodeColumn { get { return this.printCodeColumn; } }
            public DataColumn SellerNameColumn { get { return this.sellerNameColumn; } }
            public DataColumn SellerMobileColumn { get { return this.sellerMobileColumn; } }
            public DataColumn SellerPhoneColumn { get { return this.sellerPhoneColumn; } }
            public DataColumn SellerAddColumn { get { return this.sellerAddColumn; } }
            public DataColumn DestinationColumn { get { return this.destinationColumn; } }
            public DataColumn SellerPostColumn { get { return this.sellerPostColumn; } }
            public DataColumn BuyerPostColumn { get { return this.buyerPostColumn; } }
            public DataColumn DlyCompanyColumn { get { return this.dlyCompanyColumn; } }
            public DataColumn DlyNumColumn { get { return this.dlyNumColumn; } }
            public DataColumn CodFeeColumn { get { return this.codFeeColumn; } }
            public DataColumn InvoiceTitleColumn { get { return this.invoiceTitleColumn; } }
            public DataColumn CreateDateColumn { get { return this.createDateColumn; } }

            public DeliveryBillRow NewDeliveryBillRow() { return (DeliveryBillRow)this.NewRow(); }

            public override DataTable Clone()
            {
                DeliveryBillDataTable cln = (DeliveryBillDataTable)base.Clone();
                cln.InitColumns();
                return cln;
            }

            protected override DataTable CreateInstance() { return new DeliveryBillDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new DeliveryBillRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(DeliveryBillRow); }

            protected override void OnRowChanged(DataRowChangeEventArgs e) { base.OnRowChanged(e); this.deliveryBillRowChangedHandler?.Invoke(this, new DeliveryBillRowChangeEvent((DeliveryBillRow)e.Row, e.Action)); }
            protected override void OnRowChanging(DataRowChangeEventArgs e) { base.OnRowChanging(e); this.deliveryBillRowChangingHandler?.Invoke(this, new DeliveryBillRowChangeEvent((DeliveryBillRow)e.Row, e.Action)); }
            protected override void OnRowDeleted(DataRowChangeEventArgs e) { base.OnRowDeleted(e); this.deliveryBillRowDeletedHandler?.Invoke(this, new DeliveryBillRowChangeEvent((DeliveryBillRow)e.Row, e.Action)); }
            protected override void OnRowDeleting(DataRowChangeEventArgs e) { base.OnRowDeleting(e); this.deliveryBillRowDeletingHandler?.Invoke(this, new DeliveryBillRowChangeEvent((DeliveryBillRow)e.Row, e.Action)); }
        }

        public partial class DeliveryItemsDataTable
        {
            public DeliveryItemsDataTable()
            {
                this.TableName = "DeliveryItems";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            private void InitClass()
            {
                this.itemIdColumn = NewColumn(30200, typeof(int));
                this.itemSnColumn = NewColumn(30216, typeof(int));
                this.billNoColumn = NewColumn(30232, typeof(string));
                this.orderNoColumn = NewColumn(30248, typeof(string));
                this.productBnColumn = NewColumn(30266, typeof(string));
                this.productNameColumn = NewColumn(30288, typeof(string));
                this.productGroupMenuColumn = NewColumn(30314, typeof(string));
                this.productPropsColumn = NewColumn(30350, typeof(string));
                this.productPriceColumn = NewColumn(30378, typeof(decimal));
                this.freightFeeColumn = NewColumn(30406, typeof(decimal));
                this.discountColumn = NewColumn(30430, typeof(decimal));
                this.totalPriceColumn = NewColumn(30450, typeof(decimal));
                this.buyerMemoColumn = NewColumn(30474, typeof(string));
                this.productURLColumn = NewColumn(30496, typeof(string));
                this.buyNumColumn = NewColumn(30520, typeof(int));
            }

            private DataColumn NewColumn(int nameId, global::System.Type type)
            {
                DataColumn column = new DataColumn(GetResourceString(nameId), type, null, MappingType.Element);
                base.Columns.Add(column);
                return column;
            }

            public int Count { get { return this.Rows.Count; } }
            public DeliveryItemsRow this[int index] { get { return (DeliveryItemsRow)this.Rows[index]; } }

            public DataColumn ItemIdColumn { get { return this.itemIdColumn; } }
            public DataColumn ItemSNColumn { get { return this.itemSnColumn; } }
            public DataColumn BillNoColumn { get { return this.billNoColumn; } }
            public DataColumn OrderNoColumn { get { return this.orderNoColumn; } }
            public DataColumn ProductBnColumn { get { return this.productBnColumn; } }
            public DataColumn ProductNameColumn { get { return this.productNameColumn; } }
            public DataColumn ProductGroupMenuColumn { get { return this.productGroupMenuColumn; } }
            public DataColumn ProductPropsColumn { get { return this.productPropsColumn; } }
            public DataColumn ProductPriceColumn { get { return this.productPriceColumn; } }
            public DataColumn FreightFeeColumn { get { return this.freightFeeColumn; } }
            public DataColumn DiscountColumn { get { return this.discountColumn; } }
            public DataColumn TotalPriceColumn { get { return this.totalPriceColumn; } }
            public DataColumn BuyerMemoColumn { get { return this.buyerMemoColumn; } }
            public DataColumn ProductURLColumn { get { return this.productURLColumn; } }
            public DataColumn BuyNumColumn { get { return this.buyNumColumn; } }

            public DeliveryItemsRow NewDeliveryItemsRow() { return (DeliveryItemsRow)this.NewRow(); }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new DeliveryItemsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(DeliveryItemsRow); }

            protected override void OnRowChanged(DataRowChangeEventArgs e) { base.OnRowChanged(e); this.rowChangedHandler?.Invoke(this, new DeliveryItemsRowChangeEvent((DeliveryItemsRow)e.Row, e.Action)); }
            protected override void OnRowDeleted(DataRowChangeEventArgs e) { base.OnRowDeleted(e); this.rowDeletedHandler?.Invoke(this, new DeliveryItemsRowChangeEvent((DeliveryItemsRow)e.Row, e.Action)); }
            protected override void OnRowDeleting(DataRowChangeEventArgs e) { base.OnRowDeleting(e); this.rowDeletingHandler?.Invoke(this, new DeliveryItemsRowChangeEvent((DeliveryItemsRow)e.Row, e.Action)); }
        }

        public partial class DeliveryBuyersDataTable
        {
            private DataColumn buyerIdColumn, shipAddrColumn, shipNameColumn;
            private DeliveryBuyersRowChangeEventHandler deliveryBuyersRowChangingHandler, deliveryBuyersRowChangedHandler,
                deliveryBuyersRowDeletingHandler, deliveryBuyersRowDeletedHandler;

            public DeliveryBuyersDataTable()
            {
                this.TableName = "DeliveryBuyers";
                this.BeginInit();
                this.InitializeColumns();
                this.EndInit();
            }

            internal void InitVars()
            {
                this.buyerIdColumn = base.Columns[(string)LookupString(29886)];
                this.shipAddrColumn = base.Columns[(string)LookupString(29904)];
                this.shipNameColumn = base.Columns[(string)LookupString(29924)];
            }

            public int Count { get { return this.Rows.Count; } }
            public DeliveryBuyersRow this[int index] { get { return (DeliveryBuyersRow)this.Rows[index]; } }

            public DataColumn BuyerIdColumn { get { return this.buyerIdColumn; } }
            public DataColumn ShipAddrColumn { get { return this.shipAddrColumn; } }
            public DataColumn ShipNameColumn { get { return this.shipNameColumn; } }

            public DeliveryBuyersRow AddDeliveryBuyersRow(string BuyerId, string ShipAddr, string ShipName)
            {
                DeliveryBuyersRow row = this.NewDeliveryBuyersRow();
                row.ItemArray = new object[] { BuyerId, ShipAddr, ShipName };
                this.Rows.Add(row);
                return row;
            }
        }

        public partial class DeliveryBillRow : DataRow
        {
            private DeliveryBillDataTable tableDeliveryBill;

            internal DeliveryBillRow(DataRowBuilder rb) : base(rb) { this.tableDeliveryBill = (DeliveryBillDataTable)this.Table; }

            private T Get<T>(DataColumn column)
            {
                try { return (T)this[column]; }
                catch (global::System.InvalidCastException e) { throw new StrongTypingException("The value for column '" + column.ColumnName + "' in table 'DeliveryBill' is DBNull.", e); }
            }

            public string OrderNos { get { return Get<string>(this.tableDeliveryBill.OrderNosColumn); } set { this[this.tableDeliveryBill.OrderNosColumn] = value; } }
            public string OrderNo { get { return Get<string>(this.tableDeliveryBill.OrderNoColumn); } set { this[this.tableDeliveryBill.OrderNoColumn] = value; } }
            public string BuyerId { get { return Get<string>(this.tableDeliveryBill.BuyerIdColumn); } set { this[this.tableDeliveryBill.BuyerIdColumn] = value; } }
            public string ShipAddr { get { return Get<string>(this.tableDeliveryBill.ShipAddrColumn); } set { this[this.tableDeliveryBill.ShipAddrColumn] = value; } }
            public string ShipName { get { return Get<string>(this.tableDeliveryBill.ShipNameColumn); } set { this[this.tableDeliveryBill.ShipNameColumn] = value; } }
            public string SellerId { get { return Get<string>(this.tableDeliveryBill.SellerIdColumn); } set { this[this.tableDeliveryBill.SellerIdColumn] = value; } }
            public string ShopName { get { return Get<string>(this.tableDeliveryBill.ShopNameColumn); } set { this[this.tableDeliveryBill.ShopNameColumn] = value; } }
            public string ShopUrl { get { return Get<string>(this.tableDeliveryBill.ShopUrlColumn); } set { this[this.tableDeliveryBill.ShopUrlColumn] = value; } }
            public string SellerMemo { get { return Get<string>(this.tableDeliveryBill.SellerMemoColumn); } set { this[this.tableDeliveryBill.SellerMemoColumn] = value; } }
            public string BuyerMemo { get { return Get<string>(this.tableDeliveryBill.BuyerMemoColumn); } set { this[this.tableDeliveryBill.BuyerMemoColumn] = value; } }
            public int ItemsCount { get { return Get<int>(this.tableDeliveryBill.ItemsCountColumn); } set { this[this.tableDeliveryBill.ItemsCountColumn] = value; } }
            public decimal TotalFreightFee { get { return Get<decimal>(this.tableDeliveryBill.TotalFreightFeeColumn); } set { this[this.tableDeliveryBill.TotalFreightFeeColumn] = value; } }
            public decimal TotalDiscount { get { return Get<decimal>(this.tableDeliveryBill.TotalDiscountColumn); } set { this[this.tableDeliveryBill.TotalDiscountColumn] = value; } }
            public decimal TotalPrice { get { return Get<decimal>(this.tableDeliveryBill.TotalPriceColumn); } set { this[this.tableDeliveryBill.TotalPriceColumn] = value; } }
            public string CustomText1 { get { return Get<string>(this.tableDeliveryBill.CustomText1Column); } set { this[this.tableDeliveryBill.CustomText1Column] = value; } }
            public string BillTitle { get { return Get<string>(this.tableDeliveryBill.BillTitleColumn); } set { this[this.tableDeliveryBill.BillTitleColumn] = value; } }
            public string StubName { get { return Get<string>(this.tableDeliveryBill.StubNameColumn); } set { this[this.tableDeliveryBill.StubNameColumn] = value; } }
            public string DeliveryNO { get { return Get<string>(this.tableDeliveryBill.DeliveryNOColumn); } set { this[this.tableDeliveryBill.DeliveryNOColumn] = value; } }
            public string BuyerTel { get { return Get<string>(this.tableDeliveryBill.BuyerTelColumn); } set { this[this.tableDeliveryBill.BuyerTelColumn] = value; } }
            public string PrintCode { get { return Get<string>(this.tableDeliveryBill.PrintCodeColumn); } set { this[this.tableDeliveryBill.PrintCodeColumn] = value; } }
            public string SellerName { get { return Get<string>(this.tableDeliveryBill.SellerNameColumn); } set { this[this.tableDeliveryBill.SellerNameColumn] = value; } }
            public string SellerMobile { get { return Get<string>(this.tableDeliveryBill.SellerMobileColumn); } set { this[this.tableDeliveryBill.SellerMobileColumn] = value; } }
            public string SellerPhone { get { return Get<string>(this.tableDeliveryBill.SellerPhoneColumn); } set { this[this.tableDeliveryBill.SellerPhoneColumn] = value; } }
            public string SellerAdd { get { return Get<string>(this.tableDeliveryBill.SellerAddColumn); } set { this[this.tableDeliveryBill.SellerAddColumn] = value; } }
            public string Destination { get { return Get<string>(this.tableDeliveryBill.DestinationColumn); } set { this[this.tableDeliveryBill.DestinationColumn] = value; } }
            public string SellerPost { get { return Get<string>(this.tableDeliveryBill.SellerPostColumn); } set { this[this.tableDeliveryBill.SellerPostColumn] = value; } }
            public string BuyerPost { get { return Get<string>(this.tableDeliveryBill.BuyerPostColumn); } set { this[this.tableDeliveryBill.BuyerPostColumn] = value; } }
            public string DlyCompany { get { return Get<string>(this.tableDeliveryBill.DlyCompanyColumn); } set { this[this.tableDeliveryBill.DlyCompanyColumn] = value; } }
            public string DlyNum { get { return Get<string>(this.tableDeliveryBill.DlyNumColumn); } set { this[this.tableDeliveryBill.DlyNumColumn] = value; } }
            public double CodFee { get { return Get<double>(this.tableDeliveryBill.CodFeeColumn); } set { this[this.tableDeliveryBill.CodFeeColumn] = value; } }
            public string InvoiceTitle { get { return Get<string>(this.tableDeliveryBill.InvoiceTitleColumn); } set { this[this.tableDeliveryBill.InvoiceTitleColumn] = value; } }
            public string CreateDate { get { return Get<string>(this.tableDeliveryBill.CreateDateColumn); } set { this[this.tableDeliveryBill.CreateDateColumn] = value; } }
        }

        public partial class DeliveryItemsRow : DataRow
        {
            private DeliveryItemsDataTable tableDeliveryItems;

            internal DeliveryItemsRow(DataRowBuilder rb) : base(rb) { this.tableDeliveryItems = (DeliveryItemsDataTable)this.Table; }
        }

        public class DeliveryBuyersRow : DataRow
        {
            private DeliveryBuyersDataTable tableDeliveryBuyers;

            internal DeliveryBuyersRow(DataRowBuilder rb) : base(rb) { this.tableDeliveryBuyers = (DeliveryBuyersDataTable)this.Table; }

            public string BuyerId { get { return (string)this[this.tableDeliveryBuyers.BuyerIdColumn]; } set { this[this.tableDeliveryBuyers.BuyerIdColumn] = value; } }
            public string ShipAddr { get { return (string)this[this.tableDeliveryBuyers.ShipAddrColumn]; } set { this[this.tableDeliveryBuyers.ShipAddrColumn] = value; } }
            public string ShipName { get { return (string)this[this.tableDeliveryBuyers.ShipNameColumn]; } set { this[this.tableDeliveryBuyers.ShipNameColumn] = value; } }
        }

        public class DeliveryBillRowChangeEvent : global::System.EventArgs
        {
            public DeliveryBillRowChangeEvent(DeliveryBillRow row, DataRowAction action) { Row = row; Action = action; }
            public DeliveryBillRow Row { get; private set; }
            public DataRowAction Action { get; private set; }
        }

        public class DeliveryItemsRowChangeEvent : global::System.EventArgs
        {
            public DeliveryItemsRowChangeEvent(DeliveryItemsRow row, DataRowAction action) { Row = row; Action = action; }
            public DeliveryItemsRow Row { get; private set; }
            public DataRowAction Action { get; private set; }
        }

        public class DeliveryBuyersRowChangeEvent : global::System.EventArgs
        {
            public DeliveryBuyersRowChangeEvent(DeliveryBuyersRow row, DataRowAction action) { Row = row; Action = action; }
            public DeliveryBuyersRow Row { get; private set; }
            public DataRowAction Action { get; private set; }
        }
    }
}
