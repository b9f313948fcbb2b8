/*
 * View model for a dialog that picks a CaiNiao customer print template and assigns it a printer
 * and a courier. Init loads three things: the couriers whose TBCode is in a fixed list, the
 * installed printers and the saved templates. If no templates exist, it first asks the user to
 * create one, then preselects a template with its printer and courier. Choosing another template
 * in the bound ComboBoxEdit copies that template's printer and courier into the selections through
 * its SelectedIndexChanged handler. The add command appends a template with default values. The
 * save command writes the chosen printer and courier onto the selected template, persists through
 * CNTemplateHelper and closes the window with a true result.
 */
namespace Zenmetra.ViewModels
{
    using DevExpress.Mvvm;
    using DevExpress.Xpf.Editors;
    using global::Dialogs;
    using global::PrintQueues;
    using global::Zenmetra.BLL;
    using global::Zenmetra.Helper;
    using global::Zenmetra.Models;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using Zenmetra.Views;

    /// <summary>
    /// 在线/本地模式选项-获取菜鸟模板
    /// </summary>
    public partial class SelectCaiNiaoCustomerTemplateViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Business object that Init uses to read every courier record before filtering them.
        /// </summary>
        DlyCorp dlyCorpBll = new DlyCorp();
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        CnWorkType cnWorkType;
        private List<TradeInfo> _SelectTradeInfos;
        private ShopInfo ShopInfo;

        /// <summary>
        /// Backing field for the combo box whose SelectedIndexChanged event Init subscribes to. The
        /// view must assign ComboBoxEdit before Init runs; otherwise the subscription throws and
        /// the catch only logs it.
        /// </summary>
        private ComboBoxEdit comboBoxEdit_2;
        public ComboBoxEdit ComboBoxEdit
        {
            get { return comboBoxEdit_2; }
            set
            {
                this.comboBoxEdit_2 = value;
                this.RaisePropertyChanged("ComboBoxEdit");
            }
        }


        /// <summary>
        /// Only stores the work type and wires the add command; nothing is loaded until Init is
        /// called.
        /// </summary>
        public SelectCaiNiaoCustomerTemplateViewModel(CnWorkType cnWorkType)
        {
            this.cnWorkType = cnWorkType;
            this.AddTemplateCommand = new DelegateCommand(this.AddTemplateExecute);
        }

        /// <summary>
        /// Chains to the work-type constructor first, so the add command is wired on both
        /// construction paths.
        /// </summary>
        public SelectCaiNiaoCustomerTemplateViewModel(List<TradeInfo> tradeInfos, CnWorkType cnWorkType, ShopInfo shopInfo)
            : this(cnWorkType)
        {
            _SelectTradeInfos = tradeInfos;
            ShopInfo = shopInfo;
        }

        private DelegateCommand _AddTemplateCommand;
        /// <summary>
        /// 新增菜鸟模板
        /// </summary>
        public DelegateCommand AddTemplateCommand
        {
            get
            {
                return _AddTemplateCommand;
            }
            set
            {
                _AddTemplateCommand = value;
            }
        }


        private CNCustomerTemplate _SelectTemplateItem;
        public CNCustomerTemplate SelectTemplateItem
        {
            get { return _SelectTemplateItem; }
            set
            {
                // Skips the change notification when the same object is assigned again.
                var re = _SelectTemplateItem == value;
                if (!re)
                {
                    _SelectTemplateItem = value;
                    this.RaisePropertyChanged("SelectTemplateItem");
                }
            }
        }

        private ObservableCollection<CNCustomerTemplate> _Customer;
        public ObservableCollection<CNCustomerTemplate> Customer
        {
            get { return _Customer; }
            set
            {
                var re = _Customer == value;
                if (!re)
                {
                    _Customer = value;
                    this.RaisePropertyChanged("Customer");
                }

            }
        }

        private ObservableCollection<DlyCorpInfo> _DlyCorpInfo;
        public ObservableCollection<DlyCorpInfo> DlyCorpInfo
        {
            get { return _DlyCorpInfo; }
            set
            {
                var re = _DlyCorpInfo == value;
                if (!re)
                {
                    _DlyCorpInfo = value;
                    this.RaisePropertyChanged("DlyCorpInfo");
                }
            }
        }

        private DlyCorpInfo _DlyCorpSelectItem;
        public DlyCorpInfo DlyCorpInfoSelectItem
        {
            get { return _DlyCorpSelectItem; }
            set
            {
                var re = _DlyCorpSelectItem == value;
                if (!re)
                {
                    _DlyCorpSelectItem = value;
                    this.RaisePropertyChanged("DlyCorpInfoSelectItem");
                }
            }
        }

        private ObservableCollection<string> _Printers;
        public ObservableCollection<string> Printers
        {
            get
            {
                return _Printers;
            }
            set
            {
                var re = _Printers == value;
                if (!re)
                {
                    _Printers = value; this.RaisePropertyChanged("Printers"); 
                }
            }
        }

        /// <summary>
        /// Fills Printers from the installed printer queue names. With no printers it returns early
        /// and leaves Printers as it was, so templates built later get a null PrinterName.
        /// </summary>
        private void SetPrinters()
        {
            try
            {
                List<string> printNames = PrintQueueNames.GetInstallPrinter();
                bool re = printNames.Count <= 0;
                if (re)
                {
                    return;
                }
                Printers = new ObservableCollection<string>(printNames);
            }
            catch (Exception ex)
            {
                string exStr = ex.Message;
                // When the error text contains this code, a hint to check the network or restart
                // the template service is appended before the message box is shown.
                if (exStr.Contains("0x80042002"))
                    exStr += Environment.NewLine + "请检查网络是否正常或者重启菜鸟物流模板服务,如果还不行请联系技术QQ100010001";
                MessageBoxHelper.ShowMessage(exStr, "错误提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        private string _PrintSelectItem;
        /// <summary>
        /// 物流商家的打印模板的打印机combobox的选项
        /// </summary>
        public string PrintersSelectedItem
        {
            get { return _PrintSelectItem; }
            set
            {
                // Only a different string raises the notification; assigning null over null does
                // nothing.
                var re = _PrintSelectItem != (value);
                if (re)
                {
                    _PrintSelectItem = value; this.RaisePropertyChanged("PrintersSelectedItem");
                }
            }
        }
        /// <summary>
        /// 获取模板
        /// </summary>
        public void Init()
        {
            try
            {
                // Only couriers whose TBCode appears in this list are offered in the courier
                // combo.
                string[] dlyCodes = new string[] { "shunfeng", "shunfengdfc", "shunfengfbhz", "HUOLALA", "ANNENGWL", "SDYUANTONG", "STO", "ZHONGTONG_GD", "YUANTONG", "YUNDA", "ZTKY", "ZJS", "STO_TG", "ZJS_CJS", "YUNDA116", "ANKELI" };

                var dlyCorps = dlyCorpBll.GetAll().Where(r => dlyCodes.Contains(r.TBCode));
                DlyCorpInfo = new ObservableCollection<DlyCorpInfo>(dlyCorps);//加载快递信息
                SetPrinters();
                Customer = CNTemplateHelper.GetCustomerTemplates();
                // With no saved templates, the user must create one before anything can be
                // selected.
                if (Customer.Count == 0)
                {
                    AddCNTemplate template = new AddCNTemplate();
                    var isClick = template.ShowDialog();
                    // Continues when the dialog returns true or null, and returns only on false,
                    // leaving all selections empty.
                    if (!(isClick.GetValueOrDefault() || !isClick.HasValue))
                    {
                        return;
                    }
                    CNCustomerTemplate cNCustomer = new CNCustomerTemplate()
                    {
                        Id = Guid.NewGuid(),
                        TemplateName = template.ViewModel.TemplateName ?? "货品展开",
                        TemplateItem = "",//类型
                        UpdateTime = DateTime.Now,
                        CheckNameList = new List<string>(),
                        CorpId = DlyCorpInfo[0].CorpId,
                        PrinterName = Printers == null ? null : Printers.FirstOrDefault(),//默认选择第一个打印机
                    };
                    CNTemplateHelper.AddCustomerTemplate(cNCustomer);
                }
                // Keeps an existing selection; otherwise the first template is chosen, and an
                // empty Customer throws at the index.
                if (SelectTemplateItem == null)
                {
                    SelectTemplateItem = Customer[0];
                }
                // Templates loaded with a null CheckNameList get an empty list, so later code can
                // add names to it.
                foreach (var item in Customer)
                {
                    if (item.CheckNameList == null)
                    {
                        item.CheckNameList = new List<string>();
                    }
                }
                // Single throws when the template's CorpId matches no courier in the filtered
                // list, or matches more than one. That exception ends Init in the catch before the
                // combo event is hooked.
                DlyCorpInfoSelectItem = SelectTemplateItem == null ? DlyCorpInfo[0] : DlyCorpInfo.Single(c => c.CorpId == SelectTemplateItem.CorpId);
                PrintersSelectedItem = (SelectTemplateItem.PrinterName);
                ComboBoxEdit.SelectedIndexChanged += ComboBoxEdit_SelectedIndexChanged;
            }
            catch (Exception ex)
            {
                LOGGER.ErrorFormat("打印菜鸟模板Init方法报错{0}", ex);
            }
        }

        /// <summary>
        /// Runs after the user picks another template and copies that template's printer and
        /// courier into the two selection properties. The same Single rule as in Init applies here,
        /// and any exception propagates out of the handler.
        /// </summary>
        void ComboBoxEdit_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (SelectTemplateItem != null)
            {
                PrintersSelectedItem = (SelectTemplateItem.PrinterName);
                DlyCorpInfoSelectItem = DlyCorpInfo.Single(d=>d.CorpId == SelectTemplateItem.CorpId);
            }
        }

        /// <summary>
        /// Asks for a name through the same dialog as Init, with the same rule that true or null
        /// continues. It then builds a template defaulting to the first listed courier, the first
        /// printer, a zero offset and a shown courier logo.
        /// </summary>
        private  void AddTemplateExecute()
        {
            AddCNTemplate template = new AddCNTemplate();
            var isClick = template.ShowDialog();
            if (!(isClick.GetValueOrDefault() || !isClick.HasValue))
            {
                return;
            }
            CNCustomerTemplate cNCustomerTemplate = new CNCustomerTemplate()
            {
                Id = Guid.NewGuid(),
                TemplateName = template.ViewModel.TemplateName,
                TemplateItem = "",
                UpdateTime = DateTime.Now,
                CheckNameList = new List<string>(),
                CorpId = DlyCorpInfo[0].CorpId,
                PrinterName = Printers == null ? null : Printers.FirstOrDefault(),//默认选择第一个打印机
                Point = new CNPoint()
                {
                    Left = 0.0m,
                    Top = 0.0m
                },
                IsShowDlyLogo = true
            };
            // Unlike in Init, the template is only added to the Customer collection and made the
            // selection; it is not passed to CNTemplateHelper.AddCustomerTemplate.
            Customer.Add(cNCustomerTemplate);
            SelectTemplateItem = cNCustomerTemplate;
        }
        /// <summary>
        /// The chosen printer and courier are kept with the selected template in the customer
        /// template file.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            // Both SelectTemplateItem and DlyCorpInfoSelectItem must be non-null here, as their
            // members are read without checks.
            SelectTemplateItem.PrinterName = PrintersSelectedItem;
            SelectTemplateItem.CorpId = DlyCorpInfoSelectItem.CorpId;
            SelectTemplateItem.UpdateTime = DateTime.Now;
            CNTemplateHelper.Save();
            // Setting DialogResult to true reports the save to the code that opened the window
            // with ShowDialog.
            win.DialogResult = true;
            win.Close();
        }
    }
}
