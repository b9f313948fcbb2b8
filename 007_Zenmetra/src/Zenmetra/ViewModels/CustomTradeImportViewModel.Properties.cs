/*
 * Holds the bindable state for the custom trade import screen: progress-bar numbers, status text,
 * button state, template file paths, template choices and the trade and order lists for two sets
 * of views, a plain one and a "T" one. Each property stores into a private field and calls
 * RaisePropertyChanged only when the new value differs from the stored one. The notification name
 * is fetched by number from a resource lookup rather than written inline. ClearForm resets the
 * entry fields and rebuilds ImportModels with two starter rows, and OpenDialog sets IsOpen.
 */
namespace Zenmetra.ViewModels
{
	using System.Collections.ObjectModel;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using Zenmetra.Common.Models;
	using Zenmetra.Models;


	public partial class CustomTradeImportViewModel : ZenmetraViewModel
	{
		/// <summary>
		/// ProgressBar进度
		/// </summary>
		public int ProgressBarMaximum
		{
			get
			{
				// Reads and writes the currentPage field, so this maximum and currentPage are one
				// and the same stored value.
				return this.currentPage;
			}
			set
			{
				// Only a changed value is stored and announced, so setting the same number twice
				// raises no notification.
				bool flag = this.currentPage != value;
				if (flag)
				{
					this.currentPage = value;
					// The name handed to RaisePropertyChanged comes from GetResourceText by number
					// and is cast to string; the other properties here follow the same pattern
					// with their own numbers.
					this.RaisePropertyChanged((string)GetResourceText(110286));
				}
			}
		}

		/// <summary>
		/// ProgressBar进度
		/// </summary>
		public int ProgressBarValue
		{
			get
			{
				return this.progressBarCurrentValue;
			}
			set
			{
				bool flag = this.progressBarCurrentValue != value;
				if (flag)
				{
					this.progressBarCurrentValue = value;
					this.RaisePropertyChanged((string)GetResourceText(110326));
				}
			}
		}

		/// <summary>
		/// Statues显示
		/// </summary>
		public string Status
		{
			get
			{
				return this.statusText;
			}
			set
			{
				// Strings go through IsNotEqual rather than the != check the int properties use.
				bool flag = IsNotEqual(this.statusText, value);
				if (flag)
				{
					this.statusText = value;
					this.RaisePropertyChanged((string)GetResourceText(70176));
				}
			}
		}

		public bool BtnEnabled
		{
			get
			{
				return this.btnEnabledValue;
			}
			set
			{
				// Inverted form of the same test: an equal value returns without storing or
				// notifying.
				bool flag = this.btnEnabledValue == value;
				if (!flag)
				{
					this.btnEnabledValue = value;
					this.RaisePropertyChanged((string)GetResourceText(230440));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OpenDialog()
		{
			// Sets IsOpen and nothing else; any reaction to it runs through that property.
			IsOpen = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ClearForm()
		{
			// Every text field is set to an empty string, not null, so bindings and later string
			// checks get an empty value.
			TradeNo = "";
			BuyerNick = "";
			SellerMessage = "";
			BuyerName = "";
			Mobile = "";
			Phone = "";
			Address = "";
			Message = "";
			DistinguishText = "";
			// A new collection is built and assigned at the end instead of clearing the old one,
			// so ImportModels ends up pointing to a fresh instance.
			ObservableCollection<ImportModel> importModels = new ObservableCollection<ImportModel>();
			ImportModel firstModel = new ImportModel();
			SetCount(firstModel, 1);
			importModels.Add(firstModel);
			ImportModel secondModel = new ImportModel();
			// Both starter rows get 1 from SetCount; only this second row also gets true from
			// SetIsAdd.
			SetIsAdd(secondModel, true);
			SetCount(secondModel, 1);
			importModels.Add(secondModel);
			ImportModels = importModels;
		}

		/// <summary>
		/// 当前店铺的交易列表
		/// </summary>
		public ObservableCollection<TradeInfo> TradeList
		{
			get
			{
				return this.tradeInfos;
			}
			set
			{
				// ObservableCollection has no == overload, so this is a reference check: assigning
				// the same instance again does nothing, and adding or removing items raises only
				// the collection's own CollectionChanged, not this notification.
				bool flag = this.tradeInfos == value;
				if (!flag)
				{
					this.tradeInfos = value;
					// Notifies through base.RaisePropertyChanged with a name from
					// Resources2.ResourceLookup.GetString2, not through GetResourceText.
					base.RaisePropertyChanged(Resources2.ResourceLookup.GetString2(164018));
				}
			}
		}

		public ObservableCollection<OrderInfo> OrderList
		{
			get
			{
				return this.orderInfos;
			}
			set
			{
				bool flag = this.orderInfos == value;
				if (!flag)
				{
					this.orderInfos = value;
					base.RaisePropertyChanged(Resources2.ResourceLookup.GetString2(162514));
				}
			}
		}

		/// <summary>
		/// 选择当前交易信息
		/// </summary>
		public TradeInfo SelectedTrade
		{
			get
			{
				return this.selectedTrade;
			}
			set
			{
				// Uses TradeInfo's == operator; unless that type overloads it, this is reference
				// equality.
				bool flag = this.selectedTrade == value;
				if (!flag)
				{
					this.selectedTrade = value;
					this.RaisePropertyChanged((string)GetResourceText(162610));
				}
			}
		}

		public string OrderTFilePath
		{
			get
			{
				return this.orderTFilePathValue;
			}
			set
			{
				bool flag = IsNotEqual(this.orderTFilePathValue, value);
				if (flag)
				{
					this.orderTFilePathValue = value;
					this.RaisePropertyChanged((string)GetResourceText(230464));
				}
			}
		}

		public string ItemTFilePath
		{
			get
			{
				return this.itemTFilePathValue;
			}
			set
			{
				bool flag = IsNotEqual(this.itemTFilePathValue, value);
				if (flag)
				{
					this.itemTFilePathValue = value;
					this.RaisePropertyChanged((string)GetResourceText(230496));
				}
			}
		}

		public ObservableCollection<string> TypesT
		{
			get
			{
				return this.templates;
			}
			set
			{
				bool flag = this.templates == value;
				if (!flag)
				{
					this.templates = value;
					base.RaisePropertyChanged(Resources2.ResourceLookup.GetString2(230526));
				}
			}
		}

		public string SelectedTypeT
		{
			get
			{
				return this.selectedTemplate;
			}
			set
			{
				bool flag = IsNotEqual(this.selectedTemplate, value);
				if (flag)
				{
					this.selectedTemplate = value;
					this.RaisePropertyChanged((string)GetResourceText(230542));
				}
			}
		}

		/// <summary>
		/// ProgressBarT显示
		/// </summary>
		public Visibility ProgressBarTVisibility
		{
			get
			{
				// Backed by the addTradeVisibility field.
				return this.addTradeVisibility;
			}
			set
			{
				bool flag = this.addTradeVisibility == value;
				if (!flag)
				{
					this.addTradeVisibility = value;
					this.RaisePropertyChanged((string)GetResourceText(230572));
				}
			}
		}

		/// <summary>
		/// ProgressBarT进度
		/// </summary>
		public int ProgressBarTMaximum
		{
			get
			{
				// Backed by the importedCount field, so setting this maximum writes importedCount.
				return this.importedCount;
			}
			set
			{
				bool flag = this.importedCount != value;
				if (flag)
				{
					this.importedCount = value;
					this.RaisePropertyChanged((string)GetResourceText(230620));
				}
			}
		}

		/// <summary>
		/// ProgressBarT进度
		/// </summary>
		public int ProgressBarTValue
		{
			get
			{
				// Backed by the failedCount field, so the bar's current value is whatever
				// failedCount holds.
				return this.failedCount;
			}
			set
			{
				bool flag = this.failedCount != value;
				if (flag)
				{
					this.failedCount = value;
					this.RaisePropertyChanged((string)GetResourceText(230662));
				}
			}
		}

		/// <summary>
		/// StatusT显示
		/// </summary>
		public Visibility StatusTVisibility
		{
			get
			{
				// Backed by the clearDataVisibility field.
				return this.clearDataVisibility;
			}
			set
			{
				bool flag = this.clearDataVisibility == value;
				if (!flag)
				{
					this.clearDataVisibility = value;
					this.RaisePropertyChanged((string)GetResourceText(230700));
				}
			}
		}

		/// <summary>
		/// StatusT显示
		/// </summary>
		public string StatusT
		{
			get
			{
				// Backed by the lastError field, so the StatusT text and lastError are the same
				// stored string.
				return this.lastError;
			}
			set
			{
				bool flag = IsNotEqual(this.lastError, value);
				if (flag)
				{
					this.lastError = value;
					this.RaisePropertyChanged((string)GetResourceText(230738));
				}
			}
		}

		/// <summary>
		/// 当前店铺的交易列表
		/// </summary>
		public ObservableCollection<TradeInfo> TradeTList
		{
			get
			{
				// Backed by distinguishTrades; this and the list below go with SelectedTradeT and
				// are separate from TradeList and OrderList.
				return this.distinguishTrades;
			}
			set
			{
				bool flag = this.distinguishTrades == value;
				if (!flag)
				{
					this.distinguishTrades = value;
					base.RaisePropertyChanged(Resources2.ResourceLookup.GetString2(230756));
				}
			}
		}

		public ObservableCollection<OrderInfo> OrderTList
		{
			get
			{
				return this.distinguishOrders;
			}
			set
			{
				bool flag = this.distinguishOrders == value;
				if (!flag)
				{
					this.distinguishOrders = value;
					base.RaisePropertyChanged(Resources2.ResourceLookup.GetString2(230780));
				}
			}
		}

		/// <summary>
		/// 选择当前交易信息
		/// </summary>
		public TradeInfo SelectedTradeT
		{
			get
			{
				return this.currentTrade;
			}
			set
			{
				// Stored in currentTrade, kept apart from selectedTrade, which SelectedTrade uses.
				bool flag = this.currentTrade == value;
				if (!flag)
				{
					this.currentTrade = value;
					this.RaisePropertyChanged((string)GetResourceText(230804));
				}
			}
		}
	}
}
