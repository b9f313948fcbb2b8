namespace Zenmetra
{
    // The one-line wrappers that the other pieces of this class call.
    partial class DeliveryDataSet
    {
        internal static bool ContainsSchemaNamespace(object c, object d) => ((global::System.Xml.Schema.XmlSchemaSet)c).Contains((string)d);
        internal static global::System.Data.DataRowAction GetRowAction(object c) => ((global::System.Data.DataRowChangeEventArgs)c).Action;
        internal static global::System.Type ResolveType(global::System.RuntimeTypeHandle c) => global::System.Type.GetTypeFromHandle(c);
        internal static global::System.Xml.Schema.XmlSchemaObjectCollection GetComplexTypeAttributes(object c) => ((global::System.Xml.Schema.XmlSchemaComplexType)c).Attributes;
        internal static global::System.Xml.Schema.XmlSchemaObjectCollection GetGroupItems(object c) => ((global::System.Xml.Schema.XmlSchemaSequence)c).Items;
        internal static int ReadStreamByte(object c) => ((global::System.IO.Stream)c).ReadByte();
        internal static long GetStreamLength(object c) => ((global::System.IO.MemoryStream)c).Length;
        internal static long GetStreamPosition(object c) => ((global::System.IO.MemoryStream)c).Position;
        internal static object GetChangedRow(object c) => ((global::System.Data.DataRowChangeEventArgs)c).Row;
        internal static object GetColumns(object c) => ((global::System.Data.DataTable)c).Columns;
        internal static object GetEnumeratorOf(object c) => ((global::System.Collections.IEnumerable)c).GetEnumerator();
        internal static object GetSchemasByNamespace(object c, object d) => ((global::System.Xml.Schema.XmlSchemaSet)c).Schemas((string)d);
        internal static string GetTargetNamespace(object c) => ((global::System.Xml.Schema.XmlSchema)c).TargetNamespace;
        internal static void AddColumn(object c, object d) => ((global::System.Data.DataColumnCollection)c).Add((global::System.Data.DataColumn)d);
        internal static void AddSchema(object c, object d) => ((global::System.Xml.Schema.XmlSchemaSet)c).Add((global::System.Xml.Schema.XmlSchema)d);
        internal static void AddSchemaObject(object c, object d) => ((global::System.Xml.Schema.XmlSchemaObjectCollection)c).Add((global::System.Xml.Schema.XmlSchemaObject)d);
        internal static void CloseStream(object c) => ((global::System.IO.Stream)c).Close();
        internal static void SetAnyNamespace(object c, object d) => ((global::System.Xml.Schema.XmlSchemaAny)c).Namespace = (string)d;
        internal static void SetAnyProcessContents(object c, global::System.Xml.Schema.XmlSchemaContentProcessing d) => ((global::System.Xml.Schema.XmlSchemaAny)c).ProcessContents = d;
        internal static void SetAttributeFixedValue(object c, object d) => ((global::System.Xml.Schema.XmlSchemaAttribute)c).FixedValue = (string)d;
        internal static void SetAttributeName(object c, object d) => ((global::System.Xml.Schema.XmlSchemaAttribute)c).Name = (string)d;
        internal static void SetComplexTypeParticle(object c, object d) => ((global::System.Xml.Schema.XmlSchemaComplexType)c).Particle = (global::System.Xml.Schema.XmlSchemaParticle)d;
        internal static void SetMaxOccurs(object c, decimal d) => ((global::System.Xml.Schema.XmlSchemaAny)c).MaxOccurs = d;
        internal static void SetMinOccurs(object c, decimal d) => ((global::System.Xml.Schema.XmlSchemaAny)c).MinOccurs = d;
        internal static void SetStreamLength(object c, long d) => ((global::System.IO.Stream)c).SetLength(d);
        internal static void SetStreamPosition(object c, long d) => ((global::System.IO.MemoryStream)c).Position = d;
        internal static void WriteSchema(object c, object d) => ((global::System.Xml.Schema.XmlSchema)c).Write((global::System.IO.Stream)d);
        internal static void InvokeRowChangeHandler(object c, object d, object e) => ((DeliveryBuyersRowChangeEventHandler)c)(d, (DeliveryBuyersRowChangeEvent)e);
        internal static void RemoveRow(object c, object d) => ((global::System.Data.DataRowCollection)c).Remove((global::System.Data.DataRow)d);
        internal static object GetSchemaSnapshot(object c) => ((DeliveryDataSet)c).GetSchemaSerializable();
    }
}
