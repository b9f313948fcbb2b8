/*
 * Loads template XML files from the configured template folder and keeps those whose file-name
 * prefix and root clientType attribute fit the action type and mode. It then lets a dialog search
 * and pick one of them. Init must run after the constructor: it fills allTemplates, which
 * SearchChanged filters by WordText into TemplateList, and that filter reruns each time
 * SearchWordChangedCommand fires. Saving requires a TemplateName, stores the first listed template
 * with that exact name in SelectedTemplate and closes the window with a true result.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using Dialogs;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public class AddDlyTemplateViewModel : ZenmetraViewModel
    {
        public ActionType ActType { get; set; }

        public DevExpress.Mvvm.DelegateCommand SearchWordChangedCommand { get; set; }

        public string TemplateName { get; set; }

        /// <summary>
        /// Replaced wholesale rather than edited in place, so the setter's change notification is
        /// what refreshes the bound list.
        /// </summary>
        ObservableCollection<TemplateListItem> templateList;
        public ObservableCollection<TemplateListItem> TemplateList
        {
            get { return templateList; }
            set
            {
                if (templateList != value)
                {
                    templateList = value;
                    RaisePropertyChanged("TemplateList");
                }
            }
        }

        ObservableCollection<string> wordList;
        public ObservableCollection<string> WordList
        {
            get { return wordList; }
            set
            {
                if (wordList != value)
                {
                    wordList = value;
                    RaisePropertyChanged("WordList");
                }
            }
        }

        TemplateListItem selectedTemplate;
        public TemplateListItem SelectedTemplate
        {
            get { return selectedTemplate; }
            set {
                if (selectedTemplate != value)
                {            
                     selectedTemplate = value;
                    RaisePropertyChanged("SelectedTemplate");
                }
            }
        }



        string wordText;
        public string WordText
        {
            get 
            { 
                return wordText; 
            }
            set
            {
                if (wordText != value)
                {
                    wordText = value;
                    RaisePropertyChanged("WordText");
                }
            }
        }

        /// <summary>
        /// Set once in the constructor; together with ActType it picks which clientType value and
        /// name prefix Init accepts.
        /// </summary>
        private bool alternateMode;

        /// <summary>
        /// A single shared entry kept at the top of every list: in Add mode it is the first item of
        /// allTemplates, and SearchChanged puts it first in each filtered list.
        /// </summary>
        private TemplateListItem blankTemplate;

        public AddDlyTemplateViewModel(ActionType actType, bool alternateMode)
        {
            ActType = actType;
            this.alternateMode = alternateMode;
            blankTemplate = new TemplateListItem();
            allTemplates = new ObservableCollection<TemplateListItem>();
            SearchWordChangedCommand = new DevExpress.Mvvm.DelegateCommand(OnSearchWordChanged);
        }

        /// <summary>
        ///初始化
        /// </summary>
        public void Init()
        {
            var progressWin = new ProgressWindow("正在加载模板...");
            progressWin.Show();
            // Fixed brace tokens offered to the user as insertable words; they are not read
            // anywhere else in this class.
            var wl = new String[5];
            wl[0] = "{app.ip}";
            wl[1] = "{app.orgname}";
            wl[2] = "{app.orgid}";
            wl[3] = "{barcode}";
            wl[4] = "{deliver.barcode}";
            WordList = new ObservableCollection<string>(wl);

            var dirInfo = new DirectoryInfo(SysConfig.TemplateFilePath);

            // Only the folder itself is scanned, not subfolders, and only files ending in the
            // looked-up suffix are kept.
            var fileInfo = dirInfo.GetFiles("*" + Resources2.ResourceLookup.GetString2(42100), SearchOption.TopDirectoryOnly);
            if (ActType == ActionType.Add)
            {
                allTemplates.Add(blankTemplate);
                for (int i = 0; i < fileInfo.Length; i++)
                {
                    var info = fileInfo[i];
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, loading never fetches external DTDs or entities referenced
                    // by a template file.
                    doc.XmlResolver = null;
                    doc.Load(info.FullName);
                    var root = doc.DocumentElement;
                    var ClientType = root.Attributes.GetNamedItem("clientType");

                    bool isMatch = false;
                    string prefix = "C";
                    if (!alternateMode)
                    {
                        // Convert.ToInt32 throws a FormatException if clientType holds non-numeric
                        // text, and that aborts the whole load. In Add mode without the alternate
                        // flag, a file matches only with clientType 1 and a name starting with C
                        // in either case. With the flag, it matches with a C name and clientType
                        // missing or 0.
                        if (ClientType != null && Convert.ToInt32(ClientType.Value) == 1
                            && info.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        {
                            isMatch = true;
                        }
                    }
                    else if (info.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                        && (ClientType == null || Convert.ToInt32(ClientType.Value) == 0))
                    {
                        isMatch = true;
                    }

                    if (isMatch)
                    {
                        var temp = new TemplateListItem(info.FullName, alternateMode);
                        allTemplates.Add(temp);
                        // Replace removes every uppercase "C" in the name, not only a leading one;
                        // for example, "CStock" becomes "Stock".
                        temp.TemplateName = temp.TemplateName.Replace(prefix, "");
                    }
                }
            }
            else
            {
                Title = "新增模板";
                for (int i = 0; i < fileInfo.Length; i++)
                {
                    var info = fileInfo[i];
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(info.FullName);
                    var root = doc.DocumentElement;
                    var ClientType = root.Attributes.GetNamedItem("clientType");

                    bool isMatch = false;
                    // This is the mirror of the Add rules, and these names must not start with C.
                    // Without the flag, a file needs clientType missing or 0; with it, clientType
                    // must be 1. No blank entry is added here.
                    if (!alternateMode)
                    {
                        if (!info.Name.StartsWith("C", StringComparison.OrdinalIgnoreCase)
                            && (ClientType == null || Convert.ToInt32(ClientType.Value) == 0))
                        {
                            isMatch = true;
                        }
                    }
                    else if (ClientType != null && Convert.ToInt32(ClientType.Value) == 1
                        && !info.Name.StartsWith("C", StringComparison.OrdinalIgnoreCase))
                    {
                        isMatch = true;
                    }

                    if (isMatch)
                    {
                        allTemplates.Add(new TemplateListItem(info.FullName, alternateMode));
                    }
                }
            }

            // Applies whatever search word is already set, so TemplateList is populated before the
            // dialog shows.
            SearchChanged();
            progressWin.CloseWin();
        }


        ObservableCollection<TemplateListItem> allTemplates;

        private void SearchChanged()
        {
            var searchWord = WordText;
            if (string.IsNullOrEmpty(searchWord))
            {
                // For an empty search word, the list is the allTemplates instance itself, not a
                // filtered copy.
                TemplateList = allTemplates;
                return;
            }
            ObservableCollection<TemplateListItem> dd = new ObservableCollection<TemplateListItem>();
            dd.Add(blankTemplate);
            foreach (var templateInfo in allTemplates)
            {
                // The match is a case-insensitive substring test; for example, "inv" keeps a
                // template named "Invoice".
                if (templateInfo.TemplateName.IndexOf(searchWord, StringComparison.OrdinalIgnoreCase) <= -1)
                {
                    continue;
                }
                dd.Add(templateInfo);
            }

            TemplateList = dd;
        }

        private void OnSearchWordChanged()
        {
            SearchChanged();
        }

        protected override void SaveCommandExecute(Window win)
        {
            // Only null is rejected; an empty name passes this check.
            if (TemplateName == null)
            {
                MessageBoxHelper.ShowMessage("模板名称不能为空", "系统提示", MessageBoxButton.OK, MessageBoxImage.Information);

                return;
            }
            // The comparison is ordinal and case-sensitive. If nothing matches, SelectedTemplate
            // becomes null, yet the dialog still closes with a true result.
            SelectedTemplate = TemplateList.FirstOrDefault(c => c.TemplateName.Equals(TemplateName));
            win.DialogResult = true;
            win.Close();
        }


    }
}
