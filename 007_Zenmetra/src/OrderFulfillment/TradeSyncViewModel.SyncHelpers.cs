/*
 * Provides the helpers that trade synchronization works through. CleanItemTitle maps known item
 * titles to cleaned forms using a lookup table built once and held in StringIndexTables.
 * ShouldSkipTrade filters trades by their shop type. The static constructor does warm-up and then
 * creates the logger and the business-layer services. Most other members are one-line wrappers:
 * they cast object arguments to BackgroundWorker, TradeInfo, LoginInfo, ShopInfo, the Top API
 * Order, OrderInfo or a Dispatcher, then read a member, set a member or call one method. A wrong
 * argument type therefore fails at the cast inside the wrapper rather than at the call site.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using DevExpress.Mvvm;
using log4net;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Top.Api.Response;

namespace OrderFulfillment
{
    internal partial class TradeSyncViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Returns null for null input, and returns the input unchanged when it is not a key in the
        /// shared lookup table. Otherwise the table gives an index from 0 to 34, and the switch
        /// picks one of three kinds of result by that index. The first kind is the name passed to
        /// ReplaceText with a resource string and an empty replacement. The second is the name
        /// itself. The third is a fixed resource string that does not depend on the name. For
        /// example, a name stored under index 29 always yields resource 80854.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string CleanItemTitle(string name)
        {
            // Seeding result with the input means every path that matches no rewrite returns the
            // caller's string as it came in.
            string result = name;
            if (name == null)
            {
                return result;
            }
            // The table is built on the first call and then reused by every later call, including
            // calls from other instances, because it lives in the static
            // StringIndexTables.ItemTitleIndex.
            if (StringIndexTables.ItemTitleIndex == null)
            {
                // The capacity of 35 equals the number of entries added below, indices 0 through
                // 34.
                Dictionary<string, int> table = new Dictionary<string, int>(35);
                // Dictionary.Add throws ArgumentException if two resource IDs resolve to equal
                // strings, so the keys in this list must stay distinct. The default comparer is
                // ordinal and case-sensitive, so a title only matches when its text is exactly
                // equal.
                table.Add((string)GetResourceString(23420), 0);
                table.Add((string)GetResourceString(23430), 1);
                table.Add((string)GetResourceString(23456), 2);
                table.Add((string)GetResourceString(23466), 3);
                table.Add((string)GetResourceString(23488), 4);
                table.Add((string)GetResourceString(23498), 5);
                table.Add((string)GetResourceString(23508), 6);
                table.Add((string)GetResourceString(23518), 7);
                table.Add((string)GetResourceString(23528), 8);
                table.Add((string)GetResourceString(23538), 9);
                table.Add((string)GetResourceString(23548), 10);
                table.Add((string)GetResourceString(23558), 11);
                table.Add((string)GetResourceString(23568), 12);
                table.Add((string)GetResourceString(23578), 13);
                table.Add((string)GetResourceString(23606), 14);
                table.Add((string)GetResourceString(23616), 15);
                table.Add((string)GetResourceString(23626), 16);
                table.Add((string)GetResourceString(23636), 17);
                table.Add((string)GetResourceString(23660), 18);
                table.Add((string)GetResourceString(23670), 19);
                table.Add((string)GetResourceString(23680), 20);
                table.Add((string)GetResourceString(23476), 21);
                table.Add((string)GetResourceString(23764), 22);
                table.Add((string)GetResourceString(19584), 23);
                table.Add((string)GetResourceString(19602), 24);
                table.Add((string)GetResourceString(19638), 25);
                table.Add((string)GetResourceString(19620), 26);
                table.Add((string)GetResourceString(23440), 27);
                table.Add((string)GetResourceString(23646), 28);
                table.Add((string)GetResourceString(23708), 29);
                table.Add((string)GetResourceString(23588), 30);
                table.Add((string)GetResourceString(23690), 31);
                table.Add((string)GetResourceString(23728), 32);
                table.Add((string)GetResourceString(23746), 33);
                table.Add((string)GetResourceString(80894), 34);
                // The table is assigned only after all 35 entries are in place, so lookups on this
                // path never see a partly filled dictionary.
                StringIndexTables.ItemTitleIndex = table;
            }
            int index;
            // An exact key match is required. A title with extra text around a listed key is not
            // found and is returned as it was given.
            if (!StringIndexTables.ItemTitleIndex.TryGetValue(name, out index))
            {
                return result;
            }
            // The indices are grouped by outcome, so adding a title means adding a table entry and
            // placing its index in the right case group.
            switch (index)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                    // Indices 0 to 22 share one rewrite: ReplaceText is given the name, resource
                    // 80902 and an empty string.
                    result = (string)App.Orders.TradeFieldAccessors.ReplaceText(name, GetResourceString(80902), "");
                    break;
                case 23:
                case 24:
                case 25:
                case 26:
                    // Indices 23 to 26 keep the title as-is. Listing them still makes the
                    // exact-match lookup succeed, so they are handled explicitly rather than by
                    // the fall-through return.
                    result = name;
                    break;
                case 27:
                case 28:
                    // Indices 27 and 28 use the same rewrite pattern as the first group, but with
                    // resource 80908 instead of 80902.
                    result = (string)App.Orders.TradeFieldAccessors.ReplaceText(name, GetResourceString(80908), "");
                    break;
                case 29:
                    // Indices 29, 30 and 31 each replace the whole title with one fixed resource
                    // string, discarding the input text.
                    result = (string)GetResourceString(80854);
                    break;
                case 30:
                    result = (string)GetResourceString(80862);
                    break;
                case 31:
                    result = (string)GetResourceString(80870);
                    break;
                case 32:
                case 33:
                    // Indices 32 and 33 pass resource 80918 to ReplaceText with an empty
                    // replacement.
                    result = (string)App.Orders.TradeFieldAccessors.ReplaceText(name, GetResourceString(80918), "");
                    break;
                case 34:
                    // Index 34 returns the title unchanged, like indices 23 to 26.
                    result = name;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns true only when the trade's shop type fails to match resource 92730 under
        /// StringEquals and does match resource 130740. The argument must be a TradeInfo, because
        /// GetShopType casts it on each of its two calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ShouldSkipTrade(object trade)
        {
            return !TradeManagement.TradeListViewModel.StringEquals(GetShopType(trade), GetResourceString(92730)) && TradeManagement.TradeListViewModel.StringEquals(GetShopType(trade), GetResourceString(130740));
        }

        /// <summary>
        /// The runtime runs this once, before the first use of any static member of the class.
        /// Warm-up comes first, so the logger and service objects below are created only after
        /// InitializeServices has returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static TradeSyncViewModel()
        {
            InitializeServices();
            // The logger is requested for the type returned by GetDeclaringType when given the
            // current method's info, which ties its name to a type rather than to an instance.
            logger = App.Dashboard.MainWindowViewModel.GetLogger(AppState.ShopSyncService.GetDeclaringType(App.Dashboard.MainWindowViewModel.GetCurrentMethodInfo()));
            orderService = new Zenmetra.BLL.Order();
            // updateTradeService and deleteTradeService are two separate Trade instances, not one shared object.
            updateTradeService = new Zenmetra.BLL.Trade();
            // The order, delivery-company and trade services created here are static, so every
            // instance of this view model shares them.
            dlyCorpManager = new Zenmetra.BLL.DlyCorp();
            deleteTradeService = new Zenmetra.BLL.Trade();
        }

        /// <summary>
        /// Always returns true. No input or state affects the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsFeatureEnabled()
        {
            return true;
        }

        /// <summary>
        /// Always returns false. It is the constant counterpart of IsFeatureEnabled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsFeatureDisabled()
        {
            return false;
        }

        /// <summary>
        /// Every resource-backed string in this class goes through here. The result is typed
        /// object, so callers cast it to string before use, as CleanItemTitle does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResourceString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// The target must derive from the DevExpress BindableBase. The property name is cast to
        /// string and raised as a PropertyChanged notification, so bound views re-read that
        /// property.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RaisePropertyChangedByName(object target, object propertyName)
        {
            ((BindableBase)target).RaisePropertyChanged((string)propertyName);
        }

        /// <summary>
        /// Called first by the static constructor, so Warmup runs before the logger or any service
        /// is created.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeServices()
        {
            Startup.Initializer.Warmup();
        }

        /// <summary>
        /// Returns the current main-window view model through MainWindow.GetCurrentViewModel.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMainWindow()
        {
            return Zenmetra.MainWindow.GetCurrentViewModel();
        }

        /// <summary>
        /// BackgroundWorker.ReportProgress throws InvalidOperationException unless this has been
        /// set to true. Set it before the worker starts reporting progress.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetWorkerReportsProgress(object worker, bool value)
        {
            ((BackgroundWorker)worker).WorkerReportsProgress = value;
        }

        /// <summary>
        /// Only enables cancellation on the worker. The DoWork handler still has to check
        /// CancellationPending for a cancel to take effect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetWorkerSupportsCancellation(object worker, bool value)
        {
            ((BackgroundWorker)worker).WorkerSupportsCancellation = value;
        }

        /// <summary>
        /// Uses +=, so calling this twice with the same handler subscribes it twice, and the work
        /// then runs twice for each start.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddDoWorkHandler(object worker, object handler)
        {
            ((BackgroundWorker)worker).DoWork += ((DoWorkEventHandler)handler);
        }

        /// <summary>
        /// ProgressChanged handlers of a BackgroundWorker run on the synchronization context
        /// captured when RunWorkerAsync was called, which for a WPF UI-thread start is the
        /// dispatcher thread.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddProgressChangedHandler(object worker, object handler)
        {
            ((BackgroundWorker)worker).ProgressChanged += ((ProgressChangedEventHandler)handler);
        }

        /// <summary>
        /// The completed handler receives any exception thrown in DoWork through
        /// RunWorkerCompletedEventArgs.Error, rather than having it propagate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddRunWorkerCompletedHandler(object worker, object handler)
        {
            ((BackgroundWorker)worker).RunWorkerCompleted += ((RunWorkerCompletedEventHandler)handler);
        }

        /// <summary>
        /// Reads the percentage that was passed to ReportProgress, normally in the range 0 to 100.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetProgressPercentage(object args)
        {
            return ((ProgressChangedEventArgs)args).ProgressPercentage;
        }

        /// <summary>
        /// The shop type of a TradeInfo, returned as object. ShouldSkipTrade compares it against
        /// resource strings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetShopType(object trade)
        {
            return ((TradeInfo)trade).ShopType;
        }

        /// <summary>
        /// Together with the shop type, this identifier is what GetLoginInfo uses to find the login
        /// for a trade.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeShopIdent(object trade)
        {
            return ((TradeInfo)trade).ShopIdent;
        }

        /// <summary>
        /// Despite its name, this returns whatever ShopLoader.LoadShopCollection produces. It loads
        /// on each call and caches nothing here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentAccount()
        {
            return LoginSupport.ShopLoader.LoadShopCollection();
        }

        /// <summary>
        /// The first argument must be a LoginInfoCollection. The shop type and identifier are cast
        /// to string and passed to its Get method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLoginInfo(object logins, object shopType, object shopIdent)
        {
            return ((LoginInfoCollection)logins).Get((string)shopType, (string)shopIdent);
        }

        /// <summary>
        /// Reads ShopInfo.IsTaoBao. The argument must be a ShopInfo, not a TradeInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsTaobaoShop(object shop)
        {
            return ((ShopInfo)shop).IsTaoBao;
        }

        /// <summary>
        /// Reads LoginInfo.IsOnline for a login obtained, for example, through GetLoginInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsLoginOnline(object login)
        {
            return ((LoginInfo)login).IsOnline;
        }

        /// <summary>
        /// The owner must be a WPF DispatcherObject. The returned dispatcher is the one that
        /// BeginInvokeOnDispatcher needs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDispatcher(object owner)
        {
            return ((System.Windows.Threading.DispatcherObject)owner).Dispatcher;
        }

        /// <summary>
        /// BeginInvoke queues the delegate and returns at once with a DispatcherOperation. The args
        /// value must be an object array whose items match the delegate's parameters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object BeginInvokeOnDispatcher(object dispatcher, object method, object args)
        {
            return ((System.Windows.Threading.Dispatcher)dispatcher).BeginInvoke((System.Delegate)method, (object[])args);
        }

        /// <summary>
        /// The per-shop order-taker filter flag. The prefix, suffix and filter-word getters below
        /// read the related settings from the same ShopInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool GetFilterOrderTaker(object shop)
        {
            return ((ShopInfo)shop).FilterOrderTaker;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderTakerPrefix(object shop)
        {
            return ((ShopInfo)shop).OrderTakerPrefix;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderTakerSuffix(object shop)
        {
            return ((ShopInfo)shop).OrderTakerSuffix;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFilterWords(object shop)
        {
            return ((ShopInfo)shop).FilterWords;
        }

        /// <summary>
        /// Uses string.Split with a char array. A null or empty separator array splits on white
        /// space, and empty entries are kept. For example, "a,,b" split on ',' gives three parts:
        /// "a", "" and "b".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object SplitByChars(object text, object separators)
        {
            return ((string)text).Split((char[])separators);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetToken(object login)
        {
            return ((LoginInfo)login).Token;
        }

        /// <summary>
        /// The trade number is a string on TradeInfo. ParseLong converts it when a numeric ID is
        /// needed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeNo(object trade)
        {
            return ((TradeInfo)trade).TradeNo;
        }

        /// <summary>
        /// long.Parse throws ArgumentNullException for null, FormatException for non-numeric text
        /// and OverflowException beyond the Int64 range. It uses the current culture.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long ParseLong(object text)
        {
            return long.Parse((string)text);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCreateTimeText(object trade)
        {
            return ((TradeInfo)trade).CreateTimeText;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSubTaobaoUserNick(object login)
        {
            return ((LoginInfo)login).SubTaobaoUserNick;
        }

        /// <summary>
        /// The result flag of the generic API wrapper. When it is false, GetTradeFullInfoMessage
        /// returns the message carried with it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsApiResultSuccessful(object apiResult)
        {
            return ((ApiResult<TradeFullinfoGetResponse>)apiResult).result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowMessageBox(object message, object caption)
        {
            return Dialogs.MessageBoxHelper.ShowCaptionMessage(message, caption);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeFullInfoMessage(object apiResult)
        {
            return ((ApiResult<TradeFullinfoGetResponse>)apiResult).msg;
        }

        /// <summary>
        /// The format string is cast to string and arg is its single placeholder value, for example
        /// "{0}" with a trade number.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LogErrorFormat(object log, object format, object arg)
        {
            ((ILog)log).ErrorFormat((string)format, arg);
        }

        /// <summary>
        /// Takes a TradeFullinfoGetResponse, not the ApiResult wrapper, and returns its Trade.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeDetail(object response)
        {
            return ((TradeFullinfoGetResponse)response).Trade;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSessionKey(object login)
        {
            return ((LoginInfo)login).SessionKey;
        }

        /// <summary>
        /// Despite its name, this returns the result of ReceiverDataDecryptor.DecryptTradeReceiver
        /// for the given trade and login. It reads no property itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReadProperty(object trade, object login)
        {
            return TradeDecryption.ReceiverDataDecryptor.DecryptTradeReceiver(trade, login);
        }

        /// <summary>
        /// The first argument must be a Zenmetra.BLL.Trade instance, such as the shared
        /// updateTradeService.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void UpdateTrade(object tradeManager, object trade)
        {
            ((Zenmetra.BLL.Trade)tradeManager).Update((TradeInfo)trade);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderTitle(object order)
        {
            return ((Top.Api.Domain.Order)order).Title;
        }

        /// <summary>
        /// The local integer trade key. SetOrderTradeId stores it on each OrderInfo so the orders
        /// link back to their trade.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetTradeId(object trade)
        {
            return ((TradeInfo)trade).TradeId;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void UpdateOrder(object orderManager, object order)
        {
            ((Zenmetra.BLL.Order)orderManager).Update((OrderInfo)order);
        }

        /// <summary>
        /// Thread.Sleep blocks the calling thread. On the UI thread it freezes the window for the
        /// full duration.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SleepMilliseconds(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTaskFactory()
        {
            return System.Threading.Tasks.Task.Factory;
        }

        /// <summary>
        /// StartNew schedules the action on the factory's default scheduler, the thread pool when
        /// given Task.Factory, and returns the started Task.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object StartTask(object factory, object action)
        {
            return ((System.Threading.Tasks.TaskFactory)factory).StartNew((Action)action);
        }

        /// <summary>
        /// string.Concat with object arguments treats null as an empty string and uses ToString on
        /// other values, so ("a", null) gives "a".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat(first, second);
        }

        /// <summary>
        /// Logs at error level. A non-string message is rendered by log4net itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LogError(object log, object message)
        {
            ((ILog)log).Error(message);
        }

        /// <summary>
        /// This throws unless SetWorkerReportsProgress has enabled reporting on the same worker.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ReportWorkerProgress(object worker, int percentProgress)
        {
            ((BackgroundWorker)worker).ReportProgress(percentProgress);
        }

        /// <summary>
        /// The argument must be a List of TradeInfo. This count is the natural base for a progress
        /// percentage, for example 3 of 12 done gives 25.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetTradeCount(object trades)
        {
            return ((List<TradeInfo>)trades).Count;
        }

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException if the worker is already busy. Handlers
        /// and flags should be set before this call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RunWorker(object worker)
        {
            ((BackgroundWorker)worker).RunWorkerAsync();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderTradeId(object order, int tradeId)
        {
            ((OrderInfo)order).TradeId = tradeId;
        }

        /// <summary>
        /// OriginalName and ItemName are set by separate wrappers, so one can hold the raw API
        /// title while the other holds a form such as CleanItemTitle's result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOriginalName(object order, object value)
        {
            ((OrderInfo)order).OriginalName = (string)value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetItemName(object order, object value)
        {
            ((OrderInfo)order).ItemName = (string)value;
        }

        /// <summary>
        /// The Top API returns price as text. ParseDouble converts it before SetDealPrice stores
        /// it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPrice(object order)
        {
            return ((Top.Api.Domain.Order)order).Price;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyString(object value)
        {
            return string.IsNullOrEmpty((string)value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static double ParseDouble(object value)
        {
            return Convert.ToDouble((string)value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDealPrice(object order, double value)
        {
            ((OrderInfo)order).DealPrice = value;
        }

        /// <summary>
        /// Num is a long while SetDealCount takes an int, so the caller must narrow the value
        /// between the two calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetNum(object order)
        {
            return ((Top.Api.Domain.Order)order).Num;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDealCount(object order, int value)
        {
            ((OrderInfo)order).DealCount = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOuterSkuId(object order)
        {
            return ((Top.Api.Domain.Order)order).OuterSkuId;
        }

        /// <summary>
        /// String equality here is ordinal and case-sensitive. Two nulls compare equal, and null
        /// against "" does not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AreStringsEqual(object first, object second)
        {
            return (string)first == (string)second;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOuterIid(object order)
        {
            return ((Top.Api.Domain.Order)order).OuterIid;
        }

        /// <summary>
        /// StockCode has both a setter and a getter here, so a value set from the API fields can be
        /// read back on the same OrderInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetStockCode(object order, object value)
        {
            ((OrderInfo)order).StockCode = (string)value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetStockCode(object order)
        {
            return ((OrderInfo)order).StockCode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetSellCode(object order, object value)
        {
            ((OrderInfo)order).SellCode = (string)value;
        }

        /// <summary>
        /// The SKU property text from the API. SetStockAttr stores a string like this on the
        /// OrderInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSkuPropertiesName(object order)
        {
            return ((Top.Api.Domain.Order)order).SkuPropertiesName;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetStockAttr(object order, object value)
        {
            ((OrderInfo)order).StockAttr = (string)value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetItemMealName(object order)
        {
            return ((Top.Api.Domain.Order)order).ItemMealName;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetItemMeal(object order, object value)
        {
            ((OrderInfo)order).ItemMeal = (string)value;
        }

        /// <summary>
        /// The order status returned by the API. SetStatus copies a string value onto the local
        /// OrderInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetStatus(object order)
        {
            return ((Top.Api.Domain.Order)order).Status;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetStatus(object order, object value)
        {
            ((OrderInfo)order).Status = (string)value;
        }

        /// <summary>
        /// NumIid is a long, but SetItemCode takes a string, so the caller converts between the
        /// two.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetNumIid(object order)
        {
            return ((Top.Api.Domain.Order)order).NumIid;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetItemCode(object order, object value)
        {
            ((OrderInfo)order).ItemCode = (string)value;
        }

        /// <summary>
        /// Oid is numeric, while OrderNo on OrderInfo is a string, so a conversion is needed
        /// between GetOid and SetOrderNo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetOid(object order)
        {
            return ((Top.Api.Domain.Order)order).Oid;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderNo(object order, object value)
        {
            ((OrderInfo)order).OrderNo = (string)value;
        }

        /// <summary>
        /// The API's refund status. SetRefundState stores a string value on the OrderInfo,
        /// completing the set of API-to-local field copies.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRefundStatus(object order)
        {
            return ((Top.Api.Domain.Order)order).RefundStatus;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetRefundState(object order, object value)
        {
            ((OrderInfo)order).RefundState = (string)value;
        }
    }
}
