/*
 * Builds a checkable list of delivery templates for one MdType and turns the user's ticks into a
 * list of selected template names. LoadTemplatesWithProgress shows a progress window around
 * LoadTemplates. LoadTemplates either lists carrier names from CarrierCache (CNDzMd) or scans the
 * XML files in SysConfig.TemplateFilePath, keeping those whose file name and root type attribute
 * fit the mode. SysDlyTemplateList supplies the initial ticks and must be non-null for the file
 * scan. SaveCommandExecute writes the ticked names back into that same collection.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using DevExpress.Mvvm;
using Logistics.Carriers;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;
using Zenmetra.Views;

namespace SystemTemplateSelection
{
    internal class TemplateSelectionViewModel : ZenmetraViewModel
	{
		/// <summary>
		/// Shared by every instance and created by the static constructor; it disables templates
		/// whose name GetDlyByName already finds.
		/// </summary>
		private static readonly UserDlyForms _userDlyForms;
		private MdType _mdType;
		private ObservableCollection<CheckBoxData> _dlyTemplateList;
		private bool _isCheckAll;
		private DelegateCommand _checkAllCommand;
		private ObservableCollection<string> _sysDlyTemplateList;

		public DelegateCommand CheckAllCommand
		{
			get
			{
				return this._checkAllCommand;
			}
			set
			{
				this._checkAllCommand = value;
			}
		}

		public ObservableCollection<string> SysDlyTemplateList
		{
			get
			{
				return this._sysDlyTemplateList;
			}
			set
			{
				this._sysDlyTemplateList = value;
			}
		}

		public ObservableCollection<CheckBoxData> DlyTemplateList
		{
			get
			{
				return this._dlyTemplateList;
			}
			set
			{
				if (this._dlyTemplateList != value)
				{
					this._dlyTemplateList = value;
					RaisePropertyChanged(GetResourceString(160248));
				}
			}
		}

		public bool IsCheckAll
		{
			get
			{
				return this._isCheckAll;
			}
			set
			{
				if (this._isCheckAll == value)
				{
					return;
				}
				this._isCheckAll = value;
				RaisePropertyChanged(GetResourceString(160386));
			}
		}

		public void LoadTemplatesWithProgress()
		{
			ProgressWindow progressWindow = new ProgressWindow(GetResourceString(239594));
			progressWindow.Show();
			LoadTemplates();
			progressWindow.CloseWin();
		}

		private void LoadTemplates()
		{
			// Assigning through the property raises the change notification, so a bound view
			// switches to the new, empty list before items are added.
			DlyTemplateList = new ObservableCollection<CheckBoxData>();
			bool isCn = false;
			if (_mdType == MdType.Default)
			{
				Title = GetResourceString(239628);
			}
			else if (_mdType == MdType.DzMd)
			{
				Title = GetResourceString(239646);
				// Only DzMd passes true to TemplateListItem.
				isCn = true;
			}
			else
			{
				Title = GetResourceString(239666);
			}

			// CNDzMd builds items from carrier names plus a suffix and returns without reading any
			// files. An item is disabled when CNTemplateHelper already contains that name.
			if (_mdType == MdType.CNDzMd)
			{
				foreach (DlyCorpInfo corp in CarrierCache.GetJdDeliveryCorps())
				{
					string name = corp.Name + GetResourceString(239690);
					DlyTemplateList.Add(new CheckBoxData(name, false, !CNTemplateHelper.ContainsTemplate(name), name));
				}
				return;
			}

			DirectoryInfo directory = new DirectoryInfo(SysConfig.TemplateFilePath);
			FileInfo[] files = directory.GetFiles(GetResourceString(23394), SearchOption.TopDirectoryOnly);
			foreach (FileInfo file in files)
			{
				XmlDocument document = new XmlDocument();
				// With no resolver, external references inside a template file are not fetched
				// during Load.
				document.XmlResolver = null;
				document.Load(file.FullName);
				XmlNode typeNode = document.DocumentElement.Attributes.GetNamedItem(GetResourceString(42366));
				bool matches = false;
				string prefix = GetResourceString(23408);

				// In DzMd a file passes only if its root type attribute is 1, its name has the
				// prefix and it matches the pattern. JdDzmd needs 3 and a pattern from the same
				// resource id as the CNDzMd suffix. Other modes accept a missing attribute or 0. A
				// non-numeric attribute makes Convert.ToInt32 throw FormatException.
				if (_mdType == MdType.DzMd)
				{
					if (typeNode != null
						&& Convert.ToInt32(typeNode.Value) == 1
						&& file.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
						&& Regex.IsMatch(file.Name, GetResourceString(42272)))
					{
						matches = true;
					}
				}
				else if (_mdType == MdType.JdDzmd)
				{
					if (typeNode != null
						&& Convert.ToInt32(typeNode.Value) == 3
						&& file.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
						&& Regex.IsMatch(file.Name, GetResourceString(239690)))
					{
						matches = true;
					}
				}
				else
				{
					if (file.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
						&& (typeNode == null || Convert.ToInt32(typeNode.Value) == 0))
					{
						matches = true;
					}
				}

				if (!matches)
				{
					continue;
				}

				TemplateListItem item = new TemplateListItem(file.FullName, isCn);
				// Replace removes every occurrence of the prefix, not only the leading one.
				item.TemplateName = item.TemplateName.Replace(prefix, "");
				bool isChecked = false;
				bool isEnabled = true;
				if (SysDlyTemplateList.Contains(item.TemplateName))
				{
					isChecked = true;
				}
				// An existing user form overrides an earlier selection, so the item is shown
				// unchecked and locked.
				UserDlyFormsInfo dlyForm = _userDlyForms.GetDlyByName(item.TemplateName);
				if (dlyForm != null)
				{
					isEnabled = false;
					isChecked = false;
				}
				DlyTemplateList.Add(new CheckBoxData(item.TemplateName, isChecked, isEnabled, item.TemplateName));
			}
		}

		private void CheckAll()
		{
			// Disabled items are skipped, so they stay unchecked whatever IsCheckAll is.
			foreach (CheckBoxData boxData in DlyTemplateList.Where(x => x.IsEnabled))
			{
				boxData.IsChecked = IsCheckAll;
			}
		}

		protected override void SaveCommandExecute(Window w)
		{
			// The collection is cleared and refilled in place, in list order, so any holder of the
			// same instance sees the new selection.
			SysDlyTemplateList.Clear();
			foreach (CheckBoxData boxData in DlyTemplateList)
			{
				if (boxData.IsChecked)
				{
					SysDlyTemplateList.Add(boxData.Content);
				}
			}
			w.Close();
		}

		private static string GetResourceString(int id)
		{
			return Resources2.ResourceLookup.GetString2(id);
		}

		static TemplateSelectionViewModel()
		{
			// Warmup runs before UserDlyForms is created.
			Startup.Initializer.Warmup();
			_userDlyForms = new UserDlyForms();
		}
	}
}
