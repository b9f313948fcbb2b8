/*
 * Tip window that binds its content to an anonymous object exposing the window's Tag as
 * ContentMsg.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Zenmetra.Utility;
using Zenmetra.Controls;
using Zenmetra.Models;
using DevExpress.Data.Filtering;
namespace Zenmetra.Views
{
    public partial class VersionTip : BaseWindow
    {
        public VersionTip()
        {
            InitializeComponent();
            // Tag is read once here, so a Tag set after construction is not shown.
            this.DataContext = new { ContentMsg = this.Tag };
        }
    }
}
