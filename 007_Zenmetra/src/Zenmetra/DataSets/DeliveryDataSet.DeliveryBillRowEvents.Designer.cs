namespace Zenmetra {
    using System;


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class DeliveryDataSet : global::System.Data.DataSet {

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class DeliveryBillDataTable : global::System.Data.TypedTableBase<DeliveryBillRow> {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void InitializeColumns2() {
                this.statusColumn = new global::System.Data.DataColumn("status", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.statusColumn);
                this.cidColumn = new global::System.Data.DataColumn("cid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.cidColumn);
                this.taobaoIdColumn = new global::System.Data.DataColumn("taobaoid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.taobaoIdColumn);
                this.gidColumn = new global::System.Data.DataColumn("gid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.gidColumn);
                this.siidColumn = new global::System.Data.DataColumn("siid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.siidColumn);
                this.snameColumn = new global::System.Data.DataColumn("sname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.snameColumn);
                this.aidColumn = new global::System.Data.DataColumn("aid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.aidColumn);
                this.spropertiesColumn = new global::System.Data.DataColumn("sproperties", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.spropertiesColumn);
                this.rdistrictColumn = new global::System.Data.DataColumn("rdistrict", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.rdistrictColumn);
                this.rcityColumn = new global::System.Data.DataColumn("rcity", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.rcityColumn);
                this.smodelColumn = new global::System.Data.DataColumn("smodel", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.smodelColumn);
                this.dtimeColumn = new global::System.Data.DataColumn("dtime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.dtimeColumn);
                this.sizeColumn = new global::System.Data.DataColumn("size", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sizeColumn);
                this.freightColumn = new global::System.Data.DataColumn("freight", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.freightColumn);
                this.codColumn = new global::System.Data.DataColumn("cod", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.codColumn);
                this.discountColumn = new global::System.Data.DataColumn("discount", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.discountColumn);
                this.idColumn = new global::System.Data.DataColumn("id", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.idColumn);
                this.sprovinceColumn = new global::System.Data.DataColumn("sprovince", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sprovinceColumn);
                this.unnamedColumn1 = new global::System.Data.DataColumn("", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.unnamedColumn1);
                this.sbandColumn = new global::System.Data.DataColumn("sband", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sbandColumn);
                this.receiptIdColumn = new global::System.Data.DataColumn("receipt_id", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.receiptIdColumn);
                this.sidColumn = new global::System.Data.DataColumn("sid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sidColumn);
                this.rnameColumn = new global::System.Data.DataColumn("rname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.rnameColumn);
                this.goodsDetailColumn = new global::System.Data.DataColumn("goodsdetail", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.goodsDetailColumn);
                this.midColumn = new global::System.Data.DataColumn("mid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.midColumn);
                this.scityColumn = new global::System.Data.DataColumn("scity", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.scityColumn);
                this.unnamedColumn2 = new global::System.Data.DataColumn("", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.unnamedColumn2);
                this.rprovinceColumn = new global::System.Data.DataColumn("rprovince", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.rprovinceColumn);
                this.unnamedColumn3 = new global::System.Data.DataColumn("", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.unnamedColumn3);
                this.weightColumn = new global::System.Data.DataColumn("weight", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.weightColumn);
                this.siteNameColumn = new global::System.Data.DataColumn("sitename", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.siteNameColumn);
                this.sitemDiscountColumn = new global::System.Data.DataColumn("sitemdiscount", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sitemDiscountColumn);
                this.sitemHotCategoryColumn = new global::System.Data.DataColumn("sitemhotcategory", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sitemHotCategoryColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public DeliveryBillRow NewDeliveryBillRow() {
                return ((DeliveryBillRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new DeliveryBillRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Type GetRowType() {
                return typeof(DeliveryBillRow);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.deliveryBillRowChangedHandler != null)) {
                    this.deliveryBillRowChangedHandler(this, new DeliveryBillRowChangeEvent(((DeliveryBillRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.deliveryBillRowChangingHandler != null)) {
                    this.deliveryBillRowChangingHandler(this, new DeliveryBillRowChangeEvent(((DeliveryBillRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.deliveryBillRowDeletedHandler != null)) {
                    this.deliveryBillRowDeletedHandler(this, new DeliveryBillRowChangeEvent(((DeliveryBillRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.deliveryBillRowDeletingHandler != null)) {
                    this.deliveryBillRowDeletingHandler(this, new DeliveryBillRowChangeEvent(((DeliveryBillRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RemoveDeliveryBillRow(DeliveryBillRow row) {
                this.Rows.Remove(row);
            }
        }
    }
}
#pragma warning restore 1591
