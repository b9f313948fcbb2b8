// Stand-in for DevExpress's bars (DevExpress.Xpf.Bars): a content host that keeps its items and bars.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    public enum BarContainerType { Top }

    public class ItemClickEventArgs : RoutedEventArgs
    {
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarCheckItem : FrameworkContentElement
    {
        public object Content { get; set; }
    }

    public class BarButtonItem : Button
    {
        public event ItemClickEventHandler ItemClick;

        protected override void OnClick()
        {
            base.OnClick();
            if (ItemClick != null) ItemClick(this, new ItemClickEventArgs());
        }
    }

    public class BarCheckItemLink
    {
        public string BarItemName { get; set; }
    }

    public class BarDockInfo
    {
        public BarContainerType ContainerType { get; set; }
    }

    public class Bar
    {
        public BarDockInfo DockInfo { get; set; }
        public Collection<BarCheckItemLink> ItemLinks { get; } = new Collection<BarCheckItemLink>();
    }

    public class BarManager : ContentControl
    {
        public Collection<BarCheckItem> Items { get; } = new Collection<BarCheckItem>();
        public Collection<Bar> Bars { get; } = new Collection<Bar>();
    }
}
