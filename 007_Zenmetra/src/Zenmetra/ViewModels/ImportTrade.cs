/*
 * Carries a list of delivery-number strings in an event argument, and holds a form string plus an
 * observable collection of DlyNoModel items for binding. The collection property never returns
 * null to readers and raises a change notification only when a different collection instance is
 * assigned; DlyForm raises none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zenmetra.ViewModels
{
    public class ImpertTradeNoEventArgs : EventArgs
    {
        /// <summary>
        ///  物流单号继续保存
        /// </summary>
        List<string> dlyNoModels;

        /// <summary>
        /// A plain pass-through over the field; the constructor stores the caller's list reference
        /// as given, so later changes to that list show through here.
        /// </summary>
        public List<string> DlyNoModels
        {
            get { return dlyNoModels; }
            set { dlyNoModels = value; }
        }
        /// <summary>
        /// 构造赋值
        /// </summary>
        public ImpertTradeNoEventArgs(List<string> dlyNoModels)
        {
            this.DlyNoModels = dlyNoModels;
        }

    }

    public class ImportTrade : ZenmetraViewModel
    {

        private ObservableCollection<Common.Models.DlyNoModel> dlyNoList;
        string dlyForm;
        public string DlyForm
        {
            get { return dlyForm; }
            // Unlike DlyNoList, this setter raises no PropertyChanged, so bound views are not told
            // when DlyForm changes.
            set
            {
                dlyForm = value;
            }

        }

        public ObservableCollection<Common.Models.DlyNoModel> DlyNoList
        {
            get
            {
                // Creates an empty collection on first read, and again after the setter has
                // assigned null, so reads always get a collection.
                if (this.dlyNoList == null)
                {
                    this.dlyNoList = new ObservableCollection<Common.Models.DlyNoModel>();
                }
                return this.dlyNoList;
            }
            set
            {
                // This is a reference comparison, so assigning the same instance again notifies
                // nothing. Item additions or removals are reported by the ObservableCollection
                // itself, not by this property.
                if (this.dlyNoList != value)
                {
                    this.dlyNoList = value;
                    this.RaisePropertyChanged("DlyNoList");
                }
            }
        }
    }
}
