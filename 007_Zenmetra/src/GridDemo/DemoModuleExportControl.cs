using System;
using DevExpress.Xpf.Core.Commands;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;

namespace GridDemo {
    /// <summary>
    /// The export command of a grid view. Each format goes to the matching export of
    /// DemoModuleExportHelper (Excel 2007+ as xlsx, Excel and XLS as xls, Text as csv); the helper has
    /// no export for the other formats, so they raise NotSupportedException to the caller.
    /// </summary>
    public class DemoModuleExportControl {
        readonly DemoModuleExportHelper _helper;
        public DelegateCommand<ExportFormat> ExportCommand { get; private set; }
        // The two flags are accepted as callers pass them; no export here depends on them.
        public DemoModuleExportControl(TableView view, string fileName, bool showOptions, bool openFile) {
            _helper = new DemoModuleExportHelper(view, fileName);
            ExportCommand = new DelegateCommand<ExportFormat>(Export);
        }
        void Export(ExportFormat format) {
            switch((int)format) {
                case 0: _helper.ExportToCsv(); break;
                case 4:
                case 7: _helper.ExportToXls(); break;
                case 6: _helper.ExportToXlsx(); break;
                default: throw new NotSupportedException(format.ToString());
            }
        }
    }
}
