using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using NPOI.HSSF.UserModel;
using Zenmetra.Models;
using Zenmetra.ViewModels.Models;

namespace Zenmetra.ViewModels
{
    // The closure fields and one-line wrappers that the other pieces of this class use.
    partial class CustomTradeImportViewModel
    {
        private sealed partial class TemplateImportContext
        {
            public List<ComBoxEditData> cols;
            public string templateName;
            public string from;
            public int titleRowIndex;
            public string sheetName;
            public bool isCsv;
            public CustomTradeImportViewModel Owner;

            private sealed partial class TradeNoCapture
            {
                public string tradeNo;
            }
        }

        internal static MessageBoxResult ShowMessageBox(object text, object caption, MessageBoxButton button, MessageBoxImage image) => MessageBox.Show((string)text, (string)caption, button, image);
        internal static void InvokeHandler(object key, object value) => ConfigAccess.AppConfigHelper.SaveConfig((string)key, (string)value);

        internal static object BoxValue(int id) => Resources2.ResourceLookup.GetString2(id);
        internal static object LoadMainWindowData() => ShopLogin.LoginFlow.GetMainWindow();
        internal static MessageBoxResult ShowMessageBoxWithOwner(object owner, object text, object caption, MessageBoxButton button, MessageBoxImage image) => MessageBox.Show((Window)owner, (string)text, (string)caption, button, image);
        internal static object FormatWithArgs(object format, object[] args) => string.Format((string)format, args);
        internal static object FormatStringWithArray(object format, object[] args) => global::StringOperations.TextHelpers.FormatStringWithArray(format, args);
        internal static object FormatStringWithArg(object format, object arg) => global::StringOperations.TextHelpers.FormatStringWithArg(format, arg);
        internal static object FormatStringWithTwoArgs(object format, object c, object d) => global::StringOperations.TextHelpers.FormatStringWithTwoArgs(format, c, d);
        internal static object FormatStringWithThreeArgs(object format, object c, object d, object e) => string.Format((string)format, c, d, e);
        internal static object FormatThreeArgs(object format, object c, object d) => string.Format((string)format, c, d);
        internal static object FormatFourArgs(object format, object c, object d, object e) => string.Format((string)format, c, d, e);
        internal static object ConcatStrings(params string[] values) => string.Concat(values);
        internal static object SubstringAt(object text, int startIndex, int length) => ((string)text).Substring(startIndex, length);
        internal static object TrimChars(object text, char[] chars) => ((string)text).Trim(chars);
        internal static object ToLowerString(object text) => ((string)text).ToLower();
        internal static bool StringEqualsValue(object c, object d) => ((string)c).Equals((string)d);
        internal static bool NotEqualStrings(object c, object d) => (string)c != (string)d;
        internal static object GetValueWithFlag(object text, int length, bool flag) => StringOperations.TextHelpers.TruncateText(text, length, flag);
        internal static object InvokeHelperWithFlag(object text, int length, bool flag) => StringOperations.TextHelpers.TruncateText(text, length, flag);
        internal static object ComputeMd5Hash(object text) => global::StringOperations.TextHelpers.ComputeMd5Hash(text);
        internal static object GetMd5Hash(object text) => Zenmetra.Utility.Security.GetMD5String((string)text);
        internal static double ConvertStringToDouble(object text) => Convert.ToDouble((string)text);
        internal static int ConvertStringToInt(object text) => Convert.ToInt32((string)text);
        internal static DateTime ConvertStringToDateTime(object text) => Convert.ToDateTime((string)text);
        internal static int ParseInt32(object text) => global::StringOperations.TextHelpers.ParseInt32(text);
        internal static object ReplaceByRegex(object regex, object input, object replacement) => global::StringOperations.TextHelpers.ReplaceByRegex(regex, input, replacement);
        internal static object MatchRegex(object input, object pattern) => Regex.Match((string)input, (string)pattern);
        internal static object MatchRegexWithOptions(object input, object pattern, RegexOptions options) => Regex.Match((string)input, (string)pattern, options);
        internal static object ReadLineFromReader(object reader) => ((StreamReader)reader).ReadLine();
        internal static object ReadLineText(object reader) => ((StreamReader)reader).ReadLine();
        internal static Stream GetReaderBaseStream(object reader) => ((StreamReader)reader).BaseStream;
        internal static void CloseReader(object reader) => ((StreamReader)reader).Close();
        internal static object GetWorkbookSheet(object workbook, int index) => ((HSSFWorkbook)workbook).GetSheetAt(index);
        internal static int GetSheetIndexByName(object workbook, object name) => ((HSSFWorkbook)workbook).GetSheetIndex((string)name);
        internal static object EnumerateSheetRows(object sheet) => ((HSSFSheet)sheet).GetRowEnumerator();
        internal static int GetRowNumber(object row) => ((HSSFRow)row).RowNum;
        internal static short GetLastCellNum(object row) => ((HSSFRow)row).LastCellNum;
        internal static object GetCellObject(object row, int index) => Convert.ToString(((HSSFRow)row).GetCell(index));
        internal static double GetPriceValue(object row, int index) => ((HSSFRow)row).GetCell(index).NumericCellValue;
        internal static int GetIntValue(object row, int index) => (int)((HSSFRow)row).GetCell(index).NumericCellValue;
        internal static DateTime GetDateValue(object row, int index) => (DateTime)((HSSFRow)row).GetCell(index).DateCellValue;
        internal static object GetColumnName(object col) => ((ComBoxEditData)col).ColName;
        internal static object GetComboSelectItem(object col) => ((ComBoxEditData)col).ComBoxSelectItem;
        internal static object GetImportModelGoodsName(object item) => ((ImportModel)item).GoodsName;
        internal static int GetSetCount(object set) => ((HashSet<string>)set).Count;
        internal static int GetTradeInfoCount(object list) => ((ICollection)list).Count;
        internal static string GetItemName(object c) => ((OrderInfo)c).ItemName;
        internal static string GetOrderItemName(object c) => ((OrderInfo)c).ItemName;
        internal static int GetDealCount(object c) => ((OrderInfo)c).DealCount;
        internal static int GetOrderDealCount(object c) => ((OrderInfo)c).DealCount;
        internal static void SetTradeDiscountFee(object c, double d) => ((TradeInfo)c).DiscountFee = d;
        internal static void SetTradePayFeeTotal(object c, double d) => ((TradeInfo)c).PayFeeTotal = d;
        internal static void SetTradeGoodsTitle(object c, object d) => ((TradeInfo)c).GoodsTitle = (string)d;
        internal static void SetTradeReceiverZip(object c, object d) => ((TradeInfo)c).ReceiverZip = (string)d;
        internal static void SetTradeGoodsAmount(object c, int d) => ((TradeInfo)c).GoodsAmount = d;
        internal static void SetCodId(object c, object d) => ((TradeInfo)c).CodId = (string)d;
        internal static void SetStateDesc(object c, object d) => ((TradeInfo)c).StateDesc = (string)d;
    }
}
