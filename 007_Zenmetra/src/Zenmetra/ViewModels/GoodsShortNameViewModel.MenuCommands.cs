/*
 * Handles the goods grid's context-menu delete, checks the memo filter before starting a
 * background short-name update, and provides a set of internal static helpers. The menu command
 * leads to DeleteSelectedGoods. The memo filter leads to UpdateGoodsWithConfirmation, which hands
 * the work to a task. Both flows read the checked rows of GcFilter through GetSelectedGoods, and
 * deletion also removes rows from GcFilterList. Each static helper casts its object arguments to a
 * concrete type and forwards them to one framework, library or application call. An argument of
 * the wrong type throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public partial class GoodsShortNameViewModel : ZenmetraViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static GoodsShortNameViewModel()
        {
            // Runs once, before the type is first used, and sets the class-wide logger that the
            // catch blocks below write to. The logger is built from the declaring type of the
            // current method, which is obtained through helper calls.
            logger = (ILog)DeliveryBillSettingViewModel.CreateLogger(Services.YouZan.YZApi.GetDeclaringType(PrintDlyAndInvoiceViewModelV2.GetCurrentMethodBase()));
        }

        ///<summary>
        ///Grid右键菜单事件。
        /// 提供“删除商品产品编码、商品款色编码”的功能。
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MenuItemClickCommandExecute(GridViewMenuId id)
        {
            GridViewMenuId a = id;

            // Only DeleteProduct is handled; any other menu id falls through and does nothing.
            if (a == GridViewMenuId.DeleteProduct)
            {
                DeleteSelectedGoods();
            }
        }

        ///<summary>
        ///删除选中的商品产品编码、商品款色编码
        /// [无参数]
        /// [无返回值]
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteSelectedGoods()
        {
            try
            {
                List<GoodsInfo> goodslist = GetSelectedGoods();
                // An empty selection stops here with an information message, so the confirmation
                // dialog and the business-layer call are never reached.
                if (goodslist.Count <= 0)
                {
                    ShowMessage("没有需要删除的商品.", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                MessageBoxResult result = ShowMessage("确定要删除已选择的商品.", "询问", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                // The Count check repeats the guard above, so only the OK button matters here;
                // Cancel leaves the data untouched.
                if (result == MessageBoxResult.OK && goodslist.Count > 0)
                {
                    Goods goodsbll = new Goods();
                    // Rows are deleted through the business layer first and only then removed from
                    // GcFilterList. If Delete throws, the list keeps every row and the exception
                    // is only logged, with no message to the user.
                    goodsbll.Delete(goodslist);
                    foreach (GoodsInfo p in goodslist)
                    {
                        GcFilterList.Remove(p);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged but not shown to the user, unlike FilterGoodsByMemo,
                // which does both.
                logger.Error("异常：" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<GoodsInfo> GetSelectedGoods()
        {
            // Copies the checked rows of GcFilter into a new list, so DeleteSelectedGoods can
            // change GcFilterList while it loops over this result.
            return new List<GoodsInfo>(GridControlExtensions.Ext_GetSelectedChecked<GoodsInfo>(GcFilter, false));
        }

        ///<summary>
        ///商品平台数据筛选（备注）。
        /// [无参数]
        /// [无返回值]
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FilterGoodsByMemo()
        {
            // Trimming before the check means a memo of only spaces counts as empty. This line
            // sits outside the try block.
            MenoFiltertext = MenoFiltertext.Trim();
            try
            {
                // The shop filter is saved before the memo is checked, so it is saved even when
                // the empty-memo message is shown.
                SaveShopFilter();
                if (MenoFiltertext == string.Empty)
                {
                    ShowMessage("备注不允许为空", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    //同步修改本地数据
                    UpdateGoodsWithConfirmation();
                }
            }
            catch (Exception ex)
            {
                // Any exception from saving or updating is both shown in an error box and logged.
                ShowMessage(ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                logger.Error("异常：" + ex.ToString());
            }
        }

        ///<summary>
        ///同步修改本地数据。
        /// [无参数]
        /// [无返回值]
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateGoodsWithConfirmation()
        {
            List<GoodsInfo> goodslist = GetSelectedGoods();
            if (goodslist.Count <= 0)
            {
                ShowMessage("没有需要操作的商品.", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The checkbox gives the default for whether orders are updated too; the prompt below
            // can only turn it on or abort.
            bool isUpdateTrade = ChkSynchUpdateOrderIsChecked;
            // Only selections of 20 or fewer rows get the Yes/No/Cancel question. For example,
            // with 15 rows, Yes forces true, No keeps the checkbox value and Cancel returns. With
            // 25 rows there is no prompt and the checkbox value is used as it is.
            if (goodslist.Count <= 20)
            {
                MessageBoxResult result = ShowMessage("是否]}同添加的订单数据 ?", "提示", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    isUpdateTrade = true;
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            var context = new GoodsUpdateContext { GoodsListState = new GoodsListState { goodslist = goodslist, ViewModel = this }, isUpdateTrade = isUpdateTrade };
            // The update runs on the thread pool and is not awaited, so this method returns at
            // once, and any exception inside RunShortNameUpdate is not caught by
            // FilterGoodsByMemo.
            Task.Factory.StartNew(context.RunShortNameUpdate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComposeFilteredMemo()
        {
            // Recomputes MemoFiltered from the current memo text and MemoFiltering through
            // ForwardToHelper.
            MemoFiltered = ForwardToHelper(MenoFiltertext, MemoFiltering);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsEligibleItem(object item)
        {
            // True when the shop passes any of the three platform checks and IsCustomizeShop is
            // false for it.
            return (global::App.Dashboard.MainWindowViewModel.IsTaoBaoShop(item) || WaybillQuery.WaybillQueryViewModel.IsJdShop(item) || IsPddShop(item)) && !IsCustomizeShop(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WaitForSaveTasks(Task[] tasks)
        {
            // Blocks the calling thread for one second, then looks only at tasks[0]; an empty
            // array throws IndexOutOfRangeException.
            Thread.Sleep(1000);
            if (IsTaskCompleted(tasks[0]))
            {
                SaveState = string.Format("离线数据读取... {0}秒", GetShopName(CurrentLoginInfo));
            }
        }

        internal static bool IsStringNotEqual(object first, object second)
        {
            // Casting both operands to string makes != compare the text, not the references; a
            // null and an empty string count as different.
            return (string)first != (string)second;
        }

        internal static void NotifyPropertyChanged(object viewModel, object propertyName)
        {
            ((GoodsShortNameViewModel)viewModel).RaisePropertyChanged((string)propertyName);
        }

        internal static void SetViewTitle(object viewModel, object title)
        {
            ((ZenmetraViewModel)viewModel).Title = (string)title;
        }

        internal static object GetCurrentUserInfo()
        {
            return global::LoginSupport.ShopLoader.LoadShopCollection();
        }

        internal static object GetConfigFilePath()
        {
            return SysConfig.FXConfigFile;
        }

        internal static int GetConfigInt(object section, object key, object file, int defaultValue)
        {
            return IniAccess.GetInt((string)section, (string)key, (string)file, defaultValue);
        }

        internal static void RunStartupTask()
        {
            global::VersionNotices.VersionTipLauncher.ShowVersionTip();
        }

        internal static MessageBoxResult ShowMessage(object text, object caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            // Returns the button the user clicked, which the callers above compare against OK, Yes
            // or Cancel.
            return global::Dialogs.MessageBoxHelper.ShowMessage(text, caption, buttons, icon);
        }

        internal static object FormatString(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        internal static int GetShopId(object shop)
        {
            // Casting a null shop throws NullReferenceException on the property access, not
            // InvalidCastException.
            return ((ShopInfo)shop).ShopId;
        }

        internal static int GetGoodsCount(object list)
        {
            return ((List<GoodsInfo>)list).Count;
        }

        internal static object GetShopType(object shop)
        {
            return ((ShopInfo)shop).ShopType;
        }

        internal static SellerType ConvertToSellerType(object shopType)
        {
            return Zenmetra.Converters.ConvertSellerType.ConvertShopTypeToSellerType((string)shopType);
        }

        internal static object GetShopIdent(object shop)
        {
            return ((ShopInfo)shop).ShopIdent;
        }

        internal static object SerializeToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        internal static object ZipString(object text)
        {
            return UtilHelper.StringZip((string)text);
        }

        internal static object CallSellerService(SellerType sellerType, object first, object second, long id, object data)
        {
            // Forwards all five arguments unchanged to ApiClient.SubmitTransfer and returns its
            // result as object.
            return global::RemoteApi.ApiClient.SubmitTransfer(sellerType, first, second, id, data);
        }

        internal static bool IsApiError(object result)
        {
            // Expects the result of one of the remote calls to be an ApiResult; callers read
            // ErrMsg only when this is true.
            return ((ApiResult)result).IsError;
        }

        internal static object GetApiErrorMessage(object result)
        {
            return ((ApiResult)result).ErrMsg;
        }

        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        internal static void LogError(object log, object message)
        {
            ((ILog)log).Error(message);
        }

        internal static object GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }

        internal static int GetCollectionCount(object collection)
        {
            // Works for any Collection<GoodsInfo>, including an ObservableCollection<GoodsInfo>,
            // because that type derives from it.
            return ((System.Collections.ObjectModel.Collection<GoodsInfo>)collection).Count;
        }

        internal static object InvokeSellerQuery(SellerType sellerType, object first, long id, object data)
        {
            // Takes one string-like argument fewer than CallSellerService and forwards to
            // SendSellerRequest instead of SubmitTransfer.
            return global::RemoteApi.ApiClient.SendSellerRequest(sellerType, first, id, data);
        }

        internal static object UnzipString(object text)
        {
            return UtilHelper.StringUnZip((string)text);
        }

        internal static bool IsNullOrEmptyString(object text)
        {
            // True for both null and an empty string.
            return string.IsNullOrEmpty((string)text);
        }

        internal static int GetShortItemCount(object list)
        {
            return ((List<SingleItemShort>)list).Count;
        }

        internal static DateTime GetUpdateTime(object itemShorts)
        {
            return ((ItemShorts)itemShorts).UpdateTime;
        }

        internal static object GetTaskFactory()
        {
            return Task.Factory;
        }

        internal static object StartTask(object factory, object action)
        {
            // Returns the started Task without waiting, so the caller decides whether to observe
            // it.
            return ((TaskFactory)factory).StartNew((Action)action);
        }

        internal static int GetAbsoluteValue(int value)
        {
            // Math.Abs throws OverflowException for int.MinValue, because its positive value does
            // not fit in an int.
            return Math.Abs(value);
        }

        internal static DateTime GetCurrentTime()
        {
            // Local time, not UTC.
            return DateTime.Now;
        }

        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        internal static object GetExportViewModel(object view)
        {
            // The view must be a GoodsExport; its view model is returned as object for
            // GetExportType.
            return ((Zenmetra.Views.GoodsExport)view).ViewModel;
        }

        internal static ExportShopType GetExportType(object viewModel)
        {
            return ((GoodsExportViewModel)viewModel).ExportType;
        }

        internal static object FormatStringWithArgs(object format, object first, object second)
        {
            return string.Format((string)format, first, second);
        }

        internal static void SetFileDialogFilter(object dialog, object filter)
        {
            ((FileDialog)dialog).Filter = (string)filter;
        }

        internal static void SetFileDialogFilterIndex(object dialog, int index)
        {
            ((FileDialog)dialog).FilterIndex = index;
        }

        internal static void SetRestoreDirectory(object dialog, bool restore)
        {
            ((FileDialog)dialog).RestoreDirectory = restore;
        }

        internal static void SetFileDialogFileName(object dialog, object fileName)
        {
            ((FileDialog)dialog).FileName = (string)fileName;
        }

        internal static object GetFileDialogFileName(object dialog)
        {
            return ((FileDialog)dialog).FileName;
        }

        internal static bool StringContains(object text, object value)
        {
            return ((string)text).Contains((string)value);
        }

        internal static MessageBoxResult ShowSimpleMessage(object text)
        {
            // The one-argument MessageBox.Show shows only an OK button, so the result is OK
            // whenever the box is closed normally.
            return MessageBox.Show((string)text);
        }

        internal static MessageBoxResult ShowMessageWithOptions(object text, object caption)
        {
            return global::Dialogs.MessageBoxHelper.ShowCaptionMessage(text, caption);
        }

        internal static object GetUtf8Encoding()
        {
            return System.Text.Encoding.UTF8;
        }

        internal static object GetBaseStream(object reader)
        {
            return ((StreamReader)reader).BaseStream;
        }

        internal static long SeekStream(object stream, long offset, SeekOrigin origin)
        {
            // Returns the new position of the underlying stream; the StreamReader's own buffer is
            // not touched by this call.
            return ((Stream)stream).Seek(offset, origin);
        }

        internal static object ReadLine(object reader)
        {
            // Returns null at the end of the stream, so the caller's loop can stop on that.
            return ((TextReader)reader).ReadLine();
        }

        internal static object SplitString(object text, object separators)
        {
            // Passing a null separator array makes Split break on white-space characters.
            return ((string)text).Split((char[])separators);
        }

        internal static void SleepThread(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// These setters copy shop and code fields onto one GoodsInfo, for example while building
        /// items from imported lines.
        /// </summary>
        internal static void SetShopId(object goods, int shopId)
        {
            ((GoodsInfo)goods).ShopId = shopId;
        }

        internal static void SetGoodsShopIdent(object goods, object shopIdent)
        {
            ((GoodsInfo)goods).ShopIdent = (string)shopIdent;
        }

        internal static void SetItemCode(object goods, object itemCode)
        {
            ((GoodsInfo)goods).ItemCode = (string)itemCode;
        }

        internal static void SetSellCode(object goods, object sellCode)
        {
            ((GoodsInfo)goods).SellCode = (string)sellCode;
        }

        internal static void SetStockCode(object goods, object stockCode)
        {
            ((GoodsInfo)goods).StockCode = (string)stockCode;
        }

        internal static void SetOriginalName(object goods, object originalName)
        {
            ((GoodsInfo)goods).OriginalName = (string)originalName;
        }
    }
}
