using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table jdareas.
    /// </summary>
    public class JDAreasInfo
    {
        public int AreaId { set; get; }
        public string AreaName { set; get; } = "";
        public int Level { set; get; }
        public int ParentId { set; get; }
        public int Status { set; get; }
    }
}
