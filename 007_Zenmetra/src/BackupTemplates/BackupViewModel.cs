/*
 * View model for a list of backed-up template packages held as TemplateRecord items, with four
 * DelegateCommands wired in the constructor. Backup lets the user pick a local XML package, which
 * OnBackupFileOk checks before the dialog may close, and passes its path to ApiClient.
 * UpdateBackup does the same for the local file that matches the selected record. DownBackup
 * fetches the selected package, unzips it into a fresh temp folder, copies its files into the
 * configured template, data and picture folders, and records each template in UserDlyForms, with a
 * SaveDlyTemplate dialog per template. DeleteBackup removes the selected record remotely and then
 * from BackupTemplateList; the three package actions do nothing while BackupTemplateSelectedItem
 * is null.
 */
using DevExpress.Mvvm;
using Dialogs;
using Microsoft.Win32;
using RemoteApi;
using Resources2;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Xml;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using TemplateModels;
namespace BackupTemplates
{
    internal class BackupViewModel : ZenmetraViewModel
    {
        public BackupViewModel()
        {
            // Each command is bound to its private handler once, here, so views binding to these
            // properties get working commands from construction on.
            BackupCommand = new DelegateCommand(Backup);
            UpdateBackupCommand = new DelegateCommand(UpdateBackup);
            DownBackupCommand = new DelegateCommand(DownBackup);
            DeleteBackupCommand = new DelegateCommand(DeleteBackup);
        }

        #region BackupCommand
        private DelegateCommand backupCommand;
        public DelegateCommand BackupCommand
        {
            get { return backupCommand; }
            set { backupCommand = value; }
        }

        public void Refresh()
        {
            LoadBackupTemplates();
        }
        #endregion

        #region UpdateBackupCommand
        private DelegateCommand updateBackupCommand;
        public DelegateCommand UpdateBackupCommand
        {
            get { return updateBackupCommand; }
            set { updateBackupCommand = value; }
        }

        private void LoadBackupTemplates() { return;}
        #endregion

        #region DownBackupCommand
        private DelegateCommand downBackupCommand;
        public DelegateCommand DownBackupCommand
        {
            get { return downBackupCommand; }
            set { downBackupCommand = value; }
        }

        private void Backup()
        {
            // A null list counts as having room, so the first backup works before any list is
            // assigned; with 49 records the dialog opens, with 50 or more the user only gets the
            // "templates full" message.
            if (BackupTemplateList == null || BackupTemplateList.Count < 50)
            {
                var dialog = new OpenFileDialog();
                dialog.InitialDirectory = SysConfig.TemplateFilePath;
                dialog.Title = "请选择备份文件";
                dialog.Filter = ResourceLookup.GetString2(276830);
                dialog.Multiselect = false;
                // The FileOk handler runs while the dialog is still open, so a rejected package
                // can be refused and the user can pick again without ShowDialog returning.
                dialog.FileOk += new CancelEventHandler(OnBackupFileOk);
                if (dialog.ShowDialog() == true)
                {
                    // The chosen path goes to ApiClient; on success the result's ErrMsg is placed
                    // into the confirmation text, and on failure it is shown as the error reason.
                    var result = ApiClient.CreateEmptyResult(dialog.FileName);
                    if (!result.IsError)
                    {
                        LoadBackupTemplates();
                        MessageBoxHelper.ShowMessage(string.Format(ResourceLookup.GetString2(276914), result.ErrMsg), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(string.Format(ResourceLookup.GetString2(276878), result.ErrMsg), ResourceLookup.GetString2(276902), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("您的备份模板已满，删除不需要使用的更新。", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
        }
        #endregion

        #region DeleteBackupCommand
        private DelegateCommand deleteBackupCommand;
        public DelegateCommand DeleteBackupCommand
        {
            get { return deleteBackupCommand; }
            set { deleteBackupCommand = value; }
        }

        /// <summary>
        /// Rules for accepting a package: a name with the configured prefix (matched
        /// case-insensitively) is rejected. A root Type attribute equal to 1 is rejected. A missing
        /// Type attribute is accepted. A file that can't be read as XML, or whose Type is not a
        /// number, is rejected.
        /// </summary>
        private void OnBackupFileOk(object sender, CancelEventArgs e)
        {
            // Only an OpenFileDialog carries the file name this check needs, so any other sender
            // is ignored and the dialog is not cancelled.
            if (!(sender is OpenFileDialog))
            {
                return;
            }

            var dialog = sender as OpenFileDialog;
            string fileName = Path.GetFileName(dialog.FileName);
            var document = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the picked file are not
            // fetched while it is loaded.
            document.XmlResolver = null;
            bool isValid;
            try
            {
                // Loading comes before the name check, so an unreadable file is rejected through
                // the catch even when its name would also have been rejected.
                document.Load(dialog.FileName);
                var typeNode = document.DocumentElement.Attributes.GetNamedItem("Type");
                if (fileName.StartsWith(ResourceLookup.GetString2(23408), StringComparison.OrdinalIgnoreCase))
                {
                    isValid = false;
                }
                else if (typeNode != null)
                {
                    // Convert.ToInt32 throws on a non-numeric Type, which the catch below turns
                    // into a rejection; Type="2" is accepted, Type="1" is not.
                    isValid = Convert.ToInt32(typeNode.Value) != 1;
                }
                else
                {
                    isValid = true;
                }
            }
            catch (System.Exception)
            {
                // A file that is not well-formed XML, or whose Type is not a number, is no package.
                isValid = false;
            }
            if (!isValid)
            {
                MessageBoxHelper.ShowMessage("选择的备份模板包不正确。", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                // Setting Cancel keeps the dialog open, so ShowDialog in Backup only returns true
                // for a file that passed these checks.
                e.Cancel = true;
            }
        }

        private void DownBackup()
        {
            if (BackupTemplateSelectedItem != null)
            {
                var template = BackupTemplateSelectedItem;
                // The progress window is shown and closed around a synchronous call, so the UI
                // stays blocked while the package is fetched.
                var progress = new ProgressWindow(ResourceLookup.GetString2(277096));
                progress.Show();
                // On success the result's ErrMsg is used as the local path of the fetched archive,
                // not as an error text.
                var result = ApiClient.FetchResult(template.GetFileSize(), template.GetId());
                progress.CloseWin();
                if (!result.IsError)
                {
                    // A new GUID per download gives each extraction its own folder, so files from
                    // an earlier download cannot mix into this one.
                    string tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(ResourceLookup.GetString2(20746)));
                    if (!Directory.Exists(tempDirectory))
                    {
                        Directory.CreateDirectory(tempDirectory);
                    }
                    try
                    {
                        string downloadFile = result.ErrMsg;
                        PrintTemplateArchive.PrintTemplateArchive.UnzipTemplates(downloadFile, tempDirectory);
                        if (File.Exists(downloadFile))
                        {
                            // The archive is removed once its contents are extracted; if unzipping
                            // throws, the catch reports it and the download stops before any file
                            // is copied.
                            File.Delete(downloadFile);
                        }
                    }
                    catch (System.Exception e)
                    {
                        MessageBoxHelper.ShowMessage(string.Format(ResourceLookup.GetString2(277158), e.Message), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        return;
                    }

                    string templatePath = SysConfig.TemplateFilePath;
                    string picPath = SysConfig.PicPath;
                    string dataPath = Path.Combine(SysConfig.DataRootPath, ResourceLookup.GetString2(277218));
                    // Each top-level subfolder of the extracted archive is handled as one package
                    // entry; files lying directly in the temp folder are ignored.
                    string[] directories = Directory.GetDirectories(tempDirectory);
                    if (directories.Length == 0)
                    {
                        MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(277230), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        return;
                    }

                    var forms = new UserDlyForms();
                    try
                    {
                        foreach (string directory in directories)
                        {
                            string[] files = Directory.GetFiles(directory);
                            string[] pictures = null;
                            // Pictures are optional: an entry without this subfolder leaves
                            // pictures null and the picture copy step is skipped.
                            string pictureDirectory = Path.Combine(directory, ResourceLookup.GetString2(277272));
                            if (Directory.Exists(pictureDirectory))
                            {
                                pictures = Directory.GetFiles(pictureDirectory);
                            }

                            bool exists = false;
                            // Files with the resource-defined extension are looked up in the
                            // template folder and all others in the data folder; the loop stops at
                            // the first file already present, so exists ends true if any one file
                            // would be overwritten.
                            foreach (string file in files)
                            {
                                if (file.EndsWith(ResourceLookup.GetString2(42100), StringComparison.OrdinalIgnoreCase))
                                {
                                    exists = File.Exists(Path.Combine(templatePath, Path.GetFileName(file)));
                                }
                                else
                                {
                                    exists = File.Exists(Path.Combine(dataPath, Path.GetFileName(file)));
                                }
                                if (exists)
                                {
                                    break;
                                }
                            }
                            // When something would be overwritten the user is asked per entry,
                            // naming it by the text after the last occurrence of the resource
                            // separator; anything but OK skips the whole entry, pictures included.
                            if (exists && MessageBoxHelper.ShowMessage(string.Format(ResourceLookup.GetString2(277282), directory.Substring(directory.LastIndexOf(ResourceLookup.GetString2(23978)) + 1)), ResourceLookup.GetString2(277088), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.OK)
                            {
                                continue;
                            }

                            foreach (string file in files)
                            {
                                // Non-template files are copied into the data folder with
                                // overwrite and need no database record.
                                if (!file.EndsWith(ResourceLookup.GetString2(42100), StringComparison.OrdinalIgnoreCase))
                                {
                                    File.Copy(file, Path.Combine(dataPath, Path.GetFileName(file)), true);
                                    continue;
                                }

                                File.Copy(file, Path.Combine(templatePath, Path.GetFileName(file)), true);
                                string formName = Path.GetFileNameWithoutExtension(file);
                                bool isNew = false;
                                var formDocument = new XmlDocument();
                                formDocument.XmlResolver = null;
                                // The attribute is read from the extracted copy, not from the file
                                // just copied into the template folder; XmlHelper.GetInt is given
                                // 0 as the fallback.
                                formDocument.Load(file);
                                int mdType = XmlHelper.GetInt(formDocument.DocumentElement.Attributes[ResourceLookup.GetString2(42366)], 0);
                                UserDlyFormsInfo formInfo = forms.GetUserKDFormInfo(formName);
                                // A form name (file name without extension) with no stored record
                                // gets a new one with corp id 0 and an empty keyword and is
                                // inserted; an existing record keeps those values and is updated,
                                // and in both cases DeleteStatus is reset to 0.
                                if (formInfo == null)
                                {
                                    formInfo = new UserDlyFormsInfo();
                                    formInfo.FormName = formName;
                                    isNew = true;
                                }
                                formInfo.MdType = mdType;
                                formInfo.DeleteStatus = 0;
                                if (isNew)
                                {
                                    formInfo.DlyCorpId = 0;
                                    formInfo.MatchKeyword = "";
                                    forms.Insert(formInfo);
                                }
                                else
                                {
                                    forms.Update(formInfo);
                                }

                                // The record is already saved before this dialog opens, so
                                // cancelling it still leaves the template file copied and its
                                // record inserted or updated.
                                SaveDlyTemplate saveDialog = new SaveDlyTemplate(ActionType.Edit, formInfo.DlyCorpId.ToString(), formInfo.FormName);
                                saveDialog.ViewModel.InputMatchKeyword = formInfo.MatchKeyword;
                                saveDialog.ViewModel.PrintersSelectedItem = formInfo.PrinterName;
                                if (saveDialog.ShowDialog() == true)
                                {
                                    string templateFile = Path.Combine(templatePath, Path.GetFileName(file));
                                    var templateDocument = new XmlDocument();
                                    templateDocument.XmlResolver = null;
                                    // The corp attribute on the copied template is replaced only
                                    // when it exists and is non-empty; the template file is not
                                    // rewritten otherwise.
                                    if (File.Exists(templateFile))
                                    {
                                        templateDocument.Load(templateFile);
                                        var corpNode = templateDocument.DocumentElement.Attributes.GetNamedItem(ResourceLookup.GetString2(42378));
                                        if (corpNode != null && !string.IsNullOrEmpty(corpNode.Value))
                                        {
                                            corpNode.InnerText = saveDialog.ViewModel.DlyCorpBinding.DlyCorpSelectedItem.Name;
                                            templateDocument.Save(templateFile);
                                        }
                                    }
                                    // A non-numeric corp id makes Convert.ToInt32 throw, which the
                                    // outer catch reports as a failed download, leaving entries
                                    // processed so far in place.
                                    formInfo.DlyCorpId = Convert.ToInt32(saveDialog.ViewModel.DlyCorpBinding.InputDlyCorpId);
                                    formInfo.PrinterName = saveDialog.ViewModel.PrintersSelectedItem;
                                    formInfo.MatchKeyword = saveDialog.ViewModel.InputMatchKeyword;
                                    formInfo.DeleteStatus = 0;
                                    forms.Update(formInfo);
                                }
                            }

                            if (pictures != null)
                            {
                                foreach (string picture in pictures)
                                {
                                    string pictureFile = Path.Combine(picPath, Path.GetFileName(picture));
                                    // A picture with the same name already in the picture folder
                                    // is kept; only new pictures are copied.
                                    if (!File.Exists(pictureFile))
                                    {
                                        File.Copy(picture, pictureFile, true);
                                    }
                                }
                            }
                        }

                        // The temp folder is removed only after every entry is processed; the
                        // early returns and the catch below leave it on disk.
                        if (Directory.Exists(tempDirectory))
                        {
                            Directory.Delete(tempDirectory, true);
                        }
                        MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(277346), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        // Download time and count change only on the in-memory record, after all
                        // entries were handled without an exception.
                        template.DownloadTime = DateTime.Now;
                        template.DownloadTimes = template.DownloadTimes + 1;
                    }
                    catch (System.Exception e)
                    {
                        // The full exception text, stack included, is shown here, unlike the unzip
                        // error above which shows only the message.
                        MessageBoxHelper.ShowMessage("下载失败，原因：" + e.ToString(), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        return;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(string.Format(ResourceLookup.GetString2(277124), result.ErrMsg), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
            }
        }

        #endregion

        #region BackupTemplateList
        private ObservableCollection<TemplateRecord> backupTemplateList;

        public ObservableCollection<TemplateRecord> BackupTemplateList
        {
            get
            {
                return backupTemplateList;
            }

            set
            {
                // Assignment is compared by reference, so setting the same collection again raises
                // no change notification.
                if (backupTemplateList != value)
                {
                    backupTemplateList = value;
                    RaisePropertyChanged("BackupTemplateList");
                }
            }
        }
        #endregion

        #region BackupTemplateSelectedItem
        /// <summary>
        /// The selection is stored as object and cast on read, so a value that is neither null nor
        /// a TemplateRecord would only fail when the getter runs.
        /// </summary>
        private object backupTemplateSelectedItem;
        public TemplateRecord BackupTemplateSelectedItem
        {
            get
            {
                return (TemplateRecord)backupTemplateSelectedItem;
            }
            set
            {
                if (backupTemplateSelectedItem != value)
                {
                    backupTemplateSelectedItem = value;
                    RaisePropertyChanged("BackupTemplateSelectedItem");
                }
            }
        }
        #endregion

        #region UpdateBackupCommand
        private void UpdateBackup()
        {
            if (BackupTemplateSelectedItem != null)
            {
                var template = BackupTemplateSelectedItem;
                // The local file name is built from a resource format string and the record's
                // template name without its extension, so "abc.xml" and "abc" map to the same
                // file.
                string fileName = string.Format(ResourceLookup.GetString2(276974), Path.GetFileNameWithoutExtension(template.TemplateName));
                string filePath = Path.Combine(SysConfig.TemplateFilePath, fileName);
                if (File.Exists(filePath))
                {
                    var fileInfo = new FileInfo(filePath);
                    // When the local file was last written before the record's UpdateTime, the
                    // local copy is older than the stored one and the user must confirm with OK
                    // before it is sent.
                    if (fileInfo.LastWriteTime < template.UpdateTime && MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(277036), ResourceLookup.GetString2(277088), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.OK)
                    {
                        return;
                    }
                    // The local file path goes to ApiClient as in Backup; only on success is
                    // UpdateTime moved to now, so the age check above uses the latest send.
                    var result = ApiClient.CreateEmptyResult(filePath);
                    if (!result.IsError)
                    {
                        template.UpdateTime = DateTime.Now;
                        MessageBoxHelper.ShowMessage(string.Format(ResourceLookup.GetString2(276914), result.ErrMsg), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(string.Format(ResourceLookup.GetString2(276878), result.ErrMsg), ResourceLookup.GetString2(276902), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                }
                else
                {
                    // Without a matching local file there is nothing to send, and the user only
                    // gets a message.
                    MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(276992), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                }
            }
        }
        #endregion

        #region DeleteBackupCommand
        private void DeleteBackup()
        {
            if (BackupTemplateSelectedItem != null)
            {
                var template = BackupTemplateSelectedItem;
                // Deletion needs an explicit OK; any other answer leaves both the remote package
                // and the list unchanged.
                if (MessageBoxHelper.ShowMessage(string.Format("确定删除备份模板包\"{0}\"吗？", template.TemplateName), "提示", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
                {
                    var progress = new ProgressWindow(ResourceLookup.GetString2(277472));
                    progress.Show();
                    // The call runs between showing and closing the progress window, blocking the
                    // UI until it returns.
                    var result = ApiClient.QueryResult(template.GetFileSize(), template.GetId());
                    progress.CloseWin();
                    if (!result.IsError)
                    {
                        // The record leaves the bound list only after the remote call reports
                        // success, so the list keeps failed deletions visible.
                        BackupTemplateList.Remove(template);
                        MessageBoxHelper.ShowMessage(string.Format(ResourceLookup.GetString2(277534), template.TemplateName), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(string.Format(ResourceLookup.GetString2(277500), result.ErrMsg), "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                }
            }
        }
        #endregion
    }
}
