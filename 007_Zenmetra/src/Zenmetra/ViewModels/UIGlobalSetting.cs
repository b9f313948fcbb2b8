/*
 * Supplies the grid content font size, read once from the application config and kept in a
 * nullable static cache. The first get reads ConfigKey.FontSize_Grid, parses it and clamps it to
 * 12–16; later gets return the cache until a set replaces it.
 */
using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// UI 全局配置调校
    /// </summary>
    public static class UIGlobalSetting
    {
        /// <summary>
        /// Grid 内容字体大小
        /// </summary>
        public static double FontSize_Grid
        {
            get
            {
                if (fontSize == null)
                {
                    string df = ConfigAccess.AppConfigHelper.ReadConfigValue(ConfigKey.FontSize_Grid);
                    double dfont = 0;
                    // Unparsable text falls back to 12. The clamp turns "20" into 16 and "9" into
                    // 12, while "14.5" stays 14.5.
                    if (!double.TryParse(df, out dfont))
                    {
                        dfont = 12;
                    }
                    if (dfont < 12)
                    {
                        dfont = 12;
                    }
                    if (dfont > 16)
                    {
                        dfont = 16;
                    }
                    fontSize = dfont;
                }
                double? fs = fontSize;
                return fs.GetValueOrDefault();
            }
            set
            {
                // The setter skips the 12–16 clamp, so setting 30 returns 30. A non-null cache
                // also stops the config from being read again.
                fontSize = value;
            }
        }

        /// <summary>
        /// 字体
        /// </summary>
        private static double? fontSize;
    }
}
