using System;
using System.Reflection;
using System.Threading;
using Xunit;

// The start's work (Init's view model) runs under Mono without a window against the local MariaDB
// (scripts/db.sh). The vendor's server is out of reach: the .NET proxy setting points its calls at a
// stand-in on 127.0.0.1 that refuses every request.
public class StartTests
{
    [Fact]
    public void Start_ChecksDatabaseThenStopsWhenTheVendorRefuses()
    {
        // A machine not yet bound: the start looks its account up by the machine key.
        Z.Sql("DELETE FROM appconfig WHERE CKey=@p0", "ClastLogin");
        using (var vendor = new RefusingServer())
        {
            Type vmType = Z.T("DataInitialization.ShopSyncViewModel");
            object vm = Activator.CreateInstance(vmType, Z.Any, null, new object[] { null }, null);
            PropertyInfo close = vmType.GetProperty("CloseVisibility");
            // The close button shows only when the work has failed.
            Z.WaitFor(() => close.GetValue(vm).ToString() == "Visible", 90);
            Assert.Equal("Visible", close.GetValue(vm).ToString());
            Assert.True((bool)Z.Get(vm, "failed"));
            // It got past the database check and the tables, to the vendor lookup by machine key.
            lock (vendor.Requests) Assert.Contains(vendor.Requests, r => r.StartsWith("CONNECT api.example:443"));
            Assert.StartsWith("连接数据库时出现异常", (string)Z.Get(vm, "Msg"));
            // Nothing passed: no account was bound and no vendor token is held.
            Assert.Null(Z.Sql("SELECT CValue FROM appconfig WHERE CKey=@p0", "ClastLogin"));
            Assert.Null(Z.Call(Z.T("Clock.SyncSession"), "GetCurrentToken"));
            Assert.False(string.IsNullOrEmpty((string)Z.Call(Z.T("TradeSync4.TradeSyncService"), "GetSessionKey")));
        }
    }

    [Fact]
    public void DefaultCourier_IsStoredOnce_HoweverOftenTheStartSeedsIt()
    {
        Z.Sql("DELETE FROM dlycorp WHERE Name=@p0", "Zenmetra5.2");
        Type seeder = Z.T("App.DataSeeding.DataSeeder");
        // Each start's work seeds the default courier (ShopSyncViewModel, after the tables).
        Assert.Equal("", Z.Call(seeder, "EnsureDefaultDlyCorp"));
        Assert.Equal("", Z.Call(seeder, "EnsureDefaultDlyCorp"));
        Assert.Equal(1L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM dlycorp WHERE Name=@p0", "Zenmetra5.2")));
    }
}
