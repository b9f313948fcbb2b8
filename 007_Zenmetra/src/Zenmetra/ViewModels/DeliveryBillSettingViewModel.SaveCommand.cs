/*
 * Saves the delivery-bill print settings and keeps the paper-type and page-size controls in step
 * with the selected page type. Saving checks the stub option first, then hands off to
 * TrySaveBillSettings. On success it deletes a per-shop file in the selected shop's data directory
 * and closes the window. UpdatePageSizeVisibility adds and removes two cached paper-type items,
 * and for unlisted page types it opens a customize dialog that can reload shipping settings.
 * UpdateCheckEditState unchecks an option whose required per-shop file is absent.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.Views;
using DevExpress.Xpf.Editors;
using Zenmetra.ViewModels.Models;
namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 快递单打印设置
    /// </summary>
  public partial class DeliveryBillSettingViewModel:ZenmetraViewModel
    {
        /// <summary>
        /// 保存设置
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            // Printing a stub needs a multi-joint entry to be chosen, and a negative index means
            // none is chosen. In that case the save stops after showing a message.
            if (IsPrintStub && MultiJointIndex < 0)
            {
                AddCNTemplateViewModel.ShowMessageBox(GetStringResource(280322));
                return;
            }
            // If saving fails, the window stays open so the user can correct the input.
            if (!TrySaveBillSettings())
                return;
            // With no shop selected, the file cleanup is skipped but the window still closes.
            LoginInfo loginInfo = (LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(ShoplistBinding);
            if (loginInfo != null)
            {
                string directory = global::ShopDataLoader.DataTableImporter.GetShopDataPath(loginInfo);
                string filePath = string.Concat(directory, GetStringResource(279920));
                // A failed delete is only logged and does not prevent the window from closing.
                try
                {
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                }
                catch(Exception ex)
                {
                    logger.Error(string.Concat("打印单纸张高度需为数值 ", ex.ToString()));
                }
            }
            win.Close();
        }

        /// <summary>
        /// Example: index 0 keeps both paper-type items, and index 1 or 2 keeps only the first.
        /// Index 3 removes both, collapses the per-page list and opens the customize dialog.
        /// </summary>
        private void UpdatePageSizeVisibility()
        {
            // The first two items are cached on the first call, before anything is removed, so
            // later calls can add them back. This needs the list to start with at least two items.
            if (firstPaperTypeText == null)
                firstPaperTypeText = ListBoxPaperType.Items[0] as TextBlock;
            if (secondPaperTypeText == null)
                secondPaperTypeText = ListBoxPaperType.Items[1] as TextBlock;
            int selectedIndex = PageTypeSelectedIndex;
            // An index of -1 means no page type is selected, so every control is left as it is.
            if (selectedIndex == -1)
                return;
            PerPageVisibility = Visibility.Visible;
            // Both items are restored first so that each branch starts from the full list.
            if (!ListBoxPaperType.Items.Contains(firstPaperTypeText))
                ListBoxPaperType.Items.Add(firstPaperTypeText);
            if (!ListBoxPaperType.Items.Contains(secondPaperTypeText))
                ListBoxPaperType.Items.Add(secondPaperTypeText);
            if (PageTypeSelectedIndex == 1 || PageTypeSelectedIndex == 2)
            {
                ListBoxPaperType.Items.Remove(secondPaperTypeText);
            }
            else if (PageTypeSelectedIndex == 0)
            {
                if (!ListBoxPaperType.Items.Contains(secondPaperTypeText))
                    ListBoxPaperType.Items.Add(secondPaperTypeText);
            }
            else
            {
                // This branch handles 3 and any other index above 2.
                PerPageVisibility = Visibility.Collapsed;
                if (ListBoxPaperType.Items.Contains(firstPaperTypeText))
                    ListBoxPaperType.Items.Remove(firstPaperTypeText);
                if (ListBoxPaperType.Items.Contains(secondPaperTypeText))
                    ListBoxPaperType.Items.Remove(secondPaperTypeText);
                LoginInfo loginInfo = (LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(ShoplistBinding);
                if (loginInfo != null)
                {
                    Customize customize = new Customize(deliveryBillSettingInfo, loginInfo);
                    // Settings are reloaded only when the dialog returns true. The product item is
                    // checked only if a setting is found for the shop's id.
                    if (customize.ShowDialog() == true)
                    {
                        shippingSettingInfo = (ShippingSettingInfo)LoadShippingSetting(shippingSetting, ThreePlTradeViewModel.GetShopId(loginInfo));
                        if (shippingSettingInfo != null)
                            SetNamedItemChecked(ProductInfo, GetStringResource(30496), GetProductURL(shippingSettingInfo));
                    }
                }
            }
            // After removals, a negative selection moves to the first remaining item, if one
            // exists.
            if (PerPageSelectIndex < 0 && ListBoxPaperType.Items.Count > 0)
            {
                PerPageSelectIndex = 0;
            }
            // Indexes 0 to 2 show a localized size text, while 3 and all other values hide the
            // page size.
            switch (PageTypeSelectedIndex)
            {
                case 0:
                    PageSize = LocalizableProvider.GetValue("240100", new object[0]);
                    PageSizeVisibility = Visibility.Visible;
                    break;
                case 1:
                    PageSize = LocalizableProvider.GetValue("1010B", new object[0]);
                    PageSizeVisibility = Visibility.Visible;
                    break;
                case 2:
                    PageSize = LocalizableProvider.GetValue("240138", new object[0]);
                    PageSizeVisibility = Visibility.Visible;
                    break;
                case 3:
                    PageSizeVisibility = Visibility.Collapsed;
                    break;
                default:
                    PageSizeVisibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Acts only when the box is checked and its Tag matches one of two resource strings. In
        /// that case it builds a shop-specific path from a format resource. If that file does not
        /// exist, it shows a message and unchecks the box.
        /// </summary>
        private void UpdateCheckEditState(CheckEdit c)
        {
            if (c.IsChecked == true && string.Equals(c.Tag.ToString(), GetStringResource(279856)))
            {
                LoginInfo loginInfo = (LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(ShoplistBinding);
                string filePath = string.Format(GetStringResource(75284), FormatValue(loginInfo));
                if (!File.Exists(filePath))
                {
                    MessageBox.Show("240142", "240093");
                    c.IsChecked = new bool?(false);
                }
            }
            else if (c.IsChecked == true && string.Equals(c.Tag.ToString(), GetStringResource(279872)))
            {
                LoginInfo loginInfo = (LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(ShoplistBinding);
                string filePath = string.Format(GetStringResource(280238), FormatValue(loginInfo));
                if (!File.Exists(filePath))
                {
                    MessageBox.Show("240062", "240093");
                    c.IsChecked = new bool?(false);
                }
            }
        }
    }
}
