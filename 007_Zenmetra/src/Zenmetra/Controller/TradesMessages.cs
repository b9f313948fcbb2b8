/*
 * Carries a message text and a LoginInfo together through plain get/set properties, with no checks
 * on either.
 */
using Zenmetra.ViewModels;

namespace Zenmetra.Controller
{
    public class TradesMessages
    {
        private string message;
        private LoginInfo loginInfo;

        public string Message { get { return message; } set { message = value; } }
        public LoginInfo LoginInfo { get { return loginInfo; } set { loginInfo = value; } }
    }
}
