using System.Collections.ObjectModel;
using System.Xml.Serialization;
using DevExpress.Mvvm;

namespace Zenmetra.Models
{
    /// <summary>
    /// An entry of the main window's left navigation tree, read from the menu file or built from
    /// the shop's trade filters; TradeCount/TradeCountText are refreshed while the program runs.
    /// </summary>
    public class MainLeftNavItem : BindableBase
    {
        private string _caption;
        private string _desc;
        private bool _isShowIcon;
        private int _tradeCount;
        private string _tradeCountText;

        public int ItemId { get; set; }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; RaisePropertyChanged("Caption"); }
        }

        public string Desc
        {
            get { return _desc; }
            set { _desc = value; RaisePropertyChanged("Desc"); }
        }

        public bool IsShowIcon
        {
            get { return _isShowIcon; }
            set { _isShowIcon = value; RaisePropertyChanged("IsShowIcon"); }
        }

        public int TradeCount
        {
            get { return _tradeCount; }
            set { _tradeCount = value; RaisePropertyChanged("TradeCount"); }
        }

        public string TradeCountText
        {
            get { return _tradeCountText; }
            set { _tradeCountText = value; RaisePropertyChanged("TradeCountText"); }
        }

        /// <summary>
        /// The trade filter of a filter entry; not part of the menu file.
        /// </summary>
        [XmlIgnore]
        public object Tag { get; set; }

        [XmlIgnore]
        public MainLeftNavItem Parent { get; set; }

        public ObservableCollection<MainLeftNavItem> NavList { get; set; } = new ObservableCollection<MainLeftNavItem>();
    }

    /// <summary>
    /// The left navigation tree of the main window, as read from the menu file.
    /// </summary>
    public class MainLeftNavViewModel
    {
        public ObservableCollection<MainLeftNavItem> NavList { get; set; } = new ObservableCollection<MainLeftNavItem>();
    }
}
