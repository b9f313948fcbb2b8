/*
 * Pairs a tip text with a URL string; both are unchecked and null by default.
 */
namespace Zenmetra.Common.Models
{
    public class SystemTip
    {
        public string TipContent { get; set; }
        public string TipUrl { get; set; }
    }
}
