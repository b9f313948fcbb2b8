/*
 * Window that builds a JDAreaUpdateViewModel from the login info and a reference to itself, then
 * binds it as DataContext.
 */
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Common.Models;


namespace Zenmetra
{
    public partial class JDAreasUpdate : BaseWindow
    {
        public JDAreasUpdate(LoginInfo loginInfo)
        {
            InitializeComponent();
            ViewModel = new JDAreaUpdateViewModel(loginInfo, this);
            DataContext = ViewModel;
        }

        public JDAreaUpdateViewModel ViewModel { get; set; }

    }
}
