using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// DDL helper for ZenmetraTables.CreateTableField.
    /// </summary>
    public class InitColumn
    {
        public string DefaultValue { set; get; } = "";
        public string FieldDesc { set; get; } = "";
        public string FieldName { set; get; } = "";
        public string FieldType { set; get; } = "";
    }
}
