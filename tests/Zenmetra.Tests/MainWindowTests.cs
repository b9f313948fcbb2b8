using System;
using System.Reflection;
using Xunit;

// The main window's pages and system items, without a window, under Mono against the local MariaDB.
public class MainWindowTests
{
    [Fact]
    public void Pages_CreateTheirViewModelsWithCommands()
    {
        object list = Activator.CreateInstance(Z.T("TradeManagement.TradeListViewModel"));
        Assert.NotNull(Z.Get(list, "ButtonMenuItemClickCommand"));
        object grid = Activator.CreateInstance(Z.T("App.Trading.TradeGridViewModel"));
        Assert.NotNull(Z.Get(grid, "ButtonMenuItemClickCommand"));
    }
}
