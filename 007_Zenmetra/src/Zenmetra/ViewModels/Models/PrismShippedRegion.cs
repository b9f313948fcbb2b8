using System;

namespace Zenmetra.ViewModels.Models
{
    public class PrismShippedRegion
    {
    /// <summary>
    /// 类型
    /// </summary>
    public string @class { get; protected set; }
    /// <summary>
    /// 始发网点ID
    /// </summary>
    public Int64 source_region { get; set; }
    /// <summary>
    /// 物流公司代码
    /// </summary>
    public string dly_corp_code { get; set; }
    /// <summary>
    /// 面单类型
    /// </summary>
    public string bill_type { get; set; }

    }


}
