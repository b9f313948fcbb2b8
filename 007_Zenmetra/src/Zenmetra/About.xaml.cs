/*
 * Fills the About window with the assembly version, both in full and as the build number alone,
 * and closes the window from its close button.
 */
using Zenmetra.DAL;
using System.Windows;
using System.Windows.Controls;

namespace Zenmetra
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public partial class About : Zenmetra.Controls.BaseWindow
    {
        public About()
        {
            this.InitializeComponent();
            System.Version version = Persistence.StartupHelper.AssemblyVersion;
            lblVer.Content = version.ToString();
            lblBuild.Content = version.Build.ToString();
            btnClose.Click += delegate { Close(); };
        }
    }
}
