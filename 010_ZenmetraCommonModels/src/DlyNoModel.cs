namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 导入的快递单号 (row of table ImportTradeNo)
    /// </summary>
    public class DlyNoModel
    {
        public string DlyNo { set; get; }
        public string DlyForm { set; get; }
        public bool IsEnable { set; get; }
        /// <summary>
        /// 显示颜色 (colour name, e.g. "Black")
        /// </summary>
        public string ComplateColor { set; get; }
    }
}
