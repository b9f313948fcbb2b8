/*
 * Prepares and saves the delivery bill settings of the shop picked in a shop list. Init fills the
 * option lists, copies the main window's shop selection, loads that shop's bindings and then runs
 * the print-type and paper-type commands. LoadSettings takes a tuple read from the database,
 * copies named config values into bound properties and keeps the two setting objects in fields.
 * SaveDeliveryBillSettings later serializes those fields to JSON along with the shop's configs and
 * an indented template XML file, and posts them to a remote API. LoadSettings, and a save the API
 * accepts, both end by calling TrySaveBillSettings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public partial class DeliveryBillSettingViewModel : ZenmetraViewModel
    {
        public void Init()
        {
            // Opens this view on the shop selected in the main window; when that list has no
            // selection, the local selection is left unchanged.
            var mainSelectedShop = WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(global::App.Dashboard.MainWindowViewModel.GetShopsBinding(MainWindow.GetMainWindowInstance()));
            if (mainSelectedShop != null)
            {
                SetShoplistSelectedItem(ShoplistBinding, mainSelectedShop);
            }

            // The option lists below are filled in the order of these arrays; the first five title
            // sizes are the same resources as the five content sizes.
            string[] paperTypes =
            {
                GetStringResource(278502), GetStringResource(278512),
                GetStringResource(278522), GetStringResource(238530)
            };
            string[] titleSizes =
            {
                GetStringResource(60728), GetStringResource(76640),
                GetStringResource(239164), GetStringResource(239172),
                GetStringResource(239188), GetStringResource(239196),
                GetStringResource(60720), GetStringResource(239204),
                GetStringResource(239212), GetStringResource(81142),
                GetStringResource(239228)
            };
            string[] contentSizes =
            {
                GetStringResource(60728), GetStringResource(76640),
                GetStringResource(239164), GetStringResource(239172),
                GetStringResource(239188)
            };

            // Fresh collections replace any earlier ones, so calling Init again rebuilds the lists
            // instead of appending to them.
            PaperTypeList = new ObservableCollection<string>();
            TitleSizeList = new ObservableCollection<string>();
            ContentSizeList = new ObservableCollection<string>();
            MultiJointList = new ObservableCollection<string>();

            foreach (var item in paperTypes)
            {
                PaperTypeList.Add(item);
            }

            foreach (var item in titleSizes)
            {
                TitleSizeList.Add(item);
            }

            foreach (var item in contentSizes)
            {
                ContentSizeList.Add(item);
            }

            // Adds four entries formatted with i + 1, numbered 1 to 4; LoadSettings selects one by
            // storing the saved number minus one in MultiJointIndex.
            for (int i = 0; i < 4; i++)
            {
                MultiJointList.Add(string.Format("合{0}联", i + 1));
            }

            BuyerMsgTypeList = new ObservableCollection<string>() { "买家公开", "买家内部", "旺旺" };

            // Read after the selection sync above, so it reflects the main window's shop when one
            // existed; InitializeControls runs whether or not a shop is found.
            var shopInfo = (LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(ShoplistBinding);
            InitializeControls();
            if (shopInfo != null)
            {
                LoadShopBindings(shopInfo);
            }

            // These commands run last, once the lists and bindings exist, and they pass null as
            // their parameter.
            PrintTypeChangedCommand.Execute(null);
            PaperTypeChangedCommand.Execute(null);
        }

        private void SaveDeliveryBillSettings()
        {
            // With sync disabled, nothing is uploaded and the version tip shows instead.
            if (!AppState.ShopSyncService.isSyncEnabled)
            {
                global::VersionNotices.VersionTipLauncher.ShowVersionTip();
                return;
            }
            // The same selected item is cast to ShopInfo here, while Init casts it to LoginInfo.
            var shopInfo = (ShopInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(ShoplistBinding);
            if (shopInfo == null)
            {
                MessageBox.Show(string.Format(GetStringResource(278554), new object[0]));
                return;
            }
            // Declining the confirmation returns before anything is read or sent.
            if (MessageBox.Show(string.Format("保存设置?", shopInfo), "保存设置", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            try
            {
                string xml = string.Empty;
                SellerType shopInfoTarget_Route = GetSellerType((string)GoodsShortNameViewModel.GetShopType(shopInfo));
                // From this method the insurance size is always sent as 0 and the special content
                // as an empty string.
                long size_Insurance = 0;
                string special_Content = "";
                string shopInfoName = (string)Services.YouZan.YZApi.GetShopIdent(shopInfo);
                const string strSqlWhere = "  Site_Id= 1 and Config_Type = 5 ";
                // The shop id is converted to long and appended to the fixed filter; for shop id
                // 42 the filter becomes "  Site_Id= 1 and Config_Type = 5    and Shop_Id=42".
                List<AppConfigInfo> appConfigs = bll.GetModelList(strSqlWhere + "   and Shop_Id=" + Convert.ToInt64(ThreePlTradeViewModel.GetShopId(shopInfo)));
                // These fields are set by LoadSettings and stay null if it never received a value
                // for them.
                ShippingSettingInfo shippingSetting = shippingSettingInfo;
                DeliveryBillSettingInfo deliveryBillSetting = deliveryBillSettingInfo;
                // Only XmlException is caught here. A parse error is reported and the upload still
                // goes ahead with xml empty, while a failure reading or deleting the file goes to
                // the outer handler and ends the save.
                try
                {
                    var templatePath = global::ShopDataLoader.DataTableImporter.GetShopDataPath(shopInfo);
                    // When the shop has no template path, xml stays empty and is sent that way.
                    if (!string.IsNullOrEmpty(templatePath))
                    {
                        var templateXml = File.ReadAllText(templatePath, Encoding.UTF8);
                        // An unparsable template file is deleted after the warning, and the save
                        // goes on with an empty xml string.
                        if (!IsValidXml(templateXml))
                        {
                            MessageBox.Show(GetStringResource(278764), GetStringResource(278844), MessageBoxButton.OK, MessageBoxImage.Hand);
                            File.Delete(templatePath);
                        }
                        else
                        {
                            // Valid text is parsed again and replaced by its indented form, so the
                            // uploaded XML can differ in whitespace from the file.
                            xml = FormatXml(templateXml);
                        }
                    }
                }
                catch (XmlException ex)
                {
                    string exMsg = string.Format(GetStringResource(278860), ex.Message);
                    logger.Error(GetStringResource(278898) + exMsg);
                    MessageBox.Show(exMsg);
                }

                // Each JSON part stays an empty string when its source is null, so PostSellerForm
                // always receives non-null text.
                string configsJson = string.Empty;
                string shippingJson = string.Empty;
                string deliveryBillJson = string.Empty;
                if (appConfigs != null)
                {
                    configsJson = Newtonsoft.Json.JsonConvert.SerializeObject(appConfigs);
                }
                if (shippingSetting != null)
                {
                    shippingJson = Newtonsoft.Json.JsonConvert.SerializeObject(shippingSetting);
                }
                if (deliveryBillSetting != null)
                {
                    deliveryBillJson = Newtonsoft.Json.JsonConvert.SerializeObject(deliveryBillSetting);
                }

                ApiResult apiResult = global::RemoteApi.ApiClient.PostSellerForm(shopInfoTarget_Route, shopInfoName, configsJson, shippingJson,
                    deliveryBillJson, xml, size_Insurance, special_Content);
                // When the API reports an error, its message is shown and the local
                // TrySaveBillSettings step is skipped.
                if (GoodsShortNameViewModel.IsApiError(apiResult))
                {
                    MessageBox.Show(string.Format(GetStringResource(279010), GoodsShortNameViewModel.GetApiErrorMessage(apiResult)));
                    return;
                }
                // Local saving happens only after the remote post has succeeded.
                TrySaveBillSettings();
                MessageBox.Show("保存成功");
            }
            catch (Exception e)
            {
                // Any other failure, such as from the JSON serializer or the post itself, is
                // logged with a prefix and shown, and nothing is saved locally.
                string exMsg = string.Format(GetStringResource(279068), e.Message);
                logger.Error(GetStringResource(278898) + exMsg);
                MessageBox.Show(exMsg);
            }
        }

        /// <summary>
        /// 从数据库中查询约数据后填充
        /// </summary>
        private void LoadSettings(Tuple<DeliveryBillSettingInfo, ShippingSettingInfo, ShopInfo, List<AppConfigInfo>> tuple)
        {
            // Every value starts empty, so when the config list is null or empty the bound text
            // fields are cleared instead of keeping the previous shop's values.
            var invoiceTitle = string.Empty;
            var memo = string.Empty;
            var first = string.Empty;
            var second = string.Empty;
            var third = string.Empty;
            var four = string.Empty;
            // When the list is null or empty, MultiJointIndex keeps its current value.
            if (tuple.Item4 != null && tuple.Item4.Count > 0)
            {
                var appConfig = tuple.Item4;
                invoiceTitle = FindConfigValue(appConfig, Resources2.ResourceLookup.GetString2(74322));
                memo = FindConfigValue(appConfig, Resources2.ResourceLookup.GetString2(74362));

                first = FindConfigValue(appConfig, Resources2.ResourceLookup.GetString2(275030));
                second = FindConfigValue(appConfig, Resources2.ResourceLookup.GetString2(275058));
                third = FindConfigValue(appConfig, Resources2.ResourceLookup.GetString2(275088));
                four = FindConfigValue(appConfig, Resources2.ResourceLookup.GetString2(275116));

                // The stored value is a one-based number: "3" selects index 2. Text that is not
                // numeric makes Convert.ToInt32 throw, and this method does not catch that.
                var multiJoint = FindConfigValue(appConfig, Resources2.ResourceLookup.GetString2(275198));
                if (!string.IsNullOrEmpty(multiJoint))
                {
                    MultiJointIndex = Convert.ToInt32(multiJoint) - 1;
                }
                else
                {
                    MultiJointIndex = 0;
                }
            }

            InvoiceTitle = invoiceTitle;
            Memo = memo;
            First = first;
            Second = second;
            Third = third;
            Four = four;
            // A null setting object leaves the earlier field in place, unlike the text properties
            // above, which are always overwritten.
            if (tuple.Item1 != null)
            {
                deliveryBillSettingInfo = tuple.Item1;
            }
            if (tuple.Item2 != null)
            {
                shippingSettingInfo = tuple.Item2;
            }
            // Item3 is passed on even when it is null.
            ApplyShopInfo(tuple.Item3);
            TrySaveBillSettings();
        }


        private string FormatXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the document does not fetch external DTDs or entities while
            // parsing.
            doc.XmlResolver = null;
            using (StringWriter sw = new StringWriter())
            {
                // Malformed text throws XmlException here, which the inner handler in
                // SaveDeliveryBillSettings catches.
                doc.LoadXml(xml);
                XmlTextWriter xw = null;
                try
                {
                    xw = new XmlTextWriter(sw);
                    xw.Formatting = Formatting.Indented;
                    doc.WriteTo(xw);
                }
                finally
                {
                    if (xw != null)
                    {
                        // Closing the writer in finally flushes its output into the StringWriter
                        // before ToString reads it below.
                        xw.Close();
                    }
                }
                return sw.ToString();
            }
        }

        private bool IsValidXml(string strIn)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Same setting as in FormatXml, so both methods accept and reject the same input.
                doc.XmlResolver = null;
                doc.LoadXml(strIn);
                return true;
            }
            catch
            {
                // Any exception counts as invalid, not only XML errors. The parsed document is
                // thrown away, which is why FormatXml parses the text again.
                return false;
            }
        }

        /// <summary>
        /// 转换区分商家类型
        /// </summary>
        /// <see cref="Zenmetra.Common.Models.SellerType"/>
        private SellerType GetSellerType(String shipping_type)
        {
            // The checks run in this order and the first match wins. A type matching none of them
            // maps to Other.
            SellerType sellerType;
            if (ShopTypeInfo.IsTaoBao(shipping_type))
            {
                sellerType = SellerType.TB;
            }
            else if (ShopTypeInfo.IsMGJ(shipping_type))
            {
                sellerType = SellerType.Mogujie;
            }
            else if (ShopTypeInfo.IsJD(shipping_type))
            {
                sellerType = SellerType.JD;
            }
            else if (ShopTypeInfo.IsZhe800(shipping_type))
            {
                sellerType = SellerType.Zhe800;
            }
            else
            {
                sellerType = SellerType.Other;
            }
            return sellerType;
        }
    }

}
