/*
 * Backs the account settings window and moves one AccountRecord between the form and app config.
 * Initialize copies the record held in StartupHelper.Payload into the bound properties, and each
 * setter raises a change notification. The IDataErrorInfo indexer and IsValid both use
 * GetValidationError, so the same rules drive field error messages and whether saving is allowed.
 * Saving builds a fresh trimmed record, stores it as JSON in app config, replaces Payload with it,
 * and closes the window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using log4net;
using Zenmetra.ViewModels;
using AccountModels;
using Persistence;
using ConfigAccess;
using Dialogs;
using Newtonsoft.Json;

namespace AccountSettings
{
    /// <summary>
    /// 账号设置ViewModel
    /// </summary>
    internal class AccountViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string sysAccount;
        private string password;
        private string deliveryClaim;
        private bool isPrintItemsThat;

        /// <summary>
        /// 系统账号
        /// </summary>
        public string SysAccount
        {
            get { return sysAccount; }
            set
            {
                // Notification fires only when the value really changes, so assigning the same
                // value again raises no PropertyChanged.
                if (sysAccount != value)
                {
                    sysAccount = value;
                    RaisePropertyChanged("SysAccount");
                }
            }
        }
        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                if (password != value)
                {
                    password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// 交货要求
        /// </summary>
        public string DeliveryClaim
        {
            get { return deliveryClaim; }
            set
            {
                if (deliveryClaim != value)
                {
                    deliveryClaim = value;
                    RaisePropertyChanged("DeliveryClaim");
                }
            }
        }
        /// <summary>
        /// 是否打印产品明细
        /// </summary>
        public bool IsPrintItemsThat
        {
            get { return isPrintItemsThat; }
            set
            {
                if (isPrintItemsThat != value)
                {
                    isPrintItemsThat = value;
                    RaisePropertyChanged("IsPrintItemsThat");
                }
            }
        }

        /// <summary>
        /// 初始化。
        /// </summary>
        public void Initialize()
        {
            try
            {
                // A Payload of another type throws here, before any property is set, and the catch
                // below only logs it.
                AccountRecord setInfo = (AccountRecord)StartupHelper.Payload;
                // With no payload, the form keeps its defaults: empty text fields and an unchecked
                // print box.
                if (setInfo == null)
                {
                    return;
                }
                SysAccount = setInfo.SysAccount;
                Password = setInfo.Password;
                DeliveryClaim = setInfo.DeliveryClaim;
                // Only the exact string "25A9" checks the box. A null flag throws here after the
                // three text fields are already set, so the form is left partly filled.
                IsPrintItemsThat = setInfo.PrintItemsThatFlagIcon.Equals("25A9");
            }
            catch (Exception ex)
            {
                log.Error("初始化参数配置错误，" + ex.ToString());
            }
        }
        protected override void SaveCommandExecute(Window p)
        {
            AccountRecord pvis = new AccountRecord();
            // Null becomes an empty string and other values are trimmed, so " admin " is saved as
            // "admin".
            pvis.SysAccount = this.SysAccount == null ? "" : SysAccount.Trim();
            pvis.Password = this.Password == null ? "" : Password.Trim();
            pvis.DeliveryClaim = this.DeliveryClaim == null ? "" : DeliveryClaim.Trim();
            // The flag strings written here match the check in Initialize, so saving and reloading
            // keeps the checkbox state.
            pvis.PrintItemsThatFlagIcon = IsPrintItemsThat ? "25A9" : "25A1";
            string jsonStr = JsonConvert.SerializeObject(pvis);//序列化为String  
            AppConfigHelper.SaveConfig("配置信息", jsonStr);
            // Payload is replaced so a later Initialize shows the saved values without reading the
            // config again.
            StartupHelper.Payload = pvis;
            MessageBoxHelper.ShowMessage("配置成功！", "提醒", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            // The window closes only after the message box is dismissed.
            p.Close();
        }
        protected override bool CanSaveCommandExecute(Window p)
        {
            // Save is enabled only when the account and password are both non-blank; the delivery
            // requirement is optional.
            return IsValid();
        }
        #region IDataErrorInfo Members

        /// <summary>
        /// 无用
        /// </summary>
        public string Error
        {
            // Always null, so no object-level error is ever reported.
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                string result = GetValidationError(columnName);
                return result;
            }
        }

        #endregion

        public bool IsValid()
        {
            // The print flag and the delivery requirement are not checked.
            bool b = string.IsNullOrEmpty(GetValidationError("SysAccount")) && string.IsNullOrEmpty(GetValidationError("Password"));
            return b;
        }
        private string GetValidationError(string columnName)
        {
            // A null column name counts as having no error.
            if (columnName == null)
            {
                return null;
            }
            if (columnName == "SysAccount")
            {
                if (string.IsNullOrWhiteSpace(SysAccount))
                {
                    return "请输入系统账号！";
                }
                return null;
            }
            if (columnName == "Password")
            {
                if (string.IsNullOrWhiteSpace(Password))
                {
                    return "请输入登录密码！";
                }
                return null;
            }
            // Any other column name, such as DeliveryClaim, never gets an error.
            return null;
        }
    }
}
