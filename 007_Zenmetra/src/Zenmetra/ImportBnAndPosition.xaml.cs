using NPOI.HSSF.UserModel;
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

        /// <summary>
        /// This constructor only loads the XAML layout and does not assign the model field.
        /// </summary>
        public ImportBnAndPosition()
        {
            InitializeComponent();
        }



    }
}
