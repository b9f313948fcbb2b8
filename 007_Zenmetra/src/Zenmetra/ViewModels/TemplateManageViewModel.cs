/*
 * Backs a window that lists the user's print templates in a DevExpress grid and lets the user add,
 * edit, copy, reorder, delete, export, import and bind them to printers and DlyCorp records.
 * Template rows come from the UserDlyForms business object and live in UserDlyFormsList. Each
 * template is also an XML file named after its FormName in SysConfig.TemplateFilePath, so rows and
 * files are kept in step by name. Most actions that change rows or files end by calling
 * LoadTemplates, which numbers unindexed rows and then runs RefreshTemplates. Printer-size
 * requests go through a WebSocketController whose events write the shared message field, and
 * SetPrinter reads that field afterwards.
 */
using Zenmetra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Zenmetra.Utility;
using Zenmetra.Helper;
using log4net;
using System.Reflection;
using Zenmetra.BLL;
using System.Collections.ObjectModel;
using Zenmetra.Controller.PrintController;
using Zenmetra.Views;
using Microsoft.Win32;
using System.Windows;
using System.Xml;
using System.IO;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using Dialogs;
using ConfigAccess;
using LoginSupport;
using ShopManagement;
using AppState;
using VersionNotices;
using Resources2;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Commands are created once in the constructor and bound by the view. The grid itself reaches
    /// the view model through GcTemplate, so most selection-based commands need the view to have
    /// set that property before they run.
    /// </summary>
    public class TemplateManageViewModel : ZenmetraViewModel
    {
        private string statusText;
        /// <summary>
        /// Logger named after this class. Exceptions from the search, service, delete and copy
        /// paths are written here rather than shown to the user.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private UserDlyForms userDlyFormsBll;
        static readonly Shop shopBll = new Shop();
        /// <summary>
        /// Used in the filter string of both the export save dialog and the import open dialog, so
        /// both dialogs offer the same package file type.
        /// </summary>
        private string packageExtension;
        /// <summary>
        /// Set at the end of Init to the shop selected in ShoplistBinding. It is null when no saved
        /// shop matches the filtered list.
        /// </summary>
        ShopInfo shopInfo;
        /// <summary>
        /// Sends printer-size requests. Its two events, subscribed in the constructor, report back
        /// by writing message.
        /// </summary>
        WebSocketController ws;
        /// <summary>
        /// Written only by OnError and OnSetPrinter, and read by SetPrinter after it has sent every
        /// request, so it holds the text of whichever event came last.
        /// </summary>
        string message;
        private bool isEnable;
        private ObservableCollection<UserDlyFormsInfo> userDlyFormsList;
        private GridControl gcTemplate;
        private bool isESelectPrinter;
        private ShoplistBindingViewModel shoplistBinding;
        /// <summary>
        /// Created and shown by Init. RefreshTemplates closes it before its install prompt, so that
        /// path needs Init to have created it.
        /// </summary>
        ProgressWindow progress;
        public DevExpress.Mvvm.DelegateCommand ExportCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand ImportCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand CloudSaveCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand DlyCorpCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand SysTemplateCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand AddCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand AddCNCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand AddNewCNCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand AddSingleCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand AddDzCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand<System.Windows.Controls.CheckBox> CheckAllCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand UpdateBindingCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand DeleteTemplateCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand CopyTemplateCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand EditTemplateCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand UpMoveCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand DownMoveCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand RefreshCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand CheckESelectPrinterCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand<DevExpress.Xpf.Grid.GridControl> SettingPrinterCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand<DevExpress.Xpf.Grid.GridControl> BatchDeleteTemplateCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand SetPrinterCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand<Zenmetra.Models.UserDlyFormsInfo> EditServiceCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand<Zenmetra.Models.UserDlyFormsInfo> DzmdUseSearchCommand { get; set; }
        /// <summary>
        /// Subscribes to the websocket events before any command exists, so printer requests always
        /// have their result handlers attached. The shop list keeps only the loaded shops accepted
        /// by the static predicate near the end of the class, and it is built once here and not
        /// reloaded later.
        /// </summary>
        public TemplateManageViewModel()
        {
            userDlyFormsBll = new UserDlyForms();
            ws = new WebSocketController();
            ws.ErrorEvent += OnError;
            ws.SetPrinterEvent += OnSetPrinter;
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo>(ShopLoader.LoadShopCollection().List.Where(IsTaoBaoOrCaiNiao)) };
            ExportCommand = new DevExpress.Mvvm.DelegateCommand(ExportTemplates);
            ImportCommand = new DevExpress.Mvvm.DelegateCommand(ImportTemplates);
            CloudSaveCommand = new DevExpress.Mvvm.DelegateCommand(CloudSave);
            DlyCorpCommand = new DevExpress.Mvvm.DelegateCommand(ShowDlyCorp);
            SysTemplateCommand = new DevExpress.Mvvm.DelegateCommand(ShowSysTemplate);
            AddCommand = new DevExpress.Mvvm.DelegateCommand(AddTemplate);
            AddCNCommand = new DevExpress.Mvvm.DelegateCommand(AddCaiNiaoTemplate);
            AddNewCNCommand = new DevExpress.Mvvm.DelegateCommand(InstallNewCaiNiao);
            AddSingleCommand = new DevExpress.Mvvm.DelegateCommand(AddSingleTemplate);
            AddDzCommand = new DevExpress.Mvvm.DelegateCommand(AddDzTemplate);
            CheckAllCommand = new DevExpress.Mvvm.DelegateCommand<CheckBox>(CheckAll);
            UpdateBindingCommand = new DevExpress.Mvvm.DelegateCommand(UpdateBinding);
            DeleteTemplateCommand = new DevExpress.Mvvm.DelegateCommand(DeleteTemplate);
            CopyTemplateCommand = new DevExpress.Mvvm.DelegateCommand(CopyTemplate);
            EditTemplateCommand = new DevExpress.Mvvm.DelegateCommand(EditTemplate);
            UpMoveCommand = new DevExpress.Mvvm.DelegateCommand(MoveUp);
            DownMoveCommand = new DevExpress.Mvvm.DelegateCommand(MoveDown);
            RefreshCommand = new DevExpress.Mvvm.DelegateCommand(LoadTemplates);
            CheckESelectPrinterCommand = new DevExpress.Mvvm.DelegateCommand(SaveESelectPrinter);
            SettingPrinterCommand = new DevExpress.Mvvm.DelegateCommand<GridControl>(SettingPrinter);
            BatchDeleteTemplateCommand = new DevExpress.Mvvm.DelegateCommand<GridControl>(BatchDeleteTemplates);
            SetPrinterCommand = new DevExpress.Mvvm.DelegateCommand(SetPrinter);
            EditServiceCommand = new DevExpress.Mvvm.DelegateCommand<UserDlyFormsInfo>(EditService);
            DzmdUseSearchCommand = new DevExpress.Mvvm.DelegateCommand<UserDlyFormsInfo>(ShowDzmdUseSearch);
        }
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes. As in every property below,
        /// the property name passed to it comes from the resource table.
        /// </summary>
        public bool IsEnable
        {
            get { return isEnable; }
            set
            {
                if (isEnable != value)
                {
                    isEnable = value;
                    RaisePropertyChanged(GetResourceString(71752));
                }
            }
        }
        /// <summary>
        /// Most reload paths replace the whole collection, so the grid rebinds through the change
        /// notification. In-place Add and Remove are used only by CopyTemplate and the two delete
        /// methods.
        /// </summary>
        public ObservableCollection<UserDlyFormsInfo> UserDlyFormsList
        {
            get
            {
                return userDlyFormsList;
            }
            set
            {
                if (userDlyFormsList != value)
                {
                    userDlyFormsList = value;
                    RaisePropertyChanged(GetResourceString(297054));
                }
            }
        }
        /// <summary>
        /// Set by the view. GetSelectedTemplates, UpdateBinding, EditTemplate, DeleteTemplate,
        /// CopyTemplate and both move commands read the grid through this property, so it must be
        /// set before any of them run.
        /// </summary>
        public GridControl GcTemplate
        {
            get
            {
                return gcTemplate;
            }
            set
            {
                if (gcTemplate != value)
                {
                    gcTemplate = value;
                    RaisePropertyChanged(GetResourceString(297090));
                }
            }
        }
        /// <summary>
        /// Bound to a checkbox. Init loads it from the config key that SaveESelectPrinter writes,
        /// so a change is kept across restarts only after that command has run.
        /// </summary>
        public bool IsESelectPrinter
        {
            get { return isESelectPrinter; }
            set
            {
                if (isESelectPrinter != value)
                {
                    isESelectPrinter = value;
                    RaisePropertyChanged(GetResourceString(297114));
                }
            }
        }
        /// <summary>
        /// Holds the filtered shop list and the selected shop. SaveDzmdShop stores the selection
        /// and Init restores it.
        /// </summary>
        public ShoplistBindingViewModel ShoplistBinding
        {
            get { return shoplistBinding; }
            set
            {
                if (shoplistBinding != value)
                {
                    shoplistBinding = value;
                    RaisePropertyChanged(GetResourceString(131610));
                }
            }
        }
        /// <summary>
        /// Opens a non-modal search window for one template row. Rows of MdType 3 need
        /// ShopLoader.DefaultLogin to be non-null, and rows of MdType 1 need
        /// ShopLoader.GetLoginInfo() to return a login. Other types open without a login check. Any
        /// exception, including one caused by a null row, is logged and swallowed.
        /// </summary>
        private void ShowDzmdUseSearch(UserDlyFormsInfo c)
        {
            try
            {
                if (c.MdType == 3 && ShopLoader.DefaultLogin == null)
                {
                    MessageBoxHelper.ShowMessage(GetResourceString(297182));
                    return;
                }
                if (c.MdType == 1 && ShopLoader.GetLoginInfo() == null)
                {
                    MessageBoxHelper.ShowMessage(GetResourceString(297212));
                    return;
                }
                DzmdUseSearch DzView = new DzmdUseSearch(c);
                DzView.Show();
            }
            catch(Exception ex)
            {
                log.ErrorFormat(GetResourceString(297238), ex);
            }
        }

        /// <summary>
        /// Opens the non-modal service-parameter window for the row passed by the command. A null
        /// row does nothing, and construction errors are only logged.
        /// </summary>
        private void EditService(UserDlyFormsInfo c)
        {
            try
            {
                if (c != null)
                {
                    SetServiceParams SetParams = new SetServiceParams(c);
                    SetParams.Show();
                }
            }
            catch(Exception ex)
            {
                log.ErrorFormat(GetResourceString(297304), ex);
            }
        }

        /// <summary>
        /// Sends a printer-size request for each checked row, then judges the outcome from message.
        /// A non-blank message that differs from one resource string counts as a failure and is
        /// shown inside the error text. A blank message, or that resource string, leads to the
        /// success text. With nothing checked, only a notice is shown.
        /// </summary>
        private void SetPrinter()
        {
            var items = GetSelectedTemplates();
            if (items.Count == 0)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(297366), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            items.ForEach(SetPrinterSize);
            if (!string.IsNullOrWhiteSpace(message) && !message.Equals(GetResourceString(83422)))
            {
                MessageBoxHelper.ShowMessage(string.Format(GetResourceString(297398), message));
                return;
            }
            MessageBoxHelper.ShowMessage(GetResourceString(134190));
        }

        /// <summary>
        /// Does nothing once CNActiveHelper reports the component as installed. Otherwise it shows
        /// a notice and then the modal download window. A false or null result shows one message
        /// and stops. A confirmed download that CNActiveHelper.IsSameDirectory flags gets one more
        /// message.
        /// </summary>
        private void InstallNewCaiNiao()
        {
            if (CNActiveHelper.IsInstallNewCaiNiao)
            {
                return;
            }
            MessageBoxHelper.ShowMessage(GetResourceString(145576));
            var DownLoadCNWindow = new DownLoadNewCainiao();
            var columnResult = DownLoadCNWindow.ShowDialog();
            // The condition is true only for a dialog result of true. GetValueOrDefault already
            // yields false for null, and the same pattern guards every dialog result in this
            // class.
            if (!(columnResult.GetValueOrDefault() && columnResult.HasValue))
            {
                MessageBoxHelper.ShowMessage(GetResourceString(242752));
                return;
            }
            if (CNActiveHelper.IsSameDirectory)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(242688));
            }
        }
        /// <summary>
        /// Full reload, used when the window opens and after each move. It shows a progress window,
        /// loads templates, restores the printer checkbox and the saved shop, and then closes the
        /// progress window. The window is created first because LoadTemplates may close it through
        /// RefreshTemplates before showing the install prompt.
        /// </summary>
        public void Init()
        {
            LoginInfo dzmdShop = null;
            progress = new ProgressWindow(GetResourceString(296930));
            progress.Show();
            LoadTemplates();
            var PrinterNmae = AppConfigHelper.ReadConfigValue(GetResourceString(294468));
            // Compares against the same resource string that SaveESelectPrinter writes for true.
            // Any other stored value leaves the checkbox clear.
            IsESelectPrinter = PrinterNmae.Equals(GetResourceString(24776));
            // Cleared first so that no earlier selection survives when ResolveLoginInfo returns
            // null or returns a ShopId that is not in the filtered list.
            ShoplistBinding.ShoplistSelectedItem = null;
            dzmdShop = ShopDialogHelper.ResolveLoginInfo();
            if (dzmdShop != null)
            {
                ShoplistBinding.ShoplistSelectedItem = ShoplistBinding.ShopList.FirstOrDefault(o => o.ShopId.Equals(dzmdShop.ShopId));
            }
            shopInfo = ShoplistBinding.ShoplistSelectedItem;
            progress.CloseWin();
        }
        /// <summary>
        /// Reads all rows without cache and, in one transaction, gives each row whose IndexID is 0
        /// an index after the current maximum, in list order. For example, indexes 1, 2, 0, 0
        /// become 1, 2, 3, 4. When any row was renumbered, the list is read again so the grid shows
        /// the stored indexes; otherwise the first read is reused. RefreshTemplates then runs on
        /// the new list.
        /// </summary>
        private void LoadTemplates()
        {
            List<UserDlyFormsInfo> templates = userDlyFormsBll.GetListNoCache();
            bool reindexed = false;
            if (templates != null && templates.Count > 0)
            {
                // Taken once before any update, so the pre-increment hands each unindexed row the
                // next value in turn.
                int maxIndex = templates.Max(o => o.IndexID);
                var unordered = templates.Where(o => o.IndexID == 0);
                // The transaction is committed and its connection closed even when no row needed a
                // new index. The empty loop then simply writes nothing. A failed update closes the
                // connection too.
                using (var tran = DbAccess.GetDbTransaction())
                using (MySqlConnection conn = tran.Connection)
                {
                    foreach (var t in unordered)
                    {
                        userDlyFormsBll.UpdateIndex(t.UserFormId, ++maxIndex, tran);
                        reindexed = true;
                    }
                    tran.Commit();
                    tran.Connection.Close();
                }
            }
            UserDlyFormsList = reindexed ? new ObservableCollection<UserDlyFormsInfo>(userDlyFormsBll.GetListNoCache()) : new ObservableCollection<UserDlyFormsInfo>(templates);
            RefreshTemplates();
        }

        /// <summary>
        /// When CNActiveHelper reports the component missing, closes the progress window and runs
        /// the same download prompt as InstallNewCaiNiao. It returns early only when a confirmed
        /// download is flagged by IsSameDirectory. In every other case, including a logged
        /// exception, the list is passed through DlyHelper.LoadOrInitForms and replaced.
        /// </summary>
        private void RefreshTemplates()
        {
            try
            {
                if (!CNActiveHelper.IsInstallNewCaiNiao)
                {
                    // The progress window is closed here, before the modal prompt. progress must
                    // already exist, so this branch relies on Init having run.
                    progress.Close();
                    MessageBoxHelper.ShowMessage(GetResourceString(242600));
                    var DownLoadCNWindow = new DownLoadNewCainiao();
                    var columnResult = DownLoadCNWindow.ShowDialog();
                    if (!(columnResult.GetValueOrDefault() && columnResult.HasValue))
                    {
                        MessageBoxHelper.ShowMessage(GetResourceString(242752));
                    }
                    else if (CNActiveHelper.IsSameDirectory)
                    {
                        MessageBoxHelper.ShowMessage(GetResourceString(297420));
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat(GetResourceString(297480), ex);
            }
            UserDlyFormsList = new ObservableCollection<UserDlyFormsInfo>(DlyHelper.LoadOrInitForms(UserDlyFormsList.ToList()));
        }

        /// <summary>
        /// Opens the add window only when no template exists yet; with one or more rows it does
        /// nothing. The window receives the live collection rather than a copy of the list.
        /// </summary>
        public void ShowAddUserDlyTemplate()
        {
            if (UserDlyFormsList.Count == 0)
            {
                AddUserDlyTemplate window = new AddUserDlyTemplate(UserDlyFormsList);
                window.Show();
            }
        }
        /// <summary>
        /// Exports the checked rows as one package. Each row must have its XML file in the template
        /// folder. The first missing file stops the whole export with a message naming that form,
        /// and nothing is written. Files are loaded as KDPrintTemplate objects in checked order
        /// before the save dialog opens.
        /// </summary>
        private void ExportTemplates()
        {
            var items = GetSelectedTemplates();
            if (items.Count == 0)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(297570), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var exportTemplates = new List<KDPrintTemplate>();
            foreach (var item in items)
            {
                var strPath = System.IO.Path.Combine(Zenmetra.Utility.SysConfig.TemplateFilePath, item.FormName + GetResourceString(42100));
                if (!System.IO.File.Exists(strPath))
                {
                    MessageBoxHelper.ShowMessage(string.Format(GetResourceString(297602), item.FormName), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                var template = KDPrintTemplate.LoadFromFile(strPath);
                exportTemplates.Add(template);
            }
            ExportAndSaveTemplate(exportTemplates);
        }
        /// <summary>
        /// Asks for a target path, starting in the user's Personal folder, zips the templates
        /// there, and then offers to open the result. Cancelling the dialog writes nothing. Errors
        /// from zipping are not caught here. Only a failure to start the external process is shown,
        /// as an error box with the exception text.
        /// </summary>
        private void ExportAndSaveTemplate(List<KDPrintTemplate> exportTemplates)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = GetResourceString(297648);
            dlg.Filter = string.Format(GetResourceString(297670), packageExtension);
            dlg.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            dlg.FileName = GetResourceString(297722);
            var result = dlg.ShowDialog();
            if (result.GetValueOrDefault() && result.HasValue)
            {
                PrintTemplateArchive.PrintTemplateArchive.ZipPrintTemplates(exportTemplates, dlg.FileName);
                if (MessageBoxHelper.ShowMessage(GetResourceString(297744), GetResourceString(732), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        // Starts a program named by one resource string. Its argument is another
                        // resource string placed directly before the saved path.
                        System.Diagnostics.Process.Start(GetResourceString(270046), GetResourceString(270066) + dlg.FileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message, GetResourceString(270086), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }
        /// <summary>
        /// Imports a package made by the export path. The archive is unzipped into a work folder
        /// under SysConfig.TmpFolderPath, and each subfolder there is treated as one template.
        /// Top-level files with the template suffix go to the template folder, other top-level
        /// files go to a side folder, and files from the picture subfolder go to SysConfig.PicPath.
        /// An unzip failure shows a warning and stops before anything is copied.
        /// </summary>
        private void ImportTemplates()
        {
            var dialog = new OpenFileDialog();
            dialog.InitialDirectory = SysConfig.TemplateFilePath;
            dialog.Title = GetResourceString(297794);
            dialog.Filter = string.Format(GetResourceString(297670), packageExtension);
            dialog.Multiselect = false;
            var result = dialog.ShowDialog();
            if (!(result.GetValueOrDefault() && result.HasValue))
            {
                return;
            }
            var path = Path.Combine(SysConfig.TmpFolderPath, GetResourceString(297830));
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);// 如果文件夹不存在则新建
            }
            try
            {
                PrintTemplateArchive.PrintTemplateArchive.UnzipTemplates(dialog.FileName, path);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(string.Format(GetResourceString(297850), ex.Message), GetResourceString(110678), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var templatePath = SysConfig.TemplateFilePath;
            var picPath = SysConfig.PicPath;
            var otherPath = Path.Combine(SysConfig.DataRootPath, GetResourceString(277218));
            // Only immediate subfolders count; loose files at the top of the work folder are
            // ignored.
            var dirs = Directory.GetDirectories(path);
            // IsSkipAll and IsOverrideAll carry the user's choice for all remaining folders.
            // errCnt counts the skipped folders and feeds the summary message.
            bool IsSkipAll = false;
            bool IsOverrideAll = false;
            var errCnt = 0;
            try
            {
                foreach (var item in dirs)
                {
                    var templatefile = Directory.GetFiles(item);
                    string[] picFiles = null;
                    var picDir = Path.Combine(item, GetResourceString(277272));
                    if (Directory.Exists(picDir))
                    {
                        picFiles = Directory.GetFiles(picDir);
                    }
                    bool exists = false;
                    // A folder conflicts if any of its top-level files already exists where it
                    // would be copied. Once Override All has been chosen the check is not made at
                    // all, so later folders overwrite without asking.
                    if (!IsOverrideAll)
                    {
                        foreach (var file in templatefile)
                        {
                            var targetDir = file.EndsWith(GetResourceString(42100), StringComparison.OrdinalIgnoreCase) ? templatePath : otherPath;
                            exists = File.Exists(Path.Combine(targetDir, Path.GetFileName(file)));
                            if (exists)
                            {
                                break;
                            }
                        }
                    }
                    // While Skip All is in force, a conflicting folder is counted and passed over
                    // without a prompt. Folders with no conflict are still imported.
                    if (exists)
                    {
                        if (IsSkipAll)
                        {
                            errCnt++;
                            continue;
                        }
                        FileOverrideOption fileOverrideOption = new FileOverrideOption();
                        // The prompt names the folder by the part of its path after the last
                        // occurrence of a resource string.
                        fileOverrideOption.ViewModel.MsgInfo = string.Format(GetResourceString(297920), item.Substring(item.LastIndexOf(GetResourceString(23978)) + 1));
                        fileOverrideOption.ShowDialog();
                        // Any choice other than Override All, Skip or Skip All falls through, so
                        // the folder is imported. Override All also sets the flag for later
                        // folders.
                        if (fileOverrideOption.ViewModel.OverrideOption == OverrideOption.OverrideAll)
                        {
                            IsOverrideAll = true;
                        }
                        else if (fileOverrideOption.ViewModel.OverrideOption == OverrideOption.Skip)
                        {
                            errCnt++;
                            continue;
                        }
                        else if (fileOverrideOption.ViewModel.OverrideOption == OverrideOption.SkipAll)
                        {
                            errCnt++;
                            IsSkipAll = true;
                            continue;
                        }
                    }
                    // Every copy overwrites an existing file. Side files are copied and then
                    // skipped; only template files go on to be parsed and recorded.
                    foreach (var file in templatefile)
                    {
                        var filename = Path.GetFileName(file);
                        if (!file.EndsWith(GetResourceString(42100), StringComparison.OrdinalIgnoreCase))
                        {
                            File.Copy(file, Path.Combine(otherPath, filename), true);
                            continue;
                        }
                        File.Copy(file, Path.Combine(templatePath, filename), true);
                        string formName = Path.GetFileNameWithoutExtension(file);
                        XmlDocument doc = new XmlDocument();
                        // With XmlResolver set to null, XmlDocument does not fetch external
                        // resources referenced by the file while loading it.
                        doc.XmlResolver = null;
                        doc.Load(file);
                        // The template type is read as an integer from a named attribute on the
                        // root element. XmlHelper.GetInt is given 0 as its default.
                        int mdType = XmlHelper.GetInt(doc.DocumentElement.Attributes[GetResourceString(42366)], 0);
                        // Rows are matched by form name, which is the file name without its
                        // extension. A matching row gets the new type and DeleteStatus 0, so a
                        // deleted row becomes visible again. Otherwise a new row is inserted with
                        // DlyCorpId 0 and an empty match keyword, both of which UpdateBinding can
                        // set later.
                        UserDlyFormsInfo info = userDlyFormsBll.GetUserKDFormInfo(formName);
                        if (null != info)
                        {
                            info.MdType = mdType;
                            info.DeleteStatus = 0;
                            userDlyFormsBll.Update(info);
                        }
                        else
                        {
                            info = new UserDlyFormsInfo();
                            info.FormName = formName;
                            info.MdType = mdType;
                            info.DeleteStatus = 0;
                            info.DlyCorpId = 0;
                            info.MatchKeyword = "";
                            userDlyFormsBll.Insert(info);
                        }
                    }
                    // A picture is copied only when no file of that name exists in
                    // SysConfig.PicPath, so existing pictures are kept even under Override All.
                    if (picFiles != null)
                    {
                        foreach (var pic in picFiles)
                        {
                            var target = Path.Combine(picPath, Path.GetFileName(pic));
                            if (!File.Exists(target))
                            {
                                File.Copy(pic, target, true);
                            }
                        }
                    }
                }
                // The work folder is removed only on this path, after every subfolder was
                // processed without an exception. The catch below does not remove it.
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                // Counts are per folder, not per file. With 5 folders and 2 skipped, the message
                // reports 3 and 2. The extra sentence is added only when at least one folder was
                // imported.
                var msg = string.Format(GetResourceString(297992), dirs.Length - errCnt, errCnt);
                if (dirs.Length - errCnt > 0)
                {
                    msg = msg + GetResourceString(298056);
                }
                MessageBoxHelper.ShowMessage(msg, GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Information);
                // Reloads the grid, which also gives an index to any row whose IndexID is still 0.
                LoadTemplates();
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(string.Format(GetResourceString(298106), ex.Message), GetResourceString(110678), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// When ShopSyncService.isSyncEnabled is true, opens the non-modal backup window; otherwise
        /// only the version tip is shown. AddDzTemplate uses the same check.
        /// </summary>
        private void CloudSave()
        {
            if (ShopSyncService.isSyncEnabled)
            {
                BackupTemplate window = new BackupTemplate();
                window.Show();
                return;
            }
            VersionTipLauncher.ShowVersionTip();
        }
        /// <summary>
        /// Returns a new list of the rows that Ext_GetSelectedChecked picks from GcTemplate with
        /// false as its flag. SettingPrinter calls the same helper with true. SetPrinter and
        /// ExportTemplates use this method and treat an empty list as nothing to do.
        /// </summary>
        public List<UserDlyFormsInfo> GetSelectedTemplates()
        {
            return new List<UserDlyFormsInfo>(GridControlExtensions.Ext_GetSelectedChecked<UserDlyFormsInfo>(GcTemplate, false));
        }
        /// <summary>
        /// The window is modal, and the list is reloaded after it closes, however it was closed.
        /// </summary>
        private void ShowDlyCorp()
        {
            DlyCorp dlyWin = new DlyCorp() { };
            dlyWin.ShowDialog();
            LoadTemplates();
        }
        /// <summary>
        /// Same pattern as ShowDlyCorp: a modal window, then an unconditional reload.
        /// </summary>
        private void ShowSysTemplate()
        {
            SysTemplate window = new SysTemplate();
            window.ShowDialog();
            LoadTemplates();
        }
        /// <summary>
        /// Modal and opened with CnWorkType.Edit. Unlike the other add paths, this one does not
        /// reload the list afterwards.
        /// </summary>
        private void AddCaiNiaoTemplate()
        {
            SelectCaiNiaoCustomerTemplate window = new SelectCaiNiaoCustomerTemplate(CnWorkType.Edit);
            window.ShowDialog();
        }
        /// <summary>
        /// Non-modal, and given the live collection. No reload happens here, because the call
        /// returns as soon as the window is shown.
        /// </summary>
        private void AddSingleTemplate()
        {
            AddUserDlyTemplate window = new AddUserDlyTemplate(UserDlyFormsList);
            window.Show();
        }
        /// <summary>
        /// The designer opens only when the dialog is confirmed and a system template was chosen.
        /// It is created on that template's file with true as its second argument, and the list is
        /// reloaded after it closes. Cancelling or choosing nothing leaves the list untouched.
        /// </summary>
        private void AddTemplate()
        {
            AddDlyTemplate window = new AddDlyTemplate(ActionType.Add, false);
            var resut = window.ShowDialog();
            if (resut.GetValueOrDefault() && resut.HasValue && window.ViewModel.SelectedTemplate != null)
            {
                Views.Designer designer = new Views.Designer(window.ViewModel.SelectedTemplate.TemplateFile, true);
                designer.ShowDialog();
                LoadTemplates();
            }
        }
        /// <summary>
        /// Uses the same sync check as CloudSave. The designer is opened with a null file, and the
        /// list is reloaded after it closes.
        /// </summary>
        private void AddDzTemplate()
        {
            if (ShopSyncService.isSyncEnabled)
            {
                DzmdDesigner d = new DzmdDesigner(null);
                d.ShowDialog();
                LoadTemplates();
                return;
            }
            VersionTipLauncher.ShowVersionTip();
        }
        /// <summary>
        /// Sets IsSelected on every row from the header checkbox. Convert.ToBoolean maps a null
        /// IsChecked, the indeterminate state, to false, so that state clears all rows. Nothing
        /// happens when the list is null or empty.
        /// </summary>
        private void CheckAll(CheckBox e)
        {
            var models = UserDlyFormsList;
            if (models != null && models.Count > 0)
            {
                for (int i = 0; i < models.Count; i++)
                {
                    models[i].IsSelected = Convert.ToBoolean(e.IsChecked);
                }
            }
        }
        /// <summary>
        /// Edits the DlyCorp, printer and match keyword of the focused row. The dialog opens
        /// prefilled from the row, and only a confirmed result saves. If the chosen DlyCorp name
        /// differs from the row's current one, the template XML is updated first. The row fields
        /// are then set and written with DeleteStatus 0.
        /// </summary>
        private void UpdateBinding()
        {
            if (GcTemplate.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(296978));
                return;
            }
            UserDlyFormsInfo template = GcTemplate.SelectedItem as UserDlyFormsInfo;
            SaveDlyTemplate window = new SaveDlyTemplate(ActionType.View, template.DlyCorpId.ToString(), template.FormName);
            window.ViewModel.InputMatchKeyword = template.MatchKeyword;
            window.ViewModel.PrintersSelectedItem = template.PrinterName;
            var result = window.ShowDialog();
            if (!(result.GetValueOrDefault() && result.HasValue))
            {
                return;
            }
            string dlyCorpName = window.ViewModel.DlyCorpBinding.DlyCorpSelectedItem.Name;
            // Compared before DlyCorpName is overwritten further down; if that assignment ran
            // earlier, this test would never be true.
            if (template.DlyCorpName != dlyCorpName)
            {
                string fileName = Path.Combine(SysConfig.TemplateFilePath, template.FormName + GetResourceString(42100));
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                if (File.Exists(fileName))
                {
                    doc.Load(fileName);
                    // The file is rewritten only if it exists and its root already carries that
                    // attribute with a non-empty value. Otherwise only the database row changes.
                    XmlNode node = doc.DocumentElement.Attributes.GetNamedItem(GetResourceString(42378));
                    if (node != null && !string.IsNullOrEmpty(node.Value))
                    {
                        node.InnerText = dlyCorpName;
                        doc.Save(fileName);//保存修改
                    }
                }
            }
            // InputDlyCorpId goes through Convert.ToInt32, so a value that is not a number throws
            // here.
            template.DlyCorpId = Convert.ToInt32(window.ViewModel.DlyCorpBinding.InputDlyCorpId);
            template.PrinterName = window.ViewModel.PrintersSelectedItem;
            template.MatchKeyword = window.ViewModel.InputMatchKeyword;
            template.DeleteStatus = 0;
            template.DlyCorpName = dlyCorpName;
            userDlyFormsBll.Update(template);
        }
        /// <summary>
        /// Opens the focused row's XML in one of two designers. Any MdType other than 0 opens
        /// DzmdDesigner, and 0 opens the standard Designer with false as its second argument, where
        /// AddTemplate passes true. A missing file shows a notice and opens nothing. The list is
        /// reloaded after the modal designer closes.
        /// </summary>
        private void EditTemplate()
        {
            if (GcTemplate.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(296978));
                return;
            }
            var select = GcTemplate.SelectedItem as UserDlyFormsInfo;
            string fileName = Path.Combine(SysConfig.TemplateFilePath, select.FormName + GetResourceString(42100));
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                MessageBoxHelper.ShowMessage(GetResourceString(298136), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (select.MdType != 0)
            {
                DzmdDesigner window = new DzmdDesigner(fileName);
                window.ShowDialog();
            }
            else
            {
                Views.Designer window = new Views.Designer(fileName, false);
                window.ShowDialog();
            }
            LoadTemplates();
        }
        /// <summary>
        /// Deletes the focused row after an OK confirmation. When the database delete succeeds, the
        /// XML file is removed, the row leaves the collection, and DeleteAfterOrder is called with
        /// its IndexID. DlyHelper.RemoveFormAndShiftDown and the full reload run whether or not the
        /// delete succeeded. Any exception is logged, not shown.
        /// </summary>
        private void DeleteTemplate()
        {
            if (GcTemplate.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(296978));
                return;
            }
            try
            {
                UserDlyFormsInfo item = GcTemplate.SelectedItem as UserDlyFormsInfo;
                var result = MessageBoxHelper.ShowMessage(GetResourceString(298174), GetResourceString(732), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
                if (!result)
                {
                    return;
                }
                if (userDlyFormsBll.Delete(item.FormName))
                {
                    var fileName = Path.Combine(SysConfig.TemplateFilePath, item.FormName + GetResourceString(42100));
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);//文件删除
                    }
                    UserDlyFormsList.Remove(item);
                    userDlyFormsBll.DeleteAfterOrder(item.IndexID);
                }
                DlyHelper.RemoveFormAndShiftDown(item);
                UserDlyFormsList = new ObservableCollection<UserDlyFormsInfo>(userDlyFormsBll.GetListNoCache());
                RefreshTemplates();
            }
            catch (Exception ex)
            {
                log.Error(GetResourceString(298226) + ex.ToString());
            }
        }
        /// <summary>
        /// Copies the focused template under a new name. Names matching a pattern from the resource
        /// table are refused with a notice. A cancelled name dialog or a missing source file ends
        /// silently. The source row is read by name, renamed in memory, inserted as a new row, and
        /// added to the grid without a full reload.
        /// </summary>
        private void CopyTemplate()
        {
            var select = GcTemplate.SelectedItem as UserDlyFormsInfo;
            if (select == null)
            {
                return;
            }
            if (Regex.IsMatch(select.FormName, GetResourceString(42286)))
            {
                MessageBoxHelper.ShowMessage(GetResourceString(298338), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string fromName = select.FormName;
            InputCopyTemplateName window = new InputCopyTemplateName(fromName);
            var columnResult = window.ShowDialog();
            if (!(columnResult.GetValueOrDefault() && columnResult.HasValue))
            {
                return;
            }
            string newTemp = window.ViewModel.InputTemplateName;
            try
            {
                var templatePath = Path.Combine(SysConfig.TemplateFilePath, fromName + GetResourceString(42100));
                var newPath = Path.Combine(SysConfig.TemplateFilePath, newTemp + GetResourceString(42100));
                if (!File.Exists(templatePath))
                {
                    return;
                }
                UserDlyFormsInfo fromForm = userDlyFormsBll.GetDlyByName(fromName);
                fromForm.FormName = newTemp;
                // Overwrites any existing file with the new name.
                File.Copy(templatePath, newPath, true);
                userDlyFormsBll.Insert(fromForm);
                // Read after Insert, so the in-memory row gets the index that the database now
                // reports as the largest.
                fromForm.IndexID = userDlyFormsBll.GetMaxIndex();
                UserDlyFormsList.Add(fromForm);
            }
            catch (Exception ex)
            {
                log.Error(GetResourceString(298366) + ex.ToString());
            }
        }
        /// <summary>
        /// Swaps the focused row with the one above it by calling DlyHelper.ChangeParam, upper row
        /// first, with rows matched by FormName. For rows A, B, C with B focused, ChangeParam(A, B)
        /// runs. A successful swap reloads through Init, which also shows the progress window again
        /// and restores the saved shop.
        /// </summary>
        private void MoveUp()
        {
            if (GcTemplate.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(296978));
                return;
            }
            UserDlyFormsInfo cur = GcTemplate.SelectedItem as UserDlyFormsInfo;
            if (cur == null)
            {
                return;
            }
            List<UserDlyFormsInfo> templates = UserDlyFormsList.ToList();
            bool reLoad = false;
            // Returning on the first row means a match in the loop is always at index 1 or later,
            // which keeps templates[i - 1] in range.
            if (templates.Count == 0 || cur.FormName.Equals(templates[0].FormName))
            {
                return;
            }
            for (int i = 0; i < templates.Count; i++)
            {
                if (cur.FormName == templates[i].FormName)
                {
                    DlyHelper.ChangeParam(templates[i - 1], templates[i]);
                    reLoad = true;
                    break;
                }
            }
            if (reLoad)
            {
                Init();
            }
        }
        /// <summary>
        /// Mirror of MoveUp, again passing the upper row first. For A, B, C with B focused,
        /// ChangeParam(B, C) runs.
        /// </summary>
        private void MoveDown()
        {
            if (GcTemplate.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(296978));
                return;
            }
            UserDlyFormsInfo cur = GcTemplate.SelectedItem as UserDlyFormsInfo;
            if (cur == null)
            {
                return;
            }
            List<UserDlyFormsInfo> templates = UserDlyFormsList.ToList();
            bool reLoad = false;
            // Returning on the last row keeps templates[i + 1] in range inside the loop.
            if (templates.Count == 0 || cur.FormName.Equals(templates[templates.Count - 1].FormName))
            {
                return;
            }
            for (int i = 0; i < templates.Count; i++)
            {
                if (cur.FormName == templates[i].FormName)
                {
                    DlyHelper.ChangeParam(templates[i], templates[i + 1]);
                    reLoad = true;
                    break;
                }
            }
            if (reLoad)
            {
                Init();
            }
        }
        /// <summary>
        /// Stores one of two resource strings under the key that Init reads. Only the first of them
        /// counts as true when read back.
        /// </summary>
        private void SaveESelectPrinter()
        {
            AppConfigHelper.SaveConfig(GetResourceString(294468), IsESelectPrinter ? GetResourceString(24776) : GetResourceString(24762));
        }
        /// <summary>
        /// Stores the selected shop's ShopId under a config key. With no selection nothing is
        /// written, and the earlier value stays.
        /// </summary>
        public void SaveDzmdShop()
        {
            LoginInfo card = ShoplistBinding.ShoplistSelectedItem;
            if (card != null)
            {
                AppConfigHelper.SaveConfig(GetResourceString(24118), card.ShopId.ToString());
            }
        }
        /// <summary>
        /// Takes the grid as its command parameter instead of using GcTemplate, and calls the
        /// selection helper with true. An empty result returns without any message, unlike the
        /// other selection commands.
        /// </summary>
        private void SettingPrinter(DevExpress.Xpf.Grid.GridControl c)
        {
            var items = new List<UserDlyFormsInfo>(GridControlExtensions.Ext_GetSelectedChecked<UserDlyFormsInfo>(c, true));
            if (items.Count <= 0)
            {
                return;
            }
            SettingPrinter window = new SettingPrinter(items);
            window.Show();
        }
        /// <summary>
        /// Deletes every checked row after one OK confirmation. For each row, a file-delete failure
        /// is logged and the loop goes on. A row leaves the collection only when its database
        /// delete succeeded. DlyHelper.RenumberFormIndexes then receives all checked rows,
        /// including any whose delete failed, before the list is reloaded and refreshed.
        /// </summary>
        private void BatchDeleteTemplates(DevExpress.Xpf.Grid.GridControl c)
        {
            var items = new List<UserDlyFormsInfo>(GridControlExtensions.Ext_GetSelectedChecked<UserDlyFormsInfo>(c, false));
            if (items.Count == 0)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(296978));
                return;
            }
            if (MessageBoxHelper.ShowMessage(GetResourceString(298174), GetResourceString(732), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                foreach (var item in items)
                {
                    if (userDlyFormsBll.Delete(item.FormName))
                    {
                        try
                        {
                            var fileName = Path.Combine(SysConfig.TemplateFilePath, item.FormName + GetResourceString(42100));
                            if (File.Exists(fileName))
                            {
                                File.Delete(fileName);//文件删除
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(GetResourceString(298474) + ex.ToString());
                        }
                        UserDlyFormsList.Remove(item);
                        userDlyFormsBll.DeleteAfterOrder(item.IndexID);
                    }
                }
                DlyHelper.RenumberFormIndexes(items);
                UserDlyFormsList = new ObservableCollection<UserDlyFormsInfo>(userDlyFormsBll.GetListNoCache());
                RefreshTemplates();
            }
        }
        /// <summary>
        /// Filter for the constructor's shop list: a shop is kept when either of its two flags is
        /// set.
        /// </summary>
        private static bool IsTaoBaoOrCaiNiao(ShopInfo c) { bool d = c.IsTaoBao || c.IsCaiNiao; return d; }
        /// <summary>
        /// Replaces one known error text with another resource string and stores any other error
        /// text unchanged. SetPrinter shows the stored value.
        /// </summary>
        private void OnError(object c, Zenmetra.Controller.PrintController.ErrorEventArgs d)
        {
            message = d.ErrorMsg.Equals(GetResourceString(238658)) ? GetResourceString(238778) : d.ErrorMsg;
        }
        /// <summary>
        /// Stores the status from the printer response. SetPrinter treats a blank status, or one
        /// particular resource value, as success.
        /// </summary>
        private void OnSetPrinter(object c, Zenmetra.Controller.PrintController.SetPrinterEventArgs d)
        {
            message = d.SetPrinterResponse.status;
        }
        /// <summary>
        /// Sends a request with fixed arguments (100, 180, two float zeros, both flags false) for
        /// rows that have a printer name. Rows without one send nothing and leave message as it
        /// was.
        /// </summary>
        private void SetPrinterSize(UserDlyFormsInfo c)
        {
            if (!string.IsNullOrWhiteSpace(c.PrinterName))
            {
                ws.SetPrinterSize(c.PrinterName, false, false, 100, 180, 0f, 0f);
            }
        }
        /// <summary>
        /// Every user-visible text, config key, file suffix and property-change name in this class
        /// is looked up here by an integer key.
        /// </summary>
        internal static string GetResourceString(int c) { return ResourceLookup.GetString2(c); }
    }
}
