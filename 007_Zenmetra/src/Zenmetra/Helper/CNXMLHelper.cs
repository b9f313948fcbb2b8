/// <summary>
/// XML操作帮助类
/// </summary>
namespace Zenmetra.Helper
{
    /// <summary>
    /// Has no members; an instance carries no state or behaviour.
    /// </summary>
    public class CNXMLHelper
    {
        public CNXMLHelper()
        {
        }
    }
}
