/*
 * Contract with one parameterless, void method that exports a report.
 */
namespace ReportExport
{
    internal interface IReportExporter
    {
        void ExportReport();
    }
}
