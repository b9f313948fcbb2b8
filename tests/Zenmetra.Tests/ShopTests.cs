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
        // Z.New would also match the static constructor: the instance one is asked for by name.
        object vm = Activator.CreateInstance(Z.T("ShopManagement3.ShopListViewModel"), true);
        Z.Call(vm, "SetShopGrid", Grid());
        ((ICommand)Z.Call(vm, "GetRefreshCommand")).Execute(null);
        return vm;
    }

    static object Grid()
    {
        return Activator.CreateInstance(Type.GetType("DevExpress.Xpf.Grid.GridControl, DevExpress", true));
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
}
