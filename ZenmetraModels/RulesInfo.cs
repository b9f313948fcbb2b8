using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table Rules.
    /// </summary>
    public class RulesInfo : Selectable
    {
        public string AreaName { set; get; } = "";
        public string CityName { set; get; } = "";
        public int DeleteStatus { set; get; }
        public string FormName { set; get; } = "";
        public int ID { set; get; }
        public string NoSendAdd { set; get; } = "";
        public int Priority { set; get; }
        public string ProvinceName { set; get; } = "";
    }
}
