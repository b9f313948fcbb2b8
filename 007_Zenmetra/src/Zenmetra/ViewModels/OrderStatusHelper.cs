/*
 * Maps an integer order status to a fixed Chinese display label through IEnumNameHelper, by
 * casting the number to OrderStatus and switching over nine of its members.
 */
using System;
using Zenmetra.BLL;

namespace Zenmetra.ViewModels
{
    public class OrderStatusHelper : IEnumNameHelper
    {
        public string GetName(int enumValue)
        {
            // Starts empty, so a value that matches no case below comes back as an empty string
            // instead of causing an exception.
            String t = "";
            // A C# enum cast never fails, so an integer that is not a defined OrderStatus simply
            // falls through the switch.
            OrderStatus te = (OrderStatus)enumValue;
            switch (te)
            {
                case OrderStatus.PayCod:
                    t = "可下载";
                    break;
                case OrderStatus.NotPayed:
                    t = "客户已下单";
                    break;
                case OrderStatus.Cod:
                    t = "已发货货到付款";
                    break;
                case OrderStatus.Payed:
                    t = "已支付";
                    break;
                case OrderStatus.TradeSuccess:
                    t = "交易成功";
                    break;
                case OrderStatus.Deliveried:
                    t = "等待发货";
                    break;
                case OrderStatus.Refunding:
                    t = "退款中";
                    break;
                case OrderStatus.PayReadyAndDeliveryReady:
                    t = "未发货";
                    break;
                case OrderStatus.AllPayed:
                    t = "所有订单";
                    break;
            }
            return t;
        }
    }
}
