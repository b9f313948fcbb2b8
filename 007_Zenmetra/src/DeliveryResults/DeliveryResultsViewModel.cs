/*
 * Holds delivery results for a bound view: SetResults copies a list into a new observable
 * collection and assigns it through ResultList, whose setter raises a change notification.
 */
using System.Windows;
namespace DeliveryResults
{
    internal class DeliveryResultsViewModel : Zenmetra.ViewModels.ZenmetraViewModel
    {
        private System.Collections.ObjectModel.ObservableCollection<Zenmetra.ViewModels.DeliveryResultInfo> resultList;

        /// <summary>
        /// 结果集
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Zenmetra.ViewModels.DeliveryResultInfo> ResultList
        {
            get
            {
                return this.resultList;
            }
            set
            {
                // Compares references, so reassigning the same collection raises no notification.
                if ((this.resultList == value)) return;
                this.resultList = value;
                this.RaisePropertyChanged((Resources2.ResourceLookup.GetString2(235598)));
            }
        }
       
       
        /// <summary>
        /// 获取结果集
        /// </summary>
        /// <param name="list"></param>
        public void SetResults(System.Collections.Generic.List<Zenmetra.ViewModels.DeliveryResultInfo> list)
        {
            // A new collection each call gives a different reference, so the setter always
            // notifies; later edits to the passed list are not reflected, and a null list throws.
            this.ResultList = new System.Collections.ObjectModel.ObservableCollection<Zenmetra.ViewModels.DeliveryResultInfo>(list);
        }
    }
}
