/*
 * Runs the shop authorization flow behind a view: it asks the server for an authorization address,
 * opens it in the browser and can copy it to the clipboard, then looks up the shop for a
 * callback's state code. The address is fetched once into _url and reused by the copy command,
 * which fetches it first if it is still empty. Login will not proceed until _sessionInfo holds a
 * decoded callback state. Failures are reported in message boxes, and API errors and exceptions
 * are also written to the log.
 */
using System;
using System.Text;
using System.Windows;
using System.Threading;
using System.Text.RegularExpressions;

using Zenmetra.Common.Models;

using DevExpress.Mvvm;
using Zenmetra.Utility;
using System.Web;
using System.Net.Http;
using Newtonsoft.Json;
using Zenmetra.Models;


using Dialogs;
using Serialization;
using App.ProcessLauncher;
using Clock;
using PddServices;

namespace Zenmetra.ViewModels
{
    public class CheckMatrixBindingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Logger named after the declaring type, found by reflection, so entries carry this view
        /// model's name.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Authorization address decoded from the GetNodeStatus payload; it stays set after a
        /// failed browser launch, so copying can still use it.
        /// </summary>
        private string _url;

        /// <summary>
        /// Decoded callback state; OnLoginCommand stops with a prompt while this is null.
        /// </summary>
        private TopCallbackState _sessionInfo;

        /// <summary>
        /// Only checked for null before an authorization code is requested.
        /// </summary>
        private ShopInfo _shopInfo;

        private string _openContent;

        private string _stateInfo;

        /// <summary>
        /// Backs IsEnabledOpen, which is set to false once the browser opens the authorization
        /// page.
        /// </summary>
        private bool _isEnabledOpen;

        public DelegateCommand BindingCommand { get; set; }

        public DelegateCommand CheckBindingCommand { get; set; }

        public LoginInfo LoginInfo { get; set; }

        /// <summary>
        /// 获取授权码
        /// </summary>
        public DelegateCommand GetAuthCodeCommand { get; set; }

        /// <summary>
        /// 复制授权码
        /// </summary>
        public DelegateCommand CopyAuthCodeCommand { get; set; }

        /// <summary>
        /// 确认登录
        /// </summary>
        public DelegateCommand LoginCommand { get; set; }

        /// <summary>
        /// 解除授权
        /// </summary>
        public DelegateCommand UnBindingCommand { get; set; }

        /// <summary>
        /// 开放状态
        /// </summary>
        public string OpenContent
        {
            get { return _openContent; }
            set
            {
                // Each setter compares first, so bindings get a PropertyChanged notification only
                // when the value really changes.
                if (_openContent != value)
                {
                    _openContent = value;
                    RaisePropertyChanged("OpenContent");
                }
            }
        }

        /// <summary>
        /// 操作状态
        /// </summary>
        public string StateInfo
        {
            get { return _stateInfo; }
            set
            {
                if (_stateInfo != value)
                {
                    _stateInfo = value;
                    RaisePropertyChanged("StateInfo");
                }
            }
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnabledOpen
        {
            get { return _isEnabledOpen; }
            set
            {
                if (_isEnabledOpen != value)
                {
                    _isEnabledOpen = value;
                    RaisePropertyChanged("IsEnabledOpen");
                }
            }
        }

        /// <summary>
        /// 授权回调处理
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private TopCallbackState OutSessionCode(string param)
        {
            // The whole callback URL arrives URL-encoded and is decoded once; Uri then needs an
            // absolute address and throws UriFormatException on anything else.
            var dParam = HttpSimulation.UrlDecode(param);

            var uri = new Uri(dParam);
            var query = uri.Query;
            string[] Arrys = null;

            string authCodeKey = "code=";
            string authCodeValue = string.Empty;

            string decodeString;

            TopCallbackState result = null;

            if (string.IsNullOrEmpty(query))
            {
                return null;
            }

            // The query keeps its leading '?', so the first segment looks like "?code=...";
            // IsMatch searches anywhere in the segment, so it still matches, and the first
            // matching segment wins.
            Arrys = query.Split('&');

            foreach (var item in Arrys)
            {
                if (Regex.IsMatch(item, authCodeKey))
                {
                    // The lookbehind starts the match right after the first '=' and runs to the
                    // end of the segment, so Base64 padding survives: "code=eyJh==" yields
                    // "eyJh==".
                    authCodeValue = Regex.Match(item, "(?<=(=))[.\\s\\S]*").Value;
                    break;
                }
            }

            // The value goes from Base64 to UTF-8 JSON to TopCallbackState; malformed Base64 or
            // JSON throws here, because this method catches nothing.
            var bytes = Convert.FromBase64String(authCodeValue);
            decodeString = Encoding.UTF8.GetString(bytes);
            result = JsonConvert.DeserializeObject<TopCallbackState>(decodeString);

            return result;
        }

        /// <summary>
        /// 获取授权码
        /// </summary>
        private void OnGetAuthCodeCommand()
        {
            // Without shop information no request is sent, only an error box.
            if (_shopInfo != null)
            {
                GetAuthCode();
            }
            else
            {
                MessageBoxHelper.ShowMessage("获取店铺信息错误", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void GetAuthCode()
        {
            //获取登录信息
            if (SyncSession.LoadCachedAccountNode() == null)
            {
                MessageBoxHelper.ShowMessage("获取登录信息错误");
                return;
            }

            try
            {
                // The cached account node is loaded again for the request; a rejected call is
                // shown as "code:msg", e.g. code 401 and msg "denied" give "401:denied".
                ApiResult<string> result = ZenmetraApiService.GetNodeStatus(SyncSession.LoadCachedAccountNode());

                string message;

                if (result.result)
                {
                    if (string.IsNullOrWhiteSpace(result.data))
                    {
                        MessageBoxHelper.ShowMessage("获取授权地址失败", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // The data field is an encoded payload, and only its decoded form is the
                    // address opened in the browser.
                    _url = PayloadDecoder.DeserializePayload<string>(result.data);

                    if (string.IsNullOrEmpty(_url))
                    {
                        MessageBoxHelper.ShowMessage("授权地址无效");
                        return;
                    }

                    // The button is disabled and the hint shown only when the process starts; if
                    // the launch fails, the view stays unchanged.
                    if (ShellLauncher.TryStartProcess(_url))
                    {
                        IsEnabledOpen = false;
                        OpenContent = "已打开浏览器，请完成授权";
                    }
                }
                else
                {
                    message = string.Format("{0}:{1}", result.code, result.msg);
                    MessageBoxHelper.ShowMessage(message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    log.Error(string.Format("申请授权码时错误：{0}", message));
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage("获取授权码失败", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                log.Error("获取授权码时出错", ex);
            }
        }

        private void OnCopyAuthCodeCommand()
        {
            string message = "请稍等，浏览器窗口将会弹出";

            // When no address exists yet, GetAuthCode fetches it and also opens the browser before
            // the copy is attempted.
            if (string.IsNullOrEmpty(_url))
            {
                GetAuthCode();
            }

            // Clipboard.SetText can throw while another process holds the clipboard, so it is
            // retried up to 10 times 100 ms apart (about one second); after the last failure it
            // gives up silently.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.SetText(_url);
                    MessageBoxHelper.ShowCaptionMessage(message, string.Empty);
                    return;
                }
                catch
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        private void OnLoginCommand()
        {
            if (_sessionInfo == null)
            {
                MessageBoxHelper.ShowCaptionMessage("请先完成授权", string.Empty);
                return;
            }

            SellerSession shopInfo = null;

            try
            {
                // The state code from the authorization callback is what identifies the shop on
                // the server.
                ApiResult<string> result = ZenmetraApiService.GetShopByCode(_sessionInfo.StateCode);

                string message;

                if (result.result)
                {
                    if (string.IsNullOrWhiteSpace(result.data))
                    {
                        MessageBoxHelper.ShowMessage("授权信息为空");
                        return;
                    }

                    // The payload is decoded into a seller session only when the call succeeds and
                    // returns data.
                    shopInfo = PayloadDecoder.DeserializePayload<SellerSession>(result.data);
                }
                else
                {
                    message = string.Format("{0}:{1}", result.code, result.msg);

                    MessageBoxHelper.ShowMessage(message);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown with their message and logged with the full exception.
                MessageBoxHelper.ShowMessage(string.Format("登录时出错：{0}", ex.Message));
                log.Error("登录时出错", ex);
            }
        }
    }
}
