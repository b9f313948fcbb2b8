/*
 * Drives a verification-code dialog bound to a WPF window. Init requests a verify token with
 * retries and closes the dialog with false if that fails. The get-code command validates the
 * mobile number, asks the sync service to send a code and starts a one-second countdown that locks
 * its button. The activate command validates both fields, submits the code and sets DialogResult
 * to true once the result check passes. The countdown state in _sumSecond and _timerGetCode is
 * shared by the tick handler, both commands and the close override.
 */
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Utility;
using System;
using System.Windows;
using Zenmetra.Models;
using System.Windows.Forms;
using log4net;
using Clock;
using TradeSync4;
using Dialogs;

namespace Zenmetra.ViewModels
{
    public class SavetyViewModel : ZenmetraViewModel
    {
        // 验证码倒计时时间
        private const int GetValidateTime = 60;
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// A Windows Forms timer, so Tick is raised through the UI thread's message loop and the
        /// handler can set bound properties directly.
        /// </summary>
        private Timer _timerGetCode;
        /// <summary>
        /// Seconds left in the countdown; it is reset to GetValidateTime each time a code is sent.
        /// </summary>
        private int _sumSecond = GetValidateTime;
        /// <summary>
        /// 请使用自身Window作为参数
        /// </summary>
        private Window _window;

        /// <summary>
        /// Counts failed token requests made by InitVerifyToken; it is never reset, so a later Init
        /// on the same instance gets fewer attempts.
        /// </summary>
        private int InitNum = 0;

        private RegisterActivity _registerActivity;
        private bool _getVerifyCodeEnabled = true;
        private bool _ActivateVerifyCodeEnabled;
        private string _getVerifyCodeContent;
        private string _ActivateVerifyCodeContent;

        public SavetyViewModel(Window window)
        {
            _window = window;
            RegisterActivity = new RegisterActivity();
            GetVerifyCodeCommand = new DelegateCommand(GetVerifyCodeCommandExecute);
            ActivateVerifyCodeCommand = new DelegateCommand<Window>(ActivateVerifyCodeCommandExecute);
            // The timer is created stopped and only starts after a successful code request.
            _timerGetCode = new Timer { Interval = 1000 };
            _timerGetCode.Tick += TimerGetCode_Tick;
        }


        public void Init(LoginInfo loginInfo)
        {
            try
            {
                // When an account is already active, the mobile field is cleared before the token
                // request.
                if (SyncSession.GetActiveAccount() != null)
                {
                    RegisterActivity.Mobile = "";
                }
                if (!InitVerifyToken(loginInfo))
                {
                    // Setting DialogResult closes the dialog with a false result once the token
                    // request has given up.
                    this._window.DialogResult = false;
                }
            }
            catch (Exception e)
            {
                // Any exception from the token request is logged and the dialog is closed with
                // false, provided a window was supplied.
                log.Error("初始化验证失败", e);
                if (this._window != null)
                {
                    this._window.DialogResult = false;
                }
            }

        }

        /// <summary>
        /// Retries recursively: with InitNum starting at 0, failures raise it to 1, 2, 3 and 4, so
        /// at most five requests are sent, 500 ms apart, before false is returned.
        /// </summary>
        public bool InitVerifyToken(LoginInfo loginInfo)
        {
            bool check = TradeSyncService.RequestVerifyToken(loginInfo);
            // Checked after the request, so the attempt made with InitNum at 4 still sends a
            // request but returns false.
            if (InitNum == 4)
            {
                return false;
            }
            if (check)
            {
                return check;
            }
            InitNum++;
            // Blocks the calling thread between attempts.
            System.Threading.Thread.Sleep(500);
            return InitVerifyToken(loginInfo);
        }


        private void TimerGetCode_Tick(object sender, EventArgs e)
        {
            // Starting from 60, the first tick shows 59 seconds, and the sixtieth tick reaches 0,
            // which re-enables the button and stops the timer.
            _sumSecond--;
            if (_sumSecond <= 0)
            {
                GetVerifyCodeEnabled = true;
                GetVerifyCodeContent = "重新获取验证码";
                this._timerGetCode.Stop();
            }
            else
            {
                GetVerifyCodeContent = $"验证码({_sumSecond}秒)";
            }
        }

        public RegisterActivity RegisterActivity
        {
            get => this._registerActivity;
            set
            {

                // Reference comparison, so assigning the same instance raises no change
                // notification.
                if (this._registerActivity == value)
                {
                    return;
                }
                this._registerActivity = value;
                RaisePropertyChanged(nameof(RegisterActivity));
            }
        }

        public bool GetVerifyCodeEnabled
        {
            get => this._getVerifyCodeEnabled;
            set
            {
                if (this._getVerifyCodeEnabled == value)
                {
                    return;
                }
                this._getVerifyCodeEnabled = value;
                RaisePropertyChanged(nameof(GetVerifyCodeEnabled));
            }
        }

        public bool ActivateVerifyCodeEnabled
        {
            get => this._ActivateVerifyCodeEnabled;
            set
            {
                if (this._ActivateVerifyCodeEnabled == value)
                {
                    return;
                }
                this._ActivateVerifyCodeEnabled = value;
                RaisePropertyChanged(nameof(ActivateVerifyCodeEnabled));
            }
        }

        public string GetVerifyCodeContent
        {
            get => this._getVerifyCodeContent;
            set
            {
                if (this._getVerifyCodeContent == value)
                {
                    return;
                }
                this._getVerifyCodeContent = value;
                RaisePropertyChanged(nameof(GetVerifyCodeContent));
            }
        }

        public string ActivateVerifyCodeContent
        {
            get => this._ActivateVerifyCodeContent;
            set
            {
                if (this._ActivateVerifyCodeContent == value)
                {
                    return;
                }
                this._ActivateVerifyCodeContent = value;
                RaisePropertyChanged(nameof(ActivateVerifyCodeContent));
            }
        }

        public DelegateCommand GetVerifyCodeCommand { set; get; }

        private void GetVerifyCodeCommandExecute()
        {
            if (RegisterActivity == null)
            {
                return;
            }
            // IsValid returns a message for the named property; null or empty means the value
            // passed and nothing is shown.
            if (!string.IsNullOrEmpty(RegisterActivity.IsValid("Mobile")))
            {
                MessageBoxHelper.ShowCaptionMessage(RegisterActivity.IsValid("Mobile"), "错误");
                return;
            }
            // When sending fails, the button stays enabled and no countdown starts.
            if (!TradeSyncService.PostSyncRequest())
            {
                MessageBoxHelper.ShowCaptionMessage("无法获取验证码，请与项目管理员联系。", "提示");
                return;
            }
            MessageBoxHelper.ShowCaptionMessage(string.Format("验证码发送成功：{0}", RegisterActivity.Mobile), "提示");

            // 锁定60s防止多次请求
            GetVerifyCodeEnabled = false;
            // Reset before Start so that every new send counts down from the full 60 seconds.
            _sumSecond = GetValidateTime;
            _timerGetCode.Start();
        }

        public DelegateCommand<Window> ActivateVerifyCodeCommand { set; get; }

        private void ActivateVerifyCodeCommandExecute(Window w)
        {
            if (RegisterActivity == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(RegisterActivity.IsValid("Mobile")))
            {
                MessageBoxHelper.ShowCaptionMessage(RegisterActivity.IsValid("Mobile"), "错误");
                return;
            }
            if (!string.IsNullOrEmpty(RegisterActivity.IsValid("VerifyCode")))
            {
                MessageBoxHelper.ShowCaptionMessage(RegisterActivity.IsValid("VerifyCode"), "错误");
                return;
            }

            // A failed submission shows a message and puts the button back in its re-request
            // state, stopping any running countdown so a fresh code can be asked for at once.
            if (!TradeSyncService.SubmitAliRequest(RegisterActivity.VerifyCode))
            {
                MessageBoxHelper.ShowCaptionMessage("激活失败", "提示");
                GetVerifyCodeContent = "重新获取验证码";
                GetVerifyCodeEnabled = true;
                ActivateVerifyCodeEnabled = false;
                _timerGetCode.Stop();
                return;
            }

            // Only a passing result check closes the dialog with true; otherwise the window stays
            // open and no message is shown.
            if (TradeSyncService.CheckVerifyResult(RegisterActivity.VerifyCode))
            {
                this._window.DialogResult = true;
            }
        }
        
        protected override void CloseCommandExecute(Window win)
        {
            // The countdown is stopped and the timer released before the base class handles the
            // close, so no tick runs against a closing view.
            if (_timerGetCode.Enabled)
            {
                _timerGetCode.Stop();
            }
            _timerGetCode.Dispose();
            base.CloseCommandExecute(win);

        }
    }
}
