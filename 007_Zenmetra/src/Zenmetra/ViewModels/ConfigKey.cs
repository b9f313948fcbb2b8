/*
 * String constants that name configuration entries, so callers share one spelling; each value
 * repeats its constant's name exactly.
 */
namespace Zenmetra.ViewModels
{
    public class ConfigKey
    {
        /// <summary>
        /// //账号全部
        /// </summary>
        public const string ZenmetraAccount = "ZenmetraAccount";
        /// <summary>
        /// ////账号Id
        /// </summary>
        public const string ZenmetraAccountV2 = "ZenmetraAccountV2";
        /// <summary>
        /// //字体大小
        /// </summary>
        public const string FontSize_Grid = "FontSize_Grid";
        /// <summary>
        /// Changing a value here changes the key text, so entries stored under the old text would
        /// stop matching.
        /// </summary>
        public const string Printers = "Printers";
        public const string PrintSpeed = "PrintSpeed";
        public const string SetSRV = "SetSRV";
        public const string SetRemind = "SetRemind";
        public const string LineSet = "LineSet";
    }
}
