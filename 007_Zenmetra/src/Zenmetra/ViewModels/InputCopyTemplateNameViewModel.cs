/*
 * Asks for a name for a template copy, checks it, and refuses a name that a file in the template
 * folder already uses. The checks run through IDataErrorInfo: the indexer and IsValid both call
 * GetValidationError, and CanSaveCommandExecute uses IsValid to allow or block saving. Saving
 * trims the name and scans the folder for a clash. It then either shows a warning and keeps the
 * dialog open, or closes the dialog with a true result.
 */
using System;
using DevExpress.Mvvm;
using Zenmetra.Utility;
using System.Windows;
using System.IO;
using System.ComponentModel;
using Dialogs;

namespace Zenmetra.ViewModels
{
    public class InputCopyTemplateNameViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        private string _rawName;

        public InputCopyTemplateNameViewModel(string rawName)
        {
            _rawName = rawName;
        }

        private string _newTemplateName;
        public string InputTemplateName
        {
            get
            {
                return _newTemplateName;
            }
            set
            {
                if (_newTemplateName != value)
                {
                    _newTemplateName = value;
                    RaisePropertyChanged("InputTemplateName");
                }
            }
        }



        protected override void SaveCommandExecute(Window win)
        {
            var templateName = InputTemplateName.Trim();
            var dir = new DirectoryInfo(SysConfig.TemplateFilePath);
            // Only files directly in the template folder whose names end with the suffix from the
            // resource string are listed.
            var templateFiles = dir.GetFiles("*" + Resources2.ResourceLookup.GetString2(42100),SearchOption.TopDirectoryOnly);
            foreach (var tf in templateFiles)
            {
                // The match ignores case and only looks at template files directly in the template
                // folder. The trimmed name is compared, so " A " clashes with the template a.
                if (templateName.Equals(Path.GetFileNameWithoutExtension(tf.Name),StringComparison.OrdinalIgnoreCase))
                {
                    MessageBoxHelper.ShowMessage("提示", "模版名称已经存在！", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // Returning here leaves DialogResult unset and the window open, so the user
                    // can change the name.
                    return;
                }
            }

            win.DialogResult = true;
            win.Close();
        }


        public string Error
        {
            // Null means there is no object-level error. All checks are per property, through the
            // indexer.
            get { return null; }
        }

        protected override bool CanSaveCommandExecute(Window win)
        {
            return IsValid();
        }

        public string this[string propertyName]
        {
            get { return this.GetValidationError(propertyName); }
        }

        public bool IsValid()
        {
            // InputTemplateName is the only property checked, so the model is valid exactly when
            // that name is not blank and lacks a .tdpt ending.
            return string.IsNullOrEmpty(this.GetValidationError("InputTemplateName"));
        }

        private string GetValidationError(string propertyName)
        {
            string error = null;
            switch (propertyName)
            {
                case "InputTemplateName":
                    // Null, empty or whitespace-only text fails first, which also keeps the Trim
                    // below from running on null. For example, "Report.TDPT " trims to
                    // "Report.TDPT", matches the ending regardless of case, and is rejected.
                    if (string.IsNullOrWhiteSpace(this.InputTemplateName))
                    {
                        error = "模版名称不能为空";
                    }
                    else if (this.InputTemplateName.Trim().EndsWith(".tdpt", StringComparison.OrdinalIgnoreCase))
                    {
                        error = "模版名称不能带后缀";
                    }
                    // Any other property name falls through with a null error, meaning valid.
                    break;
            }
            return error;
        }
    }
}
