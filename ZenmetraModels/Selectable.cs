using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Zenmetra.Models
{
    /// <summary>
    /// A grid row that can be ticked (the check column of the program's grids).
    /// </summary>
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }

    /// <summary>
    /// Base of the rows shown in the program's grids: the tick and change notification.
    /// </summary>
    [Serializable]
    public class Selectable : ISelectable, INotifyPropertyChanged
    {
        private bool _isSelected;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { if (_isSelected != value) { _isSelected = value; RaisePropertyChanged("IsSelected"); } }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> expression)
        {
            RaisePropertyChanged(((MemberExpression)expression.Body).Member.Name);
        }
    }
}
