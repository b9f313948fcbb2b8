/*
 * Downloads system print templates from a remote API and installs them locally. LoadTemplateInfos
 * fills the bound TemplateInfos list, and DownSysTemplateCommand takes the grid's selected record,
 * fetches its archive, and unzips it into a fresh temporary folder. Each extracted subfolder is
 * then walked: non-XML files are copied into the Images folder under the data root, while each XML
 * template goes through a SaveDlyTemplate dialog, is inserted or updated through UserDlyForms, and
 * is copied into the template folder. The record's download time and count change only when the
 * whole walk finishes without an exception.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Dialogs;
using RemoteApi;
using TemplateModels;
namespace TemplateDownloader
{
    class TemplateDownloadViewModel : ZenmetraViewModel
    {
        private object _isSelected;
        ObservableCollection<TemplateRecord> _templateInfos;
        /// <summary>
        /// Receives the GridControl itself as the command parameter so the handler can read its
        /// SelectedItem.
        /// </summary>
        public DelegateCommand<GridControl> DownSysTemplateCommand { get; set; }
        public TemplateDownloadViewModel()
        {
            DownSysTemplateCommand = new DelegateCommand<GridControl>(DownSysTemplate);
        }
        /// <summary>
        /// The setter raises change notification only when a different collection instance is
        /// assigned, so LoadTemplateInfos refreshes the grid by replacing the whole list.
        /// </summary>
        public  ObservableCollection<TemplateRecord> TemplateInfos
        {
            get { return _templateInfos; }
            set
            {
                if (_templateInfos != value)
                {
                    _templateInfos = value;
                    this.RaisePropertyChanged("TemplateInfos");
                }
            }
        }

        /// <summary>
        /// GetItemList runs synchronously, so the progress window stays open exactly as long as the
        /// fetch takes.
        /// </summary>
        public void LoadTemplateInfos()
        {
            ProgressWindow progressWindow = new ProgressWindow("正在加载系统模版...");
            progressWindow.Show();
            TemplateInfos = new ObservableCollection<TemplateRecord>(ApiClient.GetItemList("xt_dlyforms"));
            progressWindow.CloseWin();
        }

        void DownSysTemplate(GridControl gridControl)
        {
            if (gridControl.SelectedItem == null)
            {
                MessageBoxHelper.ShowMessage("请先选择要下载的模版！");
                return;
            }
            TemplateRecord model = gridControl.SelectedItem as TemplateRecord;
            ApiResult result = null;
            ProgressWindow progressWindow = new ProgressWindow("正在下载系统模版...");
            progressWindow.Show();
            // The record's file size and id are passed to FetchResult to obtain the archive.
            result = ApiClient.FetchResult(model.GetFileSize(), model.GetId());
            progressWindow.CloseWin();
            if (result.IsError)
            {
                MessageBoxHelper.ShowMessage(string.Format("下载系统模版失败：{0}", result.ErrMsg), "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // A GUID in "N" format gives each download its own empty extraction folder, so files
            // from earlier downloads cannot mix in.
            string tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            try
            {
                // On a successful result, ErrMsg carries the local path of the downloaded archive,
                // which is deleted once it has been extracted.
                string zipFile = result.ErrMsg;
                PrintTemplateArchive.PrintTemplateArchive.UnzipTemplates(zipFile, tempPath);
                if (File.Exists(zipFile))
                {
                    File.Delete(zipFile);
                }
            }
            catch (Exception e)
            {
                MessageBoxHelper.ShowMessage(string.Format("下载系统模板出错:{0}", e.Message), "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            string templateFilePath = SysConfig.TemplateFilePath;
            string imagePath = Path.Combine(SysConfig.DataRootPath, "Images");
            // Only subdirectories are processed, each treated as one template set; files lying
            // directly in the temporary root are ignored.
            string[] dirs = Directory.GetDirectories(tempPath);
            if (dirs.Length == 0)
            {
                MessageBoxHelper.ShowMessage("模版原文件不存在！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            UserDlyForms udf = new UserDlyForms();
            try
            {
                for (int i = 0; i < dirs.Length; i++)
                {
                    string dir = dirs[i];
                    string[] fileNameArr = Directory.GetFiles(dir);
                    // The first pass looks only at non-XML files and stops at the first one whose
                    // name already exists in the Images folder.
                    bool imageExists = false;
                    for (int j = 0; j < fileNameArr.Length; j++)
                    {
                        string tmpNamePath = fileNameArr[j];
                        if (tmpNamePath.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        imageExists = File.Exists(Path.Combine(imagePath, Path.GetFileName(tmpNamePath)));
                        if (imageExists)
                        {
                            break;
                        }
                    }
                    // Because the second pass overwrites images, a clash requires confirmation;
                    // declining skips the whole subfolder, its templates included.
                    if (imageExists)
                    {
                        // The prompt names the subfolder by the text after its last backslash.
                        if (MessageBoxHelper.ShowMessage(string.Format("使用的是系统模版,下载后允许你修改,但不会同步更新,[{0}],确认下载吗?", dir.Substring(dir.LastIndexOf("\\") + 1)), "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                        {
                            continue;
                        }
                    }
                    // The second pass copies images with overwrite enabled and sends each XML file
                    // through the save dialog.
                    for (int j = 0; j < fileNameArr.Length; j++)
                    {
                        string tmpNamePath = fileNameArr[j];
                        if (!tmpNamePath.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                        {
                            File.Copy(tmpNamePath, Path.Combine(imagePath, Path.GetFileName(tmpNamePath)), true);
                            continue;
                        }
                        string fileName = Path.GetFileNameWithoutExtension(tmpNamePath);
                        // A leading "s0-" is dropped, so "s0-ABC.xml" is looked up as "ABC".
                        if (fileName.StartsWith("s0-", StringComparison.OrdinalIgnoreCase))
                        {
                            fileName = fileName.Substring(3);
                        }
                        // When a form with this name already exists, the edit dialog is prefilled
                        // with its corp, match keyword and printer.
                        UserDlyFormsInfo formInfo = udf.GetUserKDFormInfo(fileName);
                        string formFileName = "";
                        SaveDlyTemplate saveDlyTemplate = null;
                        if (formInfo != null)
                        {
                            saveDlyTemplate = new SaveDlyTemplate(ActionType.Edit, formInfo.DlyCorpId.ToString(), fileName);
                            saveDlyTemplate.ViewModel.InputMatchKeyword = formInfo.MatchKeyword;
                            saveDlyTemplate.ViewModel.PrintersSelectedItem = formInfo.PrinterName;
                        }
                        else
                        {
                            // Otherwise the corp is inferred from the file name, considering only
                            // corps whose TBCode is not empty.
                            IEnumerable<DlyCorpInfo> corps = new DlyCorp().GetAll().Where(c => c.TBCode != "");
                            int nameLength = 2;
                            // The prefix length is 2 by default, 3 if the name starts with at
                            // least three CJK ideographs, and 4 if with at least four. Because the
                            // checks run in ascending order, a name starting with five ideographs
                            // uses the first four.
                            if (Regex.IsMatch(fileName, @"^[\u4e00-\u9fa5]{3}"))
                            {
                                nameLength = 3;
                            }
                            if (Regex.IsMatch(fileName, @"^[\u4e00-\u9fa5]{4}"))
                            {
                                nameLength = 4;
                            }
                            string corpName = fileName.Substring(0, nameLength);
                            // The prefix is used as a regular-expression pattern against each corp
                            // name, and the first match wins; no match opens the dialog in Add
                            // mode.
                            DlyCorpInfo corp = corps.Where(c => Regex.IsMatch(c.Name, corpName)).FirstOrDefault();
                            if (corp != null)
                            {
                                saveDlyTemplate = new SaveDlyTemplate(ActionType.Edit, corp.CorpId.ToString(), fileName);
                            }
                            else
                            {
                                saveDlyTemplate = new SaveDlyTemplate(ActionType.Add, fileName);
                            }
                        }
                        // Cancelling the dialog skips only this XML file; the loop continues with
                        // the rest.
                        if (saveDlyTemplate.ShowDialog() != true)
                        {
                            continue;
                        }
                        XmlDocument tmpDoc = new XmlDocument();
                        // A null XmlResolver keeps loading from resolving external resources
                        // referenced by the template.
                        tmpDoc.XmlResolver = null;
                        tmpDoc.Load(tmpNamePath);
                        XmlAttributeCollection attr = tmpDoc.DocumentElement.Attributes;
                        // The root's ApiFromMid attribute, defaulting to 0, is stored as the
                        // form's MdType.
                        int ApiFromMid = XmlHelper.GetInt(attr["ApiFromMid"], 0);
                        fileName = saveDlyTemplate.ViewModel.InputTemplateName;
                        bool isNew = false;
                        // The lookup is repeated with the name entered in the dialog, since the
                        // user may have renamed the template; the result decides between Insert
                        // and Update.
                        formInfo = udf.GetUserKDFormInfo(fileName);
                        if (formInfo == null)
                        {
                            isNew = true;
                            formInfo = new UserDlyFormsInfo();
                        }
                        formInfo.FormName = fileName;
                        formInfo.DlyCorpId = Convert.ToInt32(saveDlyTemplate.ViewModel.DlyCorpBinding.InputDlyCorpId);
                        formInfo.PrinterName = saveDlyTemplate.ViewModel.PrintersSelectedItem;
                        formInfo.MatchKeyword = saveDlyTemplate.ViewModel.InputMatchKeyword;
                        formInfo.DeleteStatus = 0;
                        formInfo.MdType = ApiFromMid;
                        if (isNew)
                        {
                            udf.Insert(formInfo);
                        }
                        else
                        {
                            udf.Update(formInfo);
                        }
                        // The file name is the form name followed by a resource string looked up
                        // by its key.
                        formFileName = formInfo.FormName + Resources2.ResourceLookup.GetString2(42100);
                        string templateFile = Path.Combine(templateFilePath, formFileName);
                        File.Copy(tmpNamePath, templateFile, true);

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        // The copied file is reloaded so its root attribute LogisticsCompanyName
                        // can be rewritten to the corp chosen in the dialog. Templates without
                        // that attribute, or with an empty value, are left unchanged.
                        if (!File.Exists(templateFile))
                        {
                            continue;
                        }
                        doc.Load(templateFile);
                        XmlNode companyNode = doc.DocumentElement.Attributes.GetNamedItem("LogisticsCompanyName");
                        if (companyNode == null || string.IsNullOrEmpty(companyNode.Value))
                        {
                            continue;
                        }
                        companyNode.InnerText = saveDlyTemplate.ViewModel.DlyCorpBinding.DlyCorpSelectedItem.Name;
                        doc.Save(templateFile);
                    }
                }
                // The temporary folder is removed only on this success path.
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
                MessageBoxHelper.ShowMessage("模板下载成功！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // Only the in-memory record is updated here; no call reports the download back.
                model.DownloadTime = DateTime.Now;
                model.DownloadTimes = model.DownloadTimes + 1;
            }
            catch (Exception ex)
            {
                // Any exception aborts all remaining files and folders, and the full exception
                // text, stack trace included, is shown to the user.
                MessageBoxHelper.ShowMessage("下载出错！" + ex.ToString(), "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
        }
    }
}
