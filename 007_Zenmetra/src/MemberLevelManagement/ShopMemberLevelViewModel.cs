/*
 * Backs a screen that lists one shop's member tiers and lets the selected tier's spend range be
 * edited and saved. The constructor fills the shop picker from the shop loader. ApplyShopSelection
 * or the shop-changed command then loads the chosen shop's tiers into _memberLevels and
 * MemberLevelList and selects the first one. Saving is a two-step toggle in SaveCommandExecute:
 * the first call enters edit mode, and the second validates the range and then, on a background
 * task, updates the tier and re-ranks members through RecalculateMemberRanks. Because that method
 * reads _memberLevels, tiers must be loaded before a save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using App.Dashboard;
using Dialogs;
using Resources2;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace MemberLevelManagement
{
    class ShopMemberLevelViewModel : ZenmetraViewModel
    {
        private object _loginShops;
        private object _currentShop;
        /// <summary>
        /// Shared by every instance of the view model; it is created once, in the static
        /// constructor.
        /// </summary>
        private static readonly object _memberSystemRankBll;

        /// <summary>
        /// Plain list of the last loaded shop's tiers, in the order the query returned them;
        /// RecalculateMemberRanks tests them in this order.
        /// </summary>
        private List<HisMemberSystemRankInfo> _memberLevels;
        private object _shoplistBinding;

        // Observable属性，会自动触发通知
        private ObservableCollection<HisMemberSystemRankInfo> _memberLevelList;
        private object _selectedMemberLevelItem;
        private DateTime _toDate;
        private bool _isEdit;
        private object _btnText;
        public DevExpress.Mvvm.DelegateCommand ShopChangedCommand { get; set; }
        /// <summary>
        /// Like the other setters here, this compares by reference and raises change notification
        /// only when the value actually changes.
        /// </summary>
        public ShoplistBindingViewModel ShoplistBinding { get => (ShoplistBindingViewModel)_shoplistBinding; set { if (_shoplistBinding != value) { _shoplistBinding = value; RaisePropertyChanged(ResourceLookup.GetString2(131610)); } } }
        /// <summary>
        /// 数据
        /// </summary>
        public ObservableCollection<HisMemberSystemRankInfo> MemberLevelList
        {
            get => _memberLevelList;
            set
            {
                if (_memberLevelList != value)
                {
                    _memberLevelList = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(261050));
                }
            }
        }

        public HisMemberSystemRankInfo SelectedMemberLevelItem { get => (HisMemberSystemRankInfo)_selectedMemberLevelItem; 
            set { if (_selectedMemberLevelItem != value) { _selectedMemberLevelItem = value;RaisePropertyChanged(ResourceLookup.GetString2(261084)); } } }

        public DateTime ToDate { get => _toDate; set { if( _toDate != value) { _toDate = value; RaisePropertyChanged(ResourceLookup.GetString2(106994)); } } }

        public bool IsEdit { get => _isEdit; set { if(_isEdit != value) { _isEdit = value; RaisePropertyChanged(ResourceLookup.GetString2(261134)); } } }

        public string BtnText { get => (string)_btnText; set { if((string)_btnText != value) { _btnText = value; RaisePropertyChanged(ResourceLookup.GetString2(261150)); } } }
        public ShopMemberLevelViewModel(LoginInfo login)
        {
            // Only stores the login; no tiers are loaded until ApplyShopSelection or the
            // shop-changed command runs.
            _currentShop = login;
            _loginShops = new ObservableCollection<LoginInfo>(LoginSupport.ShopLoader.LoadShopCollection().List);
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = (ObservableCollection<LoginInfo>)_loginShops };
            ShopChangedCommand = new DevExpress.Mvvm.DelegateCommand(OnShopChanged);
            BtnText = ResourceLookup.GetString2(261168);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyShopSelection()
        {
            ShoplistBinding.ShoplistSelectedItem = (LoginInfo)_currentShop;
            // Loads tiers for the login's own shop, so the screen opens on that shop without the
            // user picking it.
            LoadMemberLevels(((ShopInfo)_currentShop).ShopId);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadMemberLevels(int ShopId)
        {
            _memberLevels = ((HisMemberSystemRank)_memberSystemRankBll).GetModelList(string.Format(ResourceLookup.GetString2(261176), ShopId));
            // Assigning a new collection, rather than clearing the old one, goes through the
            // setter so bindings receive the new instance.
            MemberLevelList = new ObservableCollection<HisMemberSystemRankInfo>();
            foreach (var item in _memberLevels)
            {
                MemberLevelList.Add(item);
            }
            // With no tiers, the selection keeps whatever item it held before, possibly one from
            // another shop.
            if (MemberLevelList.Count > 0)
            {
                SelectedMemberLevelItem = MemberLevelList[0];
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShopChanged()
        {
            // A null selection leaves the current tier list untouched.
            LoginInfo item = ShoplistBinding.ShoplistSelectedItem;
            if(item != null)
            {
                LoadMemberLevels(item.ShopId);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SaveCommandExecute(Window parem)
        {
            // First press switches to edit mode and changes the button caption; the next press
            // saves.
            if (!IsEdit)
            {
                IsEdit = true;
                BtnText = ResourceLookup.GetString2(143444);
            }
            else
            {
                try
                {
                    // Equal bounds pass, for example min 500 and max 500; only a maximum below the
                    // minimum is rejected.
                    bool isTrun = !(SelectedMemberLevelItem.MonetaryMaxValue < SelectedMemberLevelItem.MonetaryMinValue);
                    if (isTrun)
                    {
                        //等待画面
                        ProgressWindow waitWin = new ProgressWindow(ResourceLookup.GetString2(261234));
                        waitWin.Show();
                        // The wait window is closed on both the success path and the failure path
                        // of this action.
                        Action act = () =>
                        {
                            try
                            {
                            // Taken into a local so that Update and ApplyMemberRank receive the
                            // same instance even if the selection changes while the task runs.
                            HisMemberSystemRankInfo rankItem = SelectedMemberLevelItem;
                            ((HisMemberSystemRank)_memberSystemRankBll).Update(rankItem);
                            RecalculateMemberRanks();
                            waitWin.CloseWin();
                            MessageBoxHelper.ShowMessage(MainWindow.GetMainWindow(), ResourceLookup.GetString2(338732), ResourceLookup.GetString2(110746), MessageBoxButton.OK, MessageBoxImage.Information);
                            if (MainWindow.GetMainWindow() != null)
                            {
                                MainWindow.GetMainWindowInstance().ApplyMemberRank(rankItem);
                            }
                            }
                            catch (Exception)
                            {
                                waitWin.CloseWin();
                                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(261256), ResourceLookup.GetString2(110746), MessageBoxButton.OK, MessageBoxImage.Information);
                                IsEdit = false;
                                BtnText = ResourceLookup.GetString2(261168);
                            }
                        };
                        // The save and recalculation run on a separate task so the progress window
                        // stays responsive while every member of the shop is queried.
                        Task t = new Task(act);
                        t.Start();
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(261204), ResourceLookup.GetString2(110746), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception)
                {
                    MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(261256), ResourceLookup.GetString2(110746), MessageBoxButton.OK, MessageBoxImage.Information);
                    IsEdit = false;
                    BtnText = ResourceLookup.GetString2(261168);
                    throw;
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RecalculateMemberRanks()
        {
            List<HisMemberInfo> memList = new List<HisMemberInfo>();
            HisMember MemBll = new HisMember();
            // Loads members of every shop; the shop filter below narrows them.
            memList = MemBll.GetAllList();
            // _memberLevels holds the tiers of the shop loaded last, so only that shop's members
            // from GetAllList are measured against them.
            foreach (HisMemberInfo item in memList)
            {
                if (!_memberLevels.Exists(r => r.ShopId == item.ShopId))
                {
                    continue;
                }
                // Stays -1 when no tier's range contains the member's value.
                int rankId = -1;
                foreach (HisMemberSystemRankInfo rankInfo in _memberLevels)
                {
                    // The query runs once per tier because each tier brings its own RecencyFrom
                    // start; the window always ends tomorrow, so today's records count.
                    string sql = string.Format(ResourceLookup.GetString2(261290),
                        item.MemberId,
                        rankInfo.RecencyFrom.ToString(ResourceLookup.GetString2(20976)),
                        DateTime.Now.AddDays(1).ToString(ResourceLookup.GetString2(20976)));
                    object tempCount = MySqlHelperUtil.ExecuteScalar(DbAccess.GetConnectionString(), System.Data.CommandType.Text, sql.ToString());
                    if (tempCount == null)
                    {
                        continue;
                    }
                    double count = Convert.ToDouble(tempCount);
                    // Both bounds are inclusive, and the first tier that matches wins. For
                    // example, with tiers [0,999] and [1000,4999], a value of 1500 fails the first
                    // and takes the second tier's RankId.
                    if (count <= rankInfo.MonetaryMaxValue && count >= rankInfo.MonetaryMinValue)
                    {
                        rankId = rankInfo.RankId;
                        break;
                    }
                }
                // Writes back only when the rank changed, so members whose rank stays the same
                // cost no update.
                if (item.RankID != rankId)
                {
                    item.RankID = rankId;
                    MemBll.Update(item);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ShopMemberLevelViewModel()
        {
            // Runs once per type before any use, giving all instances the same rank data object.
            _memberSystemRankBll = new HisMemberSystemRank();
        }
    }
}
