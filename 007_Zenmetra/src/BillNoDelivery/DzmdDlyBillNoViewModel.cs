/*
 * Lists stored waybill-number records and cancels them through the Cainiao waybill service.
 * LoadBillNos fills the bound collection from the guid BLL store. The back-out command shows a
 * progress window, then on a background task cancels each listed record under its shop's login.
 * After that loop it removes the cancelled records from the collection and from both BLL stores.
 * The BLL objects are static, shared by every instance and created once by the static constructor.
 */
using DevExpress.Mvvm;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Views;
using System.Windows.Controls;

namespace BillNoDelivery
{
    class DzmdDlyBillNoViewModel : Zenmetra.ViewModels.ZenmetraViewModel
    {
        static readonly object log;

        object selection;
        /// <summary>
        /// Held as object and cast to its BLL type at each use.
        /// </summary>
        static readonly object dlyBillNoGuidBll;
        static readonly object dlyBillNoBll;
        static readonly object shopBll;
        ObservableCollection<Zenmetra.Models.DzmdDlyBillNoGuidInfo> dzmdDlyBillNoList;
        DelegateCommand backOutDzmdDlyBillNoCommand;
        public DevExpress.Mvvm.DelegateCommand BackOutDzmdDlyBillNoCommand { get => backOutDzmdDlyBillNoCommand; set { backOutDzmdDlyBillNoCommand = value; } }
        public DzmdDlyBillNoViewModel()
        {
            BackOutDzmdDlyBillNoCommand = new DelegateCommand(BackOutDzmdDlyBillNo);
        }
        public ObservableCollection<Zenmetra.Models.DzmdDlyBillNoGuidInfo> DzmdDlyBillNoList
        {
            get
            {
                return dzmdDlyBillNoList;
            }
            set
            {
                // Assigning the same collection instance again raises no change notification.
                if (dzmdDlyBillNoList != value)
                {
                    dzmdDlyBillNoList = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(193678));
                }
            }
        }
        public void LoadBillNos()
        {
            // Replaces the whole collection rather than clearing it, so bindings get a single
            // notification through the setter.
            DzmdDlyBillNoList = new ObservableCollection<Zenmetra.Models.DzmdDlyBillNoGuidInfo>(((Zenmetra.BLL.DzmdDlyBillNoGuid)dlyBillNoGuidBll).GetAll());
        }
        /// <summary>
        /// Runs the cancellation on a thread-pool task so the UI thread stays free to show the
        /// progress window; the task body closes that window at the end of a normal run and in its
        /// catch block.
        /// </summary>
        void BackOutDzmdDlyBillNo()
        {
            DzmdDlyBillNoViewModel Owner = this;
            Zenmetra.Views.ProgressWindow waitWin = new Zenmetra.Views.ProgressWindow(Resources2.ResourceLookup.GetString2(166128));
            waitWin.Show();
            System.Action DeleteSelectedBillNos = () => {
                try
                {
                    CainiaoWaybillApi.WaybillPrinter printer = new CainiaoWaybillApi.WaybillPrinter();
                    List<Zenmetra.Models.DzmdDlyBillNoGuidInfo> cancelledList = new List<Zenmetra.Models.DzmdDlyBillNoGuidInfo>();
                    foreach (Zenmetra.Models.DzmdDlyBillNoGuidInfo billNo in Owner.DzmdDlyBillNoList)
                    {
                        // The login comes from the saved shop collection by ShopId, falling back
                        // to the dialog helper; if both give null, a message is shown, the entry
                        // is skipped and the loop goes on.
                        Zenmetra.ViewModels.LoginInfo loginInfo = LoginSupport.ShopLoader.LoadShopCollection().Get(billNo.ShopId);
                        if (null == loginInfo)
                        {
                            loginInfo = ShopManagement.ShopDialogHelper.ResolveLoginInfo();
                        }
                        if (null == loginInfo)
                        {
                            waitWin.CloseWin();
                            Dialogs.MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetCurrentWindow(), Resources2.ResourceLookup.GetString2(337356), Resources2.ResourceLookup.GetString2(732));
                            continue;
                        }
                        if (!loginInfo.IsOnline)
                        {
                            waitWin.CloseWin();
                            Dialogs.MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetCurrentWindow(), string.Format(Resources2.ResourceLookup.GetString2(335974), loginInfo.ShopName), Resources2.ResourceLookup.GetString2(732));
                            // One offline shop ends the cancelling run; waybills already cancelled
                            // in this pass are still removed below.
                            break;
                        }
                        string result = printer.CancelCainiaoWaybill(billNo.DlyBillNo, new List<string> { billNo.DlyBillNoGuid }, billNo.TBCode, loginInfo);
                        // An empty result string counts as success; any other text leaves the
                        // entry in the list and in both stores.
                        if (result.Length == 0)
                        {
                            cancelledList.Add(billNo);
                        }
                    }
                    // Removal waits until the first loop ends because the collection being
                    // enumerated cannot be changed inside its own foreach. If an exception leaves
                    // the first loop, this step never runs and nothing is removed.
                    foreach (Zenmetra.Models.DzmdDlyBillNoGuidInfo cancelled in cancelledList)
                    {
                        // The collection is bound to the UI, so it is changed through the
                        // application dispatcher; Invoke blocks until the removal is done, before
                        // the store rows are deleted.
                        System.Windows.Application.Current.Dispatcher.Invoke(() => { Owner.DzmdDlyBillNoList.Remove(cancelled); });
                        ((Zenmetra.BLL.DzmdDlyBillNoGuid)dlyBillNoGuidBll).Delete(cancelled.ID);
                        ((Zenmetra.BLL.DzmdDlyBillNo)dlyBillNoBll).Delete(cancelled.TBCode, cancelled.DlyBillNo);
                    }
                    waitWin.CloseWin();
                }
                catch (Exception ex) { waitWin.CloseWin(); Dialogs.MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetCurrentWindow(), ex.Message, Resources2.ResourceLookup.GetString2(732)); } };
            (new System.Threading.Tasks.Task(DeleteSelectedBillNos)).Start();
        }
        /// <summary>
        /// Creates the logger and the BLL objects once for all instances, before the first instance
        /// is built.
        /// </summary>
        static DzmdDlyBillNoViewModel()
        {
            log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            dlyBillNoGuidBll = new Zenmetra.BLL.DzmdDlyBillNoGuid();
            dlyBillNoBll = new Zenmetra.BLL.DzmdDlyBillNo();
            shopBll = new Zenmetra.BLL.Shop();
        }
    }
}
