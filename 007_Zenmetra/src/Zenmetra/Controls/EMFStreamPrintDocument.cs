/*
 * Prints a LocalReport by rendering it to EMF page streams and drawing each page's metafile onto
 * the printed page. The constructor registers the QueryPageSettings handler and builds paper size,
 * margins and paper source from the shop's delivery bill settings and the configured printer. It
 * then keeps the report. Rendering waits until the first PrintPage event, where RenderAllPages
 * fills m_Streams through the CreateStream callback. Each later PrintPage draws the stream at
 * m_CurrentPage and moves the index on. After the last page the streams are dropped and the
 * document disposes itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Text;
using System.IO;
using Microsoft.Reporting.WinForms;
using System.Drawing.Printing;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Common;
using ConfigAccess;
using Units;

namespace Zenmetra.Controls
{
    /// <summary>
    /// 处理多页以上打印任务的类,处理打印事件.
    /// </summary>
    public class EMFStreamPrintDocument : PrintDocument
    {
        /// <summary>
        /// 当前打印页数.
        /// </summary>
        private int m_CurrentPage;
        /// <summary>
        /// 所有打印页数集合.
        /// </summary>
        private IList<Stream> m_Streams;
        /// <summary>
        /// 报表.
        /// </summary>
        private LocalReport m_Report;
        /// <summary>
        /// 当前页.
        /// </summary>
        private Metafile m_CurentPage;
        ShopInfo m_ShopInfo;
        /// <summary>
        /// Filled by InitDefaultPageSettings and handed to every page by OnQueryPageSettings.
        /// </summary>
        PageSettings m_PageSettings = new PageSettings();
        EMFDeviceInfo m_DeviceInfo;
        /// <summary>
        /// Set by the constructor only when InitDefaultPageSettings returns null device info.
        /// </summary>
        private string m_ErrorMessage = string.Empty;
        private string m_PrintTaskName = string.Empty;

        /// <summary>
        /// 获取打印错误信息
        /// </summary>
        public string ErrorMessage { get { return m_ErrorMessage; } set { m_ErrorMessage = value; } }

        /// <summary>
        /// 设置纸张设置.
        /// </summary>
        /// <returns>设备信息.</returns>
        private EMFDeviceInfo InitDefaultPageSettings(out string errorMessage)
        {
            errorMessage = string.Empty;
            EMFDeviceInfo deviceInfo = new EMFDeviceInfo();

            DeliveryBillSettingInfo setInfo = null;
            if (m_ShopInfo != null)
            {
                // Settings are read per shop. With no shop, or nothing found, an empty settings
                // object is used, so the width and height fallbacks below apply.
                setInfo = new DeliveryBillSetting().GetModel(m_ShopInfo.ShopId);
            }
            if (setInfo == null)
            {
                setInfo = new DeliveryBillSettingInfo();
            }
            //获取打印设置.
            string PrinterName = AppConfigHelper.ReadConfigValue(Resources2.ResourceLookup.GetString2(866));
            // With no configured printer the document keeps the system default printer and page
            // settings, and default device info is returned.
            if (PrinterName.Length <= 0)
            {
                return deviceInfo;
            }
            // The document's own printer and the shared page settings are pointed at the same
            // printer.
            PrinterSettings.PrinterName = PrinterName;
            m_PageSettings.PrinterSettings.PrinterName = PrinterName;
            if (!m_PageSettings.PrinterSettings.IsValid)
            {
                throw new Exception(string.Format("未找到{0}单据的纸张设置.", PrinterName));
            }

            // The first tractor-feed source is chosen. If the printer has none, the paper source
            // is left as it was.
            foreach (PaperSource item in m_PageSettings.PrinterSettings.PaperSources)
            {
                if (item.Kind == System.Drawing.Printing.PaperSourceKind.TractorFeed)
                {
                    m_PageSettings.PaperSource = item;
                    break;
                }
            }

            string paperwidth = string.IsNullOrEmpty(setInfo.PageWidth) ? Resources2.ResourceLookup.GetString2(26890) : setInfo.PageWidth;
            // Each size string is multiplied by ten before it is converted. A height of "210"
            // reaches MillimetersToHundredthsInch as 2100. A non-numeric string makes
            // Convert.ToSingle throw.
            string paperheight = string.IsNullOrEmpty(setInfo.PageHeight) ? "210" : setInfo.PageHeight;

            //纸张设置.
            PaperSize paperSize = new PaperSize("A4/A5", UnitConverter.MillimetersToHundredthsInch(Convert.ToSingle(paperwidth) * 10f), UnitConverter.MillimetersToHundredthsInch(Convert.ToSingle(paperheight) * 10f));
            m_PageSettings.PaperSize = paperSize;

            int margin = UnitConverter.MillimetersToHundredthsInch(Convert.ToSingle(setInfo.MarginLeft) * 10f);
            int vmargin = UnitConverter.MillimetersToHundredthsInch(Convert.ToSingle(setInfo.MarginTop) * 10f);
            // Negative results are clamped to zero. Left and right share one value, and top and
            // bottom share the other.
            if (margin < 0)
            {
                margin = 0;
            }
            if (vmargin < 0)
            {
                vmargin = 0;
            }
            m_PageSettings.Margins = new Margins(margin, margin, vmargin, vmargin);
            // Portrait is forced whatever the printer default is.
            m_PageSettings.Landscape = false;
            errorMessage = string.Empty;
            return deviceInfo;
        }

        /// <summary>
        /// 更改页面设置事件的处理函数.
        /// </summary>
        /// <param name="sender">发送对象.</param>
        /// <param name="e">事件参数.</param>
        private void OnQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            // Every page gets the same shared settings object, so all pages use one paper size and
            // one set of margins.
            e.PageSettings = m_PageSettings;

            e.PageSettings.PaperSize = m_PageSettings.PaperSize;

            e.PageSettings.Margins = m_PageSettings.Margins;
        }

        /// <summary>
        /// 构造.
        /// </summary>
        /// <param name="localReport">包含报表的LocalReport对象.</param>
        public EMFStreamPrintDocument(LocalReport localReport, string ReportName, ShopInfo shopInfo)
        {
            // The handler is attached before the settings exist. It reads m_PageSettings only when
            // printing starts.
            this.QueryPageSettings += new QueryPageSettingsEventHandler(OnQueryPageSettings);
            this.m_ShopInfo = shopInfo;
            this.m_PrintTaskName = ReportName;
            string errorMessage = string.Empty;
            this.m_DeviceInfo = InitDefaultPageSettings(out errorMessage);
            if (this.m_DeviceInfo == null)
            {
                this.m_ErrorMessage = errorMessage;
            }
            // A non-empty error message leaves m_Report unset.
            if (this.m_ErrorMessage != string.Empty)
            {
                return;
            }
            this.m_Report = localReport;
        }

        /// <summary>
        /// 运行报告生成下一个创建流.
        /// </summary>
        /// <param name="name">流名称.</param>
        /// <param name="fileNameExtension">扩展名.</param>
        /// <param name="encoding">编码.</param>
        /// <param name="mimeType">Mime类型.</param>
        /// <param name="willSeek">指定流能否寻找坐标.</param>
        /// <returns>内存流.</returns>
        private Stream CreateStream(string name, string fileNameExtension, Encoding encoding, string mimeType, bool willSeek)
        {
            Stream stream;
            // Render calls this once per page it produces. Streams are appended in page order, so
            // m_Streams must already exist.
            stream = new MemoryStream();
            m_Streams.Add(stream);
            return stream;

        }

        /// <summary>
        /// 报表呈现到页面流.
        /// </summary>
        /// <param name="report">报表.</param>
        private void RenderAllPages(LocalReport report)
        {
            EMFDeviceInfo finalDeviceInfo = m_DeviceInfo;

            string deviceInfo;

            deviceInfo = finalDeviceInfo.DeviceInfoString;

            Warning[] warnings;

            // A fresh list is created before Render, because CreateStream adds to it.
            m_Streams = new List<Stream>();
            // EMF output produces one stream per page, and the pages are written in the device
            // info's layout.
            report.Render("EMF", deviceInfo, CreateStream, out warnings);
            foreach (Stream stream in m_Streams)
            {
                // Each stream is rewound after writing so that Metafile reads it from the start.
                stream.Position = 0;
            }


        }

        /// <summary>
        /// 开始打印事件的处理函数.
        /// </summary>
        /// <param name="ev">事件参数</param>
        protected override void OnBeginPrint(PrintEventArgs ev)
        {
            base.OnBeginPrint(ev);
        }

        /// <summary>
        /// 输出页面事件的处理函数.
        /// </summary>
        /// <param name="ev">事件参数.</param>
        protected override void OnPrintPage(PrintPageEventArgs ev)
        {
            base.OnPrintPage(ev);
            // The first page event triggers rendering and resets the page index.
            if (m_Streams == null || m_Streams.Count == 0)
            {
                RenderAllPages(m_Report);
                m_CurrentPage = 0;
                // If rendering produced no pages, this page is left blank and HasMorePages keeps
                // its false default, so printing stops.
                if (m_Streams == null || m_Streams.Count == 0)
                {
                    return;
                }
            }

            m_CurentPage = new Metafile(m_Streams[m_CurrentPage]);
            // The hard margins are subtracted so the image lines up with the physical sheet edge.
            // PageBounds.Left 0 with HardMarginX 25 gives X = -25.
            Rectangle adjustedRect = new Rectangle(ev.PageBounds.Left - (int)ev.PageSettings.HardMarginX, ev.PageBounds.Top - (int)ev.PageSettings.HardMarginY, ev.PageBounds.Width, ev.PageBounds.Height);
            // The area is painted white, then the metafile is scaled to fill it.
            ev.Graphics.FillRectangle(Brushes.White, adjustedRect);
            ev.Graphics.DrawImage(m_CurentPage, adjustedRect);

            ++m_CurrentPage;
            // With 3 streams, after the first page the index is 1 and more pages follow. After the
            // third it is 3, which ends the job and runs the cleanup below.
            ev.HasMorePages = (m_CurrentPage < m_Streams.Count);

            // The list is cleared and set to null, and the metafile and the document itself are
            // disposed.
            if (m_CurrentPage == m_Streams.Count)
            {
                m_CurrentPage = 0;
                m_Streams.Clear();
                m_Streams = null;
                m_CurentPage.Dispose();
                this.Dispose();
            }
        }
    }
}
