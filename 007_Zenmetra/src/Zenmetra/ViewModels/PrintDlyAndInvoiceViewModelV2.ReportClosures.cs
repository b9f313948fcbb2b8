/*
 * Prints one batch trade or reports its result without printing, and keeps small match predicates
 * and a per-shop report printer used by the view model. PrintTrade sends a trade to the print
 * socket only when there is something to print. Otherwise it builds a print response itself and
 * passes it to the view model's OnPrintEvent, so both paths end in the same event handling.
 * ExecuteReport turns a group of trades keyed by shop id into a delivery report shown in a modal
 * dialog.
 */
using System;
using System.Collections.Generic;
using DeliveryBills;
using LoginSupport;
using Zenmetra.BLL;
using Zenmetra.Controller;
using Zenmetra.Models;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
  public partial class PrintDlyAndInvoiceViewModelV2 : ZenmetraViewModel
  {
    /// <summary>
    /// 批量打印中的单个订单
    /// </summary>
    private sealed partial class PrintTradeJob
    {
      public void PrintTrade()
      {
        try
        {
          // A non-smart trade asks the view model for a bill number first. A smart trade relies on
          // its own DlyBillNo.
          if (!tradeInfo.IsSmart)
          {
            string billNo = BatchState.ViewModel.BuildDlyBillNo(tradeInfo);
            if (!string.IsNullOrEmpty(billNo))
            {
              // 已有物流单号，不打印直接回写
              Zenmetra.Controller.PrintController.CNPrintEventArgs args = new Zenmetra.Controller.PrintController.CNPrintEventArgs();
              Zenmetra.Controller.PrintController.PrintResponse mm = new Zenmetra.Controller.PrintController.PrintResponse();
              mm.requestID = tradeInfo.TradeNo;
              mm.cmd = Resources2.ResourceLookup.GetString2(333198);
              // The existing bill number goes into Status and pendingFileMap, so the event handler
              // reads the same value it would get after a real print.
              mm.Status = billNo;
              args.PrintResponse = mm;
              BatchState.ViewModel.pendingFileMap.TryAdd(tradeInfo.TradeNo, billNo);
              BatchState.ViewModel.OnPrintEvent(args.PrintResponse.cmd, args);
            }
            else
            {
              BatchState.ViewModel.printSocket.Print(tradeInfo, BatchState.Template, false, BatchState.userDlyForms, BatchState.ViewModel.includeDetails);
              // The check keeps BatchState.count from counting a trade more than once when it is
              // printed again.
              if (!BatchState.ViewModel.tradesByKey.ContainsKey(tradeInfo.TradeNo))
              {
                BatchState.ViewModel.tradesByKey.TryAdd(tradeInfo.TradeNo, tradeInfo);
                BatchState.count++;
              }
            }
          }
          else if (!string.IsNullOrEmpty(tradeInfo.DlyBillNo))
          {
            // Unlike the non-smart branch, this call passes false instead of the view model's
            // includeDetails setting.
            BatchState.ViewModel.printSocket.Print(tradeInfo, BatchState.Template, false, BatchState.userDlyForms, false);
            if (!BatchState.ViewModel.tradesByKey.ContainsKey(tradeInfo.TradeNo))
            {
              BatchState.ViewModel.tradesByKey.TryAdd(tradeInfo.TradeNo, tradeInfo);
              BatchState.count++;
            }
          }
          else
          {
            // A smart trade without a bill number is not printed. A response with a fixed status
            // is raised in its place.
            Zenmetra.Controller.PrintController.CNPrintEventArgs args = new Zenmetra.Controller.PrintController.CNPrintEventArgs();
            Zenmetra.Controller.PrintController.PrintResponse mm = new Zenmetra.Controller.PrintController.PrintResponse();
            mm.requestID = tradeInfo.TradeNo;
            mm.cmd = Resources2.ResourceLookup.GetString2(333198);
            mm.Status = Resources2.ResourceLookup.GetString2(334980);
            args.PrintResponse = mm;
            BatchState.ViewModel.pendingFileMap.TryAdd(tradeInfo.TradeNo, Resources2.ResourceLookup.GetString2(335026));
            BatchState.ViewModel.OnPrintEvent(args.PrintResponse.cmd, args);
          }
        }
        catch (Exception ex)
        {
          // The exception is logged and not rethrown, so the caller gets a normal return even when
          // printing fails.
          Log.ErrorFormat(Resources2.ResourceLookup.GetString2(335102), ex);
        }
      }
    }

    private sealed class BillNoState
    {
      public string itemDlyBillNo;

      public bool Matches(TradeInfo stritem)
      {
        // Uses string equality, so two null bill numbers also match.
        return stritem.DlyBillNo == itemDlyBillNo;
      }
    }

    private sealed class TradeNoFilter
    {
      public string tradeNo;

      public bool Matches(TradeInfo o)
      {
        // This is an ordinal, case-sensitive comparison. The item's TradeNo must not be null, or
        // Equals throws.
        return o.TradeNo.Equals(tradeNo);
      }
    }

    private sealed class ShopGroup
    {
      public string key;
      public List<TradeInfo> tmp;
      public ShopInfo shopInfo;
    }

    /// <summary>
    /// 按物流公司打印物流报表
    /// </summary>
    private sealed class ReportGroupPrinter
    {
      public ShopGroup Group;
      public KeyValuePair<string, List<TradeInfo>> templist;
      public PrintDlyAndInvoiceViewModelV2 Owner;

      public void ExecuteReport()
      {
        try
        {
          Group.key = templist.Key;
          // The group key must be a numeric shop id. For example, a key of "12" loads shop 12 and
          // its settings.
          int shopId = Convert.ToInt32(Group.key);
          Group.tmp = templist.Value;
          Group.shopInfo = ShopLoader.LoadShopCollection().Get(shopId);
          DeliveryDataSet dds = DeliveryBillBuilder.BuildDeliveryDataSet(Group.tmp, Group.shopInfo);
          BillReportView view = new BillReportView(false, Owner.appConfigs, Group.shopInfo);
          DeliveryBillSettingInfo dbsi = new Zenmetra.BLL.DeliveryBillSetting().GetModel(shopId);
          // Missing settings are replaced by a default instance, so the PrintStub check below
          // still runs.
          if (dbsi == null)
          {
            dbsi = new DeliveryBillSettingInfo();
          }
          view.ViewModel.SetUIData(dds, true, dbsi.PrintStub == Resources2.ResourceLookup.GetString2(23066));
          view.ShowDialog();
        }
        catch (Exception ex)
        {
          Log.Error(Resources2.ResourceLookup.GetString2(335208), ex);
          // Unlike PrintTrade, this method rethrows after logging, so the caller sees the failure.
          throw;
        }
      }
    }
  }
}
