using System;
using System.Drawing.Drawing2D;
using System.Windows;
using Printing.Lines;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 线条设置界面数据模型: the weight and dash style of one designer line, written back on save
    /// like ImageItemSettingViewModel does for images.
    /// </summary>
    internal class LineItemSettingViewModel : ZenmetraViewModel
    {
        private readonly LineItem item;

        public Array Styles { get { return Enum.GetValues(typeof(DashStyle)); } }

        public float Weight { get; set; }

        public DashStyle Style { get; set; }

        public LineItemSettingViewModel(LineItem item)
        {
            this.item = item;
            Weight = item.Weight;
            Style = item.Style;
        }

        protected override void SaveCommandExecute(Window win)
        {
            item.Weight = Weight;
            item.Style = Style;
            win.DialogResult = true;
            win.Close();
        }
    }
}
