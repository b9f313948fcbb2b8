/*
 * Code-behind for a batch package editing window that hands a package list to a
 * PackageBillingViewModel, binds it and refreshes its statuses.
 */
#pragma warning disable CS1591

namespace Zenmetra.Views
{
    using System.Collections.Generic;
    using Zenmetra.Models;
    using PackageBilling;

    public partial class BatchPackageEdit : Controls.BaseWindow
    {
        public BatchPackageEdit()
        {
            InitializeComponent();
        }

        private PackageBillingViewModel VM { get; set; }

        /// <summary>
        /// Chains to the parameterless constructor, so InitializeComponent runs before the view
        /// model is set up.
        /// </summary>
        public BatchPackageEdit(List<PackageInfo> packages) : this()
        {
            var vm = new PackageBillingViewModel();
            vm.SetPackages(packages);
            this.DataContext = vm;
            this.VM = vm;
            // Statuses are refreshed only after the packages are set and bound.
            vm.RefreshStatuses();
        }
    }
}
#pragma warning restore CS1591
