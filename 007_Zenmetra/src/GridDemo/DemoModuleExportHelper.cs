/*
 * Exports a DevExpress grid TableView to XLSX, XLS or CSV files, and supplies a converter that
 * turns icon names into printing-library images. Each public export method first asks for a path
 * through a save dialog. That dialog's filter and extensions come from the format's export options
 * controller. The export then runs behind a splash screen showing progress, reports any exception
 * in a message box, and finally offers to open the written file.
 */
using DevExpress.Export;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Localization;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraPrinting.Native.ExportOptionsControllers;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows;

namespace GridDemo {
    public class DemoModuleExportHelper {
        readonly TableView _view;
        readonly string _fileName;
        public DemoModuleExportHelper(TableView view, string fileName) {
            _view = view;
            _fileName = fileName;
        }
        public void ExportToXlsx() {
            // The plain XlsxExportOptions only lets the dialog pick its filter and extension; the
            // export itself receives a separate XlsxExportOptionsEx instance.
            string fileName = (string) ShowSaveFileDialog(new XlsxExportOptions(), _fileName);
            ExportTo<XlsxExportOptionsEx>((x, y) => _view.ExportToXlsx(x, y), fileName, new XlsxExportOptionsEx());
        }
        public void ExportToXls() {
            string fileName = (string) ShowSaveFileDialog(new XlsExportOptions(), _fileName);
            ExportTo<XlsExportOptionsEx>((x, y) => _view.ExportToXls(x, y), fileName, new XlsExportOptionsEx());
        }
        public void ExportToCsv() {
            string fileName = (string) ShowSaveFileDialog(new CsvExportOptions(), _fileName);
            ExportTo<CsvExportOptionsEx>((x, y) => _view.ExportToCsv(x, y), fileName, new CsvExportOptionsEx());
        }
        void ExportTo<TOptions>(Action<string, TOptions> action, string fileName, TOptions options)where TOptions : ExportOptionsBase {
            // An empty name means the dialog was cancelled or gave no file, so nothing is exported
            // and no splash screen or message appears.
            if(string.IsNullOrEmpty(fileName)) return;
            try {
                ExportToCore<TOptions>(action, fileName, options);
            } catch(Exception ex) {
                DXMessageBox.Show(ex.Message, "Export Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        void ExportToCore<TOptions>(Action<string, TOptions> action, string fileName, TOptions options) where TOptions : ExportOptionsBase {
            // The progress handler is attached only for this call and detached in finally. A
            // failing export therefore still closes the splash screen and leaves no handler on the
            // options, and its exception reaches ExportTo's message box.
            DXSplashScreen.Show<ExportWaitIndicator>(WindowStartupLocation.CenterScreen);
            (options as IDataAwareExportOptions).ExportProgress += CommandsExportHelper_ExportProgress;
            try {
                action(fileName, options);
            } finally {
                (options as IDataAwareExportOptions).ExportProgress -= CommandsExportHelper_ExportProgress;
                DXSplashScreen.Close();
            }
            // This prompt is reached only after a successful export, because an exception skips
            // past it.
            if(ShowOpenDocumentDialog()) {
                ProcessLaunchHelper.StartProcess(fileName, false);
            }
        }
        void CommandsExportHelper_ExportProgress(ProgressChangedEventArgs obj) {
            DXSplashScreen.Progress(obj.ProgressPercentage, 100);
        }
        static object ShowSaveFileDialog(object options, object defaultFileName) {
            ExportOptionsControllerBase controller = ExportOptionsControllerBase.GetControllerByOptions((ExportOptionsBase) options);
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = controller.Filter;
            dlg.Title = PreviewLocalizer.GetString(PreviewStringId.SaveDlg_Title);
            dlg.ValidateNames = true;
            // A default name like Orders becomes Orders-(yyyy-MM-dd), with the current date filled
            // in.
            dlg.FileName = string.Format("{0}{1}", defaultFileName, DateTime.Now.ToString("-(yyyy-MM-dd)"));
            var result = dlg.ShowDialog();
            // Returns an empty string when the dialog is cancelled or closed, or when the name is
            // blank. Otherwise SetValidExtension is given the controller's first extension as the
            // default and the full list as accepted ones.
            string fileName = result.HasValue && result.Value && !string.IsNullOrEmpty(dlg.FileName)
                ? FileHelper.SetValidExtension(dlg.FileName, controller.FileExtensions[0],
                    controller.FileExtensions)
                : string.Empty;
            return fileName;
        }
        static bool ShowOpenDocumentDialog() {
            return DXMessageBox.Show(PreviewLocalizer.GetString(PreviewStringId.Msg_OpenFileQuestion), PreviewLocalizer.GetString(PreviewStringId.Msg_OpenFileQuestionCaption), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
    public class PrintingIconImageSourceConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Any value that is not a string, including null, yields null.
            object result = null;
            var s = value as string;
            if(s != null) {
                // Every underscore followed by two digits is removed, so "Export_16" becomes
                // "Export" and the resource becomes PrintingImages/Export_32x32.png.
                var path = System.Text.RegularExpressions.Regex.Replace(s, @"_\d\d", string.Empty);
                var resourceName = "PrintingImages/" + path + "_32x32.png";
                var extension = new PrintingResourceImageExtension();
                extension.ResourceName = resourceName;
                result = extension.ProvideValue(null);
            }
            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The converter works one way only, from name to image.
            throw new NotSupportedException();
        }
    }
}
