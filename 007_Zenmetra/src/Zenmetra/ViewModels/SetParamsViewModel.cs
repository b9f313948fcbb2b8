/*
 * Backs a settings page: it keeps the printer list with per-printer logo flags, plus print speed,
 * print-record and trade-reminder switches, order-handling option indices and grid font size, all
 * stored as text or JSON through AppConfigHelper. Init must run first: it fills every property
 * from config, with a default for each missing entry. Some commands save their setting at once,
 * and SaveParams saves the rest. A logo change goes out through a WebSocketController, and the
 * printer list is saved again only when that controller raises SetPrinterEvent with a success
 * status. The other commands open dialogs or run main-window menu commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Zenmetra.Controller;
using Zenmetra.Controller.PrintController;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;
using Zenmetra.Views;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm;
using log4net;
using App.Dashboard;
using AppState;
using ConfigAccess;
using Dialogs;
using PrintQueues;
using ShopManagement;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// LogoChecked reads Printer, which stays null until Init finds at least one printer, so this
    /// view model is only usable after Init.
    /// </summary>
    public class SetParamsViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Logger for this class, used by Init and ElseExplain to record caught exceptions.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region 参数

        /// <summary>
        /// 头部Logo
        /// </summary>
        private bool topLogo;

        /// <summary>
        /// 尾部Logo
        /// </summary>
        private bool bottomLogo;

        /// <summary>
        /// Reminder settings read from the SetRemind entry or built by TradeMessageChanged; null
        /// until either of those runs.
        /// </summary>
        SetTradeRemindModel tradeMessageInfo;


        /// <summary>
        /// 打印记录设置
        /// </summary>
        private SetPrintRecordsModel srvInfo;

        /// <summary>
        /// WebSocket
        /// </summary>
        private WebSocketController webSocketController;

        private int[] printRecordItems;

        private int[] tradeCountItems;

        /// <summary>
        /// OnPrintCompleted closes this window when a printer reply arrives and skips it while it
        /// is null.
        /// </summary>
        private ProgressWindow progressWindow;


        /// <summary>
        /// 头部Logo
        /// </summary>
        public bool TopLogo
        {
            get { return topLogo; }
            set
            {
                // The equality check stops bindings from being notified when the value has not
                // changed; every property in this class uses the same guard.
                if (topLogo != value)
                {
                    topLogo = value;
                    RaisePropertyChanged("TopLogo");
                }
            }
        }
        /// <summary>
        /// 尾部Logo
        /// </summary>
        public bool BottomLogo
        {
            get { return bottomLogo; }
            set
            {
                if (bottomLogo != value)
                {
                    bottomLogo = value;
                    RaisePropertyChanged("BottomLogo");
                }
            }
        }

        /// <summary>
        /// Printers known to the app: Init restores them from the Printers config entry, adds
        /// installed queues that are missing, and the whole list is serialized back as one JSON
        /// array.
        /// </summary>
        private ObservableCollection<NewCNPrinter> printers;

        public ObservableCollection<NewCNPrinter> Printers
        {
            get { return printers; }
            set
            {
                // The comparison is by reference, so only assigning a different collection raises
                // this notification; items added to the same collection are reported by
                // ObservableCollection's own change events.
                if (printers != value)
                {
                    printers = value;
                    RaisePropertyChanged("Printers");
                }
            }
        }

        private NewCNPrinter printer;

        public NewCNPrinter Printer
        {
            get { return printer; }
            set
            {
                // A different printer object loads that printer's logo flags into TopLogo and
                // BottomLogo, so the checkboxes show the selected printer; those two notifications
                // fire before the one for Printer.
                if (printer != value)
                {
                    printer = value;
                    // The new value is dereferenced here, so assigning null throws; Init only
                    // assigns an element taken from the list.
                    TopLogo = printer.IsShopTopLogo;
                    BottomLogo = printer.IsShopBottomLogo;
                    RaisePropertyChanged("Printer");
                }

            }
        }

        /// <summary>
        /// Handles SetPrinterEvent from the WebSocketController, which is raised after a
        /// SetPrinterLogo request from LogoChecked.
        /// </summary>
        private void OnPrintCompleted(object sender, SetPrinterEventArgs e)
        {
            try
            {
                // string.Equals is ordinal and case-sensitive, so only the exact text "success"
                // counts; a null response or status throws, and the empty catch below swallows it.
                var flag = e.SetPrinterResponse.status.Equals("success");
                if (flag)
                {
                    // Saving only on success means logo flags changed by LogoChecked reach config
                    // only after the remote side accepts them; otherwise they live in memory until
                    // Init reloads the list.
                    AppConfigHelper.SaveConfig(ConfigKey.Printers, JsonConvert.SerializeObject(Printers));
                }
                if (progressWindow == null) return;
                progressWindow.CloseWin();
            }
            catch
            {
            }
            
        }
        /// <summary>
        /// Each DelegateCommand wraps a private handler below. No settings are read here; Init does
        /// that.
        /// </summary>
        public SetParamsViewModel()
        {
            PrintSpeedCommand = new DelegateCommand(PrintSpeedChanged);
            HotDeliveryBillCommand = new DelegateCommand(OnHotDeliveryBillChanged);
            PrintRecordChangedCommand = new DelegateCommand(PrintRecordChanged);
            TradeMessageChangedCommand = new DelegateCommand(TradeMessageChanged);
            AddTBCommand = new DelegateCommand(AddTBCommandOption);
            ImportTradeCommand = new DelegateCommand(ImportTradeCommandOption);
            ShopListCommand = new DelegateCommand(ShopListCommandOption);
            ItemAbbreviateCommand = new DelegateCommand(ItemAbbreviateComandOption);
            DlyBillSettingCommand = new DelegateCommand(DlyBillSettingCommandOption);
            DeliveryBillSettingCommand = new DelegateCommand(DeliveryBillSettingCommandOption);
            BackupTemplateCommand = new DelegateCommand(BackupTemplateCommandOption);
            LockPrinterCommand = new DelegateCommand(LockPrinter);
            CalibratePrinterCommand = new DelegateCommand(CalibratePrinter);
            DlyCorpCommand = new DelegateCommand(DlyCorpCommandOption);
            ShowRulesCommand = new DelegateCommand(ShowRulesCommandOption);
            PrepaidDepositChangedCommand = new DelegateCommand(PrepaidDepositChanged);
            TemplateManageCommand = new DelegateCommand(TemplateManageOption);
            LogoCheckedCommand = new DelegateCommand(LogoChecked);
            webSocketController = new WebSocketController();
            // Routes replies to logo requests from LogoChecked into OnPrintCompleted.
            webSocketController.SetPrinterEvent += OnPrintCompleted;
        }

        /// <summary>
        /// 打印机假想速度选择命令
        /// </summary>
        public DelegateCommand PrintSpeedCommand { get; set; }

        /// <summary>
        ///  送货单
        /// </summary>
        public DelegateCommand HotDeliveryBillCommand { get; set; }

        /// <summary>
        /// 打印速度
        /// </summary>
        private int printSpeedIndex;

        /// <summary>
        /// 打印速度
        /// </summary>
        public int PrintSpeedIndex
        {
            // PrintSpeedChanged saves this index as decimal text under PrintSpeed, and Init parses
            // it back, using 0 when the entry is empty.
            get { return printSpeedIndex; }
            set
            {
                if (printSpeedIndex != value)
                {
                    printSpeedIndex = value;
                    RaisePropertyChanged("PrintSpeedIndex");
                }
            }
        }

        /// <summary>
        /// 打印记录有效
        /// </summary>
        private bool printReordIsEnable; 

        /// <summary>
        /// 打印记录
        /// </summary>
        public bool PrintReordIsEnable
        {
            // PrintRecordChanged and the saved-config branch of Init set this to the opposite of
            // the record switch, so it is false while recording is on; with no saved config, Init
            // sets it to true while PrintRecordsIndex is 1.
            get { return printReordIsEnable; }
            set
            {
                if (printReordIsEnable != value)
                {
                    printReordIsEnable = value;
                    RaisePropertyChanged("PrintReordIsEnable");
                }
            }
        }

        /// <summary>
        /// 打印记录有效项
        /// </summary>
        private int printReordItem;

        /// <summary>
        /// 打印记录有效项
        /// </summary>
        public int PrintReordItem
        {
            // Saved as Count of the print-record model; Init uses 1 when no print-record setting
            // is stored.
            get { return printReordItem; }
            set
            {
                if (printReordItem != value)
                {
                    printReordItem = value;
                    RaisePropertyChanged("PrintReordItem");
                }
            }
        }


        /// <summary>
        /// 打印记录设置栏
        /// </summary>
        private int printRecordsIndex;

        /// <summary>
        /// 打印记录设置栏
        /// </summary>
        public int PrintRecordsIndex
        {
            // 1 means print records are on; any other value saves IsOpen as false.
            get { return printRecordsIndex; }
            set
            {
                if (printRecordsIndex != value)
                {
                    printRecordsIndex = value;
                    RaisePropertyChanged("PrintRecordsIndex");
                }
            }
        }

        /// <summary>
        /// 打印记录改变命令
        /// </summary>
        public DelegateCommand PrintRecordChangedCommand { get; set; }


        /// <summary>
        /// 消息提醒
        /// </summary>
        private bool isEnable;

        /// <summary>
        /// 交易消息选择的索引
        /// </summary>
        private int tradeMessageSelectedIndex;

        /// <summary>
        /// 交易消息选择的索引
        /// </summary>
        public int TradeMessageSelectedIndex
        {
            // 1 turns trade reminders on; any other value turns them off when TradeMessageChanged
            // runs.
            get { return tradeMessageSelectedIndex; }
            set
            {
                if (tradeMessageSelectedIndex != value)
                {
                    tradeMessageSelectedIndex = value;
                    RaisePropertyChanged("TradeMessageSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 有效数量
        /// </summary>
        private int tradeCount;

        /// <summary>
        /// 交易消息选择命令
        /// </summary>
        public DelegateCommand TradeMessageChangedCommand { get; set; }
        /// <summary>
        /// 有效数量
        /// </summary>
        public int TradeCount
        {
            // Saved as Count of the reminder model; Init uses 5 when nothing is stored.
            get { return tradeCount; }
            set
            {
                if (tradeCount != value)
                {
                    tradeCount = value;
                    RaisePropertyChanged("TradeCount");
                }
            }
        }

        /// <summary>
        /// 消息提醒有效
        /// </summary>
        public bool IsEnable
        {
            // Kept opposite to the reminder switch by TradeMessageChanged and by Init's
            // saved-config branch; true when no setting is stored.
            get { return isEnable; }
            set
            {
                if (isEnable != value)
                {
                    isEnable = value;
                    RaisePropertyChanged("IsEnable");
                }
            }
        }
        /// <summary>
        /// 虚拟发货
        /// </summary>
        private int virtualDeliverySelectedIndex;

        /// <summary>
        /// 虚拟发货
        /// </summary>
        public int VirtualDeliverySelectedIndex
        {
            // Round-trips through SetParamInfo.VirtualDelivery under the LineSet key; 0 when
            // LineSet is empty.
            get { return virtualDeliverySelectedIndex; }
            set
            {
                if (virtualDeliverySelectedIndex != value)
                {
                    virtualDeliverySelectedIndex = value;
                    RaisePropertyChanged("VirtualDeliverySelectedIndex");
                }
            }
        }

        /// <summary>
        /// 预付款
        /// </summary>
        private int prepaidDepositSelectedIndex;
        /// <summary>
        /// 预付款
        /// </summary>
        public int PrepaidDepositSelectedIndex
        {
            // Round-trips through SetParamInfo.PrepaidDeposit under LineSet; 0 when LineSet is
            // empty.
            get { return prepaidDepositSelectedIndex; }
            set
            {
                if (prepaidDepositSelectedIndex != value)
                {
                    prepaidDepositSelectedIndex = value;
                    RaisePropertyChanged("PrepaidDepositSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 确认支付
        /// </summary>
        private int tradeAuditSelectedIndex;

        /// <summary>
        /// 确认支付
        /// </summary>
        public int TradeAuditSelectedIndex
        {
            // Init forces this to 0 whenever shop sync is off, whatever else it held.
            get { return tradeAuditSelectedIndex; }
            set
            {
                if (tradeAuditSelectedIndex != value)
                {
                    tradeAuditSelectedIndex = value;
                    RaisePropertyChanged("TradeAuditSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 超卖保护可用
        /// </summary>
        private bool tradeAuditIsEnabled;

        /// <summary>
        /// 超卖保护可用
        /// </summary>
        public bool TradeAuditIsEnabled
        {
            // Set from ShopSyncService.isSyncEnabled at the end of Init's line-set section.
            get { return tradeAuditIsEnabled; }
            set
            {
                if (tradeAuditIsEnabled != value)
                {
                    tradeAuditIsEnabled = value;
                    RaisePropertyChanged("TradeAuditIsEnabled");
                }
            }
        }
        /// <summary>
        /// 到付款
        /// </summary>
        private int cODSelectedIndex;

        /// <summary>
        /// 到付款
        /// </summary>
        public int CODSelectedIndex
        {
            // Round-trips through SetParamInfo.COD; defaults to 1 when LineSet is empty.
            get { return cODSelectedIndex; }
            set
            {
                if (cODSelectedIndex != value)
                {
                    cODSelectedIndex = value;
                    RaisePropertyChanged("CODSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 网格字体大小
        /// </summary>
        private int gridFontSizeIndex;

        /// <summary>
        /// 网格字体大小
        /// </summary>
        public int GridFontSizeIndex
        {
            // Indices 0, 1 and 2 stand for font sizes 12, 14 and 16, in both Init and SaveParams.
            get { return gridFontSizeIndex; }
            set
            {
                if (gridFontSizeIndex != value)
                {
                    gridFontSizeIndex = value;
                    RaisePropertyChanged("GridFontSizeIndex");
                }
            }
        }

        private bool cODIsEnabled;

        /// <summary>
        /// 到付款可用
        /// </summary>
        public bool CODIsEnabled
        {
            get { return cODIsEnabled; }
            set
            {
                if (cODIsEnabled != value)
                {
                    cODIsEnabled = value;
                    RaisePropertyChanged("CODIsEnabled");
                }
            }
        }
        #endregion

        #region 命令

        /// <summary>
        /// 物流模板
        /// </summary>
        public DelegateCommand AddTBCommand { get; set; }

        

        /// <summary>
        /// 导入交易
        /// </summary>
        public DelegateCommand ImportTradeCommand { get; set; }

        /// <summary>
        /// 归类规则
        /// </summary>
        public DelegateCommand ShopListCommand { get; set; }

        /// <summary>
        /// 货品简称
        /// </summary>
        public DelegateCommand ItemAbbreviateCommand { get; set; }

        /// <summary>
        /// 快递单设置
        /// </summary>
        public DelegateCommand DlyBillSettingCommand { get; set; }

        /// <summary>
        /// 送货单设置
        /// </summary>
        public DelegateCommand DeliveryBillSettingCommand { get; set; }

        /// <summary>
        /// 备份模板
        /// </summary>
        public DelegateCommand BackupTemplateCommand { get; set; }

        /// <summary>
        /// 锁定打印机
        /// </summary>
        public DelegateCommand LockPrinterCommand { get; set; }

        /// <summary>
        /// 校准打印机
        /// </summary>
        public DelegateCommand CalibratePrinterCommand { get; set; }

        /// <summary>
        ///     物流公司
        /// </summary>
        public DelegateCommand DlyCorpCommand { get; set; }

        /// <summary>
        /// 查看规则
        /// </summary>
        public DelegateCommand ShowRulesCommand { get; set; }

        /// <summary>
        /// 预付款改变命令
        /// </summary>
        public DelegateCommand PrepaidDepositChangedCommand { get; set; }

        /// <summary>
        ///  模版管理
        /// </summary>
        public DelegateCommand TemplateManageCommand { get; set; }

        /// <summary>
        /// 到付款改变命令
        /// </summary>
        public DelegateCommand CODChangedCommand { get; set; }

        /// <summary>
        /// 模版设置命令
        /// </summary>
        public DelegateCommand TemplateSetCommand { get; set; }

        /// <summary>
        /// Logo改变命令
        /// </summary>
        public DelegateCommand LogoCheckedCommand { get; set; }

        /// <summary>
        /// 打印机假想速度选择命令
        /// </summary>
        private void PrintSpeedChanged()
        {
            // Written as soon as the command runs, unlike the LineSet options, which wait for
            // SaveParams.
            AppConfigHelper.SaveConfig(ConfigKey.PrintSpeed, PrintSpeedIndex.ToString());
        }

        /// <summary>
        /// Logo改变命令
        /// </summary>
        private void LogoChecked()
        {
            // Printer is an element of Printers, so these writes change the list that
            // OnPrintCompleted later saves; with no printer selected this throws
            // NullReferenceException.
            Printer.IsShopTopLogo = TopLogo;
            Printer.IsShopBottomLogo = BottomLogo;
            // Sends the printer name and both flags over the WebSocket; config is updated only
            // when the reply reports success.
            webSocketController.SetPrinterLogo(Printer.Name, TopLogo, BottomLogo);
        }

        /// <summary>
        /// 送货单命令
        /// </summary>
        private void OnHotDeliveryBillChanged()
        {
            // Each run opens a new, modeless window.
            ShipTemplate disTemplate = new ShipTemplate();
            disTemplate.Show();
        }

        /// <summary>
        /// 打印记录改变命令
        /// </summary>
        private void PrintRecordChanged()
        {
            // Created here when Init found no saved print-record setting; otherwise the loaded
            // object is updated in place.
            if (srvInfo == null)
            {
                srvInfo = new SetPrintRecordsModel();
            }

            // Example: PrintRecordsIndex 1 and PrintReordItem 3 give IsOpen true and Count 3, and
            // PrintReordIsEnable becomes false.
            srvInfo.IsOpen = PrintRecordsIndex == 1;

            PrintReordIsEnable = !srvInfo.IsOpen;

            srvInfo.Count = PrintReordItem;

            // The whole model is serialized and replaces the SetSRV entry at once.
            var jsonSrvSet = JsonConvert.SerializeObject(srvInfo);
            AppConfigHelper.SaveConfig(ConfigKey.SetSRV, jsonSrvSet);
        }

        /// <summary>
        /// 消息提醒
        /// </summary>
        private void TradeMessageChanged()
        {
            //交易提醒
            if (tradeMessageInfo == null || tradeMessageInfo.TimeTick == -1)
            {
                // A missing model, or one whose TimeTick is -1, is replaced by a new one with
                // TimeTick 1800000; any other loaded TimeTick is kept.
                tradeMessageInfo = new SetTradeRemindModel();
                tradeMessageInfo.TimeTick = 1800000;
            }
            // Example: index 1 and TradeCount 5 save IsOpen true and Count 5, then start the timer
            // and set IsEnable to false.
            tradeMessageInfo.IsOpen = TradeMessageSelectedIndex == 1;
            tradeMessageInfo.Count = TradeCount;
            var jsonStrSetRemind = JsonConvert.SerializeObject(tradeMessageInfo);
            AppConfigHelper.SaveConfig(ConfigKey.SetRemind, jsonStrSetRemind);
            var isStart = tradeMessageInfo.IsOpen;
            if (isStart)
            {
                // The setting is saved before the timer starts or stops, so config and timer state
                // agree even if the user leaves the page.
                MessageController.InitTimer();
                IsEnable = false;
            }
            else
            {
                MessageController.Close();
                IsEnable = true;
            }
        }

        /// <summary>
        /// 添加店铺命令
        /// </summary>
        private void AddTBCommandOption()
        {
            // Delegates the whole add-shop flow to ShopDialogHelper.
            ShopDialogHelper.AddShop();
        }

        /// <summary>
        /// 导入交易命令
        /// </summary>
        private void ImportTradeCommandOption()
        {
            // Runs the main window's menu command with this id, the same path as choosing the menu
            // item.
            MainWindow.GetViewModel().MenuItemClickCommand.Execute(MenuId.ImportTrade);
        }

        /// <summary>
        /// 归类规则命令
        /// </summary>
        private void ShopListCommandOption()
        {
            // Opens the ShopList window through its static ShowWin.
            ShopList.ShowWin();
        }

        /// <summary>
        /// 货品简称命令
        /// </summary>
        private void ItemAbbreviateComandOption()
        {
            // Goes through the main window menu command, like ImportTradeCommandOption.
            MainWindow.GetViewModel().MenuItemClickCommand.Execute(MenuId.GoodsShortName);
        }

        /// <summary>
        /// 快递单设置命令
        /// </summary>
        private void DlyBillSettingCommandOption()
        {
            // Goes through the main window menu command with the DlyBillSetting id.
            MainWindow.GetViewModel().MenuItemClickCommand.Execute(MenuId.DlyBillSetting);
        }

        /// <summary>
        /// 送货单设置命令
        /// </summary>
        private void DeliveryBillSettingCommandOption()
        {
            // Goes through the main window menu command with the DeliveryBillSetting id.
            MainWindow.GetViewModel().MenuItemClickCommand.Execute(MenuId.DeliveryBillSetting);
        }

        /// <summary>
        /// 备份模板命令
        /// </summary>
        private void BackupTemplateCommandOption()
        {
            // Opens a new modeless BackupTemplate window each time.
            var backupTemplate = new BackupTemplate();
            backupTemplate.Show();
        }

        /// <summary>
        /// 锁定打印机命令
        /// </summary>
        private void LockPrinter()
        {
            // The same LockPrinter window is opened with argument 0 here and 1 in
            // CalibratePrinter.
            var lockForm = new LockPrinter(0);
            lockForm.Show();
        }

        /// <summary>
        /// 打印机校准命令
        /// </summary>
        private void CalibratePrinter()
        {
            // Argument 1 selects the other LockPrinter mode; the window is modeless.
            var lockForm = new LockPrinter(1);
            lockForm.Show();
        }

        /// <summary>
        /// 物流公司命令
        /// </summary>
        private void DlyCorpCommandOption()
        {
            // Opens a new modeless DlyCorp window each time.
            var dlyCorpForm = new DlyCorp();
            dlyCorpForm.Show();
        }

        /// <summary>
        /// 查看规则命令
        /// </summary>
        private void ShowRulesCommandOption()
        {
            // Opens a new modeless ShowRules window each time.
            var showRuleForm = new ShowRules();
            showRuleForm.Show();
        }

        /// <summary>
        /// 预付改变命令
        /// </summary>
        private void PrepaidDepositChanged()
        {
            // Only informs the user; the prepaid index itself is written by SaveParams.
            MessageBoxHelper.ShowMessage("预付款设置已更改。");
        }

        /// <summary>
        /// 模版管理命令
        /// </summary>
        private void TemplateManageOption()
        {
            var tm = new TemplateManage();
            // ShowDialog blocks until the template manager closes, so the refresh below sees any
            // template edits; OrderPageView.CurrentInstance must be set by then.
            tm.ShowDialog();
            OrderPageView.CurrentInstance.RefreshDly();
        }
        #endregion

        #region 初始化
        //初始化数据
        public void Init()
        {
            // One try covers every section, so an exception in one section skips all later ones,
            // leaves their properties at earlier values and logs only the message.
            try
            {

                #region 初始化打印机

                var printersJson = AppConfigHelper.ReadConfigValue(ConfigKey.Printers);
                if (!string.IsNullOrEmpty(printersJson))
                {
                    // The stored list keeps each printer's logo flags from earlier sessions.
                    Printers = JsonConvert.DeserializeObject<ObservableCollection<NewCNPrinter>>(printersJson);
                
                }
                else
                {
                    Printers = new ObservableCollection<NewCNPrinter>();
                }
                // Adds installed queues by name. Example: config holds A with the top logo on and
                // the installed queues are A and B, so the list becomes A (flags kept) and B (both
                // off); stored printers that are no longer installed stay in the list.
                foreach (var printer in PrintQueueNames.GetInstallPrinter())
                {
                    if (Printers.Any(r => r.Name == printer))
                    {
                        continue;
                    }
                    var printerNew = new NewCNPrinter();
                    printerNew.IsShopBottomLogo = false;
                    printerNew.IsShopTopLogo = false;
                    printerNew.Name = printer;
                    Printers.Add(printerNew);
                }

                // Written back even when nothing was added, so the stored list always includes the
                // printers found at this start.
                AppConfigHelper.SaveConfig(ConfigKey.Printers, JsonConvert.SerializeObject(Printers));
                if (Printers.Count > 0)
                {
                    // Selecting the first entry runs the Printer setter, which loads its logo
                    // flags into TopLogo and BottomLogo.
                    Printer = Printers[0];
                }

                #endregion

                #region 初始化打印机速度设置
                var printSpeed = AppConfigHelper.ReadConfigValue(ConfigKey.PrintSpeed);
                if (!string.IsNullOrEmpty(printSpeed))
                {
                    // Non-numeric text makes Convert.ToInt32 throw FormatException, which the
                    // outer catch logs, skipping every later section.
                    PrintSpeedIndex = Convert.ToInt32(printSpeed);
                }
                else
                {
                    PrintSpeedIndex = 0;
                }
                #endregion

                #region 初始化打印记录设置
                var tempJsonSet = AppConfigHelper.ReadConfigValue(ConfigKey.SetSRV);
                if (string.IsNullOrEmpty(tempJsonSet))
                {
                    // With nothing stored, records start switched on with one item.
                    var rowCount = 1;
                    //打印记录有效
                    PrintRecordsIndex = 1;
                    //打印记录有效项
                    PrintReordIsEnable = true;
                    PrintReordItem = rowCount;
                }
                else
                {
                    // Kept in the field so PrintRecordChanged updates this loaded object.
                    srvInfo = JsonConvert.DeserializeObject<SetPrintRecordsModel>(tempJsonSet);
                    PrintRecordsIndex = srvInfo.IsOpen ? 1 : 0;
                    PrintReordItem = srvInfo.Count;
                    PrintReordIsEnable = !srvInfo.IsOpen;
                }

                #endregion

                #region 初始化交易提醒加载数据
                // Only the displayed values are restored here; MessageController is not started or
                // stopped by Init.
                var tempJson = AppConfigHelper.ReadConfigValue(ConfigKey.SetRemind);
                if (string.IsNullOrEmpty(tempJson))
                {
                    TradeMessageSelectedIndex = 0;
                    TradeCount = 5;
                    IsEnable = true;
                }
                else
                {
                    tradeMessageInfo =
                        JsonConvert.DeserializeObject<SetTradeRemindModel>(tempJson);

                    TradeMessageSelectedIndex = tradeMessageInfo.IsOpen ? 1 : 0;
                    TradeCount = tradeMessageInfo.Count;
                    IsEnable = !tradeMessageInfo.IsOpen;
                }

                #endregion

                #region 初始化快递单到付
                var lineSetInfo = AppConfigHelper.ReadConfigValue(ConfigKey.LineSet);
                if (!string.IsNullOrWhiteSpace(lineSetInfo))
                {
                    var jsonStrLineSet = lineSetInfo;
                    // Extra properties in the stored text and null values neither fail the read
                    // nor overwrite SetParamInfo's own values.
                    var jsonSetting = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                    var setParamInfo = JsonConvert.DeserializeObject<SetParamInfo>(jsonStrLineSet, jsonSetting);
                    VirtualDeliverySelectedIndex = setParamInfo.VirtualDelivery;
                    PrepaidDepositSelectedIndex = setParamInfo.PrepaidDeposit;
                    CODSelectedIndex = setParamInfo.COD;
                }
                else
                {
                    //确认支付默认选择关闭
                    TradeAuditSelectedIndex =
                        //预付款默认选择关闭
                        PrepaidDepositSelectedIndex =
                            //虚拟发货
                            VirtualDeliverySelectedIndex = 0;
                    //COD默认选择开启
                    CODSelectedIndex = 1;
                }
                // With shop sync off, the trade-audit choice is both reset to 0 and disabled,
                // whatever was loaded above.
                if (!ShopSyncService.isSyncEnabled)
                {
                    TradeAuditIsEnabled = false;
                    TradeAuditSelectedIndex = 0;
                }
                else
                {
                    TradeAuditIsEnabled = true;
                }
                #endregion

                #region 初始化网格字体大小设置
                var fontSizeStr = AppConfigHelper.ReadConfigValue(ConfigKey.FontSize_Grid);
                if (!string.IsNullOrWhiteSpace(fontSizeStr))
                {
                    int fontSizeIntValue;
                    // Text that is not an integer, or any size other than 12, 14 or 16, leaves
                    // GridFontSizeIndex unchanged.
                    if (int.TryParse(fontSizeStr, out fontSizeIntValue))
                    {
                        switch (fontSizeIntValue)
                        {
                            case 12:
                                GridFontSizeIndex = 0;
                                break;
                            case 14:
                                GridFontSizeIndex = 1;
                                break;
                            case 16:
                                GridFontSizeIndex = 2;
                                break;
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Only the message is logged, without the stack trace.
                Log.Error("初始化系统设置错误" + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 保存参数值
        /// </summary>
        public void SaveParams()
        {
            // A new model is built from the three indices, so every LineSet field except these
            // three is written with SetParamInfo's own values.
            SetParamInfo lineSetInfo = new SetParamInfo();
            
            //预付款
            lineSetInfo.PrepaidDeposit = PrepaidDepositSelectedIndex;
            //COD
            lineSetInfo.COD = CODSelectedIndex;
            //虚拟发货
            lineSetInfo.VirtualDelivery = VirtualDeliverySelectedIndex;
            var strLineSet = JsonConvert.SerializeObject(lineSetInfo);
            AppConfigHelper.SaveConfig(ConfigKey.LineSet, strLineSet);

            // Any index outside 0 to 2 falls back to 12.
            double fontSize = 12;
            //网格字体大小
            switch (GridFontSizeIndex)
            {
                case 0:
                    fontSize = 12;
                    break;
                case 1:
                    fontSize = 14;
                    break;
                case 2:
                    fontSize = 16;
                    break;
            }
            // The "##" format writes these whole values without decimals, for example index 1
            // saves "14", which Init's int.TryParse reads back.
            AppConfigHelper.SaveConfig(ConfigKey.FontSize_Grid, fontSize.ToString("##"));
            // Applies the size to the running UI at once, without waiting for Init.
            UIGlobalSetting.FontSize_Grid = fontSize;


        }


        /// <summary>
        /// 如何使用菜鸟打印的说明
        /// </summary>
        private void ElseExplain()
        {
            try
            {
                // Guidance and the download dialog appear only while the new print engine is not
                // reported as installed.
                if (!CNActiveHelper.IsInstallNewCaiNiao)
                {
                    MessageBoxHelper.ShowMessage("使用新的菜鸟打印引擎后，需要优先将模板同步到服务器，再//执行打印操作；//之后，进入菜鸟打印机的打印设置，勾选“ %s ”。");
                    var download = new DownLoadNewCainiao();
                    var isInstall = download.ShowDialog();
                    // ShowDialog returns a nullable bool; a null result counts as false here. Only
                    // an accepted download is told it is installed, and only then is the folder
                    // compared, as IsSameDirectory throws while nothing is installed.
                    if (isInstall.GetValueOrDefault() && !CNActiveHelper.IsSameDirectory)
                    {
                        MessageBoxHelper.ShowMessage("已安装新版打印组件。\r\n请 Ctrl+C 复制模版名称，打开菜鸟打印机管理软件，在\r\n “选择代打印的模板”一栏Ctrl+V粘贴板名称 ，\r\n完成连接菜鸟打印机。");
                    }
                    else if (isInstall.GetValueOrDefault())
                    {
                        // An accepted install in the same folder returns here, skipping the
                        // Printer check below; a declined or closed dialog falls through to that
                        // check.
                        MessageBoxHelper.ShowMessage("如何使用菜鸟打印\r\n请关闭打印组件后，重新打开打印菜鸟软件，重新连接打印机即可。");
                        return;
                    }
                }
                // Reached when the engine was already installed, after an accepted install into a
                // different folder, or after a declined download.
                if (Printer == null) //若没有在进行连接打印机
                {
                    MessageBoxHelper.ShowMessage("请到系统设置中打开打印设置。");
                }
            }
            catch (Exception e)
            {
              
                progressWindow.CloseWin();
                Log.ErrorFormat("如何使用菜鸟打印%s", e);
            }

           

        }
        /// <summary>
        /// 更新打印模版
        /// </summary>
        private void DownLoadTemplate()
        {
        }
    }
}
