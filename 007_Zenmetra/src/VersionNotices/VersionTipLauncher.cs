/*
 * Shows the version tip window modally; ShowVersionTip blocks until the window closes and ignores
 * the dialog's result.
 */
namespace VersionNotices
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using Zenmetra.Common.Models;

    internal class VersionTipLauncher
    {
        internal static void ShowVersionTip()
        {
            Zenmetra.Views.VersionTip versionTip = new Zenmetra.Views.VersionTip();
            bool? flag = versionTip.ShowDialog();
        }
    }
}
