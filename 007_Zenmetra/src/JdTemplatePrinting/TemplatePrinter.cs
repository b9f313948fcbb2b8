/*
 * Draws one trade onto a label template through a System.Drawing PrintDocument, either sent to a
 * printer or shown in a preview dialog. The constructor fixes the printer, paper source, paper
 * size and zoom. PrintTrade or PreviewTrades then stores the trade and its shop and starts the
 * document, whose QueryPageSettings, PrintPage and EndPrint events are answered here: the shared
 * PageSettings is handed out, every template element is drawn, and outcomes are forwarded to this
 * class's own events. Field text comes from GetFieldValue, which maps a template code to a
 * resource id and reads a TradeInfo property by reflection or a ShopInfo member.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Zenmetra.BLL;
using Zenmetra.Controller.PrintController;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace JdTemplatePrinting
{
    /// <summary>
    /// Each instance owns one PrintDocument; tradeInfo and shopInfo must be set before it prints,
    /// because the page handler reads them for every field.
    /// </summary>
    internal class TemplatePrinter
    {
        /// <summary>
        /// Logger for the class, created in the static constructor.
        /// </summary>
        private static readonly ILog log;
        /// <summary>
        /// Font and format for the watermark line, shared by all instances; the format's alignment
        /// is reset to Near before each watermark is drawn.
        /// </summary>
        private static Font watermarkFont;
        private static StringFormat watermarkFormat;

        /// <summary>
        /// Built lazily on first use by GetFieldValue and then shared by all instances: maps each
        /// field code text to the resource id it came from.
        /// </summary>
        private static Dictionary<string, int> fieldKeys;

        /// <summary>
        /// The 59 resource ids whose texts are the recognised field codes; the same numbers are the
        /// case labels in GetFieldValue, so a new code needs an entry here and a case there.
        /// </summary>
        private static readonly int[] fieldKeyIds =
        {
            17250, 17272, 17296, 17326, 17352, 17378, 17404, 17426, 17446, 17472,
            17492, 17510, 17080, 17530, 17542, 17558, 17574, 17590, 17610, 17636,
            17658, 17678, 17698, 17724, 17752, 17776, 17800, 17824, 17850, 17868,
            17892, 17910, 17930, 17948, 17972, 17998, 18034, 18058, 18084, 18112,
            18146, 18158, 18172, 18186, 18200, 18226, 18252, 18282, 18304, 18338,
            18380, 18422, 18474, 18512, 18556, 18602, 18640, 18684, 18704
        };

        //声明错误事件
        public event EventHandler<JDPrintErrEventArgs> PrintFailed;
        //声明打印事件
        public event EventHandler<JDPrintEventArgs> PagePrinted;
        /// <summary>
        /// Raised from EndPrint with IsErr set to the event's Cancel flag.
        /// </summary>
        public event EventHandler<JDPrintEventArgs> PrintEnded;
        /// <summary>
        /// Raised each time the document asks for page settings, after the shared settings have
        /// been applied.
        /// </summary>
        public event EventHandler<JDPrintEventArgs> PageSettingsQueried;

        /// <summary>
        /// The one PageSettings given to every page; the constructor fills in printer, paper
        /// source, size and margins.
        /// </summary>
        private PageSettings pageSettings = new PageSettings();
        private PrintDocument pd;
        private KDPrintTemplate template;
        /// <summary>
        /// Used when a label names no font; the watermark font uses the same resource text.
        /// </summary>
        private string defaultFontName = GetResourceText(16782);
        private int defaultFontSize = 11;
        private TradeInfo tradeInfo;
        /// <summary>
        /// Divisor applied by ScaleInt and ScaleFloat; 1 means positions are used unchanged.
        /// </summary>
        private float zoom = 1f;
        /// <summary>
        /// Offsets in millimetres, added together with the template margins to every text and
        /// watermark position.
        /// </summary>
        private float xoffset = 0f;
        private float yoffset = 0f;
        private UserDlyForms userDlyForms = new UserDlyForms();
        private ShopInfo shopInfo;
        /// <summary>
        /// Stays empty if neither the per-template record nor the default record gives a name, in
        /// which case the system default printer is used.
        /// </summary>
        private string printerName = "";

        static TemplatePrinter()
        {
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            // Same font family as defaultFontName, at 9 points.
            watermarkFont = new Font(GetResourceText(16782), 9f);
            watermarkFormat = new StringFormat();
            watermarkFormat.Alignment = StringAlignment.Center;
        }

        /// <summary>
        /// 打印界面
        /// </summary>
        /// <param name="c">模板</param>
        /// <param name="xoffset"></param>
        /// <param name="yoffset"></param>
        public TemplatePrinter(KDPrintTemplate c, int xoffset, int yoffset)
        {
            // The offsets arrive as integers and are stored as floats, so they count as whole
            // millimetres once the page unit is Millimeter.
            this.xoffset = xoffset;
            this.yoffset = yoffset;
            this.template = c;
            // Sizes of zero or less become 100 by 113 mm before anything reads them; this also
            // keeps ComputeScale from dividing by zero.
            if (template.PaperWidth <= 0f)
            {
                template.PaperWidth = 100f;
            }
            if (template.PaperHeight <= 0f)
            {
                template.PaperHeight = 113f;
            }
            float paperWidth = template.PaperWidth;
            float paperHeight = template.PaperHeight;
            // zoom is fixed here once, from the template's background image, so later changes to
            // the template image do not change it.
            zoom = ComputeScale();

            pd = new PrintDocument();
            // Handlers are wired once; every Print or preview render goes through pd_PrintImage,
            // pdQueryPageSettings and pdEndPrint.
            pd.PrintPage += new PrintPageEventHandler(pd_PrintImage);
            pd.QueryPageSettings += new QueryPageSettingsEventHandler(pdQueryPageSettings);
            pd.EndPrint += new PrintEventHandler(pdEndPrint);
            pageSettings.Landscape = false;

            #region 取模板信息
            // The printer comes from the record saved for this template name, falling back to the
            // default printer record when that name is empty.
            UserDlyFormsInfo userDlyFormsInfo = userDlyForms.GetUserKDFormInfo(c.TemplateName);
            if (userDlyFormsInfo != null)
            {
                printerName = userDlyFormsInfo.PrinterName;
            }
            if (string.IsNullOrEmpty(printerName))
            {
                userDlyFormsInfo = userDlyForms.GetDefaultPrinter();
                printerName = userDlyFormsInfo.PrinterName;
            }
            #endregion

            // Both the document and the page settings get the name, so the page size set below
            // belongs to the same printer.
            if (printerName.Length > 0)
            {
                pd.PrinterSettings.PrinterName = printerName;
                pageSettings.PrinterSettings.PrinterName = printerName;
                // An unknown printer name stops construction with an exception whose message
                // carries the printer name and a reason text.
                if (!pageSettings.PrinterSettings.IsValid)
                {
                    string reason = GetResourceText(16790);
                    throw new Exception(string.Format(GetResourceText(16936), printerName, reason));
                }
            }

            //订制打印纸
            foreach (PaperSource source in pageSettings.PrinterSettings.PaperSources)
            {
                if (source.Kind == PaperSourceKind.TractorFeed)
                {
                    pageSettings.PaperSource = source;
                    break;
                }
            }

            // Template sizes are millimetres and PaperSize wants hundredths of an inch, so 100 mm
            // becomes roughly 394.
            PaperSize pagesize = new PaperSize(GetResourceText(16974),
                Units.UnitConverter.MillimetersToHundredthsInch(paperWidth),
                Units.UnitConverter.MillimetersToHundredthsInch(paperHeight));
            pageSettings.PaperSize = pagesize;
            // Zero margins so template coordinates are measured from the edge of the paper.
            pageSettings.Margins = new Margins(0, 0, 0, 0);
        }

        private void pdEndPrint(object sender, PrintEventArgs e)
        {
            // Only builds the arguments when someone listens; the message is one of two resource
            // texts chosen by Cancel.
            if (PrintEnded != null)
            {
                JDPrintEventArgs args = new JDPrintEventArgs();
                args.TradeInfo = this.tradeInfo;
                args.Message = e.Cancel ? GetResourceText(17018) : GetResourceText(17004);
                args.IsErr = e.Cancel;
                PrintEnded(pd, args);
            }
        }

        private void pdQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            // Every page gets the shared settings, so paper size, source and margins match what
            // the constructor set.
            e.PageSettings = pageSettings;
            e.PageSettings.PaperSize = pageSettings.PaperSize;
            e.PageSettings.Margins = pageSettings.Margins;
            if (PageSettingsQueried != null)
            {
                JDPrintEventArgs args = new JDPrintEventArgs();
                args.TradeInfo = this.tradeInfo;
                args.Message = e.Cancel ? GetResourceText(17066) : GetResourceText(17048);
                args.IsErr = e.Cancel;
                PageSettingsQueried(pd, args);
            }
        }

        /// <summary>
        /// 打印功能
        /// </summary>
        /// <param name="e"></param>
        private void pd_PrintImage(object sender, PrintPageEventArgs e)
        {
            try
            {
                // From here on all drawing coordinates are millimetres, which is why positions
                // stored in screen pixels go through ToScaledRect or a unit conversion first.
                e.Graphics.PageUnit = GraphicsUnit.Millimeter;

                // Template margins are added to the caller's offsets and used for the background,
                // watermark and text.
                float xOffset = xoffset + template.LeftMargin;
                float yOffset = yoffset + template.TopMargin;

                // The background image is drawn only in preview, so a real print shows just the
                // fields over pre-printed stock.
                if (pd.PrintController.IsPreview)
                {
                    if (!string.IsNullOrEmpty(template.image))
                    {
                        // Template image paths are stored with '/' and may start with one, which
                        // is trimmed so Path.Combine treats the path as relative to the data root.
                        string path = template.image.TrimStart('/');   //文件路径用／连接
                        path = Path.Combine(SysConfig.DataRootPath, path);
                        if (File.Exists(path))
                        {
                            using (Bitmap img = new Bitmap(path))
                            {
                                // Resolution is forced to 96 dpi so the pixel size matches the one
                                // ComputeScale used to derive zoom.
                                if (img.HorizontalResolution != 96f || img.VerticalResolution != 96f)
                                {
                                    img.SetResolution(96f, 96f);
                                }
                                if (pageSettings.Landscape)
                                {
                                    img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                }
                                // The bitmap is shrunk by zoom; with zoom 2 an 800 by 1000 pixel
                                // image is drawn at 400 by 500.
                                using (Bitmap image = new Bitmap(img, new Size(ScaleInt(img.Width), ScaleInt(img.Height))))
                                {
                                    e.Graphics.DrawImage(image, ScaleInt(template.picposition.X) + xOffset, ScaleInt(template.picposition.Y) + yOffset);
                                }
                            }
                        }
                    }
                }

                Graphics graphics = e.Graphics;
                // 画底纹
                if (!(AppState.ShopSyncService.isSyncEnabled || AppState.ShopSyncService.isInitialized))
                {
                    watermarkFormat.Alignment = StringAlignment.Near;
                    graphics.DrawString(Persistence.StartupHelper.WatermarkText, watermarkFont,
                        Brushes.DimGray, new PointF(xOffset + 13f, yOffset + 5f), watermarkFormat);
                }

                // Labels carry fixed text; empty labels are skipped.
                foreach (KDPrintTemplateLabel p2 in template.Labels)
                {
                    Font myFont = FieldMyFont(p2, false);
                    // ToScaledRect turns the stored pixel rectangle into millimetres, and
                    // ScaleFloat then divides it by zoom.
                    RectangleF rect = ToScaledRect(p2.position);
                    string text = p2.Text;
                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }
                    // With no letter spacing, one DrawString fills the rectangle using the label's
                    // alignment, and text wraps or clips to it.
                    if (p2.fontspace <= 0)
                    {
                        RectangleF rectF = new RectangleF(ScaleFloat(rect.Left) + xOffset, ScaleFloat(rect.Top) + yOffset,
                            ScaleFloat(rect.Width), ScaleFloat(rect.Height));
                        graphics.DrawString(text, myFont, Brushes.Black, rectF, myStringFormat(p2));
                        continue;
                    }
                    // With spacing set, each character is drawn on its own line position and the
                    // rectangle's width, height and alignment are ignored.
                    float gap = 2.835f;
                    float space = p2.fontspace / gap;
                    float left = ScaleFloat(rect.X);
                    float top = ScaleFloat(rect.Y);
                    float StringWidth = 0f;
                    // Each character starts at the previous one's left plus its measured width
                    // plus space; with space 2 mm and a first character 3 mm wide at 10 mm, the
                    // second starts at 15 mm.
                    for (int i = 0; i < text.Length; i++)
                    {
                        if (i > 0)
                        {
                            left = left + StringWidth + space;
                        }
                        StringWidth = graphics.MeasureString(text[i].ToString(), myFont).Width;
                        graphics.DrawString(text[i].ToString(), myFont, Brushes.Black, left + xOffset, top + yOffset);
                    }
                }

                // Items carry field codes whose text is looked up per trade; the drawing rules
                // match the label loop above.
                foreach (KDPrintTemplateItem p2 in template.items)
                {
                    // The code whose text equals resource 17080 gets the fixed font from
                    // FieldMyFont; the same id has its own case in GetFieldValue.
                    Font myFont = FieldMyFont(p2, p2.ucode.Equals(GetResourceText(17080)));
                    RectangleF rect = ToScaledRect(p2.position);
                    string text = GetFieldValue(p2.ucode, p2.name);
                    // The item's label is prefixed before the empty check, so a label still prints
                    // when its field value is empty.
                    text = p2.Label + text;
                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }
                    if (p2.fontspace <= 0)
                    {
                        RectangleF rectF = new RectangleF(ScaleFloat(rect.Left) + xOffset, ScaleFloat(rect.Top) + yOffset,
                            ScaleFloat(rect.Width), ScaleFloat(rect.Height));
                        graphics.DrawString(text, myFont, Brushes.Black, rectF, myStringFormat(p2));
                        continue;
                    }
                    float gap = 2.835f;
                    float space = p2.fontspace / gap;
                    float left = ScaleFloat(rect.X);
                    float top = ScaleFloat(rect.Y);
                    float StringWidth = 0f;
                    for (int i = 0; i < text.Length; i++)
                    {
                        if (i > 0)
                        {
                            left = left + StringWidth + space;
                        }
                        StringWidth = graphics.MeasureString(text[i].ToString(), myFont).Width;
                        graphics.DrawString(text[i].ToString(), myFont, Brushes.Black, left + xOffset, top + yOffset);
                    }
                }

                #region QRCODE
                // A fixed QR code encodes Ucode as written; otherwise Ucode is a field code, and
                // an empty result falls back to a resource text so a code is still drawn.
                foreach (KDPrintTemplateBar item in template.QrCodes)
                {
                    string text = string.Empty;
                    if (item.IsFixed)
                    {
                        text = item.Ucode;
                    }
                    else
                    {
                        text = GetFieldValue(item.Ucode, "");
                    }
                    if (string.IsNullOrEmpty(text))
                    {
                        text = GetResourceText(17104);
                    }
                    // The stored pixel rectangle is rescaled from screen dpi to the device's
                    // horizontal dpi, because the QR code is drawn in pixel units.
                    Rectangle position = ScaleRectangle(item.position, graphics.DpiX);
                    GraphicsUnit Save = graphics.PageUnit;
                    // The page unit is switched to Pixel only for this call and restored, so later
                    // elements are still placed in millimetres.
                    graphics.PageUnit = GraphicsUnit.Pixel;
                    DesignerXml.DesignerItemRenderer.DrawQrCode(graphics, text, position.Width, position.Location);
                    graphics.PageUnit = Save;
                }
                #endregion

                #region 生成条形码
                // Barcodes follow the same text choice and unit switch as QR codes, with their own
                // fallback text and barcode type.
                foreach (KDPrintTemplateBar item in template.BarCodes)
                {
                    string text = string.Empty;
                    if (item.IsFixed)
                    {
                        text = item.Ucode;
                    }
                    else
                    {
                        text = GetFieldValue(item.Ucode, "");
                    }
                    if (string.IsNullOrEmpty(text))
                    {
                        text = GetResourceText(17150);
                    }
                    Rectangle position = ScaleRectangle(item.position, graphics.DpiX);
                    GraphicsUnit Save = graphics.PageUnit;
                    graphics.PageUnit = GraphicsUnit.Pixel;
                    DesignerXml.DesignerItemRenderer.DrawBarCodeShowingText(graphics, text, position, item.BarCodeType);
                    graphics.PageUnit = Save;
                }
                #endregion

                #region draw image
                foreach (KDPrintTemplateImage p2 in template.ImageItems)
                {
                    string imagePath = p2.ImagePath;
                    if (string.IsNullOrEmpty(imagePath))
                    {
                        continue;
                    }
                    // Paths that do not start with the resource 17166 text (compared in lower
                    // case) are joined to the data root by plain concatenation, so the stored path
                    // must bring its own separator.
                    if (!imagePath.ToLower().StartsWith(GetResourceText(17166)))
                    {
                        imagePath = SysConfig.DataRootPath + imagePath;
                    }
                    // Images that fail to load come back null and are skipped.
                    Bitmap image = ImageStamp.TextImageBuilder.LoadImage(imagePath, false);
                    if (image == null)
                    {
                        continue;
                    }
                    RectangleF position = ToScaledRect(p2.position);
                    // OriginalSize draws at the image's own size at the rectangle's corner;
                    // otherwise the image is stretched to the rectangle.
                    if (p2.OriginalSize)
                    {
                        graphics.DrawImage(image, position.Location);
                    }
                    else
                    {
                        graphics.DrawImage(image, position);
                    }
                }
                #endregion

                foreach (KDPrintTemplateLine p2 in template.LineItems)
                {
                    // Line endpoints and weight are stored as 96 dpi pixels and converted to
                    // millimetres; they get neither offset nor zoom.
                    DesignerXml.DesignerItemRenderer.DrawStyledLine(graphics,
                        Units.UnitConverter.ToMillimeters(96f, p2.X1), Units.UnitConverter.ToMillimeters(96f, p2.Y1),
                        Units.UnitConverter.ToMillimeters(96f, p2.X2), Units.UnitConverter.ToMillimeters(96f, p2.Y2),
                        Units.UnitConverter.ToMillimeters(96f, (int)p2.Weight), p2.Style);
                }

                foreach (KDPrintTemplateRect p2 in template.RectItems)
                {
                    RectangleF position = ToScaledRect(p2.position);
                    // Rectangles are converted by the current screen dpi, but their border weight
                    // by a fixed 96 dpi.
                    DesignerXml.DesignerItemRenderer.DrawStyledRectangle(graphics, position.X, position.Y, position.Width, position.Height,
                        Units.UnitConverter.ToMillimeters(96f, (int)p2.Weight), p2.Style);
                }

                // Each print is exactly one page.
                e.HasMorePages = false;
                if (PagePrinted != null)
                {
                    JDPrintEventArgs args = new JDPrintEventArgs();
                    args.TradeInfo = this.tradeInfo;
                    // Success or cancel message is picked from two resource texts by the event's
                    // Cancel flag.
                    args.Message = e.Cancel ? GetResourceText(17192) : GetResourceText(17178);
                    args.IsErr = e.Cancel;
                    PagePrinted(pd, args);
                }
            }
            catch (Exception o_O)
            {
                // Any exception while drawing ends the page without rethrowing; it reaches callers
                // only through PrintFailed, and with no handler it is dropped.
                if (PrintFailed != null)
                {
                    JDPrintErrEventArgs args = new JDPrintErrEventArgs();
                    args.TradeInfo = this.tradeInfo;
                    args.ErrMessage = o_O.Message;
                    args.IsErr = true;
                    PrintFailed(pd, args);
                }
            }
        }

        /// <summary>
        /// Builds a new StringFormat per call; the lower-cased align value is matched against three
        /// resource texts, and any other value keeps the default Near alignment.
        /// </summary>
        private StringFormat myStringFormat(FieldLabelBase c)
        {
            StringFormat stringFormat = new StringFormat();
            string a = c.align.ToLower();
            if (a == GetResourceText(17208))
            {
                stringFormat.Alignment = StringAlignment.Near;
            }
            else if (a == GetResourceText(17220))
            {
                stringFormat.Alignment = StringAlignment.Center;
            }
            else if (a == GetResourceText(17236))
            {
                stringFormat.Alignment = StringAlignment.Far;
            }
            return stringFormat;
        }

        /// <summary>
        /// Returns "" for a null or unknown code, so an unrecognised field prints only its label.
        /// </summary>
        private string GetFieldValue(string code, string name)
        {
            if (code == null)
            {
                return "";
            }
            // The lookup is built once from fieldKeyIds; two ids with the same resource text would
            // make Add throw.
            if (fieldKeys == null)
            {
                Dictionary<string, int> keys = new Dictionary<string, int>(59);
                foreach (int keyId in fieldKeyIds)
                {
                    keys.Add(GetResourceText(keyId), keyId);
                }
                fieldKeys = keys;
            }
            int key;
            if (!fieldKeys.TryGetValue(code, out key))
            {
                return "";
            }

            string value;
            DateTime now;
            // Most cases read the TradeInfo property named by a resource text; shop cases return
            // "" when no shop was loaded.
            switch (key)
            {
                case 17250: value = GetTradeValue(GetResourceText(18716)); break;
                case 17272: value = GetAreaText(true); break;
                case 17296: value = GetReceiverAddress(true); break;
                case 17326: value = GetTradeValue(GetResourceText(18744)); break;
                case 17352: value = GetTradeValue(GetResourceText(18774)); break;
                case 17378: value = GetTradeValue(GetResourceText(18802)); break;
                case 17404: value = GetTradeValue(GetResourceText(18838)); break;
                case 17426: value = GetTradeValue(GetResourceText(18872)); break;
                case 17446: value = GetTradeValue(GetResourceText(18902)); break;
                case 17472: value = GetTradeValue(GetResourceText(18934)); break;
                case 17492: value = GetTradeValue(GetResourceText(18960)); break;
                case 17510: value = GetTradeValue(GetResourceText(18984)); break;
                case 17080:
                    // The trade value of case 17510 is wrapped on both sides by the same resource
                    // text.
                    value = GetResourceText(19002) + GetTradeValue(GetResourceText(18984)) + GetResourceText(19002);
                    break;
                case 17530: value = GetResourceText(19008); break;
                case 17542:
                    now = DateTime.Now;
                    value = now.Year.ToString();
                    break;
                case 17558:
                    now = DateTime.Now;
                    value = now.Month.ToString();
                    break;
                case 17574:
                    now = DateTime.Now;
                    value = now.Day.ToString();
                    break;
                case 17590:
                    {
                        // Builds year, separator, month, separator, day without zero padding, so
                        // month 3 prints as 3, not 03.
                        string[] parts = new string[5];
                        parts[0] = DateTime.Now.Year.ToString();
                        parts[1] = GetResourceText(19014);
                        parts[2] = DateTime.Now.Month.ToString();
                        parts[3] = GetResourceText(19014);
                        parts[4] = DateTime.Now.Day.ToString();
                        value = string.Concat(parts);
                        break;
                    }
                case 17610:
                    now = DateTime.Now;
                    // The full date and time are formatted with a pattern taken from resources.
                    value = now.ToString(GetResourceText(19020));
                    break;
                case 17636: value = shopInfo == null ? "" : shopInfo.ShopName; break;
                case 17658: value = shopInfo == null ? "" : shopInfo.ShopUrl; break;
                case 17678:
                    value = (shopInfo == null || string.IsNullOrEmpty(shopInfo.SenderName)) ? "" : shopInfo.SenderName;
                    break;
                case 17698: value = GetAreaText(false); break;
                case 17724:
                    value = shopInfo == null ? ""
                        : JoinRegion(shopInfo.ShopState, shopInfo.ShopCity, false) + shopInfo.ShopDistrict + shopInfo.ShopAddress;
                    break;
                case 17752: value = shopInfo == null ? "" : shopInfo.ShopState; break;
                case 17776: value = shopInfo == null ? "" : shopInfo.ShopCity; break;
                case 17800: value = shopInfo == null ? "" : shopInfo.ShopDistrict; break;
                case 17824: value = shopInfo == null ? "" : shopInfo.ShopAddress; break;
                case 17850: value = shopInfo == null ? "" : shopInfo.SenderPhone; break;
                case 17868: value = shopInfo == null ? "" : shopInfo.SenderMobile; break;
                case 17892: value = shopInfo == null ? "" : shopInfo.SenderZip; break;
                case 17910: value = GetTradeValue(GetResourceText(19062)); break;
                case 17930:
                    if (GetTradeValue(GetResourceText(19062)).Length <= 0)
                    {
                        value = string.Empty;
                    }
                    else
                    {
                        // Only the part before the first '#' is kept, so "A#B" gives "A", and a
                        // value with no '#' is returned whole.
                        value = GetTradeValue(GetResourceText(19062)).Split(new char[] { '#' })[0];
                    }
                    break;
                case 17948: value = GetTradeValue(GetResourceText(19080)); break;
                case 17972: value = GetTradeValue(GetResourceText(19104)); break;
                // Counts the parts of the same trade value that cases 17910 and 17930 read.
                case 17998: value = CountParts(GetTradeValue(GetResourceText(19062))); break;
                case 18034: value = GetTradeValue(GetResourceText(19130)); break;
                case 18058: value = GetTradeValue(GetResourceText(19158)); break;
                case 18084: value = GetTradeValue(GetResourceText(19180)); break;
                case 18112: value = GetTradeValue(GetResourceText(19198)); break;
                case 18146: value = name; break;
                case 18158: value = GetTradeValue(GetResourceText(19230)); break;
                case 18172: value = GetTradeValue(GetResourceText(19244)); break;
                case 18186: value = GetTradeValue(GetResourceText(19258)); break;
                case 18200: value = GetTradeValue(GetResourceText(19272)); break;
                case 18226: value = GetTradeValue(GetResourceText(19298)); break;
                case 18252: value = GetTradeValue(GetResourceText(19324)); break;
                case 18282: value = GetTradeValue(GetResourceText(19352)); break;
                case 18304: value = GetTradeValue(GetResourceText(19374)); break;
                case 18338: value = GetTradeValue(GetResourceText(19406)); break;
                case 18380: value = GetTradeValue(GetResourceText(19444)); break;
                case 18422: value = TemplatePrinting.PrintTemplateHelper.ConvertText(GetTradeValue(GetResourceText(18744))); break;
                case 18474: value = GetTradeValue(GetResourceText(19406)); break;
                case 18512: value = GetTradeValue(GetResourceText(18512)); break;
                case 18556: value = GetTradeValue(GetResourceText(18556)); break;
                case 18602: value = GetTradeValue(GetResourceText(18602)); break;
                case 18640: value = GetTradeValue(GetResourceText(18640)); break;
                case 18684: value = GetTradeValue(GetResourceText(18684)); break;
                case 18704: value = GetTradeValue(GetResourceText(18704)); break;
                default: value = ""; break;
            }
            return value;
        }

        /// <summary>
        /// Returns a short area name; the shop's city and district are used when fromShop is true,
        /// the trade's receiver city and district when false.
        /// </summary>
        private string GetAreaText(bool fromShop = true)
        {
            string district = string.Empty;
            string city = string.Empty;
            if (fromShop)
            {
                if (shopInfo == null)
                {
                    return "";
                }
                district = shopInfo.ShopDistrict;
                city = shopInfo.ShopCity;
            }
            else
            {
                city = GetTradeValue(GetResourceText(18774));
                district = GetTradeValue(GetResourceText(18802));
            }
            // Both empty gives "".
            if (string.IsNullOrEmpty(district) && string.IsNullOrEmpty(city))
            {
                return "";
            }
            // The district is used only when it ends with one of two resource suffixes; otherwise
            // the city is returned with one suffix removed everywhere.
            bool useCity = string.IsNullOrEmpty(district)
                || (!district.EndsWith(GetResourceText(19482)) && !district.EndsWith(GetResourceText(19488)));
            if (useCity)
            {
                return string.IsNullOrEmpty(city) ? "" : city.Replace(GetResourceText(19482), "");
            }
            // Exactly one trailing character is cut, whichever suffix matched, so "XYS" with
            // suffix "S" gives "XY".
            return district.Substring(0, district.Length - 1);
        }

        /// <summary>
        /// Empty input gives a fixed resource text; otherwise the result is the number of parts
        /// split by a resource separator, so text with two separators gives "3".
        /// </summary>
        private string CountParts(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return GetResourceText(19572);
            }
            string[] parts = text.Split(new string[] { GetResourceText(19578) }, StringSplitOptions.None);
            return parts.Length.ToString();
        }

        /// <summary>
        /// With detail the result is province and city from JoinRegion followed by district and
        /// street address; without detail it is JoinRegion in city-only mode.
        /// </summary>
        private string GetReceiverAddress(bool withDetail)
        {
            string state = GetTradeValue(GetResourceText(18744));
            string city = GetTradeValue(GetResourceText(18774));
            string district = GetTradeValue(GetResourceText(18802));
            string address = GetTradeValue(GetResourceText(18838));
            if (!withDetail)
            {
                return JoinRegion(state, city, true);
            }
            return JoinRegion(state, city, false) + district + address;
        }

        /// <summary>
        /// The property is found by name at run time; a null value becomes "", while a name
        /// TradeInfo lacks makes the lookup return null and the call throw, which inside
        /// pd_PrintImage ends the page through PrintFailed.
        /// </summary>
        private string GetTradeValue(string propertyName)
        {
            return Convert.ToString(tradeInfo.GetType().GetProperty(propertyName).GetValue(tradeInfo, null));
        }

        /// <summary>
        /// Returns "" unless both province and city are given.
        /// </summary>
        private string JoinRegion(string province, string city, bool cityOnly)
        {
            if (string.IsNullOrEmpty(province))
            {
                return "";
            }
            if (string.IsNullOrEmpty(city))
            {
                return "";
            }
            // Four province matches each return a fixed resource text regardless of city and
            // cityOnly; the first match wins.
            if (province.Contains(GetResourceText(19584)))
            {
                return GetResourceText(19592);
            }
            if (province.Contains(GetResourceText(19602)))
            {
                return GetResourceText(19610);
            }
            if (province.Contains(GetResourceText(19620)))
            {
                return GetResourceText(19628);
            }
            if (province.Contains(GetResourceText(19638)))
            {
                return GetResourceText(19646);
            }
            // Otherwise the city alone or province followed by city.
            return cityOnly ? city : province + city;
        }

        //字体
        private Font FieldMyFont(FieldLabelBase c, bool isSplited)
        {
            // Styles combine: a positive border value means bold, and italic and underline add to
            // it.
            FontStyle fontStyle = FontStyle.Regular;
            if (c.border > 0)
            {
                fontStyle |= FontStyle.Bold;
            }
            if (c.italic)
            {
                fontStyle |= FontStyle.Italic;
            }
            if (c.underline)
            {
                fontStyle |= FontStyle.Underline;
            }
            string FontType = null;
            int fontSize = 0;
            // The split font ignores the field's own settings and always uses one resource font
            // family at 30 points.
            if (isSplited)
            {
                FontType = GetResourceText(19678);
                fontSize = 30;
            }
            else
            {
                // An empty font name or one equal to the resource 19656 text falls back to
                // defaultFontName; a size of zero or less falls back to 11.
                if (string.IsNullOrEmpty(c.font) || c.font == GetResourceText(19656))
                {
                    FontType = defaultFontName;
                }
                else
                {
                    FontType = c.font;
                }
                fontSize = c.fontsize > 0 ? c.fontsize : defaultFontSize;
            }
            // The size is in points, independent of the page's millimetre unit.
            return new Font(FontType, fontSize, fontStyle, GraphicsUnit.Point);
        }

        public void PrintTrade(TradeInfo tradeInfo)
        {
            try
            {
                try
                {
                    // The shop is looked up by the trade's ShopId before printing, since shop
                    // fields read shopInfo during the page.
                    this.shopInfo = LoginSupport.ShopLoader.LoadShopCollection().Get(tradeInfo.ShopId);
                    this.tradeInfo = tradeInfo;
                    // StandardPrintController prints without the progress dialog that Windows
                    // Forms shows by default.
                    this.pd.PrintController = new StandardPrintController();
                    pd.DocumentName = string.Format(GetResourceText(19706), this.tradeInfo.TradeNo);
                    pd.Print();
                }
                catch (Exception e)
                {
                    // Only errors thrown out of Print itself land here; drawing errors are already
                    // handled inside pd_PrintImage and do not reach this block.
                    Dialogs.MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetActiveWindow(),
                        e.Message + string.Format(GetResourceText(19722), printerName));
                    if (PrintFailed != null)
                    {
                        JDPrintErrEventArgs args = new JDPrintErrEventArgs();
                        args.ErrMessage = e.Message;
                        args.TradeInfo = this.tradeInfo;
                        PrintFailed(pd, args);
                    }
                }
            }
            finally
            {
                // The document is disposed after every call, whether printing worked or not, so
                // each TemplatePrinter prints one trade.
                pd.Dispose();
            }
        }

        public void PreviewTrades(List<TradeInfo> tradeList)
        {
            // Only the first trade in the list is previewed, so the list must not be empty.
            tradeInfo = tradeList[0];
            // Sets MailnoPosition on the caller's trade object before it is drawn.
            tradeInfo.MailnoPosition = GetResourceText(19758);
            // Loaded the same way as in PrintTrade so shop fields fill in the preview.
            this.shopInfo = LoginSupport.ShopLoader.LoadShopCollection().Get(tradeInfo.ShopId);
            pd.DocumentName = string.Format(GetResourceText(19706), tradeInfo.TradeNo);
            PrintPreviewDialog preview = new PrintPreviewDialog();
            preview.Document = pd;
            preview.PrintPreviewControl.Zoom = 1.0;
            preview.WindowState = FormWindowState.Maximized;
            // The dialog's second child control is taken as its toolbar, and the item keyed by a
            // resource text is hidden; if the control or item is not found, nothing is hidden.
            ToolStrip toolstrip = preview.Controls[1] as ToolStrip;
            if (toolstrip != null)
            {
                if (toolstrip.Items[GetResourceText(19768)] != null)
                {
                    toolstrip.Items[GetResourceText(19768)].Visible = false;
                }
            }
            // The preview controller reports IsPreview, so the template's background image is
            // drawn here.
            preview.ShowDialog();
        }

        /// <summary>
        /// 报表展现区域的图片
        /// </summary>
        /// <returns></returns>
        public float ComputeScale()
        {
            // No image or a missing file leaves zoom at 1.
            float result = 1f;
            if (string.IsNullOrEmpty(template.image))
            {
                return result;
            }
            string path = Path.Combine(SysConfig.DataRootPath, template.image.TrimStart('/'));
            if (File.Exists(path))
            {
                using (Bitmap bitmap = new Bitmap(path))
                {
                    if (bitmap.HorizontalResolution != 96f || bitmap.VerticalResolution != 96f)
                    {
                        bitmap.SetResolution(96f, 96f);
                    }
                    // Image height in millimetres divided by paper height; at 96 dpi an 854 pixel
                    // tall image is about 226 mm, which on 113 mm paper gives zoom 2, so
                    // everything is drawn at half size.
                    result = Units.UnitConverter.ToMillimeters(bitmap.VerticalResolution, bitmap.Height) / template.PaperHeight;
                }
            }
            return result;
        }

        //返回单位转换
        public int ScaleInt(int x)
        {
            // Convert.ToInt32 rounds halves to even, so 5 at zoom 2 gives 2 and 7 gives 4.
            int result = (zoom == 1f) ? x : Convert.ToInt32(x / zoom);
            return result;
        }

        public float ScaleFloat(float x)
        {
            // Same division as ScaleInt without rounding.
            float result = (zoom == 1f) ? x : x / zoom;
            return result;
        }

        public RectangleF ToScaledRect(Rectangle a)
        {
            // Converts a rectangle stored in screen pixels into millimetres at the current screen
            // dpi; at 96 dpi, 96 pixels become 25.4 mm. No zoom is applied here.
            int dpi = MetricsHost.DeviceCapsReader.GetScreenDpi();
            RectangleF newRect = new RectangleF(
                Units.UnitConverter.ToMillimeters(dpi, a.Left),
                Units.UnitConverter.ToMillimeters(dpi, a.Top),
                Units.UnitConverter.ToMillimeters(dpi, a.Width),
                Units.UnitConverter.ToMillimeters(dpi, a.Height));
            return newRect;
        }

        public Rectangle ScaleRectangle(Rectangle a, float dpi)
        {
            // Rescales from screen dpi to the given device dpi; with 600 and 96 the ratio is 6.25.
            float ratio = dpi / MetricsHost.DeviceCapsReader.GetScreenDpi();
            // Ceiling rounds each edge up, so a left edge of 10 pixels at ratio 6.25 becomes 63.
            Rectangle newRect = Rectangle.Ceiling(new RectangleF(ratio * a.Left, ratio * a.Top, ratio * a.Width, ratio * a.Height));
            return newRect;
        }

        private static string GetResourceText(int id)
        {
            // Every user-visible text, field code and property name in this class is read through
            // this lookup by numeric id.
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
