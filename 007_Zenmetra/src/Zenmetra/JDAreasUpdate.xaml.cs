using Zenmetra.ViewModels;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Common.Models;


namespace Zenmetra
{
    public partial class JDAreasUpdate : BaseWindow
    {
        public JDAreasUpdate()
        {

            InitializeComponent();

        }

        /// <summary>
        /// Nothing in this class assigns ViewModel or sets DataContext.
        /// </summary>
        public JDAreaUpdateViewModel ViewModel { get; set; }

    }
}
