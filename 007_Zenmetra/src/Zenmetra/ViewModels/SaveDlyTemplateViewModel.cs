/*
 * A WPF dialog view model that collects a template name, a DlyCorp selection, a default-template
 * flag and a printer before a template is saved. The constructor stores the action type and the
 * incoming corp id and name, then Init trims a known prefix off the name, keeps that name as the
 * baseline, and loads the default-template setting and the installed printers. Validation runs
 * through the IDataErrorInfo indexer and IsValid, which also gates the save command. On save, the
 * name is checked against template files on disk, the default-template setting is written, the
 * chosen corp id is copied back and the window closes with a true DialogResult.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.Printing;
using log4net;
using Microsoft.Reporting.WinForms;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 窗口VM
    /// </summary>
    public class SaveDlyTemplateViewModel : ZenmetraViewModel, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// 操作
        /// </summary>
        private string actionStr = "";

        /// <summary>
        /// 原先的模板名称(SaveCommandExecute中使用)
        /// </summary>
        private string newTemplateName;

        private DlyCorp _dlyCorp;
        /// <summary>
        /// 操作类型
        /// </summary>
        private ActionType actionType;
        /// <summary>
        /// 物流公司信息绑定View Model
        /// </summary>
        private DlyCorpBindingViewModel _dlyCorpBinding;
        /// <summary>
        /// 默认模板选择框
        /// </summary>
        private bool _isChecked;
        /// <summary>
        /// 输入的模板名称
        /// </summary>
        private string _inputTemplateName;
        /// <summary>
        /// 输入的匹配关键字
        /// </summary>
        private string _inputMatchKeyword;
        /// <summary>
        /// 模板名称的输入框是否是只读的
        /// </summary>
        private bool _templateNameIsReadOnly = false;
        /// <summary>
        /// 打印机列表
        /// </summary>
        private ObservableCollection<string> _printers;
        /// <summary>
        /// 选中的打印机
        /// </summary>
        private string _printersSelectedItem;

        private DelegateCommand _defaultCommand;
        public virtual DelegateCommand DefaultCommand
        {
            get { return _defaultCommand; }
            set { _defaultCommand = value; }
        }



        /// <summary>
        /// 默认模板选择框的绑定属性
        /// </summary>        
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The equality guard raises PropertyChanged only on a real change, so re-setting
                // the same value does not refresh bindings again.
                if (this._isChecked != value)
                {
                    this._isChecked = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(24138));
                }
            }
        }
        /// <summary>
        /// 物流公司信息绑定View Model
        /// </summary>
        public DlyCorpBindingViewModel DlyCorpBinding
        {
            get { return _dlyCorpBinding; }
            set
            {
                if (_dlyCorpBinding != value)
                {
                    _dlyCorpBinding = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(131644));
                }
            }
        }


        /// <summary>
        /// 输入的模板名称
        /// </summary>
        public string InputTemplateName
        {
            get { return _inputTemplateName; }
            set
            {
                if (_inputTemplateName != value)
                {
                    _inputTemplateName = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(239394));
                }
            }
        }

        /// <summary>
        /// 输入的匹配关键字
        /// </summary>
        public string InputMatchKeyword
        {
            get { return _inputMatchKeyword; }
            set
            {
                if (_inputMatchKeyword != value)
                {
                    _inputMatchKeyword = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(294592));
                }
            }
        }

        /// <summary>
        /// 模板名称的输入框是否是只读的
        /// </summary>
        public bool TemplateNameIsReadOnly
        {
            get { return _templateNameIsReadOnly; }
            set
            {
                if (_templateNameIsReadOnly != value)
                {
                    _templateNameIsReadOnly = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(294630));
                }
            }
        }

        /// <summary>
        /// 打印机列表
        /// </summary>
        public ObservableCollection<string> Printers
        {
            get { return _printers; }
            set
            {
                if (_printers != value)
                {
                    _printers = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(193888));
                }
            }
        }

        /// <summary>
        /// 选中的打印机
        /// </summary>
        public string PrintersSelectedItem
        {
            get { return _printersSelectedItem; }
            set
            {
                if (_printersSelectedItem != value)
                {
                    _printersSelectedItem = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(193908));
                }
            }
        }


        /// <summary>
        /// Fields are set before Init because Init reads actionType and InputTemplateName; calling
        /// it first would skip the prefix trim and the read-only lock.
        /// </summary>
        public SaveDlyTemplateViewModel(ActionType actionType, string dlyCorpId, string templateName)
        {
            this.actionType = actionType;
            // Only the id is set here; DlyCorpSelectedItem is filled by the binding view model,
            // and validation and save both depend on it.
            DlyCorpBinding = new DlyCorpBindingViewModel { InputDlyCorpId = dlyCorpId };
            InputTemplateName = templateName;
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            //如果模板名称不为空
            if (String.IsNullOrEmpty(InputTemplateName) == false)
            {
                //去掉模板名称的前缀
                if (InputTemplateName.StartsWith(Resources2.ResourceLookup.GetString2(23408), StringComparison.OrdinalIgnoreCase))
                {
                    // This drops the first four characters whenever the name starts with the
                    // looked-up prefix (case-insensitive), so the user edits and validates the
                    // bare name; GetValidationError rejects names that still begin with that
                    // prefix.
                    InputTemplateName = InputTemplateName.Substring(4);
                }
                // The trimmed name becomes the baseline; SaveCommandExecute checks for duplicates
                // again only when the current name differs from it.
                newTemplateName = InputTemplateName;
                // In View mode the name box is locked, so the name cannot move away from its
                // baseline.
                if (actionType == ActionType.View)
                {
                    TemplateNameIsReadOnly = true;
                }
            }
            //获取默认模板的名称
            string defaultTemplateName = ConfigAccess.AppConfigHelper.ReadConfigValue(Resources2.ResourceLookup.GetString2(266380));
            //如果默认模板名称为空,则清空该配置
            if (String.IsNullOrWhiteSpace(defaultTemplateName))
            {
                // A missing or whitespace-only setting is written back as an empty string, and the
                // local value is set to "" so the Equals call below cannot run on null.
                ConfigAccess.AppConfigHelper.SaveConfig(Resources2.ResourceLookup.GetString2(266380), "");
                defaultTemplateName = "";
            }
            //判断是否是默认模板
            IsChecked = defaultTemplateName.Equals(InputTemplateName);
            // Printers are loaded last; this also selects the first printer, which the printer
            // validation rule requires.
            _InitPrinterComboBox();
        }

        /// <summary>
        /// 初始化打印机下拉框
        /// </summary>
        private void _InitPrinterComboBox()
        {
            try
            {
                // 取出所有能用的打印机设备                
                List<string> list = PrintQueues.PrintQueueNames.GetInstallPrinter();
                // With no printers, Printers stays null and no printer is selected, so IsValid
                // fails and saving stays disabled.
                if (list.Count <= 0)
                {
                    return;
                }
                Printers = new ObservableCollection<string>();
                for (int i = 0; i < list.Count; i++)
                {
                    string printerName = list[i].ToString();
                    Printers.Add(printerName);
                }
                // This always holds once the loop has run over a non-empty list, so the first
                // printer becomes the default selection.
                if (Printers.Count > 0)
                {
                    PrintersSelectedItem = Printers[0];
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                // If the exception message contains a looked-up fragment, an extra looked-up hint
                // is appended before the message is shown; any other error is shown as it is. Both
                // leave the printer list unset.
                if (msg.Contains(Resources2.ResourceLookup.GetString2(193952)))
                {
                    msg += Resources2.ResourceLookup.GetString2(193976);
                }
                Dialogs.MessageBoxHelper.ShowMessage(msg, Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        /// <param name="win"></param>
        protected override void SaveCommandExecute(Window win)
        {
            string str;
            DirectoryInfo di;
            FileInfo[] fis;
            FileInfo fi;
            int i;

            // The trimmed name is used only for the file-name comparison; the name that is saved
            // to config is the untrimmed InputTemplateName.
            str = InputTemplateName.Trim();
            //新增或名称有改动的时候,判断模板名称是否已经存在
            if (actionType == ActionType.Add || InputTemplateName != newTemplateName)
            {
                // Existing templates are found as files in the configured template folder, top
                // level only, filtered by a looked-up search pattern.
                di = new DirectoryInfo(SysConfig.TemplateFilePath);
                fis = di.GetFiles(Resources2.ResourceLookup.GetString2(23394), SearchOption.TopDirectoryOnly);
                for (i = 0; i < fis.Length; i++)
                {
                    fi = fis[i];
                    // A file counts as a match when its name without extension equals the trimmed
                    // input, ignoring case. For example, input "Label " matches "label.xml".
                    if (str.Equals(Path.GetFileNameWithoutExtension(fi.Name), StringComparison.OrdinalIgnoreCase))
                    {
                        // Each match asks the user to confirm. Choosing OK continues the loop and
                        // then the save; anything else returns and leaves the config and the
                        // dialog unchanged.
                        if (Dialogs.MessageBoxHelper.ShowMessage(Resources2.ResourceLookup.GetString2(294696), Resources2.ResourceLookup.GetString2(277088), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                }
            }
            //保存默认模板名称
            ConfigAccess.AppConfigHelper.SaveConfig(Resources2.ResourceLookup.GetString2(266380), IsChecked ? InputTemplateName : "");
            //记录选中的物流公司
            DlyCorpBinding.InputDlyCorpId = DlyCorpBinding.DlyCorpSelectedItem.CorpId.ToString();
            // Setting DialogResult tells the caller that the save was confirmed. The caller can
            // then read InputTemplateName and DlyCorpBinding.InputDlyCorpId.
            win.DialogResult = true;
            //关闭窗口
            win.Close();

        }

        #region IDataErrorInfo Members


        public string Error
        {
            // Returning null means there is never an object-level error; all errors are reported
            // per property through the indexer.
            get { return null; }
        }

        /// <summary>
        /// 是否可以保存
        /// </summary>
        /// <returns></returns>
        protected override bool CanSaveCommandExecute(Window win)
        {
            // The command is enabled only when all three property checks pass, so
            // SaveCommandExecute can assume a selected corp exists when it reads CorpId.
            return IsValid();
        }

        /// <summary>
        /// 返回属性的验证错误
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public string this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }
        /// <summary>
        /// 验证容器是否有错误的输入。
        /// </summary>
        /// <returns></returns>

        public bool IsValid()
        {
            // The keys passed here are the same lookup keys that GetValidationError branches on:
            // the template name, the corp selection and the selected printer. An empty or null
            // result means that property has passed.
            if ((String.IsNullOrEmpty(GetValidationError(Resources2.ResourceLookup.GetString2(239394))))
            && (String.IsNullOrEmpty(GetValidationError(Resources2.ResourceLookup.GetString2(110144)))))
            {
                // The printer check runs only after the name and corp checks pass, and any failure
                // falls through to false.
                if (String.IsNullOrEmpty(GetValidationError(Resources2.ResourceLookup.GetString2(193908))))
                {
                    return true;   // Valid
                }
            }
            return false;  // Invalid
        }
        //对属性进行检查
        private string GetValidationError(string c)
        {
            // A key that matches no branch returns null, so the bound property shows no error.
            string rst = null;
            // The first branch uses the same key that InputTemplateName raises on change, so the
            // binding re-reads this error each time the name changes.
            if (c == Resources2.ResourceLookup.GetString2(239394))
            {
                if (String.IsNullOrWhiteSpace(InputTemplateName))
                {
                    rst = Resources2.ResourceLookup.GetString2(239490);
                }
                else
                {
                    // This uses the same prefix test as Init. A name typed with that prefix is
                    // rejected instead of being trimmed again.
                    if (InputTemplateName.StartsWith(Resources2.ResourceLookup.GetString2(23408), StringComparison.OrdinalIgnoreCase))
                    {
                        rst = Resources2.ResourceLookup.GetString2(239510);
                    }
                }
            }
            else if (c == Resources2.ResourceLookup.GetString2(110144))
            {
                // A corp error is reported only when DlyCorpBinding has no selected item; the id
                // typed in earlier is not checked here.
                if (DlyCorpBinding.DlyCorpSelectedItem == null)
                {
                    rst = Resources2.ResourceLookup.GetString2(281832);
                }
            }
            else if (c == Resources2.ResourceLookup.GetString2(193908))
            {
                // An empty selection is reported as an error, which covers the case where no
                // printers were found during initialization.
                if (String.IsNullOrEmpty(PrintersSelectedItem))
                {
                    rst = Resources2.ResourceLookup.GetString2(239720);
                }
            }
            // The method returns null or one message, so only the first rule that fails for a
            // property is reported.
            return rst;

        }


        #endregion



    }
}
