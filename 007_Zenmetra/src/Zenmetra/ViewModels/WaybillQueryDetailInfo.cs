using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    /// <summary>
    ///     京东快递查询参数类
    /// </summary>
    public class WaybillQueryDetailInfo
    {
        /// <summary>
        ///  查询方式：0根据运单号查询，1根据订单号查询
        /// </summary>
        public int query_by { get; set; }

        /// <summary>
        ///     承运商编码；查询方式为0时必填
        /// </summary>
        public string cp_code { get; set; }

        /// <summary>
        ///     运单号集合
        /// </summary>
        public List<string> waybill_codes { get; set; }

    }
}
