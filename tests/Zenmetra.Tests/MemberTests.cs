using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// Members, groups, order history, statistics and invoices (007), without a window: each job runs
// through the view model the program creates for it, on rows this file stores under a shop of its own.
// The member page's loads read the main window's view model through the application's dispatcher: they
// run with the page shown in the main window of a stand-in application made on the test's thread.
public class MemberTests : IDisposable
{
    const BindingFlags Inst = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    readonly int shop;
    readonly string tag = "t" + Guid.NewGuid().ToString("N").Substring(0, 10);

    public MemberTests()
    {
        shop = Convert.ToInt32(Z.Sql("INSERT INTO shop (ShopType, ShopIdent, ShopName) VALUES ('', @p0, @p0); SELECT LAST_INSERT_ID()", tag));
    }

    public void Dispose()
    {
        Z.Sql("DELETE o FROM orderhistory o JOIN tradehistory t ON o.HisTradeId = t.HisTradeId WHERE t.ShopId=@p0", shop);
        Z.Sql("DELETE FROM tradehistory WHERE ShopId=@p0", shop);
        Z.Sql("DELETE s, m FROM hismembersms m JOIN sms s ON s.SmsID = m.SmsID JOIN hismember h ON h.MemberId = m.MemberID WHERE h.ShopId=@p0", shop);
        Z.Sql("DELETE FROM hismember WHERE ShopId=@p0", shop);
        Z.Sql("DELETE c FROM groupcondition c JOIN hismembergroup g ON g.GroupID = c.GroupID WHERE g.ShopID=@p0", shop);
        Z.Sql("DELETE FROM hismembergroup WHERE ShopID=@p0", shop);
        Z.Sql("DELETE FROM hismembersystemrank WHERE ShopId=@p0", shop);
        Z.Sql("DELETE FROM region WHERE Name LIKE @p0", tag + "%");
        Z.Sql("DELETE FROM invoice WHERE ShopIdent=@p0", tag);
        Z.Sql("DELETE FROM invoicesetting WHERE ShopIdent=@p0", tag);
        Z.Sql("DELETE FROM shop WHERE ShopId=@p0", shop);
    }

    static Type T(string type)
    {
        return type.StartsWith("Zenmetra.Models.") ? Type.GetType(type + ", Zenmetra.Models", true) : Z.T(type);
    }

    static object New(string type, params object[] args)
    {
        return Activator.CreateInstance(T(type), Inst, null, args, null);
    }

    static IList ListOf(string type)
    {
        return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(T(type)));
    }

    static List<object> Items(object list)
    {
        return list == null ? new List<object>() : ((IEnumerable)list).Cast<object>().ToList();
    }

    static List<string> Idents(object list)
    {
        return Items(list).Select(m => (string)Z.Get(m, "MemberIdent")).OrderBy(s => s).ToList();
    }

    int Member(string ident, string mobile, string phone, int delstate = 0)
    {
        return Convert.ToInt32(Z.Sql("INSERT INTO hismember (ShopId, MemberType, MemberIdent, MemberName, MemberMobile, MemberTelephone, MemberState, MemberCity, MemberDistrict, MemberDelstate) " +
            "VALUES (@p0, '', @p1, @p1, @p2, @p3, '浙江省', '杭州市', '西湖区', @p4); SELECT LAST_INSERT_ID()", shop, ident, mobile, phone, delstate));
    }

    int Trade(int member, string tradeNo, string buyer, DateTime created, double cash, int goods, string state = "浙江省", string dly = "")
    {
        return Convert.ToInt32(Z.Sql("INSERT INTO tradehistory (MemberID, TradeNo, ShopId, ShopType, BuyerIdent, ReceiverName, ReceiverState, ReceiverCity, ReceiverDistrict, ReceiverAddress, " +
            "ReceiverMobile, ReceiverPhone, ReceiverZip, BuyerEmail, CreateTime, PayTime, TotalCash, GoodsMoney, GoodsAmount, DlyCorp) " +
            "VALUES (@p0, @p1, @p2, '', @p3, @p3, @p6, '杭州市', '西湖区', '文三路1号', '13800000000', '', '310000', '', @p4, @p4, @p5, @p5, @p7, @p8); SELECT LAST_INSERT_ID()",
            member, tradeNo, shop, buyer, created, cash, state, goods, dly));
    }

    /// <summary>The member BLL the member page holds, and the members of this shop by group conditions.</summary>
    static readonly object Members = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.MemberPageViewModel").GetField("bllHisMember", Z.Any).FieldType);

    object ByConditions(object conditions)
    {
        return Z.Call(Members, "GetListByCondition", conditions, shop);
    }

    // ---- members ----

    [Fact]
    public void QuickFilter_SearchesTheFieldEachEntryNames()
    {
        int a = Member(tag + "a", "13911112222", "0571-1"), b = Member(tag + "b", "13933334444", "0571-2");
        Trade(a, tag + "1", tag + "a", DateTime.Now.AddDays(-3), 150, 2);
        Trade(b, tag + "2", tag + "b", DateTime.Now.AddDays(-2), 60, 1);
        object page = New("Zenmetra.ViewModels.MemberPageViewModel");
        Z.Call(page, "Init");
        Z.Set(page, "MemberList", Activator.CreateInstance(Z.Get(page, "MemberList").GetType(), ByConditions(null)));
        object trades = Z.Call(Z.Get(Z.T("Zenmetra.ViewModels.MemberPageViewModel"), "bllTradeHistory"), "GetModelList", "shopid=" + shop + " and memberid=" + a);
        Z.Set(page, "TradeList", Activator.CreateInstance(Z.Get(page, "TradeList").GetType(), trades));

        // Its four entries search the member name, the mobile, the telephone and (in the selected
        // member's trades) the trade number.
        Assert.Equal(new[] { "按会员名称", "按手机", "按电话", "按订单编号" }, Items(Z.Get(page, "FilterList")).Cast<string>());
        Func<string, int, List<string>> filter = (text, index) => Idents(Z.Call(page, "GetMemberInfoByCondition", text, index));
        Assert.Equal(new[] { tag + "b" }, filter(tag + "b", 0));
        Assert.Equal(new[] { tag + "b" }, filter("3333", 1));
        Assert.Equal(new[] { tag + "a" }, filter("0571-1", 2));
        Assert.Equal(new[] { tag + "a" }, filter(tag + "1", 3));
        Assert.Empty(filter("0571-1", 1));
    }

    /// <summary>
    /// The member page as MemberPageView makes it (its three grids, then Init), shown in the main window of a
    /// stand-in application made on this thread, with this test's shop chosen in the shop combo.
    /// </summary>
    sealed class MemberPage : IDisposable
    {
        static readonly Type App = Type.GetType("System.Windows.Application, PresentationFramework", true);
        static readonly Type Dispatcher = Type.GetType("System.Windows.Threading.Dispatcher, WindowsBase", true);
        public readonly object Main = Activator.CreateInstance(Z.T("App.Dashboard.MainWindowViewModel"));
        public readonly object Vm = New("Zenmetra.ViewModels.MemberPageViewModel");

        public MemberPage(int shop, string shopName)
        {
            object window = Z.Window();
            Z.Set(window, "DataContext", Main);
            Z.Set(Activator.CreateInstance(App), "MainWindow", window);
            object login = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.LoginInfo"));
            Z.Set(login, "ShopId", shop);
            Z.Set(login, "ShopName", shopName);
            Z.Set(Z.Get(Main, "ShopsBinding"), "ShoplistSelectedItem", login);

            Z.Set(Vm, "GridMember", Activator.CreateInstance(Z.T("Zenmetra.Controls.MyGridControl")));
            Z.Set(Vm, "MemberReceiveDetail", Activator.CreateInstance(Z.T("Zenmetra.Controls.MyGridControl").BaseType));
            Z.Set(Vm, "MemberTrderDetail", Activator.CreateInstance(Z.T("Zenmetra.Controls.MyGridControl").BaseType));
            Z.Call(Vm, "Init");
            object page = Activator.CreateInstance(Type.GetType("System.Windows.Controls.Page, PresentationFramework", true));
            Z.Set(page, "DataContext", Vm);
            Z.Set(Main, "FramePageView", page);
        }

        /// <summary>Starts the page's work and runs this thread's dispatcher (the page's tasks read the main
        /// window through it) until the work has cleared the main window's wait text, as each load ends.</summary>
        public void Load(Action start)
        {
            Z.Set(Main, "WaitMsg", null);
            start();
            object frame = Activator.CreateInstance(Type.GetType("System.Windows.Threading.DispatcherFrame, WindowsBase", true));
            object dispatcher = Z.Get(Dispatcher, "CurrentDispatcher");
            Action stop = () => Z.Set(frame, "Continue", false);
            new Thread(() =>
            {
                Z.WaitFor(() => Equals(Z.Get(Main, "WaitMsg"), ""), 30);
                Dispatcher.GetMethod("BeginInvoke", new[] { typeof(Delegate), typeof(object[]) }).Invoke(dispatcher, new object[] { stop, new object[0] });
            }) { IsBackground = true }.Start();
            Dispatcher.GetMethod("PushFrame").Invoke(null, new[] { frame });
        }

        /// <summary>A rank's node of the member tree, as the main window builds it.</summary>
        public object RankNode(int rank)
        {
            Z.Call(Main, "BuildMemberTree");
            return Items(Z.Get(Items(Z.Get(Main, "MemberTreeNodes"))[0], "Children")).Single(n => (int)Z.Get(Z.Get(n, "Tag"), "RankId") == rank);
        }

        /// <summary>A member-tree node chosen, as the main window's tree hands it over.</summary>
        public void Select(object node)
        {
            Load(() => Z.Call(Main, "SetSelectedNode", node));
        }

        public void Dispose()
        {
            Z.Set(App, "Current", null);
        }
    }

    static object Node(object tag)
    {
        object node = New("Zenmetra.ViewModels.PropertyNodeItem");
        Z.Set(node, "Tag", tag);
        return node;
    }

    [Fact]
    public void MemberPage_ARankBlackListOrVipNodeListsItsMembers_AndTurnsTheButtons()
    {
        int a = Member(tag + "a", "1", ""), b = Member(tag + "b", "2", ""), c = Member(tag + "c", "3", "");
        Member(tag + "d", "4", "", 1);
        Member(tag + "e", "5", "", 2);
        Trade(a, tag + "1", tag + "a", DateTime.Now.AddDays(-3), 150, 1);
        Trade(b, tag + "2", tag + "b", DateTime.Now.AddDays(-3), 20, 1);
        Trade(c, tag + "3", tag + "c", DateTime.Now.AddYears(-2), 300, 1);
        int rank = Convert.ToInt32(Z.Sql("INSERT INTO hismembersystemrank (RankName, RecencyFrom, MonetaryMinValue, MonetaryMaxValue, ShopId) VALUES (@p0, @p1, 100, 1000, @p2); SELECT LAST_INSERT_ID()",
            tag + "金", DateTime.Today.AddYears(-1), shop));

        using (var page = new MemberPage(shop, tag))
        {
            // A rank of the member tree: the shop's members who bought since the rank's date, with a spend in
            // its range, named by the rank.
            page.Select(page.RankNode(rank));
            object member = Items(Z.Get(page.Vm, "MemberList")).Single();
            Assert.Equal(tag + "a", Z.Get(member, "MemberIdent"));
            Assert.Equal(tag + "金", Z.Get(member, "Rank"));
            Assert.Equal("加入黑名单", Z.Get(page.Vm, "BlackListText"));
            Assert.Equal("加入VIP客户", Z.Get(page.Vm, "VIPText"));
            Assert.Equal("Visible", Z.Get(page.Vm, "VIPVisibility").ToString());

            // The black-list and VIP nodes (their tree tags are hidden strings; the page reads "black" and
            // "vip"): the members flagged so, and the one button that undoes it.
            page.Select(Node("black"));
            Assert.Equal(new[] { tag + "d" }, Idents(Z.Get(page.Vm, "MemberList")));
            Assert.Equal("撤销黑名单", Z.Get(page.Vm, "BlackListText"));
            Assert.Equal("Collapsed", Z.Get(page.Vm, "VIPVisibility").ToString());
            page.Select(Node("vip"));
            Assert.Equal(new[] { tag + "e" }, Idents(Z.Get(page.Vm, "MemberList")));
            Assert.Equal("撤销VIP客户", Z.Get(page.Vm, "VIPText"));
            Assert.Equal("Collapsed", Z.Get(page.Vm, "BlackListVisibility").ToString());
        }
    }

    [Fact]
    public void MemberPage_SelectedMemberShowsItsTradesAddressesAndSms()
    {
        int a = Member(tag + "a", "13911112222", "");
        int one = Trade(a, tag + "1", tag + "a", DateTime.Now.AddDays(-3), 150, 2);
        Trade(a, tag + "2", tag + "a", DateTime.Now.AddDays(-2), 50, 1);
        Z.Sql("INSERT INTO orderhistory (HisTradeId, OrderNo, ItemName) VALUES (@p0, @p1, 'Cup')", one, tag + "o1");
        int sms = Convert.ToInt32(Z.Sql("INSERT INTO sms (SmsContent, SmsSendTime, ShopID) VALUES ('{店铺名称}: {用户名}', NOW(), @p0); SELECT LAST_INSERT_ID()", shop));
        Z.Sql("INSERT INTO hismembersms (MemberID, SmsID, MemberMobile) VALUES (@p0, @p1, '13911112222')", a, sms);

        using (var page = new MemberPage(shop, tag))
        {
            Z.Set(page.Vm, "MemberList", Activator.CreateInstance(Z.Get(page.Vm, "MemberList").GetType(), ByConditions(null)));
            Z.Set(page.Vm, "SelectedMember", Items(Z.Get(page.Vm, "MemberList")).Single());
            Z.Execute(page.Vm, "SelectedMembereChangedCommand");

            // Both trades, each with its own orders; one address (both went to the same receiver); the SMS
            // with the shop and the member filled in.
            Assert.Equal(new[] { tag + "1", tag + "2" }, Items(Z.Get(page.Vm, "TradeList")).Select(t => (string)Z.Get(t, "TradeNo")).OrderBy(x => x));
            Assert.Equal(new[] { tag + "o1" }, Items(Z.Get(Items(Z.Get(page.Vm, "TradeList")).Single(t => (string)Z.Get(t, "TradeNo") == tag + "1"), "OrderList")).Select(o => (string)Z.Get(o, "OrderNo")));
            Assert.Single(Items(Z.Get(page.Vm, "AddressList")));
            Assert.Equal(tag + ": " + tag + "a", Z.Get(Items(Z.Get(page.Vm, "SMSList")).Single(), "Message"));
        }
    }

    [Fact]
    public void MemberPage_RefreshReloadsTheNode_FilterSearchesIt()
    {
        int a = Member(tag + "a", "13911112222", ""), b = Member(tag + "b", "13933334444", "");
        Trade(a, tag + "1", tag + "a", DateTime.Now.AddDays(-3), 150, 1);
        Trade(b, tag + "2", tag + "b", DateTime.Now.AddDays(-3), 160, 1);
        int rank = Convert.ToInt32(Z.Sql("INSERT INTO hismembersystemrank (RankName, RecencyFrom, MonetaryMinValue, MonetaryMaxValue, ShopId) VALUES (@p0, @p1, 100, 1000, @p2); SELECT LAST_INSERT_ID()",
            tag, DateTime.Today.AddYears(-1), shop));

        using (var page = new MemberPage(shop, tag))
        {
            page.Select(page.RankNode(rank));
            Assert.Equal(new[] { tag + "a", tag + "b" }, Idents(Z.Get(page.Vm, "MemberList")));

            // Refresh reloads the chosen node: a member who bought since is listed too.
            int c = Member(tag + "c", "13955556666", "");
            Trade(c, tag + "3", tag + "c", DateTime.Now.AddDays(-1), 120, 1);
            page.Load(() => Z.Execute(page.Vm, "RefreshDataCommand"));
            Assert.Equal(new[] { tag + "a", tag + "b", tag + "c" }, Idents(Z.Get(page.Vm, "MemberList")));

            // The quick filter searches the node's members by mobile, and clears its text.
            Z.Set(page.Vm, "FilterListSelectedIndex", 1);
            Z.Set(page.Vm, "FilterContent", "3333");
            page.Load(() => Z.Execute(page.Vm, "FilterButtonClickCommand"));
            Assert.Equal(new[] { tag + "b" }, Idents(Z.Get(page.Vm, "MemberList")));
            Assert.Equal("", Z.Get(page.Vm, "FilterContent"));
        }
    }

    /// <summary>The group dialog's view model as AddNewGroup makes it.</summary>
    object GroupDialog(object node, string mode)
    {
        object vm = New("Zenmetra.ViewModels.AddNewGroupViewModel", node, shop, Enum.Parse(Z.T("Zenmetra.ViewModels.AddNewGroupType"), mode));
        Z.Call(vm, "Init");
        return vm;
    }

    [Fact]
    public void Group_ConditionsSavedAndReadBackByTheMemberQuery()
    {
        int a = Member(tag + "a", "1", ""), b = Member(tag + "b", "2", "");
        Trade(a, tag + "1", tag + "a", DateTime.Now.AddDays(-3), 150, 1);
        Trade(a, tag + "2", tag + "a", DateTime.Now.AddDays(-2), 50, 1);
        Trade(b, tag + "3", tag + "b", DateTime.Now.AddDays(-2), 60, 1);

        // Add a group: its name, then (next page) its conditions, then save.
        object vm = GroupDialog(null, "Add");
        Z.Set(vm, "GroupName", tag);
        object win = Z.Window();
        Z.Execute(vm, "SaveCommand", win);
        Z.Set(vm, "OrderNumCompareSelectedIndex", 2);
        Z.Set(vm, "OrderNum", 2);
        Z.Set(vm, "MinIntegral", 100d);
        Z.Set(vm, "MaxIntegral", 1000d);
        Z.Execute(vm, "SaveCommand", win);
        int group = Convert.ToInt32(Z.Sql("SELECT GroupID FROM hismembergroup WHERE ShopID=@p0 AND GroupName=@p1", shop, tag));
        var stored = Z.Rows("SELECT Filed, Val FROM groupcondition WHERE GroupID=@p0 ORDER BY Filed", group);
        Assert.Equal("MemberIntegral=100|1000 MemberOrderNum=>=|2", string.Join(" ", stored.Rows.Cast<DataRow>().Select(r => r[0] + "=" + r[1])));

        // The group's members, as its tree node loads them: its stored conditions, through the member query.
        object groupConditions = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.AddNewGroupViewModel").GetField("bllGC", Z.Any).FieldType);
        Assert.Equal(new[] { tag + "a" }, Idents(ByConditions(Z.Call(groupConditions, "GetModelList", "GroupID=" + group))));

        // Viewing the group shows its stored conditions, read-only.
        object info = New("Zenmetra.Models.HisMemberGroupInfo");
        Z.Set(info, "GroupID", group);
        object node = New("Zenmetra.ViewModels.PropertyNodeItem");
        Z.Set(node, "Tag", info);
        object view = GroupDialog(node, "Lock");
        Assert.Equal(2, Z.Get(view, "OrderNum"));
        Assert.Equal(2, Z.Get(view, "OrderNumCompareSelectedIndex"));
        Assert.Equal(1000d, Z.Get(view, "MaxIntegral"));
        Assert.False((bool)Z.Get(view, "OrderNumIsEnabled"));
    }

    [Fact]
    public void CustomerQuery_ClosesWithTrueAndItsConditionsSelectMembers()
    {
        int a = Member(tag + "a", "1", ""), b = Member(tag + "b", "2", ""), c = Member(tag + "c", "3", "");
        Z.Sql("UPDATE hismember SET MemberState='', MemberAddr='江苏省南京市' WHERE MemberId=@p0", b);
        Z.Sql("UPDATE hismember SET MemberState='江苏' WHERE MemberId=@p0", c);

        // The query dialog (Search mode): an area, then OK.
        object vm = GroupDialog(null, "Search");
        Z.Set(vm, "Area", "江苏省|上海市");
        object win = Z.Window();
        Z.Execute(vm, "SaveCommand", win);
        Assert.Equal(true, Z.Get(win, "DialogResult"));
        Assert.Equal(new[] { tag + "b", tag + "c" }, Idents(ByConditions(Z.Get(vm, "GroupConditionList"))));
        // A query stores nothing.
        Assert.Null(Z.Sql("SELECT GroupID FROM hismembergroup WHERE ShopID=@p0", shop));
    }

    [Fact]
    public void Group_SeededDormantConditionSelectsByLastPurchase()
    {
        // The groups a new shop gets store "<=|M-3": members whose last purchase is three months old or more.
        int a = Member(tag + "a", "1", ""), b = Member(tag + "b", "2", "");
        Trade(a, tag + "1", tag + "a", DateTime.Now.AddMonths(-4), 10, 1);
        Trade(b, tag + "2", tag + "b", DateTime.Now.AddDays(-4), 10, 1);
        object condition = New("Zenmetra.Models.GroupConditionInfo");
        Z.Set(condition, "Filed", "MemberLastBuyTime");
        Z.Set(condition, "Val", "<=|M-3");
        IList list = ListOf("Zenmetra.Models.GroupConditionInfo");
        list.Add(condition);
        Assert.Equal(new[] { tag + "a" }, Idents(ByConditions(list)));
    }

    IList Selected(params int[] ids)
    {
        IList members = ListOf("Zenmetra.Models.HisMemberInfo");
        foreach (object m in Items(ByConditions(null)).Where(m => ids.Contains((int)Z.Get(m, "MemberId")))) members.Add(m);
        return members;
    }

    [Fact]
    public void Remark_ReplacedOrAddedAsUrgent()
    {
        int a = Member(tag + "a", "1", ""), b = Member(tag + "b", "2", "");

        // SetMemo's view model on the selected members: the remark replaces theirs ...
        object vm = New("MemberRemarks.MemberRemarkViewModel", Selected(a, b));
        Z.Set(vm, "MemberRemark", " 老客户 ");
        Z.Execute(vm, "SaveCommand", Z.Window());
        Assert.Equal("老客户", Z.Sql("SELECT MemberRemark FROM hismember WHERE MemberId=@p0", b));
        // ... or, marked urgent, follows it.
        vm = New("MemberRemarks.MemberRemarkViewModel", Selected(a));
        Z.Set(vm, "IsEMemo", true);
        Z.Set(vm, "MemberRemark", "催发货");
        Z.Execute(vm, "SaveCommand", Z.Window());
        Assert.Equal("老客户[紧急]催发货", Z.Sql("SELECT MemberRemark FROM hismember WHERE MemberId=@p0", a));
        Assert.Equal("老客户", Z.Sql("SELECT MemberRemark FROM hismember WHERE MemberId=@p0", b));
    }

    [Fact]
    public void EditMember_SavesTheRegionPicked()
    {
        long id = 990000000L + new Random().Next(1000000) * 10;
        Z.Sql("INSERT INTO region (RegionId, Type, Name, ParentId) VALUES (@p0, 2, @p1, 1), (@p2, 3, @p3, @p0), (@p4, 4, @p5, @p2), (@p6, 4, @p7, @p2)",
            id, tag + "省", id + 1, tag + "市", id + 2, tag + "一区", id + 3, tag + "二区");
        int a = Member(tag + "a", "1", "");
        Z.Sql("UPDATE hismember SET MemberState=@p1, MemberCity=@p2, MemberDistrict=@p3 WHERE MemberId=@p0", a, tag + "省", tag + "市", tag + "一区");

        // MemberEdit's view model: the member's region is selected, another district is picked, saved.
        object vm = New("MemberRegionBinding.MemberRegionViewModel", Selected(a)[0]);
        Z.Call(vm, "SyncRegionFromMember");
        object region = Z.Get(vm, "RegionBingding");
        Assert.Equal(tag + "一区", Z.Get(region, "SelectedDistrictName"));
        Z.Call(region, "SelectDistrict", tag + "二区");
        Z.Execute(vm, "SaveActivityCommand", Z.Window());
        Assert.Equal(tag + "二区", Z.Sql("SELECT MemberDistrict FROM hismember WHERE MemberId=@p0", a));
        Assert.Equal(tag + "市", Z.Sql("SELECT MemberCity FROM hismember WHERE MemberId=@p0", a));
    }

    // ---- order history ----

    [Fact]
    public void History_ListsTheShopsTradesFiltersThemAndShowsEachOnesOrders()
    {
        int one = Trade(0, tag + "1", tag + "甲", DateTime.Now.AddDays(-3), 10, 1);
        Trade(0, tag + "2", tag + "乙", DateTime.Now.AddDays(-2), 10, 1);
        Trade(0, tag + "3", tag + "乙", DateTime.Now.AddMonths(-2), 10, 1);
        int two = Convert.ToInt32(Z.Sql("SELECT HisTradeId FROM tradehistory WHERE TradeNo=@p0", tag + "2"));
        Z.Sql("INSERT INTO orderhistory (HisTradeId, OrderNo, ItemName) VALUES (@p0, @p1, 'x'), (@p2, @p3, 'y')", one, tag + "o1", two, tag + "o2");

        // The page as OrderHistoryPageView makes it, on this shop (its Refresh reads the shop from
        // the main window): the last month's trades, with no filter text typed.
        object page = New("Zenmetra.ViewModels.OrderHistoryPageViewModel");
        Z.Call(page, "Init");
        object login = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.LoginInfo"));
        Z.Set(login, "ShopId", shop);
        Z.Set(page, "_loginLocal", login);
        Func<List<string>> list = () => Items(Z.Call(page, "GetHistoryTradeList")).Select(t => (string)Z.Get(t, "TradeNo")).OrderBy(x => x).ToList();
        Assert.Equal(new[] { tag + "1", tag + "2" }, list());
        // By trade number, then by buyer.
        Z.Set(page, "FilterContent", tag + "1");
        Assert.Equal(new[] { tag + "1" }, list());
        Z.Set(page, "FilterListSelectedIndex", 1);
        Z.Set(page, "FilterContent", "乙");
        Assert.Equal(new[] { tag + "2" }, list());

        // The selected trade's orders, and only its own.
        Z.Set(page, "TradeList", Activator.CreateInstance(Z.Get(page, "TradeList").GetType(), Z.Call(page, "GetHistoryTradeList")));
        Z.Set(page, "SelectedTrade", Items(Z.Get(page, "TradeList")).Single());
        Z.Execute(page, "SelectedTradeChangedCommand");
        Assert.Equal(new[] { tag + "o2" }, Items(Z.Get(page, "OrderList")).Select(o => (string)Z.Get(o, "OrderNo")));
    }

    [Fact]
    public void History_AdvancedSearchFiltersTheShopsHistoryOnItsColumns()
    {
        int one = Trade(0, tag + "1", tag + "甲", DateTime.Now.AddDays(-3), 120, 1);
        Trade(0, tag + "2", tag + "甲", DateTime.Now.AddDays(-2), 20, 1);
        Trade(0, tag + "3", tag + "乙", DateTime.Now.AddDays(-2), 150, 1);
        Trade(0, tag + "4", tag + "甲", DateTime.Now.AddMonths(-2), 150, 1);
        Z.Sql("UPDATE tradehistory SET DlyBillNo=@p1, ReceiverName=@p2 WHERE HisTradeId=@p0", one, tag + "d", tag + "收");

        // 高级查询 as the history page opens it: the window makes its view model when it loads; the buyer
        // and an amount of at least 100 are entered, then OK.
        object window = New("Zenmetra.AdvancedSearchForHistory");
        Z.Call(window, "OnLoaded", window, null);
        object search = Z.Get(window, "DataContext");
        Z.Set(search, "BuyerNick", tag + "甲");
        Z.Set(search, "SelectedOperatorMoney", Items(Z.Get(search, "ComparisonOperatorsMoney")).Single(o => (string)Z.Get(o, "ItemValue") == ">="));
        Z.Set(search, "TotolMoney", 100d);
        Z.Execute(search, "SaveCommand", window);
        Assert.Equal(true, Z.Get(window, "DialogResult"));

        // The page lists the shop's history trades under the window's filter (its shop clause, then the
        // filter): in the last month, of that buyer, worth 100 or more.
        object history = Z.Get(Z.T("Zenmetra.ViewModels.OrderHistoryPageViewModel"), "bllTrade");
        Func<string> listed = () => string.Join(",", Items(Z.Call(history, "GetModelList", string.Format(" ShopId={0}", shop) + Z.Get(window, "FilterCondition"))).Select(t => (string)Z.Get(t, "TradeNo")).OrderBy(x => x));
        Assert.Equal(tag + "1", listed());

        // The trade, receiver and waybill numbers name tradehistory's columns too.
        window = New("Zenmetra.AdvancedSearchForHistory");
        Z.Call(window, "OnLoaded", window, null);
        search = Z.Get(window, "DataContext");
        Z.Set(search, "TradeNo", tag + "1");
        Z.Set(search, "ReceiverName", tag + "收");
        Z.Set(search, "DlyBillNo", tag + "d");
        Z.Execute(search, "SaveCommand", window);
        Assert.Equal(tag + "1", listed());
    }

    [Fact]
    public void ClearHistory_RemovesTheTradesBeforeTheChosenMonthDayByDay()
    {
        int old = Trade(0, tag + "1", tag, DateTime.Now.AddMonths(-13), 10, 1);
        Trade(0, tag + "2", tag, DateTime.Now.AddMonths(-11), 10, 1);
        Z.Sql("INSERT INTO orderhistory (HisTradeId, OrderNo, ItemName) VALUES (@p0, @p1, 'x')", old, tag + "o1");

        // The dialog offers its months; "一年之前" clears up to a year ago.
        object vm = New("Zenmetra.ViewModels.ClearHistoryTradesViewModel");
        Z.Call(vm, "Init");
        object year = Items(Z.Get(vm, "ClearMonth")).Single(m => (string)Z.Get(m, "Name") == "一年之前");
        DateTime end = DateTime.Now.AddMonths(-1 * Convert.ToInt32(Z.Get(year, "Code")));

        // The progress window's view model clears the range a day at a time, then closes that
        // window, which needs the main window (absent here).
        object progress = New("Zenmetra.ViewModels.ClearHisTradesProgressViewModel", DateTime.Now.AddMonths(-13).AddDays(-2), end);
        Assert.Throws<NullReferenceException>(() => Z.Call(progress, "StartClearHis"));
        Assert.Equal(Z.Get(progress, "ProgressBarMaximum"), Z.Get(progress, "ProgressBarValue"));
        Assert.Null(Z.Sql("SELECT HisTradeId FROM tradehistory WHERE TradeNo=@p0", tag + "1"));
        Assert.Null(Z.Sql("SELECT OrderId FROM orderhistory WHERE OrderNo=@p0", tag + "o1"));
        Assert.NotNull(Z.Sql("SELECT HisTradeId FROM tradehistory WHERE TradeNo=@p0", tag + "2"));
    }

    // ---- statistics ----

    [Fact]
    public void ByDay_SumsTodaysTradesOfTheShop()
    {
        Trade(0, tag + "1", "甲", DateTime.Today.AddSeconds(1), 10.5, 2);
        Trade(0, tag + "2", "乙", DateTime.Today.AddSeconds(2), 20, 1);
        Trade(0, tag + "3", "乙", DateTime.Today.AddSeconds(3), 30, 3);
        Trade(0, tag + "4", "乙", DateTime.Today.AddMonths(-1).AddDays(-1), 99, 9);
        object vm = New("Zenmetra.ViewModels.Models.AnalyseByDayViewModel", shop);
        Z.Call(vm, "Init");
        object today = Items(Z.Get(vm, "AnalyseByDayPoints")).Single();
        Assert.Equal(DateTime.Today, Z.Get(today, "CreateTime"));
        Assert.Equal(60.5, Z.Get(today, "TradeMoney"));
        Assert.Equal(3, Z.Get(today, "TradeOrders"));
        Assert.Equal(2, Z.Get(today, "TradeUsers"));
        Assert.Equal(6d, Z.Get(today, "TradeCount"));
    }

    [Fact]
    public void ByCourier_CountsTheLastMonthsTradesPerCourier()
    {
        Trade(0, tag + "1", "甲", DateTime.Today.AddDays(-2), 1, 1, dly: "顺丰");
        Trade(0, tag + "2", "乙", DateTime.Today.AddDays(-3), 1, 1, dly: "顺丰");
        Trade(0, tag + "3", "丙", DateTime.Today.AddDays(-3), 1, 1);
        Trade(0, tag + "4", "丙", DateTime.Today.AddMonths(-2), 1, 1, dly: "圆通");
        object vm = New("Zenmetra.ViewModels.AnalyseByExpressCompanyViewModel", shop);
        Z.Call(vm, "Init");
        Assert.Equal(new[] { "顺丰=2", "其它=1" }, Items(Z.Get(vm, "AnalyseList")).Select(d => Z.Get(d, "DlyName") + "=" + Z.Get(d, "OrderCount")));
    }

    [Fact]
    public void ByArea_TotalsTheLastMonthsTradesPerProvince()
    {
        Trade(0, tag + "1", "甲", DateTime.Today.AddDays(-2), 10, 1, "浙江省");
        Trade(0, tag + "2", "甲", DateTime.Today.AddDays(-2), 5.25, 1, "浙江省");
        Trade(0, tag + "3", "乙", DateTime.Today.AddDays(-3), 7, 1, "江苏省");
        // The window formats its dates with a format string from the hidden table, that is, in the
        // general pattern of the culture: the program's (Chinese) culture gives dates MySQL reads.
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
        try
        {
            // AnalyseArea's view model, then its "最近一月" button.
            object vm = New("Zenmetra.Common.AnalyseViewModel", shop);
            Z.Call(vm, "Init");
            Z.Execute(vm, "DateChangeCommand", Enum.Parse(Z.T("Zenmetra.ViewModels.DateType"), "Month"));
            Assert.Equal(new[] { "江苏省 7 1/1", "浙江省 15.25 2/1" }, Items(Z.Get(vm, "AnalyseList"))
                .Select(a => Z.Get(a, "State") + " " + Z.Get(a, "TradeMoney") + " " + Z.Get(a, "TradeOrders") + "/" + Z.Get(a, "TradeUsers")).OrderBy(x => x));
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ByArea_CountsTheTradesOfTheRangesLastDay()
    {
        // "最近一月" ends today: a trade made today is in the range.
        Trade(0, tag + "1", "甲", DateTime.Today.AddSeconds(1), 12, 1, "浙江省");
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
        try
        {
            object vm = New("Zenmetra.Common.AnalyseViewModel", shop);
            Z.Execute(vm, "DateChangeCommand", Enum.Parse(Z.T("Zenmetra.ViewModels.DateType"), "Month"));
            Assert.Equal(new[] { "浙江省 12 1/1" }, Items(Z.Get(vm, "AnalyseList"))
                .Select(a => Z.Get(a, "State") + " " + Z.Get(a, "TradeMoney") + " " + Z.Get(a, "TradeOrders") + "/" + Z.Get(a, "TradeUsers")));
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Buyers_TotalsTheLastMonthsTradesPerBuyer()
    {
        Trade(0, tag + "1", tag + "甲", DateTime.Today.AddDays(-5), 10, 2);
        Trade(0, tag + "2", tag + "甲", DateTime.Today.AddDays(-2), 5, 1);
        Trade(0, tag + "3", tag + "乙", DateTime.Today.AddDays(-3), 7, 1);
        Trade(0, tag + "4", tag + "乙", DateTime.Today.AddMonths(-2), 70, 1);
        object vm = New("TradeAnalysis.BuyerAnalysisViewModel", shop);
        var raised = new List<string>();
        ((System.ComponentModel.INotifyPropertyChanged)vm).PropertyChanged += (s, e) => raised.Add(e.PropertyName);
        Z.Call(vm, "LoadDefaultRange");
        // The date fields bound to FromDate and ToDate are told of the default range.
        Assert.Contains("FromDate", raised);
        Assert.Contains("ToDate", raised);
        var rows = Items(Z.Get(vm, "AnalyseBuyerList")).ToDictionary(b => (string)Z.Get(b, "Account"));
        Assert.Equal(2, rows.Count);
        object first = rows[tag + "甲"];
        Assert.Equal(15d, Z.Get(first, "TradeMoney"));
        Assert.Equal(2, Z.Get(first, "TradeOrders"));
        Assert.Equal(3d, Z.Get(first, "TradeCount"));
        Assert.Equal(DateTime.Today.AddDays(-5), Z.Get(first, "FirstBuyTime"));
        Assert.Equal(DateTime.Today.AddDays(-2), Z.Get(first, "LastBuyTime"));
        Assert.Equal(7d, Z.Get(rows[tag + "乙"], "TradeMoney"));
    }

    [Fact]
    public void Buyers_CountsTheTradesOfTheRangesLastDay()
    {
        // The range ends today: a trade made today is in it.
        Trade(0, tag + "1", tag + "甲", DateTime.Today.AddSeconds(1), 12, 1);
        object vm = New("TradeAnalysis.BuyerAnalysisViewModel", shop);
        Z.Call(vm, "LoadDefaultRange");
        object buyer = Items(Z.Get(vm, "AnalyseBuyerList")).Single();
        Assert.Equal(tag + "甲", Z.Get(buyer, "Account"));
        Assert.Equal(12d, Z.Get(buyer, "TradeMoney"));
    }

    // ---- invoices ----

    /// <summary>Runs each task it is given on a background thread of its own, and ends those threads when
    /// disposed.</summary>
    sealed class OwnThreads : TaskScheduler, IDisposable
    {
        readonly List<Thread> threads = new List<Thread>();

        protected override void QueueTask(Task task)
        {
            var thread = new Thread(() => TryExecuteTask(task)) { IsBackground = true };
            lock (threads) threads.Add(thread);
            thread.Start();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return false; }

        protected override IEnumerable<Task> GetScheduledTasks() { return new Task[0]; }

        public void Dispose()
        {
            lock (threads) foreach (Thread thread in threads) thread.Abort();
        }
    }

    [Fact]
    public void Invoices_TheBatchStopsWhereTheShopIsNotTheAdvancedVersion()
    {
        Z.Sql("INSERT INTO invoicesetting (ShopIdent, PlatformCode, PayeeAddress, PayeeName, PayeeOperator, PayeeRegisterNo, CreateDate, LastModify, InvoiceShopIdent) " +
            "VALUES (@p0, 'TB', '', '', '', '', 0, 0, @p0)", tag);
        Z.Call(Z.T("LoginSupport.ShopLoader"), "LoadShopCollection");
        Z.Call(Z.T("LoginSupport.ShopLoader"), "PopulateShops");
        object login = Z.Call(Z.Call(Z.T("LoginSupport.ShopLoader"), "LoadShopCollection"), "Get", shop);
        IList trades = ListOf("Zenmetra.Models.TradeInfo");
        object trade = New("Zenmetra.Models.TradeInfo");
        Z.Set(trade, "TradeNo", tag + "1");
        Z.Set(trade, "ShopId", shop);
        trades.Add(trade);

        // The window's view model, as OpenInvoiceTrades opens it on the checked trades; then 开具发票.
        // The vendor's check leaves the shop without the advanced version: the trade fails there.
        // (The view model's result loop polls for as long as its window lives: here it runs on a thread of
        // the test's own, ended with the test, so that no pool thread of it is left when the runner unloads
        // the tests, which then can hang under Mono.)
        using (var loops = new OwnThreads())
        using (new RefusingServer())
        {
            object vm = Task.Factory.StartNew(() => New("Zenmetra.ViewModels.InvoiceTradesViewModel", trades, login), CancellationToken.None, TaskCreationOptions.None, loops).Result;
            Assert.Equal("共开具1", Z.Get(vm, "CounterStatusText"));
            Z.Execute(vm, "BatchInvoiceCommand");
            // The row and the total come from the progress handler: with no window's dispatcher to run it
            // before the end of the work, it may come after the button is enabled again.
            Assert.True(Z.WaitFor(() => (bool)Z.Get(vm, "BatchInvoiceEnable") && ((string)Z.Get(vm, "InvocieTotal")).Contains("成功"), 30));
            object row = Items(Z.Get(vm, "InvoiceTradesResult")).Single();
            Assert.Equal(tag + "1", Z.Get(row, "TradeNo"));
            Assert.Equal("Failed", Z.Get(row, "Status"));
            Assert.Equal("非高级版账户，不能开具发票", Z.Get(row, "Memo"));
            Assert.Equal("共开具1张发票,成功0张,失败1张", Z.Get(vm, "InvocieTotal"));
        }
        Assert.Null(Z.Sql("SELECT TradeNo FROM invoice WHERE ShopIdent=@p0", tag));
    }
}
