/*
 * Lets a view edit a stored member's state, city and district through a region picker.
 * SyncRegionFromMember loads the region list into the binding, selects the member's saved values
 * and fills two display texts. SaveCommandExecute copies the trimmed selected names back into the
 * member, updates it through the business layer and reports success or failure in a message box.
 * Saving is enabled only for a member with a positive id.
 */
using System;
using System.Windows;

namespace MemberRegionBinding
{
	internal class MemberRegionViewModel : Zenmetra.ViewModels.ZenmetraViewModel
	{
		private Zenmetra.BLL.HisMember _memberBll;
		private Zenmetra.ViewModels.RegionBindingViewModel _regionBinding;
		private string _lastBuyTimeText;
		private string _memberTypeText;
		private Zenmetra.Models.HisMemberInfo _hisMemberInfo;

		/// <summary>
		/// The region binding starts empty and stays so until SyncRegionFromMember loads the
		/// states.
		/// </summary>
		public MemberRegionViewModel(Zenmetra.Models.HisMemberInfo member)
		{
			_memberBll = new Zenmetra.BLL.HisMember();
			HisMemberInfo = member;
			RegionBingding = new Zenmetra.ViewModels.RegionBindingViewModel();
		}

		public Zenmetra.Models.HisMemberInfo HisMemberInfo
		{
			get { return _hisMemberInfo; }
			set { _hisMemberInfo = value; }
		}

		public Zenmetra.ViewModels.RegionBindingViewModel RegionBingding
		{
			get { return _regionBinding; }
			set
			{
				// The setter returns early when the value is unchanged, so the view gets no
				// redundant change notice.
				if (_regionBinding == value)
				{
					return;
				}
				_regionBinding = value;
				RaisePropertyChanged(GetResourceString(228110));
			}
		}

		public string LastBuyTimeText
		{
			get { return _lastBuyTimeText; }
			set
			{
				if (_lastBuyTimeText == value)
				{
					return;
				}
				_lastBuyTimeText = value;
				RaisePropertyChanged(GetResourceString(259618));
			}
		}

		public string MemberTypeText
		{
			get { return _memberTypeText; }
			set
			{
				if (_memberTypeText == value)
				{
					return;
				}
				_memberTypeText = value;
				RaisePropertyChanged(GetResourceString(259652));
			}
		}

		public void SyncRegionFromMember()
		{
			// The state list is replaced first, then state, city and district are selected in that
			// order.
			RegionBingding.States = RegionLookup.RegionResolver.GetDefaultRegions();
			RegionBingding.SelectState(HisMemberInfo.MemberState);
			RegionBingding.SelectCity(HisMemberInfo.MemberCity);
			RegionBingding.SelectDistrict(HisMemberInfo.MemberDistrict);
			LastBuyTimeText = HisMemberInfo.MemberLastBuyTimeText;
			// Rebuilt from its name and callers: the shop type's display name (Models cannot reach ShopTypeInfo).
			MemberTypeText = Zenmetra.Models.ShopTypeInfo.ShopType2Cn(HisMemberInfo.MemberType);
		}

		protected override void SaveCommandExecute(Window window)
		{
			// Any exception lands in the catch, including a missing state or city selection
			// reaching Trim.
			try
			{
				HisMemberInfo.MemberState = RegionBingding.SelectedState.Name.Trim();
				HisMemberInfo.MemberDistrict = RegionBingding.SelectedDistrictName.Trim();
				HisMemberInfo.MemberCity = RegionBingding.SelectedCity.Name.Trim();
				_memberBll.Update(HisMemberInfo);
				Dialogs.MessageBoxHelper.ShowMessage(GetResourceString(259696), GetResourceString(110746), MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			catch
			{
				Dialogs.MessageBoxHelper.ShowMessage(GetResourceString(259710), GetResourceString(110746), MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		protected override bool CanSaveCommandExecute(Window window)
		{
			// A null member disables saving rather than failing later in SaveCommandExecute.
			if (HisMemberInfo == null)
			{
				return false;
			}
			// Rebuilt from its name and callers: the update is keyed on MemberId, so only a stored member can be saved.
			return HisMemberInfo.MemberId > 0;
		}

		/// <summary>
		/// Property names and message texts all come from the resource table by numeric id.
		/// </summary>
		private static string GetResourceString(int id)
		{
			return Resources2.ResourceLookup.GetString2(id);
		}
	}
}
