/*
 * Pre-print checks and list helpers for order and package printing. The two Validate methods check
 * each template name in a grouped dictionary against the saved delivery forms. If a check fails,
 * they show a message and open a settings window. The dictionary shape they take matches what
 * GroupTradesByForm and GroupPackagesByForm return. ConfirmPrintNumbers asks whether to reuse
 * existing logistics bills, the Count methods count distinct bill keys, and the Select and Group
 * methods filter or bucket lists without changing them. One static UserDlyForms instance serves
 * every form lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using Zenmetra.Models;
using System.Runtime.CompilerServices;

namespace PrintTools
{
	/// <summary>
	/// 订单打印预览公用类
	/// </summary>
	class PrintCheckHelper
	{
		/// <summary>
		/// Created once with the type and shared by both Validate methods and CountDistinctDlyBills
		/// for form lookups.
		/// </summary>
		private static readonly Zenmetra.BLL.UserDlyForms _userDlyFormsBll = new Zenmetra.BLL.UserDlyForms();

		/// <summary>
		/// Returns true only when every check passes. For type 0, a first pass needs each key to
		/// match a saved form that has a printer name. Only if that pass succeeds does a second
		/// pass need each matched form to have a nonzero DlyCorpId. Example: keys A and B both have
		/// printers, but B's DlyCorpId is 0, so the first pass passes, the second flags B, and the
		/// result is false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValidateTradeGroups(int type, Dictionary<string, List<Zenmetra.Models.TradeInfo>> printTrades = null)
		{
			bool flage = true;
			if (type == 0)//订单打印
			{
				bool hasDly = false;
				List<UserDlyFormsInfo> formLst = _userDlyFormsBll.GetList();
				foreach (var item in printTrades)
				{
					// Matching on FormName is exact and case-sensitive, and a key with no saved
					// form counts as not configured. That includes the placeholder key from the
					// grouping methods unless a form carries that name.
					UserDlyFormsInfo model = formLst.FirstOrDefault(o => o.FormName.Equals(item.Key));
					if (model == null || string.IsNullOrEmpty(model.PrinterName))
					{
						hasDly = true;
						break;
					}
				}
				if (hasDly)
				{
					flage = false;
					Dialogs.MessageBoxHelper.ShowCaptionMessage("请设置模板对应的打印机!", "温馨提示");
					// The window is opened with Show and the method returns false straight after,
					// so the caller must stop printing on false rather than wait for the settings.
					new Zenmetra.Views.TemplateManage().Show();
				}
				if (flage)
				{
					foreach (var item in printTrades)
					{
						UserDlyFormsInfo model = formLst.FirstOrDefault(o => o.FormName.Equals(item.Key));
						if (model == null || model.DlyCorpId == 0)
						{
							hasDly = true;
							break;
						}
					}
					if (hasDly)
					{
						flage = false;
						Dialogs.MessageBoxHelper.ShowCaptionMessage("请设置模板对应的物流公司!", "温馨提示");
						new Zenmetra.Views.TemplateManage().Show();
					}
				}
			}
			else//快递单 打印
			{
				// For any nonzero type the dictionary is ignored. Only the configured printer name
				// is checked, and an empty value fails.
				string printName = ConfigAccess.AppConfigHelper.ReadConfigValue("打印机-快递单");
				flage = printName != "";
				if (!flage)
				{
					Dialogs.MessageBoxHelper.ShowCaptionMessage("请选择对应的打印机!", "温馨提示");
					Zenmetra.LockPrinter printer = new Zenmetra.LockPrinter(0);
					printer.Show();
				}
			}
			return flage;
		}

		/// <summary>
		/// Same two-pass printer then logistics-company check as ValidateTradeGroups, keyed by
		/// template name over package lists, with the same messages and windows on failure.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValidatePackageGroups(int type, Dictionary<string, List<PackageInfo>> printTrades = null)
		{
			bool flage = true;
			if (type == 0)//订单打印
			{
				List<UserDlyFormsInfo> formLst = _userDlyFormsBll.GetList();
				bool hasDly = false;
				foreach (var item in printTrades)
				{
					UserDlyFormsInfo model = formLst.FirstOrDefault(o => o.FormName.Equals(item.Key));
					if (model == null || string.IsNullOrEmpty(model.PrinterName))
					{
						hasDly = true;
						break;
					}
				}
				if (hasDly)
				{
					flage = false;
					Dialogs.MessageBoxHelper.ShowCaptionMessage("请设置模板对应的打印机!", "温馨提示");
					new Zenmetra.Views.TemplateManage().Show();
				}
				if (flage)
				{
					foreach (var item in printTrades)
					{
						UserDlyFormsInfo model = formLst.FirstOrDefault(o => o.FormName.Equals(item.Key));
						if (model == null || model.DlyCorpId == 0)
						{
							hasDly = true;
							break;
						}
					}
					if (hasDly)
					{
						flage = false;
						Dialogs.MessageBoxHelper.ShowCaptionMessage("请设置模板对应的物流公司!", "温馨提示");
						new Zenmetra.Views.TemplateManage().Show();
					}
				}
			}
			else//快递单 打印
			{
				var printName = ConfigAccess.AppConfigHelper.ReadConfigValue("打印机-快递单");
				flage = printName != "";
				if (!flage)
				{
					Dialogs.MessageBoxHelper.ShowCaptionMessage("请选择对应的打印机!", "温馨提示");
					Zenmetra.LockPrinter printer = new Zenmetra.LockPrinter(0);
					printer.Show();
				}
			}
			return flage;
		}

		/// <summary>
		/// 确认是否直接使用已生成的物流单
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int ConfirmPrintNumbers(List<TradeInfo> tradList)
		{
			// Returns -1 to cancel printing, 0 to regenerate logistics bills, and 1 to reuse them.
			// If no trade already has a bill, no dialog appears and the result is 1.
			var flage = true;
			if (IsExistShipBillTrades(tradList))//查看列表数据里是否已存在物流单
            {//存在已生成的物流单，提醒是否直接使用物流单
				MessageBoxResult result =
					Dialogs.MessageBoxHelper.ShowMessage(
						"列表中含已生成了物流单的订单\n"
						+ "选择点击[是(Y)]，提交打印时将直接使用已生成的物流单\n"
						+ "选择点击[否(N)]，提交打印时将重新生成物流单\n"
						+ "选择点击[取消]，将取消打印", "温馨提示",
						MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                // Yes, or any result other than Cancel and No, leaves flage true and yields 1.
                if (result == MessageBoxResult.Cancel)
                {
					return -1;
                }
                else if (result == MessageBoxResult.No)
                {
					flage = false;
                }
			}
			return flage ? 1 : 0;
		}

		/// <summary>
		/// 列表中是否存在已经生成了物流单
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExistShipBillTrades(List<TradeInfo> tradList)
        {
            // A null or empty list means no existing bills, so the caller shows no dialog.
            if (tradList != null && tradList.Count > 0)
            {
                foreach (var trade in tradList)
                {
					// A PrintNo counts as an existing bill only when it is longer than six
					// characters. For example, "1234567" counts but "123456" does not.
					if (!string.IsNullOrEmpty(trade.PrintNo) && trade.PrintNo.Length > 6)
                    {
						return true;
                    }
                }
            }
			return false;
        }

		/// <summary>
		/// 列表中是否存在已经生成了物流单
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsPackageShipBillTrades(List<PackageInfo> tradList)
		{
			// For packages, PrintNo is numeric and any positive value counts as an existing bill.
			// A null or empty list gives false.
			if (tradList != null && tradList.Count > 0)
			{
				foreach (var trade in tradList)
				{
					if (trade.PrintNo > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 物流单号打印 发货单对应模板打印机
		/// </summary>
		/// <param name="printTrades"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int CountDistinctPrintNos(List<TradeInfo> printTrades, bool isUseShipBill)
		{
			// Counts distinct bill keys. With isUseShipBill the key is always the group key.
			// Otherwise a trade's own PrintNo is used when present. Example: T1 and T2 share group
			// key G with no PrintNo, and T3 has key G with PrintNo P1. That gives 2 keys (G, P1)
			// when false and 1 key when true. Only the key count is returned.
			Dictionary<string, string> dicShipBill = new Dictionary<string, string>();
			string orderno = null;
			string printno = null;
			foreach (var item in printTrades)
			{
				if (isUseShipBill) //存在已生成的物流单,直接调用已有物流单，而不是通过CreatePrintNo重新获取
				{
					orderno = Filtering.TradeMerger.BuildGroupKey(item);
                }
				else
				{
					orderno = string.IsNullOrEmpty(item.PrintNo) ? Filtering.TradeMerger.BuildGroupKey(item) : item.PrintNo;
				}
				printno = "";
				if (!dicShipBill.ContainsKey(orderno))
				{
					dicShipBill.Add(orderno, printno);
				}
				else
				{
					dicShipBill[orderno] += "," + printno;
				}
			}
			return dicShipBill.Count;
		}

		/// <summary>
		/// 物流单号打印 发货单对应模板打印机
		/// </summary>
		/// <param name="printTrades"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int CountDistinctDlyBills(List<TradeInfo> printTrades,bool isUseShipBill)
		{
			// Same counting as CountDistinctPrintNos, except one kind of trade adds no key. A
			// trade is skipped when its DlyForm and DlyBillNo are both non-blank and its form,
			// looked up by name for each trade, has MdType 1.
			Dictionary<string, string> dicShipBill = new Dictionary<string, string>();
			string orderno = null;
			string printno = null;
			foreach (var item in printTrades)
			{
				if (!string.IsNullOrWhiteSpace(item.DlyForm) && !string.IsNullOrWhiteSpace(item.DlyBillNo))
				{
					var userDlyFormsInfo = _userDlyFormsBll.GetDlyByName(item.DlyForm);
					if (userDlyFormsInfo != null && userDlyFormsInfo.MdType==1)
					{
						continue;  // 子物流单模板不执行打印机对应物流单查询
					}
				}
				if (isUseShipBill) //存在已生成的物流单,直接调用已有物流单，而不是通过CreatePrintNo重新获取
				{
					orderno = Filtering.TradeMerger.BuildGroupKey(item);
				}
				else
				{
					orderno = string.IsNullOrEmpty(item.PrintNo) ? Filtering.TradeMerger.BuildGroupKey(item) : item.PrintNo;
				}
				printno = "";
				if (!dicShipBill.ContainsKey(orderno))
				{
					dicShipBill.Add(orderno, printno);
				}
				else
				{
					dicShipBill[orderno] += "," + printno;
				}
			}
			return dicShipBill.Count;
		}

		/// <summary>
		/// 订单列表是否含已打印过的订单
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<TradeInfo> SelectBilledTrades(List<TradeInfo> tradList)
		{
			// Builds a new list of the trades with DlyBillStatus 1, in input order; the input list
			// is not changed.
			List<TradeInfo> list = new List<TradeInfo>();
			foreach (var trad in tradList)
			{
				if (trad.DlyBillStatus == 1)
				{
					list.Add(trad);
				}
			}
			return list;
		}

		/// <summary>
		/// 订单列表是否含已打印过的订单
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<PackageInfo> SelectBilledPackages(List<PackageInfo> tradList)
		{
			// Package version of SelectBilledTrades: a new list of the packages with DlyBillStatus
			// 1, in input order.
			List<PackageInfo> list = new List<PackageInfo>();
			foreach (var trad in tradList)
			{
				if (trad.DlyBillStatus == 1)
				{
					list.Add(trad);
				}
			}
			return list;
		}

		/// <summary>
		/// 判断是否为类型为发货单数据
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<TradeInfo> SelectShipBilledTrades(List<TradeInfo> tradList)
		{
			// Builds a new list of the trades with ShipBillStatus 1, in input order.
			List<TradeInfo> list = new List<TradeInfo>();
			foreach (var trad in tradList)
			{
				if (trad.ShipBillStatus == 1)
				{
					list.Add(trad);
				}
			}
			return list;
		}

		/// <summary>
		/// 判断是否为类型为发货单数据
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<PackageInfo> SelectShipBilledPackages(List<PackageInfo> tradList)
		{
			// Package version of SelectShipBilledTrades, filtering on ShipBillStatus 1.
			List<PackageInfo> list = new List<PackageInfo>();
			foreach (var trad in tradList)
			{
				if (trad.ShipBillStatus == 1)
				{
					list.Add(trad);
				}
			}
			return list;
		}

		/// <summary>
		/// 获取各列表过滤打印页数据填充至新的列表
		/// </summary>
		/// <param name="selRows"></param>
		/// <param name="dwPage"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<TradeInfo> GetUnselectedTrades(List<TradeInfo> selRows, ObservableCollection<TradeInfo> dwPage)
		{
			// Collects the page rows that share a selected row's group key but were not selected
			// themselves, without duplicates. Example: selected T1 has key G, and the page holds
			// T1, T2 (key G) and T3 (key H), so the result is [T2]. Contains uses TradeInfo's
			// Equals.
			List<TradeInfo> tempRows = new List<TradeInfo>();

			IEnumerable<TradeInfo> tradeResult = null;
			for (int i = 0; i < selRows.Count; i++)
			{
				// The Where is deferred and captures i, so it must be enumerated inside this same
				// iteration. Enumerating it after the loop would read a changed i. BuildGroupKey
				// runs for every page row on each selected row.
				tradeResult = dwPage.Where(a => Filtering.TradeMerger.BuildGroupKey(a).Equals(Filtering.TradeMerger.BuildGroupKey(selRows[i])) && a.TradeNo != selRows[i].TradeNo);
				if (tradeResult != null)
				{
					foreach (var item in tradeResult)
					{
						if (!tempRows.Contains(item) && !selRows.Contains(item))
						{
							tempRows.Add(item);
						}
					}
				}
			}
			return tempRows;
		}

		/// <summary>
		/// 订单根据发货单模板分类
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Dictionary<string, List<TradeInfo>> GroupObservableTradesByForm(ObservableCollection<TradeInfo> tradList)
		{
			// Buckets trades by DlyForm. A null or empty form goes under the fixed placeholder
			// key, and each bucket keeps the input order.
			Dictionary<string, List<TradeInfo>> formTrades = new Dictionary<string, List<TradeInfo>>();
			string formName = null;
			foreach (var trade in tradList)
			{
				formName = string.IsNullOrEmpty(trade.DlyForm) ? "空模板" : trade.DlyForm;
				if (formTrades.ContainsKey(formName))
				{
					formTrades[formName].Add(trade);
				}
				else
				{
					List<TradeInfo> tempLst = new List<TradeInfo>();
					tempLst.Add(trade);
					formTrades.Add(formName, tempLst);
				}
			}
			return formTrades;
		}

		/// <summary>
		/// 订单根据发货单模板分类
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Dictionary<string, List<TradeInfo>> GroupTradesByForm(List<TradeInfo> tradList)
		{
			// Same bucketing as GroupObservableTradesByForm for a plain list. The result has the
			// dictionary shape that ValidateTradeGroups takes.
			Dictionary<string, List<TradeInfo>> formTrades = new Dictionary<string, List<TradeInfo>>();
			string formName = null;
			foreach (var trade in tradList)
			{
				formName = string.IsNullOrEmpty(trade.DlyForm) ? "空模板" : trade.DlyForm;
				if (formTrades.ContainsKey(formName))
				{
					formTrades[formName].Add(trade);
				}
				else
				{
					List<TradeInfo> tempLst = new List<TradeInfo>();
					tempLst.Add(trade);
					formTrades.Add(formName, tempLst);
				}
			}
			return formTrades;
		}

		/// <summary>
		/// 订单根据发货单模板分类
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Dictionary<string, List<PackageInfo>> GroupPackagesByForm(List<PackageInfo> tradList)
		{
			// Package version of the form bucketing. The result has the dictionary shape that
			// ValidatePackageGroups takes.
			Dictionary<string, List<PackageInfo>> formTrades = new Dictionary<string, List<PackageInfo>>();
			string formName = null;
			foreach (var trade in tradList)
			{
				formName = string.IsNullOrEmpty(trade.DlyForm) ? "空模板" : trade.DlyForm;
				if (formTrades.ContainsKey(formName))
				{
					formTrades[formName].Add(trade);
				}
				else
				{
					List<PackageInfo> tempLst = new List<PackageInfo>();
					tempLst.Add(trade);
					formTrades.Add(formName, tempLst);
				}
			}
			return formTrades;
		}

		/// <summary>
		/// 根据订单列表获取 对应的店铺集合 创建物流单时需要对应店铺信息
		/// </summary>
		/// <param name="tradList"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<ShopInfo> GroupTradesByShop(List<TradeInfo> tradList)
		{
			// Returns one new ShopInfo per distinct ShopId, with only ShopId set and keyed by its
			// string form. A null or empty list gives an empty list.
			List<ShopInfo> shopLst = new List<ShopInfo>();
			Dictionary<string, ShopInfo> dicShops = new Dictionary<string, ShopInfo>();
			ShopInfo modShop = null;
			string shopId = string.Empty;
			if (tradList != null && tradList.Count > 0)
			{
				foreach (var trad in tradList)
				{
					shopId = trad.ShopId.ToString();
					if (!dicShops.ContainsKey(shopId))
					{
						modShop = new ShopInfo();
						modShop.ShopId = trad.ShopId;
						dicShops.Add(shopId, modShop);
					}
				}
			}
			if (dicShops.Count > 0)
			{
				foreach (var item in dicShops)
				{
					shopLst.Add(item.Value);
				}
			}
			return shopLst;
		}

		/// <summary>
		/// Passes SysConfig.RootPath through unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetRootPath()
		{
			return Zenmetra.Utility.SysConfig.RootPath;
		}
	}
}
