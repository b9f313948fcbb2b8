namespace Zenmetra.Controls
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 选中项改变事件的参数
    /// </summary>
    public class SelectedChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 标签数据
        /// </summary>
        private List<PrintItem> labelItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedChangedEventArgs"/> class.
        /// </summary>
        public SelectedChangedEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedChangedEventArgs"/> class.
        /// </summary>
        /// <param name="labelItems">The label items.</param>
        public SelectedChangedEventArgs(List<PrintItem> labelItems)
        {
            // Stores the caller's list itself, not a copy, so changes made through LabelItems show
            // in that list.
            this.LabelItems = labelItems;
        }

        /// <summary>
        /// 获取或设置标签数据
        /// </summary>
        public List<PrintItem> LabelItems
        {
            // Null when the parameterless constructor was used or null was passed in.
            get { return this.labelItems; }
            set { this.labelItems = value; }
        }
    }
}
