using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Reflection;
using Xunit;

// The main window's pages and system items, without a window, under Mono against the local MariaDB.
public class MainWindowTests
{
    static readonly Type GridType = Z.T("App.Trading.TradeGridViewModel").GetProperty("GridTrade").PropertyType;

    // The Order page's view model as OrderPageView makes it: created, then handed the page's
    // grids, popup grid and label tree.
    static object OrderPage()
    {
        object vm = Activator.CreateInstance(Z.T("TradeManagement.TradeListViewModel"));
        Z.Set(vm, "GridTrade", Activator.CreateInstance(GridType));
        Z.Set(vm, "TradeDetail", Activator.CreateInstance(GridType));
        Z.Set(vm, "PopupReachable", Activator.CreateInstance(GridType));
        Z.Call(vm, "SetTradeTree", Activator.CreateInstance(Type.GetType("System.Windows.Controls.TreeView, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true)));
        return vm;
    }

    [Fact]
    public void OrderPage_AuditButtonsMarkTheCheckedTrades()
    {
        object vm = OrderPage();
        object trades = Z.Get(vm, "TradeList");
        Type tradeType = trades.GetType().GetGenericArguments()[0];
        string no = "T18-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        object bll = Activator.CreateInstance(Z.T("TradeManagement.TradeListViewModel").GetField("tradeService", Z.Any).FieldType);
        object[] made = new object[2];
        try
        {
            for (int i = 0; i < 2; i++)
            {
                object trade = Activator.CreateInstance(tradeType);
                Z.Set(trade, "TradeNo", no + i);
                Z.Set(trade, "TradeId", Z.Call(bll, "Add", trade));
                Z.Set(trade, "IsSelected", i == 0);
                ((IList)trades).Add(trade);
                made[i] = trade;
            }
            object grid = Z.Get(vm, "gridTrade");
            Z.Set(grid, "DataContext", vm);
            Z.Set(grid, "ItemsSource", trades);

            // The main window's 操作 menu reaches the page shown.
            object main = Activator.CreateInstance(Z.T("App.Dashboard.MainWindowViewModel"));
            object page = Activator.CreateInstance(Type.GetType("System.Windows.Controls.Page, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true));
            Z.Set(page, "DataContext", vm);
            Z.Set(main, "FramePageView", page);
            Z.Click(main, "Audit");

            // Only the checked trade is audited.
            Assert.Equal(1, Convert.ToInt32(Z.Sql("SELECT AuditStatus FROM trade WHERE TradeNo=@p0", no + 0)));
            Assert.Equal(0, Convert.ToInt32(Z.Sql("SELECT AuditStatus FROM trade WHERE TradeNo=@p0", no + 1)));

            // The page's own menu.
            Z.Click(vm, "Unaudit");
            Assert.Equal(0, Convert.ToInt32(Z.Sql("SELECT AuditStatus FROM trade WHERE TradeNo=@p0", no + 0)));
        }
        finally
        {
            Z.Sql("DELETE FROM trade WHERE TradeNo LIKE @p0", no + "%");
        }
    }

    // Runs the work with the given global settings (appconfig keys C{key}) as the test leaves
    // them, and puts back what was there before.
    static void WithSettings(string[] keys, Action work)
    {
        var before = new object[keys.Length];
        for (int i = 0; i < keys.Length; i++) before[i] = Z.Sql("SELECT CValue FROM appconfig WHERE CKey=@p0", "C" + keys[i]);
        try { work(); }
        finally
        {
            for (int i = 0; i < keys.Length; i++)
            {
                if (before[i] == null) Z.Sql("DELETE FROM appconfig WHERE CKey=@p0", "C" + keys[i]);
                else Z.Sql("UPDATE appconfig SET CValue=@p1 WHERE CKey=@p0", "C" + keys[i], before[i]);
            }
        }
    }

    // 更新地区 (menu) for a Taobao shop: the region download is refused here, so the update failed and its
    // date is not saved (the date holds the next update back for three days).
    [Fact]
    public void AreaUpdate_SavesNoUpdateDateWhenTheDownloadFails()
    {
        WithSettings(new[] { "AreaUpdateDate" }, () =>
        {
            Z.Sql("DELETE FROM appconfig WHERE CKey='CAreaUpdateDate'");
            var login = (Zenmetra.ViewModels.LoginInfo)Z.New("Zenmetra.ViewModels.LoginInfo");
            login.ShopType = "TaoBao";
            using (new RefusingServer())
            {
                object vm = Z.Get(Z.New("Zenmetra.AreasUpdate", login), "ViewModel");
                Z.Execute(vm, "UpdateAreasCommand");
                var worker = (System.ComponentModel.BackgroundWorker)Z.Get(vm, "bgWorker");
                Assert.True(Z.WaitFor(() => !worker.IsBusy, 60));
                // The end of the run comes on after the worker (no window's dispatcher here): give it time.
                Assert.False(Z.WaitFor(() => Z.Sql("SELECT CValue FROM appconfig WHERE CKey='CAreaUpdateDate'") != null, 5));
                Assert.True((bool)Z.Get(vm, "IsAreaEnabled"));
            }
        });
    }

    [Fact]
    public void Settings_SaveAndReadBack()
    {
        WithSettings(new[] { "PrintSpeed", "LineSet", "FontSize_Grid", "SetSRV", "Printers" }, () =>
        {
            // As SetParams opens it: created, then Init reads the stored settings.
            object vm = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.SetParamsViewModel"));
            Z.Call(vm, "Init");
            Z.Set(vm, "PrintSpeedIndex", 2);
            Z.Execute(vm, "PrintSpeedCommand");
            Z.Set(vm, "PrintRecordsIndex", 1);
            Z.Set(vm, "PrintReordItem", 3);
            Z.Execute(vm, "PrintRecordChangedCommand");
            Z.Set(vm, "PrepaidDepositSelectedIndex", 1);
            Z.Set(vm, "CODSelectedIndex", 0);
            Z.Set(vm, "GridFontSizeIndex", 1);
            // Closing the window saves the rest.
            Z.Call(vm, "SaveParams");

            Assert.Equal("2", Z.Sql("SELECT CValue FROM appconfig WHERE CKey='CPrintSpeed'"));
            Assert.Equal("14", Z.Sql("SELECT CValue FROM appconfig WHERE CKey='CFontSize_Grid'"));

            object again = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.SetParamsViewModel"));
            Z.Call(again, "Init");
            Assert.Equal(2, Z.Get(again, "PrintSpeedIndex"));
            Assert.Equal(1, Z.Get(again, "PrintRecordsIndex"));
            Assert.Equal(3, Z.Get(again, "PrintReordItem"));
            Assert.Equal(false, Z.Get(again, "PrintReordIsEnable"));
            Assert.Equal(1, Z.Get(again, "PrepaidDepositSelectedIndex"));
            Assert.Equal(0, Z.Get(again, "CODSelectedIndex"));
            Assert.Equal(1, Z.Get(again, "GridFontSizeIndex"));
        });
    }

    // The settings window (ConfigWindow): closing it stores today's date and the count under their own keys.
    [Fact]
    public void ConfigWindow_ClosingStoresTheDateAndTheCountUnderTheirOwnKeys()
    {
        string file = Zenmetra.Utility.SysConfig.FXConfigFile;
        byte[] kept = System.IO.File.Exists(file) ? System.IO.File.ReadAllBytes(file) : null;
        try
        {
            object vm = Z.New("Zenmetra.Shell.ConfigWindowViewModel");
            Z.Execute(vm, "CloseCommand", Z.Window());
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Zenmetra.Utility.IniAccess.GetString(file, "TempCountInfo", "TempCountDate", ""));
            Assert.Equal("1", Zenmetra.Utility.IniAccess.GetString(file, "TempCountInfo", "TempCount", ""));
        }
        finally
        {
            if (kept == null) System.IO.File.Delete(file);
            else System.IO.File.WriteAllBytes(file, kept);
        }
    }

    [Fact]
    public void Settings_LogoCheckAsksThePrintComponent_AndSavesThePrintersOnItsAnswer()
    {
        WithSettings(new[] { "Printers" }, () =>
        {
            string name = "p9" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Z.Sql("DELETE FROM appconfig WHERE CKey='CPrinters'");
            Z.Sql("INSERT INTO appconfig (CKey, CValue, ShopId) VALUES ('CPrinters', @p0, -100)", "[{\"Name\":\"" + name + "\"}]");
            Func<JToken> saved = () => JArray.Parse((string)Z.Sql("SELECT CValue FROM appconfig WHERE CKey='CPrinters'")).Single(p => (string)p["Name"] == name);
            using (var component = new CloudPrintComponent())
            {
                // As SetParams opens it: created, then Init reads the saved printers and chooses the first.
                object vm = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.SetParamsViewModel"));
                Z.Call(vm, "Init");
                Assert.True(Z.WaitFor(() => Z.Get(Z.Get(Z.Get(vm, "webSocketController"), "Socket"), "State").ToString() == "Open", 20));

                // 头部Logo ticked: the chosen printer's logos go to the print component.
                Z.Set(vm, "TopLogo", true);
                Z.Execute(vm, "LogoCheckedCommand");
                Assert.True(Z.WaitFor(() => component.Received().Any(m => m.Contains(name)), 20));
                var set = JObject.Parse(component.Received().Single(m => m.Contains(name)));
                Assert.Equal("printer.set", (string)set["cmd"]);
                Assert.True((bool)set["printer"]["needTopLogo"]);
                Assert.False((bool)set["printer"]["needBottomLogo"]);
                Assert.False((bool)saved()["IsShopTopLogo"]);

                // On the component's answer the printers are saved with the logo.
                component.Answer("{\"cmd\":\"printer.set\",\"requestID\":\"" + (string)set["requestID"] + "\",\"status\":\"success\"}");
                Assert.True(Z.WaitFor(() => (bool)saved()["IsShopTopLogo"], 20));
                Assert.False((bool)saved()["IsShopBottomLogo"]);

                // Settings opened again show the saved logos of the printer they open on.
                object again = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.SetParamsViewModel"));
                Z.Call(again, "Init");
                Assert.True((bool)Z.Get(again, "TopLogo"));
                Assert.False((bool)Z.Get(again, "BottomLogo"));
            }
        });
    }

    [Fact]
    public void ServiceSettings_SaveAndOpenWithTheSavedChoices()
    {
        int formId = 180000 + new Random().Next(10000);
        string key = "CExpressService_" + formId;
        object form = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.SetServiceParamsViewModel").GetConstructors()[0].GetParameters()[0].ParameterType);
        Z.Set(form, "UserFormId", formId);
        Z.Set(form, "DlyCorpTBCode", "YTO");
        try
        {
            // As the template manager opens it for a courier form.
            object vm = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.SetServiceParamsViewModel"), form);
            Assert.Equal("Visible", Z.Get(vm, "PayTypePanelVisibility").ToString());
            Z.Set(vm, "PayTypeChecked", true);
            Z.Set(vm, "PayTypeServiceSelectedIndex", 2);
            Z.Set(vm, "SVCVIPCHECKED", true);
            object window = Z.Window();
            Z.Execute(vm, "SaveCommand", window);

            string saved = (string)Z.Sql("SELECT CValue FROM appconfig WHERE CKey=@p0", key);
            Assert.Contains("\"PAYMENT_TYPE\":\"第三方月结\"", saved);
            Assert.Contains("\"SVC_VIP\":\"√\"", saved);

            object again = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.SetServiceParamsViewModel"), form);
            Assert.Equal(true, Z.Get(again, "PayTypeChecked"));
            Assert.Equal(2, Z.Get(again, "PayTypeServiceSelectedIndex"));
            Assert.Equal(true, Z.Get(again, "SVCVIPCHECKED"));
            Assert.Equal(false, Z.Get(again, "SvcCodChecked"));
        }
        finally
        {
            Z.Sql("DELETE FROM appconfig WHERE CKey=@p0", key);
        }
    }

    [Fact]
    public void Environment_StartsFromTheProgramFolderWithoutTheRegistryKey()
    {
        // The registry names no install folder here (its key name is a hidden string): the
        // repair program is started from the program folder, and the start itself is what fails.
        object vm = Activator.CreateInstance(Z.T("App.Dashboard.MainWindowViewModel"));
        Assert.Throws<System.ComponentModel.Win32Exception>(() => Z.Call(vm, "Environment"));
    }
}
