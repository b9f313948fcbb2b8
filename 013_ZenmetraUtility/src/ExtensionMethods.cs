using System;
using System.Data;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 常用扩展方法。时间戳为 Unix 秒，以本地时间 1970-01-01 为起点。
    /// </summary>
    public static class Extensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);

        public static DateTime Ext_ToDateTime(this long timestamp)
        {
            return UnixEpoch.AddSeconds(timestamp);
        }

        public static long Ext_ToTimestamp(this DateTime time)
        {
            return (long)(time - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// 耗时文本，如"1小时2分3秒"、"5秒"（不足一秒按 0 秒）。
        /// </summary>
        public static string Ext_TimeSpanToString(this TimeSpan span)
        {
            string text = "";
            if (span.Days > 0) text += span.Days + "天";
            if (span.Hours > 0) text += span.Hours + "小时";
            if (span.Minutes > 0) text += span.Minutes + "分";
            return text + span.Seconds + "秒";
        }

        /// <summary>
        /// 是否为整数（可被 Convert.ToInt64 转换）。
        /// </summary>
        public static bool Ext_IsNumeric(this string value)
        {
            long number;
            return long.TryParse(value, out number);
        }

        /// <summary>
        /// "true"/"1"（不区分大小写）为真。
        /// </summary>
        public static bool Ext_IsTrue(this string value)
        {
            return value != null && (value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) || value.Trim() == "1");
        }

        public static string GetString(this DataRow row, string field) { return MySqlHelperUtil.GetString(row, field); }
        public static int GetInt(this DataRow row, string field) { return MySqlHelperUtil.GetInt(row, field); }
        public static long GetInt64(this DataRow row, string field) { return MySqlHelperUtil.GetInt64(row, field); }
        public static short GetInt16(this DataRow row, string field) { return MySqlHelperUtil.GetInt16(row, field); }
        public static double GetDouble(this DataRow row, string field) { return MySqlHelperUtil.GetDouble(row, field); }
        public static byte GetByte(this DataRow row, string field) { return MySqlHelperUtil.GetByte(row, field); }
        public static bool GetBoolean(this DataRow row, string field, bool defValue) { return MySqlHelperUtil.GetBoolean(row, field, defValue); }
        public static DateTime GetDateTime(this DataRow row, string field, DateTime defValue) { return MySqlHelperUtil.GetDateTime(row, field, defValue); }
    }
}
