/*
 * Wraps a spreadsheet workbook in an ImportBnAndPositionViewModel, binds it as the data context,
 * then calls Init.
 */
using NPOI.SS.UserModel;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.BLL;
using Zenmetra.Common;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    public partial class ImportBnAndPosition : BaseWindow
    {
        public ImportBnAndPositionViewModel model;

        public ImportBnAndPosition(IWorkbook workbook)
        {
            InitializeComponent();
            model = new ImportBnAndPositionViewModel(workbook);
            DataContext = model;
            // Init runs after DataContext is set, so bound controls pick up whatever it loads.
            model.Init();
        }



    }
}
