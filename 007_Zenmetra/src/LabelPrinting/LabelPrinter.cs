/*
 * Prints, or shows in a print preview, a one-page label for a single trade record by drawing a
 * template's static labels, data fields, QR codes, barcodes, images, lines and rectangles. The
 * constructor settles the template (either the one passed in or a loaded one with the passed
 * template's items merged into it), the printer, the custom paper size, the background scale, and
 * the PrintDocument event wiring. PrintTrade or PreviewTrades then stores the trade in `data` and
 * its shop in `zenmetra_customer`; pd_PrintPage reads both through ResolveFieldValue, its helpers
 * and reflection. Template positions are screen pixels and are converted to millimetres, the page
 * unit, except while QR codes and barcodes are drawn in device pixels. pd_EndPrint reports
 * completion through printEndHandler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.Utility;

namespace LabelPrinting
{
    /// <summary>
    /// Each instance owns one PrintDocument, which PrintTrade disposes when it finishes, so an
    /// instance serves one PrintTrade call.
    /// </summary>
    class LabelPrinter
    {
        private static readonly log4net.ILog Log
           = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Resource ids whose looked-up strings are the template field codes. The position of each
        /// id is the case number that ResolveFieldValue switches on, so inserting, removing or
        /// reordering an id moves every later field code to a different value.
        /// </summary>
        private static readonly int[] FieldKeyIds =
        {
            17250, 17272, 17296, 17326, 17352, 17378, 17404, 17426, 17446, 17472,
            17492, 17510, 17080, 17530, 17542, 17558, 17574, 17590, 17610, 20828,
            17636, 17658, 17678, 17698, 17724, 17752, 17776, 17800, 17824, 17850,
            17868, 17892, 17910, 17930, 17948, 17972, 17998, 18034, 18058, 18084,
            18112, 18146, 18158, 18172, 18186, 18200, 18226, 18252, 18282, 20846,
            18304, 18338, 18380, 18422, 18474
        };
        /// <summary>
        /// Static and shared by all instances. ResolveFieldValue builds it on first use, mapping
        /// each looked-up field code to its index in FieldKeyIds.
        /// </summary>
        private static Dictionary<string, int> fieldIndexes;

        /// <summary>
        /// Prepared once in the constructor and handed to every page by query.
        /// </summary>
        private PageSettings pageSettings = new PageSettings();
        private PrintDocument pd;
        private KDPrintTemplate printTemplate;
        /// <summary>
        /// Used by GetFieldFont when a field has no font, or has the font name that means
        /// "default".
        /// </summary>
        private string defaultFontFamily = LookupString(16782);
        private int defaultFontSize = 11;
        /// <summary>
        /// Holds the trade being printed. PrintTrade or PreviewTrades sets it before printing,
        /// GetDataProperty reads it by reflection, and the end handler casts it back to TradeInfo.
        /// </summary>
        Object data;
        /// <summary>
        /// Shared watermark font and format, set once by the static constructor. pd_PrintPage
        /// changes formata's alignment to Near, and that change persists for every later instance.
        /// </summary>
        static Font fonta; //定义字体 
        static StringFormat formata;//定义字符串的显示格式 
        /// <summary>
        /// Comes from GetTemplateScale. UnscaleInt and UnscaleFloat divide positions and sizes by
        /// it, and a value of exactly 1 leaves them untouched.
        /// </summary>
        float Scale = 1f;
        private UserDlyForms userDlyForms = new UserDlyForms();
        private string printerName = "";
        /// <summary>
        /// Invoked with the trade and a cancelled flag from pd_EndPrint, and with true when
        /// PrintTrade catches an exception.
        /// </summary>
        public Zenmetra.Controller.PrintController.NoticePrintEndEventHandle printEndHandler;

        static LabelPrinter()
        {
            fonta = new Font(LookupString(16782), 9f);
            formata = new StringFormat();
            formata.Alignment = StringAlignment.Center;
        }

        /// <summary>
        /// The width and height arguments are only stored. The DzMd branch replaces the template
        /// with one loaded from file and then appends the caller's items to it, so the caller's
        /// elements print on top of the loaded layout.
        /// </summary>
        public LabelPrinter(KDPrintTemplate printTemplate, int width, int height)
        {
            this.width = width;
            this.height = height;

            UserDlyFormsInfo formInfo = userDlyForms.GetUserKDFormInfo(printTemplate.TemplateName);
            UserDlyFormsInfo df = userDlyForms.GetDlyByName(printTemplate.TemplateName);
            if (df.MdType == (int)MdType.DzMd)
            {
                KDPrintTemplateFile templateFile = TemplatePrinting.PrintTemplateHelper.FindTemplateFile(LookupString(23996));
                this.printTemplate = KDPrintTemplate.LoadFromFile(templateFile.Filename);

                // Removes the first image from the caller's own template before merging. Calling
                // this twice with the same template object would therefore drop another image each
                // time.
                if (printTemplate.ImageItems != null && printTemplate.ImageItems.Count > 0)
                {
                    printTemplate.ImageItems.RemoveAt(0);
                    this.printTemplate.ImageItems.AddRange(printTemplate.ImageItems);
                }
                this.printTemplate.BarCodes.AddRange(printTemplate.BarCodes);
                this.printTemplate.Labels.AddRange(printTemplate.Labels);
                this.printTemplate.LineItems.AddRange(printTemplate.LineItems);
                this.printTemplate.QrCodes.AddRange(printTemplate.QrCodes);
                this.printTemplate.RectItems.AddRange(printTemplate.RectItems);
                this.printTemplate.items.AddRange(printTemplate.items);
                // Margins come from the caller's template, while paper width and height stay those
                // of the loaded file.
                this.printTemplate.LeftMargin = printTemplate.LeftMargin;
                this.printTemplate.TopMargin = printTemplate.TopMargin;

                if (formInfo != null)
                {
                    //顶部logo
                    if (formInfo.IsShowTopLogo)
                    {
                        // Logo rectangles are in designer pixels like other items; pd_PrintPage
                        // offsets them by the margins and converts them to millimetres.
                        KDPrintTemplateImage topLogo = new KDPrintTemplateImage();
                        topLogo.ImagePath = string.Format(LookupString(24016), df.DlyCorpName);
                        topLogo.position = new Rectangle(8, 8, 125, 40);
                        this.printTemplate.ImageItems.Add(topLogo);
                    }
                    //底部logo
                    if (formInfo.IsShowBottomLogo)
                    {
                        KDPrintTemplateImage bottomLogo = new KDPrintTemplateImage();
                        bottomLogo.ImagePath = string.Format(LookupString(24016), df.DlyCorpName);
                        bottomLogo.position = new Rectangle(8, 418, 120, 38);
                        this.printTemplate.ImageItems.Add(bottomLogo);
                    }
                }
            }
            else
            {
                this.printTemplate = printTemplate;
            }

            // Non-positive paper sizes fall back to 100 by 180 millimetres. These values feed both
            // the PaperSize below and the scale calculation.
            if (this.printTemplate.PaperWidth <= 0f)
                this.printTemplate.PaperWidth = 100f;
            if (this.printTemplate.PaperHeight <= 0f)
                this.printTemplate.PaperHeight = 180f;
            float paperWidth = this.printTemplate.PaperWidth;
            float paperHeight = this.printTemplate.PaperHeight;
            // This must run after printTemplate and PaperHeight are final, because
            // GetTemplateScale reads the template's image and divides by PaperHeight.
            Scale = GetTemplateScale();

            pd = new PrintDocument();
            pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
            pd.QueryPageSettings += new QueryPageSettingsEventHandler(query);
            pd.EndPrint += new PrintEventHandler(pd_EndPrint);
            pageSettings.Landscape = false;

            // The printer named in the form info wins. When that is empty, the default printer
            // from UserDlyForms is used. An empty name after both leaves the system default
            // printer in place.
            if (formInfo != null)
                printerName = formInfo.PrinterName;
            if (string.IsNullOrEmpty(printerName))
            {
                formInfo = userDlyForms.GetDefaultPrinter();
                printerName = formInfo.PrinterName;
            }
            if (printerName.Length > 0)
            {
                pd.PrinterSettings.PrinterName = printerName;
                pageSettings.PrinterSettings.PrinterName = printerName;
                // Fails fast with the printer name in the message, so a missing printer surfaces
                // at construction rather than at print time.
                if (!pageSettings.PrinterSettings.IsValid)
                {
                    string reason = LookupString(16790);
                    throw new Exception(String.Format(LookupString(16936), printerName, reason));
                }
            }

            // Prefers the first tractor-feed paper source. If none exists, the printer's default
            // source stays.
            foreach (PaperSource source in pageSettings.PrinterSettings.PaperSources)
            {
                if (PaperSourceKind.TractorFeed == source.Kind)
                {
                    pageSettings.PaperSource = source; break;
                }
            }
            // PaperSize takes hundredths of an inch, so the millimetre template size is converted
            // before building the custom size.
            PaperSize defaultPagerSize = new PaperSize(LookupString(16974),
                            Units.UnitConverter.MillimetersToHundredthsInch(paperWidth),
                            Units.UnitConverter.MillimetersToHundredthsInch(paperHeight));//纸型大小自定义
            pageSettings.PaperSize = defaultPagerSize;
            // Zero margins make page coordinates start at the paper edge. Only the template's
            // LeftMargin and TopMargin shift the content, in pd_PrintPage.
            Margins margins = new Margins(0, 0, 0, 0);
            pageSettings.Margins = margins;
        }


        float width = 0f;
        float height = 0f;

        /// <summary>
        /// Forwards the end of printing to the listener together with whether the print was
        /// cancelled.
        /// </summary>
        private void pd_EndPrint(object sender, PrintEventArgs e)
        {
            if (this.printEndHandler != null)
            {
                this.printEndHandler((Zenmetra.Models.TradeInfo)data, e.Cancel);
            }
        }

        /// <summary>
        /// Runs before each page and replaces the page settings with the prepared custom paper size
        /// and zero margins, so printer defaults don't override them.
        /// </summary>
        private void query(object sender, QueryPageSettingsEventArgs e)
        {
            e.PageSettings = pageSettings;
            e.PageSettings.PaperSize = pageSettings.PaperSize;//创建纸张
            e.PageSettings.Margins = pageSettings.Margins;
        }

        /// <summary>
        /// Prints one trade. Any exception is shown to the user and reported as cancelled through
        /// printEndHandler. The PrintDocument is disposed afterwards in every case.
        /// </summary>
        public void PrintTrade(Zenmetra.Models.TradeInfo tradeinfo)
        {
            try
            {
                try
                {
                    // The shop must be loaded before Print, because shop-based fields read it
                    // during pd_PrintPage.
                    zenmetra_customer = LoginSupport.ShopLoader.LoadShopCollection().Get(tradeinfo.ShopId);
                    data = tradeinfo;
                    // StandardPrintController prints without the status dialog of the default
                    // controller. Its IsPreview is false, so the background image is not drawn.
                    PrintController pc = new StandardPrintController();
                    pd.PrintController = pc;
                    pd.DocumentName = string.Format(LookupString(19706), tradeinfo.TradeNo);
                    pd.Print();
                    // The print record is added only when Print returns without throwing.
                    CallForwarder.DeliverySyncWorker.AddPrintRecords(tradeinfo, "", false);
                }
                catch (Exception e)
                {
                    Dialogs.MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetCurrentWindow(), e.Message + string.Format(LookupString(19722), printerName));
                    if (this.printEndHandler != null)
                    {
                        this.printEndHandler((Zenmetra.Models.TradeInfo)data, true);
                    }
                }
            }
            finally
            {
                pd.Dispose();
            }
        }


        /// <summary>
        /// Shows a maximized preview of the first trade in the list. An empty list throws
        /// ArgumentOutOfRangeException at the first line.
        /// </summary>
        public void PreviewTrades(List<Zenmetra.Models.TradeInfo> tradeinfo)
        {

            data = tradeinfo[0];
            Zenmetra.Models.TradeInfo ti = (Zenmetra.Models.TradeInfo)data;
            // Writes to the trade object itself, so MailnoPosition and a defaulted RouteCode
            // remain on the caller's object after the preview.
            ti.MailnoPosition = Resources2.ResourceLookup.GetString2(19758);

            ti.RouteCode = string.IsNullOrWhiteSpace(ti.RouteCode) ? Resources2.ResourceLookup.GetString2(24052) : ti.RouteCode;
            zenmetra_customer = LoginSupport.ShopLoader.LoadShopCollection().Get(ti.ShopId);
            pd.DocumentName = string.Format(Resources2.ResourceLookup.GetString2(19706), ti.TradeNo);

            System.Windows.Forms.PrintPreviewDialog printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
            printPreviewDialog.Document = pd;
            printPreviewDialog.PrintPreviewControl.Zoom = 1.0;
            printPreviewDialog.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            // Looks for the preview toolbar as the second control and hides one item by its name.
            // If the cast or the lookup fails, nothing is hidden.
            var toolstrip = printPreviewDialog.Controls[1] as System.Windows.Forms.ToolStrip;
            if (toolstrip != null && toolstrip.Items[Resources2.ResourceLookup.GetString2(19768)] != null)
            {
                toolstrip.Items[Resources2.ResourceLookup.GetString2(19768)].Visible = false;
            }
            // The preview renders pages through pd_PrintPage with a controller whose IsPreview is
            // true, so the background image appears there only.
            printPreviewDialog.ShowDialog();
        }


        /// <summary>
        /// Holds the ShopInfo for the current trade, set together with `data`. Shop-based fields
        /// treat null as "no shop" and print empty text.
        /// </summary>
        object zenmetra_customer = null;

        private Zenmetra.Models.ShopInfo Shop
        {
            get { return (Zenmetra.Models.ShopInfo)zenmetra_customer; }
        }

        /// <summary>
        /// 获取模板底图的缩放比例
        /// </summary>
        /// <returns></returns>
        public float GetTemplateScale()
        {
            // Returns 1 when the template has no background image or the file does not exist.
            // Otherwise it returns the image height, converted to millimetres, divided by
            // PaperHeight. A result of 1 means the image spans the paper height exactly.
            float scale = 1.0f;
            if (printTemplate.image == null)
                return scale;
            string image = Path.Combine(SysConfig.DataRootPath, printTemplate.image.TrimStart('/'));
            if (!File.Exists(image))
                return scale;
            Bitmap bitmap = new Bitmap(image);
            try
            {
                // Forcing 96 DPI makes the millimetre height depend only on the image's pixel
                // height, not on resolution metadata stored in the file.
                if (!(bitmap.HorizontalResolution == 96 && bitmap.VerticalResolution == 96))
                {
                    bitmap.SetResolution(96, 96);
                }
                scale = Units.UnitConverter.ToMillimeters(bitmap.VerticalResolution, bitmap.Height) / printTemplate.PaperHeight;
            }
            finally
            {
                if (bitmap != null)
                    bitmap.Dispose();
            }
            return scale;
        }

        /// <summary>
        /// Rectangle(像素) 转换为以毫米为单位的 RectangleF
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public RectangleF ToRectangleF(Rectangle t)
        {
            // Converts with the current screen DPI, the same DPI that MmToPixels uses. This keeps
            // margin offsets added in pixels consistent with this conversion back to millimetres.
            int dpi = MetricsHost.DeviceCapsReader.GetScreenDpi();
            RectangleF rectangleF = new RectangleF(Units.UnitConverter.ToMillimeters(dpi, t.Left),
                Units.UnitConverter.ToMillimeters(dpi, t.Top), Units.UnitConverter.ToMillimeters(dpi, t.Width), Units.UnitConverter.ToMillimeters(dpi, t.Height));
            return rectangleF;
        }

        /// <summary>
        /// 毫米转换为像素
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public float MmToPixels(float para)
        {
            // Example: 25.4 mm at a screen DPI of 96 gives 25.4 / 25.4 * 96 = 96 pixels.
            return para / 25.4f * MetricsHost.DeviceCapsReader.GetScreenDpi();
        }

        /// <summary>
        /// 按比率缩放矩形
        /// </summary>
        /// <param name="dangle">矩形</param>
        /// <param name="dScale">缩放比率</param>
        /// <returns></returns>
        public Rectangle ScaleRectangle(Rectangle dangle, float dScale)
        {
            // Rescales a screen-pixel rectangle to the given device DPI. Example: g.DpiX 300 and
            // screen DPI 96 give a factor of 3.125, so (10,10,50,20) becomes
            // (31.25,31.25,156.25,62.5), and Ceiling turns it into (32,32,157,63).
            float scale = dScale / MetricsHost.DeviceCapsReader.GetScreenDpi();
            RectangleF scaledRect = new RectangleF(scale * dangle.Left, scale * dangle.Top, scale * dangle.Width, scale * dangle.Height);

            return Rectangle.Ceiling(scaledRect);  // 向上取舍得到一个整数
        }

        public int UnscaleInt(int myValue)
        {
            // Example: with Scale 2, 100 becomes 50. Convert.ToInt32 rounds halves to even, so 101
            // / 2 = 50.5 also gives 50.
            int myInt = Scale == 1 ? myValue : Convert.ToInt32(myValue / Scale);
            return myInt;
        }



        public float UnscaleFloat(float myValue)
        {
            float myInt = Scale == 1 ? myValue : (myValue / Scale);
            return myInt;
        }

        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Everything below draws in millimetres unless it switches PageUnit temporarily.
            e.Graphics.PageUnit = GraphicsUnit.Millimeter;

            // The template margins are in millimetres. They are added directly to millimetre
            // coordinates, or converted with MmToPixels for pixel-based items.
            float x = printTemplate.LeftMargin;
            float y = printTemplate.TopMargin;

            #region 打印预览时绘制底图
            // The background image is a design aid, drawn only in preview and never on paper.
            if (pd.PrintController.IsPreview && !string.IsNullOrEmpty(printTemplate.image))
            {
                string image = Path.Combine(SysConfig.DataRootPath, printTemplate.image.TrimStart('/'));
                if (File.Exists(image))
                {
                    Bitmap bitmap = new Bitmap(image);
                    try
                    {
                        if (!(bitmap.HorizontalResolution == 96 && bitmap.VerticalResolution == 96))
                        {
                            bitmap.SetResolution(96, 96);
                        }
                        if (pageSettings.Landscape)
                        {
                            bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        }
                        // Dividing the image size by Scale shrinks or enlarges the background so
                        // it fits the paper height computed in GetTemplateScale.
                        Bitmap scaled = new Bitmap(bitmap, new Size(UnscaleInt(bitmap.Width), UnscaleInt(bitmap.Height)));
                        try
                        {
                            e.Graphics.DrawImage(scaled, UnscaleInt(printTemplate.picposition.X) + x, UnscaleInt(printTemplate.picposition.Y) + y);
                        }
                        finally
                        {
                            if (scaled != null)
                                scaled.Dispose();
                        }
                    }
                    finally
                    {
                        if (bitmap != null)
                            bitmap.Dispose();
                    }
                }
            }
            #endregion

            Graphics g = e.Graphics;

            // The watermark prints only when the shop sync service is neither enabled nor
            // initialized.
            if (!(AppState.ShopSyncService.isSyncEnabled || AppState.ShopSyncService.isInitialized))
            {
                // Mutates the shared static format. Its Center alignment from the static
                // constructor does not come back afterwards.
                formata.Alignment = StringAlignment.Near;
                g.DrawString(Persistence.StartupHelper.WatermarkText, fonta, Brushes.DimGray, new PointF(x + 13f, y + 5f), formata);
            }

            #region 具体打印模板
            // Static labels print their own Text and are skipped when it is empty.
            foreach (var item in printTemplate.Labels)
            {
                Font font = GetFieldFont(item, false);
                RectangleF rect = ToRectangleF(item.position);
                string text = item.Text;
                if (string.IsNullOrEmpty(text))
                    continue;
                DrawFieldText(g, item, text, font, rect, x, y);
            }

            foreach (var item in printTemplate.items)
            {
                // The code compared here is the same key as FieldKeyIds index 12. That field gets
                // the fixed 30-point large font instead of the field's own font.
                Font font = GetFieldFont(item, item.ucode.Equals(LookupString(17080)));
                RectangleF rect = ToRectangleF(item.position);
                string text = ResolveFieldValue(item.ucode, item.name);
                // The label prefix is prepended before the empty check, so a field is skipped only
                // when both its prefix and its value are empty.
                text = item.Label + text;
                if (string.IsNullOrEmpty(text))
                    continue;
                DrawFieldText(g, item, text, font, rect, x, y);
            }

            foreach (var item in printTemplate.QrCodes)
            {
                string code = string.Empty;
                // A fixed QR code prints its Ucode literally. Otherwise Ucode is a field code
                // resolved against the trade.
                if (!item.IsFixed)
                {
                    code = ResolveFieldValue(item.Ucode, "");
                }
                else
                {
                    code = item.Ucode;
                }
                // QR codes are never skipped; empty content falls back to a fixed looked-up
                // string.
                if (string.IsNullOrEmpty(code))
                {
                    code = LookupString(17104);
                }

                // Adds the millimetre margins as screen pixels, then rescales the whole rectangle
                // to the printer's DPI, because the renderer draws in device pixels.
                Rectangle rect = item.position;
                rect.X += (int)MmToPixels(x);
                rect.Y += (int)MmToPixels(y);
                Rectangle pixelRect = ScaleRectangle(rect, g.DpiX);

                // Restores the millimetre unit afterwards, because every following item assumes
                // it.
                var unit = g.PageUnit;
                g.PageUnit = GraphicsUnit.Pixel;
                DesignerXml.DesignerItemRenderer.DrawQrCode(g, code, pixelRect.Width, pixelRect.Location);
                g.PageUnit = unit;
            }

            foreach (var item in printTemplate.BarCodes)
            {
                string code = string.Empty;
                if (!item.IsFixed)
                {
                    code = ResolveFieldValue(item.Ucode, "");
                }
                else
                {
                    code = item.Ucode;
                }
                if (string.IsNullOrEmpty(code))
                    continue;

                Rectangle rect = item.position;
                rect.X += (int)MmToPixels(x);
                rect.Y += (int)MmToPixels(y);
                Rectangle pixelRect = ScaleRectangle(rect, g.DpiX);

                var unit = g.PageUnit;
                g.PageUnit = GraphicsUnit.Pixel;

                // Only the field keyed like FieldKeyIds index 48, when its designed width is at
                // least 256 pixels, gets the 13-point font and the true flag. Every other barcode
                // uses 9 point, with the flag false only for the key at index 54.
                if (!item.Ucode.Equals(LookupString(18282)) || item.position.Width < 256)
                {
                    DesignerXml.DesignerItemRenderer.DrawBarCodeWithText(g, code, pixelRect, item.BarCodeType,
                        new Font(LookupString(24044), 9f), !item.Ucode.Equals(LookupString(18474)));
                }
                else
                {
                    DesignerXml.DesignerItemRenderer.DrawBarCodeWithText(g, code, pixelRect, item.BarCodeType,
                        new Font(LookupString(24044), 13f), true);
                }
                g.PageUnit = unit;
            }

            foreach (var item in printTemplate.ImageItems)
            {
                string ipath = item.ImagePath;
                if (string.IsNullOrEmpty(ipath))
                    continue;
                // Paths without the looked-up prefix are treated as relative and have DataRootPath
                // prepended by plain concatenation, so the stored path must supply any separator.
                if (!ipath.ToLower().StartsWith(LookupString(17166)))
                {
                    ipath = SysConfig.DataRootPath + ipath;
                }
                Bitmap bitmap = ImageStamp.TextImageBuilder.LoadImage(ipath, false);
                // Images that fail to load are skipped silently.
                if (bitmap == null)
                    continue;

                Rectangle rect = item.position;
                rect.X += (int)MmToPixels(x);
                rect.Y += (int)MmToPixels(y);
                RectangleF r = ToRectangleF(rect);
                // OriginalSize draws at the image's own size from the top-left corner. Otherwise
                // the image is stretched to the designed rectangle.
                if (!item.OriginalSize)
                {
                    g.DrawImage(bitmap, r);
                }
                else
                {
                    g.DrawImage(bitmap, r.Location);
                }
            }

            foreach (var item in printTemplate.LineItems)
            {
                // Line endpoints are pixels offset by the margins and converted to millimetres at
                // a fixed 96 DPI. The line weight is converted the same way.
                int x1 = item.X1 + (int)MmToPixels(x);
                int y1 = item.Y1 + (int)MmToPixels(y);
                int x2 = item.X2 + (int)MmToPixels(x);
                int y2 = item.Y2 + (int)MmToPixels(y);
                DesignerXml.DesignerItemRenderer.DrawStyledLine(g,
                    Units.UnitConverter.ToMillimeters(96f, x1),
                    Units.UnitConverter.ToMillimeters(96f, y1),
                    Units.UnitConverter.ToMillimeters(96f, x2),
                    Units.UnitConverter.ToMillimeters(96f, y2),
                    Units.UnitConverter.ToMillimeters(96f, (int)item.Weight),
                    item.Style);
            }

            // Rectangles are converted with ToRectangleF at screen DPI, while their stroke weight
            // is converted at a fixed 96 DPI.
            foreach (var item in printTemplate.RectItems)
            {
                Rectangle rect = item.position;
                rect.X += (int)MmToPixels(x);
                rect.Y += (int)MmToPixels(y);
                RectangleF r = ToRectangleF(rect);
                DesignerXml.DesignerItemRenderer.DrawStyledRectangle(g, r.X, r.Y, r.Width, r.Height,
                    Units.UnitConverter.ToMillimeters(96f, (int)item.Weight), item.Style);
            }
            #endregion
            // Each print job produces exactly one page.
            e.HasMorePages = false;
        }

        /// <summary>
        /// 绘制字段文本，设置了字间距时逐字绘制
        /// </summary>
        private void DrawFieldText(Graphics g, Zenmetra.ViewModels.FieldLabelBase field, string text, Font font, RectangleF rect, float x, float y)
        {
            // With no letter spacing, the text is laid out in the unscaled rectangle with the
            // field's alignment, so it can wrap and clip inside the rectangle.
            if (field.fontspace <= 0)
            {
                RectangleF layout = new RectangleF(UnscaleFloat(rect.Left) + x, UnscaleFloat(rect.Top) + y, UnscaleFloat(rect.Width), UnscaleFloat(rect.Height));
                g.DrawString(text, font, Brushes.Black, layout, SetStringFormatAlign(field));
                return;
            }

            // The spacing value is divided by 2.835 to get the gap in page millimetres. Example: a
            // fontspace of 5 gives a gap of about 1.76 mm.
            float spacing = field.fontspace / 2.835f;
            float charX = UnscaleFloat(rect.X);
            float charY = UnscaleFloat(rect.Y);
            float charWidth = 0f;
            // Draws each character at its own x. That x is the previous x plus the previous
            // character's measured width plus the gap. Alignment and the rectangle's width and
            // height are ignored in this mode.
            for (int n = 0; n < text.Length; n++)
            {
                if (n != 0)
                {
                    charX = charX + charWidth + spacing;
                }
                string ch = text[n].ToString();
                SizeF size = g.MeasureString(ch, font);
                charWidth = size.Width;
                g.DrawString(ch, font, Brushes.Black, charX + x, charY + y);
            }
        }

        private StringFormat SetStringFormatAlign(Zenmetra.ViewModels.FieldLabelBase field)
        {
            // A new StringFormat starts with Near alignment, so an unmatched align value leaves
            // the text left-aligned.
            StringFormat format = new StringFormat();
            String aglin = field.align.ToLower();
            if (aglin!=null)
            {
                if (aglin == LookupString(17208))
                {
                    format.Alignment = StringAlignment.Near;
                }
                else if (aglin == LookupString(17220))
                {
                    format.Alignment = StringAlignment.Center;
                }
                else if (aglin == LookupString(17236))
                {
                    format.Alignment = StringAlignment.Far;
                }
                
            }
            return format;
        }

        /// <summary>
        /// 根据字段代码取打印内容
        /// </summary>
        private string ResolveFieldValue(string ucode, string name)
        {
            // Returns an empty string for a null or unknown field code. Otherwise it maps the code
            // to its FieldKeyIds index and computes that case's value from the trade, the shop or
            // the clock.
            string value = "";
            if (ucode == null)
                return value;

            if (fieldIndexes == null)
            {
                Dictionary<string, int> indexes = new Dictionary<string, int>(FieldKeyIds.Length);
                for (int n = 0; n < FieldKeyIds.Length; n++)
                {
                    // Dictionary.Add throws if two ids resolve to the same string, which would
                    // stop every field from resolving.
                    indexes.Add(LookupString(FieldKeyIds[n]), n);
                }
                fieldIndexes = indexes;
            }

            int index;
            if (!fieldIndexes.TryGetValue(ucode, out index))
                return value;

            switch (index)
            {
                case 0: value = GetDataProperty(LookupString(18716)); break;
                case 1: value = GetCityName(true); break;
                case 2: value = GetReceiverRegion(true); break;
                case 3: value = GetDataProperty(LookupString(18744)); break;
                case 4: value = GetDataProperty(LookupString(18774)); break;
                case 5: value = GetDataProperty(LookupString(18802)); break;
                case 6: value = GetDataProperty(LookupString(18838)); break;
                case 7: value = GetDataProperty(LookupString(18872)); break;
                case 8:
                    {
                        // Uses the first property and falls back to the one read by case 7 when it
                        // is empty.
                        string first = GetDataProperty(LookupString(18902));
                        value = string.IsNullOrEmpty(first) ? GetDataProperty(LookupString(18872)) : first;
                    }
                    break;
                case 9: value = GetDataProperty(LookupString(18934)); break;
                case 10: value = GetDataProperty(LookupString(18960)); break;
                case 11: value = GetDataProperty(LookupString(18984)); break;
                // Wraps the case 11 value in the same looked-up string on both sides.
                case 12: value = LookupString(19002) + GetDataProperty(LookupString(18984)) + LookupString(19002); break;
                case 13: value = LookupString(19008); break;
                // Cases 14 to 18 use the local clock at print time, not any date stored on the
                // trade.
                case 14: value = DateTime.Now.Year.ToString(); break;
                case 15: value = DateTime.Now.Month.ToString(); break;
                case 16: value = DateTime.Now.Day.ToString(); break;
                case 17:
                    value = string.Concat(new object[]
                    {
                        DateTime.Now.Year, LookupString(19014), DateTime.Now.Month, LookupString(19014), DateTime.Now.Day
                    });
                    break;
                case 18: value = DateTime.Now.ToString(LookupString(19020)); break;
                // This case reads a trade property named by the same resource id as its field key.
                // Case 49 does the same with its first value.
                case 19: value = GetDataProperty(LookupString(20828)); break;
                case 20: value = Shop == null ? "" : Shop.ShopName; break;
                case 21: value = Shop == null ? "" : Shop.ShopUrl; break;
                case 22: value = Shop == null || string.IsNullOrEmpty(Shop.SenderName) ? "" : Shop.SenderName; break;
                case 23: value = GetCityName(false); break;
                case 24:
                    // Builds the sender address from state and city joined by JoinStateCity,
                    // followed by district and street. When state or city is empty, only district
                    // plus street remains.
                    value = Shop == null ? "" : JoinStateCity(Shop.ShopState, Shop.ShopCity, false) + Shop.ShopDistrict + Shop.ShopAddress;
                    break;
                case 25: value = Shop == null ? "" : Shop.ShopState; break;
                case 26: value = Shop == null ? "" : Shop.ShopCity; break;
                case 27: value = Shop == null ? "" : Shop.ShopDistrict; break;
                case 28: value = Shop == null ? "" : Shop.ShopAddress; break;
                case 29: value = Shop == null ? "" : Shop.SenderPhone; break;
                case 30: value = Shop == null ? "" : Shop.SenderMobile; break;
                case 31: value = Shop == null ? "" : Shop.SenderZip; break;
                case 32: value = GetDataProperty(LookupString(19062)); break;
                case 33:
                    {
                        string text = GetDataProperty(LookupString(19062));
                        // Keeps the text before the first '#'. Example: "A#B#C" gives "A", and
                        // text with no '#' is returned whole.
                        value = text.Length <= 0 ? string.Empty : text.Split(new char[] { '#' })[0];
                    }
                    break;
                case 34: value = GetDataProperty(LookupString(19080)); break;
                case 35: value = GetDataProperty(LookupString(19104)); break;
                // Counts the parts of the same property that case 32 prints, using CountParts.
                case 36: value = CountParts(GetDataProperty(LookupString(19062))); break;
                case 37: value = GetDataProperty(LookupString(19130)); break;
                case 38: value = GetDataProperty(LookupString(19158)); break;
                case 39: value = GetDataProperty(LookupString(19180)); break;
                case 40: value = GetDataProperty(LookupString(19198)); break;
                // Returns the template item's own name, so QR codes and barcodes, which pass an
                // empty name, print nothing here.
                case 41: value = name; break;
                case 42: value = GetDataProperty(LookupString(19230)); break;
                case 43: value = GetDataProperty(LookupString(19244)); break;
                case 44: value = GetDataProperty(LookupString(19258)); break;
                case 45: value = GetDataProperty(LookupString(19272)); break;
                case 46: value = GetDataProperty(LookupString(19298)); break;
                case 47: value = GetDataProperty(LookupString(19324)); break;
                case 48: value = GetDataProperty(LookupString(19352)); break;
                case 49:
                    {
                        // Formats the second value before the first.
                        string first = GetDataProperty(LookupString(20846)) ?? "";
                        string second = GetDataProperty(LookupString(19374)) ?? "";
                        value = string.Format(LookupString(20960), second, first);
                    }
                    break;
                case 50: value = GetDataProperty(LookupString(19374)); break;
                case 51: value = GetDataProperty(LookupString(19406)); break;
                case 52: value = GetDataProperty(LookupString(19444)); break;
                case 53: value = TemplatePrinting.PrintTemplateHelper.ConvertText(GetDataProperty(LookupString(18744))); break;
                case 54: value = GetDataProperty(LookupString(19406)); break;
            }
            return value;
        }

        private string GetCityName(bool fromTrade = true)
        {
            // Reads city and district from the trade, or from the shop when fromTrade is false. It
            // returns "" when there is no shop or both values are empty.
            string district = string.Empty;
            string city = string.Empty;
            if (fromTrade)
            {
                city = GetDataProperty(LookupString(18774));
                district = GetDataProperty(LookupString(18802));
            }
            else
            {
                if (Shop == null)
                    return "";
                district = Shop.ShopDistrict;
                city = Shop.ShopCity;
            }

            if (string.IsNullOrEmpty(district) && string.IsNullOrEmpty(city))
                return "";

            // A district ending in either suffix wins and loses its last character. Example: a
            // district "XY" where Y is one of the suffixes gives "X". Otherwise the city is used,
            // with every occurrence of the first suffix removed.
            bool useCity = string.IsNullOrEmpty(district)
                || (!district.EndsWith(LookupString(19482)) && !district.EndsWith(LookupString(19488)));
            if (!useCity)
                return district.Substring(0, district.Length - 1);

            return string.IsNullOrEmpty(city) ? "" : city.Replace(LookupString(19482), "");
        }

        private string GetReceiverRegion(bool withAddress)
        {
            // With withAddress false, only the state and city pair is returned. Otherwise district
            // and address follow it even when the pair is empty.
            string state = GetDataProperty(LookupString(18744));
            string city = GetDataProperty(LookupString(18774));
            string district = GetDataProperty(LookupString(18802));
            string address = GetDataProperty(LookupString(18838));
            if (!withAddress)
                return JoinStateCity(state, city, true);
            return JoinStateCity(state, city, false) + district + address;
        }

        private string JoinStateCity(string state, string city, bool cityOnly)
        {
            // An empty state or city yields "". Four state matches return a fixed replacement
            // string whatever cityOnly says. Otherwise cityOnly returns the city alone, or state
            // plus city.
            if (string.IsNullOrEmpty(state))
                return "";
            if (string.IsNullOrEmpty(city))
                return "";
            if (state.Contains(LookupString(19584)))
                return LookupString(19592);
            if (state.Contains(LookupString(19602)))
                return LookupString(19610);
            if (state.Contains(LookupString(19620)))
                return LookupString(19628);
            if (state.Contains(LookupString(19638)))
                return LookupString(19646);
            return cityOnly ? city : state + city;
        }

        private string CountParts(string text)
        {
            // Empty text yields a fixed looked-up string rather than "0". Otherwise the result is
            // the number of separator-delimited parts, so text with two separators gives "3".
            if (string.IsNullOrEmpty(text))
                return LookupString(19572);
            string[] parts = text.Split(new string[] { LookupString(19578) }, StringSplitOptions.None);
            return parts.Length.ToString();
        }

        private string GetDataProperty(string propertyName)
        {
            // A property name with no matching public property on the trade makes GetProperty
            // return null, and the call throws. A null property value becomes an empty string.
            return Convert.ToString(data.GetType().GetProperty(propertyName).GetValue(data, null));
        }

        Font GetFieldFont(Zenmetra.ViewModels.FieldLabelBase field, bool largeFont)
        {
            Font font;
            FontStyle fs;
            string fontFamily;
            int fontSize;

            // The bold, italic and underline flags combine, so a field can carry several styles at
            // once. A border greater than 0 turns on bold.
            fs = FontStyle.Regular;
            if (field.border > 0) 
            {
                fs |= FontStyle.Bold;
            }
            if (field.italic)
            {
                fs |= FontStyle.Italic;
            }
            if (field.underline)
            {
                fs |= FontStyle.Underline;
            }

            // The large-font path ignores the field's own font and size but keeps its style flags.
            if (largeFont)
            {
                fontFamily = LookupString(19678);
                fontSize = 30;
            }
            else
            {
                // An empty font name, or the looked-up name that means default, falls back to
                // defaultFontFamily. A non-positive size falls back to 11.
                if (string.IsNullOrEmpty(field.font) || field.font == LookupString(19656))
                {
                    fontFamily = defaultFontFamily;
                }
                else 
                {
                    fontFamily = field.font;
                }
                if (field.fontsize > 0)
                {
                    fontSize = field.fontsize;
                }
                else
                {
                    fontSize = defaultFontSize;
                }
            }

            // The size is in points, independent of the page unit in millimetres.
            font = new Font(fontFamily, fontSize, fs, GraphicsUnit.Point);
            return font;

        }

        private static string LookupString(int id)
        {
            // Every resource string in this class comes through this single lookup.
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
