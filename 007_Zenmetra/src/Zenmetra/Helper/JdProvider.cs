using log4net;

namespace Zenmetra.Helper
{
    /// <summary>
    /// 商家
    /// </summary>
    public class JdProvider
    {
        /// <summary>
        /// Leaves every property at its default: strings and contactMobile null, id 0 and the bool
        /// flags false, so an unfilled record reads as not on the platform, not supporting cash on
        /// delivery and not approved. providerState is text, so its codes are compared as strings
        /// such as "1" rather than numbers.
        /// </summary>
        public JdProvider(){}

        /// <summary>
        /// 物流供应商id
        /// </summary>
        public int id { get; set; }

    /// <summary>
    /// 商家6位数
    /// </summary>
    public string providerCode { get; set; }

    /// <summary>
      /// 物流供应商名称
      /// </summary>
      public string providerName { get; set; }

      /// <summary>
      /// 可以为空，如果为空取 providerName
      /// 可以使用接口[3.1.15 查看物流供应商]查询支持的物流供应商名称
      /// </summary>
      public string providerType { get; set; }

      /// <summary>
      /// 贴牌派
      /// T 提货派
      /// POP POP派。提货之后商家登录JIMS系统录入运单
      /// </summary>
      public string operationType { get; set; }

      /// <summary>
      /// 派送版图类型
      /// XZQY:行政区域
      /// QDFW :区/镇多边形范围
      /// ZQFW :自建围栏范围
      /// </summary>
     public string rangeType { get; set; }

      /// <summary>
      /// 联系人姓名
      /// </summary>
      public string contactName { get; set; }


      /// <summary>
      /// 联系人电话
      /// </summary>
      public string contactPhone { get; set; }

      /// <summary>
      /// 联系人手机
      /// </summary>
      public object contactMobile { get; set; }

      /// <summary>
      /// 是否对接业务平台
      /// </summary>
      public bool inPlatform { get; set; }

      /// <summary>
      /// 支持基本类型的货到付款功能
      /// T 支持货到付款
      /// F 不支持货到付款
      /// </summary>
      public bool supportCod { get; set; }

      /// <summary>
      /// 审核状态
      /// </summary>
      public bool approveState { get; set; }

      /// <summary>
      /// 审核评论
      /// </summary>
      public string approveComment { get; set; }

      /// <summary>
      /// 物流供应商状态
      /// 1 有效
      /// 2 无效
      /// 3 待生效
      /// </summary>
      public string providerState { get; set; }
    }
}
