/*
 * A generic response envelope that wraps a payload of type T with a status flag, code, message,
 * time and server, plus a small response holding a RefundList string and an IsDelay flag.
 */
using System;

namespace Zenmetra.Common.Models
{
    public class ApiResult<T>
    {
        /// <summary>
        /// These lowercase names stand as they are; a serializer that maps by name sees a renamed
        /// property as a different field.
        /// </summary>
        public bool result { set; get; }
        public Int32 code { set; get; }
        public String msg { set; get; }
        public Int32 time { set; get; }
        public String server { set; get; }
        public T data { set; get; }
    }

    #region 物流回收物流商@Recovery Express partners

    /// <summary>
    /// 物流回收物流商@Recovery Express partners
    /// </summary>
    public class GetRefundReceivesResponse
    {
        public string RefundList { set; get; }
        public bool IsDelay { set; get; }
    }

    #endregion
}
