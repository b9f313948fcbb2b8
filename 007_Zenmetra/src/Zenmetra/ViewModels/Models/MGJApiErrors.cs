/*
 * Translates negative status codes from a remote API, passed as strings such as "-3", into
 * user-facing Chinese error messages. The static constructor fills one shared dictionary before
 * the first call to GetErrorForVal, which then looks the code up directly.
 */
using System.Collections.Generic;

namespace Zenmetra.ViewModels.Models
{
    public static class MGJApiErrors
    {
        private static Dictionary<string, string> dic;
        static MGJApiErrors()
        {
            dic = new Dictionary<string, string>();
            // Dictionary.Add throws on a repeated key, so listing a code twice would make the type
            // initializer fail. Codes -9, -10 and -17 share one message under distinct keys.
            dic.Add("-3", "flag不正确");
            dic.Add("-6", "发货仓配送方式不支持此快递（发货仓不合法）");
            dic.Add("-5", "收件人学校(学校地址)不存在(该收件人地区无法发货)");
            dic.Add("-8", "发货仓配送该区域隔天达（发货仓不合法）");
            dic.Add("-4", "收件人区域ID非最小级别(市)");
            dic.Add("-7", "收件人区域id(省、市、区、镇)格式有误");
            dic.Add("-2", "根据配送方式获取不到系统配置的物流单模板(配送方式错误)");
            dic.Add("-1", "请检查你的token是否正确");
            dic.Add("-20", "系统错误");
            dic.Add("-30", "未设定的卖家商店物流配置");
            dic.Add("-31", "面单规则信息");
            dic.Add("-32", "请选择正确的配送方式.");
            dic.Add("-40", "请在支持配送的时间内下单.");
            dic.Add("-34", "配送公司或门店不合法");
            dic.Add("-33", ".自选配送当前不可用");
            dic.Add("-36", "预约单或者面单信息有误");
            dic.Add("-35", "卖家未签约该配送方式.");
            dic.Add("-50", "已取消");
            dic.Add("-70", "录入发货单号卖家未开通该物流公司");
            dic.Add("-72", "录入发货单号已存在");
            dic.Add("-60", "获取物流单号已到达配额上限");
            dic.Add("-61", "存在未发货物流单");
            dic.Add("-10", "geetest验证码不通过");
            dic.Add("-17", "geetest验证码不通过");
            dic.Add("-19", "获取token错误");
            dic.Add("-9", "geetest验证码不通过");
        }

        public static string GetErrorForVal(string code)
        {
            // The indexer has no fallback: an unlisted code such as "0" throws
            // KeyNotFoundException, and a null code throws ArgumentNullException.
            return dic[code];

        }
    }
}
