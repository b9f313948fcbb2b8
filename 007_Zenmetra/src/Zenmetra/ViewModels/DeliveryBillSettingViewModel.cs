/*
 * Backs a WPF settings screen for delivery bills with bindable state. It holds string lists for
 * combo boxes, CheckBoxData collections for groups of printable fields, plain text fields and ten
 * DevExpress commands. The constructor fills a shop picker from the saved shop collection. It then
 * binds every command to a handler method on this class, so the commands exist before any view
 * binds to them. Each notifying property setter writes its backing field and raises
 * PropertyChanged only when the new value differs from the stored one. Fields with no property of
 * their own start at the language defaults (false, 0, null) and are read or written only by this
 * class's methods.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors;
using log4net;
using Zenmetra.Controls;
using Zenmetra.ViewModels.Models;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 系统设置中使用的 VM
    /// </summary>
    public partial class DeliveryBillSettingViewModel : ZenmetraViewModel
    {
        #region 字段
        private string shopTitle;

        /// <summary>
        /// Static, so every instance shares one logger. Its name is the declaring type's full name,
        /// taken through reflection at type initialisation rather than from a literal.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// These business-layer objects are created eagerly, once per view model instance. Each new
        /// settings screen therefore gets its own set, and nothing is shared between instances.
        /// </summary>
        private Zenmetra.BLL.AppConfig bll = new Zenmetra.BLL.AppConfig();
        private Zenmetra.BLL.ShippingSetting shippingSetting = new Zenmetra.BLL.ShippingSetting();
        private Zenmetra.BLL.DeliveryBillSetting deliveryBillSetting = new Zenmetra.BLL.DeliveryBillSetting();

        /// <summary>
        /// Starts as an empty list rather than null. Code that iterates it before any configuration
        /// is loaded sees zero items and does not throw.
        /// </summary>
        private List<Zenmetra.Models.AppConfigInfo> appConfigList = new List<Zenmetra.Models.AppConfigInfo>();

        /// <summary>
        /// Both info objects start as fresh instances, not null. Their members can be read or
        /// assigned before any stored settings are loaded.
        /// </summary>
        private Zenmetra.Models.ShippingSettingInfo shippingSettingInfo = new Zenmetra.Models.ShippingSettingInfo();
        private Zenmetra.Models.DeliveryBillSettingInfo deliveryBillSettingInfo = new Zenmetra.Models.DeliveryBillSettingInfo();

        /// <summary>
        /// With no initialiser these start as the type defaults. The bools are false, the ints are
        /// 0 and the strings are null.
        /// </summary>
        private bool isPrintEnabled;
        private int pageIndex;
        private int pageSize;
        private int perPageSelectIndex;
        private bool invoiceTitleEnabled;
        private bool isSaving;
        /// <summary>
        /// default(Visibility) is Visibility.Visible, the enum's zero value. Until a method assigns
        /// them, both of these visibility fields mean visible, not collapsed.
        /// </summary>
        private Visibility perPageVisibility;
        private string pageSizeText;
        private Visibility memoVisibility;
        private int multiJointIndex;
        private bool isCloudEnabled;
        private bool isPopupOpen;
        private string position;

        /// <summary>
        /// ListBox控件
        /// </summary>
        private ListBoxEdit listBoxPaperType;

        /// <summary>
        /// The printer name and both selected items start as null, and copyCount starts at 0. Any
        /// code that prints or builds text from them needs a value assigned first.
        /// </summary>
        private string printerName;
        private string buyerMsgTypeSelectItem;
        private string contentSizeSelectItem;
        private int copyCount;

        /// <summary>
        /// These TextBlock references are null until something assigns them. Dereferencing them
        /// earlier throws NullReferenceException.
        /// </summary>
        private TextBlock firstPaperTypeText;
        private TextBlock secondPaperTypeText;
        #endregion

        /// <summary>
        /// Only the shop binding and the ten commands are set here. The list, collection and text
        /// properties stay null until they are assigned, so a view binding to them sees nothing at
        /// first.
        /// </summary>
        public DeliveryBillSettingViewModel()
        {
            // The ObservableCollection constructor copies the loaded list's items into a new
            // collection. Changes made to the source list later do not show in ShopList. The load
            // runs on the calling thread when the view model is built.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo>(LoginSupport.ShopLoader.LoadShopCollection().List) };
            // None of these commands is given a canExecute delegate, so DevExpress treats each one
            // as always executable. Controls bound to them are never disabled by the command.
            ShopChangedCommand = new DelegateCommand(SubmitShopBinding);
            // The name and the handler differ here. CopyDlySettingCommand runs ToggleShopPopup,
            // and that method is what changes when this command's behaviour needs to change.
            CopyDlySettingCommand = new DelegateCommand(ToggleShopPopup);
            // The generic commands receive the view's CommandParameter typed as SelectShopControl
            // or CheckEdit. The XAML must pass a control of that type as the parameter.
            ShoplistItemDoubleClickCommand = new DelegateCommand<SelectShopControl>(SelectShopChange);
            CloseShopPopupCommand = new DelegateCommand(closeShopPopup);
            SaveShopPopupCommand = new DelegateCommand<SelectShopControl>(ConfirmShopSelection);
            // Paper type changes run UpdatePageSizeVisibility, and print type changes run
            // UpdateEnabledStates. Each selector in the view drives exactly one of these handlers.
            PaperTypeChangedCommand = new DelegateCommand(UpdatePageSizeVisibility);
            PrintTypeChangedCommand = new DelegateCommand(UpdateEnabledStates);
            ProductItemCheckedCommand = new DelegateCommand<CheckEdit>(UpdateCheckEditState);
            // Save runs SaveDeliveryBillSettings, while the command named for restoring runs
            // SubmitDeliveryBillSettings. These are two separate handlers.
            CloudSaveCommand = new DelegateCommand(SaveDeliveryBillSettings);
            CloudReductionCommand = new DelegateCommand(SubmitDeliveryBillSettings);
        }

        #region 属性

        private ShoplistBindingViewModel shoplistBinding;

        /// <summary>
        /// 选择店铺的选择框和页面快捷绑定
        /// </summary>
        public ShoplistBindingViewModel ShoplistBinding
        {
            get { return shoplistBinding; }
            set
            {
                // This is a reference comparison. Assigning the same instance again raises
                // nothing, and changes inside that instance do not pass through this setter.
                if (shoplistBinding != value)
                {
                    shoplistBinding = value;
                    // The string must match the property name exactly. If the property is renamed
                    // and this literal is not, bound controls stop refreshing.
                    RaisePropertyChanged("ShoplistBinding");
                }
            }
        }




        /// <summary>
        /// 送货单的纸张类型
        /// </summary>
        private ObservableCollection<string> paperTypeList;
        public ObservableCollection<string> PaperTypeList
        {
            get { return paperTypeList; }
            set
            {
                // Only replacing the whole collection raises PropertyChanged. Adding or removing
                // items is reported by the ObservableCollection's own CollectionChanged event,
                // which item controls already follow.
                if (paperTypeList != value)
                {
                    paperTypeList = value;
                    RaisePropertyChanged("PaperTypeList");
                }
            }
        }



        /// <summary>
        /// 快递单的纸张类型CBB
        /// </summary>
        private ObservableCollection<string> multiJointList;
        /// <summary>
        /// Like the other list properties, this one starts null. A combo box bound to it shows no
        /// items until a collection is assigned.
        /// </summary>
        public ObservableCollection<string> MultiJointList
        {
            get { return multiJointList; }
            set
            {
                if (multiJointList != value)
                {
                    multiJointList = value;
                    RaisePropertyChanged("MultiJointList");
                }
            }
        }

        /// <summary>
        /// 商品信息的链接字体大小
        /// </summary>
        private ObservableCollection<string> titleSizeList;
        public ObservableCollection<string> TitleSizeList
        {
            get { return titleSizeList; }
            set
            {
                if (titleSizeList != value)
                {
                    titleSizeList = value;
                    RaisePropertyChanged("TitleSizeList");
                }
            }
        }

        /// <summary>
        /// 买家留言的字体大小
        /// </summary>
        private ObservableCollection<string> buyerMsgTypeList;
        public ObservableCollection<string> BuyerMsgTypeList
        {
            get { return buyerMsgTypeList; }
            set
            {
                if (buyerMsgTypeList != value)
                {
                    buyerMsgTypeList = value;
                    RaisePropertyChanged("BuyerMsgTypeList");
                }
            }
        }

        /// <summary>
        /// 商品信息的明细链接字体大小 
        /// </summary>
        private ObservableCollection<string> contentSizeList;
        public ObservableCollection<string> ContentSizeList
        {
            get { return contentSizeList; }
            set
            {
                if (contentSizeList != value)
                {
                    contentSizeList = value;
                    RaisePropertyChanged("ContentSizeList");
                }
            }
        }

        /// <summary>
        /// 交易信息
        /// </summary>
        private ObservableCollection<CheckBoxData> tradeInfo;
        /// <summary>
        /// These CheckBoxData groups follow the same rules. Assigning a new collection tells the
        /// view to rebind, while toggling a check inside the collection is handled by the items
        /// themselves.
        /// </summary>
        public ObservableCollection<CheckBoxData> TradeInfo
        {
            get { return tradeInfo; }
            set
            {
                if (tradeInfo != value)
                {
                    tradeInfo = value;
                    RaisePropertyChanged("TradeInfo");
                }
            }
        }

        /// <summary>
        /// 收件方信息
        /// </summary>
        private ObservableCollection<CheckBoxData> recInfo;
        public ObservableCollection<CheckBoxData> RecInfo
        {
            get { return recInfo; }
            set
            {
                if (recInfo != value)
                {
                    recInfo = value;
                    RaisePropertyChanged("RecInfo");
                }
            }
        }

        /// <summary>
        /// 发件方信息
        /// </summary>
        private ObservableCollection<CheckBoxData> sendInfo;
        public ObservableCollection<CheckBoxData> SendInfo
        {
            get { return sendInfo; }
            set
            {
                if (sendInfo != value)
                {
                    sendInfo = value;
                    RaisePropertyChanged("SendInfo");
                }
            }
        }

        /// <summary>
        /// 商品信息 5
        /// </summary>
        private ObservableCollection<CheckBoxData> productInfo;
        public ObservableCollection<CheckBoxData> ProductInfo
        {
            get { return productInfo; }
            set
            {
                if (productInfo != value)
                {
                    productInfo = value;
                    RaisePropertyChanged("ProductInfo");
                }
            }
        }

        /// <summary>
        /// 配送信息 7
        /// </summary>
        private ObservableCollection<CheckBoxData> shopsInfo;
        public ObservableCollection<CheckBoxData> ShopsInfo
        {
            get { return shopsInfo; }
            set
            {
                if (shopsInfo != value)
                {
                    shopsInfo = value;
                    RaisePropertyChanged("ShopsInfo");
                }
            }
        }

        /// <summary>
        /// 其他信息 8
        /// </summary>
        private ObservableCollection<CheckBoxData> otherInfo;
        public ObservableCollection<CheckBoxData> OtherInfo
        {
            get { return otherInfo; }
            set
            {
                if (otherInfo != value)
                {
                    otherInfo = value;
                    RaisePropertyChanged("OtherInfo");
                }
            }
        }

        /// <summary>
        /// 发票抬头
        /// </summary>
        private string invoiceTitle;
        public string InvoiceTitle
        {
            get { return invoiceTitle; }
            set
            {
                // String != compares by value. Assigning an equal string, such as the same title
                // typed again, raises no notification. Changing from null to an empty string does
                // notify, because null and "" are not equal.
                if (invoiceTitle != value)
                {
                    invoiceTitle = value;
                    RaisePropertyChanged("InvoiceTitle");
                }
            }
        }

        /// <summary>
        /// 备注说明
        /// </summary>
        private string memo;
        public string Memo
        {
            get { return memo; }
            set
            {
                if (memo != value)
                {
                    memo = value;
                    RaisePropertyChanged("Memo");
                }
            }
        }

        /// <summary>
        /// 第一个区域
        /// </summary>
        private string first;
        /// <summary>
        /// First, Second, Third and Four are independent string slots with the same
        /// equality-checked setter. Nothing in these setters links one slot to another.
        /// </summary>
        public string First
        {
            get { return first; }
            set
            {
                if (first != value)
                {
                    first = value;
                    RaisePropertyChanged("First");
                }
            }
        }

        /// <summary>
        /// 第二个区域
        /// </summary>
        private string second;
        public string Second
        {
            get { return second; }
            set
            {
                if (second != value)
                {
                    second = value;
                    RaisePropertyChanged("Second");
                }
            }
        }

        /// <summary>
        /// 第三个区域
        /// </summary>
        private string third;
        public string Third
        {
            get { return third; }
            set
            {
                if (third != value)
                {
                    third = value;
                    RaisePropertyChanged("Third");
                }
            }
        }

        /// <summary>
        /// 第四个区域
        /// </summary>
        private string four;
        public string Four
        {
            get { return four; }
            set
            {
                if (four != value)
                {
                    four = value;
                    RaisePropertyChanged("Four");
                }
            }
        }

        #endregion //属性
        #region 命令
        /// <summary>
        /// Command properties have plain setters with no PropertyChanged. A command replaced after
        /// the view has bound will not reach the view, so they are all assigned in the constructor.
        /// </summary>
        private DelegateCommand shopChangedCommand;
        /// <summary>
        ///  更改选择的店铺的命令
        /// </summary>
        public DelegateCommand ShopChangedCommand
        {
            get { return shopChangedCommand; }
            set { shopChangedCommand = value; }
        }


        private DelegateCommand copyDlySettingCommand;
        /// <summary>
        /// 复用配送单配置的命令
        /// </summary>
        public DelegateCommand CopyDlySettingCommand
        {
            get { return copyDlySettingCommand; }
            set { copyDlySettingCommand = value; }
        }

        /// <summary>
        /// The double-click and save commands both take the SelectShopControl as their parameter.
        /// Their handlers can then read the picker's current selection directly.
        /// </summary>
        private DelegateCommand<SelectShopControl> shoplistItemDoubleClickCommand;
        /// <summary>
        /// 选择店铺双击操作
        /// </summary>
        public DelegateCommand<SelectShopControl> ShoplistItemDoubleClickCommand
        {
            get { return shoplistItemDoubleClickCommand; }
            set { shoplistItemDoubleClickCommand = value; }
        }

        private DelegateCommand closeShopPopupCommand;
        /// <summary>
        /// 关闭选择店铺界面
        /// </summary>
        public DelegateCommand CloseShopPopupCommand
        {
            get { return closeShopPopupCommand; }
            set { closeShopPopupCommand = value; }
        }

        private DelegateCommand<SelectShopControl> saveShopPopupCommand;
        /// <summary>
        /// 保存选择店铺界面
        /// </summary>
        public DelegateCommand<SelectShopControl> SaveShopPopupCommand
        {
            get { return saveShopPopupCommand; }
            set { saveShopPopupCommand = value; }
        }

        /// <summary>
        /// This command is bound to UpdatePageSizeVisibility in the constructor. Whatever it
        /// changes is decided there, not in this property.
        /// </summary>
        private DelegateCommand paperTypeChangedCommand;
        /// <summary>
        /// 纸张类型更改的时候触发的命令 20150715 修改命名为打印类型
        /// </summary>
        public DelegateCommand PaperTypeChangedCommand
        {
            get { return paperTypeChangedCommand; }
            set { paperTypeChangedCommand = value; }
        }

        private DelegateCommand printTypeChangedCommand;
        /// <summary>
        /// 打印内容更改的时候触发的命令 for快递单
        /// </summary>
        public DelegateCommand PrintTypeChangedCommand
        {
            get { return printTypeChangedCommand; }
            set { printTypeChangedCommand = value; }
        }

        /// <summary>
        /// Bound to UpdateCheckEditState. The CheckEdit that was toggled arrives as the parameter,
        /// so one command serves every checkbox in the content groups.
        /// </summary>
        private DelegateCommand<CheckEdit> productItemCheckedCommand;
        /// <summary>
        /// 快递内容勾选取消的时候触发的命令
        /// </summary>
        public DelegateCommand<CheckEdit> ProductItemCheckedCommand
        {
            get { return productItemCheckedCommand; }
            set { productItemCheckedCommand = value; }
        }

        /// <summary>
        /// Bound to SaveDeliveryBillSettings. Like the other commands it has no canExecute check,
        /// so clicking it again while isSaving is true is not blocked at the command level.
        /// </summary>
        private DelegateCommand cloudSaveCommand;
        /// <summary>
        /// 云打印全部保存
        /// </summary>
        public DelegateCommand CloudSaveCommand
        {
            get { return cloudSaveCommand; }
            set { cloudSaveCommand = value; }
        }

        /// <summary>
        /// Bound to SubmitDeliveryBillSettings, a different handler from the one the save command
        /// uses.
        /// </summary>
        private DelegateCommand cloudReductionCommand;
        /// <summary>
        /// 云打印全部还原
        /// </summary>
        public DelegateCommand CloudReductionCommand
        {
            get { return cloudReductionCommand; }
            set { cloudReductionCommand = value; }
        }
        #endregion
    }
}
