namespace Zenmetra.Controls
{
    using System.Collections.Generic;

    /// <summary>
    /// 删除标签之前抛出的事件参数
    /// </summary>
    public class DeletingEventArgs : SelectedChangedEventArgs
    {
        /// <summary>
        /// 取消操作
        /// </summary>
        private bool isCancel;

        /// <summary>
        /// 初始化 <see cref="DeletingEventArgs"/> 类的新实例
        /// </summary>
        /// <param name="labelItems">标签项</param>
        public DeletingEventArgs(List<PrintItem> labelItems) : base(labelItems)
        {
            // Deletion goes ahead unless a handler sets this to true.
            this.Cancel = false;
        }

        /// <summary>
        /// 获取或设置取消操作
        /// </summary>
        public bool Cancel
        {
            get { return this.isCancel; }
            // Handlers share one instance, so a later handler can undo an earlier one's cancel.
            set { this.isCancel = value; }
        }
    }
}
