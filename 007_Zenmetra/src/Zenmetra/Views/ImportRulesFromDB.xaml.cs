/*
 * Code-behind for the rules import window; the constructor only loads the XAML and sets no data
 * context or handlers.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;

using Zenmetra.Controls;
namespace Zenmetra.Views
{
    /// <summary>
    /// ImportRulesFromDB.xaml 的交互逻辑
    /// </summary>
    public partial class ImportRulesFromDB : BaseWindow
    {
        public ImportRulesFromDB()
        {
            InitializeComponent();
        }
    }
}
