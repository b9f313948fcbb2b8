// Stand-in for Microsoft's ReportViewer WinForms control (Microsoft.Reporting.WinForms): the report engine
// and renderer can't be had here, so the viewer holds the report's settings and data but renders no pages.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode { Normal, PrintLayout }
    public enum ZoomMode { Percent, FullPage, PageWidth }

    public class ReportDataSource
    {
        public ReportDataSource() { }
        public ReportDataSource(string name, object dataSourceValue) { Name = name; Value = dataSourceValue; }
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value) { Name = name; Value = value; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class Warning
    {
        public string Message { get; set; }
    }

    public class RenderingCompleteEventArgs : EventArgs { }
    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);

    public class SubreportProcessingEventArgs : EventArgs
    {
        public IList<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();
    }
    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding, string mimeType, bool willSeek);

    public class LocalReport : IDisposable
    {
        public const string NotRendered = "Reports are not rendered here: the report engine is not available.";
        readonly List<ReportParameter> parameters = new List<ReportParameter>();

        public IList<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();
        public bool EnableExternalImages { get; set; }
        public string ReportPath { get; set; }
        public event SubreportProcessingEventHandler SubreportProcessing;

        public void SetParameters(IEnumerable<ReportParameter> values) { parameters.AddRange(values); }
        public void Refresh() { }

        /// <summary>Renders no pages: createStream is never called, and the warning says why.</summary>
        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
        {
            warnings = new[] { new Warning { Message = NotRendered } };
        }

        public void Dispose() { DataSources.Clear(); parameters.Clear(); }
    }

    public class ReportViewer : Control
    {
        public LocalReport LocalReport { get; } = new LocalReport();
        public ZoomMode ZoomMode { get; set; }
        public int ZoomPercent { get; set; } = 100;
        public DisplayMode DisplayMode { get; private set; }
        public event RenderingCompleteEventHandler RenderingComplete;

        public void SetDisplayMode(DisplayMode mode) { DisplayMode = mode; }

        public void RefreshReport()
        {
            Invalidate();
            RenderingComplete?.Invoke(this, new RenderingCompleteEventArgs());
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, LocalReport.NotRendered, Font, ClientRectangle, ForeColor);
        }
    }
}
