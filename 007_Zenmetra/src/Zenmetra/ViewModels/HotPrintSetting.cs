/*
 * Gathers one print layout: the target printer, the paper size and margins, and separate lists of
 * tables, text fields, lines, barcodes, QR codes and images. Each list is backed by a private
 * field and is created empty on first read, so callers can add items without creating the list
 * first. Setters store the given list as it is. Assigning null only resets the list, because the
 * next read makes a new empty one.
 */
using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    public class HotPrintSetting
    {
        /// <summary>
        /// These backing fields stay null until a getter or setter touches them.
        /// </summary>
        private List<HotTable> _tableItems;
        private List<HotFieldItem> _fieldItems;
        private List<HotLine> _lineItems;
        private List<HotBarCode> _barCodes;
        private List<HotQrCode> _qrCodes;
        private List<HotImage> _images;

        /// <summary>
        /// 打印机名字
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// 纸张宽度
        /// </summary>
        public float PaperWidth { get; set; }

        /// <summary>
        /// 纸张高度
        /// </summary>
        public float PaperHeight { get; set; }

        /// <summary>
        /// 左边距
        /// </summary>
        public float LeftMargin { get; set; }

        /// <summary>
        /// 上边距
        /// </summary>
        public float TopMargin { get; set; }

        /// <summary>
        /// 表格
        /// </summary>
        public List<HotTable> TableItems
        {
            get
            {
                // Reading TableItems on a fresh setting creates an empty list and keeps it, so
                // later reads return that same instance.
                if (null == _tableItems)
                {
                    _tableItems = new List<HotTable>();
                }
                return _tableItems;
            }
            // Stores the caller's list reference itself, so later changes made through either
            // reference show in both.
            set { _tableItems = value; } 
        }

        /// <summary>
        /// 文本项
        /// </summary>
        public List<HotFieldItem> FieldItems
        {
            get 
            {
                if (null == _fieldItems)
                {
                    _fieldItems = new List<HotFieldItem>();
                }
                return _fieldItems;
            }
            set { _fieldItems = value; }
        }

        /// <summary>
        /// 直线项
        /// </summary>
        public List<HotLine> LineItems
        {
            get
            {
                if (null == _lineItems)
                {
                    _lineItems = new List<HotLine>();
                }
                return _lineItems;
            }
            set { _lineItems = value; } 
        }

        /// <summary>
        /// 条形码
        /// </summary>
        public List<HotBarCode> BarCodes
        {
            get
            {
                // Uses the same lazy pattern as the other lists, with the null check written the
                // other way round.
                if (_barCodes == null)
                {
                    _barCodes = new List<HotBarCode>();
                }
                return _barCodes;
            }
            set { _barCodes = value; } 
        }

        /// <summary>
        /// 二维码
        /// </summary>
        public List<HotQrCode> QrCodes
        {
            get
            {
                if (_qrCodes == null)
                {
                    _qrCodes = new List<HotQrCode>();
                }
                return _qrCodes;
            }
            set { _qrCodes = value; } 
        }

        /// <summary>
        /// 图片
        /// </summary>
        public List<HotImage> Images
        {
            get
            {
                if (_images == null)
                {
                    _images = new List<HotImage>();
                }
                return _images;
            }
            set { _images = value; } 
        }
        
        /// <summary>
        /// Creates no lists here; each one appears on the first read of its property.
        /// </summary>
        public HotPrintSetting()
        {

        }
    }
}
