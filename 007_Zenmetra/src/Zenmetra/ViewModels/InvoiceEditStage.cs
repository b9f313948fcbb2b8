namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Invoice print stage names. OpenFile marks a failure reading the template file rather than a
    /// section of the printout.
    /// </summary>
    public class InvoiceEditStage
    {
        /// <summary>
        /// 打印发票头
        /// </summary>
        public const string Header = "Header";
        /// <summary>
        /// 打印发票内容
        /// </summary>
        public const string Content = "Content";
        /// <summary>
        /// 打印发票尾
        /// </summary>
        public const string Footer = "Footer";
        /// <summary>
        /// 读取模板文件失败
        /// </summary>
        public const string OpenFile = "OpenFile";
    }
}
