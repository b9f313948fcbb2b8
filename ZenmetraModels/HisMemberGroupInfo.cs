using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table HisMemberGroup.
    /// </summary>
    public class HisMemberGroupInfo
    {
        public string FilterSql { set; get; } = "";
        public int GroupID { set; get; }
        public string GroupName { set; get; } = "";
        public string GroupRemark { set; get; } = "";
        public bool IsReadonly { set; get; }
        public int ParentID { set; get; }
        public int ShopID { set; get; }
    }
}
