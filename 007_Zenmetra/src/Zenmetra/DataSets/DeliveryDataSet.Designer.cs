namespace Zenmetra {
    
    
    /// <summary>
    ///表示强类型数据集。
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DeliveryDataSet")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DeliveryDataSet : global::System.Data.DataSet {
        /// <summary>
        ///表示强类型数据表。
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class DeliveryBuyersDataTable : global::System.Data.TypedTableBase<DeliveryBuyersRow> {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitializeColumns() {
                buyerIdColumn = new global::System.Data.DataColumn(((string)(LookupString(29886))), ResolveType(typeof(string).TypeHandle), null, global::System.Data.MappingType.Element);
                AddColumn(GetColumns(this), buyerIdColumn);
                shipAddrColumn = new global::System.Data.DataColumn(((string)(LookupString(29904))), ResolveType(typeof(string).TypeHandle), null, global::System.Data.MappingType.Element);
                AddColumn(GetColumns(this), shipAddrColumn);
                shipNameColumn = new global::System.Data.DataColumn(((string)(LookupString(29924))), ResolveType(typeof(string).TypeHandle), null, global::System.Data.MappingType.Element);
                AddColumn(GetColumns(this), shipNameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public DeliveryBuyersRow NewDeliveryBuyersRow() {
                return (DeliveryBuyersRow)(NewRowObject(this));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new DeliveryBuyersRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Type GetRowType() {
                return typeof(DeliveryBuyersRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((deliveryBuyersRowChangedHandler != null)) {
                    InvokeRowChangeHandler(deliveryBuyersRowChangedHandler, this, new DeliveryBuyersRowChangeEvent(((DeliveryBuyersRow)(GetChangedRow(e))), GetRowAction(e)));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((deliveryBuyersRowChangingHandler != null)) {
                    InvokeRowChangeHandler(deliveryBuyersRowChangingHandler, this, new DeliveryBuyersRowChangeEvent(((DeliveryBuyersRow)(GetChangedRow(e))), GetRowAction(e)));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((deliveryBuyersRowDeletedHandler != null)) {
                    InvokeRowChangeHandler(deliveryBuyersRowDeletedHandler, this, new DeliveryBuyersRowChangeEvent(((DeliveryBuyersRow)(GetChangedRow(e))), GetRowAction(e)));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((deliveryBuyersRowDeletingHandler != null)) {
                    InvokeRowChangeHandler(deliveryBuyersRowDeletingHandler, this, new DeliveryBuyersRowChangeEvent(((DeliveryBuyersRow)(GetChangedRow(e))), GetRowAction(e)));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void RemoveDeliveryBuyersRow(DeliveryBuyersRow row) {
                RemoveRow(GetRows(this), row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                DeliveryDataSet ds = new DeliveryDataSet();
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                SetAnyNamespace(any1, LookupString(29944));
                SetMinOccurs(any1, new decimal(0));
                SetMaxOccurs(any1, decimal.MaxValue);
                SetAnyProcessContents(any1, global::System.Xml.Schema.XmlSchemaContentProcessing.Lax);
                AddSchemaObject(GetGroupItems(sequence), any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                SetAnyNamespace(any2, LookupString(30012));
                SetMinOccurs(any2, new decimal(1));
                SetAnyProcessContents(any2, global::System.Xml.Schema.XmlSchemaContentProcessing.Lax);
                AddSchemaObject(GetGroupItems(sequence), any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                SetAttributeName(attribute1, LookupString(30098));
                SetAttributeFixedValue(attribute1, GetDataSetNamespace(ds));
                AddSchemaObject(GetComplexTypeAttributes(type), attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                SetAttributeName(attribute2, LookupString(30120));
                SetAttributeFixedValue(attribute2, LookupString(30150));
                AddSchemaObject(GetComplexTypeAttributes(type), attribute2);
                SetComplexTypeParticle(type, sequence);
                global::System.Xml.Schema.XmlSchema dsSchema = ((global::System.Xml.Schema.XmlSchema)(GetSchemaSnapshot(ds)));
                if (ContainsSchemaNamespace(xs, GetTargetNamespace(dsSchema))) {
                    global::System.IO.MemoryStream s1 = new global::System.IO.MemoryStream();
                    global::System.IO.MemoryStream s2 = new global::System.IO.MemoryStream();
                    try {
                        global::System.Xml.Schema.XmlSchema schema = null;
                        WriteSchema(dsSchema, s1);
                        global::System.Collections.IEnumerator schemas = ((global::System.Collections.IEnumerator)(GetEnumeratorOf(GetSchemasByNamespace(xs, GetTargetNamespace(dsSchema)))));
                        while (ShopDeliveryBillExport.DeliveryBillExporter.MoveNextItem(schemas)) {
                            schema = ((global::System.Xml.Schema.XmlSchema)(ShopDeliveryBillExport.DeliveryBillExporter.GetCurrentItem(schemas)));
                            SetStreamLength(s2, 0L);
                            WriteSchema(schema, s2);
                            if ((GetStreamLength(s1) == GetStreamLength(s2))) {
                                SetStreamPosition(s1, 0L);
                                SetStreamPosition(s2, 0L);
                                for (; ((GetStreamPosition(s1) != GetStreamLength(s1)) 
                                            && (ReadStreamByte(s1) == ReadStreamByte(s2))); ) {
                                    ;
                                }
                                if ((GetStreamPosition(s1) == GetStreamLength(s1))) {
                                    return type;
                                }
                            }
                        }
                    }
                    finally {
                        if ((s1 != null)) {
                            CloseStream(s1);
                        }
                        if ((s2 != null)) {
                            CloseStream(s2);
                        }
                    }
                }
                AddSchema(xs, dsSchema);
                return type;
            }

            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RunStaticInit() {
                global::Startup.Initializer.Warmup();
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object LookupString(int c) {
                return global::Resources2.ResourceLookup.GetString2(c);
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetTableName(object c, object d) {
                ((global::System.Data.DataTable)(c)).TableName = (global::System.String)(d);
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void BeginTableInit(object c) {
                ((global::System.Data.DataTable)(c)).BeginInit();
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void EndTableInit(object c) {
                ((global::System.Data.DataTable)(c)).EndInit();
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysTrue() {
                return true;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysFalse() {
                return false;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTableName(object c) {
                return ((global::System.Data.DataTable)(c)).TableName;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool GetTableCaseSensitive(object c) {
                return ((global::System.Data.DataTable)(c)).CaseSensitive;
            }

            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTableDataSet(object c) {
                return ((global::System.Data.DataTable)(c)).DataSet;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool GetDataSetCaseSensitive(object c) {
                return ((global::System.Data.DataSet)(c)).CaseSensitive;
            }

            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetTableCaseSensitive(object c, bool d) {
                ((global::System.Data.DataTable)(c)).CaseSensitive = d;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTableLocale(object c) {
                return ((global::System.Data.DataTable)(c)).Locale;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetDataSetLocale(object c) {
                return ((global::System.Data.DataSet)(c)).Locale;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AreStringsDifferent(object c, object d) {
                return ((global::System.String)(c) != (global::System.String)(d));
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetTableLocale(object c, object d) {
                ((global::System.Data.DataTable)(c)).Locale = (global::System.Globalization.CultureInfo)(d);
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTableNamespace(object c) {
                return ((global::System.Data.DataTable)(c)).Namespace;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetDataSetNamespace(object c) {
                return ((global::System.Data.DataSet)(c)).Namespace;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetTableNamespace(object c, object d) {
                ((global::System.Data.DataTable)(c)).Namespace = (global::System.String)(d);
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTablePrefix(object c) {
                return ((global::System.Data.DataTable)(c)).Prefix;
            }

            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetTablePrefix(object c, object d) {
                ((global::System.Data.DataTable)(c)).Prefix = (global::System.String)(d);
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetMinimumCapacity(object c) {
                return ((global::System.Data.DataTable)(c)).MinimumCapacity;
            }

            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetMinimumCapacity(object c, int d) {
                ((global::System.Data.DataTable)(c)).MinimumCapacity = d;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetRows(object c) {
                return ((global::System.Data.DataTable)(c)).Rows;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetRowCount(object c) {
                return ((global::System.Data.InternalDataCollectionBase)(c)).Count;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetRowAt(object c, int d) {
                return ((global::System.Data.DataRowCollection)(c))[d];
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CombineDelegates(object c, object d) {
                return ((global::System.Delegate)(global::System.Delegate.Combine(((global::System.Delegate)(c)), ((global::System.Delegate)(d)))));
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object RemoveDelegate(object c, object d) {
                return ((global::System.Delegate)(global::System.Delegate.Remove(((global::System.Delegate)(c)), ((global::System.Delegate)(d)))));
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddRowToCollection(object c, object d) {
                ((global::System.Data.DataRowCollection)(c)).Add(((global::System.Data.DataRow)(d)));
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object NewRowObject(object c) {
                return ((global::System.Data.DataTable)(c)).NewRow();
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetRowItemArray(object c, object d) {
                ((global::System.Data.DataRow)(c)).ItemArray = ((global::System.Object[])(d));
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CloneTable(object c) {
                return ((global::System.Data.DataTable)(c)).Clone();
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeDataTable(object c) {
                ((global::Zenmetra.DeliveryDataSet.DeliveryBuyersDataTable)(c)).InitVars();
            }
        }
    }
}
