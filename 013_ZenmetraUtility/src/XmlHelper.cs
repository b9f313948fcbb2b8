using System.Xml;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 读取 XML 节点或属性的值；节点不存在或值不合法时返回默认值。
    /// </summary>
    public static class XmlHelper
    {
        public static string GetString(XmlNode node)
        {
            return node == null ? "" : node.InnerText;
        }

        public static int GetInt(XmlNode node, int defValue)
        {
            int value;
            return int.TryParse(GetString(node).Trim(), out value) ? value : defValue;
        }
    }
}
