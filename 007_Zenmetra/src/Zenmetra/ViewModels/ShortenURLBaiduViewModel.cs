/*
 * Backs a window that turns a long URL into a short one and lets the user copy the result. Saving
 * overrides the base view model's save command: it checks LongURL, sends it to
 * ZenmetraApiService.GetTokenByCode, and on success decodes the returned data into ShortURL, whose
 * change notification updates the view. The copy command, created in the constructor, puts the
 * trimmed ShortURL on the clipboard and confirms with a message box. Failures are reported in
 * message boxes rather than thrown.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;
using Zenmetra.Models;
using Zenmetra.Utility;
using NPOI.HSSF.UserModel;
using System;
using System.Windows;
using Zenmetra.Common.Models;
using Zenmetra.BLL;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;
using Dialogs;
using PddServices;
using Serialization;

namespace Zenmetra.ViewModels
{
    public class ShortenURLBaiduViewModel : ZenmetraViewModel
    {
        #region 字段
        private string _shortURL;
        private string _longURL;
        private DelegateCommand _CopyCommand;
        #endregion

        public ShortenURLBaiduViewModel()
        {
            // The command is created here so that it exists before the view binds to it, because
            // the setter raises no change notification.
            CopyCommand = new DelegateCommand(CopyCommandExecute);
        }

        #region 属性
        public DelegateCommand CopyCommand
        {
            get
            {
                return _CopyCommand;
            }
            set
            {
                _CopyCommand = value;
            }
        }

        /// <summary>
        /// 短链接
        /// </summary>
        public string ShortURL
        {
            get { return _shortURL; }
            set
            {
                // The change notification is raised only when the text actually changes, compared
                // by string value.
                if (_shortURL != value)
                {
                    _shortURL = value;
                    this.RaisePropertyChanged("ShortURL");
                }
            }
        }

        /// <summary>
        /// 长链接
        /// </summary>
        public string LongURL
        {
            get { return _longURL; }
            set
            {
                if (_longURL != value)
                {
                    _longURL = value;
                    this.RaisePropertyChanged("LongURL");
                }
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 复制
        /// </summary>
        private void CopyCommandExecute()
        {
            // With no short URL yet there is nothing to copy, so the method exits silently without
            // showing a message.
            if (ShortURL == null || ShortURL.Length <= 0)
            {
                return;
            }
            // Surrounding whitespace is trimmed from the copied text, but the stored ShortURL
            // keeps it.
            Clipboard.SetText(ShortURL.Trim(), System.Windows.TextDataFormat.Text);
            MessageBoxHelper.ShowMessage("已复制到剪切板！", "温馨提示", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="win"></param>
        protected override void SaveCommandExecute(Window win)
        {
            // Null or empty input stops here with a prompt before any service call, but
            // whitespace-only input still passes.
            if (LongURL == null || LongURL.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请输入长域名。", "温馨提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            try
            {
                ApiResult<string> result = ZenmetraApiService.GetTokenByCode(LongURL);
                // Any result flag other than true shows the service's message and leaves ShortURL
                // unchanged.
                if (result.result != true)
                {
                    MessageBoxHelper.ShowMessage(string.Format("短域名生成失败：{0}！", result.msg), "温馨提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // The payload is decoded into a string and assigned, which raises ShortURL's
                // change notification.
                ShortURL = PayloadDecoder.DeserializePayload<string>(result.data);
            }
            catch (Exception ex)
            {
                // An exception from the service call or the decoding is shown as an error message
                // instead of propagating, and ShortURL keeps its previous value.
                MessageBoxHelper.ShowMessage(string.Format("短域名生成失败！{0}", ex.Message), "温馨提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return;
        }
        #endregion

        private class UrlResponseModel
        {
            public string tinyurl { get; set; }

            public int? status { get; set; }

            public string longurl { get; set; }

            public string err_msg { get; set; }
        }
    }
}
