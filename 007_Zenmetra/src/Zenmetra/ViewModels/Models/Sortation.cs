/*
 * Holds the name of a sorting area as one plain string, stored and returned without change and
 * null until set.
 */
namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// 分拣区域，参见024
    /// </summary>
    public class Sortation
    {
        /// <summary>
        /// 分拣区域名称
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
