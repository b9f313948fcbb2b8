/*
 * Wraps a single shared AppConfig instance to read and write string configuration values,
 * returning an empty string instead of null when a key is missing. Key-only methods add a "C"
 * prefix before every lookup, write or delete, while the shop-scoped methods pass the key
 * unchanged with the shop's ShopId. The list helpers search a list the caller has already loaded,
 * matching ShopId and the exact key with no prefix added.
 */
using Zenmetra.BLL;
using Zenmetra.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigAccess
{
    internal class AppConfigHelper
    {
        #region Config
        static AppConfig bllAppConfig = new AppConfig();
        public static string ReadConfigValue(string key)
        {
            // A key such as "Theme" is looked up as "CTheme".
            AppConfigInfo appConfigInfo = bllAppConfig.GetByKey(string.Format("C{0}", key));
            string CValue = appConfigInfo == null ? "" : appConfigInfo.CValue;
            return CValue;
        }

        /// <summary>
        /// Looks the record up first, so an existing key is updated rather than added twice.
        /// </summary>
        public static void SaveConfig(string key, string value)
        {
            AppConfigInfo model = bllAppConfig.GetByKey(string.Format("C{0}", key));
            if (model == null)
            {
                model = new AppConfigInfo();
                model.CKey = string.Format("C{0}", key);
                model.CValue = value;
                // New records are created with ShopId -100, while existing records keep their
                // ShopId.
                model.ShopId = -100;
                bllAppConfig.Add(model);
            }
            else
            {
                model.CValue = value;
                bllAppConfig.Update(model);
            }
        }



        public static bool DeleteConfig(string key)
        {
            string CValue = string.Format("C{0}", key);
            return bllAppConfig.DeleteByKey(CValue);
        }

        public static string GetConfigValueForShop(string key, ShopInfo shopInfo)
        {
            // The key is used as given, with no "C" prefix.
            AppConfigInfo appConfigInfo = bllAppConfig.GetByKey(key, shopInfo.ShopId);
            string CValue = appConfigInfo == null ? "" : appConfigInfo.CValue;
            return CValue;
        }

        public static void SetConfigValue(string key, string value, ShopInfo shopInfo)
        {
            bllAppConfig.SetConfig(key, value, shopInfo.ShopId);
        }
        #endregion

        #region ConfigList

        public static bool HasConfigFlag(List<AppConfigInfo> configs, string key, int ShopId)
        {
            AppConfigInfo find = configs.Find(o => o.ShopId.Equals(ShopId) && o.CKey.Equals(key));

            // The result is true only when the value is exactly "1", so values such as "true" or
            // "01" give false.
            if (find != null)
                return find.CValue.Equals("1");
            return false;
        }
        /// <summary>
        /// 返回多个文本
        /// </summary>
        public static string[] GetConfigValues(List<AppConfigInfo> configs, string key, int ShopId)
        {
            AppConfigInfo find = configs.Find(o => o.ShopId.Equals(ShopId) && o.CKey.Equals(key));
            if (find != null)
                return find.CValue.Split(new string[] { "|||" }, StringSplitOptions.None);
            return new string[] { };
        }

        public static string GetConfigValueOrEmpty(List<AppConfigInfo> configs, string key, int ShopId)
        {
            AppConfigInfo find = configs.FirstOrDefault(o => o.ShopId.Equals(ShopId) && o.CKey.Equals(key));
            if (find != null)
                return find.CValue;
            return "";
        }
        #endregion
    }
}
