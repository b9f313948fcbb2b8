/*
 * Helper objects for the print view model record a delivery bill number before printing and
 * preview delivery bills one shop at a time. A separate bindable row model carries one trade's
 * shipping details. RunPrintFlow checks the trade held in TradeContext and inserts a bill number
 * record unless the number is already stored or the trade's state or ship status matches the
 * checked values. GroupPrintContext takes one key/value pair of a shop-keyed trade grouping, fills
 * its shared ShopBillContext, builds a delivery data set and opens a modal report view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using System.Windows.Controls;
using Zenmetra.ViewModels.DlyPrintViewModels;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public partial class PrintJdDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        private sealed partial class BillNoFormContext
        {
            /// <summary>
            /// 保存即将打印的运单号
            /// </summary>
            public void RunPrintFlow()
            {
                // Failures are logged and swallowed, so a failed insert does not stop the caller's
                // print flow.
                try
                {
                    // Any one of the three conditions skips the insert; the service lookup runs
                    // first, and the state checks are evaluated only when it returns false.
                    bool printed = DzmdDlyBillNoService.Exists(TradeContext.tradeInfo.DlyBillNo)
                        || TradeContext.tradeInfo.StateInt == 3
                        || TradeContext.tradeInfo.ShipStatus == 1;
                    if (!printed)
                    {
                        // The record ties the bill number to the current form's delivery company
                        // code and the logged-in default shop.
                        DzmdDlyBillNoInfo model = new DzmdDlyBillNoInfo();
                        model.DlyBillNo = TradeContext.tradeInfo.DlyBillNo;
                        model.TBCode = currentDlyFormsInfo.DlyCorpTBCode;
                        model.ShopId = LoginSupport.ShopLoader.DefaultLogin.ShopId;
                        // Local time, not UTC.
                        model.CreateTime = DateTime.Now;
                        DzmdDlyBillNoService.Add(model);
                    }
                }
                catch (Exception e)
                {
                    logger.Error(Resources2.ResourceLookup.GetString2(333412), e);
                }
            }
        }

        /// <summary>
        /// Predicate object whose IsSameTrade method compares a trade against the stored tradeNo.
        /// </summary>
        private sealed class TradeNoMatcher
        {
            public string tradeNo;

            public bool IsSameTrade(TradeInfo o)
            {
                // This is ordinal, case-sensitive equality, and o.TradeNo must not be null or the
                // call throws NullReferenceException.
                return o.TradeNo.Equals(tradeNo);
            }
        }

        /// <summary>
        /// Mutable holder shared with GroupPrintContext, which overwrites all three fields on each
        /// ShowReportDialog call.
        /// </summary>
        private sealed class ShopBillContext
        {
            public string key;
            public List<TradeInfo> tmp;
            public ShopInfo shopInfo;
        }

        private sealed class GroupPrintContext
        {
            public ShopBillContext group;
            public KeyValuePair<string, List<TradeInfo>> templist;
            public PrintJdDlyAndInvoiceViewModel owner;

            /// <summary>
            /// 按店铺预览面单
            /// </summary>
            public void ShowReportDialog()
            {
                try
                {
                    group.key = templist.Key;
                    // The key must be a decimal integer string: "12" selects shop 12, while a
                    // non-numeric key throws FormatException, which is logged and rethrown below.
                    int shopId = Convert.ToInt32(group.key);
                    group.tmp = templist.Value;
                    // The shop found by that id is passed both to the data set builder and to the
                    // view.
                    group.shopInfo = LoginSupport.ShopLoader.LoadShopCollection().Get(shopId);

                    DeliveryDataSet dataSet = DeliveryBills.DeliveryBillBuilder.BuildDeliveryDataSet(group.tmp, group.shopInfo);
                    BillReportView view = new BillReportView(false, owner.appConfigs, group.shopInfo);

                    // When no setting is stored for the shop, a default instance is used so the
                    // PrintStub comparison below can still run.
                    DeliveryBillSettingInfo setting = new Zenmetra.BLL.DeliveryBillSetting().GetModel(shopId);
                    if (setting == null)
                    {
                        setting = new DeliveryBillSettingInfo();
                    }

                    // The third argument is true only when PrintStub equals the looked-up resource
                    // string; the second is always true here.
                    view.ViewModel.SetUIData(dataSet, true, setting.PrintStub == Resources2.ResourceLookup.GetString2(23066));
                    // Blocks until the preview window closes.
                    view.ShowDialog();
                }
                catch (Exception ex)
                {
                    logger.Error(Resources2.ResourceLookup.GetString2(333532), ex);
                    // Unlike RunPrintFlow, errors are rethrown after logging, so the caller sees
                    // preview failures.
                    throw;
                }
            }
        }
    }
}

namespace Zenmetra.ViewModels.DlyPrintViewModels
{
    /// <summary>
    /// 订单视图模型
    /// </summary>
    public class SmartShipTradesModel : System.ComponentModel.INotifyPropertyChanged
    {

        #region 属性
        private string _tradeNo;
        /// <summary>
        /// 订单编号（淘宝or流水号）
        /// </summary>
        public string TradeNo
        {
            get { return _tradeNo; }
            set
            {
                _tradeNo = value;
                OnPropertyChanged("TradeNo");
            }
        }

        private string _dlyCorp;
        /// <summary>
        /// 物流公司
        /// </summary>
        public string DlyCorp
        {
            get { return _dlyCorp; }
            set
            {
                _dlyCorp = value;
                OnPropertyChanged("DlyCorp");
            }
        }

        private string _dlyBillNo;
        /// <summary>
        /// 物流单号
        /// </summary>
        public string DlyBillNo
        {
            get { return _dlyBillNo; }
            set
            {
                _dlyBillNo = value;
                OnPropertyChanged("DlyBillNo");
            }
        }

        private string _dlyForm;
        /// <summary>
        /// 物流模板
        /// </summary>
        public string DlyForm
        {
            get { return _dlyForm; }
            set
            {
                _dlyForm = value;
                OnPropertyChanged("DlyForm");
            }
        }

        private string _desc;
        /// <summary>
        /// 　描述
        /// </summary>
        public string Desc
        {
            get { return _desc; }
            set { _desc = value; OnPropertyChanged("Desc"); }
        }

        #endregion

        #region notify propperchanged
        /// <summary>
        /// Backing delegate for PropertyChanged; it is null while no handler is attached.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent;

        /// <summary>
        /// The property changed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free add: combine the new handler with the current list and swap it in only if
            // the field is unchanged; otherwise retry with the newer value.
            add
            {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, combined, assumed);
                }
                while ((handler != assumed));
            }

            // Same compare-and-swap loop for removal; removing a handler that is not attached
            // leaves the list as it was.
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    System.ComponentModel.PropertyChangedEventHandler removed = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, removed, assumed);
                }
                while ((handler != assumed));
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="prpeytyName">Name of the prpeyty.</param>
        public void OnPropertyChanged(string prpeytyName)
        {
            // Each setter passes its property name as a literal, so it must match the property
            // name for bindings to refresh.
            if (PropertyChangedEvent != null)
                this.PropertyChangedEvent(this, new System.ComponentModel.PropertyChangedEventArgs(prpeytyName));
        }

        #endregion
    }
}
