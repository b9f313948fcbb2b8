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
        object vm = Make("ShopManagement3.ShopListViewModel");
        Z.Call(vm, "SetShopGrid", Grid());
        ((ICommand)Z.Call(vm, "GetRefreshCommand")).Execute(null);
        return vm;
    }

    /// <summary>A view model of 007 through its instance constructor (Z.New would also match a static one).</summary>
    static object Make(string type)
    {
        return Activator.CreateInstance(Z.T(type), true);
    }

    static object Window()
    {
        return Activator.CreateInstance(Type.GetType("System.Windows.Window, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true));
    }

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

            ((ICommand)Z.Get(vm, "UpMoveCommand")).Execute(Find(vm, p + "b"));
            Func<int, int> order = id => Convert.ToInt32(Z.Sql("SELECT OrderByNo FROM shop WHERE ShopId=@p0", id));
            Assert.True(order(second) < order(first));
            Assert.Same(Find(vm, p + "b"), ((IList)Z.Get(vm, "ShopList"))[0]);

            ((ICommand)Z.Get(vm, "DownMoveCommand")).Execute(Find(vm, p + "b"));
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
            object vm = Make("ShopManagement4.ShopEditViewModel");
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
            object window = Window();
            ((ICommand)Z.Get(vm, "SaveCommand")).Execute(window);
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
    public void ShopList_DeletesTheSelectedShopSoftlyAndDropsItFromTheList()
    {
        string p = "dl" + Guid.NewGuid().ToString("N").Substring(0, 8);
        try
        {
            int id = AddShop("custom", p, 0);
            object vm = ShopListVM();
            object grid = Grid();
            // Nothing selected: a message, nothing deleted.
            ((ICommand)Z.Get(vm, "DeleteObjectCommand")).Execute(grid);
            Assert.NotNull(Find(vm, p));

            Z.Set(grid, "SelectedItem", Find(vm, p));
            try
            {
                // The stand-in message box answers OK to "delete?".
                ((ICommand)Z.Get(vm, "DeleteObjectCommand")).Execute(grid);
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
}
