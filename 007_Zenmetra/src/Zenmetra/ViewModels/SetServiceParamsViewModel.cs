/*
 * Loads, edits and saves one user form's express-service options, kept as JSON in the application
 * config under the key "ExpressService_" plus the form's UserFormId. The constructor first shows
 * one option panel chosen by the carrier code, then restores any saved choices into the bindable
 * properties. Each property raises a change notification only when its value actually changes. On
 * save, each checked flag becomes "√" or "", and each combo index becomes a label through the
 * int-to-string helpers. Their string-to-int twins turn those labels back into indexes on load.
 */
using System;
using DevExpress.Mvvm.UI;
using Zenmetra.BLL;
using Zenmetra.Models;

using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Zenmetra.Services;
using DevExpress.Mvvm;
using log4net;
using Zenmetra.Utility;
using System.Reflection;
using ConfigAccess;
namespace Zenmetra.ViewModels
{
    /// <summary>
    ///  配置服务ViewModel
    /// </summary>
    public sealed class SetServiceParamsViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Logger for the declaring type, found by reflection; in this class only InitServiceParams
        /// writes to it, when its switch throws.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 用户-快递公司
        /// </summary>
        private readonly UserDlyFormsInfo _userDlyFormsInfo;
        /// <summary>
        /// 用户快递公司服务类
        /// </summary>
        private readonly Zenmetra.BLL.DlyCorp _dlyCorpBll;

        /// <summary>
        /// userDlyFormsInfo must not be null, because its DlyCorpTBCode and UserFormId are read at
        /// once. Panel visibility is set before the saved values are applied.
        /// </summary>
        public SetServiceParamsViewModel(UserDlyFormsInfo userDlyFormsInfo)
        {
            _userDlyFormsInfo = userDlyFormsInfo;
            _dlyCorpBll = new Zenmetra.BLL.DlyCorp();
            InitServiceParams(userDlyFormsInfo.DlyCorpTBCode);
            // The choices saved for this user form are shown again, through the inverses of the
            // mappings SaveCommandExecute writes with.
            string saved = AppConfigHelper.ReadConfigValue(String.Format("ExpressService_{0}", userDlyFormsInfo.UserFormId));
            // With nothing stored, every flag stays false and both indexes stay 0.
            if (!string.IsNullOrEmpty(saved))
            {
                ExpressService service = JsonConvert.DeserializeObject<ExpressService>(saved);
                SVCVIPCHECKED = service.SVC_VIP == "√";
                SVCRECEIVERPAYCHECKED = service.SVC_RECEIVER_PAY == "√";
                SVCPRIORDELIVERYCHECKED = service.SVC_PRIOR_DELIVERY == "√";
                DELIVERYHEAVYCHECKED = service.DELIVERY_HEAVY == "√";
                SvcCodChecked = service.SVC_COD == "√";
                // Worked example: a saved PAYMENT_TYPE of "第三方月结" sets PayTypeChecked to true and
                // the index to 2. A saved "" leaves it unchecked with index 0.
                PayTypeChecked = !string.IsNullOrEmpty(service.PAYMENT_TYPE);
                PayTypeServiceSelectedIndex = GetPayType(service.PAYMENT_TYPE);
                // A TIMEDDELIVERY that is null or not one of the four labels gives an index of -1.
                ExpressServiceSelectedIndex = GetTimedDelivery(service.TIMEDDELIVERY);
            }
        }

        private Visibility _svcRecPayVisibility;
        /// <summary>
        /// Visibility's default value is Visible, so this panel and the seven below start visible
        /// until InitServiceParams assigns them.
        /// </summary>
        public Visibility TimedDeliveryPanelVisibility
        {
            get { return _svcRecPayVisibility; }
            set
            {
                // Returning early on an equal value keeps bindings from getting a PropertyChanged
                // event when nothing changed.
                if (_svcRecPayVisibility == value)
                    return;

                _svcRecPayVisibility = value;
                RaisePropertyChanged("TimedDeliveryPanelVisibility");
            }
        }

        private Visibility _svcVipVisibility;
        public Visibility PayTypePanelVisibility
        {
            get { return _svcVipVisibility; }
            set
            {
                if (_svcVipVisibility == value)
                    return;

                _svcVipVisibility = value;
                RaisePropertyChanged("PayTypePanelVisibility");
            }
        }

        private Visibility _svcPriorDeliveryVisibility;
        public Visibility CodPanelVisibility
        {
            get { return _svcPriorDeliveryVisibility; }
            set
            {
                if (_svcPriorDeliveryVisibility == value)
                    return;

                _svcPriorDeliveryVisibility = value;
                RaisePropertyChanged("CodPanelVisibility");
            }
        }

        private Visibility _deliveryHeavyVisibility;
        public Visibility PriorDeliveryPanelVisibility
        {
            get { return _deliveryHeavyVisibility; }
            set
            {
                if (_deliveryHeavyVisibility == value)
                    return;

                _deliveryHeavyVisibility = value;
                RaisePropertyChanged("PriorDeliveryPanelVisibility");
            }
        }

        private Visibility _svcCodVisibility;
        public Visibility ReceiverPayPanelVisibility
        {
            get { return _svcCodVisibility; }
            set
            {
                if (_svcCodVisibility == value)
                    return;

                _svcCodVisibility = value;
                RaisePropertyChanged("ReceiverPayPanelVisibility");
            }
        }

        private Visibility _payTypeVisibility;
        public Visibility HeavyDeliveryPanelVisibility
        {
            get { return _payTypeVisibility; }
            set
            {
                if (_payTypeVisibility == value)
                    return;

                _payTypeVisibility = value;
                RaisePropertyChanged("HeavyDeliveryPanelVisibility");
            }
        }

        private Visibility _timedDeliveryVisibility;
        public Visibility VipPanelVisibility
        {
            get { return _timedDeliveryVisibility; }
            set
            {
                if (_timedDeliveryVisibility == value)
                    return;

                _timedDeliveryVisibility = value;
                RaisePropertyChanged("VipPanelVisibility");
            }
        }

        private Visibility _svcLineVisibility;
        public Visibility PayTypeServiceVisibility
        {
            get { return _svcLineVisibility; }
            set
            {
                if (_svcLineVisibility == value)
                    return;

                _svcLineVisibility = value;
                RaisePropertyChanged("PayTypeServiceVisibility");
            }
        }

        /// <summary>
        /// 货到付款
        /// </summary>
        private bool _svcCodChecked;
        /// <summary>
        /// Saved as SVC_COD, "√" when true and "" when false, and restored by comparing with "√".
        /// </summary>
        public bool SvcCodChecked
        {
            get { return _svcCodChecked; }
            set
            {
                if (_svcCodChecked == value)
                    return;

                _svcCodChecked = value;
                RaisePropertyChanged("SvcCodChecked");
            }
        }

        /// <summary>
        /// 支付方式
        /// </summary>
        private bool _payTypeChecked;
        /// <summary>
        /// Governs whether PAYMENT_TYPE is written at all. When false, the selected index is
        /// ignored on save.
        /// </summary>
        public bool PayTypeChecked
        {
            get { return _payTypeChecked; }
            set
            {
                if (_payTypeChecked == value)
                    return;

                _payTypeChecked = value;
                RaisePropertyChanged("PayTypeChecked");
            }
        }

        /// <summary>
        ///  //支付方式 1 现付 2 第三方月结 3 第三方付转
        /// </summary>
        private int _payTypeServiceSelectedIndex;
        /// <summary>
        /// The range 0 to 3 matches GetPayType(int). Any other value, including -1 from a restore,
        /// is saved as "".
        /// </summary>
        public int PayTypeServiceSelectedIndex
        {
            get { return _payTypeServiceSelectedIndex; }
            set
            {
                if (_payTypeServiceSelectedIndex == value)
                    return;

                _payTypeServiceSelectedIndex = value;
                RaisePropertyChanged("PayTypeServiceSelectedIndex");
            }
        }

        /// <summary>
        /// 时间配送
        /// </summary>
        private int _expressServiceSelectedIndex;
        /// <summary>
        /// The range 0 to 4 matches GetTimedDelivery(int). No checkbox gates this value, so it is
        /// always written on save.
        /// </summary>
        public int ExpressServiceSelectedIndex
        {
            get { return _expressServiceSelectedIndex; }
            set
            {
                if (_expressServiceSelectedIndex == value)
                    return;

                _expressServiceSelectedIndex = value;
                RaisePropertyChanged("ExpressServiceSelectedIndex");
            }
        }

        /// <summary>
        /// 代收货款
        /// </summary>
        private bool _svcRecPayChecked;
        public bool SVCRECEIVERPAYCHECKED
        {
            get { return _svcRecPayChecked; }
            set
            {
                if (_svcRecPayChecked == value)
                    return;

                _svcRecPayChecked = value;
                RaisePropertyChanged("SVCRECEIVERPAYCHECKED");
            }
        }

        /// <summary>
        /// VIP
        /// </summary>
        private bool _svcVipChecked;
        public bool SVCVIPCHECKED
        {
            get { return _svcVipChecked; }
            set
            {
                if (_svcVipChecked == value)
                    return;

                _svcVipChecked = value;
                RaisePropertyChanged("SVCVIPCHECKED");
            }
        }

        /// <summary>
        /// 优先配送
        /// </summary>
        private bool _svcPriorDeliveryChecked;
        public bool SVCPRIORDELIVERYCHECKED
        {
            get { return _svcPriorDeliveryChecked; }
            set
            {
                if (_svcPriorDeliveryChecked == value)
                    return;

                _svcPriorDeliveryChecked = value;
                RaisePropertyChanged("SVCPRIORDELIVERYCHECKED");
            }
        }

        /// <summary>
        /// 快递费到付重货
        /// </summary>
        private bool _deliveryHeavyChecked;
        public bool DELIVERYHEAVYCHECKED
        {
            get { return _deliveryHeavyChecked; }
            set
            {
                if (_deliveryHeavyChecked == value)
                    return;

                _deliveryHeavyChecked = value;
                RaisePropertyChanged("DELIVERYHEAVYCHECKED");
            }
        }

        /// <summary>
        /// Maps a selection index to the stored label. Index 0 and any unmatched index both give
        /// "". For example, 2 gives "下午".
        /// </summary>
        private string GetTimedDelivery(int c)
        {
            string x = "";
            switch (c)
            {
                case 0: x = ""; break;
                case 1: x = "上午"; break;//上午
                case 2: x = "下午"; break;//下午
                case 3: x = "晚上"; break;//晚
                case 4: x = "指定日期"; break;//指定日期
            }
            return x;
        }

        /// <summary>
        /// Maps a selection index to the stored payment label. 0 and any index outside 1 to 3 give
        /// "". For example, 3 gives "第三方付转".
        /// </summary>
        private string GetPayType(int c)
        {
            string x = "";
            switch (c)
            {
                case 0: x = ""; break;
                case 1: x = "现付"; break;//支付方式 1 现付 2 第三方月结 3 第三方付转

                case 2: x = "第三方月结"; break;//支付方式 1 现付 2 第三方月结 3 第三方付转

                case 3: x = "第三方付转"; break;//支付方式 1 现付 2 第三方月结 3 第三方付转
            }
            return x;
        }

        /// <summary>
        /// Inverse of the int overload, used when restoring. The match is an exact, case-sensitive
        /// ordinal one, so a label with extra spaces falls to -1, the same as null.
        /// </summary>
        private int GetTimedDelivery(string c)
        {
            int x = 0;
            if (c != null)
            {
                if (c.Equals("上午")) { x = 1; }//上午
                else if (c.Equals("下午")) { x = 2; }//下午
                else if (c.Equals("晚上")) { x = 3; }//晚
                else if (c.Equals("指定日期")) { x = 4; }//指定日期
                else if (c.Equals("")) { x = 0; }
                else { x = -1; }
            }
            else
            {
                x = -1;
            }
            return x;
        }

        /// <summary>
        /// Inverse of GetPayType(int). "" maps to 0, and null or any unknown text maps to -1. For
        /// example, "现付" gives 1.
        /// </summary>
        private int GetPayType(string c)
        {
            int x = 0;
            if (c != null)
            {
                if (c.Equals("现付"))//支付方式 1 现付 2 第三方月结 3 第三方付转
                {
                    x = 1;
                }
                else if (c.Equals("第三方月结"))//支付方式 1 现付 2 第三方月结 3 第三方付转
                {
                    x = 2;
                }
                else if (c.Equals("第三方付转"))//支付方式 1 现付 2 第三方月结 3 第三方付转
                {
                    x = 3;
                }
                else if (c.Equals(""))
                {
                    x = 0;
                }
                else
                {
                    x = -1;
                }
            }
            else 
            {
                x = -1;
            }
            return x;
        }

        /// <summary>
        /// 保存
        /// </summary>
        protected override void SaveCommandExecute(Window window)
        {
            ExpressService service = null;
            try
            {
                service = new ExpressService
                {
                    SVC_VIP = SVCVIPCHECKED?"√":"",
                    SVC_RECEIVER_PAY = SVCRECEIVERPAYCHECKED?"√":"",
                    SVC_PRIOR_DELIVERY = SVCPRIORDELIVERYCHECKED?"√":"",
                    DELIVERY_HEAVY = DELIVERYHEAVYCHECKED?"√":"",
                    PAYMENT_TYPE = PayTypeChecked ? GetPayType(PayTypeServiceSelectedIndex) : "",
                    SVC_COD = SvcCodChecked?"√":"",
                    TIMEDDELIVERY = GetTimedDelivery(ExpressServiceSelectedIndex),

                };
                // The key is the same one the constructor reads, so this replaces whatever was
                // saved for the form before.
                AppConfigHelper.SaveConfig(String.Format("ExpressService_{0}", _userDlyFormsInfo.UserFormId), JsonConvert.SerializeObject(service));
                // The window closes only after the config write succeeds. If anything throws, it
                // stays open and the error is shown instead.
                window.Close();
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the user. The stack trace is not shown or
                // logged here.
                string message =  String.Format("SetServiceParamsViewModel.SaveCommandExecute异常:{0}", ex.Message);
                System.Windows.MessageBox.Show(message, "错误");
            }
        }

        /// <summary>
        /// For each of the eight listed carrier codes, exactly one panel becomes Visible and the
        /// other seven Collapsed. For example, "ZTO" shows only PriorDeliveryPanelVisibility. A
        /// null or unlisted code matches no case, so all eight keep their default Visible.
        /// </summary>
        private void InitServiceParams(string s)
        {
            try
            {
                string val = s;
                switch (val)
                {
                    case "SF":
                    case "YTO":
                    case "DBKD":
                    case "ZTO":
                    case "STO":
                    case "HTKY":
                    case "EMS":
                    case "UC":
                        // Every one of the eight properties is assigned in each listed case, so a
                        // panel made visible earlier cannot stay visible by mistake.
                        TimedDeliveryPanelVisibility = val == "SF" ? Visibility.Visible : Visibility.Collapsed;
                        PayTypePanelVisibility = val == "YTO" ? Visibility.Visible : Visibility.Collapsed;
                        CodPanelVisibility = val == "DBKD" ? Visibility.Visible : Visibility.Collapsed;
                        PriorDeliveryPanelVisibility = val == "ZTO" ? Visibility.Visible : Visibility.Collapsed;
                        ReceiverPayPanelVisibility = val == "STO" ? Visibility.Visible : Visibility.Collapsed;
                        HeavyDeliveryPanelVisibility = val == "HTKY" ? Visibility.Visible : Visibility.Collapsed;
                        VipPanelVisibility = val == "EMS" ? Visibility.Visible : Visibility.Collapsed;
                        PayTypeServiceVisibility = val == "UC" ? Visibility.Visible : Visibility.Collapsed;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The constructor then goes on to restore
                // saved values with whatever visibility was already set.
                log.Error(ex.Message);
            }
        }
    }
}
