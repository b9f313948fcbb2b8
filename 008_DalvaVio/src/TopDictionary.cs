using System;
using System.Collections.Generic;

namespace DalvaVio
{
    /// <summary>
    /// Request parameters as text; null and empty values are left out.
    /// </summary>
    public class TopDictionary : Dictionary<string, string>
    {
        public void Add(string key, object value)
        {
            string strValue;
            if (value is DateTime)
                strValue = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            else
                strValue = value == null ? null : value.ToString();

            if (!String.IsNullOrEmpty(strValue))
                base.Add(key, strValue);
        }
    }
}
