/*
 * Restores a shop's delivery-bill settings from the cloud and binds per-shop template labels.
 * SubmitDeliveryBillSettings fetches the seller data for the selected shop and parses its
 * HTML-encoded JSON parts. After the user confirms, it writes the custom template to the shop's
 * data path and passes the parsed settings to LoadSettings. LoadShopBindings resolves the label
 * and index values for a shop, falling back to the key names, then loads the shipping and
 * delivery-bill settings by shop id. FindConfigValue looks up one config value and falls back the
 * same way when the lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using Newtonsoft.Json;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    public partial class DeliveryBillSettingViewModel : ZenmetraViewModel
    {
        #region 操作
        private void SubmitDeliveryBillSettings()
        {
            try
            {
                // A null result means no shop is selected, which leads to the prompt in the else
                // branch.
                ShopInfo shopInfo = (ShopInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(ShoplistBinding);
                if (shopInfo != null)
                {

                    SellerType sellerType = GetSellerType((string)GoodsShortNameViewModel.GetShopType(shopInfo));
                    string sessionKey = (string)Services.YouZan.YZApi.GetShopIdent(shopInfo);
                    long shopId = 0;
                    string appKey = "";
                    List<AppConfigInfo> appConfigInfos = null;
                    ShippingSettingInfo shippingSetting = null;
                    DeliveryBillSettingInfo deliveryBillSetting = null;
                    string template = string.Empty;
                    // shopId and appKey are still at their initial values here; only the seller
                    // type and session key come from the shop.
                    ApiResult v = (ApiResult)QuerySellerData(sellerType, sessionKey, shopId, appKey);
                    if (!GoodsShortNameViewModel.IsApiError(v))
                    {
                        // On success, the text returned by GetApiErrorMessage is the JSON payload
                        // and is deserialized as the DeliveryBillInfo bundle.
                        DeliveryBillInfo dbInfo = JsonConvert.DeserializeObject<DeliveryBillInfo>((string)GoodsShortNameViewModel.GetApiErrorMessage(v));
                        if (dbInfo != null)
                        {
                            #region 解析
                            // Each part of the bundle is itself a JSON string that is
                            // HTML-encoded, so it is decoded before parsing.
                            var appConfigStr = (string)HtmlDecodeText(GetAppConfig(dbInfo));
                            var shippingSettingStr = (string)HtmlDecodeText(GetShippingSetting(dbInfo));
                            var deliveryBillSettingStr = (string)HtmlDecodeText(GetDeliveryBillSetting(dbInfo));
                            template = (string)HtmlDecodeText(GetCustomerTemplate(dbInfo));

                            // Empty parts are skipped, which leaves the matching setting null when
                            // it reaches LoadSettings.
                            if (!IsStringEmpty(appConfigStr))
                            {
                                appConfigInfos = JsonConvert.DeserializeObject<List<AppConfigInfo>>(appConfigStr);
                            }
                            if (!IsStringEmpty(shippingSettingStr))
                            {
                                shippingSetting = JsonConvert.DeserializeObject<ShippingSettingInfo>(shippingSettingStr);
                            }
                            if (!IsStringEmpty(deliveryBillSettingStr))
                            {
                                deliveryBillSetting = JsonConvert.DeserializeObject<DeliveryBillSettingInfo>(deliveryBillSettingStr);
                            }
                            #endregion
                        }
                        MessageBoxResult mrt = ShowMessageBoxWithOptions(global::StringOperations.TextHelpers.FormatStringWithArg("将列表选择需要改变的店铺数据替换\n确认替换吗", GetUpdateTime(dbInfo)), "确认", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        // Nothing is written or loaded unless the user answers Yes; answering No
                        // leaves the current settings untouched.
                        if (mrt == MessageBoxResult.Yes)
                        {
                            // The template file is written only once the user agrees to replace.
                            string templatePath = global::ShopDataLoader.DataTableImporter.GetShopDataPath(shopInfo);
                            // An empty template keeps any existing file at templatePath as it is.
                            if (!IsStringEmpty(template))
                            {
                                WriteTextFile(templatePath, template, GoodsShortNameViewModel.GetUtf8Encoding());
                            }
                            // The tuple order is delivery-bill settings, shipping settings, shop,
                            // then app configs, and any of the three parsed values may be null.
                            LoadSettings(new Tuple<DeliveryBillSettingInfo, ShippingSettingInfo, ShopInfo, List<AppConfigInfo>>(deliveryBillSetting, shippingSetting, shopInfo, appConfigInfos));
                            AddCNTemplateViewModel.ShowMessageBox(GetStringResource(279234));
                        }
                    }
                    else
                    {
                        // IsApiError was true, so the message text is shown to the user as the
                        // failure reason.
                        AddCNTemplateViewModel.ShowMessageBox("调用接口失败 。" + GoodsShortNameViewModel.GetApiErrorMessage(v));
                    }
                }
                else
                {
                    AddCNTemplateViewModel.ShowMessageBox(global::StringOperations.TextHelpers.FormatStringWithArray(GetStringResource(279102), new object[0]));
                }
            }
            catch (Exception ex)
            {
                // Deserialization errors, file write errors and API errors all end here, where
                // they are logged and shown to the user.
                GoodsShortNameViewModel.LogError(logger, "调用接口失败 。" + GoodsShortNameViewModel.GetExceptionMessage(ex));
                AddCNTemplateViewModel.ShowMessageBox("调用接口失败 。" + GoodsShortNameViewModel.GetExceptionMessage(ex));
            }
        }

        private void InitializeControls()
        {
            // Fills the controls by calling the six loaders in sequence.
            LoadTradeInfo();
            LoadRecInfo();
            LoadSendInfo();
            LoadProductInfo();
            LoadShopsInfo();
            LoadOtherInfo();
        }

        /// <summary>
        /// 绑定时初始化
        /// </summary>
        private void LoadShopBindings(ShopInfo shopInfo)
        {
            //初始化
            string invoiceTitle = string.Empty;
            string memo = string.Empty;
            string first = string.Empty;
            string second = string.Empty;
            string third = string.Empty;
            string four = string.Empty;

            // Each label value is read from the shop's template values by its key.
            invoiceTitle = (string)ResolveTemplateValue("invoiceTitle", shopInfo);
            memo = (string)ResolveTemplateValue("memo", shopInfo);
            first = (string)ResolveTemplateValue("p1", shopInfo);
            second = (string)ResolveTemplateValue("p2", shopInfo);
            third = (string)ResolveTemplateValue("p3", shopInfo);
            four = (string)ResolveTemplateValue("p4", shopInfo);

            // An empty value falls back to the key name itself, so a missing memo is shown as
            // "memo" rather than blank.
            if (IsStringEmpty(invoiceTitle))
            {
                invoiceTitle = "invoiceTitle";
            }
            if (IsStringEmpty(memo))
            {
                memo = "memo";
            }
            if (IsStringEmpty(first))
            {
                first = "p1";
            }
            if (IsStringEmpty(second))
            {
                second = "p2";
            }
            if (IsStringEmpty(third))
            {
                third = "p3";
            }
            if (IsStringEmpty(four))
            {
                four = "p4";
            }

            // The properties are assigned only after the fallbacks, so none of them is ever set to
            // an empty string.
            InvoiceTitle = invoiceTitle;
            Memo = memo;
            First = first;
            Second = second;
            Third = third;
            Four = four;

            string multiJointIndex = (string)ResolveTemplateValue(GetStringResource(275198), shopInfo);
            if (IsStringEmpty(multiJointIndex))
            {
                MultiJointIndex = 0;
            }
            else
            {
                // The stored index is 1-based and the property is 0-based, so a stored "3" becomes
                // 2, while an empty value gives 0.
                MultiJointIndex = ParseStringToInt(multiJointIndex) - 1;
            }

            // Both settings are loaded with the shop's id before ApplyShopInfo runs.
            shippingSettingInfo = (ShippingSettingInfo)LoadShippingSetting(shippingSetting, ThreePlTradeViewModel.GetShopId(shopInfo));
            deliveryBillSettingInfo = (DeliveryBillSettingInfo)LoadDeliveryBillSetting(deliveryBillSetting, ThreePlTradeViewModel.GetShopId(shopInfo));
            ApplyShopInfo(shopInfo);
        }

        #endregion

        private String FindConfigValue(List<AppConfigInfo> list, String key)
        {
            try
            {
                // Single throws when no entry or more than one entry matches the key, and also
                // when list is null; each of these cases goes to the catch block.
                return list.Single(d => d.CKey == key).CValue;
            }
            catch
            {
                // The key is trimmed before matching, so " p1 " returns "p1".
                switch (key.Trim())
                {
                    case "p1":
                        return "p1";
                    case "p2":
                        return "p2";
                    case "p3":
                        return "p3";
                    case "p4":
                        return "p4";
                    case "memo":
                        return "memo";
                    case "invoiceTitle":
                        return "invoiceTitle";
                }

            }
            // Reached only after a failed lookup with a key outside the six known ones; the result
            // is the literal text "null", not a null reference.
            return "null";
        }
    }
}
