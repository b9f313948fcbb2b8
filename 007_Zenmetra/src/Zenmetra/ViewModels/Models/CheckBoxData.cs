using System.Windows;
using DevExpress.Mvvm;

namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// A check box of an option list: the text shown (Content), its tick, and the key it stands
    /// for (Tag, also its Name, by which the lists look it up), with an optional Label and Group.
    /// </summary>
    public class CheckBoxData : ViewModelBase
    {
        private bool isChecked;
        private bool isEnabled = true;
        private Visibility visibility = Visibility.Visible;

        public CheckBoxData(string content, bool isChecked, string tag)
        {
            Content = content;
            this.isChecked = isChecked;
            Tag = tag;
        }

        public CheckBoxData(string content, bool isChecked, bool isEnabled, string tag)
            : this(content, isChecked, tag)
        {
            this.isEnabled = isEnabled;
        }

        public CheckBoxData(string content, bool isChecked, Visibility visibility, bool isEnabled, string tag)
            : this(content, isChecked, isEnabled, tag)
        {
            this.visibility = visibility;
        }

        public CheckBoxData(string content, bool isChecked, string tag, string label, string group)
            : this(content, isChecked, tag)
        {
            Label = label;
            Group = group;
        }

        public string Content { get; set; }

        public string Name { get { return Tag; } }

        public string Tag { get; set; }

        public string Label { get; set; }

        public string Group { get; set; }

        /// <summary>
        /// The object the check box stands for, when the caller needs it back.
        /// </summary>
        public object Tag1 { get; set; }

        public bool IsChecked
        {
            get { return isChecked; }
            set { if (isChecked != value) { isChecked = value; RaisePropertyChanged("IsChecked"); } }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { if (isEnabled != value) { isEnabled = value; RaisePropertyChanged("IsEnabled"); } }
        }

        public Visibility Visibility
        {
            get { return visibility; }
            set { if (visibility != value) { visibility = value; RaisePropertyChanged("Visibility"); } }
        }
    }
}
