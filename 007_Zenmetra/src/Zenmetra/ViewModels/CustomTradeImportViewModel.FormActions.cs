/*
 * Builds form actions for a trade-import view model. Pasted buyer text is parsed into an
 * ImportAddress and copied into the buyer fields and region selectors, and the order-number
 * checkbox clears TradeNo or fills it with a new GUID. Import rows can be added and removed, and
 * an import file can be picked and checked for a lock before the template dialog opens. When that
 * dialog raises its handler, StartImport clears the trade and order lists and runs the import on a
 * background task; LoadOrders shows the selected trade's orders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Helpers;
using System.Collections.ObjectModel;
using Zenmetra.Models;
using System.Web;
using Zenmetra.Utility;
 using System.Threading.Tasks;
using Zenmetra.ViewModels.Models;
namespace Zenmetra.ViewModels
{
	/// <summary>
	/// 名称：客户导入viewmodel
	/// </summary>
	public partial class CustomTradeImportViewModel : ZenmetraViewModel
	{
		#region Property
		private void ApplyDistinguishText()
		{
			try
			{
				if (string.IsNullOrEmpty(DistinguishText))
				{
					// Empty text stops here, before parsing. The parser's own error message is
					// checked before the null result, so a partly filled address that comes back
					// with a message is never applied.
					System.Windows.MessageBox.Show((string)GetResourceText(231808));
					return;
				}
				string str = "";
				var address = ParseAddress(DistinguishText, out str);
				if (!string.IsNullOrWhiteSpace(str))
				{
					System.Windows.MessageBox.Show(str);
					return;
				}
				if (address == null)
				{
					System.Windows.MessageBox.Show((string)GetResourceText(231828));
					return;
				}
				BuyerName = address.Name;
				Mobile = address.Mobile;
				Phone = address.Phone;
				Address = address.Address;
				// The region selectors are set state first, then city, then district, after the
				// text fields are copied.
				RegionBingding.SelectState(address.State);
				RegionBingding.SelectCity(address.City);
				RegionBingding.SelectDistrict(address.District);
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Reads one of two layouts and returns the error text through newadd, which is empty on
		/// success. Without either group key the text is a plain comma list; otherwise each comma
		/// piece is matched against label keys.
		/// </summary>
		ImportAddress ParseAddress(string add, out string newadd)
		{
			ImportAddress address = null;
			string[] ary;
			string[] tempary;
			var groupKey = (string)GetResourceText(82836);
			var altGroupKey = (string)GetResourceText(231712);
			if (!add.Contains(groupKey) && !add.Contains(altGroupKey))
			{
				// Both the ASCII and full-width commas split fields, so "N,13800000000,S C D
				// Street" gives Name "N", the number as Mobile or Phone, and State, City, District
				// and Address "S", "C", "D" and "Street".
				ary = DistinguishText.Split(new char[] { ',', '，' });
				if (ary.Length < 3)
				{
					newadd = (string)GetResourceText(231718);
					return address;
				}
				address = new ImportAddress();
				address.Name = ary[0];
				// Only a tradeNoPattern match makes the second field the Mobile value; anything
				// else is stored as Phone.
				if (tradeNoPattern.IsMatch(ary[1]))
				{
					address.Mobile = ary[1];
				}
				else
				{
					address.Phone = ary[1];
				}
				tempary = ary[2].TrimStart(' ').TrimEnd(' ').Split(' ');
				if (tempary.Length < 4)
				{
					// Name and number are already set, so a partly filled address comes back
					// together with a message.
					newadd = (string)GetResourceText(231782);
					return address;
				}
				address.State = tempary[0];
				address.City = tempary[1];
				address.District = tempary[2];
				// With exactly four tokens the fourth is the detail; with five or more the fifth
				// is used and the fourth is skipped, so "A B C D E" gives Address "E".
				address.Address = tempary.Length == 4 ? tempary[3] : tempary[4];
				newadd = "";
				return address;
			}

			// Before splitting, the alternate group key is normalised to the main one and outer
			// commas are trimmed, so the labeled layout splits on ASCII commas only.
			ary = add.Trim('\t', ' ')
				.Replace((string)GetResourceText(60370), (string)GetResourceText(20680))
				.Replace(altGroupKey, groupKey)
				.TrimEnd(',')
				.TrimStart(',')
				.Split(',');
			if (ary.Length < 3)
			{
				newadd = (string)GetResourceText(231718);
				return address;
			}
			address = new ImportAddress();
			// Every piece is tested against every label, so a later piece with the same label
			// overwrites an earlier value. Trailing carriage returns are stripped from each value.
			foreach (var item in ary)
			{
				var nameKey = (string)GetResourceText(231740);
				if (item.Contains(nameKey))
				{
					address.Name = item.Replace(nameKey, "").Trim('\r');
				}
				var mobileKey = (string)GetResourceText(231752);
				if (item.Contains(mobileKey))
				{
					address.Mobile = item.Replace(mobileKey, "").Trim('\r');
				}
				var phoneKey = (string)GetResourceText(231762);
				if (item.Contains(phoneKey))
				{
					address.Phone = item.Replace(phoneKey, "").Trim('\r');
				}
				var addressKey = (string)GetResourceText(231772);
				if (item.Contains(addressKey))
				{
					tempary = item.Replace(addressKey, "").TrimStart(' ').TrimEnd(' ').Trim('\r').Split(' ');
					address.State = tempary[0];
					address.City = tempary[1];
					address.District = tempary[2];
					// Three tokens leave Address unset. Five or more take the fifth token, as in
					// the plain layout.
					if (tempary.Length == 4)
					{
						address.Address = tempary[3];
					}
					else if (tempary.Length >= 5)
					{
						address.Address = tempary[4];
					}
				}
			}
			newadd = "";
			return address;
		}

		private void RefreshState()
		{
			// The enabled flag follows the checkbox. Unchecking clears TradeNo, and each check
			// makes a new GUID formatted with a resource format string.
			IsEnabel = IsChecked;
			if (!IsChecked)
			{
				TradeNo = "";
			}
			else
			{
				TradeNo = Guid.NewGuid().ToString((string)GetResourceText(20746));
			}
		}
		#endregion
		#region 命令
		private void AddCommand()
        {
            try
            {
                // DisableControl runs on each existing row before the new row is added, so only
                // the new row has IsAdd set, with Count starting at 1.
                ImportModels.ForEach(DisableControl);
                var model = new ImportModel { IsAdd = true, Count = 1 };
                ImportModels.Add(model);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
		}

		private void RemoveImportModel(ImportModel model)
        {
            try
            {
                // The last remaining row is never removed, so the list keeps at least one row.
                if (ImportModels.Count != 1)
                {
                    ImportModels.Remove(model);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
		}
        private void BrowseFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "导入客户数据（*.xls;*.xlsx;*.csv;*xml;*.json）|*.xls;*.xlsx;*.csv;*xml;*.json";
            // FilterIndex is one-based, so 1 selects the only filter entry.
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            bool? result;
            result = openFileDialog.ShowDialog();
            if (result != true)
                return;
            // Names containing the first resource text are rejected outright. Otherwise the name
            // must contain one of two other texts to be accepted as FilePath.
            if (openFileDialog.FileName.Contains((string)GetResourceText(231948)))
            {
                System.Windows.MessageBox.Show((string)GetResourceText(231962));
                return;
            }
            if (openFileDialog.FileName.Contains((string)GetResourceText(232022)) || openFileDialog.FileName.Contains((string)GetResourceText(196898)))
            {
                FilePath = openFileDialog.FileName;
            }
            else
            {
                System.Windows.MessageBox.Show((string)GetResourceText(232034));
            }
        }
        private void PreviewTemplate()
        {
            if (string.IsNullOrEmpty(FilePath))
            {
                System.Windows.MessageBox.Show("请先选择导入文件！", "淘大利", MessageBoxButton.OK,
                   MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                // Moving the file onto its own path serves as the lock check: any exception is
                // reported as the file being in use, and the dialog is not opened.
                System.IO.File.Move(FilePath, FilePath);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("文件被占用！,请先关闭文件，详细错误：", "淘大利", MessageBoxButton.OK,
                   MessageBoxImage.Exclamation);
                return;
            }
            var window = new Zenmetra.Views.CustomTradeTemplate(FilePath);
            var model = (CustomTradeTemplateViewModel)window.DataContext;
			// StartImport is subscribed before ShowDialog blocks, so the template dialog can start
			// the import while it is open.
			model.hander += new ImportEventHandler(StartImport);
            window.ShowDialog();
        }

		void StartImport(List<ComBoxEditData> cols, string templateName, string from, int titleRowIndex, string sheetName, bool isCsv)
		{
			var context = new TemplateImportContext();
			context.cols = cols;
			context.templateName = templateName;
			context.from = from;
			context.titleRowIndex = titleRowIndex;
			context.sheetName = sheetName;
			context.isCsv = isCsv;
			context.Owner = this;
			// With no column mapping nothing happens; otherwise both lists are replaced with empty
			// collections before ImportTrades runs on a thread-pool task.
			if (context.cols != null && context.cols.Count > 0)
			{
				TradeList = new ObservableCollection<TradeInfo>();
				OrderList = new ObservableCollection<OrderInfo>();
				Action action = new Action(context.ImportTrades);
				Task.Factory.StartNew(action);
			}
		}
		private void LoadOrders()
		{
			if (SelectedTrade == null)
			{
				return;
			}
			// A new collection is built from the selected trade's orders, so changes to OrderList
			// do not alter SelectedTrade.Orders.
			OrderList = new ObservableCollection<OrderInfo>(SelectedTrade.Orders);
		}
		#endregion

	}
}
