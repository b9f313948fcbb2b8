/*
 * Lets the user print trades one shop at a time from a dictionary that groups trades under string
 * shop ids. The constructor stores the trades, app configs, delivery bill settings and reprint
 * flag, and Init then fills ShopList by loading each shop from the dictionary keys. When the
 * selection changes, the command shows the selected shop's paper size from the passed settings.
 * Saving assigns print numbers to that shop's trades, builds a delivery data set and shows a
 * report dialog. If the user confirms, the trades are recorded as printed and the shop is removed;
 * the first remaining shop is then selected, or the window closes when none are left.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 打印剩余界面
    /// </summary>
    public class PrintRemaindViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 界面标题
        /// </summary>
        private string wTitle = "打印剩余";
        /// <summary>
        /// 店铺业务对象
        /// </summary>
        private Zenmetra.BLL.Shop shopBLL = new Zenmetra.BLL.Shop();

        /// <summary>
        /// Passed unchanged to every BillReportView created on save.
        /// </summary>
        private List<AppConfigInfo> _AppConfigList = null;

        /// <summary>
        /// 打印数据集合
        /// </summary>
        private Dictionary<string, List<TradeInfo>> tradeList = null;

        /// <summary>
        /// 所有的打印样式
        /// </summary>
        private List<DeliveryBillSettingInfo> deliveryBillSettingInfoList = null;

        /// <summary>
        /// 是否重新生成打印单号
        /// </summary>
        private bool IsReGeneratePrintNo = false;

        /// <summary>
        /// 已经打印的订单数据
        /// </summary>
        public List<TradeInfo> hasPrintList = new List<TradeInfo>();

        /// <summary>
        /// 选中店铺变化命令
        /// </summary>
        public DelegateCommand ShopListChangedCommand { get; set; }

        /// <summary>
        /// 店铺集合
        /// </summary>
        public ObservableCollection<ShopInfo> ShopList
        {
            get { return _ShopList; }
            set
            {
                // Skips the change notification when the same collection instance is assigned
                // again.
                if (_ShopList != value)
                {
                    _ShopList = value;
                    RaisePropertyChanged("ShopList");
                }
            }
        }
        private ObservableCollection<ShopInfo> _ShopList;

        /// <summary>
        /// 打印剩余时选中的Item
        /// </summary>
        public ShopInfo ShopListSelectItem
        {
            get { return _ShopListSelectItem; }
            set
            {
                if (_ShopListSelectItem != value)
                {
                    _ShopListSelectItem = value;
                    this.RaisePropertyChanged("ShopListSelectItem");
                }
            }
        }
        private ShopInfo _ShopListSelectItem;

        #region  --界面上绑定的属性

        /// <summary>
        /// 纸张规格
        /// </summary>
        public string PaperType
        {
            get
            {
                return _PaperType;
            }
            set
            {
                if (_PaperType != value)
                {
                    _PaperType = value;
                    this.RaisePropertyChanged("PaperType");
                }
            }
        }
        private string _PaperType;

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public PrintRemaindViewModel(Dictionary<string, List<TradeInfo>> list, List<AppConfigInfo> appConfigList, List<DeliveryBillSettingInfo> deliverylist, bool isReGeneratePrintNo)
        {
            this.Title = wTitle;
            // Forwarded to the print number assignment on every save.
            IsReGeneratePrintNo = isReGeneratePrintNo;
            _AppConfigList = appConfigList;
            tradeList = list;
            //所有的打印样式
            deliveryBillSettingInfoList = deliverylist;
            // The handler reads ShopListSelectItem, so it should run only once a shop is selected.
            this.ShopListChangedCommand = new DelegateCommand(ShopListChangedCommandExecute);
        }
        /// <summary>
        /// Each dictionary key is parsed as an integer shop id, so a non-numeric key throws
        /// FormatException; ShopList follows the dictionary's enumeration order.
        /// </summary>
        public void Init()
        {
            //绑定店铺列表
            foreach (var item in tradeList)
            {
                int shopId = Convert.ToInt32(item.Key);
                var shopInfo = (ShopInfo)LoginSupport.ShopLoader.LoadShopCollection().Get(shopId);
                this.ShopList.Add(shopInfo);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        protected override void SaveCommandExecute(Window wind)
        {
            //选中的店铺
            ShopInfo shopSelectItem = ShopListSelectItem;
            // The selected ShopId is turned back into a string to match the keys parsed in Init
            // (shop 12 is looked up as "12"). A shop with no entry throws KeyNotFoundException.
            List<TradeInfo> selectTradeList = tradeList[shopSelectItem.ShopId.ToString()];
            Filtering.TradeMerger.AssignGroupedPrintNos(selectTradeList, IsReGeneratePrintNo);
            DeliveryDataSet deliveryDataSet = DeliveryBills.DeliveryBillBuilder.BuildDeliveryDataSet(selectTradeList, shopSelectItem);
            BillReportView view = new BillReportView(false, _AppConfigList, shopSelectItem);
            // When no setting is stored for the shop, an empty default is used so the PrintStub
            // comparison below can still run.
            DeliveryBillSettingInfo info1 = new Zenmetra.BLL.DeliveryBillSetting().GetModel(shopSelectItem.ShopId);
            if (null == info1)
            {
                info1 = new DeliveryBillSettingInfo();
            }
            // The last argument is true only when the stored PrintStub equals resource string
            // 23066.
            view.ViewModel.SetUIData(deliveryDataSet, true, info1.PrintStub == GetResourceString(23066));
            bool? nullable = view.ShowDialog();
            // A null or false dialog result leaves everything unchanged, so the shop stays in the
            // list and nothing is recorded as printed.
            if (!(nullable.HasValue && nullable.Value))
            {
                return;
            }
            foreach (TradeInfo item in selectTradeList)
            {
                // hasPrintList is public and grows across saves, collecting the trades of every
                // confirmed shop.
                hasPrintList.Add(item);
            }
            //去掉已经打印的列表数据
            ShopList.Remove(shopSelectItem);
            // Once the printed shop is removed, the window closes when no shops remain; otherwise
            // the first remaining shop is selected so the next save has a target.
            if (this.ShopList.Count == 0)
            {
                wind.Close();
                return;
            }
            ShopListSelectItem = this.ShopList[0];
        }
        /// <summary>
        /// 选中店铺index变化
        /// </summary>
        private void ShopListChangedCommandExecute()
        {
            //查找当前已选中店铺的默认打印样式
            DeliveryBillSettingInfo entity = deliveryBillSettingInfoList.Find(o => o.ShopId.Equals(ShopListSelectItem.ShopId));
            // Find returns the first setting whose ShopId matches, and the paper text is resource
            // 294116 formatted with its width and height; with no match the text is cleared.
            if (entity != null)
                PaperType = string.Format(GetResourceString(294116), entity.PageWidth, entity.PageHeight);
            else
                PaperType = string.Empty;
        }

        private static string GetResourceString(int id)
        {
            // Central lookup for the localized strings used in this view model.
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
