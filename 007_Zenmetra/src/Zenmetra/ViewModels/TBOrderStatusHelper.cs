/*
 * Gives Chinese display labels for TBOrderStatus values through IEnumNameHelper, and lists the
 * eight statuses it labels in a fixed order. GetName casts an integer to the enum and switches to
 * a constant string. GetEnumerator yields exactly the eight members that GetName has cases for, so
 * each yielded value, cast to int, has a non-empty label.
 */
using System;
using System.Collections.Generic;
using Zenmetra.BLL;

namespace Zenmetra.ViewModels
{
    public class TBOrderStatusHelper : IEnumNameHelper
    {
        public string GetName(int enumValue)
        {
            // Stays empty for any integer that matches no case.
            String t = "";
            TBOrderStatus te = (TBOrderStatus)enumValue;
            switch (te)
            {
                case TBOrderStatus.DROP:
                    t = "站点自取";
                    break;
                case TBOrderStatus.ALL:
                    t = "未仓储订单";
                    break;
                case TBOrderStatus.SEND:
                    t = "已完成外部发货";
                    break;
                case TBOrderStatus.NOT_SEND:
                    t = "下载当前存储订单";
                    break;
                case TBOrderStatus.REFUNDING:
                    t = "退款中";
                    break;
                case TBOrderStatus.PAID:
                    t = "已支付";
                    break;
                case TBOrderStatus.NOT_PAID:
                    t = "未接收";
                    break;
                case TBOrderStatus.SUCCESS:
                    t = "交易成功";
                    break;
            }
            return t;
        }

        /// <summary>
        /// foreach works on an instance through this method alone, because C# only needs an
        /// accessible GetEnumerator. Values come in alphabetical order of their names, not in
        /// switch order.
        /// </summary>
        public IEnumerator<TBOrderStatus> GetEnumerator()
        {
            yield return TBOrderStatus.ALL;
            yield return TBOrderStatus.DROP;
            yield return TBOrderStatus.NOT_PAID;
            yield return TBOrderStatus.NOT_SEND;
            yield return TBOrderStatus.PAID;
            yield return TBOrderStatus.REFUNDING;
            yield return TBOrderStatus.SEND;
            yield return TBOrderStatus.SUCCESS;
        }
    }
}
