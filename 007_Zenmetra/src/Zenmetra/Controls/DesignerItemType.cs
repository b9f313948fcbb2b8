namespace Zenmetra.Controls
{
    /// <summary>
    /// Kinds of element that can be placed on a label design.
    /// </summary>
    public enum DesignerItemType
    {
        /// <summary>
        /// NotSet is first, so it is the value (0) of any unassigned field.
        /// </summary>
        NotSet,
        /// <summary>
        /// 数据字段
        /// </summary>
        Field,
        /// <summary>
        /// 自定义文本
        /// </summary>
        Label,
        /// <summary>
        /// 线条
        /// </summary>
        Line,
        /// <summary>
        /// 矩形
        /// </summary>
        Rect,
        /// <summary>
        /// 图片
        /// </summary>
        Image,
        /// <summary>
        /// 二维码
        /// </summary>
        QrCode,
        /// <summary>
        /// 一维码
        /// </summary>
        Barcode
    }

   
}
