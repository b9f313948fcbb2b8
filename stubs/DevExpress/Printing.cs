// Stand-in for DevExpress's printing and export library (DevExpress.Xpf.Printing, DevExpress.XtraPrinting):
// the export option types, the save-dialog settings for each format and the dialog texts.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Markup;

namespace DevExpress.XtraPrinting
{
    public enum ExportFormat { }

    public abstract class ExportOptionsBase
    {
    }

    public interface IDataAwareExportOptions
    {
        event Action<ProgressChangedEventArgs> ExportProgress;
    }

    public class XlsxExportOptions : ExportOptionsBase { }
    public class XlsExportOptions : ExportOptionsBase { }
    public class CsvExportOptions : ExportOptionsBase { }

    public abstract class DataAwareExportOptionsBase : ExportOptionsBase, IDataAwareExportOptions
    {
        public event Action<ProgressChangedEventArgs> ExportProgress;
    }

    public class XlsxExportOptionsEx : DataAwareExportOptionsBase { }
    public class XlsExportOptionsEx : DataAwareExportOptionsBase { }
    public class CsvExportOptionsEx : DataAwareExportOptionsBase { }
}

namespace DevExpress.XtraPrinting.Native.ExportOptionsControllers
{
    using DevExpress.XtraPrinting;

    // The save-dialog filter and file extensions of an export format.
    public class ExportOptionsControllerBase
    {
        ExportOptionsControllerBase(string filter, params string[] fileExtensions) { Filter = filter; FileExtensions = fileExtensions; }
        public string Filter { get; private set; }
        public string[] FileExtensions { get; private set; }

        public static ExportOptionsControllerBase GetControllerByOptions(ExportOptionsBase options)
        {
            if (options is XlsxExportOptions || options is XlsxExportOptionsEx) return new ExportOptionsControllerBase("XLSX Document (*.xlsx)|*.xlsx", ".xlsx");
            if (options is XlsExportOptions || options is XlsExportOptionsEx) return new ExportOptionsControllerBase("XLS Document (*.xls)|*.xls", ".xls");
            if (options is CsvExportOptions || options is CsvExportOptionsEx) return new ExportOptionsControllerBase("CSV Document (*.csv)|*.csv", ".csv");
            throw new ArgumentException("Unknown export options.", "options");
        }
    }
}

namespace DevExpress.XtraPrinting.Native
{
    public static class ProcessLaunchHelper
    {
        public static void StartProcess(string fileName, bool waitForExit)
        {
            using (var process = Process.Start(fileName))
            {
                if (waitForExit && process != null) process.WaitForExit();
            }
        }
    }

    public static class FileHelper
    {
        // Keeps a name that already ends in one of the extensions, else appends the given one.
        public static string SetValidExtension(string fileName, string extension, string[] validExtensions)
        {
            var current = Path.GetExtension(fileName);
            return validExtensions.Any(e => string.Equals(e, current, StringComparison.OrdinalIgnoreCase)) ? fileName : fileName + extension;
        }
    }
}

namespace DevExpress.XtraPrinting.Localization
{
    public enum PreviewStringId { SaveDlg_Title, Msg_OpenFileQuestion, Msg_OpenFileQuestionCaption }

    public static class PreviewLocalizer
    {
        public static string GetString(PreviewStringId id)
        {
            switch (id)
            {
                case PreviewStringId.SaveDlg_Title: return "Save As";
                case PreviewStringId.Msg_OpenFileQuestion: return "Do you want to open this file?";
                default: return "Export";
            }
        }
    }
}

namespace DevExpress.Xpf.Printing
{

    // DevExpress's printing icons are not part of the stand-in, so no image is found.
    public class PrintingResourceImageExtension : MarkupExtension
    {
        public string ResourceName { get; set; }
        public override object ProvideValue(IServiceProvider serviceProvider) { return null; }
    }
}
