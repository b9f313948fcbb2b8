/*
 * Builds display strings for status notes from the progress entries of a bound order-status view
 * model. BuildStatusNotes reads OrderStatusBinding, so that property must be set before the call.
 */
using System.Collections.ObjectModel;
using Zenmetra.Utility;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace OrderStatusViews
{
    internal class OrderStatusPanelViewModel : Zenmetra.ViewModels.ZenmetraViewModel
    {
        private object _ct;
        private ObservableCollection<string> _StatusNote;
        private OrderStatusBindingViewModel _OrderStatusBinding;



        /// <summary>
        /// 状态备注
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> StatusNote
        {
            get { return _StatusNote; }
            set
            {
                if (_StatusNote != value)
                {
                    _StatusNote = value;
                    RaisePropertyChanged(nameof(StatusNote));
                }
            }
        }


        public OrderStatusBindingViewModel OrderStatusBinding
        {
            get { return _OrderStatusBinding; }
            // Unlike StatusNote, this setter raises no change notification, so bindings are not
            // told when it is replaced.
            set { _OrderStatusBinding = value; }
        }


        #region

        /// <summary>
        /// 加载数据
        /// </summary>
        public void BuildStatusNotes()
        {
            // Assigning a fresh collection through the property notifies bindings once, and the
            // later Add calls notify through the collection itself.
            StatusNote = new ObservableCollection<string>();

            foreach (var item in OrderStatusBinding.DicOrderStatusProgress.Values)
            {
                // Each note joins the first two elements of a progress value, a star, and a
                // resource string looked up by number.
                StatusNote.Add(string.Concat(item[0], "★", item[1], Resources2.ResourceLookup.GetString2(216786)));
            }

        }


        #endregion

    }

}
