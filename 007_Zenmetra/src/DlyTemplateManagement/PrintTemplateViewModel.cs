/*
 * Lets the user choose system templates of three kinds (MdType Default, DzMd and JdDzmd), pick a
 * printer for each kind and import them. ReloadTemplateLists empties the three template lists and
 * fills the printer list. SelectSysTemplateCommand opens a SelectDlyTemplate window and passes it
 * the list for the chosen kind. Saving checks the lists and may store the selected shop id in app
 * config. It then runs ImportTemplate for every listed name on a background task while a progress
 * window is shown, and each import copies a template file, inserts a UserDlyFormsInfo record,
 * writes a per-form XML file and adds the record to UserDlyFormsList through the main window's
 * Dispatcher.
 */
namespace DlyTemplateManagement
{
    using App.ProcessLauncher;
    using ConfigAccess;
    using DevExpress.Mvvm;
    using Dialogs;
    using PrintQueues;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.IO;
    using Zenmetra.Utility;
    using Zenmetra.Models;
    using System.Xml;
    using System.Threading.Tasks;
    using System.Windows;
    using Zenmetra.Views;
    using Zenmetra.ViewModels;
    using System.Threading;
    using Zenmetra.Helper;
    using log4net;
    using System.Reflection;


    /// <summary>
    /// Errors are reported per column through IDataErrorInfo, and CanSaveCommandExecute uses the
    /// same checks, so the save command is enabled only when no kind with templates is missing its
    /// printer.
    /// </summary>
    internal sealed class PrintTemplateViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public readonly object syncRoot;
        private static readonly object _WmsApiRoute;
        /// <summary>
        /// Root folder for the base form XML and the per-form XML files written by ImportTemplate.
        /// The static constructor sets it once, from a registry value if there is one, otherwise
        /// from SysConfig.DataRootPath.
        /// </summary>
        private static readonly string _DataRootPath;
        /// <summary>
        /// Static instances shared by every view model; ImportTemplate calls them from the
        /// background save task.
        /// </summary>
        private static readonly Zenmetra.BLL.DlyCorp dlyCorp = new Zenmetra.BLL.DlyCorp();
        private static readonly Zenmetra.BLL.UserDlyForms _IUserDlyForms = new Zenmetra.BLL.UserDlyForms();
        /// <summary>
        /// Backing store for ShoplistBinding. It is typed object, and the getter casts it back to
        /// ShoplistBindingViewModel.
        /// </summary>
        private object _ShoplistSelectedItem;
        private ObservableCollection<string> _printers;
        /// <summary>
        /// The three printer selections are stored as object and cast to string in their getters,
        /// one field per MdType.
        /// </summary>
        private object _printerDlySelectedItem;
        private Visibility _jdVisibility;
        private object _printerDzDlySelectedItem;
        private object _printerJdDzDlySelectedItem;
        /// <summary>
        /// One template-name list per MdType. Each stays null until ReloadTemplateLists assigns it,
        /// and SelectDlyTemplate is handed the collection instance itself.
        /// </summary>
        private ObservableCollection<string> _sysDlyTemplateList;
        private ObservableCollection<string> _dzSysDlyTemplateList;
        private ObservableCollection<string> _jdDzSysDlyTemplateList;

        public DelegateCommand<MdType> SelectSysTemplateCommand { get; set; }
        public DelegateCommand ShopSelectedCommand { get; set; }
        public DelegateCommand OpenJdDzmdServiceCommand { get; set; }
        public DelegateCommand OpenDzmdServiceCommand { get; set; }
        /// <summary>
        /// The template lists are not created here. ReloadTemplateLists must run before
        /// SaveCommandExecute, GetColumnError or the indexer read their Count. The shop list is
        /// loaded only once, when the view model is built.
        /// </summary>
        public PrintTemplateViewModel()
        {
            syncRoot = new object();
            SelectSysTemplateCommand = new DelegateCommand<MdType>(SelectTemplateCommandExecute);
            ShopSelectedCommand = new DelegateCommand(OpenDzOpenWindow);
            OpenJdDzmdServiceCommand = new DelegateCommand(OpenJdDzmdServiceCommandExecute);
            OpenDzmdServiceCommand = new DelegateCommand(OpenDzmdServiceCommandExecute);
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo>(LoginSupport.ShopLoader.LoadShopCollection().List) };
        }
        public ShoplistBindingViewModel ShoplistBinding
        {
            get { return (ShoplistBindingViewModel)_ShoplistSelectedItem; }
            set
            {
                // Only a different instance raises PropertyChanged; assigning the same object
                // again is ignored.
                if (ReferenceEquals(_ShoplistSelectedItem, value)) { return; }
                _ShoplistSelectedItem = value;
                RaisePropertyChanged("ShoplistBinding");
            }
        }
        public ObservableCollection<UserDlyFormsInfo> UserDlyFormsList { get; set; }
        public ObservableCollection<string> Printers
        {
            get { return _printers; }
            set
            {
                if (ReferenceEquals(_printers, value)) { return; }
                _printers = value;
                RaisePropertyChanged("Printers");
            }
        }
        public string PrinterDlySelectedItem
        {
            get { return (string)_printerDlySelectedItem; }
            set
            {
                // Equals compares string values, so setting an equal printer name raises no
                // notification.
                if (Equals(_printerDlySelectedItem, value)) { return; }
                _printerDlySelectedItem = value;
                RaisePropertyChanged("PrinterDlySelectedItem");
            }
        }
        public Visibility JdVisibility
        {
            get { return _jdVisibility; }
            set
            {
                if (_jdVisibility == value) { return; }
                _jdVisibility = value;
                RaisePropertyChanged("JdVisibility");
            }
        }
        public string PrinterDzDlySelectedItem
        {
            get { return (string)_printerDzDlySelectedItem; }
            set
            {
                if (Equals(_printerDzDlySelectedItem, value)) { return; }
                _printerDzDlySelectedItem = value;
                RaisePropertyChanged("PrinterDzDlySelectedItem");
            }
        }
        public string PrinterJdDzDlySelectedItem
        {
            get { return (string)_printerJdDzDlySelectedItem; }
            set
            {
                if (Equals(_printerJdDzDlySelectedItem, value)) { return; }
                _printerJdDzDlySelectedItem = value;
                RaisePropertyChanged("PrinterJdDzDlySelectedItem");
            }
        }
        public ObservableCollection<string> SysDlyTemplateList
        {
            get { return _sysDlyTemplateList; }
            set
            {
                if (ReferenceEquals(_sysDlyTemplateList, value)) { return; }
                _sysDlyTemplateList = value;
                RaisePropertyChanged("SysDlyTemplateList");
            }
        }
        public ObservableCollection<string> DzSysDlyTemplateList
        {
            get { return _dzSysDlyTemplateList; }
            set
            {
                if (ReferenceEquals(_dzSysDlyTemplateList, value)) { return; }
                _dzSysDlyTemplateList = value;
                RaisePropertyChanged("DzSysDlyTemplateList");
            }
        }
        public ObservableCollection<string> JDDzSysDlyTemplateList
        {
            get { return _jdDzSysDlyTemplateList; }
            set
            {
                if (ReferenceEquals(_jdDzSysDlyTemplateList, value)) { return; }
                _jdDzSysDlyTemplateList = value;
                RaisePropertyChanged("JDDzSysDlyTemplateList");
            }
        }
        /// <summary>
        /// Assigns new collections instead of clearing the old ones. Each setter notifies only on a
        /// new reference, so this raises PropertyChanged for all three lists.
        /// </summary>
        public void ReloadTemplateLists()
        {
            SysDlyTemplateList = new ObservableCollection<string>();
            DzSysDlyTemplateList = new ObservableCollection<string>();
            JDDzSysDlyTemplateList = new ObservableCollection<string>();

            // Refills Printers and moves all three printer selections back to the first installed
            // printer.
            PrintSet();
        }

        /// <summary>
        /// Handles ShopSelectedCommand. It does nothing when no shop is selected. When the shop's
        /// ShopType equals a resource string, it saves the ShopId under the same config key that
        /// SaveCommandExecute uses; otherwise it shows a message. Exceptions are written to the
        /// console and then rethrown.
        /// </summary>
        private void OpenDzOpenWindow()
        {
            try
            {
                if (ShoplistBinding.ShoplistSelectedItem == null)
                {
                    return;
                }
                if (ShoplistBinding.ShoplistSelectedItem.ShopType.Equals(Resources2.ResourceLookup.GetString2(92722)))
                {
                    AppConfigHelper.SaveConfig(Resources2.ResourceLookup.GetString2(24094), ShoplistBinding.ShoplistSelectedItem.ShopId.ToString());
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Resources2.ResourceLookup.GetString2(237456));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Each service command starts a process named by a resource string through
        /// ShellLauncher.TryStartProcess.
        /// </summary>
        private void OpenJdDzmdServiceCommandExecute()
        {
            ShellLauncher.TryStartProcess(Resources2.ResourceLookup.GetString2(237336));
        }

        private void OpenDzmdServiceCommandExecute()
        {
            ShellLauncher.TryStartProcess(Resources2.ResourceLookup.GetString2(237478));
        }

        /// <summary>
        /// Copies the installed printer names into a new Printers collection and preselects the
        /// first name for all three kinds. If no printer is installed it returns before assigning,
        /// so Printers and the selections keep their earlier values, which are null on a first
        /// call.
        /// </summary>
        private void PrintSet()
        {
            try
            {
                var printers = PrintQueueNames.GetInstallPrinter();
                if (printers.Count <= 0) { return; }
                Printers = new ObservableCollection<string>();

                for (int i = 0; i < printers.Count; i++)
                {
                    Printers.Add(printers[i]);
                }
                if (Printers.Count <= 0) { return; }
                PrinterDlySelectedItem = Printers[0];
                PrinterDzDlySelectedItem = Printers[0];
                PrinterJdDzDlySelectedItem = Printers[0];
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                // The message box text is the exception message, with an extra resource string
                // appended when the message contains a given resource string.
                if (message.Contains(Resources2.ResourceLookup.GetString2(193952))) message = message + Resources2.ResourceLookup.GetString2(193976);

                MessageBoxHelper.ShowMessage(message, Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void SelectTemplateCommandExecute(MdType mdtype)
        {
            ObservableCollection<string> list;
            // Default and DzMd map to their own lists; every other MdType value falls through to
            // the JdDzmd list.
            if (mdtype == MdType.Default) { list = SysDlyTemplateList; }
            else if (mdtype == MdType.DzMd) { list = DzSysDlyTemplateList; }
            else { list = JDDzSysDlyTemplateList; }
            SelectDlyTemplate selectdly = new SelectDlyTemplate(mdtype, list);
            // Show opens the window without blocking, so this method returns right away.
            selectdly.Show();
        }

        protected override void SaveCommandExecute(Window win)
        {
            // Stops with a message when all three lists are empty. Saving with templates of only
            // one kind is allowed.
            if (SysDlyTemplateList.Count == 0 && DzSysDlyTemplateList.Count == 0 && JDDzSysDlyTemplateList.Count == 0)
            {
                MessageBoxHelper.ShowMessage(Resources2.ResourceLookup.GetString2(237678), Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // JdDzmd templates need a selected shop, because that shop's id is written to config
            // just below.
            if (JDDzSysDlyTemplateList.Count > 0 && ShoplistBinding.ShoplistSelectedItem == null)
            {
                MessageBoxHelper.ShowMessage(Resources2.ResourceLookup.GetString2(237700), Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (JDDzSysDlyTemplateList.Count > 0)
            {
                AppConfigHelper.SaveConfig(Resources2.ResourceLookup.GetString2(24094), ShoplistBinding.ShoplistSelectedItem.ShopId.ToString());
            }

            try
            {
                // The progress window is shown on the UI thread before the work starts, and the
                // action closes it on success and on failure.
                ProgressWindow waitWin = new ProgressWindow(Resources2.ResourceLookup.GetString2(237728));
                waitWin.Show();
                // The action runs on a thread-pool task. Code that touches the window goes through
                // the main window's Dispatcher, either here or inside ImportTemplate.
                Action action = () =>
                {
                    try
                    {
                    // Imports run in a fixed order: Default, then DzMd, then JdDzmd. Each kind
                    // uses its own printer selection, read when the loop reaches it.
                    foreach (string item in SysDlyTemplateList)
                    {
                        ImportTemplate(item, PrinterDlySelectedItem, MdType.Default);
                    }
                    foreach (string item in DzSysDlyTemplateList)
                    {
                        ImportTemplate(item, PrinterDzDlySelectedItem, MdType.DzMd);
                    }
                    foreach (string item in JDDzSysDlyTemplateList)
                    {
                        ImportTemplate(item, PrinterJdDzDlySelectedItem, MdType.JdDzmd);
                    }
                    // The progress window and the dialog close only after every import has
                    // finished. UserDlyFormsList is then replaced with the result of
                    // DlyHelper.Add.
                    waitWin.CloseWin();
                    // win belongs to the UI thread, so its Close is invoked on the Dispatcher.
                    Zenmetra.MainWindow.GetInstance().Dispatcher.Invoke(new ThreadStart(win.Close), new object[0]);
                    UserDlyFormsList = new ObservableCollection<UserDlyFormsInfo>(DlyHelper.Add(UserDlyFormsList.ToList()));
                    }
                    catch (Exception ex)
                    {
                        // An exception in any import ends the whole loop. Templates imported
                        // before it keep their copied files and inserted records, and the dialog
                        // stays open because only the progress window is closed.
                        _log.Error(Resources2.ResourceLookup.GetString2(237754) + ex.ToString());
                        waitWin.CloseWin();
                    }
                };
                // The task is started but not awaited. The outer catch therefore covers only
                // creating and showing the progress window and starting the task.
                new Task(action).Start();
            }
            catch (Exception ex)
            {
                _log.Error(Resources2.ResourceLookup.GetString2(237754) + ex.ToString());
            }
        }

        /// <summary>
        /// The source and target files both sit in SysConfig.TemplateFilePath. For templateName
        /// "A", the source is a resource prefix + "A" + a resource extension, and the target is "A"
        /// + that extension. If the source file is missing, the template is skipped silently and no
        /// record is created.
        /// </summary>
        private void ImportTemplate(string templateName, string printerName, MdType mdType)
        {
            string sourceName = Resources2.ResourceLookup.GetString2(23408) + templateName;
            string sourcePath = Path.Combine(SysConfig.TemplateFilePath, sourceName + Resources2.ResourceLookup.GetString2(42100));
            string targetPath = Path.Combine(SysConfig.TemplateFilePath, templateName + Resources2.ResourceLookup.GetString2(42100));
            if (!File.Exists(sourcePath))
            {
                return;
            }

            string dlyCorpName = "";
            int dlyCorpId = 0;
            XmlDocument templateDoc = new XmlDocument();
            // With XmlResolver set to null, external references are not resolved when the file
            // loads.
            templateDoc.XmlResolver = null;
            templateDoc.Load(sourcePath);
            // The corp key comes from an attribute on the root element. If the attribute is
            // missing or empty, or dlyCorp.GetBy finds nothing, the record keeps an empty name and
            // id 0.
            XmlNode corpNode = templateDoc.DocumentElement.Attributes.GetNamedItem(Resources2.ResourceLookup.GetString2(42378));
            if (corpNode != null && !string.IsNullOrEmpty(corpNode.Value))
            {
                DlyCorpInfo corp = dlyCorp.GetBy(corpNode.Value);
                if (corp != null)
                {
                    dlyCorpName = corp.Name;
                    dlyCorpId = corp.CorpId;
                }
            }

            UserDlyFormsInfo userdlyinfo = new UserDlyFormsInfo();
            userdlyinfo.FormName = templateName;
            userdlyinfo.PrinterName = printerName;
            userdlyinfo.DlyCorpName = dlyCorpName;
            userdlyinfo.DlyCorpId = dlyCorpId;
            userdlyinfo.DeleteStatus = 0;
            userdlyinfo.MdType = (int)mdType;

            // The copy overwrites any existing target. It happens before Insert, so if Insert
            // fails the copied file remains.
            File.Copy(sourcePath, targetPath, true);
            _IUserDlyForms.Insert(userdlyinfo);

            XmlDocument userFormDoc = new XmlDocument();
            userFormDoc.XmlResolver = null;
            // The base form XML under _DataRootPath is loaded and saved as a new file in a
            // subfolder. The file name is formatted from userdlyinfo.UserFormId, read after
            // Insert.
            userFormDoc.Load(Path.Combine(_DataRootPath, Resources2.ResourceLookup.GetString2(42306)));
            userFormDoc.PreserveWhitespace = true;
            string userFormPath = Path.Combine(_DataRootPath, Resources2.ResourceLookup.GetString2(20580));
            userFormDoc.Save(Path.Combine(userFormPath, string.Format(Resources2.ResourceLookup.GetString2(42330), userdlyinfo.UserFormId)));

            // IndexID is reset to 0 before the record joins the in-memory list. That list is the
            // caller's bound list, so the add runs on the main window's Dispatcher.
            userdlyinfo.IndexID = 0;
            Zenmetra.MainWindow.GetInstance().Dispatcher.Invoke(() => UserDlyFormsList.Add(userdlyinfo));
        }

        /// <summary>
        /// Always null, so only the column errors from the indexer are reported.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Gets its answer from HasValidTemplates, the same rule the field validation shows.
        /// </summary>
        protected override bool CanSaveCommandExecute(Window obj)
        {
            bool bl = HasValidTemplates();
            return bl;
        }

        public string this[string columnName]
        {
            get { return GetColumnError(columnName); }
        }

        /// <summary>
        /// True only when none of the three printer columns has an error, meaning every kind that
        /// has templates also has a printer.
        /// </summary>
        public bool HasValidTemplates()
        {
            return string.IsNullOrEmpty(GetColumnError("PrinterDlySelectedItem")) && string.IsNullOrEmpty(GetColumnError("PrinterDzDlySelectedItem")) && string.IsNullOrEmpty(GetColumnError("PrinterJdDzDlySelectedItem"));
        }

        /// <summary>
        /// A null or unrecognised column name yields null, which means no error.
        /// </summary>
        private string GetColumnError(string columnName)
        {
            string result = null;
            if (columnName == null)
            {
                return result;
            }

            if (columnName == "PrinterDlySelectedItem")
            {
                // Example: a blank PrinterDlySelectedItem with two names in SysDlyTemplateList
                // gives an error. With an empty list, a blank printer gives null.
                if (string.IsNullOrWhiteSpace(PrinterDlySelectedItem) && SysDlyTemplateList.Count > 0)
                {
                    result = Resources2.ResourceLookup.GetString2(237872);
                }
            }
            else if (columnName == "PrinterDzDlySelectedItem")
            {
                if (string.IsNullOrWhiteSpace(PrinterDzDlySelectedItem) && DzSysDlyTemplateList.Count > 0)
                {
                    result = Resources2.ResourceLookup.GetString2(237898);
                }
            }
            else if (columnName == Resources2.ResourceLookup.GetString2(237816))
            {
                if (string.IsNullOrWhiteSpace(PrinterJdDzDlySelectedItem) && JDDzSysDlyTemplateList.Count > 0)
                {
                    result = Resources2.ResourceLookup.GetString2(237924);
                }
            }

            return result;
        }
        /// <summary>
        /// Runs once, before the first use of the type. ReadRegistryValue is given "" as its
        /// default. A null or empty result falls back to SysConfig.DataRootPath; any other value is
        /// combined with a subfolder name taken from a resource string.
        /// </summary>
        static PrintTemplateViewModel()
        {
            _WmsApiRoute = global::App.Dashboard.MainWindowViewModel.ReadRegistryValue(Resources2.ResourceLookup.GetString2(21268), Resources2.ResourceLookup.GetString2(21340), "");
            _DataRootPath = (_WmsApiRoute == null || string.IsNullOrEmpty(_WmsApiRoute.ToString()))
                ? SysConfig.DataRootPath
                : Path.Combine(_WmsApiRoute.ToString(), Resources2.ResourceLookup.GetString2(21374));
        }
    }
}
