/*
 * Backs a dialog that edits the invoice settings stored for one shop. The constructor builds the
 * channel list from the loaded shop logins and derives the distinct platform-type list from those
 * channels. It then looks up a stored setting by the current shop's ident, and whether one was
 * found is fixed in isNew, which later decides between inserting and updating. Stored values, or a
 * preselected type, fill the bound properties that the view edits through change notifications.
 * Saving validates the fields in turn, writes the model through the business object and closes the
 * dialog with a true result when the write reports success.
 */
using DevExpress.Mvvm;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Clock;
using Dialogs;
using Zenmetra.BLL;
using Zenmetra.DAL;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace InvoiceSettingViews
{
    /// <summary>
    /// 保存发票设置对话框
    /// </summary>
    class InvoiceSettingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Named after the declaring type; it is written to only from the catch in
        /// SaveCommandExecute.
        /// </summary>
        private readonly static ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The shop whose ident keys the lookup; its ShopIdent is written into the record on both
        /// insert and update.
        /// </summary>
        private readonly ShopInfo currentShop;
        /// <summary>
        /// Business object used for the lookup in the constructor and for Insert or Update on save.
        /// </summary>
        private readonly Zenmetra.BLL.InvoiceSetting invoiceSetting = new Zenmetra.BLL.InvoiceSetting();
        /// <summary>
        /// Set once in the constructor; true when no stored setting exists, so saving inserts
        /// instead of updating.
        /// </summary>
        private readonly bool isNew;
        /// <summary>
        /// For an existing setting this is the loaded record, changed in place and passed to
        /// Update, so fields not set on save, such as CreateDate, keep their stored values;
        /// IsModelPlatform and IsModelInvoiceShop read it during construction.
        /// </summary>
        private InvoiceSettingInfo invoiceSettingModel;
        private string payeeRegisterNo;
        private string payeeAddress;
        private string payeeName;
        private string payeeOperator;
        private ShopInfo selectShopInfo;
        private ObservableCollection<LoginInfo> shopList;
        private ObservableCollection<CodeNameListItem> shopTypeList;
        private CodeNameListItem selectedShopType;

        /// <summary>
        /// 开票主体注册号
        /// </summary>
        public string PayeeRegisterNo
        {
            get { return payeeRegisterNo; }
            set
            {
                payeeRegisterNo = value;
                RaisePropertyChanged(() => PayeeRegisterNo);
            }
        }
        /// <summary>
        /// 开票主体地址和电话
        /// </summary>
        public string PayeeAddress
        {
            get { return payeeAddress; }
            set
            {
                payeeAddress = value;
                RaisePropertyChanged(() => PayeeAddress);
            }
        }
        /// <summary>
        /// 开票主体名称
        /// </summary>
        public string PayeeName
        {
            get { return payeeName; }
            set
            {
                payeeName = value;
                RaisePropertyChanged(() => PayeeName);
            }
        }
        /// <summary>
        /// 开票人
        /// </summary>
        public string PayeeOperator
        {
            get { return payeeOperator; }
            set
            {
                payeeOperator = value;
                RaisePropertyChanged(() => PayeeOperator);
            }
        }
        /// <summary>
        /// 关联渠道
        /// </summary>
        public ShopInfo SelectShopInfo
        {
            get { return selectShopInfo; }
            set
            {
                selectShopInfo = value;
                RaisePropertyChanged(() => SelectShopInfo);
            }
        }
        /// <summary>
        /// 渠道列表
        /// </summary>
        public ObservableCollection<LoginInfo> ShopList
        {
            get { return shopList; }
            set
            {
                shopList = value;
                RaisePropertyChanged(() => ShopList);
            }
        }
        /// <summary>
        /// 渠道类型
        /// </summary>
        public ObservableCollection<CodeNameListItem> ShopTypeList
        {
            get { return shopTypeList; }
            set
            {
                shopTypeList = value;
                RaisePropertyChanged(() => ShopTypeList);
            }
        }
        /// <summary>
        /// 选中的渠道类型
        /// </summary>
        public CodeNameListItem SelectedShopType
        {
            get { return selectedShopType; }
            set
            {
                selectedShopType = value;
                RaisePropertyChanged(() => SelectedShopType);
            }
        }

        /// <summary>
        /// The channels are the advance Taobao logins; the types are those channels' invoice
        /// platform codes. A stored setting fills the fields, otherwise the current shop's type
        /// is preselected and saving inserts a new one.
        /// </summary>
        public InvoiceSettingViewModel(LoginInfo loginInfo)
        {
            currentShop = loginInfo;
            // Only logins for which IsAdvanceTaoBaoLogin returns true become selectable channels.
            ShopList = new ObservableCollection<LoginInfo>(global::LoginSupport.ShopLoader.LoadShopCollection().List.Where(IsAdvanceTaoBaoLogin));
            // Distinct runs on the raw shop types before mapping, so three channels of types A, A
            // and B give two items, each with the invoice platform code as Code and the Chinese
            // label as Name.
            ShopTypeList = new ObservableCollection<CodeNameListItem>(ShopList.Select(l => l.ShopType).Distinct()
                .Select(t => new CodeNameListItem(ShopTypeInfo.TBShopTypeInvoice(t), ShopTypeInfo.ShopType2Cn(t))));
            invoiceSettingModel = invoiceSetting.GetModel(loginInfo.ShopIdent);
            isNew = invoiceSettingModel == null;
            if (isNew)
            {
                // A new setting starts with no channel selected; the preselected type is the one
                // whose code matches the current login's converted shop type, or null when no
                // channel shares that type.
                SelectedShopType = ShopTypeList.FirstOrDefault(new LoginFilterContext { owner = this, loginInfo = loginInfo }.MatchesLoginShopType);
                return;
            }
            PayeeRegisterNo = invoiceSettingModel.PayeeRegisterNo;
            PayeeAddress = invoiceSettingModel.PayeeAddress;
            PayeeName = invoiceSettingModel.PayeeName;
            PayeeOperator = invoiceSettingModel.PayeeOperator;
            // Restores the channel whose ShopIdent equals the stored InvoiceShopIdent; if that
            // login is no longer listed this stays null and saving prompts for a channel.
            SelectShopInfo = ShopList.FirstOrDefault(IsModelInvoiceShop);
            SelectedShopType = ShopTypeList.FirstOrDefault(IsModelPlatform);
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first missing value with a prompt, leaving
        /// the dialog open; whitespace-only text counts as missing, while the selected type is not
        /// checked.
        /// </summary>
        protected override void SaveCommandExecute(Window w)
        {
            try
            {
                if (SelectShopInfo == null)
                {
                    MessageBoxHelper.ShowCaptionMessage("请选择关联渠道。", "提示");
                    return;
                }
                if (string.IsNullOrWhiteSpace(PayeeAddress))
                {
                    MessageBoxHelper.ShowCaptionMessage("请填写收款主体(开票主体)注册地址和电话。", "提示");
                    return;
                }
                if (string.IsNullOrWhiteSpace(PayeeName))
                {
                    MessageBoxHelper.ShowCaptionMessage("请填写收款主体(开票主体)名称。", "提示");
                    return;
                }
                if (string.IsNullOrWhiteSpace(PayeeOperator))
                {
                    MessageBoxHelper.ShowCaptionMessage("请填写收款主体(开票主体)收款客服。", "提示");
                    return;
                }
                if (string.IsNullOrWhiteSpace(PayeeRegisterNo))
                {
                    MessageBoxHelper.ShowCaptionMessage("请填写收款主体(开票主体)统一信用代码或纳税人识别号。", "提示");
                    return;
                }
                bool success;
                if (isNew)
                {
                    invoiceSettingModel = new InvoiceSettingInfo()
                    {
                        InvoiceShopIdent = SelectShopInfo.ShopIdent,
                        PlatformCode = SelectedShopType.Code,
                        LastModify = SyncSession.GetLocalNow(),
                        CreateDate = SyncSession.GetLocalNow(),
                        PayeeAddress = PayeeAddress,
                        PayeeName = PayeeName,
                        PayeeOperator = PayeeOperator,
                        PayeeRegisterNo = PayeeRegisterNo,
                        ShopIdent = currentShop.ShopIdent
                    };
                    // A result greater than zero from Insert counts as success; zero or less shows
                    // the failure message.
                    success = invoiceSetting.Insert(invoiceSettingModel) > 0;
                }
                else
                {
                    invoiceSettingModel.InvoiceShopIdent = SelectShopInfo.ShopIdent;
                    invoiceSettingModel.PlatformCode = SelectedShopType.Code;
                    // Only LastModify is refreshed on update; the record's CreateDate is left as
                    // loaded.
                    invoiceSettingModel.LastModify = SyncSession.GetLocalNow();
                    invoiceSettingModel.PayeeAddress = PayeeAddress;
                    invoiceSettingModel.PayeeName = PayeeName;
                    invoiceSettingModel.PayeeOperator = PayeeOperator;
                    invoiceSettingModel.PayeeRegisterNo = PayeeRegisterNo;
                    invoiceSettingModel.ShopIdent = currentShop.ShopIdent;
                    success = invoiceSetting.Update(invoiceSettingModel) > 0;
                }
                if (success)
                {
                    MessageBoxHelper.ShowCaptionMessage("保存成功。", "保存");
                    // Setting DialogResult closes a window shown with ShowDialog and hands true to
                    // the caller; after a failure the dialog stays open so the user can retry.
                    w.DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowCaptionMessage("保存失败。", "保存");
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while validating or saving is only logged, with no message
                // box, and the dialog stays open.
                logger.ErrorFormat("{0}", ex);
            }
        }

        /// <summary>
        /// Keeps a login only when it is Taobao or TBFX and also has IsAdvance set; for example, a
        /// Taobao login without IsAdvance is left out.
        /// </summary>
        private static bool IsAdvanceTaoBaoLogin(LoginInfo login)
        {
            return (login.IsTaoBao || login.IsTBFX) && login.IsAdvance;
        }

        /// <summary>
        /// Matches a type item against the stored PlatformCode; used only when a stored setting was
        /// loaded, since the model is null otherwise.
        /// </summary>
        private bool IsModelPlatform(CodeNameListItem item)
        {
            return item.Code.Equals(invoiceSettingModel.PlatformCode);
        }

        /// <summary>
        /// Matches a channel against the stored InvoiceShopIdent by its ShopIdent.
        /// </summary>
        private bool IsModelInvoiceShop(LoginInfo login)
        {
            return login.ShopIdent.Equals(invoiceSettingModel.InvoiceShopIdent);
        }

        /// <summary>
        /// Holds the current login so its shop type can be matched through a method-group predicate
        /// when preselecting the type for a new setting.
        /// </summary>
        private sealed class LoginFilterContext
        {
            public InvoiceSettingViewModel owner;
            public LoginInfo loginInfo;

            public bool MatchesLoginShopType(CodeNameListItem item)
            {
                // Applies the same TBShopTypeInvoice conversion used to build ShopTypeList, so the
                // login's shop type is compared in the same code form as the items.
                return item.Code.Equals(ShopTypeInfo.TBShopTypeInvoice(loginInfo.ShopType));
            }
        }
    }
}
