/*
 * Drives a dialog that maps the columns of an imported trade file, either a legacy .xls workbook
 * read with NPOI or a CSV file, onto a fixed set of 28 target fields, and can store that mapping
 * as a reusable XML template. Init fills the shop-type list, the template list from the template
 * folder and the sheet list, then reads the header row of the selected sheet or CSV line so its
 * cell texts become the choices for every field. Picking a stored template reloads its header row,
 * sheet index, shop type and column choices from XML. Saving validates the choices, may write a
 * template file, closes the window and passes the chosen mapping to the hander callback.
 */
using App.Excel;
using CsvParsing;
using DevExpress.Mvvm;
using Dialogs;
using log4net;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// View model behind the custom trade template dialog. The constructor sets the file path once,
    /// and the file is reopened from disk whenever the header row or sheet changes, so it has to
    /// stay readable while the dialog is open.
    /// </summary>
    public class CustomTradeTemplateViewModel : ZenmetraViewModel
    {
        #region 自定义模板

        /// <summary>
        /// excel文件名称
        /// </summary>
        private string ExcelFileName = "";

        /// <summary>
        /// excel路径
        /// </summary>
        private string ExcelPath = "";

        /// <summary>
        /// excel模板名称
        /// </summary>
        private string ExcelTemplateName = "";

        /// <summary>
        /// 回调函数
        /// </summary>
        public ImportEventHandler hander = null;

        /// <summary>
        /// 是否为CSV文件
        /// </summary>
        private bool IsCsvFile = false;

        /// <summary>
        /// 模板名称是否带有固定后缀
        /// </summary>
        private bool IsFixedTemplate = false;

        /// <summary>
        /// 文档名称映射表
        /// </summary>
        private static Dictionary<string, string> templateDocFiles;

        /// <summary>
        /// excel字段名列表
        /// </summary>
        private ObservableCollection<string> _TemplateList;

        /// <summary>
        /// excel字段名列表
        /// </summary>
        public ObservableCollection<string> TemplateList
        {
            get
            {
                return this._TemplateList;
            }
            set
            {
                // The notification fires only when a different collection instance is assigned.
                // Items added later to the current collection notify through ObservableCollection
                // itself, which LoadTemplateList relies on after it assigns an empty one.
                if (this._TemplateList != value)
                {
                    this._TemplateList = value;
                    this.RaisePropertyChanged("TemplateList");
                }
            }
        }

        /// <summary>
        /// 当前选择的模板
        /// </summary>
        private string _SelectTemplate;

        /// <summary>
        /// 当前选择的模板
        /// </summary>
        public string SelectTemplate
        {
            get { return this._SelectTemplate; }
            set
            {
                // Assigning this property only notifies bindings. The template file is loaded when
                // TemplateChangeCommand runs SelectTemplateChange, so setting the property
                // directly, as LoadTemplateList does, applies no stored mapping.
                if (this._SelectTemplate != value)
                {
                    this._SelectTemplate = value;
                    this.RaisePropertyChanged("SelectTemplate");
                }
            }
        }

        /// <summary>
        /// 表头从第几行开始
        /// </summary>
        private int _TitleRowIndex;

        /// <summary>
        /// 表头从第几行开始
        /// </summary>
        public int TitleRowIndex
        {
            get { return this._TitleRowIndex; }
            set
            {
                // Holds a 1-based row number that LoadTemplateColumns compares with its own
                // counter, so 1 means the first row read. Changing it here does not reload
                // columns; that happens through TitleRowIndexChangedCommand.
                if (this._TitleRowIndex != value)
                {
                    this._TitleRowIndex = value;
                    this.RaisePropertyChanged("TitleRowIndex");
                }
            }
        }

        /// <summary>
        /// 选择的Excel Sheet是否可见
        /// </summary>
        private Visibility _SheetVisibility;

        /// <summary>
        /// 选择的Excel Sheet是否可见
        /// </summary>
        public Visibility SheetVisibility
        {
            get
            {
                return this._SheetVisibility;
            }
            set
            {
                if (this._SheetVisibility != value)
                {
                    this._SheetVisibility = value;
                    this.RaisePropertyChanged("SheetVisibility");
                }
            }
        }

        /// <summary>
        /// excel表格名称列表
        /// </summary>
        private ObservableCollection<string> _SheetList;

        /// <summary>
        /// excel表格名称列表
        /// </summary>
        public ObservableCollection<string> SheetList
        {
            get { return this._SheetList; }
            set
            {
                if (this._SheetList != value)
                {
                    this._SheetList = value;
                    this.RaisePropertyChanged("SheetList");
                }
            }
        }

        /// <summary>
        /// 选择的Excel表格名称
        /// </summary>
        private string _SelectSheet;

        /// <summary>
        /// 选择的Excel表格名称
        /// </summary>
        public string SelectSheet
        {
            get { return this._SelectSheet; }
            set
            {
                if (this._SelectSheet != value)
                {
                    // LoadTemplateColumns finds the sheet by this name, not by SelectSheetIndex,
                    // while only the index is written to a template file, so the two values are
                    // kept apart.
                    this._SelectSheet = value;
                    this.RaisePropertyChanged("SelectSheet");
                }
            }
        }

        /// <summary>
        /// 选择的Excel表格索引
        /// </summary>
        private int _SelectSheetIndex;

        /// <summary>
        /// 选择的Excel表格索引
        /// </summary>
        public int SelectSheetIndex
        {
            get { return this._SelectSheetIndex; }
            set
            {
                if (this._SelectSheetIndex != value)
                {
                    this._SelectSheetIndex = value;
                    this.RaisePropertyChanged("SelectSheetIndex");
                }
            }
        }

        /// <summary>
        /// 列名和所有excel列表
        /// </summary>
        private ObservableCollection<ComBoxEditData> _TemplateColumns;

        /// <summary>
        /// 列名和所有excel列表
        /// </summary>
        public ObservableCollection<ComBoxEditData> TemplateColumns
        {
            get { return this._TemplateColumns; }
            set
            {
                if (this._TemplateColumns != value)
                {
                    this._TemplateColumns = value;
                    this.RaisePropertyChanged("TemplateColumns");
                }
            }
        }

        /// <summary>
        /// 模板是否可见
        /// </summary>
        private Visibility _TemplateNameVisibility;

        /// <summary>
        /// 模板是否可见
        /// </summary>
        public Visibility TemplateNameVisibility
        {
            get { return this._TemplateNameVisibility; }
            set
            {
                if (this._TemplateNameVisibility != value)
                {
                    this._TemplateNameVisibility = value;
                    this.RaisePropertyChanged("TemplateNameVisibility");
                }
            }
        }

        /// <summary>
        /// 保存时是否保存为新模板
        /// </summary>
        private bool _IsCheckSave;

        /// <summary>
        /// 保存时是否保存为新模板
        /// </summary>
        public bool IsCheckSave
        {
            get { return this._IsCheckSave; }
            set
            {
                if (this._IsCheckSave != value)
                {
                    this._IsCheckSave = value;
                    this.RaisePropertyChanged("IsCheckSave");
                }
            }
        }

        /// <summary>
        /// 保存模板按钮是否激活
        /// </summary>
        private bool _CheckSaveIsEnabled = false;

        /// <summary>
        /// 保存模板按钮是否激活
        /// </summary>
        public bool CheckSaveIsEnabled
        {
            get { return this._CheckSaveIsEnabled; }
            set
            {
                if (this._CheckSaveIsEnabled != value)
                {
                    this._CheckSaveIsEnabled = value;
                    this.RaisePropertyChanged("CheckSaveIsEnabled");
                }
            }
        }

        /// <summary>
        /// 店铺类型是否激活
        /// </summary>
        private bool _ShopTypeEnabled;
        /// <summary>
        /// 店铺类型是否激活
        /// </summary>
        public bool ShopTypeEnabled
        {
            get { return this._ShopTypeEnabled; }
            set
            {
                if (this._ShopTypeEnabled != value)
                {
                    this._ShopTypeEnabled = value;
                    this.RaisePropertyChanged("ShopTypeEnabled");
                }
            }
        }

        /// <summary>
        /// 模板名称
        /// </summary>
        private string _TemplateName = "";

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName
        {
            get { return this._TemplateName; }
            set
            {
                if (this._TemplateName != value)
                {
                    this._TemplateName = value;
                    this.RaisePropertyChanged("TemplateName");
                }
            }
        }

        /// <summary>
        /// 模板名称是否激活
        /// </summary>
        private bool _TemplateNameIsEnabled;

        /// <summary>
        /// 模板名称是否激活
        /// </summary>
        public bool TemplateNameIsEnabled
        {
            get { return this._TemplateNameIsEnabled; }
            set
            {
                if (this._TemplateNameIsEnabled != value)
                {
                    this._TemplateNameIsEnabled = value;
                    this.RaisePropertyChanged("TemplateNameIsEnabled");
                }
            }
        }

        /// <summary>
        /// 打开Excel按钮显示文本
        /// </summary>
        private string _OpenExcelName;

        /// <summary>
        /// 打开Excel按钮显示文本
        /// </summary>
        public string OpenExcelName
        {
            get { return this._OpenExcelName; }
            set
            {
                if (this._OpenExcelName != value)
                {
                    this._OpenExcelName = value;
                    this.RaisePropertyChanged("OpenExcelName");
                }
            }
        }

        /// <summary>
        /// 客户分类列表
        /// </summary>
        private ObservableCollection<CodeNameListItem> _ShopTypeList;

        /// <summary>
        /// 客户分类列表
        /// </summary>
        public ObservableCollection<CodeNameListItem> ShopTypeList
        {
            get { return this._ShopTypeList; }
            set
            {
                if (this._ShopTypeList != value)
                {
                    this._ShopTypeList = value;
                    this.RaisePropertyChanged("ShopTypeList");
                }
            }
        }

        /// <summary>
        /// 选择的客户分类
        /// </summary>
        private CodeNameListItem _SelectedShopType;

        /// <summary>
        /// 选择的客户分类
        /// </summary>
        public CodeNameListItem SelectedShopType
        {
            get { return _SelectedShopType; }
            set
            {
                if (this._SelectedShopType != value)
                {
                    this._SelectedShopType = value;
                    this.RaisePropertyChanged("SelectedShopType");
                }
            }
        }

        public CustomTradeTemplateViewModel(string filePath)
        {
            // Only the path is recorded here; nothing is read until Init runs. CSV detection
            // relies solely on the extension, compared case-insensitively, so data.CSV counts as
            // CSV, while a CSV file with another extension goes to the NPOI workbook reader.
            this.ExcelPath = filePath;
            this.ExcelFileName = Path.GetFileName(filePath);
            this.IsCsvFile = Path.GetExtension(filePath).Equals(".csv", StringComparison.OrdinalIgnoreCase);
            // Each command wraps a parameterless handler. The view must execute
            // TitleRowIndexChangedCommand, SheetChangedCommand and TemplateChangeCommand after
            // changing the matching property, because the property setters do not call these
            // handlers.
            this.CheckSaveCommand = new DelegateCommand(this.CheckSaveChangeCommand);
            this.TitleRowIndexChangedCommand = new DelegateCommand(this.TitleRowIndexChanged);
            this.SheetChangedCommand = new DelegateCommand(this.SheetChanged);
            this.TemplateChangeCommand = new DelegateCommand(this.SelectTemplateChange);
            this.OpenExcelCommand = new DelegateCommand(this.OpenExcel);
        }

        /// <summary>
        /// 初始化方法
        /// </summary>
        public void Init()
        {
            // Shop types are filled first because SelectTemplateChange later searches ShopTypeList
            // by code. The first entry becomes the default selection, and an empty list leaves
            // SelectedShopType null.
            ShopTypeList = new ObservableCollection<CodeNameListItem>();
            foreach (string type in ShopTypeInfo.AllCustomizedType)
            {
                ShopTypeList.Add(new CodeNameListItem(type, ShopTypeInfo.ShopType2Cn(type)));
            }
            if (ShopTypeList.Count > 0)
            {
                this.SelectedShopType = ShopTypeList[0];
            }
            // Order matters here. LoadExcelSheetNameList sets SelectSheet to the first sheet, and
            // LoadTemplateColumns needs that name to choose the sheet whose header row it reads.
            // CSV files need no sheet.
            LoadTemplateList();
            this.LoadExcelSheetNameList();
            this.LoadTemplateColumns();
        }

        /// <summary>
        /// 加载模板列表
        /// </summary>
        private void LoadTemplateList()
        {
            // The list is rebuilt from scratch on each call and only lists .xml files directly
            // inside the template folder, not in subfolders.
            this.TemplateList = new ObservableCollection<string>();
            DirectoryInfo TheFolder = new DirectoryInfo(SysConfig.ImportTradeTemplatePath);
            //遍历文件   
            FileInfo[] fileInfos = TheFolder.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
            // 默认模板放在第一位
            this.TemplateList.Add(ExcelTemplateName);
            // Each template name is its file name with the .xml text removed, so Shop.xml becomes
            // Shop. SelectTemplateChange and SaveTemplateXml append .xml again to reach the same
            // file.
            for (int i = 0; i < fileInfos.Length; i++)
            {
                FileInfo NextFolder = fileInfos[i];
                this.TemplateList.Add(NextFolder.Name.Replace(".xml", ""));
            }
            // Selects the default first entry, so a freshly opened dialog starts with no stored
            // mapping applied.
            SelectTemplate = ExcelTemplateName;
        }

        /// <summary>
        /// 加载Excel表格名称
        /// </summary>
        private void LoadExcelSheetNameList()
        {
            try
            {
                // CSV files have no sheets, so SheetList stays as it was (null on the first call)
                // and SelectSheet stays unset. LoadTemplateColumns then takes its CSV branch, and
                // SelectTemplateChange skips restoring a sheet index.
                if (!this.IsCsvFile)
                {
                    this.SheetList = new ObservableCollection<string>();
                    this.TemplateColumns = new ObservableCollection<ComBoxEditData>();
                    using (FileStream fs = new FileStream(ExcelPath, FileMode.Open, FileAccess.Read))
                    {
                        // Constructing an HSSFWorkbook parses the whole stream as the binary .xls
                        // format. A file in another format makes it throw, and the catch below
                        // handles that.
                        HSSFWorkbook xlWorkbook = new HSSFWorkbook(fs);

                        //获取sheet数量
                        int count = xlWorkbook.NumberOfSheets;
                        for (int i = 0; i < count; i++)
                        {
                            this.SheetList.Add(xlWorkbook.GetSheetName(i));
                        }
                        if (this.SheetList.Count > 0)
                        {
                            // Defaults to the first sheet; an empty workbook leaves SelectSheet
                            // unchanged.
                            this.SelectSheet = this.SheetList[0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMessage = ex.Message;
                // Exception texts that begin with this prefix are replaced by a fixed prompt
                // asking the user to check whether another program has the file open. Any other
                // message is shown as it is. Nothing is rethrown, so Init goes on to its next
                // step.
                if (errorMessage.StartsWith("错误信息："))
                {
                    errorMessage = "选择的文件无法识别，请检查文件是否被其他程序打开";
                }
                MessageBoxHelper.ShowMessage(errorMessage, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// 加载需要映射模板中的Excel列
        /// </summary>
        public void LoadTemplateColumns()
        {
            try
            {
                // The file is reopened on every call, so each change of header row or sheet
                // reflects the file's current content on disk.
                using (FileStream fs = new FileStream(ExcelPath, FileMode.Open, FileAccess.Read))
                {
                    ObservableCollection<string> list = new ObservableCollection<string>();
                    if (!IsCsvFile)
                    {
                        HSSFWorkbook xlWorkbook = new HSSFWorkbook(fs);

                        // Without a selected sheet name, the Excel branch reads nothing and every
                        // field gets an empty choice list.
                        if (!string.IsNullOrEmpty(this.SelectSheet))
                        {
                            int sheetIndex = xlWorkbook.GetSheetIndex(this.SelectSheet);
                            var sheet = (HSSFSheet)xlWorkbook.GetSheetAt(sheetIndex);
                            IEnumerator rows = sheet.GetRowEnumerator();

                            // rowIndex counts the rows the enumerator yields, starting at 1, so it
                            // can be compared with TitleRowIndex directly. NPOI only enumerates
                            // rows that are stored in the file, so rows with no stored record are
                            // not counted. For example, TitleRowIndex 3 reads the third row
                            // returned.
                            int rowIndex = 1;

                            while (rows.MoveNext())
                            {
                                if (rowIndex == this.TitleRowIndex)
                                {
                                    var row = (HSSFRow)rows.Current;
                                    int cellCount = row.LastCellNum;
                                    // The leading empty string gives each field's combo a blank
                                    // choice for leaving the field unmapped; only the Excel branch
                                    // adds it.
                                    list.Add("");
                                    // LastCellNum is one past the last cell index, so this visits
                                    // indexes 0 to LastCellNum-1. Blank header cells are skipped,
                                    // so the option list can be shorter than the row and does not
                                    // keep column positions.
                                    for (int i = 0; i < cellCount; i++)
                                    {
                                        string cell = ExcelCellReader.GetCellText(row, i);
                                        if (!string.IsNullOrEmpty(cell))
                                        {
                                            list.Add(cell);
                                        }
                                    }
                                    // Only the header row is needed, so reading stops once it has
                                    // been processed. If TitleRowIndex is 0, negative or beyond
                                    // the last row, no row matches and the list stays empty.
                                    break;
                                }
                                rowIndex++;
                            }
                        }
                    }
                    else
                    {
                        char splitChar = ',';//设置分隔符号
                        // Files without a byte order mark are decoded with Encoding.Default, which
                        // is the system ANSI code page on .NET Framework and UTF-8 on .NET Core
                        // and later.
                        using (var sr = new StreamReader(fs, Encoding.Default))
                        {
                            // lineIndex numbers text lines from 1 to match TitleRowIndex; unlike
                            // the Excel branch, blank lines are counted.
                            var lineIndex = 1;
                            sr.BaseStream.Seek(0, SeekOrigin.Begin); //流永远返回第一行 
                            string strLine = string.Empty;
                            while ((strLine = sr.ReadLine()) != null)
                            {
                                if (lineIndex == TitleRowIndex)
                                {
                                    // Only the single header line goes to the CSV parser. The
                                    // first parsed record supplies the column names, and empty
                                    // fields are dropped.
                                    string[][] headerRows = CsvParser.ParseCsv(strLine);
                                    if (headerRows.Length > 0)
                                    {
                                        var rows = headerRows[0];
                                        for (var i = 0; i < rows.Length; i++)
                                        {
                                            if (!string.IsNullOrEmpty(rows[i]))
                                            {
                                                list.Add(rows[i]);
                                            }
                                        }
                                        // Stops after the header line. If the parser returns no
                                        // record for that line, reading continues and lineIndex
                                        // moves past TitleRowIndex, so no later line matches and
                                        // the list stays empty.
                                        break;
                                    }
                                }
                                lineIndex++;
                            }
                        }
                    }
                    // Builds a new collection only after the file has been read, so earlier
                    // selections are discarded and a template must be applied again through
                    // SelectTemplateChange. Every entry shares the same list instance as its
                    // option source and gets an empty initial selection plus a resource text as
                    // its color. SaveCommandExecute checks that color against resources 29408 and
                    // 29572 to decide which fields must be mapped.
                    this.TemplateColumns = new ObservableCollection<ComBoxEditData>();
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233526), GetResourceText(19062), list, "", GetResourceText(29408)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233540), GetResourceText(18960), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233554), GetResourceText(19298), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233568), GetResourceText(18716), list, "", GetResourceText(29408)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233580), GetResourceText(18744), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233594), GetResourceText(18774), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233608), GetResourceText(18802), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233622), GetResourceText(18838), list, "", GetResourceText(29408)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233636), GetResourceText(18934), list, "", GetResourceText(114832)));
                    // These two entries are the only ones with the color text of resource 29572.
                    // SaveCommandExecute rejects the mapping only when both are empty, so at least
                    // one of them must be chosen.
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233652), GetResourceText(18902), list, "", GetResourceText(29572)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233668), GetResourceText(18872), list, "", GetResourceText(29572)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233684), GetResourceText(19130), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233698), GetResourceText(19258), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233710), GetResourceText(19180), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233720), GetResourceText(19272), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233734), GetResourceText(20142), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233748), GetResourceText(20012), list, "", GetResourceText(29408)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233762), GetResourceText(20076), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233784), GetResourceText(20054), list, "", GetResourceText(29408)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233798), GetResourceText(233812), list, "", GetResourceText(29408)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233834), GetResourceText(20032), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233848), GetResourceText(20116), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233862), GetResourceText(70268), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233876), GetResourceText(20828), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233890), GetResourceText(233904), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233926), GetResourceText(19352), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233940), GetResourceText(72334), list, "", GetResourceText(114832)));
                    TemplateColumns.Add(new ComBoxEditData(GetResourceText(233954), GetResourceText(233968), list, "", GetResourceText(114832)));
                }
            }
            catch (Exception ex)
            {
                // Handled the same way as in LoadExcelSheetNameList. A failure while reading
                // leaves TemplateColumns as it was before this call, because the new collection is
                // assigned only after reading finishes.
                string errorMessage = ex.Message;
                if (errorMessage.StartsWith("错误信息："))
                {
                    errorMessage = "选择的文件无法识别，请检查文件是否被其他程序打开";
                }
                MessageBoxHelper.ShowMessage(errorMessage, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion

        #region 命令

        /// <summary>
        /// checkbox选中状态改变时触发的响应命令
        /// </summary>
        private void CheckSaveChangeCommand()
        {
            // TemplateNameVisibility follows the checkbox. The name field is editable only when
            // the default first entry is selected and saving is checked, because a stored template
            // is saved again under its own name.
            if (this.IsCheckSave)
            {
                this.TemplateNameVisibility = Visibility.Visible;
            }
            else
            {
                this.TemplateNameVisibility = Visibility.Collapsed;
            }
            if (this.SelectTemplate == this.ExcelTemplateName)
            {
                this.TemplateNameIsEnabled = this.IsCheckSave;
            }
            else
            {
                this.TemplateNameIsEnabled = false;
            }
        }

        /// <summary>
        /// 保存前进行验证逻辑
        /// </summary>
        public DelegateCommand CheckSaveCommand { get; set; }

        /// <summary>
        /// 当表头从第几行开始改变时
        /// </summary>
        public DelegateCommand TitleRowIndexChangedCommand { get; set; }

        /// <summary>
        /// 当表格名称改变时
        /// </summary>
        public DelegateCommand SheetChangedCommand { get; set; }

        /// <summary>
        /// 当前选择的模板发生改变
        /// </summary>
        public DelegateCommand TemplateChangeCommand { get; set; }

        /// <summary>
        /// 打开Excel
        /// </summary>
        public DelegateCommand OpenExcelCommand { get; set; }

        /// <summary>
        /// 当前header行从哪行开始改变
        /// </summary>
        private void TitleRowIndexChanged()
        {
            // Rereads the header from the newly chosen row. Existing field selections are lost
            // because LoadTemplateColumns builds new entries.
            this.LoadTemplateColumns();
        }

        /// <summary>
        /// 当前选择的表格发生改变
        /// </summary>
        private void SheetChanged()
        {
            // Rereads headers from the newly selected sheet, found by name, and again rebuilds
            // every field entry.
            this.LoadTemplateColumns();
        }

        /// <summary>
        /// 打开excel
        /// </summary>
        private void OpenExcel()
        {
            // docFileName stays empty when no template is selected or the name has no entry in the
            // map, and the method then returns without any message.
            string docFileName = string.Empty;
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
            string tempPath = Path.GetTempPath();
            string templateName = this.SelectTemplate;
            if (templateName != null)
            {
                // The map is static and built on first use, so all instances share it and its
                // resource texts are read once per process.
                if (templateDocFiles == null)
                {
                    templateDocFiles = new Dictionary<string, string>(16)
                    {
                        { GetResourceText(234006), GetResourceText(234358) },
                        { GetResourceText(234026), GetResourceText(234390) },
                        { GetResourceText(234046), GetResourceText(234422) },
                        { GetResourceText(234066), GetResourceText(234454) },
                        { GetResourceText(234088), GetResourceText(234488) },
                        { GetResourceText(234112), GetResourceText(234524) },
                        { GetResourceText(234134), GetResourceText(234558) },
                        { GetResourceText(234162), GetResourceText(234590) },
                        { GetResourceText(234184), GetResourceText(234616) },
                        { GetResourceText(234208), GetResourceText(234644) },
                        { GetResourceText(234230), GetResourceText(234678) },
                        { GetResourceText(234252), GetResourceText(234712) },
                        { GetResourceText(234276), GetResourceText(234748) },
                        { GetResourceText(234296), GetResourceText(234780) },
                        { GetResourceText(234320), GetResourceText(234816) },
                        { GetResourceText(234340), GetResourceText(234844) }
                    };
                }
                // The lookup uses the default string comparer, so the template name must match the
                // resource text exactly, including case.
                if (!templateDocFiles.TryGetValue(templateName, out docFileName))
                {
                    docFileName = string.Empty;
                }
            }
            if (docFileName.Length <= 0)
            {
                return;
            }

            // The mapped file name is looked up inside SysConfig.DocPath. If it is not there, a
            // warning is shown and nothing is opened.
            string docFile = Path.Combine(SysConfig.DocPath, docFileName);
            if (!File.Exists(docFile))
            {
                MessageBoxHelper.ShowMessage(GetResourceText(196814), GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The document is opened from a copy in the user's temp folder. An existing copy there
            // is reused and not refreshed, so changes to the source document appear only after
            // that temp copy is removed.
            string tempFile = Path.Combine(tempPath, docFileName);
            if (!File.Exists(tempFile))
            {
                File.Copy(docFile, tempFile, true);
            }

            // Only FileName is set, so whether the shell opens the file with its associated
            // program depends on UseShellExecute, which defaults to true on .NET Framework.
            psi.FileName = tempFile;
            try
            {
                System.Diagnostics.Process.Start(psi);
            }
            catch (System.Exception ex)
            {
                // A failure to start the viewer is shown with the exception text and otherwise
                // ignored.
                MessageBoxHelper.ShowMessage(ex.Message, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// 当前选择的模板发生改变，加载模板映射
        /// </summary>
        private void SelectTemplateChange()
        {
            // The path is built from the selected name. Selecting the default first entry, or a
            // template whose file no longer exists, leads to the first branch, which clears the
            // name and lets the user type one when saving is checked.
            string xmlFile = Path.Combine(SysConfig.ImportTradeTemplatePath, this.SelectTemplate + ".xml");
            if (!File.Exists(xmlFile))
            {
                this.TemplateName = "";
                this.TemplateNameIsEnabled = this.IsCheckSave;
            }
            else
            {
                this.TemplateNameIsEnabled = false;
                XmlDocument doc = new XmlDocument();
                // Setting XmlResolver to null stops XmlDocument from fetching external DTDs or
                // entities while loading.
                doc.XmlResolver = null;
                doc.Load(xmlFile);

                // Attribute names come from resource texts that SaveTemplateXml also uses when
                // writing, so the two must stay in step for templates to round-trip.
                XmlNode tempNode = doc.DocumentElement.Attributes.GetNamedItem(GetResourceText(233016));
                if (tempNode != null && tempNode.Value.Length > 0)
                {
                    // The stored header row replaces the current value only when the attribute is
                    // present and not empty.
                    this.TitleRowIndex = Convert.ToInt32(tempNode.Value);
                }

                tempNode = doc.DocumentElement.Attributes.GetNamedItem(GetResourceText(233102));
                int sheetIndex;
                // The saved sheet index is applied only when sheets were loaded (SheetList is null
                // for CSV files) and it lies between 0 and Count-1. With three sheets, index 2 is
                // accepted and index 3 is ignored.
                if (this.SheetList != null && int.TryParse(tempNode.Value, out sheetIndex) && sheetIndex >= 0 && sheetIndex < this.SheetList.Count)
                {
                    this.SelectSheetIndex = sheetIndex;
                }

                tempNode = doc.DocumentElement.Attributes.GetNamedItem(GetResourceText(234878));
                // Shop types are matched by code. An unknown code selects a blank placeholder item
                // that is not in ShopTypeList, so the code saved later would be empty.
                CodeNameListItem shopType = this.ShopTypeList.FirstOrDefault(o => o.Code.Equals(tempNode.Value));
                if (shopType == null)
                {
                    this.SelectedShopType = new CodeNameListItem("", "");
                }
                else
                {
                    this.SelectedShopType = shopType;
                }

                this.TemplateName = this.SelectTemplate;

                // All selections are cleared first, so fields missing from the template end up
                // unmapped instead of keeping earlier choices.
                foreach (ComBoxEditData item in this.TemplateColumns)
                {
                    item.ComBoxSelectItem = null;
                }

                // Each child element holds a field name and a chosen header text. A choice is
                // restored only if the field exists and the current header list still contains
                // that text, so a template made for a file with different headers applies only in
                // part.
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    string colName = GetChildNodeValue(node, GetResourceText(234890));
                    ComBoxEditData column = this.TemplateColumns.FirstOrDefault(o => o.ColName.Equals(colName));
                    string selectItem = GetChildNodeValue(node, GetResourceText(63346));
                    if (column != null && column.ComBoxData.Contains(selectItem))
                    {
                        column.ComBoxSelectItem = selectItem;
                    }
                }
            }

            // Names ending in the suffix from resource 234900 mark fixed templates. For these,
            // saving as a template and changing the shop type are disabled, and OpenExcelName is
            // filled from a format text with the template name. Other names reset all three and
            // clear OpenExcelName.
            if (!this.TemplateName.EndsWith(GetResourceText(234900)))
            {
                this.IsFixedTemplate = false;
                this.CheckSaveIsEnabled = true;
                this.ShopTypeEnabled = true;
                this.OpenExcelName = string.Empty;
            }
            else
            {
                this.IsFixedTemplate = true;
                this.CheckSaveIsEnabled = false;
                this.ShopTypeEnabled = false;
                this.OpenExcelName = string.Format(GetResourceText(234912), this.TemplateName);
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            // 检查文件是否被其他程序占用
            try
            {
                // Moving the file onto its own path serves as a probe. Any exception is treated as
                // the file being unavailable, and the save stops before any other check.
                File.Move(ExcelPath, ExcelPath);
            }
            catch (Exception)
            {
                MessageBoxHelper.ShowMessage(GetResourceText(196962), GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // First rule: every field whose color equals resource 29408 must have a selection.
            // Fixed templates get a different message text.
            List<ComBoxEditData> list = TemplateColumns
                .Where(c => c.Color.Equals(GetResourceText(29408)) && string.IsNullOrEmpty(c.ComBoxSelectItem))
                .ToList();
            if (list.Count > 0)
            {
                string message = this.IsFixedTemplate ? GetResourceText(234964) : GetResourceText(234938);
                MessageBoxHelper.ShowMessage(message, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Second rule: LoadTemplateColumns gives the 29572 group two fields, so a count of 2
            // means both are empty. With one mapped and one empty the count is 1 and the check
            // passes.
            list = TemplateColumns
                .Where(c => c.Color.Equals(GetResourceText(29572)) && string.IsNullOrEmpty(c.ComBoxSelectItem))
                .ToList();
            if (list.Count == 2)
            {
                string message = this.IsFixedTemplate ? GetResourceText(234964) : GetResourceText(235006);
                MessageBoxHelper.ShowMessage(message, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The name checks apply only when a new template is saved from the default entry. A
            // selected stored template is rewritten under its existing name without them.
            if (this.IsCheckSave)
            {
                if (this.SelectTemplate == this.ExcelTemplateName)
                {
                    if (string.IsNullOrEmpty(this.TemplateName))
                    {
                        MessageBoxHelper.ShowMessage(GetResourceText(235032), GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    if (this.TemplateName.EndsWith(GetResourceText(234900)))
                    {
                        MessageBoxHelper.ShowMessage(GetResourceText(235052), GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    // Rejects names already listed in TemplateList, so saving from the default
                    // entry does not replace an existing template file of that name.
                    if (TemplateList.Contains(this.TemplateName))
                    {
                        MessageBoxHelper.ShowMessage(GetResourceText(235086), GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                //保存模板文件
                this.SaveTemplateXml();
            }

            // The window closes before the callback runs. The caller must assign hander before
            // saving, because it is invoked directly.
            win.Close();

            // Only mapped fields are passed on, the same set that SaveTemplateXml writes.
            List<ComBoxEditData> columnsList = TemplateColumns
                .Where(c => !string.IsNullOrEmpty(c.ComBoxSelectItem))
                .ToList();

            this.hander.Invoke(columnsList, SelectTemplate, SelectedShopType.Code
                , TitleRowIndex, SelectSheet, IsCsvFile);
        }

        /// <summary>
        /// 保存模板映射到xml文件
        /// </summary>
        private void SaveTemplateXml()
        {
            // Builds one root element that carries the header row, sheet index and shop code as
            // attributes, plus one child element per mapped field holding the field name and the
            // chosen header text. SelectTemplateChange reads exactly this layout.
            XmlDocument doc1 = new XmlDocument();
            XmlNode node1 = doc1.CreateElement(GetResourceText(235130));
            doc1.AppendChild(node1);

            XmlNode attr = doc1.CreateNode(XmlNodeType.Attribute, GetResourceText(233016), null);
            attr.Value = TitleRowIndex.ToString();
            node1.Attributes.SetNamedItem(attr);

            attr = doc1.CreateNode(XmlNodeType.Attribute, GetResourceText(233102), null);
            attr.Value = SelectSheetIndex.ToString();
            node1.Attributes.SetNamedItem(attr);

            attr = doc1.CreateNode(XmlNodeType.Attribute, GetResourceText(234878), null);
            // The code is written as it is, so the blank placeholder from SelectTemplateChange
            // produces an empty attribute.
            attr.Value = SelectedShopType.Code;
            node1.Attributes.SetNamedItem(attr);

            foreach (ComBoxEditData item in this.TemplateColumns.Where(c => !string.IsNullOrEmpty(c.ComBoxSelectItem)))
            {
                XmlNode node2 = doc1.CreateElement(GetResourceText(235144));
                XmlNode node = doc1.CreateElement(GetResourceText(234890));
                node.InnerText = item.ColName;
                node2.AppendChild(node);
                node = doc1.CreateElement(GetResourceText(63346));
                node.InnerText = item.ComBoxSelectItem;
                node2.AppendChild(node);
                node1.AppendChild(node2);
            }

            // The file is named after TemplateName. For a stored template this is its own name, so
            // XmlDocument.Save replaces its file.
            string str = Path.Combine(SysConfig.ImportTradeTemplatePath, this.TemplateName + ".xml");
            //设置保存为非空白的xml文档
            doc1.PreserveWhitespace = true;
            doc1.Save(str);
        }

        /// <summary>
        /// Treats childNodeName as an XPath expression relative to n, so a plain element name
        /// selects the first direct child with that name. A missing child yields an empty string
        /// instead of null, which keeps the comparisons in SelectTemplateChange from failing.
        /// </summary>
        public static string GetChildNodeValue(XmlNode n, string childNodeName)
        {
            var cn = n.SelectSingleNode(childNodeName);
            var r = "";
            if (cn != null)
            {
                r = cn.InnerText;
            }
            else
            {
                r = "";
            }
            return r;
        }

        /// <summary>
        /// 获取资源文本
        /// </summary>
        private static string GetResourceText(int id)
        {
            // Every user-visible text and XML element or attribute name in this class comes
            // through this lookup by numeric id.
            return Resources2.ResourceLookup.GetString2(id);
        }

        #endregion
    }
}
