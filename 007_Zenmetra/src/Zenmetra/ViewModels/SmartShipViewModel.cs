/*
 * View model for a smart-shipping settings window that exposes bindable text fields and an enable
 * flag, each raising a change notification when set. The constructor wires three commands. The
 * order command opens a portal page through the shell. The set command either opens the warehouse
 * setting window or launches a resource-looked-up target. The save command closes the hosting
 * dialog with a true result.
 */
using Top.Api.Response;
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Models;
using Top.Api;
using Zenmetra.Common.Models;
using System.Reflection;
using Zenmetra.Utility;
using log4net;
using System.Windows;
using Zenmetra.Views;
using App.ProcessLauncher;

namespace Zenmetra.ViewModels
{
    public class SmartShipViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection when the type
        /// initializes, so it resolves to SmartShipViewModel.
        /// </summary>
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        UserDlyForms userBusiness = new UserDlyForms();

        static readonly Shop shopBusiness = new Shop();

        public SmartShipViewModel()
        {
            OrderCommand = new DelegateCommand(onOrderMethod);
            // The SmartSetType argument decides in SetMethod whether a window opens or an external
            // target is launched.
            SetCommand = new DelegateCommand<SmartSetType>(SetMethod);
            // The save command receives the owning Window as its parameter and closes it through
            // CloseWindow.
            SaveCommand = new DelegateCommand<Window>(CloseWindow);
        }


        private string _orderMessage;
        /// <summary>
        /// 提示信息
        /// </summary>
        public string OrderMessage
        {
            get { return _orderMessage; }
            set
            {
                _orderMessage = value;
                // The name passed here must match the property name exactly, or bound controls
                // will not refresh.
                this.RaisePropertyChanged("OrderMessage");
            }
        }


        private bool _isEnable;
        /// <summary>
        /// 开通菜鸟智能服务
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                this.RaisePropertyChanged("IsEnable");
            }
        }



        private DelegateCommand _orderCommand;
        public DelegateCommand OrderCommand
        {
            get { return _orderCommand; }
            set { _orderCommand = value; }
        }



        private DelegateCommand<SmartSetType> _setCommand;
        public DelegateCommand<SmartSetType> SetCommand
        {
            get { return _setCommand; }
            set { _setCommand = value; }
        }

        private void SetMethod(SmartSetType smartSetType)
        {
            Window window;
            // Any value other than WareHouseSearch launches the looked-up string through the shell
            // and returns early, so only WareHouseSearch reaches Show.
            if (smartSetType != SmartSetType.WareHouseSearch)
            {
                ShellLauncher.TryStartProcess(Resources2.ResourceLookup.GetString2(131180));
                return;
            }
            else
            {
                window = new WarehouseSetting();

            }
            // Show opens the window modelessly, so this method returns at once.
            window.Show();
        }

        private string _cpSet;

        public string CpSet
        {
            get { return _cpSet; }
            set { _cpSet = value; this.RaisePropertyChanged("CpSet"); }
        }



        private string _buyerRemark;

        public string BuyerRemark
        {
            get { return _buyerRemark; }
            set { _buyerRemark = value; this.RaisePropertyChanged("BuyerRemark"); }
        }


        private string _specialLine;

        public string SpecialLine
        {
            get { return _specialLine; }
            set { _specialLine = value; this.RaisePropertyChanged("SpecialLine"); }
        }

        private string _wareHouse;

        public string WareHouse
        {
            get { return _wareHouse; }
            set { _wareHouse = value; this.RaisePropertyChanged("WareHouse"); }
        }

        private void onOrderMethod()
        {
            string url = @"http://onlineportal.example/OnlineService/HBExtranetUI.aspx?mainMenu=SmartShipping";
            // The page opens in the shell and the command does not wait for it.
            ShellLauncher.TryStartProcess(url);

        }

        private void CloseWindow(Window window)
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns true to its
            // caller. On a window opened with Show, WPF throws InvalidOperationException instead.
            window.DialogResult = true;
        }
  
    }
}
