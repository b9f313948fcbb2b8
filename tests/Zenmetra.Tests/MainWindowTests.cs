using System;
using System.Collections;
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

    static void Click(object vm, string buttonId)
    {
        object command = Z.Get(vm, "ButtonMenuItemClickCommand");
        Z.Call(command, "Execute", Enum.Parse(Z.T("Zenmetra.ViewModels.ButtonId"), buttonId));
    }

    [Fact]
    public void OrderPage_AuditButtonMarksTheCheckedTradesAudited()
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

            Click(vm, "Audit");

            // Only the checked trade is audited.
            Assert.Equal(1, Convert.ToInt32(Z.Sql("SELECT AuditStatus FROM trade WHERE TradeNo=@p0", no + 0)));
            Assert.Equal(0, Convert.ToInt32(Z.Sql("SELECT AuditStatus FROM trade WHERE TradeNo=@p0", no + 1)));

            Click(vm, "Unaudit");
            Assert.Equal(0, Convert.ToInt32(Z.Sql("SELECT AuditStatus FROM trade WHERE TradeNo=@p0", no + 0)));
        }
        finally
        {
            Z.Sql("DELETE FROM trade WHERE TradeNo LIKE @p0", no + "%");
        }
    }
}
