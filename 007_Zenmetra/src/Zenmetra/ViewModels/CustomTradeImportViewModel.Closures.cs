using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // The compiler-generated closures whose declarations the other pieces of this class lost.
    // Each goods row becomes one order line of the trade, as CreateTradeOrderExcute builds them.
    partial class CustomTradeImportViewModel
    {
        private sealed class TradeHolder
        {
            public TradeInfo trade;
        }

        private sealed class TradeContext
        {
            public TradeInfo trade;
        }

        private sealed class GoodsRowImporter
        {
            public TradeHolder Context;
            public int tradeId;
            public int index;

            public void ImportGoodsRow(ImportModel order)
            {
                AddImportOrder(order, Context.trade, tradeId, index++);
            }
        }

        private sealed class OrderImportHelpers
        {
            public TradeHolder Holder;
            public int tradeId;
            public int index;

            public void ProcessOrder(ImportModel order)
            {
                AddImportOrder(order, Holder.trade, tradeId, index++);
            }
        }

        private sealed class SplitRowImporter
        {
            public TradeContext Context;
            public int tradeId;
            public int index;

            public void ImportGoodsRowSplit(ImportModel order)
            {
                AddImportOrder(order, Context.trade, tradeId, index++);
            }
        }

        private sealed class AlternateRowImporter
        {
            public TradeContext Context;
            public int tradeId;
            public int index;

            public void ImportGoodsRowAlt(ImportModel order)
            {
                AddImportOrder(order, Context.trade, tradeId, index++);
            }
        }

        private static void AddImportOrder(ImportModel order, TradeInfo trade, int tradeId, int index)
        {
            OrderInfo neworder = new OrderInfo();
            neworder.OrderNo = string.Format("{0}{1}", trade.TradeNo, index);
            string[] sellArr = order.GoodsName.Trim().Split(new char[] { '/' });
            if (sellArr.Length < 2)
            {
                neworder.ItemName = order.GoodsName;
            }
            else
            {
                neworder.ItemName = sellArr[0];
                neworder.SellCode = sellArr[1];
            }
            neworder.DealCount = order.Count;
            neworder.TradeId = tradeId;
            OrderBll.Add(neworder);
        }
    }
}
