using System;
using System.Collections;
using System.Windows.Input;
using Xunit;

// The shop list, the shop editor and the platforms' sign-ins, run through their view models under Mono
// without a window, against the local MariaDB (scripts/db.sh).
public class ShopTests
{
    /// <summary>Adds a shop row of its own (unique ident) and gives its ShopId.</summary>
    static int AddShop(string type, string ident, int orderByNo)
    {
        Z.Sql("INSERT INTO shop (ShopType, ShopIdent, ShopName, OrderByNo, IsDeleted) VALUES (@p0, @p1, @p1, @p2, 0)", type, ident, orderByNo);
        return Convert.ToInt32(Z.Sql("SELECT ShopId FROM shop WHERE ShopType=@p0 AND ShopIdent=@p1", type, ident));
    }

    static void DropShops(string prefix)
    {
        Z.Sql("DELETE FROM shop WHERE ShopIdent LIKE @p0", prefix + "%");
    }

    /// <summary>The shop list's view model as ShopList creates it, on a grid of its own, with the shops reloaded.</summary>
    static object ShopListVM()
    {
        object vm = Z.New("ShopListing.ShopListViewModel");
        Z.Call(vm, "SetShopGrid", Grid());
        ((ICommand)Z.Call(vm, "GetRefreshCommand")).Execute(null);
        return vm;
    }

    /// <summary>A view model of 007 through its instance constructor (Z.New would also match a static one).</summary>
    static object Grid()
    {
        return Activator.CreateInstance(Type.GetType("DevExpress.Xpf.Grid.GridControl, DevExpress", true));
    }

    /// <summary>The shop of the program's shop collection, reloaded from the database.</summary>
    static object Shops(int shopId)
    {
        Type loader = Z.T("LoginSupport.ShopLoader");
        Z.Call(loader, "LoadShopCollection");
        Z.Call(loader, "PopulateShops");
        return Z.Call(Z.Call(loader, "LoadShopCollection"), "Get", shopId);
    }

    static object Find(object vm, string ident)
    {
        foreach (object shop in (IEnumerable)Z.Get(vm, "ShopList"))
            if ((string)Z.Get(shop, "ShopIdent") == ident) return shop;
        return null;
    }

    [Fact]
    public void ShopList_MovesTheSecondShopToTheTopAndBack()
    {
        string p = "mv" + Guid.NewGuid().ToString("N").Substring(0, 8);
        try
        {
            int first = AddShop("custom", p + "a", -32768);
            int second = AddShop("custom", p + "b", -32767);
            object vm = ShopListVM();
            Assert.Same(Find(vm, p + "b"), ((IList)Z.Get(vm, "ShopList"))[1]);

            Z.Execute(vm, "UpMoveCommand", Find(vm, p + "b"));
            Func<int, int> order = id => Convert.ToInt32(Z.Sql("SELECT OrderByNo FROM shop WHERE ShopId=@p0", id));
            Assert.True(order(second) < order(first));
            Assert.Same(Find(vm, p + "b"), ((IList)Z.Get(vm, "ShopList"))[0]);

            Z.Execute(vm, "DownMoveCommand", Find(vm, p + "b"));
            Assert.True(order(first) < order(second));
        }
        finally
        {
            DropShops(p);
        }
    }

    [Fact]
    public void ShopEdit_SavesTheFieldsAndTheBlacklistOfAShop()
    {
        string p = "ed" + Guid.NewGuid().ToString("N").Substring(0, 8);
        long region = 900000000 + new Random().Next(1000000) * 3;
        try
        {
            int id = AddShop("custom", p, 0);
            Z.Sql("INSERT INTO region (RegionId, Type, Name, ParentId) VALUES (@p0, 2, @p1, 1), (@p2, 3, @p3, @p0), (@p4, 4, @p5, @p2)",
                region, p + "S", region + 1, p + "C", region + 2, p + "D");
            object login = Shops(id);
            Z.Set(login, "ShopState", p + "S");
            Z.Set(login, "ShopCity", p + "C");

            // As ShopEdit(ActionType.Edit, shop) makes it: the action, the shop, then InitializeView.
            object vm = Z.New("ShopEditing.ShopEditViewModel");
            Z.Call(vm, "SetActionType", Enum.Parse(Z.T("Zenmetra.ViewModels.ActionType"), "Edit"));
            Z.Set(vm, "ShopInfo", login);
            Z.Call(vm, "InitializeView");
            object regions = Z.Get(vm, "RegionBingding");
            Assert.Equal(p + "C", Z.Get(Z.Get(regions, "SelectedCity"), "Name"));
            Assert.Equal("", Z.Get(regions, "SelectedDistrictName"));

            // What the dialog's fields write, then its OK button.
            Z.Call(regions, "SelectDistrict", p + "D");
            Z.Set(login, "ShopName", p + " name");
            Z.Set(login, "ShopAddress", "1 Test Road");
            Z.Set(login, "SenderName", "Sender");
            Z.Set(login, "SenderMobile", "13800000000");
            Z.Set(vm, "BlackBuyers", "buyer1 buyer2");
            object window = Z.Window();
            Z.Execute(vm, "SaveCommand", window);
            Assert.Equal(true, Z.Get(window, "DialogResult"));

            var row = Z.Rows("SELECT * FROM shop WHERE ShopId=@p0", id).Rows[0];
            Assert.Equal(p + " name", row["ShopName"]);
            Assert.Equal("1 Test Road", row["ShopAddress"]);
            Assert.Equal("Sender", row["SenderName"]);
            Assert.Equal("13800000000", row["SenderMobile"]);
            Assert.Equal(p + "S", row["ShopState"]);
            Assert.Equal(p + "C", row["ShopCity"]);
            Assert.Equal(p + "D", row["ShopDistrict"]);
            Assert.Equal("buyer1 buyer2", Z.Sql("SELECT CValue FROM appconfig WHERE CKey=@p0 AND ShopId=@p0", id));
        }
        finally
        {
            Z.Sql("DELETE FROM appconfig WHERE ShopId IN (SELECT ShopId FROM shop WHERE ShopIdent=@p0)", p);
            Z.Sql("DELETE FROM region WHERE RegionId BETWEEN @p0 AND @p0 + 2", region);
            DropShops(p);
        }
    }

    [Fact]
    public void ShopEdit_KeepsTheCategoryAndCreationTimeOfAShop()
    {
        string p = "ct" + Guid.NewGuid().ToString("N").Substring(0, 8);
        long region = 900000000 + new Random().Next(1000000) * 3;
        try
        {
            int id = AddShop("custom", p, 0);
            Z.Sql("INSERT INTO region (RegionId, Type, Name, ParentId) VALUES (@p0, 2, @p1, 1), (@p2, 3, @p3, @p0)", region, p + "S", region + 1, p + "C");
            Z.Sql("UPDATE shop SET ShopState=@p1, ShopCity=@p2, ShopCategory='Books', CreateTime='2024-05-06 07:08:09' WHERE ShopId=@p0", id, p + "S", p + "C");
            object vm = Z.New("ShopEditing.ShopEditViewModel");
            Z.Call(vm, "SetActionType", Enum.Parse(Z.T("Zenmetra.ViewModels.ActionType"), "Edit"));
            Z.Set(vm, "ShopInfo", Shops(id));
            Z.Call(vm, "InitializeView");
            object window = Z.Window();
            Z.Execute(vm, "SaveCommand", window);
            Assert.Equal(true, Z.Get(window, "DialogResult"));

            var row = Z.Rows("SELECT ShopCategory, CreateTime FROM shop WHERE ShopId=@p0", id).Rows[0];
            Assert.Equal("Books", row["ShopCategory"]);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), row["CreateTime"]);
        }
        finally
        {
            Z.Sql("DELETE FROM region WHERE RegionId BETWEEN @p0 AND @p0 + 1", region);
            DropShops(p);
        }
    }

    [Fact]
    public void ShopEdit_AddedShopKeepsItsBlacklistUnderItsNewId()
    {
        string p = "ad" + Guid.NewGuid().ToString("N").Substring(0, 8);
        long region = 900000000 + new Random().Next(1000000) * 3;
        try
        {
            Z.Sql("INSERT INTO region (RegionId, Type, Name, ParentId) VALUES (@p0, 2, @p1, 1), (@p2, 3, @p3, @p0)", region, p + "S", region + 1, p + "C");
            // As ShopEdit(ActionType.Add, true, type) makes it. Its type list holds the customized types, hidden
            // strings (none here), so the choice its combo would make and the regions it loads are set here.
            object vm = Z.New("ShopEditing.ShopEditViewModel");
            Z.Call(vm, "SetActionType", Enum.Parse(Z.T("Zenmetra.ViewModels.ActionType"), "Add"));
            Z.Call(vm, "SetIsCustomized", true);
            Z.Set(vm, "SelectedShopType", Z.New("Zenmetra.Helper.CodeNameListItem", "custom", "custom"));
            object regions = Z.Get(vm, "RegionBingding");
            Z.Set(regions, "States", Z.Call(Z.T("RegionLookup.RegionResolver"), "GetDefaultRegions"));
            Z.Call(regions, "SelectState", p + "S");
            Z.Call(regions, "SelectCity", p + "C");

            object shop = Z.Get(vm, "ShopInfo");
            Z.Set(shop, "ShopType", "custom");
            Z.Set(shop, "ShopIdent", p);
            Z.Set(shop, "ShopName", p + " name");
            Z.Set(vm, "BlackBuyers", "buyer1 buyer2");
            object window = Z.Window();
            Z.Execute(vm, "SaveCommand", window);
            Assert.Equal(true, Z.Get(window, "DialogResult"));

            int id = Convert.ToInt32(Z.Sql("SELECT ShopId FROM shop WHERE ShopType='custom' AND ShopIdent=@p0", p));
            Assert.Equal("buyer1 buyer2", Z.Sql("SELECT CValue FROM appconfig WHERE CKey=@p0 AND ShopId=@p0", id));
        }
        finally
        {
            Z.Sql("DELETE FROM appconfig WHERE ShopId IN (0, (SELECT ShopId FROM shop WHERE ShopIdent=@p0)) AND CValue='buyer1 buyer2'", p);
            Z.Sql("DELETE c FROM groupcondition c JOIN hismembergroup g ON g.GroupID = c.GroupID JOIN shop s ON s.ShopId = g.ShopID WHERE s.ShopIdent=@p0", p);
            Z.Sql("DELETE g FROM hismembergroup g JOIN shop s ON s.ShopId = g.ShopID WHERE s.ShopIdent=@p0", p);
            Z.Sql("DELETE r FROM hismembersystemrank r JOIN shop s ON s.ShopId = r.ShopId WHERE s.ShopIdent=@p0", p);
            Z.Sql("DELETE FROM region WHERE RegionId BETWEEN @p0 AND @p0 + 1", region);
            DropShops(p);
        }
    }

    [Fact]
    public void ShopList_DeletesTheSelectedShopSoftlyAndDropsItFromTheList()
    {
        string p = "dl" + Guid.NewGuid().ToString("N").Substring(0, 8);
        try
        {
            int id = AddShop("custom", p, 0);
            object vm = ShopListVM();
            object grid = Grid();
            // Nothing selected: a message, nothing deleted.
            Z.Execute(vm, "DeleteObjectCommand", grid);
            Assert.NotNull(Find(vm, p));

            Z.Set(grid, "SelectedItem", Find(vm, p));
            try
            {
                // The stand-in message box answers OK to "delete?".
                Z.Execute(vm, "DeleteObjectCommand", grid);
            }
            catch (NullReferenceException)
            {
                // Last comes the main window's shop list, and there is no main window here.
            }
            Assert.Equal(1, Convert.ToInt32(Z.Sql("SELECT IsDeleted FROM shop WHERE ShopId=@p0", id)));
            Assert.Null(Find(vm, p));
        }
        finally
        {
            DropShops(p);
        }
    }

    /// <summary>
    /// A platform's sign-in answered for a shop that is already stored: the view model's store step
    /// (run with the session values the platform would have given) refreshes the row and closes its
    /// window with true.
    /// </summary>
    static void SignInRefreshesShop(string type, Func<string, object> viewModel, Action<object, object, string> store)
    {
        string p = "si" + Guid.NewGuid().ToString("N").Substring(0, 8);
        try
        {
            int id = AddShop(type, p, 0);
            Z.Sql("UPDATE shop SET RefreshTime=@p0 WHERE ShopId=@p1", DateTime.Now.AddDays(-30), id);
            Shops(id);
            object vm = viewModel(p);
            object window = Z.Window();
            store(vm, window, p);
            Assert.Equal(true, Z.Get(window, "DialogResult"));
            var row = Z.Rows("SELECT * FROM shop WHERE ShopId=@p0", id).Rows[0];
            Assert.Equal(4242L, Convert.ToInt64(row["SessionId"]));
            Assert.True((DateTime)row["RefreshTime"] > DateTime.Now.AddMinutes(-5));
            Assert.Equal(1, Convert.ToInt32(Z.Sql("SELECT COUNT(*) FROM shop WHERE ShopIdent=@p0", p)));
        }
        finally
        {
            DropShops(p);
        }
    }

    [Fact]
    public void SignIn_Zhe800StoresTheSessionOfItsShop()
    {
        // As LoginZhe800V2 makes it; the ident is the seller nick its Login step reads.
        SignInRefreshesShop("Zhe800", p =>
        {
            object vm = Activator.CreateInstance(Z.T("ShopAuth.ViewModels.ShopAuthViewModel"), new object[] { null });
            Z.Set(vm, "ShopType", "Zhe800");
            Z.Call(vm, "SetShopIdent", p);
            return vm;
        }, (vm, window, p) =>
        {
            Z.Call(vm, "SaveShop", window, "zhe800-session", 4242L);
            Assert.Equal("zhe800-session", Z.Get(Z.Call(vm, "GetLoginInfo"), "SessionKey"));
        });
    }

    [Fact]
    public void SignIn_JdStoresTheSessionOfItsShop()
    {
        using (new RefusingServer())
        {
            SignInRefreshesShop("JD", p =>
            {
                object vm = Activator.CreateInstance(Z.T("JdAuthorization.ShopAuthorizationViewModel"), new object[] { null });
                Z.Set(vm, "ShopType", "JD");
                Z.Call(vm, "SetShopIdent", p);
                return vm;
            }, (vm, window, p) =>
            {
                Z.Call(vm, "SaveAuthorization", window, "jd-token", 4242L);
                Assert.Equal("jd-token", Z.Get(Z.Call(vm, "GetLoginInfo"), "SessionKey"));
            });
        }
    }

    [Fact]
    public void SignIn_MogujieStoresTheSessionOfItsShop()
    {
        SignInRefreshesShop("MGJ", p =>
        {
            object vm = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.AuthCodeLoginViewModel"), new object[] { null });
            Z.Set(vm, "ShopType", "MGJ");
            Z.Call(vm, "SetShopIdent", p);
            return vm;
        }, (vm, window, p) =>
        {
            Z.Call(vm, "SaveShop", window, "mgj-token", 4242L, 77L);
            Assert.Equal(77L, Z.Get(Z.Call(vm, "GetLoginInfo"), "SellerId"));
        });
    }

    [Fact]
    public void SignIn_CainiaoStoresTheSessionOfItsShop()
    {
        SignInRefreshesShop("cainiao", p =>
        {
            object vm = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.LoginCaiNiaoViewModel"), new object[] { null, "cainiao" });
            Z.Set(vm, "SellerNick", p);
            return vm;
        }, (vm, window, p) =>
        {
            Z.Call(vm, "SaveShopLogin", window, "cn-token", 4242L, 77L, "sub");
            Assert.Equal(77L, Convert.ToInt64(Z.Sql("SELECT SellerId FROM shop WHERE ShopIdent=@p0", p)));
        });
    }

    [Fact]
    public void SignIn_PddStoresTheSessionOfItsShop()
    {
        SignInRefreshesShop("PDD", p =>
        {
            object vm = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.LoginPDDV2ViewModel"), new object[] { null, "PDD" });
            Z.Set(vm, "SellerNick", p);
            return vm;
        }, (vm, window, p) =>
        {
            Z.Call(vm, "UpdateSeller", window, "pdd-token", 4242L, "2030-01-01", 77L);
            Assert.Equal(77L, Convert.ToInt64(Z.Sql("SELECT SellerIdV2 FROM shop WHERE ShopIdent=@p0", p)));
        });
    }

    [Fact]
    public void SignIn_EcshopStoresTheSessionOfItsShop()
    {
        // The ECShop window's view model is the matrix sign-in under the ECShop code, which is a
        // hidden string (empty here): its shops are stored under that empty type.
        SignInRefreshesShop("", p => Z.New("Zenmetra.ViewModels.LoginMatrixEcshopViewModel"), (vm, window, p) =>
        {
            object session = Activator.CreateInstance(Type.GetType("Zenmetra.Common.Models.SellerSession, Zenmetra.Common.Models", true));
            Z.Set(session, "SellerNick", p);
            Z.Set(session, "SessionId", 4242L);
            Z.Set(session, "AccessToken", "matrix-token");
            // SearchShop is the matrix sign-in's own (private) step.
            try { Z.T("Zenmetra.ViewModels.LoginMatrixViewModel").GetMethod("SearchShop", Z.Any).Invoke(vm, new[] { window, session }); }
            catch (System.Reflection.TargetInvocationException e) { throw e.InnerException; }
            Assert.Equal("matrix-token", Z.Get(Z.Get(vm, "LoginInfo"), "SessionKey"));
        });
    }

    [Fact]
    public void SignIn_MatrixReadsTheStateAtTheEndOfItsAuthorisationUrl()
    {
        // The state the platform puts last in the authorisation URL: base64 of its JSON.
        string state = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("{\"StateCode\":\"sc42\",\"AccountId\":7}"));
        object vm = Z.New("Zenmetra.ViewModels.LoginMatrixViewModel", "matrix", null);
        object callback = Z.Call(vm, "GetCallbackState", "https://auth.example/authorize?app=1&state=" + state);
        Assert.NotNull(callback);
        Assert.Equal("sc42", Z.Get(callback, "StateCode"));
    }

    [Fact]
    public void ShopList_KeepsTheNewestDownloadErrorsFirstAndClearsAfterTwentyOne()
    {
        object vm = Z.New("ShopListing.ShopListViewModel");
        object shop = Z.New("Zenmetra.ViewModels.LoginInfo");
        Z.Set(shop, "ShopIdent", "err-shop");
        // A sync job's failure callback, as DownloadOrders wires it to TradeListRequested.
        for (int i = 1; i <= 22; i++)
        {
            Z.Call(vm, "OnDownloadFailed", Z.New("ShopSessions.ShopLoginEventArgs", shop, "failure " + i));
            IList errors = (IList)Z.Get(vm, "ErrorList");
            Assert.Equal(i <= 21 ? i : 1, errors.Count);
            Assert.Equal("failure " + i, Z.Get(errors[0], "ErrorMsg"));
            Assert.Equal("err-shop", Z.Get(errors[0], "ShopIdent"));
        }
        Assert.Equal("failure 22", Z.Get(shop, "DownloadStatus"));
    }

    [Fact]
    public void SignIn_TaobaoStopsAtTheVendorsRefusalAndStoresNothing()
    {
        string p = "tb" + Guid.NewGuid().ToString("N").Substring(0, 8);
        using (var vendor = new RefusingServer())
        {
            try
            {
                // As LoginTaoBaoV2 makes it for a new Taobao shop; the seller nick is what the
                // platform's session answered.
                object vm = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.LoginTaoBaoV2ViewModel"), new object[] { null });
                Z.Set(vm, "ShopType", "TaoBao");
                Z.Set(vm, "SellerNick", p);
                object window = Z.Window();
                Z.Call(vm, "LoadShop", window, "tb-access", 4242L, 77L, "tb-token");
                // The vendor's key service refuses, so the shop is not stored and the window stays open.
                lock (vendor.Requests) Assert.NotEmpty(vendor.Requests);
                Assert.Null(Z.Get(window, "DialogResult"));
                Assert.Equal(0, Convert.ToInt32(Z.Sql("SELECT COUNT(*) FROM shop WHERE ShopIdent=@p0", p)));
            }
            finally
            {
                DropShops(p);
            }
        }
    }

    [Fact]
    public void SignIn_Zhe800AddsANewShopBeforeItsEditorOpens()
    {
        string p = "nw" + Guid.NewGuid().ToString("N").Substring(0, 8);
        try
        {
            object vm = Activator.CreateInstance(Z.T("ShopAuth.ViewModels.ShopAuthViewModel"), new object[] { null });
            Z.Set(vm, "ShopType", "Zhe800");
            Z.Call(vm, "SetShopIdent", p);
            // The shop is stored, then its editor (ShopEdit) opens; nobody answers it here.
            var window = Z.Window();
            Z.Call(vm, "SaveShop", window, "zhe800-session", 4242L);
            Assert.Equal(true, Z.Get(window, "DialogResult"));
            var row = Z.Rows("SELECT * FROM shop WHERE ShopType='Zhe800' AND ShopIdent=@p0", p).Rows[0];
            Assert.Equal(4242L, Convert.ToInt64(row["SessionId"]));
            Assert.Equal(Convert.ToInt32(row["ShopId"]), Z.Get(Z.Call(vm, "GetLoginInfo"), "ShopId"));
        }
        finally
        {
            DropShops(p);
        }
    }
}
