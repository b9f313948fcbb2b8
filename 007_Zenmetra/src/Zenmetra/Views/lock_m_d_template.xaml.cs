using System.Windows;

namespace Zenmetra.Views
{
	/// <summary>
	/// LockMDTemplate.xaml 的交互逻辑
	/// </summary>
    public partial class LockMDTemplate : Zenmetra.Controls.BaseWindow
	{
        #region 构造函数
        /// <summary>
        /// Only loads the XAML; the window holds an empty Grid. The flag is not read.
        /// </summary>
        public LockMDTemplate(bool c)
        {
            this.InitializeComponent();
        }
        #endregion

    }
}
