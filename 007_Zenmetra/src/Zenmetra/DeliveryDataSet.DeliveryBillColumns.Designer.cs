#pragma warning disable 1591

namespace Zenmetra {
    
    
    public partial class DeliveryDataSet : global::System.Data.DataSet {
        public partial class DeliveryBillDataTable : global::System.Data.TypedTableBase<DeliveryBillRow> {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void InitColumns() {
                this.StringColumn01 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30232)]));
                this.StringColumn02 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30584)]));
                this.StringColumn03 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30248)]));
                this.StringColumn04 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29886)]));
                this.StringColumn05 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29904)]));
                this.StringColumn06 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29924)]));
                this.StringColumn07 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30604)]));
                this.StringColumn08 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30624)]));
                this.StringColumn09 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30644)]));
                this.StringColumn10 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30662)]));
                this.StringColumn11 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30474)]));
                this.DateColumn = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30686)]));
                this.IntColumn = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30714)]));
                this.DecimalColumn01 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30738)]));
                this.DecimalColumn02 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30772)]));
                this.DecimalColumn03 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30450)]));
                this.StringColumn12 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30802)]));
                this.StringColumn13 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30828)]));
                this.StringColumn14 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30850)]));
                this.StringColumn15 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30870)]));
                this.StringColumn16 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30894)]));
                this.StringColumn17 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30914)]));
                this.StringColumn18 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30936)]));
                this.StringColumn19 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30960)]));
                this.StringColumn20 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30988)]));
                this.StringColumn21 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31014)]));
                this.StringColumn22 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31036)]));
                this.StringColumn23 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31062)]));
                this.StringColumn24 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31086)]));
                this.StringColumn25 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31108)]));
                this.StringColumn26 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31132)]));
                this.DoubleColumn = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31148)]));
                this.StringColumn27 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(19324)]));
                this.LongColumn = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(35472)]));
                this.StringColumn28 = ((global::System.Data.DataColumn)(this.Columns[global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31164)]));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void CreateColumns() {
                this.StringColumn01 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30232), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn01);
                this.StringColumn02 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30584), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn02);
                this.StringColumn03 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30248), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn03);
                this.StringColumn04 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29886), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn04);
                this.StringColumn05 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29904), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn05);
                this.StringColumn06 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(29924), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn06);
                this.StringColumn07 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30604), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn07);
                this.StringColumn08 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30624), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn08);
                this.StringColumn09 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30644), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn09);
                this.StringColumn10 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30662), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn10);
                this.StringColumn11 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30474), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn11);
                this.DateColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30686), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.DateColumn);
                this.IntColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30714), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.IntColumn);
                this.DecimalColumn01 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30738), typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.DecimalColumn01);
                this.DecimalColumn02 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30772), typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.DecimalColumn02);
                this.DecimalColumn03 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30450), typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.DecimalColumn03);
                this.StringColumn12 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30802), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn12);
                this.StringColumn13 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30828), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn13);
                this.StringColumn14 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30850), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn14);
                this.StringColumn15 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30870), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn15);
                this.StringColumn16 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30894), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn16);
                this.StringColumn17 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30914), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn17);
                this.StringColumn18 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30936), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn18);
                this.StringColumn19 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30960), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn19);
                this.StringColumn20 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(30988), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn20);
                this.StringColumn21 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31014), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn21);
                this.StringColumn22 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31036), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn22);
                this.StringColumn23 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31062), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn23);
                this.StringColumn24 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31086), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn24);
                this.StringColumn25 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31108), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn25);
                this.StringColumn26 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31132), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn26);
                this.DoubleColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31148), typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.DoubleColumn);
                this.StringColumn27 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(19324), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn27);
                this.LongColumn = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(35472), typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.LongColumn);
                this.StringColumn28 = new global::System.Data.DataColumn(global::Zenmetra.DeliveryDataSet.DeliveryBillDataTable.GetResourceString(31164), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.StringColumn28);
            }
        }
    }
}

#pragma warning restore 1591
