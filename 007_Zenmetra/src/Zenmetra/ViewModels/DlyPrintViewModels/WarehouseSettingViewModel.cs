/*
 * Backs a warehouse-setting screen where the user picks a shop, queries the Cainiao smart-delivery
 * warehouse strategies for that shop, and saves one chosen strategy's warehouse id with the shop
 * id into app configuration. The constructor fills the shop list once, keeping only entries that
 * Is写淘宝 accepts. Search replaces DeliveryStrategyInfoDomains with the query result, and
 * WriteWareHouseInfo receives one of those rows as its command parameter. Both commands read the
 * shop from ShoplistBinding.ShoplistSelectedItem, so a shop must be selected first, and both only
 * log exceptions rather than showing them.
 */
using DevExpress.Mvvm;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Zenmetra.Models;
using Zenmetra.ViewModels.Models;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using log4net;
using System.Reflection;
using ConfigAccess;
using SmartDeliveryIntegration;
using DeliveryStrategyInfoDomain = Top.Api.Response.CainiaoSmartdeliveryStrategyWarehouseIQueryResponse.DeliveryStrategyInfoDomain;

namespace Zenmetra.ViewModels.DlyPrintViewModels
{
    public class WarehouseSettingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// The logger is named after the declaring type, so entries are tagged with this view
        /// model's class name.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public WarehouseSettingViewModel(DevExpress.Xpf.Editors.ComboBoxEdit cmbShops, DevExpress.Xpf.Grid.GridControl gridControl, System.Windows.Controls.Button btnSave)
        {
            SearchCommand = new DelegateCommand(Search);
            WriteWareHouseInfoCommand = new DelegateCommand<DeliveryStrategyInfoDomain>(WriteWareHouseInfo);
            // The shop list is loaded and filtered only here, so shops added to the source later
            // do not appear until a new view model is built.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo>(System.Linq.Enumerable.Where(LoginSupport.ShopLoader.LoadShopCollection().List, Is写淘宝)) };
        }

        private ShoplistBindingViewModel _ShoplistBinding;
        public ShoplistBindingViewModel ShoplistBinding
        {
            get
            {
                return _ShoplistBinding;
            }
            set
            {
                // Notification is raised only when a different instance is assigned; assigning the
                // same object again is silent.
                if (_ShoplistBinding != value)
                {
                    _ShoplistBinding = value;
                    RaisePropertyChanged("ShoplistBinding");
                }
            }
        }

        private DlyCorpBindingViewModel _DlyCorpBinding;
        public DlyCorpBindingViewModel DlyCorpBinding
        {
            get
            {
                return _DlyCorpBinding;
            }
            set
            {
                if (_DlyCorpBinding != value)
                {
                    _DlyCorpBinding = value;
                    RaisePropertyChanged("DlyCorpBinding");
                }
            }
        }

        private ObservableCollection<DeliveryStrategyInfoDomain> _DeliveryStrategyInfoDomains;
        public ObservableCollection<DeliveryStrategyInfoDomain> DeliveryStrategyInfoDomains
        {
            get
            {
                // The empty collection is created lazily without raising notification, so bindings
                // read an empty list rather than null before the first search.
                if (_DeliveryStrategyInfoDomains == null)
                {
                    _DeliveryStrategyInfoDomains = new ObservableCollection<DeliveryStrategyInfoDomain>();
                }
                return _DeliveryStrategyInfoDomains;
            }
            set
            {
                if (_DeliveryStrategyInfoDomains != value)
                {
                    _DeliveryStrategyInfoDomains = value;
                    RaisePropertyChanged("DeliveryStrategyInfoDomains");
                }
            }
        }

        public DelegateCommand SearchCommand { get; set; }

        public DelegateCommand<DeliveryStrategyInfoDomain> WriteWareHouseInfoCommand { get; set; }

        private void WriteWareHouseInfo(DeliveryStrategyInfoDomain info)
        {
            try
            {
                // The row is checked before the shop, so with neither chosen the user sees only
                // the row message.
                if (info == null)
                {
                    MessageBox.Show("请选中要配置的菜鸟仓库信息记录");

                    return;
                }
                var selectedShopInfo = ShoplistBinding.ShoplistSelectedItem;

                if (selectedShopInfo == null)
                {
                    MessageBox.Show("请选择店铺");
                    return;
                }
                // Only the selected shop's id and the row's warehouse id are put into the model
                // before it is serialized.
                var m = new WareHouseModel();
                m.ShopId = selectedShopInfo.ShopId;
                m.WareHouseId = info.WarehouseId;

                var mStr = JsonConvert.SerializeObject(m);

                // The serialized JSON becomes the value stored under a config key taken from the
                // resource lookup.
                AppConfigHelper.SaveConfig(Resources2.ResourceLookup.GetString2(98724), mStr);

                MessageBox.Show("发送菜鸟拣货订单相关的消息");
            }
            catch (Exception ex)
            {
                // Failures in serializing or saving are only logged, and the user gets no message.
                logger.ErrorFormat("[{0}]", ex);
            }
        }

        private void Search()
        {
            try
            {
                var shopInfo = ShoplistBinding.ShoplistSelectedItem;

                bool hasShop = !(shopInfo == null);

                if (!hasShop)
                {
                    MessageBox.Show("请选择店铺");
                    return;
                }

                // The query is made for the selected shop and returns the Top API response whose
                // IsError and ErrMsg are checked below.
                CainiaoSmartdeliveryStrategyWarehouseIQueryResponse response = SmartDeliveryApiHelper.QueryWarehouseStrategy(shopInfo);

                if (response.IsError)
                {
                    // On an error response the previously shown rows stay unchanged.
                    MessageBox.Show(response.ErrMsg);
                }
                else
                {
                    // Assigning a new collection, rather than filling the old one, raises
                    // DeliveryStrategyInfoDomains change notification. A null
                    // DeliveryStrategyInfoList yields an empty list.
                    this.DeliveryStrategyInfoDomains = response.DeliveryStrategyInfoList == null
                        ? new ObservableCollection<DeliveryStrategyInfoDomain>()
                        : new ObservableCollection<DeliveryStrategyInfoDomain>(response.DeliveryStrategyInfoList);
                }
            }
            catch (Exception ex)
            {
                // As in WriteWareHouseInfo, an exception here is only logged, and the grid keeps
                // its previous rows.
                logger.ErrorFormat("[{0}]", ex);
            }
        }

        private static bool Is写淘宝(object selectedItem)
        {
            // Each item passed in must be a ShopInfo, since this cast throws for any other type
            // and would stop the constructor's filtering.
            var sshopInfo = (ShopInfo)selectedItem;
            return sshopInfo.IsTaoBao;
        }
    }
}
