/*
 * Backs a print-template designer window. It loads a template XML file into a DesignerControl,
 * lets commands add, edit, delete and restyle the printable items, and writes the design back as
 * an XML file plus a database record. Page size and margins live on this view model, the back
 * picture on the control, and the items only in the control's LabelItems list, which Open fills
 * and SaveTemplate serializes. MyDesignerControl must be assigned before Init or the commands run,
 * because nearly every method dereferences it. The second constructor also starts a ten-second
 * timer that cycles the tip text.
 */
using DevExpress.Mvvm;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Xml;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Title, set by SetWindowTitle, and the save command overridden below are not declared in this
    /// class, so they come from ZenmetraViewModel.
    /// </summary>
    public class DesignerViewModel : ZenmetraViewModel
    {
        string keyword;
        /// <summary>
        /// Path of the template currently open or last saved. A null value or a missing file means
        /// the design counts as unsaved, which PrintTestExecute and SaveCommandExecute both check.
        /// </summary>
        string templateFile;

        /// <summary>
        /// Wires every command to its handler. It starts no timer, so a view model built only
        /// through this constructor never rotates tips.
        /// </summary>
        public DesignerViewModel()
        {
            this.LinktipCommand = new DelegateCommand(this.OpenTipLink);
            this.AddCommand = new DelegateCommand(this.AddCommandExecute);
            this.EditCommand = new DelegateCommand(this.EditCommandExecute);
            this.SysTemplateCommand = new DelegateCommand(this.SysTemplateCommandExecute);
            this.EditBackPicture = new DelegateCommand(this.EditBackPictureExecute);
            this.ShowBackPictureCommand = new DelegateCommand(this.ShowBackPictureExecute);
            this.ShowGridCommand = new DelegateCommand(this.ShowGridExecute);
            this.MenuItemDeleteCommand = new DelegateCommand(this.MenuItemDeleteExecute);
            this.EditPrintItemCommand = new DelegateCommand(this.EditPrintItemExecute);
            this.AddPrintItemCommand = new DelegateCommand<DesignerItemType>(this.AddPrintItemExecute);
            this.PrintTestCommand = new DelegateCommand(this.PrintTestExecute);
        }

        /// <summary>
        /// templateFile is the file Init will load. hasEdited decides the initial title and whether
        /// saving keeps the current action type. The 10000 ms interval makes the timer call
        /// ShowNextTip every ten seconds.
        /// </summary>
        public DesignerViewModel(string templateFile, bool hasEdited) : this()
        {
            this.templateFile = templateFile;
            this.hasEdited = hasEdited;
            this.timer = new System.Timers.Timer(10000);
            this.timer.Elapsed += this.OnTimerElapsed;
            this.timer.Start();
        }

        /// <summary>
        /// When false, Init titles the window with the template's file name, and SaveCommandExecute
        /// forces the action type to Add before showing the save dialog.
        /// </summary>
        bool hasEdited;

        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Row of tips currently shown. ShowNextTip increments it before reading, so the first tick
        /// shows row 1, and row 0 appears only after wrapping around.
        /// </summary>
        int i = 0;
        /// <summary>
        /// Four rows of two texts each. Column 0 is the text shown in the window, and column 1 is
        /// what OpenTipLink hands to the process launcher.
        /// </summary>
        private static readonly string[,] tips = new string[4, 2] {
                {"在需要添加自定义文本或字段的位置双击鼠标左键它会弹出【添加内置文本】或【添加表字段】框，输入文本或表字段，点击【确定】即可。" ,"已添加的自定义文本或表字段，双击会弹出【编辑内置文本】或【编辑表字段】框，点击【确定】即可修改。" },
                { "在模版示例区单击鼠标右键，在右键菜单中点击 【添加表字段】或【添加内置文本】或【添加图片】菜单，即可添加所需要的表字段、内置文本和图片。" ,"在模版示例区单击鼠标右键，选择相应的编辑菜单，修改文本内容或字段信息。" },
                { "拖动选中区域可以一次性选择多个模版项，被选中的模版项会变成蓝色选中框，此时可以单击 鼠标右键，选择右键菜单中 【删除】 菜单可以删除选中的模版项。" , "拖动选中区域可以一次性选择多个模版项，被选中的模版项会变成蓝色选中框，此时可以单击鼠标右键，选择右键菜单中【属性设置】菜单可以修改选中的模版项的字体样式与大小。" },
                {"将所有内容编辑修改完成后，可以单击【打印测试】按钮，输入一个打印运单号，并选择【快递单打印机】 就可以打印模版的效果了。" , "如果已经完成自定义模版的制作，并选用这个模版进行打印，那么已经制作好的自定义模版，要保持不要轻易修改，否则可能会出现这个模版绑定的快递公司下单无法使用的情况。"  },
            };
        /// <summary>
        /// View after Init loads a file, Add or Edit after the matching commands, and Edit after a
        /// successful save. It is passed to the save dialog.
        /// </summary>
        private ActionType actionType;
        private System.Timers.Timer timer;

        public DelegateCommand LinktipCommand { get; set; }
        public DelegateCommand AddCommand { get; set; }
        // 编辑
        public DelegateCommand EditCommand { get; set; }
        public DelegateCommand SysTemplateCommand { get; set; }
        // 编辑背景图片
        public DelegateCommand EditBackPicture { get; set; }
        public DelegateCommand ShowBackPictureCommand { get; set; }
        // 显示网格
        public DelegateCommand ShowGridCommand { get; set; }
        // 删除项目
        public DelegateCommand MenuItemDeleteCommand { get; set; }
        // 编辑打印项目
        public DelegateCommand EditPrintItemCommand { get; set; }
        // 增加可打印的项目
        public DelegateCommand<DesignerItemType> AddPrintItemCommand { get; set; }
        // 打印测试
        public DelegateCommand PrintTestCommand { get; set; }

        DesignerControl designer;

        /// <summary>
        /// 设计器页面 ，当前正在编辑的项目
        /// </summary>
        public Zenmetra.Controls.DesignerControl MyDesignerControl
        {
            get
            {
                return this.designer;
            }
            set
            {
                if (this.designer != value)
                {
                    this.designer = value;
                    // The property name comes from the resource lookup rather than a literal, so
                    // listeners receive whatever string that id resolves to.
                    this.RaisePropertyChanged(GetLocalizedString(238178));
                }
            }
        }

        string linktipText = "";
        public string LinktipText
        {
            get
            {
                return linktipText;
            }
            set
            {
                if (linktipText != value)
                {
                    linktipText = value;
                    RaisePropertyChanged("LinktipText");
                }
            }
        }

        private decimal width;
        /// <summary>
        /// Page width, read from the template's width attribute and written back with two decimals
        /// by SaveTemplate.
        /// </summary>
        public decimal Width
        {
            get
            {
                return this.width;
            }
            set
            {
                if (this.width != value)
                {
                    this.width = value;
                    this.RaisePropertyChanged("Width");
                }
            }

        }

        private decimal height;
        public decimal Height
        {
            get
            {
                return this.height;
            }
            set
            {
                if (this.height != value)
                {
                    this.height = value;
                    this.RaisePropertyChanged("Height");
                }
            }

        }

        /// <summary>
        /// LeftMargin and TopMargin travel together in the single margin attribute as left:top.
        /// </summary>
        private decimal leftMargin;
        public decimal LeftMargin
        {
            get
            {
                return this.leftMargin;
            }
            set
            {
                if (this.leftMargin != value)
                {
                    this.leftMargin = value;
                    this.RaisePropertyChanged("LeftMargin");
                }
            }
        }

        private decimal topMargin;
        public decimal TopMargin
        {
            get
            {
                return this.topMargin;
            }
            set
            {
                if (this.topMargin != value)
                {
                    this.topMargin = value;
                    this.RaisePropertyChanged("TopMargin");
                }
            }
        }
        /// <summary>
        /// 编辑按钮是否可用
        /// </summary>
        private bool editIsEnabled;
        public bool EditIsEnabled
        {
            get
            {
                return this.editIsEnabled;
            }
            set
            {
                if (this.editIsEnabled != value)
                {
                    this.editIsEnabled = value;
                    this.RaisePropertyChanged("EditIsEnabled");
                }
            }
        }

        /// <summary>
        /// 显示网格
        /// </summary>
        private bool isShowGrid;
        public bool IsShowGrid
        {
            get
            {
                return this.isShowGrid;
            }
            set
            {
                if (this.isShowGrid != value)
                {
                    this.isShowGrid = value;
                    this.RaisePropertyChanged("IsShowGrid");
                }
            }
        }

        private bool isShowBackPicture;
        public bool IsShowBackPicture
        {
            get
            {
                return this.isShowBackPicture;
            }
            set
            {
                if (this.isShowBackPicture != value)
                {
                    this.isShowBackPicture = value;
                    this.RaisePropertyChanged("IsShowBackPicture");
                }
            }
        }

        Visibility linktipVisibility = Visibility.Collapsed;
        public Visibility LinktipVisibility
        {
            get
            {
                return this.linktipVisibility;
            }
            set
            {
                if (this.linktipVisibility != value)
                {
                    this.linktipVisibility = value;
                    this.RaisePropertyChanged("LinktipVisibility");
                }
            }
        }

        Visibility tipVisibility = Visibility.Collapsed;
        public Visibility TipVisibility
        {
            get
            {
                return this.tipVisibility;
            }
            set
            {
                if (this.tipVisibility != value)
                {
                    this.tipVisibility = value;
                    this.RaisePropertyChanged("TipVisibility");
                }
            }
        }

        #region 方法
        /// <summary>
        /// Copies the control's grid and back-picture flags first, so the toggles match the control
        /// even when no template file exists. With a file present, it clears the item list before
        /// Open, because Open only appends items.
        /// </summary>
        public void Init()
        {
            this.IsShowGrid = this.MyDesignerControl.IsShowGrid;
            this.IsShowBackPicture = this.MyDesignerControl.IsShowBackPicture;

            if (string.IsNullOrEmpty(this.templateFile) || !File.Exists(this.templateFile))
            {
                return;
            }

            this.actionType = ActionType.View;
            this.MyDesignerControl.LabelItems.Clear();
            this.Open(this.templateFile);

            // An unedited session shows the template's file name in the title, e.g. D:\t\Box1.xml
            // gives 自定义模版[Box1].
            if (!this.hasEdited)
            {
                this.SetWindowTitle(string.Format("自定义模版[{0}]", Path.GetFileNameWithoutExtension(this.templateFile)));
            }
            else
            {
                this.SetWindowTitle("自定义模版设计");
            }
        }

        /// <summary>
        /// Every title gets the fixed prefix, so passing 自定义模版[Box1] yields 自定义模版 - 自定义模版[Box1].
        /// </summary>
        public void SetWindowTitle(string title)
        {
            title = "自定义模版 - " + title;
            this.Title = title;
        }

        void OpenTemplate(TemplateListItem item)
        {
            this.Open(item.TemplateFile);
        }

        /// <summary>
        /// Sets templateFile to fileName before loading, so later saves and print tests use this
        /// path even if parsing then fails. XmlDocument.Load throws on a missing or malformed file,
        /// and nothing here catches it.
        /// </summary>
        void Open(string fileName)
        {
            this.templateFile = fileName;
            XmlDocument doc = new XmlDocument();
            XmlNode root;

            doc.Load(this.templateFile);
            root = doc.DocumentElement;

            // The back picture position is parsed by KDPrintTemplate from a root attribute whose
            // name comes from the resource lookup.
            MyDesignerControl.BackPicLocation = KDPrintTemplate.ParsePoint(XmlHelper.GetString(root.Attributes[GetLocalizedString(42404)]));

            // paperSide holds the picture path relative to the data root. The Replace undoes the
            // substitution SaveTemplate applies when writing. If the result starts with the
            // replacement string, its first character is dropped before the value is combined with
            // SysConfig.DataRootPath.
            string backPicture = XmlHelper.GetString(root.Attributes["paperSide"]).Replace(GetLocalizedString(42468), GetLocalizedString(23978));
            if (backPicture.Length > 0)
            {
                if (backPicture.StartsWith(GetLocalizedString(23978)))
                {
                    backPicture = backPicture.Substring(1);
                }
                MyDesignerControl.BackPictureFile = Path.Combine(SysConfig.DataRootPath, backPicture);
            }
            // Runs even when paperSide is empty, so it then checks whatever BackPictureFile the
            // control already held. It only warns, and loading continues.
            if (!File.Exists(MyDesignerControl.BackPictureFile))
            {
                global::Dialogs.MessageBoxHelper.ShowMessage(string.Format(GetLocalizedString(281138), MyDesignerControl.BackPictureFile), GetLocalizedString(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            XmlNode node;
            // A missing or empty width or height attribute leaves the previous value in place.
            // Convert.ToDecimal parses with the current culture.
            node = root.Attributes["width"];
            if (node != null && node.Value.Length > 0)
            {
                this.Width = Convert.ToDecimal(node.Value);
            }

            node = root.Attributes["height"];
            if (node != null && node.Value.Length > 0)
            {
                this.Height = Convert.ToDecimal(node.Value);
            }

            // margin is left:top, e.g. 5.00:3.00 gives LeftMargin 5.00 and TopMargin 3.00. A value
            // without a colon leaves both margins unchanged, and parts after the second are
            // ignored.
            node = root.Attributes["margin"];
            if (node != null && node.Value.Length > 0)
            {
                string[] items = node.Value.Split(':');
                if (items.Length > 1)
                {
                    this.LeftMargin = Convert.ToDecimal(items[0]);
                    this.TopMargin = Convert.ToDecimal(items[1]);
                }
            }

            // Labels and fields are read in two separate passes, so every label lands in
            // LabelItems before every field, whatever their order in the file. Element names match
            // in any letter case.
            System.Collections.IEnumerator itor = root.ChildNodes.GetEnumerator();
            try
            {
                while (itor.MoveNext())
                {
                    node = (XmlNode)itor.Current;
                    if (node.Name.ToLower() == "label")
                    {
                        LabelItem item = new LabelItem();
                        item.Content = KDPrintTemplate.GetChildNodeValue(node, "caption");
                        item.FontFamily = KDPrintTemplate.GetChildNodeValue(node, "FontFamily");
                        // Missing style nodes fall back to size 12, spacing 0, and no bold, italic
                        // or underline. A flag is set only when its node holds exactly 1.
                        item.FontSize = XmlHelper.GetInt(node.SelectSingleNode("FontSize"), 12);
                        item.FontSpace = XmlHelper.GetInt(node.SelectSingleNode("FontSpace"), 0);
                        item.IsBold = XmlHelper.GetInt(node.SelectSingleNode("IsBold"), 0) == 1;
                        item.IsItalic = XmlHelper.GetInt(node.SelectSingleNode("IsItalic"), 0) == 1;
                        item.IsUnderLine = XmlHelper.GetInt(node.SelectSingleNode("IsUnderLine"), 0) == 1;
                        // Any value other than center or right, in any letter case, becomes left
                        // alignment.
                        string align = KDPrintTemplate.GetChildNodeValue(node, "Align").ToLower();
                        if (align == "center")
                            item.Align = TextAlign.Center;
                        else if (align == "right")
                            item.Align = TextAlign.Right;
                        else
                            item.Align = TextAlign.Left;
                        item.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(node, "rect"));
                        MyDesignerControl.LabelItems.Add(item);
                    }
                }
            }
            finally
            {
                // Disposes the enumerator, as foreach would, when it implements IDisposable.
                IDisposable disposable = itor as IDisposable;
                if (disposable != null) disposable.Dispose();
            }

            itor = root.ChildNodes.GetEnumerator();
            try
            {
                while (itor.MoveNext())
                {
                    node = (XmlNode)itor.Current;
                    if (node.Name.ToLower() == "field")
                    {
                        // A field carries a name as well as a caption. Otherwise it uses the same
                        // style defaults and alignment rules as a label and goes into the same
                        // LabelItems list.
                        FieldItem item = new FieldItem();
                        item.Name = KDPrintTemplate.GetChildNodeValue(node, "name");
                        item.Caption = KDPrintTemplate.GetChildNodeValue(node, "caption");
                        item.FontFamily = KDPrintTemplate.GetChildNodeValue(node, "FontFamily");
                        item.FontSize = XmlHelper.GetInt(node.SelectSingleNode("FontSize"), 12);
                        item.FontSpace = XmlHelper.GetInt(node.SelectSingleNode("FontSpace"), 0);
                        item.IsBold = XmlHelper.GetInt(node.SelectSingleNode("IsBold"), 0) == 1;
                        item.IsItalic = XmlHelper.GetInt(node.SelectSingleNode("IsItalic"), 0) == 1;
                        item.IsUnderLine = XmlHelper.GetInt(node.SelectSingleNode("IsUnderLine"), 0) == 1;
                        string align = KDPrintTemplate.GetChildNodeValue(node, "Align").ToLower();
                        if (align == "center")
                            item.Align = TextAlign.Center;
                        else if (align == "right")
                            item.Align = TextAlign.Right;
                        else
                            item.Align = TextAlign.Left;
                        item.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(node, "rect"));
                        MyDesignerControl.LabelItems.Add(item);
                    }
                }
            }
            finally
            {
                IDisposable disposable = itor as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            // Repaints once after both passes rather than once per item.
            MyDesignerControl.Invalidate();
        }


        /// <summary>
        /// Runs every ten seconds, driven by the timer started in the second constructor.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            ShowNextTip();
        }

        /// <summary>
        /// Wraps i back to 0 after the last row, e.g. 3 increments to 4, which equals the four
        /// rows, so i becomes 0. A non-empty column 1 shows the link-style tip and hides the plain
        /// one; an empty column 1 does the reverse.
        /// </summary>
        private void ShowNextTip()
        {
            i++;
            if (i >= tips.GetLength(0))
            {
                i = 0;
            }
            this.LinktipText = tips[i, 0];
            if (!string.IsNullOrEmpty(tips[i, 1]))
            {
                this.TipVisibility = Visibility.Collapsed;
                this.LinktipVisibility = Visibility.Visible;
            }
            else
            {
                this.TipVisibility = Visibility.Visible;
                this.LinktipVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Passes column 1 of the current row to the shell launcher. Before the first timer tick, i
        /// is 0, so row 0 is used.
        /// </summary>
        private void OpenTipLink()
        {
            global::App.ProcessLauncher.ShellLauncher.TryStartProcess(tips[i, 1]);
        }

        /// <summary>
        /// Does nothing when the dialog is cancelled. After OK, the canvas is cleared. An existing
        /// selected template is loaded as a starting point; otherwise the back picture and
        /// templateFile are reset, so the design counts as unsaved.
        /// </summary>
        private void AddCommandExecute()
        {
            var editWindow = new AddDlyTemplate(ActionType.Add, false);
            if (editWindow.ShowDialog() != true)
            {
                return;
            }
            this.designer.LabelItems.Clear();
            TemplateListItem item = editWindow.ViewModel.SelectedTemplate;
            bool exist = item != null && File.Exists(item.TemplateFile);
            if (exist)
            {
                this.OpenTemplate(item);
            }
            else
            {
                designer.BackPictureFile = null;
                this.designer.Invalidate();
                this.templateFile = null;
            }
            this.actionType = ActionType.Add;
            SetWindowTitle("自定义模版设计");
        }

        /// <summary>
        /// Acts only on OK. It clears the items before loading because Open appends. The title uses
        /// the template name from the dialog rather than the file name.
        /// </summary>
        private void EditCommandExecute()
        {
            var editWindow = new Zenmetra.Views.AddDlyTemplate(ActionType.Edit, false);
            if (editWindow.ShowDialog() == true)
            {
                this.designer.LabelItems.Clear();
                TemplateListItem item = editWindow.ViewModel.SelectedTemplate;
                OpenTemplate(item);
                this.actionType = ActionType.Edit;
                this.SetWindowTitle(string.Format("自定义模版[{0}]", item.TemplateName));
            }
        }

        /// <summary>
        /// 系统默认模版
        /// </summary>
        private void SysTemplateCommandExecute()
        {
            // Opened with Show rather than ShowDialog, so the designer stays usable while the
            // window is open.
            var w = new SysTemplate();
            w.Show();
        }

        /// <summary>
        /// Only changes the control's back picture path; SaveTemplate copies the file into the data
        /// folder later. Cancelling keeps the current picture.
        /// </summary>
        private void EditBackPictureExecute()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Path.Combine(SysConfig.DataRootPath, GetLocalizedString(277218));
            openFileDialog.Filter = "图片(jpg/bmp)|*.jpg;*.bmp";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == true)
            {
                this.MyDesignerControl.BackPictureFile = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Pushes the view model's flag to the control. Elsewhere the two are synced only from the
        /// control, in Init.
        /// </summary>
        void ShowBackPictureExecute()
        {
            this.MyDesignerControl.IsShowBackPicture = this.IsShowBackPicture;
        }

        /// <summary>
        /// Reads the backing field, which holds the same value as IsShowGrid.
        /// </summary>
        void ShowGridExecute()
        {
            this.MyDesignerControl.IsShowGrid = this.isShowGrid;
        }

        /// <summary>
        /// Which items are removed and any repaint are left to the control.
        /// </summary>
        void MenuItemDeleteExecute()
        {
            this.MyDesignerControl.DeleteSelectedItems();
        }

        /// <summary>
        /// Hands the control's current selection to the settings window, which works on those
        /// items. The canvas is repainted only on OK.
        /// </summary>
        void EditPrintItemExecute()
        {
            var settingWindow = new FieldLabelItemSetting(designer.SelectedItems, false);
            if (settingWindow.ShowDialog() == true)
            {
                this.designer.Invalidate();
            }
        }

        /// <summary>
        /// Field opens the field picker and appends every item it returns; Label appends a
        /// placeholder; any other type returns without touching the canvas. haveItem keeps a
        /// cancelled picker from triggering a repaint.
        /// </summary>
        void AddPrintItemExecute(DesignerItemType type)
        {
            PrintItems f;
            bool haveItem = false;
            switch (type)
            {
                case DesignerItemType.Field:
                    f = new PrintItems(false);
                    if (f.ShowDialog() == true)
                    {
                        MyDesignerControl.LabelItems.AddRange(f.ViewModel.LabelItems);
                        haveItem = true;
                    }
                    break;
                case DesignerItemType.Label:
                    AddLabelItem();
                    haveItem = true;
                    break;
                default:
                    return;
            }

            if (haveItem == false)
            {
                return;
            }
            MyDesignerControl.Invalidate();
        }

        /// <summary>
        /// New labels start at the top-left corner (0, 0) with the placeholder text 内容, to be moved
        /// and edited afterwards.
        /// </summary>
        void AddLabelItem()
        {
            LabelItem item = new LabelItem { X = 0, Y = 0, Content = "内容" };
            MyDesignerControl.LabelItems.Add(item);
        }

        /// <summary>
        /// Test printing needs a saved file, because the print window gets only its name, e.g.
        /// D:\t\Box1.xml becomes DlyFrom Box1.
        /// </summary>
        void PrintTestExecute()
        {
            if (!string.IsNullOrEmpty(this.templateFile) && File.Exists(this.templateFile))
            {
                var printTest = new Views.PrintTest();

                printTest.ViewModel.DlyFrom = Path.GetFileNameWithoutExtension(this.templateFile);
                printTest.Show();
            }
            else
            {
                // 提示请保存
                global::Dialogs.MessageBoxHelper.ShowMessage("请先点击保存按钮保存打印模版之后再测试打印！");
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="win"></param>
        protected override void SaveCommandExecute(System.Windows.Window win)
        {
            // Stops with a notice when there are no items, so an empty design never reaches the
            // dialog, the database or the file.
            if (this.MyDesignerControl.LabelItems == null || this.MyDesignerControl.LabelItems.Count == 0)
            {
                global::Dialogs.MessageBoxHelper.ShowMessage("没有任何设计内容，无需保存。", GetLocalizedString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string title = "";
            string dlyCorpName = "";
            bool isNew = false;
            Zenmetra.BLL.UserDlyForms rule = new Zenmetra.BLL.UserDlyForms();
            Zenmetra.Views.SaveDlyTemplate dialog = null;
            Zenmetra.Models.UserDlyFormsInfo formInfo = null;

            // An unedited session always saves as Add, whatever the commands set earlier.
            if (!this.hasEdited)
            {
                this.actionType = ActionType.Add;
            }

            // For an existing file, the file name is the form name used to find the database
            // record. A found record pre-fills the dialog with its carrier id, match keyword and
            // printer.
            if (!string.IsNullOrEmpty(this.templateFile) && File.Exists(this.templateFile))
            {
                title = Path.GetFileNameWithoutExtension(this.templateFile);

                formInfo = rule.GetUserKDFormInfo(title);

                if (formInfo != null)
                {
                    dialog = new Zenmetra.Views.SaveDlyTemplate(this.actionType, formInfo.DlyCorpId.ToString(), title);
                    dialog.ViewModel.InputMatchKeyword = formInfo.MatchKeyword;
                    dialog.ViewModel.PrintersSelectedItem = formInfo.PrinterName;
                }
                else
                {
                    // Without a record, the carrier is guessed from the start of the title, among
                    // carriers with a non-empty TBCode. The prefix length is 2, raised to 3 or 4
                    // when the title matches the two resource patterns; the second test wins when
                    // both match. E.g. a title ABCDE matching neither gives AB, and a
                    // one-character title gives itself. The prefix is used as a regular-expression
                    // pattern against each carrier name, and the first match wins.
                    Zenmetra.BLL.DlyCorp dlyCorp = new Zenmetra.BLL.DlyCorp();
                    IEnumerable<DlyCorpInfo> corps = dlyCorp.GetAll().Where(a => a.TBCode != "");
                    int length = 2;
                    if (Regex.IsMatch(title, GetLocalizedString(281232)))
                    {
                        length = 3;
                    }
                    if (Regex.IsMatch(title, GetLocalizedString(281246)))
                    {
                        length = 4;
                    }
                    string name = title.Substring(0, Math.Min(length, title.Length));
                    DlyCorpInfo corp = corps.Where(a => Regex.IsMatch(a.Name, name)).FirstOrDefault();
                    if (corp != null)
                    {
                        dialog = new Zenmetra.Views.SaveDlyTemplate(this.actionType, corp.CorpId.ToString(), title);
                    }
                    else
                    {
                        dialog = new Zenmetra.Views.SaveDlyTemplate(this.actionType, title);
                    }
                }
            }

            // With no existing file, the dialog opens with an empty default title.
            if (dialog == null)
            {
                dialog = new Zenmetra.Views.SaveDlyTemplate(this.actionType, "");
            }

            bool? result = dialog.ShowDialog();
            if (result != true)
            {
                return;
            }

            // The record is looked up again by the name entered in the dialog. Renaming to another
            // existing form updates that form's record, and a fresh name inserts a new one.
            title = dialog.ViewModel.InputTemplateName;
            dlyCorpName = dialog.ViewModel.DlyCorpBinding.DlyCorpSelectedItem.Name;
            formInfo = rule.GetUserKDFormInfo(title);

            if (formInfo == null)
            {
                formInfo = new UserDlyFormsInfo();
                isNew = true;
            }
            formInfo.FormName = title;
            formInfo.DlyCorpId = Convert.ToInt32(dialog.ViewModel.DlyCorpBinding.InputDlyCorpId);
            formInfo.PrinterName = dialog.ViewModel.PrintersSelectedItem;
            formInfo.MatchKeyword = dialog.ViewModel.InputMatchKeyword;
            // DeleteStatus is reset to 0 on every save, including updates of an existing record.
            formInfo.DeleteStatus = 0;
            // The database record is written before the XML file, so an exception in SaveTemplate
            // leaves the record in place.
            if (isNew)
            {
                rule.Insert(formInfo);
            }
            else
            {
                rule.Update(formInfo);
            }
            this.SaveTemplate(title, dlyCorpName, isNew);
        }

        /// <summary>
        /// Rebuilds the whole file from scratch instead of editing the loaded one: root attributes,
        /// then one child node per item, then the back picture copy and the write. templateFile is
        /// repointed to TemplateFilePath plus the name and a resource suffix, so a renamed template
        /// goes to a new file and the old one stays on disk.
        /// </summary>
        void SaveTemplate(string templateName, string dlyCorpName, bool isNew)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.CreateElement("PrintTemplate");
            doc.AppendChild(root);

            XmlNode attribute;

            // These fixed-value root attributes take their names and values from the resource
            // lookup.
            attribute = doc.CreateNode(XmlNodeType.Attribute, GetLocalizedString(42366), null);
            attribute.Value = "0";
            root.Attributes.SetNamedItem(attribute);

            attribute = doc.CreateNode(XmlNodeType.Attribute, GetLocalizedString(42378), null);
            attribute.Value = dlyCorpName;
            root.Attributes.SetNamedItem(attribute);

            attribute = doc.CreateNode(XmlNodeType.Attribute, GetLocalizedString(276928), null);
            attribute.Value = GetLocalizedString(19572);
            root.Attributes.SetNamedItem(attribute);

            attribute = doc.CreateNode(XmlNodeType.Attribute, GetLocalizedString(42404), null);
            attribute.Value = GetLocalizedString(42430);
            root.Attributes.SetNamedItem(attribute);

            // paperSide is empty without a back picture. Otherwise it is a resource prefix plus
            // the picture's file name, with the substitution that Open reverses on load. Only the
            // file name is kept, so the picture must sit in the data folder, and the copy below
            // puts it there.
            string paperSide = string.IsNullOrEmpty(MyDesignerControl.BackPictureFile) ? "" : GetLocalizedString(281262) + Path.GetFileName(MyDesignerControl.BackPictureFile);
            attribute = doc.CreateNode(XmlNodeType.Attribute, "paperSide", null);
            attribute.Value = paperSide.Replace(GetLocalizedString(23978), GetLocalizedString(42468));
            root.Attributes.SetNamedItem(attribute);

            attribute = doc.CreateNode(XmlNodeType.Attribute, "width", null);
            // Two-decimal formatting, e.g. 100 becomes 100.00, and margins 2.5 and 1 become
            // 2.50:1.00, which Open splits on the colon.
            attribute.Value = this.Width.ToString("0.00");
            root.Attributes.SetNamedItem(attribute);

            attribute = doc.CreateNode(XmlNodeType.Attribute, "height", null);
            attribute.Value = this.Height.ToString("0.00");
            root.Attributes.SetNamedItem(attribute);

            attribute = doc.CreateNode(XmlNodeType.Attribute, "margin", null);
            attribute.Value = this.LeftMargin.ToString("0.00") + ":" + this.TopMargin.ToString("0.00");
            root.Attributes.SetNamedItem(attribute);

            // Items are written in their current list order. Open regroups them with labels first
            // when reloading.
            foreach (PrintItem item in MyDesignerControl.LabelItems)
            {
                root.AppendChild(global::DesignerXml.DesignerItemRenderer.BuildItemContentNode(item, doc));
            }

            string bgPictureFile;
            this.templateFile = Path.Combine(SysConfig.TemplateFilePath, templateName + GetLocalizedString(42100));
            // Both branches copy the picture into the data folder under its own file name. Their
            // conditions agree because paperSide is empty exactly when BackPictureFile is. A
            // missing source only warns and the save continues. A file of the same name already at
            // the destination is kept rather than replaced.
            if (!isNew)
            {
                if (!string.IsNullOrEmpty(paperSide))
                {
                    bgPictureFile = Path.Combine(SysConfig.DataRootPath, GetLocalizedString(281278) + Path.GetFileName(MyDesignerControl.BackPictureFile));
                    if (!File.Exists(MyDesignerControl.BackPictureFile))
                    {
                        global::Dialogs.MessageBoxHelper.ShowMessage(string.Format(GetLocalizedString(281138), MyDesignerControl.BackPictureFile), GetLocalizedString(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (!File.Exists(bgPictureFile))
                    {
                        File.Copy(MyDesignerControl.BackPictureFile, bgPictureFile, true);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(MyDesignerControl.BackPictureFile))
                {
                    bgPictureFile = Path.Combine(SysConfig.DataRootPath, GetLocalizedString(281278) + Path.GetFileName(MyDesignerControl.BackPictureFile));
                    if (!File.Exists(MyDesignerControl.BackPictureFile))
                    {
                        global::Dialogs.MessageBoxHelper.ShowMessage(string.Format(GetLocalizedString(281138), MyDesignerControl.BackPictureFile), GetLocalizedString(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (!File.Exists(bgPictureFile))
                    {
                        File.Copy(MyDesignerControl.BackPictureFile, bgPictureFile, true);
                    }
                }
            }

            // With PreserveWhitespace true, XmlDocument.Save writes the nodes without adding
            // indentation.
            doc.PreserveWhitespace = true;

            doc.Save(this.templateFile);

            global::Dialogs.MessageBoxHelper.ShowMessage(GetLocalizedString(24080), GetLocalizedString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            SetWindowTitle(string.Format("自定义模版[{0}]", templateName));
            // Later saves from this window keep Edit, unless hasEdited is false, in which case
            // SaveCommandExecute switches back to Add.
            this.actionType = ActionType.Edit;
        }

        /// <summary>
        /// Returns the resource string for a numeric id. Here such ids supply attribute names,
        /// messages, paths and file-name parts.
        /// </summary>
        private static string GetLocalizedString(int id)
        {
            return global::Resources2.ResourceLookup.GetString2(id);
        }
        #endregion
    }
}
