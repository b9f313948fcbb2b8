/*
 * Holds a call outcome as result and error strings, plus a numeric risk score with its type and
 * description.
 */
namespace Zenmetra.ViewModels.Models
{
    public class AliResult
    {
        public string result { get; set; }
        public string errMsg { get; set; }
        public double risk { get; set; }
        public string riskType { get; set; }
        public string riskDescription { get; set; }
    }

}
