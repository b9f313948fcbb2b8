/*
 * Holds the static setup of the main dashboard view model and a long set of small static
 * accessors. The static constructor runs once, before the type is first used. It calls
 * InitializeSession first, then creates the logger and the business services. It loads the login
 * list, queues the logins that pass IsLoginMatch into PendingLogins, and reads backupTarget from
 * the registry. Most accessors take their arguments as object, cast them to one concrete type and
 * forward a single property read, property write or library call, so passing the wrong type throws
 * InvalidCastException at the cast.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using System.Xml.Serialization;
using Microsoft.CSharp.RuntimeBinder;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using Newtonsoft.Json;
using log4net;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Converters;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace App.Dashboard
{
    internal partial class MainWindowViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Cached predicate that picks which loaded logins go into PendingLogins; the static
        /// constructor assigns it from IsLoginMatch.
        /// </summary>
        private static Func<LoginInfo, bool> advanceLoginFilter;
        /// <summary>
        /// Runs once per application domain, before any static member is used or any instance is
        /// made, so every service field assigned here exists before instance code runs. An
        /// exception thrown here surfaces as TypeInitializationException and leaves the type
        /// unusable.
        /// </summary>
        static MainWindowViewModel()
        {
            // Runs before everything else in the constructor, so the warmup call has finished
            // before the logger and the services are created.
            InitializeSession();
            Logger = (global::log4net.ILog)GetLogger(GetDeclaringType(GetCurrentMethodInfo()));
            tradeService = new Trade();
            orderService = new Order();
            NoticeService = new Zenmetra.BLL.Notice();
            hisMemberService = new HisMember();
            tradeHistoryService = new TradeHistory();
            orderHistoryService = new OrderHistory();
            appConfigService = new AppConfig();
            userDlyFormsService = new UserDlyForms();
            memberRankService = new HisMemberSystemRank();

            // The collection is read only once here, and the queue built below holds its own copy,
            // so logins added to this ObservableCollection later are never queued.
            ObservableCollection<LoginInfo> loginInfos = ((LoginInfoCollection)GetLoginInfoCollection()).List;
            if (advanceLoginFilter == null)
            {
                advanceLoginFilter = new Func<LoginInfo, bool>(IsLoginMatch);
            }
            // The ConcurrentQueue constructor enumerates the filtered sequence at once, so
            // IsLoginMatch runs once per login right here. For example, three logins of which two
            // match give a queue of two, in list order. Items can later be dequeued from several
            // threads without extra locking.
            PendingLogins = new ConcurrentQueue<LoginInfo>(loginInfos.Where(advanceLoginFilter));

            // Null comes back when the key or the value is absent, and means "not set".
            backupTarget = ReadRegistryValue(GetText(21268), GetText(21340), null);
        }

        /// <summary>
        /// A filter with ParentId 0 counts as a root. For example, ParentId 0 gives true and
        /// ParentId 5 gives false.
        /// </summary>
        private static bool IsRootFilter(object filter)
        {
            return GetFilterParentId(filter) == 0;
        }

        /// <summary>
        /// Ignores sender and arguments and reloads the shops each time the event fires.
        /// </summary>
        private void HandleLoaded(object sender, EventArgs e)
        {
            LoadShops();
        }

        /// <summary>
        /// Takes object so that delegate contravariance lets this method bind to the
        /// Func&lt;LoginInfo, bool&gt; stored in advanceLoginFilter.
        /// </summary>
        private static bool IsLoginMatch(object loginInfo)
        {
            return IsTaoBaoShop(loginInfo);
        }

        /// <summary>
        /// Returns a constant, so callers that branch on it always take the ready path.
        /// </summary>
        internal static bool IsReady()
        {
            return true;
        }

        /// <summary>
        /// Returns a constant false, so demo-only branches in callers never run.
        /// </summary>
        internal static bool IsDemoMode()
        {
            return false;
        }

        /// <summary>
        /// Maps a numeric id to text through the resource lookup; the static constructor uses it to
        /// get the registry key and value names.
        /// </summary>
        internal static object GetText(int id)
        {
            return global::Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// The target must derive from BindableBase. The name is not checked, so a misspelled name
        /// notifies a property that no binding watches.
        /// </summary>
        internal static void RaisePropertyChangedByName(object target, object propertyName)
        {
            ((BindableBase)target).RaisePropertyChanged((string)propertyName);
        }

        /// <summary>
        /// Uses ordinal string comparison: "a" against "A" gives true, two nulls give false, and
        /// null against "" gives true.
        /// </summary>
        internal static bool IsDifferentText(object left, object right)
        {
            return (string)left != (string)right;
        }

        internal static object GetMainWindowViewModel()
        {
            return Zenmetra.MainWindow.GetViewModel();
        }

        /// <summary>
        /// Reads ShopsBinding from the instance passed in, not from the one GetMainWindowViewModel
        /// returns.
        /// </summary>
        internal static object GetShopsBinding(object viewModel)
        {
            return ((MainWindowViewModel)viewModel).ShopsBinding;
        }

        internal static object GetSelectedShoplistItem(object viewModel)
        {
            return ((ShoplistBindingViewModel)viewModel).ShoplistSelectedItem;
        }

        internal static int GetShopId(object shop)
        {
            return ((ShopInfo)shop).ShopId;
        }

        /// <summary>
        /// Formats with a single argument: "{0} shops" with 3 gives "3 shops". A null format throws
        /// ArgumentNullException, and a format that refers to {1} throws FormatException.
        /// </summary>
        internal static object FormatText(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        /// <summary>
        /// The argument must be exactly a List&lt;TradeFilterInfo&gt;; any other collection type
        /// fails the cast.
        /// </summary>
        internal static int CountFilters(object filters)
        {
            return ((List<TradeFilterInfo>)filters).Count;
        }

        internal static object GetFilterGroupName(object filter)
        {
            return ((TradeFilterInfo)filter).GroupName;
        }

        internal static void SetNavCaption(object item, object caption)
        {
            ((MainLeftNavItem)item).Caption = (string)caption;
        }

        internal static void SetNavShowIcon(object item, bool value)
        {
            ((MainLeftNavItem)item).IsShowIcon = value;
        }

        internal static void SetNavTag(object item, object tag)
        {
            ((MainLeftNavItem)item).Tag = tag;
        }

        internal static void SetNavItemId(object item, int id)
        {
            ((MainLeftNavItem)item).ItemId = id;
        }

        internal static object GetFilterDescription(object filter)
        {
            return ((TradeFilterInfo)filter).Desc;
        }

        internal static void SetNavDescription(object item, object description)
        {
            ((MainLeftNavItem)item).Desc = (string)description;
        }

        internal static int CountNavItems(object items)
        {
            // ObservableCollection<MainLeftNavItem> derives from Collection<MainLeftNavItem>, so
            // it passes this cast as well.
            return ((Collection<MainLeftNavItem>)items).Count;
        }

        internal static object GetNavTag(object item)
        {
            return ((MainLeftNavItem)item).Tag;
        }

        internal static bool IsFilterLeaf(object filter)
        {
            return ((TradeFilterInfo)filter).IsLeafNode;
        }

        internal static MessageBoxResult ShowMessage(object message)
        {
            return global::Dialogs.MessageBoxHelper.ShowMessage(message);
        }

        internal static int GetFilterLevel(object filter)
        {
            return ((TradeFilterInfo)filter).Level;
        }

        internal static int GetFilterParentId(object filter)
        {
            return ((TradeFilterInfo)filter).ParentId;
        }

        internal static MessageBoxResult ShowMessageWithOptions(object message, object caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return global::Dialogs.MessageBoxHelper.ShowMessage(message, caption, buttons, icon);
        }

        internal static int GetFilterGroupId(object filter)
        {
            return ((TradeFilterInfo)filter).GroupId;
        }

        /// <summary>
        /// Passes through whatever the service's Delete reports for this id.
        /// </summary>
        internal static bool DeleteTradeFilter(object service, int id)
        {
            return ((TradeFilter)service).Delete(id);
        }

        internal static void InitializeSession()
        {
            global::Startup.Initializer.Warmup();
        }

        /// <summary>
        /// Preview events tunnel from the root toward the clicked element, so a handler on a
        /// container sees right clicks before its children do. The handler must be a
        /// MouseButtonEventHandler.
        /// </summary>
        internal static void AddPreviewRightClickHandler(object element, object handler)
        {
            ((UIElement)element).PreviewMouseRightButtonDown += (MouseButtonEventHandler)handler;
        }

        internal static void SetViewModelTitle(object viewModel, object title)
        {
            ((ZenmetraViewModel)viewModel).Title = (string)title;
        }

        internal static object GetAssemblyVersion()
        {
            return global::Persistence.StartupHelper.AssemblyVersion;
        }

        internal static object GetLoginInfoCollection()
        {
            return global::LoginSupport.ShopLoader.LoadShopCollection();
        }

        internal static bool IsAdvanceLogin(object loginInfo)
        {
            return ((LoginInfo)loginInfo).IsAdvance;
        }

        internal static object GetShopType(object shop)
        {
            return ((ShopInfo)shop).ShopType;
        }

        internal static SellerType ConvertToSellerType(object shopType)
        {
            return ConvertSellerType.ConvertShopTypeToSellerType((string)shopType);
        }

        /// <summary>
        /// Convert.ToInt32 turns null into 0, parses numeric strings (other text throws
        /// FormatException), and rounds doubles to the nearest even number, so 2.5 gives 2 and 3.5
        /// gives 4. Values outside the int range throw OverflowException.
        /// </summary>
        internal static int ToInt(object value)
        {
            return Convert.ToInt32(value);
        }

        internal static object GetShopIdent(object shop)
        {
            return ((ShopInfo)shop).ShopIdent;
        }

        internal static object GetUtf8Encoding()
        {
            return Encoding.UTF8;
        }

        internal static object UrlEncodeText(object text, object encoding)
        {
            // Spaces become '+', and each non-ASCII character becomes the percent-encoded bytes of
            // the given encoding; with UTF-8, "é" becomes "%c3%a9". Null text returns null.
            return HttpUtility.UrlEncode((string)text, (Encoding)encoding);
        }

        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        internal static object CreateArgumentInfo(CSharpArgumentInfoFlags flags, object name)
        {
            // The name may be null for an argument that has no name.
            return CSharpArgumentInfo.Create(flags, (string)name);
        }

        internal static bool MoveNextItem(object enumerator)
        {
            // Returns false once the enumerator has moved past the last item.
            return ((IEnumerator)enumerator).MoveNext();
        }

        internal static void DisposeObject(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }

        internal static int CountItems(object items)
        {
            // Only an exact List<object> passes the cast; a list of a more specific element type
            // does not.
            return ((List<object>)items).Count;
        }

        internal static void ShowWindow(object window)
        {
            ((Window)window).Show();
        }

        internal static object SerializeToJson(object value)
        {
            // A null value serializes to the text "null".
            return JsonConvert.SerializeObject(value);
        }

        internal static bool TryStartProcess(object value)
        {
            return global::App.ProcessLauncher.ShellLauncher.TryStartProcess(value);
        }

        internal static void LogErrorFormat(object log, object format, object arg)
        {
            ((ILog)log).ErrorFormat((string)format, arg);
        }

        internal static object GetTaskFactory()
        {
            return Task.Factory;
        }

        internal static object StartTask(object factory, object action)
        {
            // StartNew queues the action on the default scheduler and returns the Task at once.
            // Any exception the action throws is stored in that Task and is not rethrown here.
            return ((TaskFactory)factory).StartNew((Action)action);
        }

        internal static object GetThemeName(object theme)
        {
            return ((Theme)theme).Name;
        }

        internal static void SetSkinKey(object skin, object key)
        {
            ((SkinItemViewModel)skin).Key = (string)key;
        }

        internal static object GetThemeFullName(object theme)
        {
            return ((Theme)theme).FullName;
        }

        internal static void SetSkinName(object skin, object name)
        {
            ((SkinItemViewModel)skin).Name = (string)name;
        }

        internal static void SetSkinChecked(object skin, bool value)
        {
            ((SkinItemViewModel)skin).IsChecked = value;
        }

        internal static object GetThemeSmallGlyph(object theme)
        {
            return ((Theme)theme).SmallGlyph;
        }

        internal static object GetUriText(object uri)
        {
            // OriginalString returns the text the Uri was built from, without normalization.
            return ((Uri)uri).OriginalString;
        }

        internal static void SetSkinIcon(object skin, object icon)
        {
            ((SkinItemViewModel)skin).Icon = (string)icon;
        }

        internal static object GetResourceStream(object uri)
        {
            return Application.GetResourceStream((Uri)uri);
        }

        internal static object GetStreamFromInfo(object info)
        {
            return ((StreamResourceInfo)info).Stream;
        }

        internal static bool CanReadStream(object stream)
        {
            // A stream that has been disposed reports false here.
            return ((Stream)stream).CanRead;
        }

        internal static object DeserializeFromText(object serializer, object reader)
        {
            // Malformed XML makes Deserialize throw InvalidOperationException. The caller must
            // cast the result to the type the serializer was built for.
            return ((XmlSerializer)serializer).Deserialize((TextReader)reader);
        }

        internal static void SetFilterParentId(object filter, int parentId)
        {
            ((TradeFilterInfo)filter).ParentId = parentId;
        }

        internal static void SetFilterReadOnly(object filter, bool value)
        {
            ((TradeFilterInfo)filter).IsReadOnly = value;
        }

        internal static void SetFilterGroupName(object filter, object groupName)
        {
            ((TradeFilterInfo)filter).GroupName = (string)groupName;
        }

        internal static void SetFilterLeaf(object filter, bool value)
        {
            ((TradeFilterInfo)filter).IsLeafNode = value;
        }

        internal static void SetFilterShopId(object filter, int shopId)
        {
            ((TradeFilterInfo)filter).ShopId = shopId;
        }

        internal static void SetFilterSql(object filter, object sql)
        {
            ((TradeFilterInfo)filter).FilterSql = (string)sql;
        }

        internal static void SetFilterDescription(object filter, object description)
        {
            ((TradeFilterInfo)filter).Desc = (string)description;
        }

        internal static int AddTradeFilter(object service, object filter)
        {
            // Returns the int that the service's Add gives back for this filter.
            return ((TradeFilter)service).Add((TradeFilterInfo)filter);
        }

        internal static void SetFilterGroupId(object filter, int groupId)
        {
            ((TradeFilterInfo)filter).GroupId = groupId;
        }

        internal static void DisposeStream(object stream)
        {
            ((Stream)stream).Dispose();
        }

        internal static void DisposeReader(object reader)
        {
            ((TextReader)reader).Dispose();
        }

        internal static object ConcatText(object first, object second)
        {
            // string.Concat treats null as empty, so "a" and null give "a".
            return string.Concat((string)first, (string)second);
        }

        internal static void LogError(object log, object message)
        {
            ((ILog)log).Error(message);
        }

        internal static void SetNodeDisplayName(object node, object displayName)
        {
            ((PropertyNodeItem)node).DisplayName = (string)displayName;
        }

        internal static void SetNodeIcon(object node, object icon)
        {
            ((PropertyNodeItem)node).Icon = (string)icon;
        }

        internal static object GetRankName(object rank)
        {
            return ((HisMemberSystemRankInfo)rank).RankName;
        }

        internal static void SetNodeTag(object node, object tag)
        {
            ((PropertyNodeItem)node).Tag = tag;
        }

        internal static void SetNodeParent(object node, object parent)
        {
            ((PropertyNodeItem)node).Parent = (PropertyNodeItem)parent;
        }

        internal static bool AreTextEqual(object left, object right)
        {
            // Ordinal equality; two nulls count as equal.
            return (string)left == (string)right;
        }

        internal static int CountMemberGroups(object groups)
        {
            return ((List<HisMemberGroupInfo>)groups).Count;
        }

        internal static int GetGroupParentId(object group)
        {
            // Reads ParentID on the member group type, spelled differently from ParentId on
            // TradeFilterInfo.
            return ((HisMemberGroupInfo)group).ParentID;
        }

        internal static object GetMemberGroupName(object group)
        {
            return ((HisMemberGroupInfo)group).GroupName;
        }

        internal static int GetMemberGroupId(object group)
        {
            return ((HisMemberGroupInfo)group).GroupID;
        }

        /// <summary>
        /// Makes the same Window.Show call as ShowWindow.
        /// </summary>
        internal static void ShowMainWindow(object window)
        {
            ((Window)window).Show();
        }

        internal static int CountNodes(object nodes)
        {
            return ((Collection<PropertyNodeItem>)nodes).Count;
        }

        internal static object GetNodeTag(object node)
        {
            return ((PropertyNodeItem)node).Tag;
        }

        internal static void DeleteGroupCondition(object service, int id)
        {
            ((GroupCondition)service).Delete(id);
        }

        internal static void DeleteMemberGroup(object service, int id)
        {
            ((HisMemberGroup)service).Delete(id);
        }

        internal static object GetNodeParent(object node)
        {
            // Returns null for a node whose Parent was never set or was set to null through
            // SetNodeParent.
            return ((PropertyNodeItem)node).Parent;
        }

        internal static object GetSystemTipUrl(object tip)
        {
            // Returns TipUrl unchanged; the argument must be a SystemTip.
            return ((SystemTip)tip).TipUrl;
        }
    }
}
