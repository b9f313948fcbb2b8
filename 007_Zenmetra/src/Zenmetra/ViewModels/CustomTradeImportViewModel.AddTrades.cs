/*
 * Builds one trade from the form fields and goods rows, stores it through TradeBll.Add, and hands
 * each qualifying goods row to an importer that shares the trade holder or context and a running
 * index. Both methods follow the same path: check the fields in order and stop at the first
 * failure with a message, fill a TradeInfo, then either add one trade under the entered TradeNo
 * or, when IsChecked is set, ask SelectTimes for a count and add that many copies, each under a
 * new Guid TradeNo. They differ in their row filters and importer types, and in how they finish:
 * AddCustom shows a message and then renews TradeNo, while ImportTradesBatch renews it first and
 * closes ownerWindow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Editors.Helpers;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    public partial class CustomTradeImportViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Any exception from the checks, from storing or from a row import ends the method with
        /// the exception message shown, and no further rows or copies are processed.
        /// </summary>
        private void AddCustom()
        {
            try
            {
                TradeHolder holder = new TradeHolder();

                // With IsChecked set, TradeNo may be blank because each stored copy gets a
                // generated Guid instead.
                bool flag = IsChecked || !string.IsNullOrWhiteSpace(TradeNo);
                if (flag != true)
                {
                    MessageBox.Show("请输入TradeNo！");
                    return;
                }
                bool flag1 = !string.IsNullOrWhiteSpace(BuyerName);
                if (flag1 != true)
                {
                    MessageBox.Show("请输入收件人姓名！");
                    return;
                }
                // Either a mobile number or a phone number is enough.
                bool flag2 = !string.IsNullOrWhiteSpace(Mobile) || !string.IsNullOrWhiteSpace(Phone);
                if (flag2 != true)
                {
                    MessageBox.Show("请输入收件人手机！");
                    return;
                }
                // State and city are required, so the Name reads below cannot hit null; district
                // is optional and is copied only when selected.
                bool flag3 = RegionBingding.SelectedState != null && RegionBingding.SelectedCity != null;
                if (flag3 != true)
                {
                    MessageBox.Show("请选择正确的地址！");
                    return;
                }
                bool flag4 = !string.IsNullOrWhiteSpace(Address);
                if (flag4 != true)
                {
                    MessageBox.Show("请输入收件人地址！");
                    return;
                }
                // Passes unless every row satisfies IsGoodsNameBlank. An empty ImportModels makes All
                // return true, so it stops here.
                bool flag5 = !ImportModels.All(IsGoodsNameBlank);
                if (flag5 != true)
                {
                    MessageBox.Show("请选择货品！");
                    return;
                }

                // The receiver name is copied from the buyer name. A blank nick or seller message
                // becomes an empty string and a null Message becomes an empty buyer remark, while
                // Mobile and Phone are copied as they are, even if one is empty.
                holder.trade = new TradeInfo();
                holder.trade.Source = 1;
                holder.trade.TradeNo = TradeNo;
                holder.trade.ShopId = -100;
                holder.trade.BuyerName = BuyerName;
                holder.trade.ReceiverName = holder.trade.BuyerName;
                holder.trade.ReceiverMobile = Mobile;
                holder.trade.ReceiverPhone = Phone;
                holder.trade.BuyerIdent = string.IsNullOrWhiteSpace(BuyerNick) ? "" : BuyerNick;
                holder.trade.SellerRemark = string.IsNullOrWhiteSpace(SellerMessage) ? "" : SellerMessage;
                holder.trade.ReceiverState = RegionBingding.SelectedState.Name;
                holder.trade.ReceiverCity = RegionBingding.SelectedCity.Name;
                // DateTime.Now is read twice, so creation and payment time can differ by a few
                // ticks.
                holder.trade.CreateTime = DateTime.Now;
                holder.trade.PayTime = DateTime.Now;
                holder.trade.ReceiverAddress = Address;
                if (RegionBingding.SelectedDistrict != null)
                {
                    holder.trade.ReceiverDistrict = RegionBingding.SelectedDistrict.Name;
                }
                holder.trade.BuyerRemark = Message ?? "";
                holder.trade.ShopType = "customMallLipsy";

                bool flag6 = IsChecked != true;
                if (flag6 == true)
                {
                    GoodsRowImporter importer = new GoodsRowImporter();
                    importer.Context = holder;
                    // The trade is stored before its Orders list is set, and the importer works
                    // from the id that TradeBll.Add returns, so Add must run first.
                    importer.tradeId = TradeBll.Add(holder.trade);
                    holder.trade.Orders = new List<OrderInfo>();
                    // Where is lazy, so the filter runs row by row as ForEach walks it, after
                    // index has been set to 1.
                    IEnumerable<ImportModel> items = ImportModels.Where(IsGoodsRow);
                    importer.index = 1;
                    items.ForEach(importer.ImportGoodsRow);
                }
                else
                {
                    SelectTimes sel = new SelectTimes();
                    bool? r = sel.ShowDialog();
                    // Only an explicit false cancels. A null dialog result carries on with the
                    // chosen number.
                    if (r == false)
                    {
                        return;
                    }
                    int count = sel.ViewModel.Number;
                    // The same TradeInfo object is reused for every copy. TradeNo is replaced with
                    // a new Guid and Orders with an empty list before each pass, so each copy is
                    // stored under its own number and starts with no orders. A count of zero or
                    // less adds nothing but still reaches the success message.
                    for (int i = 0; i < count; i++)
                    {
                        // Each pass gets a fresh helper with index reset to 1, so order numbering
                        // restarts per copy.
                        OrderImportHelpers helpers = new OrderImportHelpers();
                        helpers.Holder = holder;
                        holder.trade.TradeNo = Guid.NewGuid().ToString();
                        helpers.tradeId = TradeBll.Add(holder.trade);
                        holder.trade.Orders = new List<OrderInfo>();
                        IEnumerable<ImportModel> items = ImportModels.Where(HasGoodsName);
                        helpers.index = 1;
                        items.ForEach(helpers.ProcessOrder);
                    }
                }

                MessageBox.Show("添加成功！");
                // Only in repeat mode is the form given a new generated TradeNo for the next
                // entry.
                if (IsChecked)
                {
                    TradeNo = Guid.NewGuid().ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Uses the same checks and trade building as AddCustom, with different row filters and
        /// importers. On success it closes the owner window instead of showing a message, while a
        /// cancelled dialog or an exception leaves the window open.
        /// </summary>
        private void ImportTradesBatch()
        {
            try
            {
                TradeContext context = new TradeContext();

                bool flag = IsChecked || !string.IsNullOrWhiteSpace(TradeNo);
                if (flag != true)
                {
                    MessageBox.Show("请输入TradeNo！");
                    return;
                }
                bool flag1 = !string.IsNullOrWhiteSpace(BuyerName);
                if (flag1 != true)
                {
                    MessageBox.Show("请输入收件人姓名！");
                    return;
                }
                bool flag2 = !string.IsNullOrWhiteSpace(Mobile) || !string.IsNullOrWhiteSpace(Phone);
                if (flag2 != true)
                {
                    MessageBox.Show("请输入收件人手机！");
                    return;
                }
                bool flag3 = RegionBingding.SelectedState != null && RegionBingding.SelectedCity != null;
                if (flag3 != true)
                {
                    MessageBox.Show("请选择正确的地址！");
                    return;
                }
                bool flag4 = !string.IsNullOrWhiteSpace(Address);
                if (flag4 != true)
                {
                    MessageBox.Show("请输入收件人地址！");
                    return;
                }
                // As in AddCustom, an empty ImportModels fails this check.
                bool flag5 = !ImportModels.All(IsGoodsNameEmpty);
                if (flag5 != true)
                {
                    MessageBox.Show("请选择货品！");
                    return;
                }

                // In repeat mode this generated TradeNo fills the trade below, but each copy in
                // the loop replaces it with its own Guid.
                if (IsChecked)
                {
                    TradeNo = Guid.NewGuid().ToString();
                }

                context.trade = new TradeInfo();
                context.trade.Source = 1;
                context.trade.TradeNo = TradeNo;
                context.trade.ShopId = -100;
                context.trade.BuyerName = BuyerName;
                context.trade.ReceiverName = context.trade.BuyerName;
                context.trade.ReceiverMobile = Mobile;
                context.trade.ReceiverPhone = Phone;
                context.trade.BuyerIdent = string.IsNullOrWhiteSpace(BuyerNick) ? "" : BuyerNick;
                context.trade.SellerRemark = string.IsNullOrWhiteSpace(SellerMessage) ? "" : SellerMessage;
                context.trade.ReceiverMobile = Mobile;
                context.trade.ReceiverPhone = Phone;
                context.trade.ReceiverState = RegionBingding.SelectedState.Name;
                context.trade.ReceiverCity = RegionBingding.SelectedCity.Name;
                context.trade.CreateTime = DateTime.Now;
                context.trade.PayTime = DateTime.Now;
                context.trade.ReceiverAddress = Address;
                if (RegionBingding.SelectedDistrict != null)
                {
                    context.trade.ReceiverDistrict = RegionBingding.SelectedDistrict.Name;
                }
                context.trade.BuyerRemark = Message ?? "";
                context.trade.ShopType = "customMallLipsy";

                bool flag6 = IsChecked != true;
                if (flag6 == true)
                {
                    SplitRowImporter importer = new SplitRowImporter();
                    importer.Context = context;
                    // The trade is stored before Orders is created, as in AddCustom, and the
                    // importer keys its rows to this id.
                    importer.tradeId = TradeBll.Add(context.trade);
                    context.trade.Orders = new List<OrderInfo>();
                    IEnumerable<ImportModel> items = ImportModels.Where(IsNamedRow);
                    importer.index = 1;
                    items.ForEach(importer.ImportGoodsRowSplit);
                }
                else
                {
                    SelectTimes sel = new SelectTimes();
                    bool? r = sel.ShowDialog();
                    if (r == false)
                    {
                        return;
                    }
                    int count = sel.ViewModel.Number;
                    // Each pass creates its own importer with index back at 1, while all passes
                    // share the one context and trade object.
                    for (int i = 0; i < count; i++)
                    {
                        AlternateRowImporter importer = new AlternateRowImporter();
                        importer.Context = context;
                        context.trade.TradeNo = Guid.NewGuid().ToString();
                        importer.tradeId = TradeBll.Add(context.trade);
                        context.trade.Orders = new List<OrderInfo>();
                        IEnumerable<ImportModel> items = ImportModels.Where(IsFilledRow);
                        importer.index = 1;
                        items.ForEach(importer.ImportGoodsRowAlt);
                    }
                }

                // Reached only after every row of every copy was imported without an exception.
                ownerWindow.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
