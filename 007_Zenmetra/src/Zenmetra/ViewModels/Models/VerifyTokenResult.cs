/*
 * Has the same fields as VerifyResult plus a token, and every value is a plain string.
 */
namespace Zenmetra.ViewModels.Models
{
    public  class VerifyTokenResult
    {
        public string result { get; set; }
        public string errMsg { get; set; }
        public string token { get; set; }
        public string verifyResult { get; set; }
    }
}
