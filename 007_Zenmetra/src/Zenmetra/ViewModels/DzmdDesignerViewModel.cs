/*
 * Runs the label template designer window. The constructor wires the commands and the web socket
 * events. Init, and later the Add and Edit dialogs, read a template XML file into
 * MyDesignerControl.LabelItems, taking page size and margins from root attributes and one print
 * item from each child element. The add commands then append default items, and EditPrintItem
 * opens a settings dialog for the current selection. Saving writes a user form record through
 * UserDlyForms and may send the printer size over the web socket. It then copies image files,
 * writes a layout XML named by the record id, and writes the template XML that LoadTemplateFile
 * reads back. The shared state is _templateFile, _actionType and message, and MyDesignerControl
 * must be set before Init or any command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenmetra.BLL;
using DevExpress.Mvvm;
using Zenmetra.Controller.PrintController;
using Zenmetra.Controls;
using Zenmetra.Utility;
using Zenmetra.Models;
using System.Xml;
using System.Windows;
using Zenmetra.Views;
using System.IO;
using System.Reflection;
using log4net;
using Microsoft.Win32;
using CaptionedPrintItem = Designer.Printing.CaptionedPrintItem;
using DashedBorderShape = PrintItemShapes.DashedBorderShape;
using DesignerItemRenderer = DesignerXml.DesignerItemRenderer;
using DeviceCapsReader = MetricsHost.DeviceCapsReader;
using ImageItem = Printing.Pictures.ImageItem;
using Initializer = Startup.Initializer;
using LineItem = Printing.Lines.LineItem;
using MessageBoxHelper = Dialogs.MessageBoxHelper;
using ResizableBarcodeItem = Barcodes.ResizableBarcodeItem;
using ResizeHandles = PrintItemResizing.ResizeHandles;
using ResourceLookup = Resources2.ResourceLookup;
using StyledBorderItem = Printing.Shapes.StyledBorderItem;
using UnitConverter = Units.UnitConverter;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 打印电子面单设计器页面逻辑类
    /// </summary>
    public class DzmdDesignerViewModel : ZenmetraViewModel
    {
        private string _fileName;
        /// <summary>
        /// Screen DPI read once in the constructor; UpdateRangeLine uses it to turn Width and
        /// Height into control coordinates.
        /// </summary>
        private float _scale;
        /// <summary>
        /// Path of the current template file. It comes from the constructor and is replaced by
        /// LoadTemplateFile even when that file is missing. AddTemplate sets it to null when no
        /// existing template is chosen, and SaveTemplateFile moves it under
        /// SysConfig.TemplateFilePath.
        /// </summary>
        private string _templateFile;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Data access for user form records, keyed by form name in Init and in SaveCommandExecute.
        /// </summary>
        UserDlyForms userDly = new UserDlyForms();
        /// <summary>
        /// View after Init loads a file, Add or Edit after those commands, and Edit after any save;
        /// it is passed to the save dialog.
        /// </summary>
        private ActionType _actionType;
        private System.Timers.Timer _timer;
        private static object _registryValue;
        /// <summary>
        /// Root for layout and picture files, chosen once by the static constructor.
        /// </summary>
        private static string _dataPath;
        private DesignerControl _myDesignerControl;
        /// <summary>
        /// Label size and margins in template units. LoadTemplateFile reads them, SaveTemplateFile
        /// writes them back, and they are sent with the printer settings.
        /// </summary>
        private decimal _width;
        private decimal _height;
        private decimal _leftMargin;
        private decimal _topMargin;
        private bool _editIsEnabled;
        private bool _isShowGrid;
        private bool _isShowBottomLogo;
        private bool _isShowTopLogo;
        /// <summary>
        /// Its error and set-printer events both write into message.
        /// </summary>
        private WebSocketController _webSocketController;
        /// <summary>
        /// Last status text from OnSetPrinter or OnWebSocketError. SaveTemplateFile reads it to
        /// choose which completion message to show.
        /// </summary>
        private string message;

        public DelegateCommand LinktipCommand { get; set; }
        public DelegateCommand AddCommand { get; set; }
        public DelegateCommand EditCommand { get; set; }

        /// <summary>
        /// 模板命令
        /// </summary>
        public DelegateCommand SysTemplateCommand { get; set; }

        /// <summary>
        /// 网格显示命令
        /// </summary>
        public DelegateCommand ShowGridCommand { get; set; }

        public DelegateCommand MenuItemDeleteCommand { get; set; }

        public DelegateCommand EditPrintItemCommand { get; set; }
        public DelegateCommand<DesignerItemType> AddPrintItemCommand { get; set; }
        public DelegateCommand<QrType> AddPrintQrItemCommand { get; set; }
        public DelegateCommand<BarCodeType> AddPrintBarItemCommand { get; set; }
        public DelegateCommand<LOGOType> AddPrintLOGOItemCommand { get; set; }
        public DelegateCommand SizeChangedCommand { get; set; }
        public DelegateCommand<int> ShowLogoCommand { get; set; }

        /// <summary>
        /// 获取或设置设计器控件
        /// </summary>
        public DesignerControl MyDesignerControl
        {
            get { return _myDesignerControl; }
            set
            {
                // Setting an equal value raises no change notification, so bindings are refreshed
                // only on a real change.
                if (this._myDesignerControl == value)
                    return;
                _myDesignerControl = value;
                // The property name for the notification is looked up by numeric id, so that text
                // must equal the bound property name for the view to update.
                this.RaisePropertyChanged(GetResourceString(238178));
            }
        }
        /// <summary>
        /// 标签宽度	
        /// </summary>
        public decimal Width
        {
            get { return this._width; }
            set
            {
                // Changing Width here does not move the range line; UpdateRangeLine must run
                // afterwards, as Init and SizeChanged do.
                if (this._width == value)
                    return;
                this._width = value;
                this.RaisePropertyChanged(GetResourceString(61798));
            }
        }

        /// <summary>
        /// 标签高度
        /// </summary>
        public decimal Height
        {
            get { return this._height; }
            set
            {
                // Like Width, a new Height only reaches the range line through UpdateRangeLine.
                if (this._height == value)
                    return;
                this._height = value;
                this.RaisePropertyChanged(GetResourceString(29146));
            }
        }

        /// <summary>
        /// 左边距
        /// </summary>
        public decimal LeftMargin
        {
            get { return this._leftMargin; }
            set
            {
                if (this._leftMargin == value)
                    return;
                this._leftMargin = value;
                this.RaisePropertyChanged(GetResourceString(238216));
            }
        }

        /// <summary>
        /// 上边距
        /// </summary>
        public decimal TopMargin
        {
            get { return this._topMargin; }
            set
            {
                if (this._topMargin == value)
                    return;
                this._topMargin = value;
                this.RaisePropertyChanged(GetResourceString(238240));
            }
        }

        /// <summary>
        /// 删除编辑按钮是否可用
        /// </summary>
        public bool EditIsEnabled
        {
            get { return _editIsEnabled; }
            set
            {
                // Same change-only notification as the other properties.
                if (this._editIsEnabled == value) return;
                this._editIsEnabled = value;
                this.RaisePropertyChanged(GetResourceString(238262));
            }
        }
        /// <summary>
        /// 网格显示状态
        /// </summary>
        public bool IsShowGrid
        {
            get { return _isShowGrid; }
            set
            {
                // Only the view model flag changes here; ShowGrid copies it to the control.
                if (this._isShowGrid == value)
                    return;
                this._isShowGrid = value;
                this.RaisePropertyChanged(GetResourceString(238292));
            }
        }
        /// <summary>
        /// 底部logo显示状态
        /// </summary>
        public bool IsShowBottomLogo
        {
            get { return _isShowBottomLogo; }
            set
            {
                // Init writes _isShowBottomLogo directly, so the value loaded there raises no
                // notification through this setter.
                if (this._isShowBottomLogo == value)
                    return;
                this._isShowBottomLogo = value;
                this.RaisePropertyChanged(GetResourceString(69214));
            }
        }

        /// <summary>
        /// 顶部logo显示状态
        /// </summary>
        public bool IsShowTopLogo
        {
            get { return _isShowTopLogo; }
            set
            {
                // Init assigns through this setter, so the loaded top logo flag is announced to
                // the view.
                if (this._isShowTopLogo == value)
                    return;
                this._isShowTopLogo = value;
                this.RaisePropertyChanged(GetResourceString(69144));
            }
        }


        public DzmdDesignerViewModel(string fileName)
        {
            // The path may be null or point to a missing file; Init loads it only when the file
            // exists.
            _templateFile = fileName;
            // DPI is cached for the range line, while the add-item methods read it again on each
            // call.
            _scale = DeviceCapsReader.GetScreenDpi();
            AddCommand = new DelegateCommand(AddTemplate);
            EditCommand = new DelegateCommand(EditTemplate);
            SysTemplateCommand = new DelegateCommand(ShowSysTemplate);
            ShowGridCommand = new DelegateCommand(ShowGrid);
            MenuItemDeleteCommand = new DelegateCommand(DeleteSelectedItems);
            EditPrintItemCommand = new DelegateCommand(EditPrintItem);
            AddPrintItemCommand = new DelegateCommand<DesignerItemType>(AddPrintItem);
            AddPrintQrItemCommand = new DelegateCommand<QrType>(AddQrItem);
            AddPrintBarItemCommand = new DelegateCommand<BarCodeType>(AddBarItem);
            AddPrintLOGOItemCommand = new DelegateCommand<LOGOType>(AddLogoItem);
            SizeChangedCommand = new DelegateCommand(SizeChanged);
            // Subscribing here, before any save, lets replies to SetPrinterSize update message.
            _webSocketController = new WebSocketController();
            _webSocketController.ErrorEvent += OnWebSocketError;
            _webSocketController.SetPrinterEvent += OnSetPrinter;
        }

        /// <summary>
        /// 电子面单标签封装对象初始化
        /// </summary>
        public void Init()
        {
            // These calls dereference MyDesignerControl, so the view must assign it before Init
            // runs.
            this.MyDesignerControl.IsShowGrid = false;
            this.MyDesignerControl.IsShowTooltip = true;

            // Only an existing file is loaded; otherwise the control keeps its current items and
            // the window title stays unchanged.
            bool fileMissing = string.IsNullOrEmpty(_templateFile) || !File.Exists(_templateFile);
            if (!fileMissing)
            {
                _actionType = ActionType.View;
                // LoadTemplateFile appends to LabelItems, so the control is cleared first to avoid
                // doubling the items.
                this.MyDesignerControl.LabelItems.Clear();
                LoadTemplateFile(_templateFile);
                this.SetWindowTitle(string.Format(GetResourceString(238334), Path.GetFileNameWithoutExtension(_templateFile)));
            }

            // The file name without extension is the form name key. SaveCommandExecute uses the
            // same key to find the stored record.
            string formName = Path.GetFileNameWithoutExtension(_templateFile);
            UserDlyFormsInfo info = userDly.GetDlyByName(formName);
            IsShowTopLogo = info.IsShowTopLogo;
            // The backing field is set directly, so no change notification is raised for the
            // bottom logo flag.
            _isShowBottomLogo = info.IsShowBottomLogo;
            this.MyDesignerControl.IsRangeLine = true;
            // Runs after loading so that the line uses any Width and Height just read from the
            // template.
            UpdateRangeLine();
        }

        /// <summary>
        /// 设置窗口标题
        /// </summary>
        /// <param name="title"></param>
        public void SetWindowTitle(string title)
        {
            // A fixed prefix is put in front, so callers pass only the varying part, usually the
            // template name.
            title = GetResourceString(238352) + title;
            this.Title = title;
        }

        private void UpdateRangeLine()
        {
            // Width goes from decimal to float to int before scaling. Convert.ToInt32 rounds to
            // the nearest integer with ties to even, so 100.5 becomes 100 and 101.5 becomes 102.
            int num = UnitConverter.ScaleToInt(_scale, Convert.ToInt32(Convert.ToSingle(Width)));
            int num2 = UnitConverter.ScaleToInt(_scale, Convert.ToInt32(Convert.ToSingle(Height)));
            MyDesignerControl.RangeLineLocation = new System.Drawing.Point(num, num2);
        }

        /// <summary>
        /// 导入模板
        /// </summary>
        /// <param name="obj"></param>
        private void LoadTemplate(TemplateListItem obj)
        {
            // Expects a non-null item and uses only its TemplateFile.
            this.LoadTemplateFile(obj.TemplateFile);
        }

        /// <summary>
        /// 导入模板
        /// </summary>
        /// <param name="templatePath"></param>
        private void LoadTemplateFile(string templatePath)
        {
            try
            {
                // The path is stored before the existence check, so a missing file still becomes
                // the current template path.
                _templateFile = templatePath;
                if (!File.Exists(_templateFile))
                {
                    MessageBoxHelper.ShowMessage(GetResourceString(238376));
                    return;
                }
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // while loading.
                doc.XmlResolver = null;
                doc.Load(_templateFile);
                // The background picture position comes from a root attribute parsed by
                // ParsePoint.
                MyDesignerControl.BackPicLocation = KDPrintTemplate.ParsePoint(XmlHelper.GetString(doc.DocumentElement.Attributes[GetResourceString(42404)]));

                // Stored paths use one spelling that is swapped here and swapped back in
                // SaveTemplateFile. One leading character is cut when the path begins with the
                // replacement text, and the rest is joined to SysConfig.DataRootPath.
                string picPath = XmlHelper.GetString(doc.DocumentElement.Attributes[GetResourceString(25064)]).Replace(GetResourceString(42468), GetResourceString(23978));
                if (picPath.Length > 0)
                {
                    if (picPath.StartsWith(GetResourceString(23978)))
                    {
                        picPath = picPath.Substring(1);
                    }
                    MyDesignerControl.BackPictureFile = Path.Combine(Zenmetra.Utility.SysConfig.DataRootPath, picPath);
                }
                // When the attribute is empty, BackPictureFile keeps its earlier value and that
                // value is checked. A missing picture only produces a warning, and loading
                // continues.
                if (!File.Exists(MyDesignerControl.BackPictureFile))
                {
                    MessageBoxHelper.ShowMessage(string.Format(GetResourceString(238428), MyDesignerControl.BackPictureFile), GetResourceString(732), MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                }
                // Width and Height change only when the attribute is present and not empty;
                // otherwise the previous values stay. Convert.ToDecimal parses with the current
                // culture.
                XmlNode node = doc.DocumentElement.Attributes.GetNamedItem(GetResourceString(42474));
                if (node != null && Convert.ToString(node.Value).Length > 0)
                    this.Width = Convert.ToDecimal(node.Value);
                node = doc.DocumentElement.Attributes.GetNamedItem(GetResourceString(42508));
                if (node != null && Convert.ToString(node.Value).Length > 0)
                    this.Height = Convert.ToDecimal(node.Value);
                node = doc.DocumentElement.Attributes.GetNamedItem(GetResourceString(42544));
                if (node != null && Convert.ToString(node.Value).Length > 0)
                {
                    // The attribute holds left and top joined by a colon, so "3:5" gives
                    // LeftMargin 3 and TopMargin 5. A value without a colon leaves both unchanged,
                    // and parts after the second are ignored.
                    var numArray = node.Value.Split(new[] { @":" }, StringSplitOptions.None);
                    if (numArray.Length > 1)
                    {
                        this.LeftMargin = Convert.ToDecimal(numArray[0]);
                        this.TopMargin = Convert.ToDecimal(numArray[1]);
                    }
                }

                // The lowercased element name picks the item type. Elements that match none of the
                // names are skipped, and items are added in document order.
                foreach (XmlNode current in doc.DocumentElement.ChildNodes)
                {
                    string bn = current.Name.ToLower();
                    if (bn == GetResourceString(25088))
                    {
                        var item = new LabelItem();
                        item.Content = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(18146));
                        item.FontFamily = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25102));
                        // Font size defaults to 12 and spacing to 0. Bold, italic and underline
                        // are on only when the stored value is exactly 1.
                        item.FontSize = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25114)), 12);
                        item.FontSpace = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25134)), 0);
                        item.IsBold = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25156)), 0) == 1;
                        item.IsItalic = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25172)), 0) == 1;
                        item.IsUnderLine = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25188)), 0) == 1;
                        // The alignment text is lowercased and compared with two values. Anything
                        // else, including an empty value, gives left alignment.
                        var s = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25210)).ToLower();
                        if (s == GetResourceString(17220))
                        {
                            item.Align = TextAlign.Center;
                        }
                        else if (s == GetResourceString(17236))
                        {
                            item.Align = TextAlign.Right;
                        }
                        else
                        {
                            item.Align = TextAlign.Left;
                        }
                        item.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25224)));
                        this.MyDesignerControl.LabelItems.Add(item);
                    }
                    else if (bn == GetResourceString(25278))
                    {
                        // Field items are read like label items, with Name, Caption and Label in
                        // place of fixed content.
                        var item2 = new FieldItem();
                        item2.Name = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25302));
                        item2.Caption = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25290));
                        item2.Label = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25088));
                        item2.FontFamily = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25102));
                        item2.FontSize = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25114)), 12);
                        item2.FontSpace = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25134)), 0);
                        item2.IsBold = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25156)), 0) == 1;
                        item2.IsItalic = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25172)), 0) == 1;
                        item2.IsUnderLine = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25188)), 0) == 1;
                        var str2 = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25210)).ToLower();
                        if (str2 == GetResourceString(17220))
                        {
                            item2.Align = TextAlign.Center;
                        }
                        else if (str2 == GetResourceString(17236))
                        {
                            item2.Align = TextAlign.Right;
                        }
                        else
                        {
                            item2.Align = TextAlign.Left;
                        }
                        item2.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25224)));
                        this.MyDesignerControl.LabelItems.Add(item2);
                    }
                    else if (bn == GetResourceString(25048))
                    {
                        var item3 = new ResizeHandles();
                        item3.Title = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25316));
                        item3.SetCaption(KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25302)));
                        // The flag is true for every value other than the one comparison text.
                        item3.SetFlag(KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25330)) != GetResourceString(19572));
                        item3.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25224)));
                        this.MyDesignerControl.LabelItems.Add(item3);
                    }
                    else if (bn == GetResourceString(25018))
                    {
                        var item4 = new ResizableBarcodeItem();
                        item4.Title = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25316));
                        item4.SetCaption(KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25302)));
                        item4.SetFlag(KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25330)) != GetResourceString(19572));
                        // The stored integer, default 0, is turned into a symbology by
                        // GetEnunBarCodeType.
                        item4.SetSymbology(KDPrintTemplate.GetEnunBarCodeType(XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25348)), 0)));
                        item4.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25224)));
                        this.MyDesignerControl.LabelItems.Add(item4);
                    }
                    else if (bn == GetResourceString(25374))
                    {
                        // This inner catch shows a message and skips only the faulty image node.
                        // Without it, the outer catch would end the whole load.
                        try
                        {
                            var item5 = new ImageItem();
                            string str3 = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25412));
                            // Paths that do not start with the given prefix (compared in
                            // lowercase) are joined to SysConfig.DataRootPath by plain
                            // concatenation, not Path.Combine.
                            if (!string.IsNullOrEmpty(str3) && !str3.ToLower().StartsWith(GetResourceString(17166)))
                            {
                                str3 = Zenmetra.Utility.SysConfig.DataRootPath + str3;
                            }
                            item5.ImagePath = str3;
                            // OriginalSize follows the same comparison rule as the flag on the
                            // code items.
                            item5.OriginalSize = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25384)) != GetResourceString(19572);
                            item5.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25224)));
                            this.MyDesignerControl.LabelItems.Add(item5);
                        }
                        catch (Exception)
                        {
                            MessageBoxHelper.ShowMessage(GetResourceString(238476), GetResourceString(238494), MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                    else if (bn == GetResourceString(24834))
                    {
                        var item6 = new StyledBorderItem();
                        // Weight defaults to 1 and the dash style to the integer 0.
                        item6.Weight = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25424)), 1);
                        item6.Style = KDPrintTemplate.GetEnunDashStyle(XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(24486)), 0));
                        string listline = KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25224));
                        // The rectangle text holds four colon-separated integers in the order
                        // left, top, right, bottom; "0:10:200:10" gives a horizontal line at 10.
                        // Fewer than four parts throws, which ends the load in the outer catch and
                        // keeps the items already added.
                        string[] by = listline.Split(':');
                        item6.Left = Convert.ToInt32(by[0]);
                        item6.Top = Convert.ToInt32(by[1]);
                        item6.Right = Convert.ToInt32(by[2]);
                        item6.Bottom = Convert.ToInt32(by[3]);
                        MyDesignerControl.LabelItems.Add(item6);
                    }
                    else if (bn == GetResourceString(24966))
                    {
                        var item7 = new DashedBorderShape();
                        item7.Weight = XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(25424)), 1);
                        item7.Style = KDPrintTemplate.GetEnunDashStyle(XmlHelper.GetInt(current.SelectSingleNode(GetResourceString(24486)), 0));
                        item7.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(current, GetResourceString(25224)));
                        MyDesignerControl.LabelItems.Add(item7);
                    }
                }
                // Repaints once after every node has been processed.
                this.MyDesignerControl.Invalidate();
            }
            catch (Exception ex)
            {
                // Any failure shows its message. Items added before the failure stay in the
                // control.
                MessageBoxHelper.ShowMessage(ex.Message, GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// 弹框添加模板
        /// </summary>
        private void AddTemplate()
        {
            // Opens the dialog in Add mode. Cancelling or closing it leaves the items, the path
            // and the action type unchanged.
            AddDlyTemplate viewSelectOrAdd = new AddDlyTemplate(ActionType.Add, true);
            var rs = viewSelectOrAdd.ShowDialog();
            if (!rs.HasValue || !(bool)rs)
            {
                return;
            }
            // Items are cleared only after the dialog is confirmed.
            this.MyDesignerControl.LabelItems.Clear();
            var selected = viewSelectOrAdd.ViewModel.SelectedTemplate;
            // An existing template the user picked becomes the starting layout. Otherwise the
            // canvas is blank, and the null path sends SaveCommandExecute down its new-record
            // route.
            if (selected != null && File.Exists(selected.TemplateFile))
            {
                this.LoadTemplate(selected);
            }
            else
            {
                this.MyDesignerControl.BackPictureFile = null;
                this.MyDesignerControl.Invalidate();
                _templateFile = null;
            }
            // Set after loading, so Add replaces any View value for the next save.
            _actionType = ActionType.Add;
            SetWindowTitle(GetResourceString(238506));
        }

        /// <summary>
        /// 弹框选择模板
        /// </summary>
        private void EditTemplate()
        {
            // Same flow as AddTemplate in Edit mode, but a selection is always loaded and its name
            // goes into the title.
            AddDlyTemplate viewSelectOrAdd = new AddDlyTemplate(ActionType.Edit, true);
            var rs = viewSelectOrAdd.ShowDialog();
            if (!rs.HasValue || !(bool)rs)
            {
                return;
            }
            this.MyDesignerControl.LabelItems.Clear();
            var selected = viewSelectOrAdd.ViewModel.SelectedTemplate;
            this.LoadTemplate(selected);
            _actionType = ActionType.Edit;
            SetWindowTitle(string.Format(GetResourceString(238334), selected.TemplateName));
        }

        /// <summary>
        /// 查看系统模板
        /// </summary>
        private void ShowSysTemplate()
        {
            SysTemplate viewSelectOrAdd = new SysTemplate();
            // The dialog result is not used; nothing in the designer changes.
            viewSelectOrAdd.ShowDialog();
        }

        /// <summary>
        /// 是否展示网格
        /// </summary>
        private void ShowGrid()
        {
            // IsShowGrid must already hold the new value when this command runs, for example
            // through a two-way toggle binding.
            this.MyDesignerControl.IsShowGrid = this.IsShowGrid;
        }

        /// <summary>
        /// 删除选项
        /// </summary>
        private void DeleteSelectedItems()
        {
            this.MyDesignerControl.DeleteSelectedItems();
        }

        /// <summary>
        /// 编辑选项
        /// </summary>
        private void EditPrintItem()
        {
            // With nothing selected, no dialog opens.
            int count = MyDesignerControl.SelectedItems.Count;
            if (count == 0)
                return;

            // When every selected item is a field or label, one shared settings dialog edits all
            // of them, and the control repaints only on a true result.
            int num = MyDesignerControl.SelectedItems.OfType<FieldLabelItemBase>().Count<FieldLabelItemBase>();
            if (num == count)
            {
                var itemSetting = new FieldLabelItemSetting(MyDesignerControl.SelectedItems, true);
                var dialogResult = itemSetting.ShowDialog();
                if (dialogResult.HasValue && (bool)dialogResult)
                    this.MyDesignerControl.Invalidate();
            }
            else if (count > 1)
            {
                return;
            }

            // Each type check opens that type's settings dialog for the first selected item and
            // repaints only when the dialog returns true.
            if (MyDesignerControl.SelectedItems[0] is CaptionedPrintItem)
            {
                var barCodeSetting = new BarCodeSetting(MyDesignerControl.SelectedItems[0] as CaptionedPrintItem);
                var showDialog = barCodeSetting.ShowDialog();
                if (showDialog.HasValue && (bool)showDialog)
                    this.MyDesignerControl.Invalidate();
            }
            else if (MyDesignerControl.SelectedItems[0] is ImageItem)
            {
                var imageItemSetting = new ImageItemSetting(MyDesignerControl.SelectedItems[0] as ImageItem);
                var showDialog = imageItemSetting.ShowDialog();
                if (showDialog.HasValue && (bool)showDialog)
                    this.MyDesignerControl.Invalidate();
            }
            else if (MyDesignerControl.SelectedItems[0] is LineItem)
            {
                LineItem myPrintLine = MyDesignerControl.SelectedItems[0] as LineItem;
                var itemSettingLi = new LineItemSetting(myPrintLine);
                var showDialog = itemSettingLi.ShowDialog();
                if (showDialog.HasValue && (bool)showDialog)
                    this.MyDesignerControl.Invalidate();
            }
        }

        /// <summary>
        /// 点击按钮添加面单标签
        /// </summary>
        /// <param name="c">添加项===选项</param>
        private void AddPrintItem(DesignerItemType c)
        {
            // isAdded stays false when the field picker is cancelled or the value matches no case,
            // so no repaint happens then.
            bool isAdded = false;

            switch (c)
            {
                case DesignerItemType.Line:
                    this.AddLineItems();
                    isAdded = true;
                    break;
                case DesignerItemType.QrCode:
                    this.AddQrItems();
                    isAdded = true;
                    break;
                case DesignerItemType.Label:
                    this.AddLabelItem();
                    isAdded = true;
                    break;
                case DesignerItemType.Rect:
                    this.AddRect();
                    isAdded = true;
                    break;
                case DesignerItemType.Image:
                    this.AddImg();
                    isAdded = true;
                    break;
                case DesignerItemType.Field:
                    {
                        // The picker can return several items, and they are appended together.
                        PrintItems addItems = new PrintItems(true);
                        var rs = addItems.ShowDialog();
                        if (rs.HasValue && (bool)rs)
                        {
                            MyDesignerControl.LabelItems.AddRange(addItems.ViewModel.LabelItems);
                            isAdded = true;
                        }
                        break;
                    }
                case DesignerItemType.Barcode:
                    this.AddBarsCodeItems();
                    isAdded = true;
                    break;
            }

            if (!isAdded)
            {
                return;
            }
            this.MyDesignerControl.Invalidate();
        }

        /// <summary>
        /// 添加单行标签
        /// </summary>
        private void AddLabelItem()
        {
            var item = new LabelItem();
            item.X = 0;
            // New items start at X 0 and at Y 140 scaled by the current screen DPI. Every item
            // added this way therefore starts at the same spot and covers earlier ones until it is
            // moved.
            item.Y = UnitConverter.ScaleToInt(DeviceCapsReader.GetScreenDpi(), 140);
            item.Content = GetResourceString(238518);
            this.MyDesignerControl.LabelItems.Add(item);
        }

        /// <summary>
        /// 添加直角矩形
        /// </summary>
        private void AddRect()
        {
            DashedBorderShape item = new DashedBorderShape();
            item.Y = UnitConverter.ScaleToInt(DeviceCapsReader.GetScreenDpi(), 140);
            this.MyDesignerControl.LabelItems.Add(item);
        }

        /// <summary>
        /// 添加二维码
        /// </summary>
        private void AddQrItems()
        {
            ResizeHandles item = new ResizeHandles();
            item.Y = UnitConverter.ScaleToInt(DeviceCapsReader.GetScreenDpi(), 140);
            // The 56 by 56 size and the true flag apply to this generic item. AddQrItem instead
            // sets the flag to false and adds a caption.
            item.Width = 56;
            item.Height = 56;
            item.Title = GetResourceString(238530);
            item.SetFlag(true);
            this.MyDesignerControl.LabelItems.Add(item);
        }

        /// <summary>
        /// 添加电子面单条码
        /// </summary>
        private void AddBarsCodeItems()
        {
            ResizableBarcodeItem item = new ResizableBarcodeItem();
            item.Y = UnitConverter.ScaleToInt(DeviceCapsReader.GetScreenDpi(), 140);
            item.SetFlag(true);
            item.Title = GetResourceString(238530);
            // default gives the enum member with value 0.
            item.SetSymbology(default(BarcodeLib.BarCodeType));
            this.MyDesignerControl.LabelItems.Add(item);
        }

        /// <summary>
        /// 添加电子面单图片
        /// </summary>
        private void AddImg()
        {
            ImageItem item = new ImageItem();
            // The image has no path yet; one is set later through ImageItemSetting.
            item.OriginalSize = false;
            item.Y = UnitConverter.ScaleToInt(DeviceCapsReader.GetScreenDpi(), 140);
            this.MyDesignerControl.LabelItems.Add(item);
        }

        /// <summary>
        /// 添加矩形
        /// </summary>
        private void AddLineItems()
        {
            // Unlike the other added items, no Y offset is set here.
            StyledBorderItem item = new StyledBorderItem();
            this.MyDesignerControl.LabelItems.Add(item);
        }

        /// <summary>
        /// 添加自定义二维码
        /// </summary>
        /// <param name="c">二维码类型</param>
        private void AddQrItem(QrType c)
        {
            // Title text stays empty for enum values not listed below.
            string text = string.Empty;
            switch (c)
            {
                case QrType.dlyBillNo://快递单号二维码
                    text = GetResourceString(238540);
                    break;
                case QrType.buyerid://淘宝买家ID二维码
                    text = GetResourceString(238550);
                    break;
            }

            ResizeHandles item = new ResizeHandles();
            item.Y = UnitConverter.ScaleToInt(DeviceCapsReader.GetScreenDpi(), 140);
            item.Width = 56;
            item.Height = 56;
            item.SetFlag(false);
            item.Title = text;
            // The caption is the enum member name, such as "dlyBillNo", which LoadTemplateFile
            // later passes back to SetCaption.
            item.SetCaption(c.ToString());
            this.MyDesignerControl.LabelItems.Add(item);

            // This command does not go through AddPrintItem, so it repaints itself.
            this.MyDesignerControl.Invalidate();
        }

        /// <summary>
        /// 添加自定义条码码
        /// </summary>
        /// <param name="c">条码类型</param>
        private void AddBarItem(BarCodeType c)
        {
            string text = string.Empty;
            switch (c)
            {
                case BarCodeType.dlyBillNo://快递单号条码
                    // Uses the same title text as the bill number QR code in AddQrItem.
                    text = GetResourceString(238540);
                    break;
                case BarCodeType.tradeNo://淘宝主订单号条码
                    text = GetResourceString(110758);
                    break;
                case BarCodeType.packageCenterCode:
                    text = GetResourceString(238558);//三角码
                    break;
            }

            var item = new ResizableBarcodeItem();
            item.Y = UnitConverter.ScaleToInt(DeviceCapsReader.GetScreenDpi(), 140);
            item.SetFlag(false);
            item.Title = text;
            // As with QR items, the enum member name becomes the caption stored in the template.
            item.SetCaption(c.ToString());
            item.SetSymbology(default(BarcodeLib.BarCodeType));
            this.MyDesignerControl.LabelItems.Add(item);

            this.MyDesignerControl.Invalidate();
        }


        /// <summary>
        /// 添加LOGO图片
        /// </summary>
        /// <param name="c">LOGO类型</param>
        private void AddLogoItem(LOGOType c)
        {
            var item = new ImageItem();
            item.Y = UnitConverter.ScaleToInt(DeviceCapsReader.GetScreenDpi(), 140);
            // The image path comes from EnumsHelper for the chosen logo type, and OriginalSize is
            // set to true.
            item.ImagePath = EnumsHelper.GetLOGOPathName(c);
            item.OriginalSize = true;
            this.MyDesignerControl.LabelItems.Add(item);
            this.MyDesignerControl.Invalidate();
        }

        /// <summary>
        /// 绘图控件大小变动方法执行
        /// </summary>
        private void SizeChanged()
        {
           // The line depends only on Width, Height and the cached DPI, so it is recomputed from
           // those values.
           this.UpdateRangeLine();
        }

        /// <summary>
        /// 电子面单保存
        /// </summary>
        /// <param name="win">窗体信息</param>
        protected override void SaveCommandExecute(Window win)
        {
            // An empty design is refused before any dialog opens or any file is written.
            if (MyDesignerControl.LabelItems == null || MyDesignerControl.LabelItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(238574), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            string formName = "";
            string dlyCorpName = "";
            bool isAdd = false;
            SaveDlyTemplate saveDlyTemplate = null;
            UserDlyFormsInfo userDlyFormsInfo;

            // When the current template file exists, its name finds the stored record. A found
            // record fills the dialog with its corporation id, match keyword and printer.
            if (!string.IsNullOrEmpty(_templateFile) && File.Exists(_templateFile))
            {
                formName = Path.GetFileNameWithoutExtension(_templateFile);
                userDlyFormsInfo = userDly.GetUserKDFormInfo(formName);
                if (userDlyFormsInfo == null)
                {
                    saveDlyTemplate = new SaveDlyTemplate(_actionType, formName);
                }
                else
                {
                    saveDlyTemplate = new SaveDlyTemplate(_actionType, userDlyFormsInfo.DlyCorpId.ToString(), formName);
                    var editViewModel = saveDlyTemplate.ViewModel;
                    editViewModel.InputMatchKeyword = userDlyFormsInfo.MatchKeyword;
                    editViewModel.PrintersSelectedItem = userDlyFormsInfo.PrinterName;
                }
            }

            // No existing template file, so the dialog starts with an empty name.
            if (saveDlyTemplate == null)
            {
                saveDlyTemplate = new SaveDlyTemplate(_actionType, "");
            }

            //根据保存状态弹框
            if (saveDlyTemplate.ShowDialog() != true)
            {
                return;
            }

            var saveViewModel = saveDlyTemplate.ViewModel;
            var dlyCorpBinding = saveViewModel.DlyCorpBinding;
            formName = saveViewModel.InputTemplateName;
            // The selected corporation's name is read, so the dialog is expected to close with a
            // corporation selected.
            dlyCorpName = dlyCorpBinding.DlyCorpSelectedItem.Name;

            // The record is looked up again by the name entered in the dialog. A new name
            // therefore creates a new record, and isAdd also decides the template file handling.
            userDlyFormsInfo = userDly.GetUserKDFormInfo(formName);
            if (userDlyFormsInfo == null)
            {
                userDlyFormsInfo = new UserDlyFormsInfo();
                isAdd = true;
            }

            userDlyFormsInfo.FormName = formName;
            userDlyFormsInfo.DlyCorpId = Convert.ToInt32(dlyCorpBinding.InputDlyCorpId);
            userDlyFormsInfo.PrinterName = saveViewModel.PrintersSelectedItem;
            userDlyFormsInfo.MatchKeyword = saveViewModel.InputMatchKeyword;
            // DeleteStatus is reset to 0 on every save, including updates.
            userDlyFormsInfo.DeleteStatus = 0;
            userDlyFormsInfo.IsShowBottomLogo = IsShowBottomLogo;
            userDlyFormsInfo.IsShowTopLogo = _isShowTopLogo;

            if (isAdd)
            {
                userDly.Insert(userDlyFormsInfo);
            }
            else
            {
                userDly.Update(userDlyFormsInfo);
            }

            // The id is read after Insert or Update and names the layout file.
            int userFormId = userDlyFormsInfo.UserFormId;

            if (!string.IsNullOrWhiteSpace(userDlyFormsInfo.PrinterName))
            {
                // Sent only when a printer is chosen. The decimal to int casts truncate, so a
                // Width of 100.9 is sent as 100, and the margins go as floats.
                _webSocketController.SetPrinterSize(userDlyFormsInfo.PrinterName, IsShowTopLogo, _isShowBottomLogo, (int)Width, (int)_height, (float)TopMargin, (float)LeftMargin);
            }

            // A separate list is taken before the loop so the image paths can be rewritten while
            // it runs.
            List<PrintItem> imageItems = MyDesignerControl.LabelItems.Where(x => x is ImageItem).ToList();
            string picDir = Path.Combine(_dataPath, GetResourceString(42130));
            foreach (PrintItem current in imageItems)
            {
                var imageItem = current as ImageItem;
                if (string.IsNullOrEmpty(imageItem.ImagePath))
                {
                    continue;
                }
                // Paths with this prefix (compared in lowercase) are kept and not copied.
                if (imageItem.ImagePath.ToLower().StartsWith(GetResourceString(17166)))
                {
                    imageItem.ImagePath = imageItem.ImagePath;
                    continue;
                }

                // Each copy gets a new name built from the current tick count and the original
                // extension.
                string fileName = string.Format(GetResourceString(20960), DateTime.Now.Ticks, Path.GetExtension(imageItem.ImagePath));
                string targetPath = Path.Combine(picDir, fileName);
                if (!File.Exists(targetPath))
                {
                    // The first copy goes under _dataPath, read from a source whose path spelling
                    // has been swapped back.
                    File.Copy(imageItem.ImagePath.Replace(GetResourceString(23978), GetResourceString(42468)), targetPath, true);
                }
                string picPath = Path.Combine(Zenmetra.Utility.SysConfig.PicPath, fileName);
                if (!File.Exists(picPath))
                {
                    // The second copy goes to SysConfig.PicPath under the same name.
                    File.Copy(imageItem.ImagePath, picPath, true);
                }
                imageItem.ImagePath = string.Format(GetResourceString(42166), picDir, fileName);
                // The in-memory path becomes a fixed prefix joined with the new file name, and
                // both files written next store this path.
                imageItem.ImagePath = Path.Combine(GetResourceString(238600), Path.GetFileName(fileName));
            }

            // Layout goes first and template second. Both walk LabelItems after the image paths
            // have been rewritten.
            this.SaveUserFormLayout(userFormId);
            this.SaveTemplateFile(formName, dlyCorpName, isAdd);
        }

        private void SaveUserFormLayout(int userFormId)
        {
            // Starts from a base layout file under _dataPath and appends one node per item. Items
            // for which BuildItemNode returns null are left out.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string layoutFile = Path.Combine(_dataPath, GetResourceString(42306));
            // Load throws when the base file is missing. Nothing here catches that, so the
            // exception leaves SaveCommandExecute after the record was already stored.
            doc.Load(layoutFile);

            foreach (PrintItem current in this.MyDesignerControl.LabelItems)
            {
                XmlNode node = DesignerItemRenderer.BuildItemNode(current, doc);
                if (node == null)
                {
                    continue;
                }
                doc.DocumentElement.AppendChild(node);
            }

            doc.PreserveWhitespace = true;
            string formDir = Path.Combine(_dataPath, GetResourceString(20580));
            // The result is written under the form folder, with the user form id put into the file
            // name by a format string.
            doc.Save(Path.Combine(formDir, string.Format(GetResourceString(42330), userFormId)));
            // Later saves of this design count as edits.
            _actionType = ActionType.Edit;
        }

        private void SaveTemplateFile(string formName, string dlyCorpName, bool isAddMapping)
        {
            XmlDocument doc = new XmlDocument();
            // The template document is built from scratch and reuses the attribute names that
            // LoadTemplateFile reads.
            XmlNode node = doc.CreateElement(GetResourceString(42348));
            doc.AppendChild(node);

            XmlNode attr = doc.CreateNode(XmlNodeType.Attribute, GetResourceString(42366), null);
            attr.Value = "1";
            node.Attributes.SetNamedItem(attr);

            attr = doc.CreateNode(XmlNodeType.Attribute, GetResourceString(42378), null);
            attr.Value = dlyCorpName;
            node.Attributes.SetNamedItem(attr);

            attr = doc.CreateNode(XmlNodeType.Attribute, GetResourceString(42404), null);
            // The picture position is always written as the same fixed text, not from
            // BackPicLocation.
            attr.Value = GetResourceString(42430);
            node.Attributes.SetNamedItem(attr);

            // Only the file name of the background picture is kept, behind a fixed prefix; its
            // folder is dropped.
            string picPath = string.IsNullOrEmpty(MyDesignerControl.BackPictureFile)
                ? ""
                : GetResourceString(238614) + Path.GetFileName(MyDesignerControl.BackPictureFile);
            attr = doc.CreateNode(XmlNodeType.Attribute, GetResourceString(25064), null);
            // The reverse of the swap in LoadTemplateFile, so reading back gives the same path
            // form.
            attr.Value = picPath.Replace(GetResourceString(23978), GetResourceString(42468));
            node.Attributes.SetNamedItem(attr);

            attr = doc.CreateNode(XmlNodeType.Attribute, GetResourceString(42474), null);
            // Width and Height use a fixed format string, and the loader parses them back with
            // Convert.ToDecimal.
            attr.Value = Width.ToString(GetResourceString(42580));
            node.Attributes.SetNamedItem(attr);

            attr = doc.CreateNode(XmlNodeType.Attribute, GetResourceString(42508), null);
            attr.Value = Height.ToString(GetResourceString(42580));
            node.Attributes.SetNamedItem(attr);

            attr = doc.CreateNode(XmlNodeType.Attribute, GetResourceString(42544), null);
            // Left comes before top, matching the order in which LoadTemplateFile splits the
            // margin attribute.
            attr.Value = string.Format(GetResourceString(42562), LeftMargin.ToString(GetResourceString(42580)), TopMargin.ToString(GetResourceString(42580)));
            node.Attributes.SetNamedItem(attr);

            foreach (PrintItem current in this.MyDesignerControl.LabelItems)
            {
                // One content node per item, in LabelItems order, which is the order the loader
                // adds them back.
                node.AppendChild(DesignerItemRenderer.BuildItemContentNode(current, doc));
            }

            // The template path now follows the entered form name, so the next save finds its
            // record by this name.
            _templateFile = Path.Combine(Zenmetra.Utility.SysConfig.TemplateFilePath, formName + GetResourceString(42100));
            doc.PreserveWhitespace = true;
            doc.Save(_templateFile);

            // Any non-empty message other than one specific text is shown with the status. message
            // holds whatever the last web socket callback wrote, which may be from before this
            // save.
            if (!string.Equals(message, GetResourceString(83422)) && !string.IsNullOrWhiteSpace(message))
            {
                MessageBoxHelper.ShowMessage(string.Format(GetResourceString(238628), message), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBoxHelper.ShowMessage(GetResourceString(24080), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            SetWindowTitle(string.Format(GetResourceString(238334), formName));
            // Set again here because this method also finishes every save.
            _actionType = ActionType.Edit;
        }

        /// <summary>
        /// 打印服务连接错误回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnWebSocketError(object sender, Zenmetra.Controller.PrintController.ErrorEventArgs args)
        {
            // One specific error text is replaced with another; every other error is stored as it
            // arrives.
            this.message = args.ErrorMsg.Equals(GetResourceString(238658)) ? GetResourceString(238778) : args.ErrorMsg;
        }

        /// <summary>
        /// 设置打印机回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnSetPrinter(object sender, SetPrinterEventArgs args)
        {
            // The reply status is stored for SaveTemplateFile to show.
            this.message = args.SetPrinterResponse.status;
        }

        static DzmdDesignerViewModel()
        {
            // Runs once, before the first use of the class, so _dataPath is set before any save.
            Initializer.Warmup();
            // The registry value is read with an empty default.
            _registryValue = global::App.Dashboard.MainWindowViewModel.ReadRegistryValue(GetResourceString(21268), GetResourceString(21340), "");
            // A missing or empty registry value falls back to SysConfig.DataRootPath; otherwise a
            // fixed subfolder is joined to that value.
            if (_registryValue == null || string.IsNullOrEmpty(_registryValue.ToString()))
            {
                _dataPath = Zenmetra.Utility.SysConfig.DataRootPath;
            }
            else
            {
                _dataPath = Path.Combine(_registryValue.ToString(), GetResourceString(21374));
            }
        }

        /// <summary>
        /// Every text in this class comes from ResourceLookup by numeric id. The method is static
        /// so the static constructor can use it too.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return ResourceLookup.GetString2(id);
        }
    }
}
