/*
 * Builds the super trust window around a view model made from the login info and package list,
 * then binds it, initializes it and keeps it in a static field.
 */
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using System.Collections.Generic;
using Zenmetra.ViewModels;
namespace Zenmetra.Views
{
	/// <summary>
	///超级托管
	/// </summary>
	public partial class SuperTrustLogistics : BaseWindow
	{
	    /// <summary>
	    /// Shared by all instances, and each new window overwrites it with its own view model.
	    /// </summary>
	    private static SuperTrustLogisticsViewModel instance;

	    public SuperTrustLogistics(LoginInfo loginInfo, List<PackageInfo> package)
        {
            InitializeComponent();
			
            
		    var viewModel = new SuperTrustLogisticsViewModel(loginInfo, package);
            DataContext = viewModel;
			viewModel.Init();
		    instance = viewModel;
        }
	}
}
