/*
 * Builds the main window's left navigation pane and handles a few related jobs for the same view
 * model. LoadLeftNav picks a menu XML resource based on the active window style and deserializes
 * it into a MainLeftNavViewModel. For trade-related styles it then appends a filter group built
 * from the selected shop's stored trade filters, creating a root group first when the shop has
 * none. Each result is cached in leftNavCache under its resource path, so later calls reuse the
 * same object. Other members expose bound properties, fill the skin list from the installed
 * themes, and open a URL built from the pending logins.
 */
using DevExpress.Xpf.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Xml.Serialization;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace App.Dashboard
{
    /// <summary>
    /// 系统UI主界面视图模型
    /// </summary>
    internal partial class MainWindowViewModel : ZenmetraViewModel
    {
        public bool NoSMSCountSevenDaysIsOpen
        {
            get { return noSMSCountSevenDaysIsOpen; }

            set
            {
                // Returning early on an equal value means bindings get no change notification when
                // nothing changed; TimeText and LeftNavData follow the same pattern.
                if (Equals(noSMSCountSevenDaysIsOpen, value))
                {
                    return;
                }
                noSMSCountSevenDaysIsOpen = value;
                RaisePropertyChanged("NoSMSCountSevenDaysIsOpen");
            }
        }

        public string TimeText
        {
            get { return (string)timeText; }

            set
            {
                if (Equals(timeText, value))
                {
                    return;
                }
                timeText = value;
                RaisePropertyChanged("TimeText");
            }
        }

        /// <summary>
        /// Builds one id/name pair per pending login and launches the resulting URL; if there are
        /// no pending logins it opens the shop-add window instead. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private void RunPushMerchantIgnoreList()
        {
            try
            {
                List<object> items = new List<object>();
                foreach (LoginInfo loginInfo in PendingLogins)
                {
                    // The id is the shop type converted to a seller type and then to an int; the
                    // name is the shop identifier URL-encoded as UTF-8, so for example a space
                    // becomes "+", before the whole list is JSON-serialized.
                    dynamic item = new IdNamePair<int, string>(
                        ToInt(ConvertToSellerType(GetShopType(loginInfo))),
                        HttpUtility.UrlEncode((string)GetShopIdent(loginInfo), Encoding.UTF8));
                    items.Add(item);
                }
                // An empty list means there were no pending logins, so nothing is launched.
                if (items.Count == 0)
                {
                    var shopAdd = new ShopAdd();
                    shopAdd.Show();
                    return;
                }
                string json = JsonConvert.SerializeObject(items);
                // The JSON text is inserted into a localized template to form the URL passed to
                // TryStartProcess.
                string url = (string)FormatText(GetText(25646), json);
                TryStartProcess(url);
            }
            catch (Exception ex)
            {
                Logger.Error("MainWindowViewModel.RunPushMerchantIgnoreList 出现异常!", ex);
            }
        }

        private void StartLoadingNotices()
        {
            // The task is started and not awaited or observed here, so this method returns at once
            // while LoadNotices runs on the thread pool.
            Task.Factory.StartNew(LoadNotices);
        }

        private void LoadSkinItems()
        {
            // A new collection replaces the old one on every call, and each theme in Theme.Themes
            // gets one unchecked entry.
            Skins = new ObservableCollection<SkinItemViewModel>();
            foreach (Theme theme in Theme.Themes)
            {
                var skin = new SkinItemViewModel();
                SetSkinKey(skin, theme.Name);
                SetSkinName(skin, theme.FullName);
                SetSkinChecked(skin, false);
                SetSkinIcon(skin, GetUriText(theme.SmallGlyph));
                Skins.Add(skin);
            }
            // Only the first skin matching IsDefaultSkin is checked; if none matches, every entry
            // stays unchecked.
            SkinItemViewModel currentSkin = Skins.FirstOrDefault(IsDefaultSkin);
            if (currentSkin != null)
            {
                SetSkinChecked(currentSkin, true);
            }
        }

        public DataTable LeftNavData
        {
            get { return (DataTable)leftNavData; }

            set
            {
                if (Equals(leftNavData, value))
                {
                    return;
                }
                leftNavData = value;
                RaisePropertyChanged("LeftNavData");
            }
        }

        private void LoadLeftNav()
        {
            try
            {
                // isSuccess decides whether a menu is read from XML. Only the Member style clears
                // it, and that style shows the member tree instead. Styles not listed in the
                // switch keep the trade-center menu with both panes visible.
                bool isSuccess = true;
                var leftNavDataFile = "/Config/交易中心主菜单.xml";
                IstvLeftNav = Visibility.Visible;
                IstvMemberLeftNav = Visibility.Collapsed;
                TotalTradeVisibility = Visibility.Visible;
                switch (activeWindowStyle)
                {
                    case MainWindowStyleId.Trade:
                        TotalTradeVisibility = Visibility.Visible;
                        leftNavDataFile = ("/Config/交易中心主菜单.xml");
                        break;
                    case MainWindowStyleId.Package:
                        TotalTradeVisibility = Visibility.Visible;
                        leftNavDataFile = "/Config/裁剪出货中心菜单.xml";
                        break;
                    case MainWindowStyleId.OrderHistory:
                        TotalTradeVisibility = Visibility.Collapsed;
                        leftNavDataFile = ("/Config/历史订单菜单.xml");
                        break;
                    case MainWindowStyleId.Member:
                        {
                            isSuccess = false;
                            IstvLeftNav = Visibility.Collapsed;
                            IstvMemberLeftNav = Visibility.Visible;
                            TotalTradeVisibility = Visibility.Collapsed;
                            BuildMemberTree();
                            break;
                        }
                }

                if (isSuccess)
                {
                    // 已经加载了的就返回
                    if (leftNavCache.ContainsKey(leftNavDataFile))
                    {
                        LeftNav = leftNavCache[leftNavDataFile];
                        return;
                    }
                    var uri = new Uri(leftNavDataFile, UriKind.Relative);
                    var stream = Application.GetResourceStream(uri);
                    // ResetStatics runs in the background alongside the parsing below and is not
                    // awaited.
                    Task.Factory.StartNew(ResetStatics);

                    if (stream.Stream.CanRead)
                    {
                        using (var xmlStream = new StreamReader(stream.Stream))
                        {
                            var serializer = new XmlSerializer(typeof(MainLeftNavViewModel));
                            object obj = serializer.Deserialize(xmlStream);
                            // If the deserialized object has the wrong type, the method leaves
                            // without setting LeftNav or caching anything.
                            if (!(obj is MainLeftNavViewModel))
                            {
                                return;
                            }
                            LeftNav = obj as MainLeftNavViewModel;
                            // OrderHistory collapses this flag and so gets no filter group; Trade,
                            // Package and unlisted styles keep it visible.
                            if (TotalTradeVisibility == Visibility.Visible)
                            {
                                // Loads the stored filters for the currently selected shop, using
                                // a localized query text formatted with the shop id.
                                List<TradeFilterInfo> list = ((TradeFilter)tradeFilter).Get(string.Format((string)GetText(143452), GetShopId(GetSelectedShoplistItem(GetShopsBinding(GetMainWindowViewModel())))));
                                TradeFilterInfo currFilterInfo = null;
                                // When the shop has no filters, a read-only, non-leaf root group
                                // with ParentId 0 is saved. The id returned by AddTradeFilter
                                // becomes its GroupId, so child filters can point at it.
                                if (list.Count == 0)
                                {
                                    currFilterInfo = new TradeFilterInfo();
                                    currFilterInfo.ParentId = 0;
                                    SetFilterReadOnly(currFilterInfo, true);
                                    currFilterInfo.GroupName = "消息";
                                    SetFilterLeaf(currFilterInfo, false);
                                    SetFilterShopId(currFilterInfo, GetShopId(GetSelectedShoplistItem(GetShopsBinding(GetMainWindowViewModel()))));
                                    SetFilterSql(currFilterInfo, "");
                                    SetFilterDescription(currFilterInfo, GetText(256306));
                                    currFilterInfo.GroupId = AddTradeFilter(tradeFilter, currFilterInfo);
                                    list.Add(currFilterInfo);
                                }
                                // After the block above the list cannot be empty, so this branch
                                // always runs.
                                if (list.Count > 0)
                                {
                                    // First throws when no entry satisfies IsRootFilter. The outer
                                    // catch then logs the error, leaving LeftNav assigned but not
                                    // cached.
                                    TradeFilterInfo msgRootFilterInfo = list.First(IsRootFilter);
                                    var item = new MainLeftNavItem();
                                    item.Caption = msgRootFilterInfo.GroupName;
                                    item.IsShowIcon = true;
                                    item.Tag = msgRootFilterInfo;
                                    item.ItemId = 500;
                                    SetNavDescription(item, GetFilterDescription(msgRootFilterInfo));
                                    BuildNavTree(list, item);
                                    LeftNav.NavList.Add(item);
                                }
                            }
                            // Caching happens only after the filter group is appended, so a cached
                            // menu already contains it.
                            leftNavCache.Add(leftNavDataFile, LeftNav);
                            stream.Stream.Dispose();
                            xmlStream.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("MainWindowViewModel.LoadLeftNav() 载入左边导航菜单出错!" + ex.ToString());
            }
        }

        /// <summary>
        /// 显示订单过滤
        /// </summary>
        internal void BuildNavTree(List<TradeFilterInfo> list, MainLeftNavItem parent)
        {
            // Attaches as children every filter whose ParentId equals the GroupId of the parent's
            // tagged filter, then recurses into each child. For example, with the root GroupId 7,
            // a filter with ParentId 7 and GroupId 9 goes under the root, and one with ParentId 9
            // goes under that filter. The whole list is scanned at every level, and recursion
            // stops only when no filter points at the current GroupId.
            foreach (TradeFilterInfo tradeFilterInfo in list)
            {
                // parent.Tag must hold a TradeFilterInfo; any other value makes this cast throw.
                var info = (TradeFilterInfo) parent.Tag;
                if (tradeFilterInfo.ParentId == info.GroupId)
                {
                    var navItem = new MainLeftNavItem();
                    navItem.Caption = tradeFilterInfo.GroupName;
                    navItem.Tag = tradeFilterInfo;
                    navItem.Parent = parent;
                    navItem.ItemId = 500;
                    navItem.IsShowIcon = true;
                    parent.NavList.Add(navItem);
                    this.BuildNavTree(list, navItem);
                }
            }
        }
    }
}
