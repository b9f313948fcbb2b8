/*
 * Holds a verification outcome as result, error message and verifyResult strings.
 */
namespace Zenmetra.ViewModels.Models
{
    public  class VerifyResult
    {
        public string result { get; set; }
        public string errMsg { get; set; }
        public string verifyResult { get; set; }
    }
}
