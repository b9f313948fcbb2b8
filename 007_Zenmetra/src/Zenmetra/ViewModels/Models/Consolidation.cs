/*
 * Plain data holder for a goods type that pairs a code with a display name. Both strings are
 * stored and returned exactly as set, so null or empty values pass through unchanged.
 */
namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// 货品类型，参见023
    /// </summary>
    public class Consolidation
    {
        /// <summary>
        /// 货品类型代码
        /// </summary>
        public string code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        } private string _code;
        /// <summary>
        /// 货品类型名称
        /// </summary>
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        } private string _name;
    }
}
