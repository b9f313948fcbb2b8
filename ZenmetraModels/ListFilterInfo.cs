using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table ListFilter.
    /// </summary>
    public class ListFilterInfo
    {
        public string Caption { set; get; } = "";
        public string FilterString { set; get; } = "";
        public int ListIdent { set; get; }
    }
}
