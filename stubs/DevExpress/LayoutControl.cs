// Stand-in for DevExpress's layout control (DevExpress.Xpf.LayoutControl): stack panels and labelled items.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    public enum LayoutGroupView { Group, Tabs }
    public enum GroupBoxState { Normal, Maximized }

    public class LayoutGroup : StackPanel
    {
        public LayoutGroupView View { get; set; }
    }

    public class LayoutControl : LayoutGroup
    {
    }

    public class DockLayoutControl : DockPanel
    {
    }

    public class FlowLayoutControl : ItemsControl
    {
    }

    public class LayoutItem : HeaderedContentControl
    {
        public object Label { get { return Header; } set { Header = value; } }
    }

    public class GroupBox : System.Windows.Controls.GroupBox
    {
        public GroupBoxState State { get; set; }
    }
}
