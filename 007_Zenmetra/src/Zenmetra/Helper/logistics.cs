namespace Zenmetra.Helper
{
    /// <summary>
    /// Holds only a carrier's name and code; both stay null until assigned.
    /// </summary>
    public class logistics
    {
        public logistics(){}

        /// <summary>
        /// 物流公司名称
        /// </summary>
        public string name { get; set; }


        /// <summary>
        /// 物流公司code
        /// </summary>
        public string code { get; set; }
    }
}
