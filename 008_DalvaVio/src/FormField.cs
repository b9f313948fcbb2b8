namespace DalvaVio
{
    /// <summary>
    /// 请求字段：键和值
    /// </summary>
    public abstract class FormField
    {
        private string m_strKey;
        private string m_strValue;

        protected FormField(string strKey, string strValue)
        {
            m_strKey = strKey;
            m_strValue = strValue;
        }

        public string getKey()
        {
            return m_strKey;
        }

        public string getValue()
        {
            return m_strValue;
        }

        public void setValue(string strValue)
        {
            m_strValue = strValue;
        }
    }

    /// <summary>
    /// 字符串参数，参与签名
    /// </summary>
    public class StringField : FormField
    {
        public StringField(string strKey, string strValue) : base(strKey, strValue)
        {
        }
    }

    /// <summary>
    /// 文件参数，值为文件路径，不参与签名
    /// </summary>
    public class FileField : FormField
    {
        public FileField(string strKey, string strValue) : base(strKey, strValue)
        {
        }
    }
}
