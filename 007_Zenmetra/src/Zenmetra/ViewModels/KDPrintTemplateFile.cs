using System.IO;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 开单打印模板文件
    /// </summary>
	public class KDPrintTemplateFile {
        /// <summary>
        /// 文件名
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string Name {
            // Drops folder and extension, so "a\Label.xml" shows as "Label"; a null Filename gives
            // null.
            get {
                return Path.GetFileNameWithoutExtension(this.Filename);
            }
        }

        /// <summary>
        /// 重写ToString方法
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Kept identical to Name so list text matches the display name.
            return Path.GetFileNameWithoutExtension(this.Filename);
        }
    }
}
