using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using Xunit;
using Zenmetra.Models;
using Zenmetra.ViewModels;

// Getting orders in, under Mono against the local MariaDB, without windows: each platform's download
// job as the shop list builds it after its dialog, run while the vendor's and the marketplaces' servers
// refuse; the saving side of a job handed a platform trade as its fetch would hand it over; search by
// number, reload and the batch refresh through their view models; the fixed-layout .xls import and the
// custom import. View models are made as their windows make them; where a view model keeps its window, the
// window is an uninitialized instance of its class (WPF can't run here) with the named control it reads.
public class DownloadTests : IDisposable
{
    private const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private readonly List<int> shops = new List<int>();

    public void Dispose()
    {
        foreach (int id in shops)
        {
            Z.Sql("DELETE o FROM `order` o JOIN trade t ON o.TradeId = t.TradeId WHERE t.ShopId = @p0", id);
            Z.Sql("DELETE FROM trade WHERE ShopId = @p0", id);
            Z.Sql("DELETE FROM shop WHERE ShopId = @p0", id);
        }
    }

    /// <summary>A shop of the given type in the shop table, and its login as the program loads it (the
    /// login's online check runs while the servers refuse).</summary>
    private LoginInfo Shop(string shopType)
    {
        string ident = "i20-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        int id = Convert.ToInt32(Z.Sql("INSERT INTO shop (ShopType, ShopIdent, ShopName, SellerId, SessionId, CreateTime) VALUES (@p0, @p1, @p1, 7020, 7020, NOW()); SELECT LAST_INSERT_ID()", shopType, ident));
        shops.Add(id);
        using (new RefusingServer())
        {
            var login = new LoginInfo(new Zenmetra.BLL.Shop().GetModel(id));
            login.SessionKey = "session-" + ident;
            login.Token = "token-" + ident;
            return login;
        }
    }

    /// <summary>An instance of a window class whose constructor isn't run (WPF can't load its XAML here).</summary>
    private static object Uninitialized(string type)
    {
        object o = FormatterServices.GetUninitializedObject(Z.T(type));
        // The dispatcher the stand-in's DispatcherObject would have taken in its constructor.
        Type.GetType("System.Windows.Threading.DispatcherObject, WindowsBase", true).GetField("dispatcher", Inst)
            .SetValue(o, Z.Get(Type.GetType("System.Windows.Threading.Dispatcher, WindowsBase", true), "CurrentDispatcher"));
        return o;
    }

    /// <summary>A platform's trade as its API's JSON gives it.</summary>
    private static object Json(string type, string json)
    {
        return JsonConvert.DeserializeObject(json.Replace('\'', '"'), Type.GetType(type, true));
    }

    private static DataTable Orders(int tradeId)
    {
        return Z.Rows("SELECT * FROM `order` WHERE TradeId = @p0 ORDER BY OrderId", tradeId);
    }

    /// <summary>A job as DownloadOrders builds it after its dialog: its range (the last week), the status list
    /// its dialog gives (one status; none for the jobs without one) and its login.</summary>
    private static object Job(string type, LoginInfo shop)
    {
        object job = Z.New(type);
        Z.Set(job, "FromDate", DateTime.Now.AddDays(-7));
        Z.Set(job, "ToDate", DateTime.Now.AddMinutes(-1));
        Z.Set(job, "Login", shop);
        switch (type)
        {
            case "TaobaoTradeSync.DeliveryFormFilter": Z.Set(job, "IsForceUpdate", true); Z.Call(job, "SetPageUrls", new List<string> { "WAIT_SELLER_SEND_GOODS" }); break;
            case "Zhe800TradeSync.TradeSyncTask": Z.Call(job, "SetStatusFilter", new List<int?> { 2 }); break;
            case "DealerOrderSync.DealerOrderSyncJob": Z.Call(job, "SetOrderStatuses", new List<long> { 1 }); break;
            case "FenxiaoOrderSync.FenxiaoOrderSyncTask": Z.Call(job, "SetTradeNoList", new List<string> { "WAIT_SELLER_SEND_GOODS" }); break;
            case "JdOrderSync.JdOrderSyncJob": Z.Call(job, "SetMessages", new List<string> { "WAIT_SELLER_STOCK_OUT" }); break;
            case "OrderSync.SellerOrderSyncJob": Z.Call(job, "SetTradeNos", new List<string> { "waitsellersend" }); break;
            case "XiaoDianTradeSync.TradeSyncWorker": Z.Call(job, "SetPendingItemIds", new List<string> { "2" }); break;
            case "MgjTradeSync.TradeSyncJob": Z.Set(job, "ShopIdents", new List<string> { "2" }); break;
            case "PddTradeSync.PddTradeSyncWorker": Z.Set(job, "OrderIds", new List<string> { "1" }); break;
            case "TradeSyncJobs.YouZanTradeSyncJob": Z.Set(job, "TradeIds", new List<string> { "WAIT_SELLER_SEND_GOODS" }); break;
        }
        return job;
    }

    /// <summary>The callbacks the shop list attaches to a job before it runs it.</summary>
    public sealed class JobEvents
    {
        public readonly List<string> Failures = new List<string>();
        public volatile bool Ended;

        public void OnFailed(object e) { lock (Failures) Failures.Add((string)Z.Get(e, "DownloadStatus")); }
        public void OnCompleted(object e) { Ended = true; }
    }

    private static void Attach(object job, string eventName, object target, string method)
    {
        EventInfo e = job.GetType().GetEvent(eventName);
        e.AddEventHandler(job, Delegate.CreateDelegate(e.EventHandlerType, target, target.GetType().GetMethod(method)));
    }

    // Each job built as DownloadOrders builds it ends on its own when its fetch is refused: the refusal
    // reaches the shop list's failure callback, and the saving side stops and reports (ShopChanged).
    [Theory]
    [InlineData("TaobaoTradeSync.DeliveryFormFilter", "TaoBao")]
    [InlineData("Zhe800TradeSync.TradeSyncTask", "Zhe800")]
    [InlineData("DealerOrderSync.DealerOrderSyncJob", "TaoBao")]
    [InlineData("FenxiaoOrderSync.FenxiaoOrderSyncTask", "TaoBao")]
    [InlineData("OrderImport.JdOrderState", "whd")]
    [InlineData("JdOrderSync.JdOrderSyncJob", "JD")]
    [InlineData("OrderSync.SellerOrderSyncJob", "1688")]
    [InlineData("XiaoDianTradeSync.TradeSyncWorker", "xiaodian")]
    [InlineData("ECShopTradeSync.TradeSyncWorker", "ecshop")]
    [InlineData("MatrixTradeSync.MatrixTradeSyncJob", "meilishuo")]
    [InlineData("TradeSync.FyTradeSyncWorker", "qmfx")]
    [InlineData("MatrixPushedTradeSync.TradeSyncService", "mogujie")]
    [InlineData("PddTradeSync.PddTradeSyncWorker", "PDD")]
    [InlineData("TradeSyncJobs.YouZanTradeSyncJob", "yz")]
    [InlineData("MgjTradeSync.TradeSyncJob", "MGJ")]
    [InlineData("FenXiaoWangTradeSync.TradeSyncWorker", "fxw")]
    [InlineData("JxTradeSync.TradeSyncWorker", "jx")]
    [InlineData("TradeSync.TradeSyncWorker", "youliang")]
    public void Job_EndsWhenItsFetchIsRefused(string jobType, string shopType)
    {
        LoginInfo shop = Shop(shopType);
        object job = Job(jobType, shop);
        var events = new JobEvents();
        Attach(job, "ShopChanged", events, "OnCompleted");
        Attach(job, "TradeListRequested", events, "OnFailed");
        using (new RefusingServer())
        {
            Z.Call(job, "RunSync");
            Z.WaitFor(() => events.Ended, 60);
        }
        Assert.True(events.Ended, jobType + " did not end");
        Assert.NotEmpty(events.Failures);
    }

    // The API server list: with none in the session yet, LoadServers takes the stored servers (shuffled) and
    // keeps them in the session for the calls that follow.
    [Fact]
    public void ServerList_LoadKeepsTheStoredServersInTheSession()
    {
        int id = 990000000 + new Random().Next(1000000);
        Type session = Z.T("Clock.SyncSession");
        object before = Z.Call(session, "GetApiServers");
        Z.Sql("INSERT INTO apiservers (ServerId, ServerAddress) VALUES (@p0, 'http://127.0.0.1:9/')", id);
        try
        {
            Z.Call(session, "SetApiServers", (object)null);
            Z.Call(Z.T("ServerSync.ServerSyncJob"), "LoadServers");
            var servers = (System.Collections.IEnumerable)Z.Call(session, "GetApiServers");
            Assert.NotNull(servers);
            bool found = false;
            foreach (object server in servers) found |= (int)Z.Get(server, "ServerId") == id;
            Assert.True(found);
        }
        finally
        {
            Z.Call(session, "SetApiServers", before);
            Z.Sql("DELETE FROM apiservers WHERE ServerId = @p0", id);
        }
    }

    // The Zhe800 job's saving side: an order is stored as a trade with its products as order lines, in line
    // with the other platforms' jobs (state, money, region); the same order coming back closed removes it.
    [Fact]
    public void Zhe800_StoresTheOrderItIsHanded_AndRemovesItWhenClosed()
    {
        LoginInfo shop = Shop("Zhe800");
        object job = Job("Zhe800TradeSync.TradeSyncTask", shop);
        string order = "{'id':'Z1001','status':2,'created_at':'2024-05-01 09:00:00','pay_time':'2024-05-01 09:05:00','updated_at':'2024-05-01 10:00:00','order_price':'30','postage':'5','goods_price':25,'nickname':'buyer','address':{'name':'Li','province':'浙江省','city':'杭州市','county':'西湖区','address':'文三路1号','phone':'13800000000'},'products':[{'id':'P1','name':'Cup','count':2,'price':'12.5','sku_num':'S1'},{'id':'P2','name':'Lid','count':1,'price':'5','sku_num':'S2'}]}";
        Z.Call(job, "UpdateWeLocal", Json("Zenmetra.ViewModels.Models.Zhe800Models.Order, Zenmetra", order));

        DataTable trade = Z.Rows("SELECT * FROM trade WHERE ShopId = @p0 AND TradeNo = 'Z1001'", shop.ShopId);
        Assert.Equal(1, trade.Rows.Count);
        Assert.Equal((int)TradeStatus.WaitSellerSendGoods, Convert.ToInt32(trade.Rows[0]["StateInt"]));
        Assert.Equal(30.0, Convert.ToDouble(trade.Rows[0]["TotalCash"]));
        Assert.Equal(30.0, Convert.ToDouble(trade.Rows[0]["SellerRecvRefund"]));
        Assert.Equal(25.0, Convert.ToDouble(trade.Rows[0]["GoodsMoney"]));
        Assert.Equal(3, Convert.ToInt32(trade.Rows[0]["GoodsAmount"]));
        DataTable orders = Orders(Convert.ToInt32(trade.Rows[0]["TradeId"]));
        Assert.Equal(2, orders.Rows.Count);
        Assert.Equal("Cup", orders.Rows[0]["ItemName"]);
        Assert.Equal(2, Convert.ToInt32(orders.Rows[0]["DealCount"]));

        Z.Call(job, "UpdateWeLocal", Json("Zenmetra.ViewModels.Models.Zhe800Models.Order, Zenmetra", order.Replace("'status':2", "'status':5")));
        Assert.Equal(0L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM trade WHERE ShopId = @p0 AND TradeNo IN ('Z1001')", shop.ShopId)));
    }

    // The Taobao changed-trade sync's update of a stored trade in a merged package: a receiver that comes back
    // unchanged leaves the trade in its package; a changed one flags the trade and takes it out.
    [Fact]
    public void ChangedTradeSync_TradeKeepsItsPackageUntilItsReceiverChanges()
    {
        LoginInfo shop = Shop("TaoBao");
        long mergedId = 900000000L + shop.ShopId;
        var t = new TradeInfo
        {
            TradeNo = "C" + shop.ShopId, ShopId = shop.ShopId, ShopType = shop.ShopType, ShopIdent = shop.ShopIdent, BuyerIdent = "buyer",
            ReceiverName = "Li", ReceiverState = "浙江省", ReceiverCity = "杭州市", ReceiverDistrict = "西湖区", ReceiverAddress = "文三路1号",
            ReceiverMobile = "13800000000", CreateTime = DateTime.Now, PayTime = DateTime.Now, LastUpdateTime = DateTime.Now
        };
        t.TradeId = new Zenmetra.BLL.Trade().Add(t);
        Z.Sql("UPDATE trade SET MergedId = @p0 WHERE TradeId = @p1", mergedId, t.TradeId);
        long packageId = Convert.ToInt64(Z.Sql("INSERT INTO package (MergedId) VALUES (@p0); SELECT LAST_INSERT_ID()", mergedId));
        int orderId = new Zenmetra.BLL.Order().Add(new OrderInfo { TradeId = t.TradeId, OrderNo = "C" + shop.ShopId + "o", ItemCode = "item", ItemName = "goods", DealCount = 1 });
        Z.Sql("INSERT INTO packageitem (PackageId, TradeId, OrderId, GoodsId, DealCount) VALUES (@p0, @p1, @p2, 'item', 1)", packageId, t.TradeId, orderId);
        try
        {
            object worker = Z.New("TaobaoChangedTradeSync.TradeSyncWorker", shop);
            object trade = Activator.CreateInstance(Type.GetType("Top.Api.Domain.Trade, TopSdk", true));
            foreach (var field in new[] { "Status=WAIT_SELLER_SEND_GOODS", "BuyerNick=buyer", "ReceiverName=Li", "ReceiverState=浙江省", "ReceiverCity=杭州市", "ReceiverDistrict=西湖区", "ReceiverAddress=文三路1号", "ReceiverMobile=13800000000" })
                Z.Set(trade, field.Split('=')[0], field.Split('=')[1]);
            Func<long> items = () => Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM packageitem WHERE PackageId = @p0 AND TradeId = @p1", packageId, t.TradeId));

            // The receiver is compared first; the status step after it builds its table from hidden strings
            // (empty here) and stops on their duplicate key.
            TradeInfo stored = new Zenmetra.BLL.Trade().GetByTradeNo(shop.ShopId, t.TradeNo);
            Assert.Throws<ArgumentException>(() => Z.Call(worker, "UpdateLocalTrade", trade, stored, false));
            Assert.Equal(1L, items());
            Assert.False(stored.IsNewAddr);

            Z.Set(trade, "ReceiverAddress", "文三路2号");
            Assert.Throws<ArgumentException>(() => Z.Call(worker, "UpdateLocalTrade", trade, stored, false));
            Assert.Equal(0L, items());
            Assert.True(stored.IsNewAddr);
        }
        finally
        {
            Z.Sql("DELETE FROM packageitem WHERE PackageId = @p0", packageId);
            Z.Sql("DELETE FROM oplog WHERE OpId = @p0 AND OpType = 0", packageId);
            Z.Sql("DELETE FROM package WHERE PackageId = @p0", packageId);
        }
    }

    // The Mogujie job's saving side: an order it is handed again while it waits for the seller to ship keeps
    // its stored trade; the same order coming back closed removes it.
    [Fact]
    public void Mogujie_KeepsAStoredOrderWaitingToShip_AndRemovesItWhenClosed()
    {
        LoginInfo shop = Shop("MGJ");
        object job = Job("MgjTradeSync.TradeSyncJob", shop);
        new Zenmetra.BLL.Trade().Add(new TradeInfo { TradeNo = "7001", ShopId = shop.ShopId, ShopType = shop.ShopType, ShopIdent = shop.ShopIdent, Visible = true,
            CreateTime = DateTime.Now, PayTime = DateTime.Now, EndTime = DateTime.Now, ConsignTime = DateTime.Now, LastUpdateTime = DateTime.Now });
        string order = "{'shopOrderId':7001,'orderStatus':'WAIT_SELLER_SEND_GOODS','shopOrderPrice':2000,'createdStr':'2024-05-01 09:00:00','payTimeStr':'2024-05-01 09:05:00','receiverName':'Li','itemOrderInfos':[{'itemOrderId':70011,'title':'Cup','number':2,'price':1250,'nowPrice':1000}]}";
        Z.Call(job, "StoreSyncKnowledge", Json("Zenmetra.Services.MGJ.XiaoDianTrade, Zenmetra", order));
        Assert.Equal(1L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM trade WHERE ShopId = @p0 AND TradeNo = '7001'", shop.ShopId)));

        Z.Call(job, "StoreSyncKnowledge", Json("Zenmetra.Services.MGJ.XiaoDianTrade, Zenmetra", order.Replace("WAIT_SELLER_SEND_GOODS", "TRADE_CLOSED")));
        Assert.Equal(0L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM trade WHERE ShopId = @p0 AND TradeNo = '7001'", shop.ShopId)));
    }

    // The Matrix job's saving of a trade's lines (its trade row is saved first, in the same transaction): a
    // line's order number is its order id followed by its SKU id, also for an order id of eleven digits.
    [Fact]
    public void Matrix_StoresTheLineNumberOfALongOrderId()
    {
        LoginInfo shop = Shop("meilishuo");
        object job = Job("MatrixTradeSync.MatrixTradeSyncJob", shop);
        int tradeId = new Zenmetra.BLL.Trade().Add(new TradeInfo { TradeNo = "M6101", ShopId = shop.ShopId, ShopType = shop.ShopType, ShopIdent = shop.ShopIdent, Visible = true,
            CreateTime = DateTime.Now, PayTime = DateTime.Now, EndTime = DateTime.Now, ConsignTime = DateTime.Now, LastUpdateTime = DateTime.Now });
        string line = "{'oid':12345678901,'iid':7,'title':'Cup','price':12.5,'items_num':2,'order_items':{'order_item':[{'sku_id':'45','bn':'S1','status':'ok'}]}}";
        using (var tran = Zenmetra.BLL.DbAccess.GetDbTransaction())
        using (tran.Connection)
        {
            Z.Call(job, "SaveOrder", Json("Zenmetra.ViewModels.Models.MatrixOrderV2, Zenmetra", line), tradeId, tran);
            tran.Commit();
        }

        DataTable orders = Orders(tradeId);
        Assert.Equal(1, orders.Rows.Count);
        Assert.Equal("123456789010000000045", orders.Rows[0]["OrderNo"]);
    }

    // The refund sync started at a Taobao sign-in, on the service's clock at noon (past the day's first
    // window): a window whose refund query is refused writes no progress past it, so it is queried again,
    // and the pass ends there.
    [Fact]
    public void RefundSync_RefusedWindowWritesNoProgress()
    {
        Type clock = Z.T("Clock.SyncSession");
        object offset = Z.Get(clock, "localUtcOffset");
        Z.Call(clock, "SetLocalUtcOffset", DateTime.Today.AddHours(12) - DateTime.Now);
        try { RefusedRefundPassWritesNoProgress("RefundSyncLoop"); }
        finally { Z.Call(clock, "SetLocalUtcOffset", offset); }
    }

    // The refund history sync (the last three days, a day a pass, from TOP's received-refunds query): a day
    // whose query is refused writes no progress past it, and the sync ends there.
    [Fact]
    public void RefundHistory_RefusedDayWritesNoProgress()
    {
        RefusedRefundPassWritesNoProgress("SyncHistoryRefunds");
    }

    // Runs one pass of the refund service of a signed-in Taobao shop against a refusing server: the pass
    // ends, and no progress file is written.
    private void RefusedRefundPassWritesNoProgress(string pass)
    {
        string ini = Path.Combine(Path.GetTempPath(), "i67-" + Guid.NewGuid().ToString("N") + ".ini");
        try
        {
            LoginInfo shop = Shop("TaoBao");
            Z.Set(shop, "isOnline", true);
            Z.Set(shop, "lastSendTradesTime", Z.Call(Z.T("Clock.SyncSession"), "GetLocalNow"));
            object service = Z.New("RefundSync.RefundSyncService", shop);
            Z.Set(service, "iniPath", ini);
            var run = new System.Threading.Thread(() => Z.Call(service, pass)) { IsBackground = true };
            using (new RefusingServer())
            {
                run.Start();
                Assert.True(run.Join(TimeSpan.FromSeconds(60)), pass + " did not end");
            }
            Assert.False(File.Exists(ini));
        }
        finally
        {
            File.Delete(ini);
        }
    }

    // Search by Taobao number (menu, Taobao and 1688 dialogs): the view model as its window makes it. More
    // than 100 numbers are turned down before any call; a search the vendor refuses ends on its message.
    [Fact]
    public void SearchByTaobaoNumber_RefusedSearchEndsOnItsMessage()
    {
        LoginInfo shop = Shop("TaoBao");
        object window = Uninitialized("Zenmetra.SearchTradeForTradeNo");
        Z.Set(window, "message", Activator.CreateInstance(Type.GetType("System.Windows.Controls.TextBox, PresentationFramework", true)));
        object vm = Z.New("Zenmetra.ViewModels.SearchTradeForTradeNoViewModel", window);
        Z.Set(vm, "SelectShopItem", shop);
        object search = Z.Get(vm, "DownloadTradeCommand");

        Z.Set(vm, "TextInfo", string.Join(",", new string[101]));
        Z.Call(search, "Execute", (object)null);
        Assert.Equal("Red", Z.Get(vm, "MsgBrush"));
        Assert.Equal("", Z.Get(vm, "Text"));

        Z.Set(vm, "TextInfo", "3001,3002");
        using (new RefusingServer())
        {
            Z.Call(search, "Execute", (object)null);
        }
        Assert.Equal(" 获取订单失败.", Z.Get(vm, "Text"));
        Assert.Equal("Red", Z.Get(vm, "MsgBrush"));
        Assert.Equal(0L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM trade WHERE ShopId = @p0 AND TradeNo IN ('3001', '3002')", shop.ShopId)));
    }

    // Search by PDD number (PDD and Youzan dialogs): a number list with a non-digit entry is turned down; a
    // valid list runs on the worker, one result row per number, each the refusal of the PDD call.
    [Fact]
    public void SearchByPddNumber_WorkerReportsEachRefusedNumber()
    {
        LoginInfo shop = Shop("PDD");
        shop.ApiLicence = "licence";
        object vm = Z.New("Zenmetra.ViewModels.SearchTradeForPDDTradeNoViewModel", Uninitialized("Zenmetra.SearchTradeForPDDTradeNo"));
        Z.Set(vm, "SelectShopItem", shop);
        var results = (System.Collections.IList)Z.Get(vm, "SearchPDDOrderResult");
        object search = Z.Get(vm, "DownloadTradeCommand");

        Z.Set(vm, "OrderNos", "4001,40x2");
        Z.Call(search, "Execute", (object)null);
        Assert.True((bool)Z.Get(vm, "DownloadIsEnable"));
        Assert.Equal(0, (int)Z.Get(vm, "TabControlSelectedIndex"));

        Z.Set(vm, "OrderNos", "4001,4002,");
        using (new RefusingServer())
        {
            Z.Call(search, "Execute", (object)null);
            Assert.Equal(1, (int)Z.Get(vm, "TabControlSelectedIndex"));
            Z.WaitFor(() => (string)Z.Get(vm, "SearchState") == "查询完成", 60);
        }
        Assert.True((bool)Z.Get(vm, "DownloadIsEnable"));
        Assert.Equal(2, results.Count);
        foreach (object row in results)
            Assert.StartsWith("通过拼多多接口获取交易数据失败", (string)Z.Get(row, "ErrorMsg"));
        Assert.Equal(0L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM trade WHERE ShopId = @p0 AND TradeNo IN ('4001', '4002')", shop.ShopId)));
    }

    private static TradeInfo StoredTrade(LoginInfo shop, string tradeNo)
    {
        int id = Convert.ToInt32(Z.Sql("INSERT INTO trade (TradeNo, ShopId, ShopType, ShopIdent, BuyerIdent, CreateTime) VALUES (@p0, @p1, @p2, @p3, 'buyer', '2024-05-01 09:00:00'); SELECT LAST_INSERT_ID()", tradeNo, shop.ShopId, shop.ShopType, shop.ShopIdent));
        return new TradeInfo { TradeId = id, TradeNo = tradeNo, ShopId = shop.ShopId, ShopType = shop.ShopType, ShopIdent = shop.ShopIdent, BuyerIdent = "buyer", CreateTime = new DateTime(2024, 5, 1, 9, 0, 0) };
    }

    // Reloading checked trades (order page): the view model starts the reload as it is made; a trade the
    // vendor won't give back ends the batch on its message and is left as it was, and the dialog's OK is
    // enabled again.
    [Fact]
    public void Reload_RefusedTradeEndsTheBatchUnchanged()
    {
        LoginInfo shop = Shop("TaoBao");
        TradeInfo trade = StoredTrade(shop, "5001");
        object vm;
        using (new RefusingServer())
        {
            vm = Z.New("Zenmetra.ViewModels.TradeReloadProcessViewModel", new List<TradeInfo> { trade }, shop);
            Z.WaitFor(() => Z.Get(vm, "TextMsg") != null, 60);
        }
        Assert.Equal("【5001】处理失败。", Z.Get(vm, "TextMsg"));
        Assert.True(Z.WaitFor(() => (bool)Z.Get(vm, "IsEnable"), 5));
        Assert.Equal(1, (int)Z.Get(vm, "MaxNumber"));
        Assert.Equal("buyer", Z.Sql("SELECT BuyerIdent FROM trade WHERE TradeId = @p0", trade.TradeId));
        Assert.Equal(0, Orders(trade.TradeId).Rows.Count);
    }

    // The batch refresh (BatchEditTrade: its view model on the window, the trades, BeginSync; then 刷新): for
    // an offline Taobao shop the sign-in refresh is queued on the window's dispatcher, and the trade the vendor
    // won't give back ends the run on its message, the trade left as it was.
    [Fact]
    public void BatchRefresh_QueuesTheSignInOnItsWindow_RefusedTradeEndsTheRun()
    {
        LoginInfo shop = Shop("TaoBao");
        TradeInfo trade = StoredTrade(shop, "5101");
        object shops;
        using (new RefusingServer())
        {
            shops = Z.Call(Z.T("LoginSupport.ShopLoader"), "LoadShopCollection");
            Z.Call(shops, "PushOne", shop);
        }
        try
        {
            object window = Z.Window();
            object vm = Z.New("OrderFulfillment.TradeSyncViewModel", window);
            Z.Call(vm, "SetTrades", new List<TradeInfo> { trade });
            Z.Call(vm, "BeginSync");
            Assert.True((bool)Z.Get(vm, "IsEnable"));
            using (var server = new RefusingServer())
            {
                Z.Execute(vm, "ReloadCommand", window);
                Assert.True(Z.WaitFor(() => (bool)Z.Get(vm, "IsEnable") && (int)Z.Get(vm, "Value") == 1, 60));
                int asked = server.Requests.Count;

                // The window's dispatcher runs what was queued on it: the shop's sign-in refresh, which
                // asks the vendor.
                object dispatcher = Z.Get(window, "Dispatcher");
                Type dispatcherType = dispatcher.GetType();
                object frame = Activator.CreateInstance(Type.GetType("System.Windows.Threading.DispatcherFrame, WindowsBase", true));
                Action stop = () => Z.Set(frame, "Continue", false);
                dispatcherType.GetMethod("BeginInvoke", new[] { typeof(Delegate), typeof(object[]) }).Invoke(dispatcher, new object[] { stop, new object[0] });
                dispatcherType.GetMethod("PushFrame").Invoke(null, new[] { frame });
                Assert.Equal(asked + 1, server.Requests.Count);
            }
            Assert.Equal("buyer", Z.Sql("SELECT BuyerIdent FROM trade WHERE TradeId = @p0", trade.TradeId));
            Assert.Equal(0, Orders(trade.TradeId).Rows.Count);
        }
        finally
        {
            Z.Call(shops, "RemoveOne", shop);
        }
    }

    /// <summary>An .xls in the importer's fixed layout: header, then per order a row with its number (column
    /// 0), buyer, post fee, receiver and goods (13 title, 14 sku, 15 price, 16 count, 17 discount); a goods
    /// row below an order with no number belongs to it.</summary>
    private static string OrderSheet(params object[][] rows)
    {
        var book = new HSSFWorkbook();
        var sheet = book.CreateSheet("订单");
        sheet.CreateRow(0).CreateCell(0).SetCellValue("订单号");
        for (int r = 0; r < rows.Length; r++)
        {
            var row = sheet.CreateRow(r + 1);
            for (int c = 0; c < rows[r].Length; c++)
            {
                if (rows[r][c] is double) row.CreateCell(c).SetCellValue((double)rows[r][c]);
                else if (rows[r][c] != null) row.CreateCell(c).SetCellValue((string)rows[r][c]);
            }
        }
        string path = Path.Combine(Path.GetTempPath(), "i20-" + Guid.NewGuid().ToString("N") + ".xls");
        using (var file = File.Create(path)) book.Write(file);
        return path;
    }

    private static object ImportOrderViewModel(string path)
    {
        // The importer steps its progress through the main window's dispatcher.
        Z.Set(Z.T("Zenmetra.MainWindow"), "mainWin", Uninitialized("Zenmetra.MainWindow"));
        object vm = Z.New("Zenmetra.ViewModels.ImportOrderViewModel");
        Z.Call(vm, "Init");
        Z.Set(vm, "FilePath", path);
        return vm;
    }

    // The fixed-layout .xls importer: the orders of the sheet land in trade (shop -100) with their goods rows
    // as order lines; a sheet with a row that has a buyer but no order number is turned down whole.
    [Fact]
    public void ImportOrder_StoresTheSheetsOrders_AndRejectsARowWithoutNumber()
    {
        string a = "i20-" + Guid.NewGuid().ToString("N").Substring(0, 10), b = a + "b";
        try
        {
            object[] order = { a, "buyer-a", 5.0, "", "Li", "浙江", "杭州", "西湖", "文三路1号", "310000", "13800000000", "", "", "Cup", "Red", 12.5, 2.0, 1.0 };
            object[] goods = new object[18];
            goods[13] = "Lid"; goods[15] = 5.0; goods[16] = 1.0;
            object[] other = (object[])order.Clone();
            other[0] = b; other[13] = "Pen"; other[16] = 3.0; other[17] = null;
            object vm = ImportOrderViewModel(OrderSheet(order, goods, other));
            Z.Call(vm, "ProcessData");
            Assert.Equal("导入成功！", Z.Get(vm, "Status"));

            DataTable trade = Z.Rows("SELECT * FROM trade WHERE ShopId = -100 AND TradeNo = @p0", a);
            Assert.Equal(1, trade.Rows.Count);
            Assert.Equal("Cup,Lid", trade.Rows[0]["GoodsTitle"]);
            Assert.Equal(3, Convert.ToInt32(trade.Rows[0]["GoodsAmount"]));
            Assert.Equal(29.0, Convert.ToDouble(trade.Rows[0]["TotalCash"]));
            DataTable orders = Orders(Convert.ToInt32(trade.Rows[0]["TradeId"]));
            Assert.Equal(2, orders.Rows.Count);
            Assert.Equal("Red", orders.Rows[0]["StockAttr"]);
            Assert.Equal(1, Z.Rows("SELECT * FROM trade WHERE ShopId = -100 AND TradeNo = @p0", b).Rows.Count);

            string c = a + "c";
            object[] unnumbered = (object[])order.Clone();
            unnumbered[0] = null;
            other[0] = c;
            vm = ImportOrderViewModel(OrderSheet(other, unnumbered));
            Z.Call(vm, "ProcessData");
            Assert.Equal("订单号不能为空.", Z.Get(vm, "Status"));
            Assert.False((bool)Z.Get(vm, "IsProcessing"));
            Assert.Equal(0, Z.Rows("SELECT * FROM trade WHERE ShopId = -100 AND TradeNo = @p0", c).Rows.Count);
        }
        finally
        {
            Z.Sql("DELETE o FROM `order` o JOIN trade t ON o.TradeId = t.TradeId WHERE t.ShopId = -100 AND t.TradeNo LIKE @p0", a + "%");
            Z.Sql("DELETE FROM trade WHERE ShopId = -100 AND TradeNo LIKE @p0", a + "%");
        }
    }

    // A price or count cell that is there but blank counts as none, on an order row and on a goods row below it.
    [Fact]
    public void ImportOrder_ABlankPriceOrCountCellCountsAsNone()
    {
        string a = "i20-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        try
        {
            object[] order = { a, "buyer-a", 5.0, "", "Li", "浙江", "杭州", "西湖", "文三路1号", "310000", "13800000000", "", "", "Cup", "Red", "", 2.0, null };
            object[] goods = new object[18];
            goods[13] = "Lid"; goods[15] = 5.0; goods[16] = "";
            object vm = ImportOrderViewModel(OrderSheet(order, goods));
            Z.Call(vm, "ProcessData");
            Assert.Equal("导入成功！", Z.Get(vm, "Status"));

            DataTable trade = Z.Rows("SELECT * FROM trade WHERE ShopId = -100 AND TradeNo = @p0", a);
            Assert.Equal(1, trade.Rows.Count);
            Assert.Equal("Cup,Lid", trade.Rows[0]["GoodsTitle"]);
            Assert.Equal(2, Convert.ToInt32(trade.Rows[0]["GoodsAmount"]));
            Assert.Equal(0.0, Convert.ToDouble(trade.Rows[0]["TotalCash"]));
            Assert.Equal(2, Orders(Convert.ToInt32(trade.Rows[0]["TradeId"])).Rows.Count);
        }
        finally
        {
            Z.Sql("DELETE o FROM `order` o JOIN trade t ON o.TradeId = t.TradeId WHERE t.ShopId = -100 AND t.TradeNo = @p0", a);
            Z.Sql("DELETE FROM trade WHERE ShopId = -100 AND TradeNo = @p0", a);
        }
    }

    // The custom import (menu ImportTrade): the view model as its window makes it, a CSV and the template's
    // column choices as the template window hands them over. The template's column names come from the hidden
    // table and are all empty, so every choice maps to the trade number and the goods column stays unmapped:
    // the first pass stops on the first data row and the import is given back, nothing read or stored.
    [Fact]
    public void CustomImport_StopsWhereItsEmptyColumnKeysLeaveTheGoodsUnmapped()
    {
        string path = Path.Combine(Path.GetTempPath(), "i20-" + Guid.NewGuid().ToString("N") + ".csv");
        File.WriteAllText(path, "订单号,商品名称,数量\r\n7001,Cup,2\r\n", System.Text.Encoding.Default);
        object vm = Z.New("Zenmetra.ViewModels.CustomTradeImportViewModel", Z.Window());
        Z.Set(vm, "FilePath", path);
        Type columnType = Z.T("Zenmetra.ViewModels.Models.ComBoxEditData");
        var columns = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(columnType));
        foreach (string header in new[] { "订单号", "商品名称", "数量" })
            columns.Add(Activator.CreateInstance(columnType, "", "", new System.Collections.ObjectModel.ObservableCollection<string>(), header, "Black"));

        Z.Call(vm, "StartImport", columns, "csv", "", 1, "", true);
        Z.WaitFor(() => (bool)Z.Get(vm, "BtnEnabled") && !(bool)Z.Get(vm, "IsImporting"), 30);
        Assert.False((bool)Z.Get(vm, "IsImporting"));
        Assert.Equal(0, ((System.Collections.ICollection)Z.Get(vm, "TradeList")).Count);
        Assert.Equal(0L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM trade WHERE TradeNo = '7001' AND ShopId = -100")));
    }

    // The custom import of a file that can't be opened (gone after it was picked): the error is shown and
    // the import is given back, so another can be started.
    [Fact]
    public void CustomImport_AFileThatCannotBeOpenedGivesTheImportBack()
    {
        string path = Path.Combine(Path.GetTempPath(), "i41-" + Guid.NewGuid().ToString("N") + ".csv");
        object vm = Z.New("Zenmetra.ViewModels.CustomTradeImportViewModel", Z.Window());
        Z.Set(vm, "FilePath", path);
        Type columnType = Z.T("Zenmetra.ViewModels.Models.ComBoxEditData");
        var columns = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(columnType));
        columns.Add(Activator.CreateInstance(columnType, "", "", new System.Collections.ObjectModel.ObservableCollection<string>(), "订单号", "Black"));

        Z.Call(vm, "StartImport", columns, "csv", "", 1, "", true);
        Z.WaitFor(() => (bool)Z.Get(vm, "IsImporting"), 10);
        Z.WaitFor(() => (bool)Z.Get(vm, "BtnEnabled") && !(bool)Z.Get(vm, "IsImporting"), 15);
        Assert.False((bool)Z.Get(vm, "IsImporting"));
        Assert.True((bool)Z.Get(vm, "BtnEnabled"));
    }

    // 添加 with generated numbers asks SelectTimes how many trades to add: the 3倍 chosen there stores three
    // trades of the buyer, each under a number of its own, with its goods row and the city picked in the combos.
    [Fact]
    public void CustomImport_AddsAsManyTradesAsChosenInSelectTimes()
    {
        string buyer = "i27-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        long id = 980000000L + new Random().Next(1000000) * 2;
        Z.Sql("INSERT INTO region (RegionId, Type, Name, ParentId) VALUES (@p0, 2, @p1, 1), (@p2, 3, @p3, @p0)", id, buyer + "省", id + 1, buyer + "市");
        object vm = Z.New("Zenmetra.ViewModels.CustomTradeImportViewModel", Z.Window());
        Z.Set(vm, "IsChecked", true);
        Z.Set(vm, "BuyerName", buyer);
        Z.Set(vm, "Mobile", "13800000000");
        Z.Set(vm, "Address", "科技园");
        object region = Z.Get(vm, "RegionBingding");
        Z.Call(region, "SelectState", buyer + "省");
        Z.Call(region, "SelectCity", buyer + "市");
        Z.Set(((System.Collections.IList)Z.Get(vm, "ImportModels"))[0], "GoodsName", "Cup");
        Z.Answer(dialog =>
        {
            object times = Z.Get(dialog, "ViewModel");
            Z.Set(times, "TimesSelectIndex", 2);
            Z.Execute(times, "TimesChangedCommand");
            Z.Execute(times, "SaveCommand", dialog);
        });
        try
        {
            Z.Execute(vm, "AddTradeCommnad");
            var trades = Z.Rows("SELECT TradeNo, (SELECT COUNT(*) FROM `order` o WHERE o.TradeId = t.TradeId AND o.ItemName = 'Cup') AS Goods FROM trade t WHERE ShopId = -100 AND BuyerName = @p0 AND ReceiverCity = @p1", buyer, buyer + "市");
            Assert.Equal(3, trades.Rows.Count);
            Assert.Equal(3, new HashSet<string>(new[] { (string)trades.Rows[0][0], (string)trades.Rows[1][0], (string)trades.Rows[2][0] }).Count);
            foreach (DataRow row in trades.Rows) Assert.Equal(1L, Convert.ToInt64(row["Goods"]));
        }
        finally
        {
            Z.Answer(null);
            Z.Sql("DELETE o FROM `order` o JOIN trade t ON o.TradeId = t.TradeId WHERE t.ShopId = -100 AND t.BuyerName = @p0", buyer);
            Z.Sql("DELETE FROM trade WHERE ShopId = -100 AND BuyerName = @p0", buyer);
            Z.Sql("DELETE FROM region WHERE RegionId BETWEEN @p0 AND @p0 + 1", id);
        }
    }

    // SelectTimes' 自定义: the number entered there is how many trades 添加 stores, not one more.
    [Fact]
    public void CustomImport_AddsTheCustomNumberEnteredInSelectTimes()
    {
        string buyer = "i37-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        long id = 980000000L + new Random().Next(1000000) * 2;
        Z.Sql("INSERT INTO region (RegionId, Type, Name, ParentId) VALUES (@p0, 2, @p1, 1), (@p2, 3, @p3, @p0)", id, buyer + "省", id + 1, buyer + "市");
        object vm = Z.New("Zenmetra.ViewModels.CustomTradeImportViewModel", Z.Window());
        Z.Set(vm, "IsChecked", true);
        Z.Set(vm, "BuyerName", buyer);
        Z.Set(vm, "Mobile", "13800000000");
        Z.Set(vm, "Address", "科技园");
        object region = Z.Get(vm, "RegionBingding");
        Z.Call(region, "SelectState", buyer + "省");
        Z.Call(region, "SelectCity", buyer + "市");
        Z.Set(((System.Collections.IList)Z.Get(vm, "ImportModels"))[0], "GoodsName", "Cup");
        Z.Answer(dialog =>
        {
            object times = Z.Get(dialog, "ViewModel");
            Z.Set(times, "TimesSelectIndex", 8);
            Z.Execute(times, "TimesChangedCommand");
            Z.Set(times, "Number", 2);
            Z.Execute(times, "SaveCommand", dialog);
        });
        try
        {
            Z.Execute(vm, "AddTradeCommnad");
            Assert.Equal(2L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM trade WHERE ShopId = -100 AND BuyerName = @p0", buyer)));
        }
        finally
        {
            Z.Answer(null);
            Z.Sql("DELETE o FROM `order` o JOIN trade t ON o.TradeId = t.TradeId WHERE t.ShopId = -100 AND t.BuyerName = @p0", buyer);
            Z.Sql("DELETE FROM trade WHERE ShopId = -100 AND BuyerName = @p0", buyer);
            Z.Sql("DELETE FROM region WHERE RegionId BETWEEN @p0 AND @p0 + 1", id);
        }
    }

    // The Matrix download dialog: OK with a custom range starting three days back keeps it, and the dialog
    // opened again comes back on that custom range. The settings file's name comes from the hidden table
    // (empty), so the dialogs are pointed at a file of the test's own.
    [Fact]
    public void MatrixDialog_OpensAgainOnTheSavedCustomRange()
    {
        LoginInfo shop = Shop("meilishuo");
        string ini = Path.Combine(Path.GetTempPath(), "i41-" + Guid.NewGuid().ToString("N") + ".ini");
        try
        {
            object vm = Z.New("Zenmetra.ViewModels.DownMatrixOrderViewModel", shop);
            Z.Set(vm, "iniFilePath", ini);
            Z.Call(vm, "Init");
            Z.Set(vm, "CustomDateIsChecked", true);
            Z.Execute(vm, "CustomDateCommand");
            DateTime from = ((DateTime)Z.Get(vm, "ToDate")).Date.AddDays(-3);
            Z.Set(vm, "FromDate", from);
            // A start hour two before the end hour, not the hour the dialog opens on.
            int fromHour = ((int)Z.Get(vm, "ToTimeSelectIndex") + 22) % 24;
            Z.Set(vm, "FromTimeSelectIndex", fromHour);
            object statuses = Z.Get(vm, "OrderStatusBinding");
            Z.Set(statuses, "SelectItem", ((System.Collections.IList)Z.Get(statuses, "OrderStatus"))[0]);
            object win = Z.Window();
            Z.Execute(vm, "SaveCommand", win);
            Assert.Equal(true, Z.Get(win, "DialogResult"));

            object again = Z.New("Zenmetra.ViewModels.DownMatrixOrderViewModel", shop);
            Z.Set(again, "iniFilePath", ini);
            var raised = new List<string>();
            ((System.ComponentModel.INotifyPropertyChanged)again).PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            Z.Call(again, "Init");
            Assert.True((bool)Z.Get(again, "CustomDateIsChecked"));
            Assert.Equal(-1, (int)Z.Get(again, "DatePeriodSelectedIndex"));
            Assert.Equal(from, ((DateTime)Z.Get(again, "FromDate")).Date);
            Assert.Equal(fromHour, (int)Z.Get(again, "FromTimeSelectIndex"));
            // The start-hour selector bound to FromTimeSelectIndex is told of the restored hour.
            Assert.Contains("FromTimeSelectIndex", raised);
        }
        finally
        {
            File.Delete(ini);
        }
    }

    // The Taobao download dialog: a period picked in the list sets the start back from now; OK runs until it
    // writes the dialog's settings file, whose name comes from the hidden table: empty, so the path names the
    // shop's folder, the write fails, and the dialog stays open without a result (no job is built).
    [Fact]
    public void TaobaoDialog_PeriodSetsTheStart_OkStopsAtTheHiddenSettingsFile()
    {
        LoginInfo shop = Shop("TaoBao");
        object vm = Z.New("Zenmetra.ViewModels.DownTBOrderViewModel", shop);
        Z.Call(vm, "Init");
        Z.Set(vm, "DatePeriodSelectedIndex", 4);
        Z.Execute(vm, "DatePeriodChangedCommand");
        Assert.True((DateTime.Now.AddDays(-7) - (DateTime)Z.Get(vm, "FromDate")).Duration() < TimeSpan.FromMinutes(1));
        Assert.False((bool)Z.Get(vm, "CustomDateIsChecked"));

        object statuses = Z.Get(vm, "OrderStatusBinding");
        Z.Set(statuses, "SelectItem", ((System.Collections.IList)Z.Get(statuses, "OrderStatus"))[0]);
        object win = Z.Window();
        Z.Execute(vm, "SaveCommand", win);
        Assert.Null(Z.Get(win, "DialogResult"));
        Assert.Equal(default(DateTime), Z.Get(vm, "StartCreated"));
    }
}
