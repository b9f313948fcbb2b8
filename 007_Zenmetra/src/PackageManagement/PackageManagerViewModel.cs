/*
 * View model for a dialog in which the user picks one package of a merged trade group and adds the
 * current trade to it. The constructor only stores the merged code and trade; a caller must run
 * LoadPackages, which fills PackageList and, when packages exist, selects the first and loads its
 * items and operation logs through LoadPackageDetails. The same detail loading runs through
 * SelectedPackageChangedCommand when the selection changes. SaveCommandExecute checks the
 * selection, asks for confirmation, calls the package logic to add the trade, and logs and reports
 * the outcome.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using Dialogs;
using MySql.Data.MySqlClient;
using OpLogging;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
namespace PackageManagement
{
    class PackageManagerViewModel : ZenmetraViewModel
    {

        /// <summary>
        /// Business-logic objects are static, so every instance of this view model shares them.
        /// </summary>
        private static readonly Package packageBll = new Zenmetra.BLL.Package();
        private static readonly PackageItem packageItemBll = new Zenmetra.BLL.PackageItem();
        private static readonly MergedTrade mergedTradeBll = new Zenmetra.BLL.MergedTrade();
        private static readonly OpLog opLogBll = new Zenmetra.BLL.OpLog();
        
        /// <summary>
        /// Nothing is loaded here; PackItemList and OpLogList stay null until LoadPackageDetails
        /// runs.
        /// </summary>
        public PackageManagerViewModel(string mergedCode, TradeInfo trade)
        {
            MergedCode = mergedCode;
            SetCurrentTrade(trade);
            SelectedPackageChangedCommand = new DelegateCommand(LoadPackageDetails);
        }

        private ObservableCollection<PackageInfo> packageList;

        public ObservableCollection<PackageInfo> PackageList
        {
            // Lazily creates an empty collection, so a binding reads an empty list rather than
            // null before LoadPackages.
            get { return packageList ?? (packageList = new ObservableCollection<PackageInfo>()); }
            set
            {
                if (packageList != value)
                {
                    packageList = value;
                    // The notification name comes from a resource lookup, so it must resolve to
                    // this property's name or bound controls will not refresh.
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(241052));
                }
            }
        }
        /// <summary>
        /// The field is typed object and the getter casts it; the setter compares by reference, so
        /// assigning the same package again raises no notification.
        /// </summary>
        private object selectedPackage;
        public PackageInfo SelectedPackage
        {
            get { return (PackageInfo)this.selectedPackage; }
            set
            {
                if (selectedPackage != value)
                {
                    selectedPackage = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(241078));
                }
            }
        }
        private ObservableCollection<PackageItemInfo> packItemList;
        public ObservableCollection<PackageItemInfo> PackItemList
        {
            get { return this.packItemList; }
            set
            {
                if (packItemList != value)
                {
                    packItemList = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(241112));
                }
            }
        }
        private ObservableCollection<OpLogInfo> opLogList;
        public ObservableCollection<OpLogInfo> OpLogList
        {
            get { return this.opLogList; }
            set
            {
                if (opLogList != value)
                {
                    opLogList = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(241140));
                }
            }
        }
        private DelegateCommand selectedPackageChangedCommand;
        public DelegateCommand SelectedPackageChangedCommand
        {
            get { return this.selectedPackageChangedCommand; }
            set { this.selectedPackageChangedCommand = value; }
        }


        public void LoadPackages()
        {            
            var bllMerged = new MergedTrade();
            // The merged id is looked up from the code on each load rather than cached.
            long _mergeId = bllMerged.GetMergedIdByMergedCode(MergedCode);


            var bll = new Package();
            var _packageList = bll.GetByMergedId(_mergeId);
            // On a null result PackageList keeps its previous contents and the details are not
            // reloaded.
            if (_packageList != null)
            {
                foreach (var packInfo in _packageList)
                {
                    // Every loaded package starts with its error flag cleared.
                    packInfo.IsError = false;
                }
                this.PackageList = new ObservableCollection<PackageInfo>(_packageList);
                // An empty result leaves SelectedPackage and the detail lists as they were.
                if (this.PackageList.Count > 0)
                {
                    this.SelectedPackage = PackageList[0];
                    // Setting SelectedPackage in code does not run the command, so details are
                    // loaded explicitly here.
                    LoadPackageDetails();
                }
            }
        }


        private void LoadPackageDetails()
        {
            bool _isFindItem = false;
            // The assignment inside the test makes the condition simply SelectedPackage != null;
            // items are fetched by package id with null as the second argument.
            if ((_isFindItem = SelectedPackage != null) != false)
            {   
                PackItemList = new ObservableCollection<PackageItemInfo>(
                    packageItemBll.GetByPackageId(SelectedPackage.PackageId, null)
                    );                
            }
            else
            {
                // With no selection, both lists are replaced with empty collections so the detail
                // grids clear.
                PackItemList = new ObservableCollection<PackageItemInfo>();
            }


            if ((_isFindItem = SelectedPackage != null) != false)
            {
                // Logs are fetched for the package id under the package operation type.
                OpLogList = new ObservableCollection<OpLogInfo>(
                    opLogBll.GetByOpId(SelectedPackage.PackageId, OpType.Package)
                    );
            }
            else
            {
                OpLogList = new ObservableCollection<OpLogInfo>();
            }           
        }




        private TradeInfo currentTrade;

        protected override void SaveCommandExecute(Window c)
        {
            string message = default(string);

            // Without a selected package the user is told so and the dialog stays open.
            bool _conditionFlag = this.SelectedPackage == null;    
            if (_conditionFlag != false)            
            {
                message = Resources2.ResourceLookup.GetString2(241162);
                MessageBoxHelper.ShowMessage(message, Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Packages with ShipStatus 1 or Status 5 are refused before any confirmation is shown.
            if (SelectedPackage.ShipStatus == 1 || SelectedPackage.Status == 5)
            {
                message = Resources2.ResourceLookup.GetString2(241186);
                MessageBoxHelper.ShowMessage(message, Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The confirmation text is formatted with the trade number as {0} and the package id
            // as {1}; the same argument order is used for the later messages.
            message = string.Format(Resources2.ResourceLookup.GetString2(241274), GetCurrentTrade().TradeNo, this.SelectedPackage.PackageId);
            if (MessageBoxHelper.ShowMessage(message, Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }

            // AddTradeToPackage reports success as a bool; the selected package and current trade
            // are passed as they are.
            bool _res = packageBll.AddTradeToPackage(this.SelectedPackage, GetCurrentTrade());
            if (_res)
            {
                message = string.Format(Resources2.ResourceLookup.GetString2(241328), GetCurrentTrade().TradeNo, this.SelectedPackage.PackageId);
                // Only a successful add writes an operation log entry, keyed by the package id.
                OpLogFacade.LogSecondaryOp(this.SelectedPackage.PackageId, message);
                MessageBoxHelper.ShowMessage(message, Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {                    
                message = string.Format(Resources2.ResourceLookup.GetString2(241378), GetCurrentTrade().TradeNo, this.SelectedPackage.PackageId);
                MessageBoxHelper.ShowMessage(message, Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            // Reached after both success and failure, so the dialog closes with a true result
            // either way; validation failures and a cancelled confirmation return earlier and
            // leave it open.
            c.DialogResult = true;
        }
        private string mergedCode;
        private string MergedCode
        {
            get { return this.mergedCode; }
            set { this.mergedCode = value; }
        }
        /// <summary>
        /// Accessors around currentTrade, which is set once in the constructor.
        /// </summary>
        private TradeInfo GetCurrentTrade()
        {            
            return currentTrade;
        }
        private void SetCurrentTrade(TradeInfo trade)
        {
            this.currentTrade = trade;
        }
    }
}
