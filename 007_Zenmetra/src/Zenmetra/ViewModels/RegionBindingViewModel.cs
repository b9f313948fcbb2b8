/*
 * Drives a three-level cascading region picker (state, city, district) meant for data binding.
 * Selecting a state loads its child regions from RegionResolver into Citys, and selecting a city
 * loads Districts the same way; a null selection or a negative RegionId clears the levels below
 * instead. The reload runs through StateChangedCommand and CityChangedCommand, which SelectState
 * and SelectCity execute after setting the selection, so the SelectedState and SelectedCity
 * setters alone reload nothing. With IsAutoSelectFirst on, assigning States and each reload select
 * the first entry, chaining down to the district level.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Zenmetra.Models;
using DevExpress.Mvvm;
using System.Windows;
using RegionLookup;

namespace Zenmetra.ViewModels
{
    public class RegionBindingViewModel : ViewModelBase
    {
        private ObservableCollection<RegionInfo> _States;
        private ObservableCollection<RegionInfo> _Citys;
        private ObservableCollection<RegionInfo> _Districts;

        private RegionInfo selectedState;

        private RegionInfo selectedCity;

        private RegionInfo _SelectedDistrict;

        public DelegateCommand StateChangedCommand { get; set; }

        public DelegateCommand CityChangedCommand { get; set; }

        /// <summary>
        /// The parameterless form leaves the placeholder "all" entries off.
        /// </summary>
        public RegionBindingViewModel()
            : this(false)
        {
        }

        public RegionBindingViewModel(bool isShowAllItem)
        {
            // The commands exist from construction, so the auto-select in the States setter can
            // execute StateChangedCommand as soon as a list is assigned.
            this.StateChangedCommand= new DelegateCommand(StateChanged);
            this.CityChangedCommand = new DelegateCommand(CityChanged);
            this.IsAutoSelectFirst = true;
            this.IsShowAllItem = isShowAllItem;
        }

        private bool _IsAutoSelectFirst;
        public bool IsAutoSelectFirst
        {
            get
            {
                return _IsAutoSelectFirst;
            }
            set
            {
                _IsAutoSelectFirst = value;
            }
        }

        public ObservableCollection<RegionInfo> States
        {
            get
            {
                return _States;
            }
            set
            {
                // Assigning the same collection instance again raises no notification and triggers
                // no auto-select.
                if (this._States != value)
                {
                    this._States = value;
                    RaisePropertyChanged("States");

                    // Auto-select only fills an empty selection; a state chosen before the list
                    // arrives is kept, and its cities are not reloaded here.
                    if (IsAutoSelectFirst)
                    {
                        if (SelectedState == null)
                        {
                            if (_States != null && _States.Count > 0)
                                SelectState(this._States[0]);
                        }
                    }
                }
            }
        }

        public ObservableCollection<RegionInfo> Citys
        {
            get
            {
                return _Citys;
            }
            set
            {
                if (this._Citys != value)
                {
                    this._Citys = value;
                    RaisePropertyChanged("Citys");
                }


            }
        }

        public ObservableCollection<RegionInfo> Districts
        {
            get
            {
                return _Districts;
            }
            set
            {
                if (this._Districts != value)
                {
                    this._Districts = value;
                    RaisePropertyChanged("Districts");
                }
            }
        }

        public RegionInfo SelectedState
        {
            get
            {
                return this.selectedState;
            }
            set
            {
                // Only a changed value raises the notification; loading the child cities is left
                // to StateChangedCommand.
                if (value != this.selectedState)
                {
                    this.selectedState = value;
                    RaisePropertyChanged("SelectedState");
                }
            }
        }

        public RegionInfo SelectedCity
        {
            get
            {
                return this.selectedCity;
            }
            set
            {
                if (value != this.selectedCity)
                {
                    this.selectedCity = value;
                    RaisePropertyChanged("SelectedCity");
                }
            }
        }

        public RegionInfo SelectedDistrict
        {
            get
            {
                return this._SelectedDistrict;
            }
            set
            {
                if (value != this._SelectedDistrict)
                {
                    this._SelectedDistrict = value;
                    RaisePropertyChanged("SelectedDistrict");
                }
            }
        }

        public string SelectedDistrictName
        {
            get
            {
                // Gives an empty string both when no district is selected and when the selected
                // district has a null Name.
                string result = "";
                if (SelectedDistrict != null)
                {
                    result = SelectedDistrict.Name??"";
                }
                return result;
            }
        }

        private bool _IsShowAllItem;
        public bool IsShowAllItem
        {
            get
            {
                return _IsShowAllItem;
            }
            set
            {
                _IsShowAllItem = value;
            }
        }

        private void StateChanged()
        {
            // A negative RegionId matches the placeholder entry (RegionId -1), so choosing it
            // clears the city and district levels instead of querying children.
            if (SelectedState == null || SelectedState.RegionId < 0)
            {
                Citys = new ObservableCollection<RegionInfo>();
                SelectedCity = null;
                Districts = new ObservableCollection<RegionInfo>();
                SelectedDistrict = null;
                return;
            }
            // Each call replaces Citys with the resolver's collection, and the placeholder below
            // is inserted into that same collection.
            Citys = RegionResolver.GetChildRegions(SelectedState.RegionId);
            // The placeholder keeps the state's id as ParentId and uses RegionId -1, so selecting
            // it takes the early-return branch above.
            if (IsShowAllItem)
            {
                var item = new RegionInfo();
                item.Name = "全部城市";
                item.ParentId = SelectedState.RegionId;
                item.RegionId = -1;
                item.Type = 0;
                item.ZipCode = "";
                Citys.Insert(0, item);
            }
            // With both flags on, Citys[0] is the placeholder: for example, picking a state
            // auto-selects its placeholder, CityChanged sees RegionId -1, and Districts ends up
            // empty.
            if (IsAutoSelectFirst)
            {
                if (Citys != null && Citys.Count > 0)
                {
                    SelectCity(Citys[0]);
                }
            }
        }

        private void CityChanged()
        {
            // Same rule as the state level: null or a placeholder city empties Districts and
            // clears the district selection.
            if (SelectedCity == null || SelectedCity.RegionId < 0)
            {
                Districts = new ObservableCollection<RegionInfo>();
                SelectedDistrict = null;
                return;
            }
            Districts = RegionResolver.GetChildRegions(SelectedCity.RegionId);
            if (IsShowAllItem)
            {
                var item = new RegionInfo();
                item.Name = "全部区域";
                item.ParentId = SelectedCity.RegionId;
                item.RegionId = -1;
                item.Type = 0;
                item.ZipCode = "";
                Districts.Insert(0, item);
            }
            // With both flags on, the first district is the placeholder, so that becomes the
            // selected district.
            if (IsAutoSelectFirst)
            {
                if (Districts != null && Districts.Count > 0)
                {
                    SelectDistrict(Districts[0]);
                }
            }
        }

        /// <summary>
        /// The command runs even when the same state is passed again, so the cities are reloaded
        /// although the setter raised no notification.
        /// </summary>
        public void SelectState(RegionInfo state)
        {
            SelectedState = state;
            this.StateChangedCommand.Execute(null);
        }

        public void SelectCity(RegionInfo city)
        {
            SelectedCity = city;
            this.CityChangedCommand.Execute(null);
        }

        /// <summary>
        /// The district level has no command, so the cascade ends here with just the property set.
        /// </summary>
        public void SelectDistrict(RegionInfo district)
        {
            SelectedDistrict = district;
        }

        /// <summary>
        /// Matching uses string.Equals, which is exact and case-sensitive; with no match, null is
        /// selected, which clears the city and district levels.
        /// </summary>
        public void SelectState(string state)
        {
            if (States == null)
                return;
            RegionInfo reg = States.FirstOrDefault(o => o.Name.Equals(state));
            SelectState(reg);
        }

        /// <summary>
        /// As with states, a name with no match selects null and empties Districts.
        /// </summary>
        public void SelectCity(string city)
        {
            if (Citys == null)
                return;
            RegionInfo reg = Citys.FirstOrDefault(o => o.Name.Equals(city));
            SelectCity(reg);
        }

        /// <summary>
        /// A name with no match leaves SelectedDistrict null; nothing below it needs clearing.
        /// </summary>
        public void SelectDistrict(string district)
        {
            if (Districts == null)
                return;
            RegionInfo reg = Districts.FirstOrDefault(o => o.Name.Equals(district));
            SelectDistrict(reg);
        }
    }
}
