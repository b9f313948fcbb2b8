using System;
using System.Collections.Generic;
using DevExpress.Xpf.Core;
using System.Windows;
using System.Drawing;

namespace Zenmetra.ViewModels
{
    public class TextBlockFieldFactory
    {
        public static List<TextBlockField> FieldCollections;

        static TextBlockFieldFactory()
        {
            FieldCollections = new List<TextBlockField>();

#if SALE
            FieldCollections.Add(new TextBlockField { PropertyName = "count_title", Align = "left", DisplayName = "标题", Width = 50, DisplayValue = "标题" });
            FieldCollections.Add(new TextBlockField { PropertyName = "count_value", Align = "left", DisplayName = "货品数量", Width = 50, DisplayValue = "7" });
            FieldCollections.Add(new TextBlockField { PropertyName = "total_price", Align = "left", DisplayName = "货品金额", Width = 50, DisplayValue = "242.03" });
            FieldCollections.Add(new TextBlockField { PropertyName = "int_receivable", Align = "left", DisplayName = "本次收款", Width = 50, DisplayValue = "100" });
            FieldCollections.Add(new TextBlockField { PropertyName = "adjust_amount", Align = "left", DisplayName = "调整金额", Width = 50, DisplayValue = "-3.03" });
            FieldCollections.Add(new TextBlockField { PropertyName = "last_received", Align = "left", DisplayName = "总计金额", Width = 50, DisplayValue = "239" });
            FieldCollections.Add(new TextBlockField { PropertyName = "shopName", Align = "left", DisplayName = "店铺名称", Width = 50, DisplayValue = "青禾专卖店" });
            FieldCollections.Add(new TextBlockField { PropertyName = "sellerName", Align = "left", DisplayName = "操作员", Width = 50, DisplayValue = "青禾" });

            FieldCollections.Add(new TextBlockField { PropertyName = "custom_area", Align = "left", DisplayName = "二维码", Width = 50, DisplayValue = "内容" });
            FieldCollections.Add(new TextBlockField { PropertyName = "created", Align = "left", DisplayName = "当前时间", Width = 50, DisplayValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });

#elif PUR
            FieldCollections.Add(new TextBlockField { PropertyName = "count_title", Align = "left", DisplayName = "标题", Width = 50, DisplayValue = "标题" });
            FieldCollections.Add(new TextBlockField { PropertyName = "count_value", Align = "left", DisplayName = "货品数量", Width = 50, DisplayValue = "7" });
            FieldCollections.Add(new TextBlockField { PropertyName = "total_price", Align = "left", DisplayName = "货品金额", Width = 50, DisplayValue = "242.03" });
            FieldCollections.Add(new TextBlockField { PropertyName = "int_shouldpay", Align = "left", DisplayName = "本次付款", Width = 50, DisplayValue = "100" });
            FieldCollections.Add(new TextBlockField { PropertyName = "adjust_amount", Align = "left", DisplayName = "调整金额", Width = 50, DisplayValue = "-3.03" });
            FieldCollections.Add(new TextBlockField { PropertyName = "last_payed", Align = "left", DisplayName = "总计金额", Width = 50, DisplayValue = "239" });
            FieldCollections.Add(new TextBlockField { PropertyName = "shopName", Align = "left", DisplayName = "店铺名称", Width = 50, DisplayValue = "青禾专卖店" });
            FieldCollections.Add(new TextBlockField { PropertyName = "sellerName", Align = "left", DisplayName = "操作员", Width = 50, DisplayValue = "青禾" });

            FieldCollections.Add(new TextBlockField { PropertyName = "custom_area", Align = "left", DisplayName = "二维码", Width = 50, DisplayValue = "内容" });
            FieldCollections.Add(new TextBlockField { PropertyName = "created", Align = "left", DisplayName = "当前时间", Width = 50, DisplayValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
#endif
        }
    }

    public class TextBlockField : FieldItemBase
    {
        public string DisplayName { get; set; }

        public float Width { get; set; }
        public float Height { get; set; }

        public string DisplayValue { get; set; }
    }

    /// <summary>
    /// 打印模板的热区条目
    /// </summary>
    public class HotFieldItem : FieldItemBase
    {
        /// <summary>
        /// 热区项类型
        /// </summary>
        public string FieldType { get; set; }

        /// <summary>
        /// 文本
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 斜体
        /// </summary>
        public bool Italic { get; set; }

        /// <summary>
        /// 下划线
        /// </summary>
        public bool Underline { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 字间距 (rebuilt from its name and its reader, ReceiptPrinter; as FieldLabelItemBase.FontSpace)
        /// </summary>
        public float FontSpace { get; set; }
    }

    /// <summary>
    /// 打印模板热区-行数据
    /// </summary>
    public class HotRow : HotFieldItem
    {
        /// <summary>
        /// 行宽
        /// </summary>
        public float RowWidth { get; set; }

        /// <summary>
        /// 行高
        /// </summary>
        public float RowHeight { get; set; }
    }

    /// <summary>
    /// 打印模板热区-列数据
    /// </summary>
    public class HotColumn : HotFieldItem
    {
        /// <summary>
        /// 列宽
        /// </summary>
        public float ColumnWidth { get; set; }

        /// <summary>
        /// 列高
        /// </summary>
        public float ColumnHeight { get; set; }

        /// <summary>
        /// 表格展示的顺序号
        /// </summary>
        public Int32 DisplayIndex { get; set; }
    }

    /// <summary>
    /// 打印模板热区-图片数据
    /// </summary>
    public class HotImage : HotFieldItem
    {
        /// <summary>
        /// 图片在模板中的位置
        /// </summary>
        public Rectangle Position { get; set; }

        /// <summary>
        /// 图片路径
        /// </summary>
        public string Path { get; set; }
    }

    /// <summary>
    /// 打印模板热区-二维码数据
    /// </summary>
    public class HotQrCode : HotFieldItem
    {
        /// <summary>
        /// 二维码在模板中的位置
        /// </summary>
        public Rectangle Position { get; set; }
    }
}
