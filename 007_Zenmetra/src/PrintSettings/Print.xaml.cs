/*
 * Backs the printer settings window. It lists the installed printers, restores the saved
 * express-slip printer from app config, and previews or prints a millimetre ruler test page on
 * paper sized by the user. Initialize must run first, because it fills Printers and creates the
 * PrintDocument that the preview and print commands use. Both of those commands first call
 * LoadDIYPaper, which writes the printer name, paper source, paper size and zero margins into the
 * shared pageSettings. QueryPageSettings then hands that object to each page, and PrintPage draws
 * the rulers. Saving writes only the express-slip printer name back to config, and the
 * IDataErrorInfo indexer gates the save command on that name being present.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using DevExpress.Mvvm;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using ConfigAccess;
using Dialogs;
using PrintQueues;
using Resources2;
using Units;
using PrintDocument = System.Drawing.Printing.PrintDocument;
using Font = System.Drawing.Font;
using Brushes = System.Drawing.Brushes;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;

namespace PrintSettings
{
    /// <summary>
    /// Implements IDataErrorInfo so WPF bindings can ask for per-property validation messages
    /// through the string indexer further down.
    /// </summary>
    internal class PrinterSettingsViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        #region 外部打印机

        public DelegateCommand SettingCommand { get; set; }

        public DelegateCommand<Window> SaveAndCloseActivityCommand { get; set; }

        public DelegateCommand cmbPrinterFHChangedCommand { get; set; }

        public DelegateCommand LoadHelpCommand { get; set; }

        public DelegateCommand PreviewActivityCommand { get; set; }

        public DelegateCommand PrintActivityCommand { get; set; }

        /// <summary>
        /// Its GetList(true) supplies the settings table that InitializeData reads to choose the
        /// initially selected printer.
        /// </summary>
        private Zenmetra.BLL.UserDlyForms userDlyForms = null;

        private DataTable printerSettingTable = null;

        /// <summary>
        /// Rows filtered from printerSettingTable. The printer column of the first row picks
        /// PrinterDlySelectedIndex. It is left unchanged when the table is null or empty.
        /// </summary>
        private DataRow[] selectedRows = null;

        private bool printerChanged = false;

        /// <summary>
        /// Stays null until Initialize has run InitPrintDocument, so previewing or printing earlier
        /// makes LoadDIYPaper throw, and the caller shows that as a message.
        /// </summary>
        private PrintDocument printDocument = null;

        /// <summary>
        /// Shared page setup: LoadDIYPaper fills it in place and pg_QueryPageSettings hands it to
        /// every page, so new paper values reach the next print without rebuilding printDocument.
        /// </summary>
        private PageSettings pageSettings = null;

        private Font titleFont = null;

        private Font scaleFont = null;

        /// <summary>
        /// Also serves as the ruler position: PrintPage draws both axes at scaleMax millimetres and
        /// puts ticks from scaleMin up to scaleMax.
        /// </summary>
        private int scaleMax = 0;

        private int scaleMin = 0;

        private int selectedIndex = 0;

        private bool isESelectPrinter = false;

        private int printerDlySelectedIndex = 0;

        private string printerSetPrompt = null;

        private string printerDlySelectedItem = null;

        private string printerFHSelectedItem = null;

        private string printerItem = null;

        private string printWidth = null;

        private string printHeight = null;

        private ObservableCollection<string> printers = null;

        /// <summary>
        /// Like every property below, it raises PropertyChanged only when the new value differs
        /// from the stored one, so assigning the same value again notifies nothing.
        /// </summary>
        public ObservableCollection<string> Printers
        {
            get { return printers; }
            set
            {
                if (printers == value)
                {
                }
                else
                {
                    printers = value;
                    RaisePropertyChanged(nameof(Printers));
                }
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value)
                {
                }
                else
                {
                    selectedIndex = value;
                    // The name sent with the notification comes from the resource table rather
                    // than from nameof, so bindings refresh only when the two match.
                    RaisePropertyChanged(ResourceLookup.GetString2(162536));
                }
            }
        }

        public bool IsESelectPrinter
        {
            get { return isESelectPrinter; }
            set
            {
                if (isESelectPrinter == value)
                {
                }
                else
                {
                    isESelectPrinter = value;
                    RaisePropertyChanged(nameof(IsESelectPrinter));
                }
            }
        }

        public int PrinterDlySelectedIndex
        {
            get { return printerDlySelectedIndex; }
            set
            {
                if (printerDlySelectedIndex == value)
                {
                }
                else
                {
                    printerDlySelectedIndex = value;
                    RaisePropertyChanged(nameof(PrinterDlySelectedIndex));
                }
            }
        }

        public string PrinterSetPrompt
        {
            get { return printerSetPrompt; }
            set
            {
                if (printerSetPrompt == value)
                {
                }
                else
                {
                    printerSetPrompt = value;
                    RaisePropertyChanged(nameof(PrinterSetPrompt));
                }
            }
        }

        public string PrinterDlySelectedItem
        {
            get { return printerDlySelectedItem; }
            set
            {
                if (printerDlySelectedItem == value)
                {
                }
                else
                {
                    printerDlySelectedItem = value;
                    RaisePropertyChanged(nameof(PrinterDlySelectedItem));
                }
            }
        }

        public string PrinterFHSelectedItem
        {
            get { return printerFHSelectedItem; }
            set
            {
                if (printerFHSelectedItem == value)
                {
                }
                else
                {
                    printerFHSelectedItem = value;
                    RaisePropertyChanged(nameof(PrinterFHSelectedItem));
                }
            }
        }

        public string PrinterItem
        {
            get { return printerItem; }
            set
            {
                if (printerItem == value)
                {
                }
                else
                {
                    printerItem = value;
                    RaisePropertyChanged(nameof(PrinterItem));
                }
            }
        }

        /// <summary>
        /// Kept as free text and parsed only when previewing or printing, where LoadDIYPaper reads
        /// it as millimetres; PrintHeight works the same way.
        /// </summary>
        public string PrintWidth
        {
            get { return printWidth; }
            set
            {
                if (printWidth == value)
                {
                }
                else
                {
                    printWidth = value;
                    RaisePropertyChanged(nameof(PrintWidth));
                }
            }
        }

        public string PrintHeight
        {
            get { return printHeight; }
            set
            {
                if (printHeight == value)
                {
                }
                else
                {
                    printHeight = value;
                    RaisePropertyChanged(nameof(PrintHeight));
                }
            }
        }

        #endregion

        /// <summary>
        /// Fixes the ruler range at 0 to 200 mm and the fonts at 12 pt for titles and 6 pt for tick
        /// labels, then wires each command to its handler and its can-execute check.
        /// </summary>
        public PrinterSettingsViewModel()
        {
            userDlyForms = new Zenmetra.BLL.UserDlyForms();
            pageSettings = new PageSettings();
            titleFont = new Font(System.Drawing.FontFamily.GenericSansSerif, 12f);
            scaleFont = new Font(System.Drawing.FontFamily.GenericSansSerif, 6f);
            scaleMin = 0;
            scaleMax = 200;
            SettingCommand = new DelegateCommand(ShowLockMDGuideLine);
            // Save-and-close stays enabled only while CanSaveCommandExecute sees a non-blank
            // express-slip printer.
            SaveAndCloseActivityCommand = new DelegateCommand<Window>(SaveAndCloseExecute, CanSaveCommandExecute);
            cmbPrinterFHChangedCommand = new DelegateCommand(OnPrinterFHChanged);
            LoadHelpCommand = new DelegateCommand(LoadHelpDemo);
            PreviewActivityCommand = new DelegateCommand(ViewDetailData, CanPreview);
            PrintActivityCommand = new DelegateCommand(SendToPrint, CanPrint);
        }

        public void Initialize()
        {
            InitializeData();
        }

        /// <summary>
        /// Builds Printers from the installed printer list. While doing so it finds the index of
        /// the printer named in the settings table and checks whether the configured express-slip
        /// printer is still installed. Any exception is shown as an information box instead of
        /// escaping.
        /// </summary>
        private void InitializeData()
        {
            try
            {
                // Stays -1 unless an installed printer matches the settings row, and in that case
                // the current PrinterDlySelectedIndex is kept.
                int currentRow = -1;

                string fhPrinterName = AppConfigHelper.ReadConfigValue("打印机-快递单");

                List<string> installedPrinters = PrintQueueNames.GetInstallPrinter();

                // With no printers installed, only the prompt is set; Printers keeps its earlier
                // value, which is null on the first call.
                if (installedPrinters.Count <= 0)
                {
                    PrinterSetPrompt = "暂未设置快递单打印机，请授权进行设置";
                }
                else
                {
                    Printers = new ObservableCollection<string>();

                    printerSettingTable = userDlyForms.GetList(true);

                    if (printerSettingTable != null && printerSettingTable.Rows.Count > 0)
                    {
                        selectedRows = printerSettingTable.Select(ResourceLookup.GetString2(323852));
                    }

                    for (int i = 0; i < installedPrinters.Count; i++)
                    {
                        string fs = installedPrinters[i].ToString();
                        Printers.Add(fs);

                        if (selectedRows != null && selectedRows.Length > 0)
                        {
                            if (fs == selectedRows[0][ResourceLookup.GetString2(21538)].ToString())
                            {
                                currentRow = i;
                            }
                        }

                        // The saved name is restored only if that printer is still installed. For
                        // example, a configured printer that has been removed leaves
                        // PrinterFHSelectedItem null, which disables save.
                        if (fs == fhPrinterName)
                        {
                            PrinterFHSelectedItem = fhPrinterName;
                        }
                    }

                    if (currentRow >= 0)
                    {
                        PrinterDlySelectedIndex = currentRow;
                    }

                    // PrinterItem, the printer used for preview and print, defaults to the first
                    // installed printer.
                    if (Printers.Count > 0)
                    {
                        PrinterItem = Printers[0];
                    }
                }

                // Runs in both branches, so printDocument exists even when no printers are
                // installed.
                InitPrintDocument();
            }
            catch (Exception ex)
            {
                string message = ex.Message ?? "";
                // A message that already spans several lines gets one more line break before it is
                // shown.
                if (message.Contains("\r\n"))
                {
                    message = message + "\r\n";
                }

                MessageBoxHelper.ShowMessage(message, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Subscribes the page drawing and per-page settings handlers; calling it again replaces
        /// printDocument with a fresh one.
        /// </summary>
        private void InitPrintDocument()
        {
            printDocument = new PrintDocument();
            printDocument.DocumentName = ResourceLookup.GetString2(323914);
            printDocument.PrintPage += new PrintPageEventHandler(pd_PrintPage);
            printDocument.QueryPageSettings += new QueryPageSettingsEventHandler(pg_QueryPageSettings);
        }

        private void OnPrinterFHChanged()
        {
            printerChanged = true;
        }

        #region 打印功能

        /// <summary>
        /// Draws one test page in millimetres: a horizontal ruler along y = 200 and a vertical
        /// ruler along x = 200, with ticks from 0 to 200. Every 10 mm gets an 8 mm tick and a
        /// label, every other 5 mm gets a 4 mm tick, and all the rest get 2 mm ticks. For example,
        /// i = 35 fails the %10 test, passes %5 and gets a 4 mm tick.
        /// </summary>
        void pd_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            System.Drawing.Graphics g;

            g = e.Graphics;

            // From here on, every coordinate and the pen width are in millimetres, which keeps the
            // tick values equal to physical distances on the paper.
            g.PageUnit = GraphicsUnit.Millimeter;

            float longTick = 8f;

            float middleTick = 4f;

            float shortTick = 2f;

            float axis = scaleMax;

            Pen p = new Pen(Color.Black, 0.2f);

            // Both axis lines start at -200, so only the part from the page origin onward falls on
            // the paper.
            g.DrawLine(p, new PointF(-axis, axis), new PointF(axis, axis));
            g.DrawLine(p, new PointF(axis, -axis), new PointF(axis, axis));

            StringFormat format1, format2;

            format1 = new StringFormat();

            format1.Alignment = StringAlignment.Center;

            format2 = new StringFormat(format1);

            format2.FormatFlags = StringFormatFlags.DirectionVertical;

            int i = scaleMin;

            while (i <= scaleMax)
            {
                float position = i;

                if (i % 10 == 0)
                {
                    // Horizontal ticks rise from the axis (axis - tick), while vertical ticks
                    // extend to the right (axis + tick), and each vertical label sits at the tick
                    // end in vertical text.
                    g.DrawLine(p, new PointF(position, axis), new PointF(position, axis - longTick));
                    g.DrawString(i.ToString(), scaleFont, Brushes.Black, new PointF(position, axis), format1);
                    g.DrawLine(p, new PointF(axis, position), new PointF(axis + longTick, position));
                    g.DrawString(i.ToString(), scaleFont, Brushes.Black, new PointF(axis + longTick, position), format2);
                }
                else if (i % 5 == 0)
                {
                    g.DrawLine(p, new PointF(position, axis), new PointF(position, axis - middleTick));
                    g.DrawLine(p, new PointF(axis, position), new PointF(axis + middleTick, position));
                }
                else
                {
                    g.DrawLine(p, new PointF(position, axis), new PointF(position, axis - shortTick));
                    g.DrawLine(p, new PointF(axis, position), new PointF(axis + shortTick, position));
                }

                i++;
            }

            // Because of the millimetre unit, this block of text fills a 70 by 70 mm box whose
            // corner is 20 mm from each edge.
            RectangleF rectf = new Rectangle(20, 20, 70, 70);

            g.DrawString("Designed by 淘大狸线上申通导入模板", titleFont, Brushes.Black, rectf);

            // The caption is centred under the horizontal ruler at x = 100, y = 205; the vertical
            // caption beside it sits at x = 215, y = 100.
            g.DrawString(ResourceLookup.GetString2(324314), titleFont, Brushes.Black, new PointF(axis / 2f, axis + 5f), format1);

            g.DrawString("快递详情单", titleFont, Brushes.Black, new PointF(axis + 15f, axis / 2f), format2);

            // The test page is always a single page.
            e.HasMorePages = false;
        }

        /// <summary>
        /// Hands each page the shared pageSettings, so the custom paper size and zero margins set
        /// by LoadDIYPaper take effect when printing.
        /// </summary>
        private void pg_QueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
        {
            e.PageSettings = pageSettings;
            e.PageSettings.PaperSize = pageSettings.PaperSize;
            e.PageSettings.Margins = pageSettings.Margins;
        }

        /// <summary>
        /// Applies the user's width and height in millimetres as a custom paper size on the chosen
        /// printer. It throws if PrintWidth or PrintHeight is null or not numeric. Both callers
        /// make this call inside a try block.
        /// </summary>
        private void LoadDIYPaper()
        {
            float width = Convert.ToSingle(PrintWidth.Trim());

            float height = Convert.ToSingle(PrintHeight.Trim());

            string printerName = PrinterItem;

            pageSettings.Landscape = false;

            pageSettings.PrinterSettings.PrinterName = printerName;

            printDocument.PrinterSettings.PrinterName = printerName;

            printDocument.DocumentName = string.Format(ResourceLookup.GetString2(324334), printerName);

            // An unusable printer only shows a message and ends this method normally, so the
            // caller still goes on to preview or print.
            if (!pageSettings.PrinterSettings.IsValid)
            {
                MessageBoxHelper.ShowMessage(string.Format("打印机，{0}，不可用", printerName));
                return;
            }

            // Picks the first tractor-feed paper source if the printer has one; otherwise the
            // paper source stays as it was.
            foreach (PaperSource item in pageSettings.PrinterSettings.PaperSources)
            {
                if (item.Kind == PaperSourceKind.TractorFeed)
                {
                    pageSettings.PaperSource = item;
                    break;
                }
            }

            // PaperSize is measured in hundredths of an inch, so the millimetre values are
            // converted, for example 100 mm is about 394.
            PaperSize ps = new PaperSize("淘大狸打印纸", UnitConverter.MillimetersToHundredthsInch(width), UnitConverter.MillimetersToHundredthsInch(height));

            pageSettings.PaperSize = ps;

            pageSettings.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
        }

        private void ViewDetailData()
        {
            try
            {
                LoadDIYPaper();
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            System.Windows.Forms.PrintPreviewDialog ppd;

            ppd = new System.Windows.Forms.PrintPreviewDialog();

            ppd.Document = printDocument;

            // Zoom 1 opens the preview at 100 percent.
            ppd.PrintPreviewControl.Zoom = 1;

            ppd.WindowState = System.Windows.Forms.FormWindowState.Normal;

            ppd.ShowDialog();
        }

        private void SendToPrint()
        {
            try
            {
                LoadDIYPaper();

                // StandardPrintController sends the job without the progress dialog that the
                // default controller shows.
                printDocument.PrintController = new StandardPrintController();
                {
                    printDocument.Print();
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message + "\r\n";

                MessageBoxHelper.ShowMessage(message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        protected override void SaveCommandExecute(Window window)
        {
            SaveSetting(window, false);
        }

        private void SaveAndCloseExecute(Window window)
        {
            SaveSetting(window, true);
        }

        /// <summary>
        /// Saves first and reports success before closing, so a failed save shows its error and
        /// leaves the window open.
        /// </summary>
        private void SaveSetting(Window window, bool closeWindow)
        {
            try
            {
                SaveAppSetting();

                MessageBoxHelper.ShowMessage("设置保存成功", "提示", MessageBoxButton.OK, MessageBoxImage.Information);

                if (closeWindow)
                {
                    window.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SaveAppSetting()
        {
            // A null selection is saved as an empty string, which InitializeData will match to no
            // installed printer on the next load.
            AppConfigHelper.SaveConfig("打印机-快递单", PrinterFHSelectedItem != null ? PrinterFHSelectedItem : "");
        }

        private void ShowLockMDGuideLine()
        {
            Zenmetra.Views.LockMDTemplate w = new Zenmetra.Views.LockMDTemplate(false);
            w.ShowDialog();
        }

        private void LoadHelpDemo()
        {
            System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();

            // The video file is opened from the documentation folder; a missing file or an error
            // while starting it shows up only as a message box.
            processStartInfo.FileName = Path.Combine(SysConfig.DocPath, "快递单打印后显示打印机设置.mp4");

            try
            {
                Process.Start(processStartInfo);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                MessageBoxHelper.ShowMessage(message, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        #region IDataErrorInfo 成员

        public string Error => null;

        /// <summary>
        /// Returns true when the indexer reports no error, that is, when an express-slip printer is
        /// selected.
        /// </summary>
        protected override bool CanSaveCommandExecute(Window parameter)
        {
            bool result = HasFhPrinterError();
            return result;
        }

        /// <summary>
        /// Validates only PrinterFHSelectedItem, so any other property name yields null, meaning no
        /// error.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string error = null;
                switch (propertyName)
                {
                    case nameof(PrinterFHSelectedItem):
                        if (!string.IsNullOrWhiteSpace(PrinterFHSelectedItem))
                        {
                            error = null;
                        }
                        else
                        {
                            error = "未安装打印机或未进入外部打印模式,请设置打印机.";
                        }
                        break;
                }
                return error;
            }
        }

        /// <summary>
        /// True means valid: the indexer returned null for the express-slip printer.
        /// </summary>
        public bool HasFhPrinterError()
        {
            bool result = String.IsNullOrEmpty(this[nameof(PrinterFHSelectedItem)]);
            return result;
        }

        private bool CanPreview()
        {
            bool result = HasPrinterItemError();
            return result;
        }

        /// <summary>
        /// PrinterItem has no case in the indexer, so this returns true for any value, and the
        /// preview and print commands stay enabled.
        /// </summary>
        public bool HasPrinterItemError()
        {
            bool result = String.IsNullOrEmpty(this[nameof(PrinterItem)]);
            return result;
        }

        private bool CanPrint()
        {
            bool result = HasPrinterItemError();
            return result;
        }

        #endregion
    }
}
