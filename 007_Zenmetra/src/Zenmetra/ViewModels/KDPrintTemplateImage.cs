namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 打印模板中的图片
    /// </summary>
    public class KDPrintTemplateImage
    {
        public string ImagePath { get; set; }

        /// <summary>
        /// True draws the picture at its own size from the position's corner; false stretches it.
        /// </summary>
        public bool OriginalSize { get; set; }

        public System.Drawing.Rectangle position { get; set; }
    }
}
