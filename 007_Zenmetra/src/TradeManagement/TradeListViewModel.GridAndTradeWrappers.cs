/*
 * Gathers single-member adapters that take loosely typed object arguments, cast them to concrete
 * trade, region, rule, grid, dialog, file and text types, and read, write or call one member.
 * Values held as object can be turned into a typed access in one call, so the cast is the only
 * check: an argument of another type throws InvalidCastException, and a null argument that reaches
 * a member access throws NullReferenceException. None of the helpers keeps state; each works only
 * on its arguments. Several forward to static helpers elsewhere and return their results
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TradeManagement
{
	partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
	{
		internal static int GetTradeListCount(object trades)
		{
			// The cast accepts any type derived from Collection<TradeInfo>, such as an
			// ObservableCollection<TradeInfo>, but not a plain List<TradeInfo>.
			return ((System.Collections.ObjectModel.Collection<Zenmetra.Models.TradeInfo>)trades).Count;
		}

		internal static object GetTradeState(object trade)
		{
			// State comes back boxed as object; SetTradeState below expects a string, so a value
			// read here can be written back as it is.
			return ((Zenmetra.Models.TradeInfo)trade).State;
		}

		/// <summary>
		/// The (string) cast lets null through, which clears State; any non-string value throws
		/// InvalidCastException.
		/// </summary>
		internal static void SetTradeState(object trade, object value)
		{
			((Zenmetra.Models.TradeInfo)trade).State = (string)value;
		}

		internal static void SetTradeStateDesc(object trade, object value)
		{
			((Zenmetra.Models.TradeInfo)trade).StateDesc = (string)value;
		}

		/// <summary>
		/// Unlike SetTradeState, this takes an int directly, so no cast of the value can fail.
		/// </summary>
		internal static void SetTradeStateInt(object trade, int value)
		{
			((Zenmetra.Models.TradeInfo)trade).StateInt = value;
		}

		internal static void SetRefundStatus(object trade, int value)
		{
			((Zenmetra.Models.TradeInfo)trade).RefundStatus = value;
		}

		internal static object GetAdvancedSearchFilter(object search)
		{
			return ((Zenmetra.AdvancedSearch)search).FilterCondition;
		}

		/// <summary>
		/// Returns true for null, an empty string or whitespace only, for example "   ". A
		/// non-string argument throws instead of returning false.
		/// </summary>
		internal static bool IsBlankText(object text)
		{
			return string.IsNullOrWhiteSpace((string)text);
		}

		internal static object GetRegionName(object region)
		{
			return ((Zenmetra.Models.RegionInfo)region).Name;
		}

		internal static object BuildRegionLabel(object value)
		{
			// The value is passed on without a cast, so any type reaches the resolver unchanged.
			return RegionLookup.RegionResolver.BuildRegionLabel(value);
		}

		internal static long GetRegionInfoId(object region)
		{
			// Returns RegionId as a long, with no cast, so it compares directly with other long
			// ids.
			return ((Zenmetra.Models.RegionInfo)region).RegionId;
		}

		internal static object GetValueItemValue(object item)
		{
			return ((Zenmetra.ViewModels.ValueTextItem)item).ItemValue;
		}

		internal static object GetImageComboItemImage(object item)
		{
			return ((Zenmetra.ViewModels.ImageComboBoxItem)item).ItemImage;
		}

		internal static object GetActiveFilterInfo(object grid)
		{
			// Works on any DataControlBase, not only GridControl, as do the other grid helpers
			// here except IsValidRowHandle.
			return ((DevExpress.Xpf.Grid.DataControlBase)grid).ActiveFilterInfo;
		}

		internal static object GetCriteriaFilterString(object info)
		{
			return ((DevExpress.Xpf.Core.CriteriaOperatorInfo)info).FilterString;
		}

		internal static object RegexReplace(object input, object pattern, object replacement)
		{
			// Example: input "a1b22", pattern "\d+", replacement "" gives "ab". A null in any of
			// the three throws ArgumentNullException, and a malformed pattern throws
			// ArgumentException.
			return System.Text.RegularExpressions.Regex.Replace((string)input, (string)pattern, (string)replacement);
		}

		internal static object RegexReplaceWithOptions(object input, object pattern, object replacement, System.Text.RegularExpressions.RegexOptions options)
		{
			// Same as RegexReplace, but with options such as RegexOptions.IgnoreCase, so pattern
			// "abc" also replaces "ABC".
			return System.Text.RegularExpressions.Regex.Replace((string)input, (string)pattern, (string)replacement, options);
		}

		internal static bool RegexIsMatch(object input, object pattern)
		{
			// Matches anywhere in the input unless the pattern is anchored with ^ and $, so "\d"
			// matches "ab1".
			return System.Text.RegularExpressions.Regex.IsMatch((string)input, (string)pattern);
		}

		/// <summary>
		/// Replaces the grid's whole filter criteria with the given string; GetGridFilterString
		/// reads the same property back.
		/// </summary>
		internal static void SetGridFilterString(object grid, object filterString)
		{
			((DevExpress.Xpf.Grid.DataControlBase)grid).FilterString = (string)filterString;
		}

		internal static object GetValueItemText(object item)
		{
			return ((Zenmetra.ViewModels.ValueTextItem)item).ItemText;
		}

		internal static int GetSellerFlag(object trade)
		{
			return ((Zenmetra.Models.TradeInfo)trade).SellerFlag;
		}

		internal static object GetTransportType(object trade)
		{
			return ((Zenmetra.Models.TradeInfo)trade).TransportType;
		}

		internal static object GetDlyCorp(object trade)
		{
			return ((Zenmetra.Models.TradeInfo)trade).DlyCorp;
		}

		internal static void SetSelected(object item, bool value)
		{
			((Zenmetra.Models.Selectable)item).IsSelected = value;
		}

		internal static object StartProcess(object fileName)
		{
			// Process.Start(string) returns null when no new process is started, for example when
			// the shell hands the file to an already running program, and throws Win32Exception
			// when the file cannot be opened. TryStartProcess below returns only a bool.
			return System.Diagnostics.Process.Start((string)fileName);
		}

		internal static bool TryStartProcess(object value)
		{
			return App.ProcessLauncher.ShellLauncher.TryStartProcess(value);
		}

		internal static object AppendText(object builder, object text)
		{
			// Append returns the same builder, so calls can be chained; a null string appends
			// nothing.
			return ((StringBuilder)builder).Append((string)text);
		}

		internal static void SetFileDialogFilter(object dialog, object filter)
		{
			((Microsoft.Win32.FileDialog)dialog).Filter = (string)filter;
		}

		internal static void SetFileDialogFileName(object dialog, object fileName)
		{
			((Microsoft.Win32.FileDialog)dialog).FileName = (string)fileName;
		}

		internal static object GetFileDialogFileName(object dialog)
		{
			// Stays empty until the user picks a file, unless SetFileDialogFileName filled it in
			// first.
			return ((Microsoft.Win32.FileDialog)dialog).FileName;
		}

		internal static bool FileExists(object path)
		{
			// Returns false instead of throwing for null, empty or invalid paths, and also when
			// the caller lacks permission to see the file.
			return System.IO.File.Exists((string)path);
		}

		internal static void DeleteFileSystemInfo(object info)
		{
			((System.IO.FileSystemInfo)info).Delete();
		}

		internal static object CreateTextWriter(object fileInfo)
		{
			// Creates the file or truncates an existing one and returns a UTF-8 StreamWriter. Text
			// passed to WriteText is buffered, so CloseWriter must follow or the file may stay
			// incomplete and locked.
			return ((System.IO.FileInfo)fileInfo).CreateText();
		}

		internal static void WriteText(object writer, object text)
		{
			((System.IO.TextWriter)writer).Write((string)text);
		}

		internal static void CloseWriter(object writer)
		{
			((System.IO.TextWriter)writer).Close();
		}

		internal static void DeleteFile(object path)
		{
			// No exception is thrown when the file does not exist, so callers need not check
			// FileExists first.
			System.IO.File.Delete((string)path);
		}

		internal static void ClearDictionary(object dic)
		{
			((Dictionary<string, string>)dic).Clear();
		}

		internal static int GetDictionaryCount(object dic)
		{
			return ((Dictionary<string, string>)dic).Count;
		}

		internal static object SplitText(object text, object separators, StringSplitOptions options)
		{
			// Example: "a,,b" split on new[] { "," } gives ["a", "", "b"] with
			// StringSplitOptions.None and ["a", "b"] with RemoveEmptyEntries. The result is a
			// string[] returned as object.
			return ((string)text).Split((string[])separators, options);
		}

		internal static object TranslateRegionCode(object value)
		{
			return RegionLookup.RegionResolver.TranslateRegionCode(value);
		}

		internal static void SetRulesProvinceName(object rule, object value)
		{
			((Zenmetra.Models.RulesInfo)rule).ProvinceName = (string)value;
		}

		internal static void SetRulesCityName(object rule, object value)
		{
			((Zenmetra.Models.RulesInfo)rule).CityName = (string)value;
		}

		internal static void SetRulesAreaName(object rule, object value)
		{
			((Zenmetra.Models.RulesInfo)rule).AreaName = (string)value;
		}

		internal static void SetRulesFormName(object rule, object value)
		{
			((Zenmetra.Models.RulesInfo)rule).FormName = (string)value;
		}

		internal static int InsertRule(object rules, object rule)
		{
			// The int from Rules.Insert is returned unchanged.
			return ((Zenmetra.BLL.Rules)rules).Insert((Zenmetra.Models.RulesInfo)rule);
		}

		internal static object GetGridFilterString(object grid)
		{
			return ((DevExpress.Xpf.Grid.DataControlBase)grid).FilterString;
		}

		internal static void SetListFilterString(object filter, object value)
		{
			((Zenmetra.Models.ListFilterInfo)filter).FilterString = (string)value;
		}

		internal static void SetListIdent(object filter, int value)
		{
			((Zenmetra.Models.ListFilterInfo)filter).ListIdent = value;
		}

		internal static object GetListFilterViewModel(object listFilter)
		{
			return ((Zenmetra.Views.ListFilter)listFilter).ViewModel;
		}

		internal static object GetSelectFilter(object viewModel)
		{
			return ((Zenmetra.ViewModels.ListFilterViewModel)viewModel).SelectFilter;
		}

		internal static object GetListFilterString(object filter)
		{
			return ((Zenmetra.Models.ListFilterInfo)filter).FilterString;
		}

		internal static object GetNavItemTag(object item)
		{
			return ((Zenmetra.Models.MainLeftNavItem)item).Tag;
		}

		internal static int GetNavItemTradeCount(object item)
		{
			return ((Zenmetra.Models.MainLeftNavItem)item).TradeCount;
		}

		internal static void AddRoutedEventHandler(object element, object routedEvent, object handler, bool handledEventsToo)
		{
			((System.Windows.UIElement)element).AddHandler((System.Windows.RoutedEvent)routedEvent, (Delegate)handler, handledEventsToo);
		}

		internal static void AddShownEditorHandler(object view, object handler)
		{
			((DevExpress.Xpf.Grid.GridViewBase)view).ShownEditor += (DevExpress.Xpf.Grid.EditorEventHandler)handler;
		}

		internal static void AddCellValueChangedHandler(object view, object handler)
		{
			((DevExpress.Xpf.Grid.GridViewBase)view).CellValueChanged += (DevExpress.Xpf.Grid.CellValueChangedEventHandler)handler;
		}

		internal static void AddShowGridMenuHandler(object view, object handler)
		{
			((DevExpress.Xpf.Grid.DataViewBase)view).ShowGridMenu += (DevExpress.Xpf.Grid.GridMenuEventHandler)handler;
		}

		internal static void AddCellValueChangingHandler(object view, object handler)
		{
			((DevExpress.Xpf.Grid.GridViewBase)view).CellValueChanging += (DevExpress.Xpf.Grid.CellValueChangedEventHandler)handler;
		}

		internal static object GetCellValueColumn(object e)
		{
			return ((DevExpress.Xpf.Grid.CellValueEventArgs)e).Column;
		}

		internal static object GetColumnFieldName(object column)
		{
			return ((DevExpress.Xpf.Grid.ColumnBase)column).FieldName;
		}

		internal static int GetRowHandle(object e)
		{
			// The handle is a grid row handle, not an index into the source list; pass it to
			// GetRowAt or IsValidRowHandle to reach the data item.
			return ((DevExpress.Xpf.Grid.RowEventArgs)e).RowHandle;
		}

		internal static object GetRowAt(object grid, int rowHandle)
		{
			return ((DevExpress.Xpf.Grid.DataControlBase)grid).GetRow(rowHandle);
		}

		internal static bool IsSelected(object item)
		{
			return ((Zenmetra.Models.Selectable)item).IsSelected;
		}

		internal static object GetCellValue(object e)
		{
			return ((DevExpress.Xpf.Grid.CellValueEventArgs)e).Value;
		}

		internal static object ConcatThree(object first, object second, object third)
		{
			// Nulls are treated as empty and other values go through ToString(), so ("A", null, 5)
			// gives "A5".
			return string.Concat(first, second, third);
		}

		internal static void CancelRowEdit(object view)
		{
			((DevExpress.Xpf.Grid.DataViewBase)view).CancelRowEdit();
		}

		internal static object GetCurrentShopLogin()
		{
			return LoginSupport.ShopLoader.GetCurrentLogin();
		}

		internal static object GetSelectedRowHandles(object grid)
		{
			// The int[] of handles is returned as object and needs a cast back before it can be
			// indexed.
			return ((DevExpress.Xpf.Grid.DataControlBase)grid).GetSelectedRowHandles();
		}

		internal static object GetActiveEditor(object view)
		{
			return ((DevExpress.Xpf.Grid.DataViewBase)view).ActiveEditor;
		}

		internal static System.Windows.Input.Key GetKeyEventKey(object e)
		{
			return ((System.Windows.Input.KeyEventArgs)e).Key;
		}

		internal static bool IsValidRowHandle(object grid, int rowHandle)
		{
			// Needs a GridControl specifically, while the other grid helpers accept any
			// DataControlBase.
			return ((DevExpress.Xpf.Grid.GridControl)grid).IsValidRowHandle(rowHandle);
		}

		internal static void UnselectAllRows(object grid)
		{
			((DevExpress.Xpf.Grid.DataControlBase)grid).UnselectAll();
		}

		internal static void SetDlyForm(object trade, object value)
		{
			((Zenmetra.Models.TradeInfo)trade).DlyForm = (string)value;
		}

		internal static object ToHalfWidth(object value)
		{
			return StringOperations.TextHelpers.ToHalfWidth(value);
		}

		internal static object GetDlyBillNoRemindViewModel(object window)
		{
			return ((Zenmetra.DlyBillNoRemind)window).ViewModel;
		}

		internal static object GetThinkNoText(object viewModel)
		{
			return ((Zenmetra.ViewModels.DlyBillNoRemindViewModel)viewModel).ThinkNoText;
		}

		internal static bool IsValidDocumentCode(object value)
		{
			return DocumentFormatting.ValueFormatter.IsValidCode(value);
		}

		internal static bool ContainsDigit(object value)
		{
			return StringOperations.TextHelpers.ContainsDigit(value);
		}

		internal static long ToInt64Value(object value)
		{
			// Examples: "42" gives 42 and null gives 0. "abc" throws FormatException, and
			// "9223372036854775808" throws OverflowException.
			return Convert.ToInt64((string)value);
		}

		internal static object FormatSequence(object value, int length)
		{
			return DocumentFormatting.ValueFormatter.FormatSequence(value, length);
		}

		internal static object PadOrTruncate(object value, long length)
		{
			return DocumentFormatting.ValueFormatter.PadOrTruncate(value, length);
		}

		internal static object StepCode(object value, long key)
		{
			return DocumentFormatting.ValueFormatter.StepCode(value, key);
		}

		internal static object FormatValue(object value, long key, bool useDefault)
		{
			return DocumentFormatting.ValueFormatter.FormatValue(value, key, useDefault);
		}

		internal static void CloseWindow(object window)
		{
			((System.Windows.Window)window).Close();
		}

		internal static bool IsColumnReadOnly(object column)
		{
			return ((DevExpress.Xpf.Grid.ColumnBase)column).ReadOnly;
		}

		internal static DevExpress.Utils.DefaultBoolean GetColumnAllowEditing(object column)
		{
			// DefaultBoolean has a Default value besides True and False, so callers treating the
			// result as a bool must decide what Default means.
			return ((DevExpress.Xpf.Grid.ColumnBase)column).AllowEditing;
		}

		internal static void SetErrorTagC(object trade, bool value)
		{
			((Zenmetra.Models.TradeInfo)trade).IsErroTagC = value;
		}

		internal static void SetErrorTagA(object trade, bool value)
		{
			((Zenmetra.Models.TradeInfo)trade).IsErroTagA = value;
		}

		internal static int GetEditorEventRowHandle(object e)
		{
			// The row handle is read from EditorEventArgsBase, while the column and editor below
			// need the derived EditorEventArgs.
			return ((DevExpress.Xpf.Grid.EditorEventArgsBase)e).RowHandle;
		}

		internal static object GetEditorEventColumn(object e)
		{
			return ((DevExpress.Xpf.Grid.EditorEventArgs)e).Column;
		}

		internal static object GetEditorEventEditor(object e)
		{
			return ((DevExpress.Xpf.Grid.EditorEventArgs)e).Editor;
		}

		internal static void SetEditorReadOnly(object editor, bool value)
		{
			((DevExpress.Xpf.Editors.IBaseEdit)editor).IsReadOnly = value;
		}

		internal static object GetDlyCorpCode(object trade)
		{
			return ((Zenmetra.Models.TradeInfo)trade).DlyCorpCode;
		}

		internal static object BuildGroupKey(object value)
		{
			return Filtering.TradeMerger.BuildGroupKey(value);
		}

		internal static void SetColorMark(object trade, int value)
		{
			((Zenmetra.Models.TradeInfo)trade).ColorMark = value;
		}

		internal static double GetTotalPostFee(object trade)
		{
			return ((Zenmetra.Models.TradeInfo)trade).TotalPostFee;
		}

		internal static object GetDataRowValue(object row, object columnName)
		{
			// The DataRow indexer returns DBNull.Value, not null, for a database null, and an
			// unknown column name throws ArgumentException. GetDataRowString below leaves the
			// conversion to MySqlHelperUtil.
			return ((System.Data.DataRow)row)[(string)columnName];
		}

		internal static object GetDataRowString(object row, object columnName)
		{
			return Zenmetra.Utility.MySqlHelperUtil.GetString((System.Data.DataRow)row, (string)columnName);
		}

		internal static void LogError(object log, object message, object exception)
		{
			((log4net.ILog)log).Error(message, (Exception)exception);
		}

		internal static void ClearValueItems(object items)
		{
			((System.Collections.ObjectModel.Collection<Zenmetra.ViewModels.ValueTextItem>)items).Clear();
		}

		internal static object FormatText(object format, object arg0, object arg1, object arg2)
		{
			// Only placeholders {0} to {2} are valid; {3} or above throws FormatException, and
			// null arguments format as empty text.
			return string.Format((string)format, arg0, arg1, arg2);
		}

		internal static int GetPrepaidDeposit(object param)
		{
			return ((Zenmetra.Models.SetParamInfo)param).PrepaidDeposit;
		}

		internal static object ResolveTradeValue(object first, object second)
		{
			// Both arguments must be strings or null before reaching JoinNonEmpty; any other type
			// throws InvalidCastException.
			return TextUtilities.TextHelper.JoinNonEmpty((string)first, (string)second);
		}

		internal static int GetTradeCountByCode(object trade, object code)
		{
			// The code is cast to string and handed to Trade.GetTradeCount, and its int result is
			// returned unchanged.
			return ((Zenmetra.BLL.Trade)trade).GetTradeCount((string)code);
		}
	}
}
