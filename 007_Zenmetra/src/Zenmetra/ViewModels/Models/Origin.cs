/*
 * Plain data holder for an origin, made of a code and a name, both plain strings stored and
 * returned without change.
 */
namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// 始发地，参见021
    /// </summary>
    public class Origin
    {
        /// <summary>
        /// 始发地代码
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
        /// Display name paired with the origin code above; like the code, it stays null until
        /// assigned.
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
