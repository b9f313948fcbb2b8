/*
 * Window opened for one user-forms record: the constructor passes that record to a new view model
 * and binds the window to it.
 */
namespace Zenmetra
{
    using Controls;
    using Utility;
    using ViewModels;

    /// <summary>
    /// Interaction logic for SetServiceParams.xaml
    /// </summary>
    public partial class SetServiceParams : BaseWindow
    {
        public SetServiceParams(Zenmetra.Models.UserDlyFormsInfo userDlyFormsInfo)
        {
            InitializeComponent();
            ViewModel = new SetServiceParamsViewModel(userDlyFormsInfo);
            DataContext = ViewModel;
        }

        #region ViewModel

        /// <summary>
        /// Public setter, but replacing it later does not update DataContext.
        /// </summary>
        public SetServiceParamsViewModel ViewModel { get;  set; }

        #endregion
    }
}
