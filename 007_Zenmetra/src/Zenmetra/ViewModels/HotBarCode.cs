using System.Drawing;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 条码
    /// </summary>
    public class HotBarCode:HotFieldItem
    {
        /// <summary>
        /// 条码类型
        /// </summary>
        public BarcodeLib.BarCodeType BarCodeType { get; set; }

        /// <summary>
        /// 坐标
        /// </summary>
        public Rectangle Position { get; set; }
    }
}
