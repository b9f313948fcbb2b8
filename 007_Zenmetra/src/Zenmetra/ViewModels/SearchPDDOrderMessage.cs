/*
 * Holds one order-search result entry as strings and two flags, with no logic except that the
 * constructor starts IsOutput as true.
 */
namespace Zenmetra.ViewModels
{
    public class SearchPDDOrderMessage
    {
        #region 属性

        /// <summary>
        /// 交易号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 提交时间。
        /// </summary>
        public string Created { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// 字体颜色
        /// </summary>
        public string FontForeground { get; set; }

        /// <summary>
        /// Starts false, the bool default, because the constructor does not set it.
        /// </summary>
        public bool IsSuccess { get; set; }

        public bool IsOutput { get; set; }
        #endregion
        #region 构造器

        /// <summary>
        /// 构造器
        /// </summary>
        public SearchPDDOrderMessage()
        {
            // Every new instance starts with this flag true, so a caller has to set it false
            // explicitly.
            IsOutput = true;
        }
        #endregion
    }
    
}
