/*
 * Holds text styling shared by the template label and item classes: font, size, spacing, border,
 * italic and underline flags, alignment and a drawing-rectangle position.
 */
using System;
using System.Drawing;


namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 文字标签
    /// </summary>
    public class FieldLabelBase
    {
        public string font { get; set; }
        public int fontsize { get; set; }
        public int fontspace { get; set; }
        public int border { get; set; }
        public Boolean italic { get; set; }
        public Boolean underline { get; set; }
        public string align { get; set; }
        public System.Drawing.Rectangle position { get; set; }
    }
}
