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

// Getting orders in (#20), under Mono against the local MariaDB, without windows: each platform's download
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

    private static object New(string type, params object[] args)
    {
        return Activator.CreateInstance(Z.T(type), Inst, null, args, null);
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

    private static object Window()
    {
        return Activator.CreateInstance(Type.GetType("System.Windows.Window, PresentationFramework", true));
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
        object job = New(type);
        Z.Set(job, "FromDate", DateTime.Now.AddDays(-7));
        Z.Set(job, "ToDate", DateTime.Now.AddMinutes(-1));
        Z.Set(job, "Login", shop);
        switch (type)
        {
            case "TradeSync9.TradeSyncTask": Z.Call(job, "SetStatusFilter", new List<int?> { 2 }); break;
            case "DealerOrderSync.DealerOrderSyncJob": Z.Call(job, "SetOrderStatuses", new List<long> { 1 }); break;
            case "FenxiaoOrderSync.FenxiaoOrderSyncTask": Z.Call(job, "SetTradeNoList", new List<string> { "WAIT_SELLER_SEND_GOODS" }); break;
            case "OrderSync2.JdOrderSyncJob": Z.Call(job, "SetMessages", new List<string> { "WAIT_SELLER_STOCK_OUT" }); break;
            case "OrderSync.SellerOrderSyncJob": Z.Call(job, "SetTradeNos", new List<string> { "waitsellersend" }); break;
            case "TradeSync6.TradeSyncWorker": Z.Call(job, "SetPendingItemIds", new List<string> { "2" }); break;
            case "TradeSync7.TradeSyncJob": Z.Set(job, "ShopIdents", new List<string> { "2" }); break;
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
    // reaches the shop list's failure callback, and the saving side stops and reports (ShopChanged). (The
    // Taobao job, TradeSync5.DeliveryFormFilter, can't be made here: its type initializer stops in
    // MainWindowViewModel's, on a registry read under the empty hidden key.)
    [Theory]
    [InlineData("TradeSync9.TradeSyncTask", "Zhe800")]
    [InlineData("DealerOrderSync.DealerOrderSyncJob", "TaoBao")]
    [InlineData("FenxiaoOrderSync.FenxiaoOrderSyncTask", "TaoBao")]
    [InlineData("OrderImport.JdOrderState", "whd")]
    [InlineData("OrderSync2.JdOrderSyncJob", "JD")]
    [InlineData("OrderSync.SellerOrderSyncJob", "1688")]
    [InlineData("TradeSync6.TradeSyncWorker", "xiaodian")]
    [InlineData("TradeSync8.TradeSyncWorker", "ecshop")]
    [InlineData("MatrixTradeSync.MatrixTradeSyncJob", "meilishuo")]
    [InlineData("TradeSync.FyTradeSyncWorker", "qmfx")]
    [InlineData("TradeSync11.TradeSyncService", "mogujie")]
    [InlineData("PddTradeSync.PddTradeSyncWorker", "PDD")]
    [InlineData("TradeSyncJobs.YouZanTradeSyncJob", "yz")]
    [InlineData("TradeSync7.TradeSyncJob", "MGJ")]
    [InlineData("TradeSync12.TradeSyncWorker", "fxw")]
    [InlineData("TradeSync2.TradeSyncWorker", "jx")]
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

    // The Zhe800 job's saving side: an order is stored as a trade with its products as order lines, in line
    // with the other platforms' jobs (state, money, region); the same order coming back closed removes it.
    [Fact]
    public void Zhe800_StoresTheOrderItIsHanded_AndRemovesItWhenClosed()
    {
        LoginInfo shop = Shop("Zhe800");
        object job = Job("TradeSync9.TradeSyncTask", shop);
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
        Assert.Equal(0L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM trade WHERE ShopId = @p0", shop.ShopId)));
    }
}
