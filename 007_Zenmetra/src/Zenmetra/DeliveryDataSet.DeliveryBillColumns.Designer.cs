#pragma warning disable 1591

namespace Zenmetra {
    
    
    public partial class DeliveryDataSet : global::System.Data.DataSet {
        public partial class DeliveryBillDataTable : global::System.Data.TypedTableBase<DeliveryBillRow> {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void InitColumns() {
                this.billNoColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30232)];
                this.orderNosColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30584)];
                this.orderNoColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30248)];
                this.buyerIdColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29886)];
                this.shipAddrColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29904)];
                this.shipNameColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29924)];
                this.sellerIdColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30604)];
                this.shopNameColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30624)];
                this.shopUrlColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30644)];
                this.sellerMemoColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30662)];
                this.buyerMemoColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30474)];
                this.deliveryDateColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30686)];
                this.itemsCountColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30714)];
                this.totalFreightFeeColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30738)];
                this.totalDiscountColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30772)];
                this.totalPriceColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30450)];
                this.customText1Column = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30802)];
                this.billTitleColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30828)];
                this.stubNameColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30850)];
                this.deliveryNOColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30870)];
                this.buyerTelColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30894)];
                this.printCodeColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30914)];
                this.sellerNameColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30936)];
                this.sellerMobileColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30960)];
                this.sellerPhoneColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30988)];
                this.sellerAddColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31014)];
                this.destinationColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31036)];
                this.sellerPostColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31062)];
                this.buyerPostColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31086)];
                this.dlyCompanyColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31108)];
                this.dlyNumColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31132)];
                this.codFeeColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31148)];
                this.invoiceTitleColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(19324)];
                this.mergedIdColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(35472)];
                this.createDateColumn = this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31164)];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void CreateColumns() {
                this.billNoColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30232), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.billNoColumn);
                this.orderNosColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30584), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.orderNosColumn);
                this.orderNoColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30248), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.orderNoColumn);
                this.buyerIdColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29886), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.buyerIdColumn);
                this.shipAddrColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29904), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.shipAddrColumn);
                this.shipNameColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29924), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.shipNameColumn);
                this.sellerIdColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30604), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sellerIdColumn);
                this.shopNameColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30624), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.shopNameColumn);
                this.shopUrlColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30644), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.shopUrlColumn);
                this.sellerMemoColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30662), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sellerMemoColumn);
                this.buyerMemoColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30474), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.buyerMemoColumn);
                this.deliveryDateColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30686), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.deliveryDateColumn);
                this.itemsCountColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30714), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.itemsCountColumn);
                this.totalFreightFeeColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30738), typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.totalFreightFeeColumn);
                this.totalDiscountColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30772), typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.totalDiscountColumn);
                this.totalPriceColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30450), typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.totalPriceColumn);
                this.customText1Column = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30802), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.customText1Column);
                this.billTitleColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30828), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.billTitleColumn);
                this.stubNameColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30850), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.stubNameColumn);
                this.deliveryNOColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30870), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.deliveryNOColumn);
                this.buyerTelColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30894), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.buyerTelColumn);
                this.printCodeColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30914), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.printCodeColumn);
                this.sellerNameColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30936), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sellerNameColumn);
                this.sellerMobileColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30960), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sellerMobileColumn);
                this.sellerPhoneColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30988), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sellerPhoneColumn);
                this.sellerAddColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31014), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sellerAddColumn);
                this.destinationColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31036), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.destinationColumn);
                this.sellerPostColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31062), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sellerPostColumn);
                this.buyerPostColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31086), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.buyerPostColumn);
                this.dlyCompanyColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31108), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.dlyCompanyColumn);
                this.dlyNumColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31132), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.dlyNumColumn);
                this.codFeeColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31148), typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.codFeeColumn);
                this.invoiceTitleColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(19324), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.invoiceTitleColumn);
                this.mergedIdColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(35472), typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.mergedIdColumn);
                this.createDateColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31164), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.createDateColumn);
            }
        }
    }
}

#pragma warning restore 1591
