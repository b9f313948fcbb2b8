/*
 * Holds one node of a bindable tree, carrying display text, an icon, a tooltip, an arbitrary tag,
 * a selection flag, a parent link and an observable list of children. Every setter stores the new
 * value and raises PropertyChanged through the DevExpress ViewModelBase only when it differs from
 * the old one, so bound views refresh without redundant notifications. Parent and Children are
 * independent: adding a node to Children does not set its Parent, so code building the tree must
 * set both.
 */
using DevExpress.Mvvm;
using System.Collections.ObjectModel;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 属性设置右侧树中的节点数据
    /// </summary>
    public class PropertyNodeItem : ViewModelBase
    {
        /// <summary>
        /// 节点显示的Icon字符串
        /// </summary>
        public string Icon
        {
            get { return icon; }
            set
            {
                if (icon != value)
                {
                    icon = value;
                    // The property name is passed as a literal string, so renaming the property
                    // without updating this string leaves bindings unnotified.
                    RaisePropertyChanged("Icon");
                }
            }
        }
        private string icon;

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (displayName != value)
                {
                    displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }
        private string displayName;

        /// <summary>
        /// 用于保存同步到的属性名称
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set
            {
                // Tag is typed object, so != compares references: assigning a boxed 5 twice
                // produces two distinct boxes and raises the notification both times.
                if (tag != value)
                {
                    tag = value;
                    RaisePropertyChanged("Tag");
                }
            }
        }
        private object tag;

        /// <summary>
        /// 提示文本
        /// </summary>
        public string ToolTipText
        {
            get { return toolTipText; }
            set
            {
                if (toolTipText != value)
                {
                    toolTipText = value;
                    RaisePropertyChanged("ToolTipText");
                }
            }
        }
        private string toolTipText;

        /// <summary>
        /// 是否被选择
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }
        private bool isSelected;

        /// <summary>
        /// 上级节点
        /// </summary>
        public PropertyNodeItem Parent
        {
            get { return parent; }
            set
            {
                if (parent != value)
                {
                    parent = value;
                    RaisePropertyChanged("Parent");
                }
            }
        }
        private PropertyNodeItem parent;

        /// <summary>
        /// 子节点
        /// </summary>
        public ObservableCollection<PropertyNodeItem> Children
        {
            get { return children; }
            set
            {
                // Replacing the whole collection notifies under Children; additions and removals
                // inside the collection are reported by the ObservableCollection itself.
                if (children != value)
                {
                    children = value;
                    RaisePropertyChanged("Children");
                }
            }
        }
        private ObservableCollection<PropertyNodeItem> children;

        public PropertyNodeItem()
        {
            // Created up front so a new node's Children is not null and children can be added at
            // once.
            this.Children = new ObservableCollection<PropertyNodeItem>();
        }
    }
}
