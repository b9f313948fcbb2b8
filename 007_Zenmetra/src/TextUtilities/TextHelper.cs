/*
 * Builds delimited text by appending a value only when it has non-whitespace content, and adding a
 * separator first only when something is already there. Two methods return a new string and two
 * append to a StringBuilder in place. One pair separates with the full-width semicolon "；" and the
 * other with a single space. Values are added as given, without trimming.
 */
using System.Text;

namespace TextUtilities
{
    internal static class TextHelper
    {
        /// <summary>
        /// 添加分隔符
        /// </summary>
        /// <param name="origin">原始字符</param>
        /// <param name="value">要添加的字符串</param>
        /// <returns></returns>
        internal static string AppendItem(string origin, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // origin must not be null once value is non-blank. For example, AppendItem("a",
                // "b") gives "a；b", AppendItem("", "b") gives "b", and AppendItem("a", "  ")
                // returns "a" unchanged.
                if (origin.Length > 0)
                {
                    origin += "；";
                }
                origin += value;
            }
            return origin;
        }

        /// <summary>
        /// 添加非空内容（空格分隔）
        /// </summary>
        /// <param name="origin">原始字符</param>
        /// <param name="value">要添加的字符串</param>
        /// <returns></returns>
        internal static string JoinNonEmpty(string origin, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (origin.Length > 0)
                {
                    origin += " ";
                }
                origin += value;
            }
            return origin;
        }

        /// <summary>
        /// 添加分隔符
        /// </summary>
        /// <param name="strBuilder"></param>
        /// <param name="value"></param>
        internal static void AppendToBuilder(StringBuilder strBuilder, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // The check uses the builder's whole length, so text appended earlier by any other
                // means also gets a separator before the new value.
                if (strBuilder.Length > 0)
                {
                    strBuilder.Append("；");
                }
                strBuilder.Append(value);
            }
        }

        /// <summary>
        /// 添加非空内容（空格分隔）
        /// </summary>
        /// <param name="strBuilder"></param>
        /// <param name="value"></param>
        internal static void AppendNonBlankToBuilder(StringBuilder strBuilder, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (strBuilder.Length > 0)
                {
                    strBuilder.Append(" ");
                }
                strBuilder.Append(value);
            }
        }
    }
}
