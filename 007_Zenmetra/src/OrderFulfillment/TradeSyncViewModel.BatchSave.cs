/*
 * Compares a batch of trades field by field and, on save, writes the dialog's edited values into
 * every trade in the batch before closing the window. CollectDifferingFieldNames takes the first
 * trade as the reference and returns a display label for each field that is not the same across
 * the batch. SaveCommandExecute runs FillExportRows first and closes the window it was given only
 * afterwards, so every trade is handled before the dialog goes away. FillExportRows walks the
 * trades from GetTrades(), copies each edited value that passes its check into the trade, and
 * hands each trade to UpdateTrade at the end of that trade's pass.
 */
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace OrderFulfillment
{
    partial class TradeSyncViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Returns the label of each field whose value differs between the first trade and any
        /// later one, with no label repeated. Labels appear in the order first found: trades are
        /// scanned from index 1 upward, and the checks run top to bottom within each trade.
        /// </summary>
        private List<string> CollectDifferingFieldNames()
        {
            // Stays empty when GetTrades() holds zero or one trade, because the loop starts at
            // index 1 and then never runs.
            List<string> domains = new List<string>();
            // Example: for trades A, B and C where only C has a different ReceiverCity, nothing is
            // added at i = 1 and the city label is added at i = 2. A later mismatch on the same
            // field is skipped by the Contains check.
            for (int i = 1; i < GetTrades().Count; i++)
            {
                if (GetTrades()[0].SellerRemark != GetTrades()[i].SellerRemark
                    && !domains.Contains("客服备注")) domains.Add("客服备注");
                if (GetTrades()[0].ReceiverName != GetTrades()[i].ReceiverName
                    && !domains.Contains("收件人姓名")) domains.Add("收件人姓名");
                if (GetTrades()[0].ReceiverMobile != GetTrades()[i].ReceiverMobile
                    && !domains.Contains("收件人手机")) domains.Add("收件人手机");
                if (GetTrades()[0].ReceiverPhone != GetTrades()[i].ReceiverPhone
                    && !domains.Contains("收件人电话")) domains.Add("收件人电话");
                if (GetTrades()[0].ReceiverState != GetTrades()[i].ReceiverState
                    && !domains.Contains("省")) domains.Add("省");
                if (GetTrades()[0].ReceiverCity != GetTrades()[i].ReceiverCity
                    && !domains.Contains("市")) domains.Add("市");
                if (GetTrades()[0].ReceiverDistrict != GetTrades()[i].ReceiverDistrict
                    && !domains.Contains("区")) domains.Add("区");
                if (GetTrades()[0].ReceiverAddress != GetTrades()[i].ReceiverAddress
                    && !domains.Contains("详细地址")) domains.Add("详细地址");
                if (GetTrades()[0].ReceiverZip != GetTrades()[i].ReceiverZip
                    && !domains.Contains("邮编")) domains.Add("邮编");
                if (GetTrades()[0].DlyBillStatus != GetTrades()[i].DlyBillStatus
                    && !domains.Contains("面单状态")) domains.Add("面单状态");
                if (GetTrades()[0].ShipBillStatus != GetTrades()[i].ShipBillStatus
                    && !domains.Contains("电子面单创建状态")) domains.Add("电子面单创建状态");
                if (GetTrades()[0].DlyForm != GetTrades()[i].DlyForm
                    && !domains.Contains("物流编码")) domains.Add("物流编码");
                if (GetTrades()[0].DlyCorp != GetTrades()[i].DlyCorp
                    && !domains.Contains("物流名称")) domains.Add("物流名称");
                if (GetTrades()[0].ShipStatus != GetTrades()[i].ShipStatus
                    && !domains.Contains("原发货商状态")) domains.Add("原发货商状态");
                if (GetTrades()[0].SellerFlag != GetTrades()[i].SellerFlag
                    && !domains.Contains("客户等级")) domains.Add("客户等级");
                if (GetTrades()[0].DlyBillNo != GetTrades()[i].DlyBillNo
                    && !domains.Contains("物流订单号")) domains.Add("物流订单号");
                if (GetTrades()[0].ComboInfo != GetTrades()[i].ComboInfo
                    && !domains.Contains("组合商品信息")) domains.Add("组合商品信息");
                if (GetTrades()[0].Memo1 != GetTrades()[i].Memo1
                    && !domains.Contains("备注标记1")) domains.Add("备注标记1");
                if (GetTrades()[0].Memo2 != GetTrades()[i].Memo2
                    && !domains.Contains("备注标记2")) domains.Add("备注标记2");
            }
            return domains;
        }

        /// <summary>
        /// The window is closed only after FillExportRows returns, so an exception thrown while
        /// filling or updating leaves the dialog open.
        /// </summary>
        protected override void SaveCommandExecute(System.Windows.Window wd)
        {
            FillExportRows();
            TradeManagement.TradeListViewModel.CloseWindow(wd);
        }

        /// <summary>
        /// Each field has its own independent check, so skipping one field does not stop the
        /// others. Text values go through TrimString before they are set.
        /// </summary>
        private void FillExportRows()
        {
            foreach (TradeInfo tradeInfo in GetTrades())
            {
                // A text field is written only when its value does not equal entryValue according
                // to StringEquals. A field that compares equal keeps whatever the trade already
                // holds.
                if (!TradeManagement.TradeListViewModel.StringEquals(GetTradeInfoSellerRemark(tradeEntity), entryValue))
                {
                    SetTradeInfoSellerRemark(tradeInfo, App.Orders.TradeFieldAccessors.TrimString(GetTradeInfoSellerRemark(tradeEntity)));
                }
                if (!TradeManagement.TradeListViewModel.StringEquals(App.Trading.TradeGridViewModel.GetReceiverName(tradeEntity), entryValue))
                {
                    SetTradeInfoReceiverName(tradeInfo, App.Orders.TradeFieldAccessors.TrimString(App.Trading.TradeGridViewModel.GetReceiverName(tradeEntity)));
                }
                if (!TradeManagement.TradeListViewModel.StringEquals(App.Trading.TradeGridViewModel.GetReceiverMobile(tradeEntity), entryValue))
                {
                    SetTradeInfoReceiverMobile(tradeInfo, App.Orders.TradeFieldAccessors.TrimString(App.Trading.TradeGridViewModel.GetReceiverMobile(tradeEntity)));
                }
                if (!TradeManagement.TradeListViewModel.StringEquals(App.Trading.TradeGridViewModel.GetReceiverPhone(tradeEntity), entryValue))
                {
                    SetTradeInfoReceiverPhone(tradeInfo, App.Orders.TradeFieldAccessors.TrimString(App.Trading.TradeGridViewModel.GetReceiverPhone(tradeEntity)));
                }

                //省
                if (App.Orders.TradeFieldAccessors.GetSelectedState(RegionBingding) != null
                    && !TradeManagement.TradeListViewModel.StringEquals(TradeManagement.TradeListViewModel.GetRegionName(App.Orders.TradeFieldAccessors.GetSelectedState(RegionBingding)), entryValue))
                {
                    // Province, city and district names come from the selections in
                    // RegionBingding, not from the trade, so every trade in the batch receives the
                    // same region.
                    SetTradeInfoReceiverState(tradeInfo, TradeManagement.TradeListViewModel.GetRegionName(App.Orders.TradeFieldAccessors.GetSelectedState(RegionBingding)));
                    // Defaults to an empty string, so a missing district selection still gives the
                    // region lookup below its third argument.
                    string district = "";
                    if (App.Orders.TradeFieldAccessors.GetSelectedDistrict(RegionBingding) != null)
                    {
                        district = (string)TradeManagement.TradeListViewModel.GetRegionName(App.Orders.TradeFieldAccessors.GetSelectedDistrict(RegionBingding));
                    }
                    // The region id is recomputed only inside the province branch, from the
                    // province, city and district names together. Changing only the city or
                    // district, with no province selected, leaves the trade's region id as it was.
                    SetTradeInfoRegionId(tradeInfo, TradeManagement.TradeListViewModel.ResolveRegionId(TradeManagement.TradeListViewModel.GetRegionName(App.Orders.TradeFieldAccessors.GetSelectedState(RegionBingding)),
                        TradeManagement.TradeListViewModel.GetRegionName(App.Orders.TradeFieldAccessors.GetSelectedCity(RegionBingding)), district));
                }
                //市
                if (App.Orders.TradeFieldAccessors.GetSelectedCity(RegionBingding) != null
                    && !TradeManagement.TradeListViewModel.StringEquals(TradeManagement.TradeListViewModel.GetRegionName(App.Orders.TradeFieldAccessors.GetSelectedCity(RegionBingding)), entryValue))
                {
                    SetTradeInfoReceiverCity(tradeInfo, TradeManagement.TradeListViewModel.GetRegionName(App.Orders.TradeFieldAccessors.GetSelectedCity(RegionBingding)));
                }
                //区
                if (App.Orders.TradeFieldAccessors.GetSelectedDistrict(RegionBingding) != null
                    && !TradeManagement.TradeListViewModel.StringEquals(TradeManagement.TradeListViewModel.GetRegionName(App.Orders.TradeFieldAccessors.GetSelectedDistrict(RegionBingding)), entryValue))
                {
                    SetTradeInfoReceiverDistrict(tradeInfo, TradeManagement.TradeListViewModel.GetRegionName(App.Orders.TradeFieldAccessors.GetSelectedDistrict(RegionBingding)));
                }

                if (!TradeManagement.TradeListViewModel.StringEquals(GetTradeInfoReceiverZip(tradeEntity), entryValue))
                {
                    SetTradeInfoReceiverZip(tradeInfo, App.Orders.TradeFieldAccessors.TrimString(GetTradeInfoReceiverZip(tradeEntity)));
                }
                if (!TradeManagement.TradeListViewModel.StringEquals(TradeManagement.TradeListViewModel.GetReceiverAddress(tradeEntity), entryValue))
                {
                    SetTradeInfoReceiverAddress(tradeInfo, App.Orders.TradeFieldAccessors.TrimString(TradeManagement.TradeListViewModel.GetReceiverAddress(tradeEntity)));
                }

                //物流编码
                if (MDSelectedItem != null
                    && TradeManagement.TradeListViewModel.StringNotEquals(GetCodeNameCode(MDSelectedItem), GetResourceString(59636))
                    && !IsNullOrEmptyString(GetCodeNameName(MDSelectedItem))
                    && !TradeManagement.TradeListViewModel.StringEquals(GetCodeNameName(MDSelectedItem), entryValue)
                    && !TradeManagement.TradeListViewModel.StringEquals(GetCodeNameName(MDSelectedItem), GetTradeDlyForm(tradeInfo)))
                {
                    // The delivery form is set only when all of these hold: an item is selected,
                    // its code differs from resource string 59636, and its name is non-empty,
                    // differs from entryValue and differs from the trade's current DlyForm. An
                    // unchanged value is therefore not rewritten.
                    SetTradeDlyForm(tradeInfo, GetCodeNameName(MDSelectedItem));
                }
                //物流名称
                if (DlyCompanySelectedItem != null
                    && TradeManagement.TradeListViewModel.StringNotEquals(GetCodeNameCode(DlyCompanySelectedItem), GetResourceString(59636))
                    && !IsNullOrEmptyString(GetCodeNameName(DlyCompanySelectedItem))
                    && !TradeManagement.TradeListViewModel.StringEquals(GetCodeNameName(DlyCompanySelectedItem), entryValue))
                {
                    // The carrier check mirrors the delivery form check, except that it does not
                    // compare against the trade's current value.
                    SetTradeInfoDlyCorp(tradeInfo, GetCodeNameName(dlyCompanySelected));
                }

                // Numeric fields use sentinel values instead of entryValue: a seller flag of 0
                // leaves the trade's flag untouched, and any other value is written.
                if (!TaobaoTradeSync.DeliveryFormFilter.GetTradeInfoSellerFlag(tradeEntity).Equals(0))
                {
                    SetTradeInfoSellerFlag(tradeInfo, TaobaoTradeSync.DeliveryFormFilter.GetTradeInfoSellerFlag(tradeEntity));
                }
                // For this status and the two below it, -1 means no change; any other value,
                // including 0, is written to the trade.
                if (!GetTradeInfoDlyBillStatus(tradeEntity).Equals(-1))
                {
                    SetTradeInfoDlyBillStatus(tradeInfo, GetTradeInfoDlyBillStatus(tradeEntity));
                }
                if (!GetTradeInfoShipBillStatus(tradeEntity).Equals(-1))
                {
                    SetTradeInfoShipBillStatus(tradeInfo, GetTradeInfoShipBillStatus(tradeEntity));
                }
                if (!GetTradeInfoShipStatus(tradeEntity).Equals(-1))
                {
                    SetTradeInfoShipStatus(tradeInfo, GetTradeInfoShipStatus(tradeEntity));
                }

                // The waybill number, combo info and both memo marks follow the same rule as the
                // receiver text fields: each is compared with entryValue, trimmed, then set.
                if (!TradeManagement.TradeListViewModel.StringEquals(PrintDlyAndInvoiceViewModel.GetDlyBillNo(tradeEntity), entryValue))
                {
                    SetTradeInfoDlyBillNo(tradeInfo, App.Orders.TradeFieldAccessors.TrimString(PrintDlyAndInvoiceViewModel.GetDlyBillNo(tradeEntity)));
                }
                if (!TradeManagement.TradeListViewModel.StringEquals(App.Orders.TradeFieldAccessors.GetComboInfo(tradeEntity), entryValue))
                {
                    App.Orders.TradeFieldAccessors.SetComboInfo(tradeInfo, App.Orders.TradeFieldAccessors.TrimString(App.Orders.TradeFieldAccessors.GetComboInfo(tradeEntity)));
                }
                if (!TradeManagement.TradeListViewModel.StringEquals(App.Orders.TradeFieldAccessors.GetMemo1(tradeEntity), entryValue))
                {
                    App.Orders.TradeFieldAccessors.SetMemo1(tradeInfo, App.Orders.TradeFieldAccessors.TrimString(App.Orders.TradeFieldAccessors.GetMemo1(tradeEntity)));
                }
                if (!TradeManagement.TradeListViewModel.StringEquals(App.Orders.TradeFieldAccessors.GetMemo2(tradeEntity), entryValue))
                {
                    App.Orders.TradeFieldAccessors.SetMemo2(tradeInfo, App.Orders.TradeFieldAccessors.TrimString(App.Orders.TradeFieldAccessors.GetMemo2(tradeEntity)));
                }

                // Runs once per trade, after all of that trade's fields have been set, so
                // UpdateTrade receives the complete set of changes. Trades are handed over one at
                // a time in the order GetTrades() returns them.
                UpdateTrade(updateTradeService, tradeInfo);
            }
        }
    }
}
