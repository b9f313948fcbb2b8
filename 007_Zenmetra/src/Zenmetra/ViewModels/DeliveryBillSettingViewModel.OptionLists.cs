/*
 * Builds the check-box option lists for delivery bill print settings and decides whether the
 * settings can be saved. Each Load method fills one collection (trade, recipient, sender, product,
 * shop, other) with CheckBoxData items, and the two Named helpers read or set an item's checked
 * state by its Name. Some item names and labels are not literals but come from GetStringResource.
 * The static constructor creates the class's logger, and the save check depends only on
 * ShoplistBinding.
 */
using DevExpress.Mvvm;
using log4net;
using Resources2;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;

namespace Zenmetra.ViewModels
{
    public partial class DeliveryBillSettingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="win"></param>
        protected override bool CanSaveCommandExecute(Window win)
        {
            bool r;
            // Saving is allowed only once ShoplistBinding exists and reports itself valid; while
            // it is null the save command stays disabled.
            if (ShoplistBinding != null)
                r = ShoplistBinding.IsValid();
            else
                r = false;
            return r;
        }

        /// <summary>
        /// Reads the checked state of the first item whose Name equals name; the result of
        /// FirstOrDefault is used directly, so the name must match an item in the list.
        /// </summary>
        private bool IsNamedItemChecked(ObservableCollection<CheckBoxData> Infos, string name)
        {
            return Infos.FirstOrDefault(p => p.Name == name).IsChecked;
        }

        /// <summary>
        /// Counterpart of IsNamedItemChecked: writes setting to the first item whose Name equals
        /// name, with the same need for a matching item.
        /// </summary>
        private void SetNamedItemChecked(ObservableCollection<CheckBoxData> Infos, string name, bool setting)
        {
            Infos.FirstOrDefault(p => p.Name == name).IsChecked = setting;
        }

        private void LoadTradeInfo()
        {
            #region 交易信息配置项
            // Each Load method assigns a new collection rather than clearing the old one, so
            // checked states set on the previous instance are dropped; the first string of each
            // item is the Name that the Named helpers match against.
            TradeInfo = new ObservableCollection<CheckBoxData>
            {
                new CheckBoxData("IsShowOrderNo", true, "显示交易订单号"),
                new CheckBoxData("IsShowOrderCreateTime", true, "显示下单时间"),
                new CheckBoxData("IsShowRecDateTime", true, "显示打印时间"),
                new CheckBoxData("IsShowNaturalOrderNo", false, "显示交易自然单号")
            };
            #endregion
        }

        private void LoadRecInfo()
        {
            #region 收货人信息配置项
            // HideRecInfo uses the five-argument constructor and passes Visibility.Visible
            // explicitly, unlike its neighbours, which use the three-argument form.
            RecInfo = new ObservableCollection<CheckBoxData>
            {
                new CheckBoxData("IsShowRecInfo", true, "显示收货人信息"),
                new CheckBoxData("HideRecInfo", true, Visibility.Visible, false, "隐藏手机号中间4位"),
                new CheckBoxData("IsShowRecProvince", true, "显示收货地址省"),
                new CheckBoxData("IsShowRecCity", true, "显示收货地址市"),
                new CheckBoxData("IsShowRecDistrict", true, "显示收货地址区"),
                new CheckBoxData("IsShowRecStreet", true, "显示收货人街道")
            };
            #endregion
        }

        private void LoadSendInfo()
        {
            #region 发货人信息配置项
            SendInfo = new ObservableCollection<CheckBoxData>
            {
                new CheckBoxData("IsShowSendDtl", true, "显示发货人信息"),
                new CheckBoxData("ShowSendName", true, "显示发货人姓名"),
                new CheckBoxData("ShowSendNo", true, "显示发货人手机"),
                new CheckBoxData("ShowSendTel", true, "显示发货人电话"),
                new CheckBoxData("ShowSendDistCity", true, "显示发货人地址省市"),
                new CheckBoxData("ShowSendStreet", true, "显示发货人街道")
            };
            #endregion
        }

        private void LoadProductInfo()
        {
            #region 商品信息配置项
            // Three entries take both their name and their label from GetStringResource, so their
            // names are known only at run time; a literal name passed to the Named helpers matches
            // them only if the resource text is equal.
            ProductInfo = new ObservableCollection<CheckBoxData>
            {
                new CheckBoxData("IsShowOffactGoodTag", true, "显示线下有赠品"),
                new CheckBoxData("IsShowSku", true, "显示商品SKU"),
                new CheckBoxData("IsShowShopInfo", true, "显示子订单店铺信息"),
                new CheckBoxData("ShowSkuOuterId", true, "显示商品编码"),
                new CheckBoxData("ShowWaterSupply", true, "显示特产与水货标签"),
                new CheckBoxData("ShowBSendForGoodTag", true, "显示特产标记"),
                new CheckBoxData("ShowBSendForShuiGahTag", true, "显示水货标记"),
                new CheckBoxData("ShowBSendForExpTag", true, "显示HK标记"),
                new CheckBoxData("UseFont", true, "使用宋体替换打印模板中的代码下载字体"),
                new CheckBoxData(GetStringResource(64232), true, GetStringResource(279666)),
                new CheckBoxData(GetStringResource(64244), true, GetStringResource(279716)),
                new CheckBoxData(GetStringResource(64256), true, GetStringResource(280690)),
                new CheckBoxData("ShowShopId", false, "显示子订单ShopID"),
                new CheckBoxData("ShowShopName", false, "显示子订单名称"),
                new CheckBoxData("IsClogChat", false, "屏蔽聊天记录及内部备注")//最后一行
            };
            #endregion
        }

        private void LoadShopsInfo()
        {
            #region 店家信息配置项
            // As in the product list, the last two entries get their name and label from resource
            // ids rather than literals.
            ShopsInfo = new ObservableCollection<CheckBoxData>
            {
                new CheckBoxData("ShowShopUrl", true, "显示店铺链接"),
                new CheckBoxData("ShowShopNick", true, "显示店铺名称"),
                new CheckBoxData(GetStringResource(61862), false, GetStringResource(279856)),
                new CheckBoxData(GetStringResource(61848), false, GetStringResource(279872))
            };
            #endregion
        }

        private void LoadOtherInfo()
        {
            #region 其他配置项
            // The last three entries pass Visibility.Collapsed to the five-argument constructor;
            // the last one also takes its name and label from resources.
            OtherInfo = new ObservableCollection<CheckBoxData>
            {
                new CheckBoxData("ShowCustom", true, "显示自定义内容"),
                new CheckBoxData("WaterSupply", true, "显示其他货单备注"),
                new CheckBoxData("IsShowBuyerMsg", false, Visibility.Collapsed, true, "显示买家留言"),
                new CheckBoxData("IsShowSnapShot", false, Visibility.Collapsed, true, "显示快照列表"),
                new CheckBoxData(GetStringResource(280956), false, Visibility.Collapsed, true, GetStringResource(31036))
            };
            #endregion
        }

        static DeliveryBillSettingViewModel()
        {
            // The logger is created once, when the type is first used, and is named after the
            // declaring type DeliveryBillSettingViewModel.
            logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// Single wrapper over ResourceLookup.GetString2, so every resource-keyed name and label
        /// above is resolved by numeric id in one place.
        /// </summary>
        private static string GetStringResource(int id)
        {
            return ResourceLookup.GetString2(id);
        }
    }
}
