using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table groupcondition.
    /// </summary>
    public class GroupConditionInfo
    {
        public string Filed { set; get; } = "";
        public int GroupID { set; get; }
        public int ID { set; get; }
        public string Val { set; get; } = "";
    }
}
