/*
 * Prints one trade as a single receipt page laid out by a HotPrintSetting, either straight to a
 * printer or into a preview window. The constructor fixes printer, paper source, paper size and
 * zero margins once, and wires three PrintDocument events to the handlers here. PrintTrade or
 * ShowPrintPreview must store the trade and shop info in shared fields before the document prints,
 * because OnPrintPage reads them to draw header tables with one row per order, lines, text fields,
 * barcodes, QR codes and images. Design positions in screen pixels are converted to millimetres,
 * or to device pixels for codes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using log4net;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Receipts.Printing
{
    internal partial class ReceiptPrinter
    {
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void CallBaseConstructor(object instance) { }
        /// <summary>
        /// Static members are shared by every printer instance; _orderColumnKeys is built lazily by
        /// the first GetOrderValue call and reused afterwards.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(ReceiptPrinter));
        private static Font _defaultFont = new Font("宋体", 9f);
        private static StringFormat _sharedFormat = new StringFormat { Alignment = StringAlignment.Center };
        private static Dictionary<string, int> _orderColumnKeys;

        /// <summary>
        /// Built once in the constructor and handed to each page through OnQueryPageSettings, so
        /// every page gets the same paper, source and margins.
        /// </summary>
        private PageSettings _pageSettings;
        private PrintDocument _printDocument;
        private HotPrintSetting _setting;
        private string _fontName;
        private int _state;
        /// <summary>
        /// Set by PrintTrade or ShowPrintPreview before printing; the page handler and
        /// GetTradePropertyValue read it, and OnEndPrint passes it back to the listener.
        /// </summary>
        private TradeInfo _trade;
        private float _scale;
        /// <summary>
        /// Extra shift in millimetres from the constructor, added on top of the setting's left and
        /// top margins when text is placed.
        /// </summary>
        private float _offsetX;
        private float _offsetY;
        private Zenmetra.BLL.Trade _tradeBll;
        /// <summary>
        /// Holds the shop looked up by the trade's ShopId; the QR code step casts it to ShopInfo to
        /// read its URL.
        /// </summary>
        private object _loginInfo;
        private string _printerName;

        /// <summary>
        /// Called with the trade and a cancelled flag when printing ends, and also with true when
        /// PrintTrade fails.
        /// </summary>
        public Zenmetra.Controller.PrintController.NoticePrintEndEventHandle PrintEndNotice;

        /// <summary>
        /// 热敏打印(设置打印机与纸张)
        /// </summary>
        public ReceiptPrinter(HotPrintSetting setting, int offsetX, int offsetY)
        {
            _pageSettings = new PageSettings();
            _fontName = "宋体";
            _state = 11;
            _scale = 1f;
            _offsetX = 0f;
            _offsetY = 0f;
            _tradeBll = new Zenmetra.BLL.Trade();
            _printerName = "";
            PrintEndNotice = null;
            CallBaseConstructor(this);
            _offsetX = offsetX;
            _offsetY = offsetY;
            _setting = setting;
            // A width or height of zero or less is replaced, so an unset setting prints on a 230
            // by 127 mm page; the default is written back into the shared setting object.
            if (_setting.PaperWidth <= 0f)
            {
                _setting.PaperWidth = 230f;
            }
            if (_setting.PaperHeight <= 0f)
            {
                _setting.PaperHeight = 127f;
            }
            float width = _setting.PaperWidth;
            float height = _setting.PaperHeight;
            // With GetDefaultScale returning 1, ScaleInt and ScaleFloat pass values through
            // unchanged.
            _scale = GetDefaultScale();

            _printDocument = new PrintDocument();
            _printDocument.PrintPage += OnPrintPage;
            _printDocument.QueryPageSettings += OnQueryPageSettings;
            _printDocument.EndPrint += OnEndPrint;
            _pageSettings.Landscape = false;

            _printerName = _setting.PrinterName;
            // An empty name keeps the system default printer; a named printer that the spooler
            // reports as invalid stops construction with an exception.
            if (_printerName.Length > 0)
            {
                _printDocument.PrinterSettings.PrinterName = _printerName;
                _pageSettings.PrinterSettings.PrinterName = _printerName;
                if (!_pageSettings.PrinterSettings.IsValid)
                {
                    throw new Exception(string.Format("【{0}】打印机设置不可用,或打印机没有连接", _printerName));
                }
            }

            // The first tractor-feed source is chosen if the printer lists one; otherwise the page
            // keeps the printer's default source.
            foreach (PaperSource source in _pageSettings.PrinterSettings.PaperSources)
            {
                if (source.Kind == PaperSourceKind.TractorFeed)
                {
                    _pageSettings.PaperSource = source;
                    break;
                }
            }

            // PaperSize takes hundredths of an inch, so the millimetre setting is converted first.
            PaperSize paperSize = new PaperSize("hot", Units.UnitConverter.MillimetersToHundredthsInch(width),
                Units.UnitConverter.MillimetersToHundredthsInch(height));
            _pageSettings.PaperSize = paperSize;
            // Zero margins mean every position in the setting is measured from the paper edge.
            _pageSettings.Margins = new Margins(0, 0, 0, 0);
        }

        private void OnEndPrint(object sender, PrintEventArgs e)
        {
            if (PrintEndNotice != null)
            {
                // e.Cancel tells the listener whether the job was cancelled instead of completed.
                PrintEndNotice(_trade, e.Cancel);
            }
        }

        private void OnQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            // Every page request is given the settings built in the constructor, replacing what
            // the printer would supply.
            e.PageSettings = _pageSettings;
            e.PageSettings.PaperSize = _pageSettings.PaperSize;
            e.PageSettings.Margins = _pageSettings.Margins;
        }

        /// <summary>
        /// 加载打印数据
        /// </summary>
        private void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            // Millimetres become the default drawing unit; barcode and QR steps switch to pixels
            // briefly and restore this unit.
            e.Graphics.PageUnit = GraphicsUnit.Millimeter;
            float offsetX = _offsetX + _setting.LeftMargin;
            float offsetY = _offsetY + _setting.TopMargin;
            Graphics graphics = e.Graphics;
            _sharedFormat.Alignment = StringAlignment.Near;
            try
            {
                foreach (HotTable table in _setting.TableItems)
                {
                    // Only header tables are drawn; each column prints its caption, then one line
                    // per order below it.
                    if (table.TableType != TableType.Header) continue;
                    foreach (HotColumn column in table.Colums)
                    {
                        Font font = GetFont(column);
                        RectangleF rect = ToScaledRectangleF(column.Position);
                        string header = column.Text;
                        PointF point = new PointF(rect.Left + 1f, rect.Top + 1f);
                        graphics.DrawString(header, font, Brushes.Black, point, GetStringFormat(column));
                    }

                    // Row counts from 1, so the first order sits one font size below the column
                    // top; each later order moves down by another font size.
                    int row = 1;
                    foreach (OrderInfo order in _trade.Orders)
                    {
                        foreach (HotColumn column in table.Colums)
                        {
                            Font font = GetFont(column);
                            RectangleF rect = ToScaledRectangleF(column.Position);
                            string value = GetOrderValue(column.PropertyName, order);
                            // Text is measured before the blank check because the width decides
                            // truncation below.
                            float textWidth = graphics.MeasureString(value, font).Width;
                            if (string.IsNullOrWhiteSpace(value)) continue;

                            SizeF charSize = graphics.MeasureString(value.Substring(0, 1), font);
                            // Estimates how many characters fit from the width of the first
                            // character: a 30 mm column with 4 mm characters gives 30 / 3 + 3 =
                            // 13, then clamped to between 1 and the string length.
                            int fitCount = (int)(rect.Width / (charSize.Width - 1f)) + 3;
                            if (fitCount <= 0)
                            {
                                fitCount = 1;
                            }
                            if (fitCount > value.Length)
                            {
                                fitCount = value.Length;
                            }
                            // Text is cut only when it is more than twice the column width; the
                            // cut text gets a suffix string from the resource lookup.
                            string text = textWidth > rect.Width * 2f
                                ? value.Substring(0, fitCount) + GetResourceString(19812)
                                : value;
                            // Left edge and width pass through ScaleFloat while the top uses the
                            // raw column top plus the row offset; a zero height lets the text
                            // extend downward freely.
                            RectangleF layout = new RectangleF(ScaleFloat(rect.Left) + offsetX + 1f,
                                rect.Top + offsetY + font.Size * row - 2f, ScaleFloat(rect.Width), 0f);
                            graphics.DrawString(text, font, Brushes.Black, layout, GetStringFormat(column));
                        }
                        row++;
                    }
                }

                foreach (HotLine line in _setting.LineItems)
                {
                    // Line coordinates are converted with a fixed 96 instead of the screen DPI
                    // used for other items.
                    float x1 = Units.UnitConverter.ToMillimeters(96f, (int)line.X1);
                    float y1 = Units.UnitConverter.ToMillimeters(96f, (int)line.Y1);
                    // X2 is treated as a length added to the start point, while Y2 is used as an
                    // absolute end.
                    float x2 = Units.UnitConverter.ToMillimeters(96f, (int)line.X2) + x1;
                    float y2 = Units.UnitConverter.ToMillimeters(96f, (int)line.Y2);
                    Pen pen = new Pen(Color.Black, Units.UnitConverter.ToMillimeters(96f, (int)line.StrokeThickness));
                    // Any non-empty dash array gives the same fixed 2-on, 1-off pattern; the
                    // array's own values are not used.
                    if (line.DashArray != null && line.DashArray.Count > 0)
                    {
                        pen.DashStyle = DashStyle.Custom;
                        pen.DashPattern = new float[] { 2f, 1f };
                    }
                    graphics.DrawLine(pen, x1, y1, x2, y2);
                }

                //  打印文本框内容  
                foreach (HotFieldItem item in _setting.FieldItems)
                {
                    Font font = GetFont(item);
                    RectangleF rect = ToScaledRectangleF(item.Position);
                    string value;
                    // One property name gets a formatted string built from the item's caption and
                    // the matching trade property; every other field prints its stored Value as
                    // is.
                    if (item.PropertyName.Equals(GetResourceString(19822)))
                    {
                        value = string.Format(GetResourceString(19842), item.Text, GetTradePropertyValue(item.PropertyName));
                    }
                    else
                    {
                        value = item.Value;
                    }
                    if (string.IsNullOrEmpty(value)) continue;

                    // With no letter spacing, the whole string is drawn in one call with the
                    // item's alignment and a 1 mm nudge.
                    if (item.FontSpace <= 0)
                    {
                        RectangleF layout = new RectangleF(ScaleFloat(rect.Left) + offsetX + 1f,
                            ScaleFloat(rect.Top) + offsetY + 1f, ScaleFloat(rect.Width), 0f);
                        graphics.DrawString(value, font, Brushes.Black, layout, GetStringFormat(item));
                        continue;
                    }

                    // Letter spacing is FontSpace divided by the constant 2.835 before use in
                    // millimetres.
                    float spacing = item.FontSpace / 2.835f;
                    float x = ScaleFloat(rect.X);
                    float y = ScaleFloat(rect.Y);
                    float charWidth = 0f;
                    // Each character starts after the previous character's measured width plus the
                    // spacing; with widths of 3 and spacing 2, characters start at 0, 5 and 10.
                    // This path ignores alignment and the 1 mm nudge.
                    for (int index = 0; index < value.Length; index++)
                    {
                        if (index != 0)
                        {
                            x = x + charWidth + spacing;
                        }
                        charWidth = graphics.MeasureString(value[index].ToString(), font).Width;
                        graphics.DrawString(value[index].ToString(), font, Brushes.Black, x + offsetX, y + offsetY);
                    }
                }

                foreach (HotBarCode barCode in _setting.BarCodes)
                {
                    // A missing trade value is replaced by a fallback string so a barcode is still
                    // drawn.
                    string value = GetTradePropertyValue(barCode.PropertyName);
                    if (string.IsNullOrEmpty(value))
                    {
                        value = GetResourceString(19860);
                    }
                    // Design pixels are scaled to the printer's horizontal DPI, so the renderer
                    // must draw in device pixels; the page unit is switched and then restored.
                    Rectangle bounds = ScaleRectangle(barCode.Position, graphics.DpiX);
                    GraphicsUnit unit = graphics.PageUnit;
                    graphics.PageUnit = GraphicsUnit.Pixel;
                    DesignerXml.DesignerItemRenderer.DrawBarCodeShowingText(graphics, value, bounds, barCode.BarCodeType);
                    graphics.PageUnit = unit;
                }

                foreach (HotQrCode qrCode in _setting.QrCodes)
                {
                    string value = string.Empty;
                    if (_loginInfo != null)
                    {
                        // Without shop info, or when its URL is empty, a fallback string from the
                        // resource lookup is encoded.
                        value = ((ShopInfo)_loginInfo).QRCodeUrl;
                    }
                    if (string.IsNullOrEmpty(value))
                    {
                        value = GetResourceString(17104);
                    }
                    Rectangle bounds = ScaleRectangle(qrCode.Position, graphics.DpiX);
                    GraphicsUnit unit = graphics.PageUnit;
                    graphics.PageUnit = GraphicsUnit.Pixel;
                    // Only the width is passed, so the QR code is drawn as a square sized by the
                    // design width.
                    DesignerXml.DesignerItemRenderer.DrawQrCode(graphics, value, bounds.Width, bounds.Location);
                    graphics.PageUnit = unit;
                }

                foreach (HotImage image in _setting.Images)
                {
                    string path = image.Path;
                    if (string.IsNullOrEmpty(path)) continue;
                    // Images that have no path or that fail to load are skipped; the others are
                    // stretched to the converted rectangle, without the X/Y offsets.
                    Bitmap bitmap = ImageStamp.TextImageBuilder.LoadImage(path, false);
                    if (bitmap == null) continue;
                    RectangleF rect = ToScaledRectangleF(image.Position);
                    graphics.DrawImage(bitmap, rect);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and ends drawing for the rest of the page; items already
                // drawn stay on the page.
                Log.Error("ClassLog--->", ex);
            }
            // The receipt is always a single page.
            e.HasMorePages = false;
        }

        private string GetOrderValue(string propertyName, OrderInfo order)
        {
            // A null or unknown property name gives an empty cell instead of an exception.
            if (propertyName == null) return "";
            if (_orderColumnKeys == null)
            {
                // The key table is static and built on first use; duplicate lookup strings would
                // make the initializer throw.
                _orderColumnKeys = new Dictionary<string, int>(8)
                {
                    { GetResourceString(19994), 0 },
                    { GetResourceString(20012), 1 },
                    { GetResourceString(20032), 2 },
                    { GetResourceString(20054), 3 },
                    { GetResourceString(20076), 4 },
                    { GetResourceString(20096), 5 },
                    { GetResourceString(20116), 6 },
                    { GetResourceString(20142), 7 }
                };
            }
            int key;
            if (!_orderColumnKeys.TryGetValue(propertyName, out key)) return "";
            switch (key)
            {
                case 0:
                    return order.OrderNo;
                case 1:
                    return order.ItemName ?? "";
                case 2:
                    return order.StockAttr ?? "";
                case 3:
                    return order.DealCount.ToString();
                case 4:
                    return order.ItemCode ?? "";
                case 5:
                    return order.SellCode ?? "";
                case 6:
                    return order.DiscountFee.ToString();
                case 7:
                    // This column shows the deal price minus the discount; for example, 50 minus 5
                    // gives 45.
                    return (order.DealPrice - order.DiscountFee).ToString();
                default:
                    return "";
            }
        }

        private StringFormat GetStringFormat(FieldItemBase item)
        {
            // A new format is made each call; an unmatched alignment keeps the default near
            // alignment.
            StringFormat format = new StringFormat();
            // The alignment text is lowercased and then compared exactly with each lookup string.
            string align = item.Align.ToLower();
            if (align == GetResourceString(17208))
            {
                format.Alignment = StringAlignment.Near;
            }
            else if (align == GetResourceString(17220))
            {
                format.Alignment = StringAlignment.Center;
            }
            else if (align == GetResourceString(17236))
            {
                format.Alignment = StringAlignment.Far;
            }
            return format;
        }

        private string GetTradePropertyValue(string propertyName)
        {
            // Reads any public trade property by name through reflection; an unknown name makes
            // GetProperty return null and the call throw, which the page handler's catch logs.
            Type tradeType = _trade.GetType();
            if (!GetResourceString(18838).Equals(propertyName.Trim()))
            {
                return Convert.ToString(tradeType.GetProperty(propertyName).GetValue(_trade, null));
            }
            // One special name is expanded into four trade properties joined by a format string;
            // the fourth part reads the special name's own property.
            string part1 = Convert.ToString(tradeType.GetProperty(GetResourceString(18744)).GetValue(_trade, null));
            string part2 = Convert.ToString(tradeType.GetProperty(GetResourceString(18774)).GetValue(_trade, null));
            string part3 = Convert.ToString(tradeType.GetProperty(GetResourceString(18802)).GetValue(_trade, null));
            string part4 = Convert.ToString(tradeType.GetProperty(GetResourceString(18838)).GetValue(_trade, null));
            return string.Format(GetResourceString(20178), part1, part2, part3, part4);
        }

        private Font GetFont(FieldItemBase item)
        {
            FontStyle style = item.FontStyle;
            // Bold weight is merged with the item's style, so bold italic gives Bold | Italic.
            FontStyle weight = item.FontWeights == System.Windows.FontWeights.Bold ? FontStyle.Bold : FontStyle.Regular;
            string family = item.FontFamliy;
            // The design size is multiplied by three quarters before it is used as points; a size
            // of 12 becomes 9.
            float size = 3f * item.FontSize / 4f;
            return new Font(family, size, style | weight, GraphicsUnit.Point);
        }

        /// <summary>
        /// 打印
        /// </summary>
        public void PrintTrade(TradeInfo trade)
        {
            try
            {
                try
                {
                    // The shop and trade are stored before Print because the page handler reads
                    // both fields.
                    _loginInfo = LoginSupport.ShopLoader.LoadShopCollection().Get(trade.ShopId);
                    _trade = trade;
                    // StandardPrintController prints without showing the progress dialog.
                    _printDocument.PrintController = new StandardPrintController();
                    _printDocument.DocumentName = trade.TradeNo;
                    _printDocument.Print();
                }
                catch (Exception ex)
                {
                    // A failure is shown to the user with the printer name appended, and listeners
                    // are told the job was cancelled.
                    Dialogs.MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetInstance(),
                        ex.Message + string.Format(GetResourceString(19722), _printerName));
                    if (PrintEndNotice != null)
                    {
                        PrintEndNotice(_trade, true);
                    }
                }
            }
            finally
            {
                // The document is disposed after every attempt, whether or not it succeeded.
                _printDocument.Dispose();
            }
        }

        /// <summary>
        /// 打印预览
        /// </summary>
        public void ShowPrintPreview(TradeInfo trade)
        {
            _trade = trade;
            // The same fields are filled as for printing, so the preview renders through the same
            // page handler.
            _loginInfo = LoginSupport.ShopLoader.LoadShopCollection().Get(_trade.ShopId);
            _printDocument.DocumentName = trade.TradeNo;
            PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
            printPreviewDialog.Document = _printDocument;
            printPreviewDialog.PrintPreviewControl.Zoom = 1d;
            printPreviewDialog.WindowState = FormWindowState.Maximized;
            // The print button is hidden only if the second control is a ToolStrip containing an
            // item with that name; otherwise the preview opens unchanged.
            ToolStrip toolbar = printPreviewDialog.Controls[1] as ToolStrip;
            if (toolbar != null && toolbar.Items["printToolStripButton"] != null)
            {
                toolbar.Items["printToolStripButton"].Visible = false;
            }
            printPreviewDialog.ShowDialog();
        }

        /// <summary>
        /// 不分辨率使用 1
        /// </summary>
        public float GetDefaultScale()
        {
            return 1f;
        }

        /// <summary>
        /// 分辨率比例调
        /// </summary>
        public int ScaleInt(int val)
        {
            // With a scale of 1 the input is returned as is; a scale of 2 would turn 10 into 5.
            int value = _scale == 1f ? val : Convert.ToInt32(val / _scale);
            return value;
        }

        /// <summary>
        /// Points 分辨率比例调
        /// </summary>
        public float ScaleFloat(float val)
        {
            float value = _scale == 1f ? val : val / _scale;
            return value;
        }

        /// <summary>
        /// Rectangle分辨率比例调
        /// </summary>
        public RectangleF ToScaledRectangleF(Rectangle val)
        {
            // Each edge is converted from screen pixels to millimetres using the current screen
            // DPI, which matches the page's millimetre unit.
            int dpi = MetricsHost.DeviceCapsReader.GetScreenDpi();
            RectangleF rectF = new RectangleF(Units.UnitConverter.ToMillimeters(dpi, val.Left),
                Units.UnitConverter.ToMillimeters(dpi, val.Top),
                Units.UnitConverter.ToMillimeters(dpi, val.Width),
                Units.UnitConverter.ToMillimeters(dpi, val.Height));
            return rectF;
        }

        public Rectangle ScaleRectangle(Rectangle val, float dpix)
        {
            // Scales screen pixels to device pixels; with screen 96 and printer 600 DPI, the
            // factor is 6.25, so x 10 becomes 62.5 and Rectangle.Ceiling rounds it up to 63.
            float sx = dpix / MetricsHost.DeviceCapsReader.GetScreenDpi();
            RectangleF rectF = new RectangleF(sx * val.Left, sx * val.Top,
                sx * val.Width, sx * val.Height);
            return Rectangle.Ceiling(rectF);
        }

        private static string GetResourceString(int id)
        {
            // Every display and comparison string in this class is fetched by numeric id through
            // this one lookup.
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
