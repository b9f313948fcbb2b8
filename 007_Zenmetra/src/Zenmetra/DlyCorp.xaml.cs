/*
 * Window whose only setup is loading its markup and binding it to a new corporate-info view model.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    public partial class DlyCorp : BaseWindow
    {
        public DlyCorp()
        {
            InitializeComponent();
            DataContext = new CorpInfoEditor.CorpInfoViewModel();
        }
    }
}
