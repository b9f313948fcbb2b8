/*
 * Maps saved shipping and delivery-bill settings onto this view model's checkbox groups, font
 * sizes and print options, and reacts to the shop being selected. ApplyShopInfo reads
 * shippingSettingInfo and deliveryBillSettingInfo through getter helpers and compares most string
 * options against string resources. For one paper type it may copy the selected shop's data file
 * over the logged-in user's file. SubmitShopBinding reinitialises controls before loading bindings
 * for the shop picked in ShoplistBinding. UpdateEnabledStates ties the invoice-title and memo
 * options to the print type index that ApplyShopInfo sets.
 */
using DevExpress.Mvvm;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.ViewModels.Models;
using Zenmetra.Utility;
using System.Windows;
using System.Windows.Controls;
using Zenmetra;
using log4net;


namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 配货单打印设置逻辑处理
    /// </summary>
    public partial class DeliveryBillSettingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Refreshes every displayed setting from the two stored setting objects;
        /// currentSelectedShop is only used to decide whether a shop data file must be copied, and
        /// passing null skips that copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyShopInfo(ShopInfo currentSelectedShop)
        {
            // The trade-number item is unchecked on every call and checked again only when the
            // stored order-number option matches the resource string, so a missing delivery
            // setting leaves it off.
            SetNamedItemChecked(TradeInfo, "交易号", false);

            // Without shipping settings none of the checkbox groups are touched, so they keep
            // their current state; only the three font selections fall back to "12".
            if (shippingSettingInfo == null)
            {
                TitleSizeSelectItem = "12";
                ContentSizeSelectItem = "12";
                BuyerMsgTypeSelectItem = "12";
            }
            else
            {
                //初始化交易信息（第一部分）
                SetNamedItemChecked(TradeInfo, GetStringResource(142092), GetOrderNum(shippingSettingInfo));
                SetNamedItemChecked(TradeInfo, "发货时间", GetSendTime(shippingSettingInfo));
                SetNamedItemChecked(TradeInfo, GetStringResource(31164), GetCreateDate(shippingSettingInfo));
                //初始化收货人信息（第二部分）
                SetNamedItemChecked(RecInfo, "买家姓名", GetBuyerName(shippingSettingInfo));
                SetNamedItemChecked(RecInfo, GetStringResource(279442), GetBuyerPhone(shippingSettingInfo));
                SetNamedItemChecked(RecInfo, GetStringResource(279466), GetBuyerTelephone(shippingSettingInfo));
                SetNamedItemChecked(RecInfo, GetStringResource(279498), GetBuyerAddress(shippingSettingInfo));
                SetNamedItemChecked(RecInfo, GetStringResource(279518), GetBuyerMessage(shippingSettingInfo));
                //初始化发货人信息（第三部分）
                SetNamedItemChecked(SendInfo, "发货人姓名", GetSellerName(shippingSettingInfo));
                SetNamedItemChecked(SendInfo, GetStringResource(76368), GetSellerId(shippingSettingInfo));
                SetNamedItemChecked(SendInfo, GetStringResource(30988), GetSellerPhone(shippingSettingInfo));
                SetNamedItemChecked(SendInfo, GetStringResource(279546), GetSellerTelephone(shippingSettingInfo));
                SetNamedItemChecked(SendInfo, GetStringResource(31014), GetSellerAddress(shippingSettingInfo));
                SetNamedItemChecked(SendInfo, GetStringResource(230140), GetSellerMessage(shippingSettingInfo));
                //初始化商品信息（第四部分）
                SetNamedItemChecked(ProductInfo, GetStringResource(36264), GetMerchandiseAtt(shippingSettingInfo));
                SetNamedItemChecked(ProductInfo, GetStringResource(279580), GetMerchandisePostPrice(shippingSettingInfo));
                SetNamedItemChecked(ProductInfo, GetStringResource(279624), GetMerchandiseAllCount(shippingSettingInfo));
                SetNamedItemChecked(ProductInfo, GetStringResource(279666), GetMerchandiseAllPostPrice(shippingSettingInfo));
                SetNamedItemChecked(ProductInfo, GetStringResource(279716), GetMerchandiseAllDisCount(shippingSettingInfo));
                SetNamedItemChecked(ProductInfo, GetStringResource(31148), GetCodFee(shippingSettingInfo));
                SetNamedItemChecked(ProductInfo, GetStringResource(19324), GetInvoiceTitle(shippingSettingInfo));
                SetNamedItemChecked(ProductInfo, GetStringResource(30496), GetProductURL(shippingSettingInfo));
                //初始化其他信息（第六部分）
                SetNamedItemChecked(OtherInfo, GetStringResource(279764), GetMerchandiseDiscount(shippingSettingInfo));
                SetNamedItemChecked(OtherInfo, GetStringResource(279806), GetMerchandisePic(shippingSettingInfo));
                SetNamedItemChecked(OtherInfo, "快递公司", GetDlyCompany(shippingSettingInfo));
                SetNamedItemChecked(OtherInfo, "物流单号", GetDlyNum(shippingSettingInfo));
                //初始化店铺信息（第五部分）
                SetNamedItemChecked(ShopsInfo, "店铺名称", GetShopName(shippingSettingInfo));
                SetNamedItemChecked(ShopsInfo, GetStringResource(279838), GetShopURL(shippingSettingInfo));
                SetNamedItemChecked(ShopsInfo, GetStringResource(279856), GetQRCode(shippingSettingInfo));
                SetNamedItemChecked(ShopsInfo, GetStringResource(279872), GetPackageQRCode(shippingSettingInfo));

                // A stored size of 0 is treated as unset: 0 gives "12", while 14 gives "14"; each
                // getter is called a second time to build the string.
                TitleSizeSelectItem = GetTitleSize(shippingSettingInfo) == 0 ? "12" : GetTitleSize(shippingSettingInfo).ToString();
                ContentSizeSelectItem = GetContentSize(shippingSettingInfo) == 0 ? "12" : GetContentSize(shippingSettingInfo).ToString();
                // A null font style also falls back to "12".
                BuyerMsgTypeSelectItem = (string)GetFontStyle(shippingSettingInfo) ?? "12";
            }

            // A fresh DeliveryBillSettingInfo lets the reads below run against an empty object
            // instead of null; the page index reset here is overwritten later from the paper type.
            if (deliveryBillSettingInfo == null)
            {
                deliveryBillSettingInfo = new DeliveryBillSettingInfo();
                this.PageTypeSelectedIndex = 0;
            }

            // Any print mode other than the resource string, null included, selects print type 1,
            // and UpdateEnabledStates disables invoice title and memo for that index.
            if ((string)GetPrintMode(deliveryBillSettingInfo) != (string)GetStringResource(279902))
            {
                this.PrintTypeSelectedIndex = 1;
            }
            else
            {
                this.PrintTypeSelectedIndex = 0;
            }

            // PrintNum is 1 only when the barcode option equals the resource string, otherwise 0.
            PrintNum = ((string)GetPrintBarcode(deliveryBillSettingInfo) == (string)GetStringResource(23066)) ? 1 : 0;

            if ((string)GetOrderNo(deliveryBillSettingInfo) == (string)GetStringResource(23066))
            {
                SetNamedItemChecked(TradeInfo, "交易号", true);
            }

            //更新Position值
            this.Position = (string.IsNullOrEmpty((string)GetDecimalPosition(deliveryBillSettingInfo))) ? GetStringResource(63192) : (string)GetDecimalPosition(deliveryBillSettingInfo);

            // The shop data file is swapped only for this paper type, and only when both the
            // logged-in user and the passed shop are known and their shop ids differ.
            if ((string)GetPaperType(deliveryBillSettingInfo) == (string)GetStringResource(96944))
            {
                //获取登录用户实体对象
                var userInfo = (LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(this.ShoplistBinding);

                //判断是否改变选中店铺
                if (userInfo != null && currentSelectedShop != null && ThreePlTradeViewModel.GetShopId(userInfo) != ThreePlTradeViewModel.GetShopId(currentSelectedShop))
                {
                    string userFile = global::ShopDataLoader.DataTableImporter.GetShopDataPath(userInfo);
                    string shopFile = global::ShopDataLoader.DataTableImporter.GetShopDataPath(currentSelectedShop);
                    try
                    {
                        bool copy = !File.Exists(userFile);
                        // An existing user file is first copied to a backup path formed by
                        // appending a resource suffix; either way the shop's file then overwrites
                        // the user's path.
                        if (!copy)
                        {
                            string backupFile = userFile + GetStringResource(279920);
                            File.Copy(userFile, backupFile, true);
                        }
                        File.Copy(shopFile, userFile, true);
                    }
                    catch (Exception err)
                    {
                        // Copy failures are logged and swallowed, so the remaining settings below
                        // are still applied.
                        logger.Error("配货单打印设置:读取配货单原默认打印设置" + err.ToString());
                    }
                }
            }

            // The old page index is captured before it is overwritten, because the command below
            // runs only when the page was already at index 3 and the paper type still matches.
            var pageTypeIndex = this.PageTypeSelectedIndex;

            //判断纸张类型
            bool isPaperType = pageTypeIndex == 3 && (string)GetPaperType(deliveryBillSettingInfo) == (string)GetStringResource(96944);
            // Stored paper types are one-based while the selector index is zero-based: a stored
            // "4" yields index 3.
            this.PageTypeSelectedIndex = ParseStringToInt(GetPaperType(deliveryBillSettingInfo)) - 1;
            if (isPaperType)
            {
                this.PaperTypeChangedCommand.Execute(null);
            }

            this.IsPrintStub = (string)GetPrintStub(deliveryBillSettingInfo) == (string)GetStringResource(23066);
            // Bills per page map to index 0 for the resource value and to 1 for anything else,
            // null included.
            this.PerPageSelectIndex = ((string)GetBillCountPerPage(deliveryBillSettingInfo) == (string)GetStringResource(75402)) ? 0 : 1;
        }

        /// <summary>
        /// Casts the shop currently selected in ShoplistBinding to LoginInfo, then calls
        /// InitializeControls before passing that shop to LoadShopBindings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubmitShopBinding()
        {
            var c = (LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(this.ShoplistBinding);
            InitializeControls();
            LoadShopBindings(c);
        }

        /// <summary>
        /// Invoice title and memo are enabled together for every print type except index 1, which
        /// disables both.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateEnabledStates()
        {
            var ptype = this.PrintTypeSelectedIndex != 1;
            if (ptype)
            {
                this.InvoiceTitleEnabled = true;
                this.MemoEnabled = true;
            }
            else
            {
                this.InvoiceTitleEnabled = false;
                this.MemoEnabled = false;
            }
        }
    }
}
