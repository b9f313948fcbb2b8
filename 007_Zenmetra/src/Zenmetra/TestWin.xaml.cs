/*
 * Code-behind for a WPF window whose constructor only builds the XAML-declared layout; it has no
 * further logic.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Utility;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Zenmetra.ViewModels;
namespace Zenmetra
{
    /// <summary>
    /// TestWin.xaml 的交互逻辑
    /// </summary>
    public partial class TestWin : Window
    {
        public TestWin()
        {
            InitializeComponent();
        }
    }
}
