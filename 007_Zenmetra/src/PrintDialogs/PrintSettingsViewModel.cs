/*
 * A WPF view model for a print-settings dialog that exposes bindable printer and address lists, a
 * printer text, a message, and visibility and height values. Each of these raises a change
 * notification, under a looked-up property name, only when its value changes. InitializeDialog
 * must run first. It reads a config setting that can hide the update group and shrink the window,
 * loads the form's stored printer record or falls back to the default printer, flags a missing
 * template, builds the message, then fills both lists. SaveCommandExecute later writes PrinterText
 * back through the same business object and closes the window with a result.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using Zenmetra.BLL;
using System.Collections.Generic;
using Resources2;
using ConfigAccess;
using Dialogs;
using PrintQueues;
using TemplatePrinting;

namespace PrintDialogs
{
    class PrintSettingsViewModel : ZenmetraViewModel
    {
        public ObservableCollection<string> Printers
        {
            get { return _printers; }
            set
            {
                // ObservableCollection does not overload the operator, so this is a reference
                // check: assigning a new collection always notifies, while reassigning the same
                // instance does not.
                if (_printers != value)
                {
                    _printers = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(193888));
                }
            }
        }

        public ObservableCollection<string> Address
        {
            get { return _Address; }
            set
            {
                if (_Address != value)
                {
                    _Address = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(230192));
                }
            }
        }

        private ObservableCollection<string> _printers;
        private ObservableCollection<string> _Address;

        public string PrinterText
        {
            get { return _PrinterText; }
            set
            {
                // String inequality compares contents, so assigning an equal string raises no
                // notification.
                if (_PrinterText != value)
                {
                    _PrinterText = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(294260));
                }
            }
        }
        
        public Visibility UpdatePrintInfoVisibility
        {
            get { return _UpdatePrintInfoVisibility; }
            set
            {
                if (_UpdatePrintInfoVisibility != value)
                {
                    _UpdatePrintInfoVisibility = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(294286));
                }
            }
        }
        public int UpdatePrintGroupHeight
        {
            get { return _UpdatePrintGroupHeight; }
            set
            {
                if (_UpdatePrintGroupHeight != value)
                {
                    _UpdatePrintGroupHeight = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(294340));
                }
            }
        }
        public Visibility LbMessageVisibility
        {
            get { return _LbMessageVisibility; }
            set
            {
                if (_LbMessageVisibility != value)
                {
                    _LbMessageVisibility = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(294388));
                }
            }
        }

        public string LcMessage
        {
            get { return _LcMessage; }
            set
            {
                if (_LcMessage != value)
                {
                    _LcMessage = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(294430));
                }
            }
        }

        string _PrinterText, _LcMessage;
        Visibility _UpdatePrintInfoVisibility, _LbMessageVisibility;
        /// <summary>
        /// The height starts at 0 until it is set, so the subtraction in InitializeDialog leaves
        /// the window size unchanged until then.
        /// </summary>
        int _UpdatePrintGroupHeight;

        private UserDlyFormsInfo _FormInfo;
        private string _FormName;
        private UserDlyForms _BLL;
        /// <summary>
        /// This flag gates saving: while it is false, SaveCommandExecute closes with a false result
        /// and writes nothing.
        /// </summary>
        private bool _IsModiPrinter;

        public void InitializeDialog(Window w)
        {
            string _Setting = AppConfigHelper.ReadConfigValue(ResourceLookup.GetString2(294468));
            // The comparison is case-sensitive; a missing or empty setting leaves the update group
            // visible and the window height untouched.
            if (!string.IsNullOrEmpty(_Setting) && _Setting.Equals(ResourceLookup.GetString2(24762)))
            {
                UpdatePrintInfoVisibility = Visibility.Collapsed;
                // This removes the collapsed group's space, for example a height of 400 minus a
                // group height of 120 gives 280.
                w.Height = w.Height - UpdatePrintGroupHeight;
            }

            _FormInfo = _BLL.GetUserKDFormInfo(_FormName);
            // The template lookup uses the form name, so the printer fallback below does not
            // affect it.
            var _TemplateMissing = PrintTemplateHelper.FindTemplateFile(_FormName) == null;
            // A missing record or a blank printer name replaces _FormInfo with the default
            // printer's record, and the message below reads from that record.
            if (_FormInfo == null || string.IsNullOrEmpty(_FormInfo.PrinterName))
            {
                _FormInfo = _BLL.GetDefaultPrinter();
            }

            if (_TemplateMissing)
            {
                // A missing template shows the message and clears the save flag.
                LbMessageVisibility = Visibility.Visible;
                _IsModiPrinter = false;
            }

            // Joins a looked-up prefix, the printer name, another looked-up piece and the form
            // name, in that order; _FormInfo must be non-null here.
            LcMessage = string.Concat(ResourceLookup.GetString2(294510), _FormInfo.PrinterName, ResourceLookup.GetString2(294534), _FormName);
            GetPrinter();
            LoadAddresses();
        }

        private void GetPrinter()
        {
            try
            {
                // The new empty collection is bound before the query, so if the query throws, the
                // list stays empty.
                Printers = new ObservableCollection<string>();
                List<string> _PNames = PrintQueueNames.GetInstallPrinter();
                for (int _Index = 0, _Count = _PNames.Count; _Index < _Count; _Index++)
                {
                    string p = _PNames[_Index];
                    Printers.Add(p);
                };
            }
            catch (Exception exp)
            {
                string strError = exp.Message;
                // Only errors whose text contains this looked-up fragment get the extra looked-up
                // sentence appended. The catch lets InitializeDialog continue on to LoadAddresses.
                if (strError.Contains(ResourceLookup.GetString2(193952)))
                {
                    strError = (strError + ResourceLookup.GetString2(193976));
                }
                MessageBoxHelper.ShowMessage(strError, ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void LoadAddresses()
        {
            // A new collection on each call keeps repeated calls from duplicating the two fixed
            // entries.
            Address = new ObservableCollection<string>();
            Address.Add(ResourceLookup.GetString2(294562));
            Address.Add(ResourceLookup.GetString2(294576));
        }

        protected override void SaveCommandExecute(Window w)
        {
            // This stays 0 when nothing is written, because PrinterText is empty or no record
            // exists, and 0 still counts as success below.
            var _UpdateCount = 0;
            if (_IsModiPrinter == false)
            {
                w.DialogResult = false;
                w.Close();
                return;
            }

            if (false == string.IsNullOrEmpty(PrinterText))
            {
                // The record is fetched again by form name, separately from _FormInfo, and then
                // receives the new printer name.
                var _ModelTemp = _BLL.GetDlyByName(_FormName);
                if (null != (_ModelTemp))
                {
                    _ModelTemp.FormName = _FormName;
                    _ModelTemp.PrinterName = PrinterText;
                    _UpdateCount = _BLL.Update(_ModelTemp);
                }
            }

            // Only -1 from Update counts as failure: that sets DialogResult false without calling
            // Close, while any other count closes the window with true.
            if (_UpdateCount != -1)
            {
                w.DialogResult = true;
                w.Close();
            }
            else
            {
                w.DialogResult = false;
            }
        }
    }
}
