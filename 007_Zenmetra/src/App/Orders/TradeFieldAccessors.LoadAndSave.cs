/*
 * Copies the current trade into an editable entity and combo-box lists for an order-detail view,
 * and writes the edits back when saved. LoadOrderData fills the region, flag, print-mark and
 * delivery lists. It then copies the trade into tradeEntity, turning null strings into empty
 * strings, and sets the previous/next flags from the list view model's row position. SaveTrade
 * copies trimmed edits and the selected combo items back to the current trade and persists it.
 * When shop sync is enabled it also writes the trade's order lines and raises the change notifier.
 */
using TradeManagement;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace App.Orders
{
    partial class TradeFieldAccessors : ZenmetraViewModel
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void UpdateReloadState(bool c)
        {
            // A false c disables the detail fields and hides the reload control; Hidden still
            // reserves its layout space in WPF, unlike Collapsed.
            if (!c)
            {
                OrderDetailsIsEnabled = false;
                ReloadVisibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                OrderDetailsIsEnabled = true;
                ReloadVisibility = System.Windows.Visibility.Visible;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void LoadOrderData()
        {
            // Regions are bound here from the raw trade values, and FillTradeEntity selects them
            // again with null values replaced by empty strings.
            BindRegionStates();
            Flags = ComboBoxSources.ItemSourceFactory.FlagItems();
            FHBillStatus = ComboBoxSources.ItemSourceFactory.PrintMarkItems();
            KDBillStatus = ComboBoxSources.ItemSourceFactory.PrintMarkItems();
            FHStatus = ComboBoxSources.ItemSourceFactory.DeliveryMarkItems();

            // Both lists must be filled before FillTradeEntity runs, because it sets
            // MDSelectedItem and DlyCompanySelectedItem by searching MD and DlyCompany; against an
            // empty list FirstOrDefault yields null.
            LoadUserDlyForms();
            LoadDlyCompanies();
            FillTradeEntity();
            UpdatePagingState();

            // Order lines are loaded only when sync is enabled, and SaveTrade reads OrderList only
            // under the same flag.
            if (AppState.ShopSyncService.isSyncEnabled)
            {
                OrderList = new ObservableCollection<OrderInfo>(((Order)orderBll).GetModelList(GetTradeId(GetCurrentTrade())));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void BindRegionStates()
        {
            // The state list is assigned before any selection, then state, city and district are
            // selected in that order.
            RegionBingding.States = RegionLookup.RegionResolver.GetDefaultRegions();

            SelectRegionState(RegionBingding, ReadInfoReceiverState(GetCurrentTrade()));

            SelectRegionCity(RegionBingding, ReadInfoReceiverCity(GetCurrentTrade()));

            SelectRegionDistrict(RegionBingding, ReadInfoReceiverDistrict(GetCurrentTrade()));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void LoadUserDlyForms()
        {
            UserDlyForms userDlyForms = new UserDlyForms();
            DataTable dataTable = (DataTable)LoadDeliveryForms(userDlyForms, false);
            // MD is cleared and rebuilt only when the table has rows; a zero-row result leaves the
            // previous items in place.
            if (CountDataItems(ReadTableRows(dataTable)) > 0)
            {
                var enumerator = (IEnumerator)GetDataEnumerator(ReadTableRows(dataTable));

                ClearCodeNameItems(MD);

                try
                {
                    while (AdvanceEnumerator(enumerator))
                    {
                        object obj = (DataRow)ReadEnumeratorCurrent(enumerator);
                        // Column 0 and column 1 of each row become the two strings of the list
                        // item, in that order.
                        MD.Add(new CodeNameListItem(ReadRowValue((DataRow)obj, 0).ToString(), ReadRowValue((DataRow)obj, 1).ToString()));
                    }
                }
                finally
                {
                    // The finally block disposes the enumerator when it supports IDisposable,
                    // which is what a foreach loop would do, so it is released even if building an
                    // item throws.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        DisposeObject(disposable);
                    }
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void LoadDlyCompanies()
        {
            DlyCorp dlyCorp = new DlyCorp();
            var list = dlyCorp.GetAll();
            // A null or empty company list leaves DlyCompany untouched; otherwise each company
            // contributes its id, as text, and its name.
            if (list != null && CountDlyCorps(list) > 0)
            {
                ClearCodeNameItems(DlyCompany);

                foreach (var item in list)
                {
                    DlyCompany.Add(new CodeNameListItem(ReadDlyCorpId(item).ToString(), (string)ReadDlyCorpName(item)));
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void FillTradeEntity()
        {
            // Every string field gets ?? "" so tradeEntity never holds null text, while status,
            // flag and amount values are copied unchanged.
            WriteInfoReceiverName(tradeEntity, ReadInfoReceiverName(GetCurrentTrade()) ?? "");
            WriteInfoReceiverMobile(tradeEntity, ReadInfoReceiverMobile(GetCurrentTrade()) ?? "");
            WriteInfoReceiverPhone(tradeEntity, ReadInfoReceiverPhone(GetCurrentTrade()) ?? "");
            SelectRegionState(RegionBingding, ReadInfoReceiverState(GetCurrentTrade()) ?? "");
            SelectRegionCity(RegionBingding, ReadInfoReceiverCity(GetCurrentTrade()) ?? "");
            SelectRegionDistrict(RegionBingding, ReadInfoReceiverDistrict(GetCurrentTrade()) ?? "");
            WriteInfoReceiverAddress(tradeEntity, ReadInfoReceiverAddress(GetCurrentTrade()) ?? "");
            WriteInfoReceiverZip(tradeEntity, ReadInfoReceiverZip(GetCurrentTrade()) ?? "");
            WriteInfoPrintNo(tradeEntity, ReadInfoPrintNo(GetCurrentTrade()) ?? "");
            WriteInfoDlyBillStatus(tradeEntity, ReadInfoDlyBillStatus(GetCurrentTrade()));
            WriteInfoShipBillStatus(tradeEntity, ReadInfoShipBillStatus(GetCurrentTrade()));
            WriteInfoDlyForm(tradeEntity, ReadInfoDlyForm(GetCurrentTrade()) ?? "");
            // The lookup uses the delivery form value just written to tradeEntity; when the trade
            // had none, that value is "" and FindByText returns its placeholder item instead of
            // null.
            MDSelectedItem = FindByText(MD, (string)ReadInfoDlyForm(tradeEntity));
            WriteInfoDlyBillNo(tradeEntity, ReadInfoDlyBillNo(GetCurrentTrade()) ?? "");
            WriteInfoDlyCorp(tradeEntity, ReadInfoDlyCorp(GetCurrentTrade()) ?? "");
            // The same pattern as MDSelectedItem applies: an empty company value yields the
            // placeholder, and an unknown company yields null.
            DlyCompanySelectedItem = FindByText(DlyCompany, (string)ReadInfoDlyCorp(tradeEntity));
            WriteInfoShipStatus(tradeEntity, ReadInfoShipStatus(GetCurrentTrade()));
            WriteInfoInvoiceTitle(tradeEntity, ReadInfoInvoiceTitle(GetCurrentTrade()) ?? "");
            SetInvoiceContent(tradeEntity, ReadInfoInvoiceContent(GetCurrentTrade()) ?? "");
            WriteInfoSellerFlag(tradeEntity, ReadInfoSellerFlag(GetCurrentTrade()));
            WriteInfoBuyerRemark(tradeEntity, GetBuyerRemark(GetCurrentTrade()) ?? "");
            WriteInfoSellerRemark(tradeEntity, ReadInfoSellerRemark(GetCurrentTrade()) ?? "");
            SetMemo1(tradeEntity, GetMemo1(GetCurrentTrade()) ?? "");
            SetMemo2(tradeEntity, GetMemo2(GetCurrentTrade()) ?? "");
            SetTradeNo(tradeEntity, GetTradeNo(GetCurrentTrade()) ?? "");
            SetTradeBuyerIdent(tradeEntity, GetBuyerIdent(GetCurrentTrade()) ?? "");
            // The buyer name is filled from the receiver name, not from a separate buyer field.
            SetBuyerName(tradeEntity, ReadInfoReceiverName(GetCurrentTrade()) ?? "");
            WriteInfoGoodsTitle(tradeEntity, ReadInfoGoodsTitle(GetCurrentTrade()) ?? "");
            WriteInfoGoodsAmount(tradeEntity, GetGoodsAmount(GetCurrentTrade()));
            SetPayFeeTotal(tradeEntity, GetPayFeeTotal(GetCurrentTrade()));
            SetTradePostFee(tradeEntity, GetPostFee(GetCurrentTrade()));
            SetTradeTotalCash(tradeEntity, GetTotalCash(GetCurrentTrade()));
            SetTradeSellerRecvRefund(tradeEntity, GetSellerRecvRefund(GetCurrentTrade()));
            SetBuyerRecvRefund(tradeEntity, GetBuyerRecvRefund(GetCurrentTrade()));
            WriteInfoTransportType(tradeEntity, GetTransportType(GetCurrentTrade()) ?? "");
            SetComboInfo(tradeEntity, GetComboInfo(GetCurrentTrade()) ?? "");
            WriteInfoType(tradeEntity, GetTradeType(GetCurrentTrade()) ?? "");
            SetTradeState(tradeEntity, GetTradeState(GetCurrentTrade()) ?? "");
            SetTradeRemark(tradeEntity, GetTradeRemark(GetCurrentTrade()) ?? "");
            WriteInfoDiscountFee(tradeEntity, GetDiscountFee(GetCurrentTrade()));
            SetTradePayFeePoint(tradeEntity, GetPayFeePoint(GetCurrentTrade()));
            SetPayFeeTicket(tradeEntity, GetPayFeeTicket(GetCurrentTrade()));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        CodeNameListItem FindByText(ObservableCollection<CodeNameListItem> c, string d)
        {
            NameFilter filter = new NameFilter();
            filter.text = d;
            // Empty or whitespace text returns a new placeholder item built from a resource string
            // and "", which is not a member of c. Any other text returns the first item the filter
            // matches, or null when nothing matches.
            return string.IsNullOrWhiteSpace(filter.text) ? new CodeNameListItem(Resources2.ResourceLookup.GetString2(59636), "") : c.FirstOrDefault(filter.Matches);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        ImageComboBoxItem FindImageItem(ObservableCollection<ImageComboBoxItem> c, object d)
        {
            ValueFilter filter = new ValueFilter();
            filter.val = d;
            // A null value returns a new item with three empty strings; otherwise the first item
            // whose value matches, or null.
            return filter.val == null ? new ImageComboBoxItem("", "", "") : c.FirstOrDefault(filter.MatchesItemValue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void UpdatePagingState()
        {
            Tuple<int, int> tuple = (tradeListViewModel as TradeListViewModel).GetRowPosition();

            int rowIndex = tuple.Item1;
            int rowCount = tuple.Item2;
            // For rowIndex 0 and rowCount 5, Prev is false and Next is true; at rowIndex 4 Next
            // becomes false. With rowCount 0 and rowIndex 0, both are false.
            PrevIsEnabled = (rowIndex > 0);
            NextIsEnabled = (rowIndex < rowCount - 1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SaveTrade()
        {
            try
            {
                // Text fields are trimmed on the way back and null becomes "", mirroring the null
                // handling in FillTradeEntity.
                WriteInfoReceiverName(GetCurrentTrade(), TrimString(ReadInfoReceiverName(tradeEntity)) ?? "");
                WriteInfoReceiverMobile(GetCurrentTrade(), TrimString(ReadInfoReceiverMobile(tradeEntity)) ?? "");
                WriteInfoReceiverPhone(GetCurrentTrade(), TrimString(ReadInfoReceiverPhone(tradeEntity)) ?? "");
                // Region parts are written only when something is selected, so a cleared state,
                // city or district selection leaves the trade's stored value unchanged.
                if (GetSelectedState(RegionBingding) != null)
                {
                    WriteInfoReceiverState(GetCurrentTrade(), TrimString(GetRegionName(GetSelectedState(RegionBingding))) ?? "");
                }
                if (GetSelectedCity(RegionBingding) != null)
                {
                    WriteInfoReceiverCity(GetCurrentTrade(), TrimString(GetRegionName(GetSelectedCity(RegionBingding))) ?? "");
                }
                if (GetSelectedDistrict(RegionBingding) != null)
                {
                    WriteInfoReceiverDistrict(GetCurrentTrade(), TrimString(GetRegionName(GetSelectedDistrict(RegionBingding))) ?? "");
                }
                WriteInfoReceiverAddress(GetCurrentTrade(), TrimString(ReadInfoReceiverAddress(tradeEntity)) ?? "");
                WriteInfoReceiverZip(GetCurrentTrade(), TrimString(ReadInfoReceiverZip(tradeEntity)) ?? "");
                WriteInfoDlyBillStatus(GetCurrentTrade(), ReadInfoDlyBillStatus(tradeEntity));
                WriteInfoShipBillStatus(GetCurrentTrade(), ReadInfoShipBillStatus(tradeEntity));
                // A null selection writes "". The placeholder item from FindByText is not null, so
                // its name is written as it stands.
                WriteInfoDlyForm(GetCurrentTrade(), MDSelectedItem == null ? "" : GetCodeItemName(MDSelectedItem));
                WriteInfoDlyCorp(GetCurrentTrade(), DlyCompanySelectedItem == null ? "" : GetCodeItemName(DlyCompanySelectedItem));
                WriteInfoDlyBillNo(GetCurrentTrade(), TrimString(ReadInfoDlyBillNo(tradeEntity)) ?? "");
                WriteInfoShipStatus(GetCurrentTrade(), ReadInfoShipStatus(tradeEntity));
                WriteInfoSellerFlag(GetCurrentTrade(), ReadInfoSellerFlag(tradeEntity));
                WriteInfoSellerRemark(GetCurrentTrade(), TrimString(ReadInfoSellerRemark(tradeEntity)) ?? "");
                SetMemo1(GetCurrentTrade(), TrimString(GetMemo1(tradeEntity)) ?? "");
                SetMemo2(GetCurrentTrade(), TrimString(GetMemo2(tradeEntity)) ?? "");
                SetComboInfo(GetCurrentTrade(), TrimString(GetComboInfo(tradeEntity)) ?? "");
                // The trade is persisted before any order lines; if this throws, the catch below
                // reports it and no order lines are written.
                UpdateTradeV2(orderBusiness, GetCurrentTrade());
                // With sync disabled the method returns here, so the change notifier is not raised
                // in that case.
                if (AppState.ShopSyncService.isSyncEnabled == false)
                {
                    return;
                }
                int num = GetOrderCount(OrderList);
                List<OrderInfo> list = new List<OrderInfo>(OrderList);
                // orderFilter is assigned IsCodeZero on first use and then reused by later saves.
                if (orderFilter == null)
                {
                    orderFilter = IsCodeZero;
                }
                // All stored orders for the trade are deleted only when every entry in OrderList
                // matches the filter. For example, 3 orders with 3 matches triggers the delete,
                // while 3 with 2 matches does not. An empty OrderList gives 0 == 0, so it also
                // deletes.
                if (num == GetOrderListCount(list.FindAll(orderFilter)))
                {
                    DeleteOrdersByTradeId(orderBll, GetTradeId(GetCurrentTrade()));
                }
                using (var enumerator = OrderList.GetEnumerator())
                {
                    while (AdvanceEnumerator(enumerator))
                    {
                        var val = enumerator.Current;
                        // An order whose number already exists is updated in place; any other
                        // order is added and receives the id that AddOrder returns.
                        if (OrderExists(orderBll, GetOrderNo(val)))
                        {
                            UpdateOrder(orderBll, val);
                            continue;
                        }
                        var billOrigid = AddOrder(orderBll, val);
                        SetOrderId(val, billOrigid);
                    }
                }
                // The notifier is raised with the current trade as sender, and only after the
                // trade and all order lines were written without an exception.
                if (changeNotifier != null)
                {
                    InvokeEventHandler(changeNotifier, GetCurrentTrade(), new EventArgs());
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown in a message box as a resource prefix followed by the
                // full exception text, and it is not rethrown, so callers cannot tell whether the
                // save succeeded.
                ShowMessageBox(ConcatStrings(ToDisplayValue(282856), ex.ToString()));
            }
        }
    }
}
