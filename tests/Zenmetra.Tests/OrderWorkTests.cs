using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenmetra.Models;

// The order and trade pages' jobs (search, delete, packages, ship, bill numbers, 3PL, export,
// filters), without a window, under Mono against the local MariaDB.
public class OrderWorkTests
{
    static readonly Type GridType = Z.T("App.Trading.TradeGridViewModel").GetProperty("GridTrade").PropertyType;

    // Trades of one buyer and receiver in a shop of the test's own, each with one order; Tag makes
    // the numbers unique so the test cleans up only what it made.
    static List<TradeInfo> StoreTrades(string tag, int count)
    {
        var trades = new List<TradeInfo>();
        for (int i = 0; i < count; i++)
        {
            var t = new TradeInfo
            {
                TradeNo = tag + i, ShopId = 9021, ShopType = "TB", ShopIdent = "s21", BuyerIdent = "buyer" + tag, ReceiverName = "收件人",
                ReceiverState = "广东省", ReceiverCity = "深圳市", ReceiverDistrict = "南山区", ReceiverAddress = "科技园" + tag, ReceiverMobile = "13800000000",
                CreateTime = DateTime.Now, PayTime = DateTime.Now, EndTime = DateTime.Now, ConsignTime = DateTime.Now, LastUpdateTime = DateTime.Now,
                GoodsTitle = "goods", GoodsAmount = 1, TotalCash = 10 + i, Visible = true
            };
            t.TradeId = new Zenmetra.BLL.Trade().Add(t);
            new Zenmetra.BLL.Order().Add(new OrderInfo { TradeId = t.TradeId, OrderNo = tag + "o" + i, ItemCode = "item" + i, ItemName = "goods", SellCode = tag + "bn" + i, StockAttr = "红", DealCount = 1 });
            trades.Add(t);
        }
        return trades;
    }

    static void Clean(string tag)
    {
        Z.Sql("DELETE FROM `order` WHERE TradeId IN (SELECT TradeId FROM trade WHERE TradeNo LIKE @p0)", tag + "%");
        Z.Sql("DELETE FROM oplog WHERE OpType=1 AND OpId IN (SELECT TradeId FROM trade WHERE TradeNo LIKE @p0)", tag + "%");
        Z.Sql("DELETE FROM trade WHERE TradeNo LIKE @p0", tag + "%");
    }

    static string Tag(string job) { return "T21" + job + Guid.NewGuid().ToString("N").Substring(0, 8); }

    // A page's view model with its trade grid, as the Order and Trade pages hand it over; the
    // trades are its list and those given are checked.
    static object Page(string type, IEnumerable<TradeInfo> trades, params TradeInfo[] check)
    {
        object vm = Activator.CreateInstance(Z.T(type));
        object grid = Activator.CreateInstance(GridType);
        Z.Set(vm, "GridTrade", grid);
        Z.Set(vm, "TradeDetail", Activator.CreateInstance(GridType));
        var list = (IList)Z.Get(vm, "TradeList");
        foreach (var t in trades) { t.IsSelected = check.Contains(t); list.Add(t); }
        Z.Set(grid, "DataContext", vm);
        Z.Set(grid, "ItemsSource", list);
        return vm;
    }

    static long MergedId(TradeInfo t) { return Convert.ToInt64(Z.Sql("SELECT MergedId FROM trade WHERE TradeId=@p0", t.TradeId)); }

    [Fact]
    public void Packages_CreateOnTradePage_TradeClosedLeavesPackage_UnmergeOnOrderPage()
    {
        string tag = Tag("pkg");
        try
        {
            var trades = StoreTrades(tag, 2);
            // The Trade page's 生成包裹 on the two checked trades of one buyer and receiver.
            // The button hands the checked trades to PackageJob on a task behind a wait window; the
            // window needs WPF, so the job runs here without it and stops where it would close it.
            object tradePage = Page("App.Trading.TradeGridViewModel", trades, trades.ToArray());
            object selection = Z.New("App.Trading.TradeGridViewModel+PackageSelection");
            Z.Set(selection, "Owner", tradePage);
            Z.Set(selection, "tradeList", new List<TradeInfo>(trades));
            object job = Z.New("App.Trading.TradeGridViewModel+PackageJob");
            Z.Set(job, "Owner", selection);
            Assert.Throws<NullReferenceException>(() => Z.Call(job, "ProcessPackaging"));
            Assert.Empty((IList)Z.Get(tradePage, "TradeList"));
            long mergedId = MergedId(trades[0]);
            Assert.Equal(mergedId, MergedId(trades[1]));
            long packageId = Convert.ToInt64(Z.Sql("SELECT PackageId FROM package WHERE MergedId=@p0", mergedId));
            Assert.Equal(2L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM packageitem WHERE PackageId=@p0", packageId)));

            // The reload closes the first trade: its items leave the package, which gets an issue and a log line.
            Z.Call(Z.T("Packages.PackageCatalog"), "SavePackageItem", mergedId, (long)trades[0].TradeId, trades[0].TradeNo, "");
            Assert.Equal(0L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM packageitem WHERE PackageId=@p0 AND TradeId=@p1", packageId, trades[0].TradeId)));
            Assert.Equal(1L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM packageitem WHERE PackageId=@p0 AND TradeId=@p1", packageId, trades[1].TradeId)));
            Assert.Equal(1, Convert.ToInt32(Z.Sql("SELECT IssueStatus FROM package WHERE PackageId=@p0", packageId)));
            Assert.Contains(trades[0].TradeNo, (string)Z.Sql("SELECT OpDesc FROM oplog WHERE OpId=@p0 AND OpType=0", packageId));

            // The Order page's 撤消合并单 on the checked trade undoes the merged trade.
            trades.ForEach(t => t.MergedId = mergedId);
            object orderPage = Page("TradeManagement.TradeListViewModel", trades, trades[1]);
            Z.Click(orderPage, "Unmerge");
            Assert.Equal(-1L, MergedId(trades[0]));
            Assert.Equal(-1L, MergedId(trades[1]));
            Assert.Equal(-1L, Convert.ToInt64(Z.Sql("SELECT MergedId FROM package WHERE PackageId=@p0", packageId)));
            Assert.Null(Z.Sql("SELECT MergedId FROM mergedtrade WHERE MergedId=@p0", mergedId));
            Z.Sql("DELETE FROM packageitem WHERE PackageId=@p0", packageId);
            Z.Sql("DELETE FROM oplog WHERE OpId=@p0 AND OpType=0", packageId);
            Z.Sql("DELETE FROM package WHERE PackageId=@p0", packageId);
        }
        finally
        {
            Clean(tag);
        }
    }

    // The twelve platforms' ship dialogs, each as its window makes it: the view model gets the
    // checked trades and the shop, then Init.
    static readonly string[] ShipDialogs = { "DeliveryTBV2", "Delivery1688", "DeliveryFXW", "DeliveryFY", "DeliveryJX", "DeliveryMatrix", "DeliveryMogujieV2", "DeliveryPDD", "DeliveryWHD", "DeliveryXiaoDian", "DeliveryYL", "DeliveryYZ" };

    [Fact]
    public void Ship_EachPlatformDialogRunsItsBatchToItsOwnErrorPath()
    {
        string tag = Tag("ship");
        try
        {
            // A trade with no courier template: each platform's batch stops on it before any call.
            var trades = StoreTrades(tag, 1);
            using (new RefusingServer())
                foreach (string dialog in ShipDialogs)
                {
                    var login = (Zenmetra.ViewModels.LoginInfo)Z.New("Zenmetra.ViewModels.LoginInfo");
                    login.ShopId = 9021;
                    login.SellerId = 5;
                    object vm = Z.New("Zenmetra.ViewModels." + dialog + "ViewModel");
                    Z.Set(vm, "tradeList", new List<TradeInfo>(trades));
                    try { Z.Set(vm, "loginInfo", login); } catch (MissingMemberException) { Z.Set(vm, "LoginInfo", login); }
                    Z.Call(vm, "Init");

                    // 批量发货 starts the batch on the dialog's worker.
                    Z.Execute(vm, "BatchDeliveryCommand");
                    var worker = vm.GetType().GetFields(Z.Any).Where(f => f.FieldType == typeof(System.ComponentModel.BackgroundWorker))
                        .Select(f => (System.ComponentModel.BackgroundWorker)f.GetValue(vm)).First(w => w != null);
                    // One failure row for the trade in the dialog's result list, and the trade not marked shipped.
                    // Most dialogs add the row in their progress handler: with no window's dispatcher to run
                    // it before the end of the work, it may come after IsBusy clears.
                    var results = (ICollection)(vm.GetType().GetProperties().Where(p => p.Name.StartsWith("Delivery") && p.Name.EndsWith("Result")).Select(p => p.GetValue(vm)).FirstOrDefault()
                        ?? Z.Get(vm, "_resultList"));
                    Assert.True(Z.WaitFor(() => !worker.IsBusy && results.Count > 0, 30), dialog);
                    Assert.True(results.Count == 1, dialog);
                    Assert.Equal(0, Convert.ToInt32(Z.Sql("SELECT ShipStatus FROM trade WHERE TradeId=@p0", trades[0].TradeId)));
                }
        }
        finally
        {
            Clean(tag);
        }
    }

    // Runs the work with the main window's view model in place (the pages show their wait text
    // through it), and puts back what was there.
    static void WithMainWindowViewModel(Action work)
    {
        Type window = Z.T("Zenmetra.MainWindow");
        object before = Z.Get(window, "view");
        Z.Set(window, "view", Activator.CreateInstance(Z.T("App.Dashboard.MainWindowViewModel")));
        try { work(); }
        finally { Z.Set(window, "view", before); }
    }

    [Fact]
    public void AdvancedSearch_FilterFromTheDialogReloadsTheOrderPage()
    {
        string tag = Tag("srch");
        try
        {
            var trades = StoreTrades(tag, 2);
            // The dialog's view model as AdvancedSearch makes it; OK builds the filter.
            object dialog = Z.New("OrderManagement.OrderEditViewModel");
            Z.Set(dialog, "TradeNo", trades[1].TradeNo);
            Z.Set(dialog, "ReceiverMobile", "13800000000");
            object window = Z.Window();
            Z.Call(dialog, "SaveCommandExecute", window);
            Assert.Equal(true, Z.Get(window, "DialogResult"));
            string filter = (string)Z.Call(dialog, "GetStatusText");

            WithMainWindowViewModel(() =>
            {
                object page = Page("TradeManagement.TradeListViewModel", new TradeInfo[0]);
                Z.Call(page, "ReloadTrades", filter);
                var found = ((IEnumerable)Z.Get(page, "TradeList")).Cast<TradeInfo>().Select(t => t.TradeNo).ToList();
                Assert.Equal(new[] { trades[1].TradeNo }, found);
            });
        }
        finally
        {
            Clean(tag);
        }
    }

    [Fact]
    public void DeleteTradesByDate_RemovesTheTradesEnteredInTheRange()
    {
        string tag = Tag("del");
        var culture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
        try
        {
            var trades = StoreTrades(tag, 2);
            Z.Sql("UPDATE trade SET InputTime='2020-03-10 12:00:00' WHERE TradeId=@p0", trades[0].TradeId);
            // The window's view model; the range covers 2020-03-10 only.
            var vm = (Zenmetra.ViewModels.DeleteTradesViewModel)Z.New("Zenmetra.ViewModels.DeleteTradesViewModel");
            vm.FromDate = new DateTime(2020, 3, 10);
            vm.ToDate = new DateTime(2020, 3, 11);

            // 删除 asks first; declined, nothing goes.
            vm.DeleteCommand.Execute(null);
            Assert.Equal(2L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM trade WHERE TradeNo LIKE @p0", tag + "%")));

            // Confirmed, the worker deletes day by day; first under the product's Chinese Windows culture.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("zh-CN");
            var worker = (System.ComponentModel.BackgroundWorker)Z.Get(vm, "worker");
            worker.RunWorkerAsync();
            Assert.True(Z.WaitFor(() => !worker.IsBusy && vm.DeleteIsEnabled, 30));
            Assert.Null(Z.Sql("SELECT TradeId FROM trade WHERE TradeId=@p0", trades[0].TradeId));
            Assert.Equal(0L, Convert.ToInt64(Z.Sql("SELECT COUNT(*) FROM `order` WHERE TradeId=@p0", trades[0].TradeId)));
            Assert.NotNull(Z.Sql("SELECT TradeId FROM trade WHERE TradeId=@p0", trades[1].TradeId));

            // On a machine with a US date format the day's trades go as well.
            Z.Sql("UPDATE trade SET InputTime='2020-03-12 12:00:00' WHERE TradeId=@p0", trades[1].TradeId);
            vm.FromDate = new DateTime(2020, 3, 12);
            vm.ToDate = new DateTime(2020, 3, 13);
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
            worker.RunWorkerAsync();
            Assert.True(Z.WaitFor(() => !worker.IsBusy && vm.DeleteIsEnabled, 30));
            Assert.Null(Z.Sql("SELECT TradeId FROM trade WHERE TradeId=@p0", trades[1].TradeId));
        }
        finally
        {
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            Clean(tag);
        }
    }

    // The range ends at ToDate: a trade entered on the day that starts there stays.
    [Fact]
    public void DeleteTradesByDate_KeepsTheTradesOfTheDayAtToDate()
    {
        string tag = Tag("dto");
        var culture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
        try
        {
            var trades = StoreTrades(tag, 1);
            Z.Sql("UPDATE trade SET InputTime='2020-04-11 12:00:00' WHERE TradeId=@p0", trades[0].TradeId);
            var vm = (Zenmetra.ViewModels.DeleteTradesViewModel)Z.New("Zenmetra.ViewModels.DeleteTradesViewModel");
            vm.FromDate = new DateTime(2020, 4, 10);
            vm.ToDate = new DateTime(2020, 4, 11);
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("zh-CN");
            var worker = (System.ComponentModel.BackgroundWorker)Z.Get(vm, "worker");
            worker.RunWorkerAsync();
            Assert.True(Z.WaitFor(() => !worker.IsBusy && vm.DeleteIsEnabled, 30));
            Assert.NotNull(Z.Sql("SELECT TradeId FROM trade WHERE TradeId=@p0", trades[0].TradeId));
        }
        finally
        {
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            Clean(tag);
        }
    }

    [Fact]
    public void DropBillNumbers_SelectedNumbersGoToTheTradesAndLeaveTheStore()
    {
        string tag = Tag("no");
        string form = "F" + tag;
        try
        {
            var trades = StoreTrades(tag, 3);
            trades[0].DlyForm = "圆通";
            trades[1].DlyForm = "";
            trades[2].DlyForm = "";
            var store = new Zenmetra.BLL.ImportTradeNo();
            foreach (string no in new[] { "750" + tag, "751" + tag })
                store.Add(new Zenmetra.Common.Models.DlyNoModel { DlyNo = no, DlyForm = form, IsEnable = true });

            // 弃用当前物流及跟踪号 opens ImportTradeNo with its view model; the form's numbers are chosen
            // and handed out by its import command.
            var numbers = (Zenmetra.ViewModels.ImportTradeNoViewModel)Z.New("Zenmetra.ViewModels.ImportTradeNoViewModel");
            numbers.ImportTradeSelectItem = numbers.DlyForms.Single(f => f.DlyForm == form);
            var chosen = (IList)Z.Get(Z.Get(numbers, "DlyNoListBox"), "SelectedItems");
            foreach (var no in numbers.ImportTradeSelectItem.DlyNoList) chosen.Add(no);
            List<string> handedOut = null;
            numbers.ImportDlyNoChangeEvent += (sender, e) => handedOut = e.DlyNoModels;
            numbers.ImportTradeNoCommand.Execute(null);
            Assert.Equal(new[] { "750" + tag, "751" + tag }, handedOut);

            // The page hands them to the update window's view model with the checked trades.
            object[] args = { trades, handedOut, null };
            object update = Activator.CreateInstance(Z.T("DeliveryNoDrop.DropDeliveryViewModel"), Z.Any, null, args, null);
            Assert.True(Z.WaitFor(() => (bool)Z.Get(update, "IsEnable"), 30));
            Assert.Equal("750" + tag, Z.Sql("SELECT DlyBillNo FROM trade WHERE TradeId=@p0", trades[0].TradeId));
            Assert.Equal(new[] { trades[1], trades[2] }, (List<TradeInfo>)args[2]);
            Assert.Equal("剩余2个交易单批量更新失败，更新失败原因：物流类型非快递", Z.Get(update, "TextMsg"));
            // The used number leaves importtradeno; the one at the refused trade stays.
            Assert.Null(Z.Sql("SELECT Id FROM importtradeno WHERE DlyNo=@p0", "750" + tag));
            Assert.NotNull(Z.Sql("SELECT Id FROM importtradeno WHERE DlyNo=@p0", "751" + tag));
        }
        finally
        {
            Z.Sql("DELETE FROM importtradeno WHERE DlyForm=@p0", form);
            Clean(tag);
        }
    }

    // 添加表单 opens AddImportFormName with the chosen form's name; the name typed there is checked against a
    // pattern from the hidden table (empty: it matches every name), so 保存 ends the dialog with true and the
    // import adds the named form, selects it and opens the file dialog for it.
    [Fact]
    public void BillNumbers_AddFormAddsTheNamedForm()
    {
        var numbers = (Zenmetra.ViewModels.ImportTradeNoViewModel)Z.New("Zenmetra.ViewModels.ImportTradeNoViewModel");
        numbers.ImportTradeSelectItem = numbers.DlyForms[0];
        int forms = numbers.DlyForms.Count;
        string shown = null;
        string name = Tag("form");
        object result = null;
        Z.Answer(dialog =>
        {
            object vm = Z.Get(dialog, "ViewModel");
            shown = (string)Z.Get(vm, "FormName");
            Z.Set(vm, "FormName", name);
            Z.Execute(vm, "SaveCommand", dialog);
            result = Z.Get(dialog, "DialogResult");
        });
        try { numbers.AddDlyFormCommand.Execute(null); }
        finally { Z.Answer(null); }
        Assert.Equal("导入缓存中的单号", shown);
        Assert.Equal(true, result);
        Assert.Equal(forms + 1, numbers.DlyForms.Count);
        Assert.Equal(name, numbers.ImportTradeSelectItem.DlyForm);
        Assert.NotNull(numbers.TxtFile);
    }

    // 清空单号 asks for the count (OK), then warns; the user's No there keeps every bill number.
    [Fact]
    public void ClearBillNumbers_NoToTheWarningKeepsTheNumbers()
    {
        string tag = Tag("cb");
        string form = "F" + tag;
        var forms = new Zenmetra.BLL.UserDlyForms();
        try
        {
            forms.Insert(new UserDlyFormsInfo { FormName = form, MdType = 1 });
            var trades = StoreTrades(tag, 2);
            foreach (var t in trades) { t.DlyForm = form; t.DlyBillNo = "YD" + t.TradeNo; new Zenmetra.BLL.Trade().Update(t); }
            object page = Page("TradeManagement.TradeListViewModel", trades, trades.ToArray());
            Z.Execute(page, "ClearDlyBillNoCommand");
            foreach (var t in trades)
                Assert.Equal("YD" + t.TradeNo, Z.Sql("SELECT DlyBillNo FROM trade WHERE TradeId=@p0", t.TradeId));
        }
        finally
        {
            forms.Delete(form);
            Clean(tag);
        }
    }

    // Emptying the delivery-form cell of one of two checked rows (the grid's new value is null) asks
    // whether to change both; on OK the bill numbers of both, whose form is of type 0, are cleared.
    [Fact]
    public void FormCell_EmptiedOnCheckedRowsClearsTheirBillNumbers()
    {
        string tag = Tag("fc");
        string form = "F" + tag;
        var forms = new Zenmetra.BLL.UserDlyForms();
        try
        {
            forms.Insert(new UserDlyFormsInfo { FormName = form, MdType = 0 });
            var trades = StoreTrades(tag, 2);
            foreach (var t in trades) { t.DlyForm = form; t.DlyBillNo = "YD" + t.TradeNo; }
            object page = Page("TradeManagement.TradeListViewModel", trades, trades.ToArray());
            // The form column's field name is a hidden string (empty here).
            object column = Activator.CreateInstance(GridType.Assembly.GetType("DevExpress.Xpf.Grid.GridColumn", true));
            Z.Set(column, "FieldName", "");
            object e = Activator.CreateInstance(GridType.Assembly.GetType("DevExpress.Xpf.Grid.CellValueChangedEventArgs", true), 0, column, null);
            // As the table view raises CellValueChanging.
            Z.Call(page, "cbGird_EditValueChanged", null, e);
            Assert.Equal(new[] { "", "" }, trades.Select(t => t.DlyBillNo));
        }
        finally
        {
            forms.Delete(form);
            Clean(tag);
        }
    }

    // Sorting the trade page on the column it watches (its field name is a hidden string, empty here):
    // the clicked column stays the first key, and the page's extra key, in the same direction, only
    // orders the rows that tie on it.
    [Fact]
    public void TradeSort_ClickedColumnStaysTheFirstKey()
    {
        object page = Page("App.Trading.TradeGridViewModel", new List<TradeInfo>());
        var grid = (DevExpress.Xpf.Grid.GridControl)Z.Get(page, "GridTrade");
        var clicked = new DevExpress.Xpf.Grid.GridSortInfo("", System.ComponentModel.ListSortDirection.Descending);
        grid.SortInfo.Add(clicked);
        // As the grid raises StartSorting.
        Z.Call(page, "OnGridSortChanged", grid, null);
        Assert.Equal(2, grid.SortInfo.Count);
        Assert.Same(clicked, grid.SortInfo[0]);
        Assert.Equal(System.ComponentModel.ListSortDirection.Descending, grid.SortInfo[1].SortOrder);
    }

    [Fact]
    public void ThreePL_RefreshLoadsTheShopsTrades()
    {
        string tag = Tag("3pl");
        try
        {
            var trades = StoreTrades(tag, 1);
            // 三方物流订单 opens ThreePlTrade, which makes its view model on its grid.
            var vm = (Zenmetra.ViewModels.ThreePlTradeViewModel)Activator.CreateInstance(typeof(Zenmetra.ViewModels.ThreePlTradeViewModel), Activator.CreateInstance(GridType));
            var login = (Zenmetra.ViewModels.LoginInfo)Z.New("Zenmetra.ViewModels.LoginInfo");
            login.ShopId = 9021;
            vm.ShopsBinding.ShoplistSelectedItem = login;
            // The third tab; its conditions are hidden strings, so it lists the shop's visible trades.
            vm.SelectedIndex = 2;
            vm.RefreshDataCommand.Execute(null);
            Assert.Contains(vm.TradeList, t => t.TradeNo == trades[0].TradeNo);
        }
        finally
        {
            Clean(tag);
        }
    }

    [Fact]
    public void ExportGrid_XlsHoldsTheGridsTradesUnderItsColumns()
    {
        string tag = Tag("xls");
        string file = "export" + DateTime.Now.ToString("-(yyyy-MM-dd)") + ".xls";
        try
        {
            var trades = StoreTrades(tag, 2);
            // The Order page's trade grid with two of its columns, as 导出订单 hands its view to the export window.
            var grid = (DevExpress.Xpf.Grid.GridControl)Activator.CreateInstance(GridType);
            grid.Columns.Add(new DevExpress.Xpf.Grid.GridColumn { FieldName = "TradeNo", Header = "订单号" });
            grid.Columns.Add(new DevExpress.Xpf.Grid.GridColumn { FieldName = "TotalCash", Header = "金额" });
            Z.Set(grid, "ItemsSource", trades);
            var view = new DevExpress.Xpf.Grid.TableView();
            grid.View = view;
            object export = Activator.CreateInstance(Z.T("GridExport.ExportViewModel"), Z.Any, null, new object[] { view }, null);
            Z.Set(export, "FormatsSelectedItem", "XLS");
            Z.Set(export, "SelectedOnlyIsChecked", false);
            // XLS through the save dialog (the suggested name) into the grid stand-in's export. The
            // export window (ExportTrades) isn't made here, so the last step, handing it the file
            // name, ends in the view model's own error message after the file is written.
            Z.Execute(export, "ExportCommand", Z.Window());

            using (var stream = System.IO.File.OpenRead(file))
            {
                var sheet = new NPOI.HSSF.UserModel.HSSFWorkbook(stream).GetSheetAt(0);
                Assert.Equal("订单号", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal(trades[0].TradeNo, sheet.GetRow(1).GetCell(0).StringCellValue);
                Assert.Equal(11.0, sheet.GetRow(2).GetCell(1).NumericCellValue);
                Assert.Equal(2, sheet.LastRowNum);
            }
        }
        finally
        {
            System.IO.File.Delete(file);
            Clean(tag);
        }
    }

    [Fact]
    public void AreaFilter_RegionBoxChecksItsProvincesOnBothPages()
    {
        var checkEditType = Type.GetType("DevExpress.Xpf.Editors.CheckEdit, DevExpress", true);
        foreach (string page in new[] { "TradeManagement.TradeListViewModel", "App.Trading.TradeGridViewModel" })
        {
            object vm = Page(page, new TradeInfo[0]);
            var provinces = new System.Collections.ObjectModel.ObservableCollection<Zenmetra.ViewModels.Models.CheckBoxData>
            {
                new Zenmetra.ViewModels.Models.CheckBoxData("广东省", false, "1"),
                new Zenmetra.ViewModels.Models.CheckBoxData("北京市", false, "2"),
            };
            Z.Set(vm, "AreaInfo", provinces);
            // The 华南 region box, ticked.
            object box = Activator.CreateInstance(checkEditType);
            Z.Set(box, "Tag", Enum.Parse(Z.T("Zenmetra.ViewModels.AreaType"), "华南"));
            Z.Set(box, "IsChecked", (bool?)true);
            Z.Execute(vm, "AreaStateCheckCommand", box);
            Assert.True(provinces[0].IsChecked, page);
            Assert.False(provinces[1].IsChecked, page);
        }
    }

    [Fact]
    public void AllPaidToggle_OrderPageDropsTheBuyersWithAnUnpaidTrade()
    {
        string tag = Tag("paid");
        try
        {
            // A buyer with a paid and an unpaid trade, and another buyer with a paid one.
            var trades = StoreTrades(tag, 3);
            Z.Sql("UPDATE trade SET StateInt=2 WHERE TradeId IN (@p0, @p1)", trades[0].TradeId, trades[2].TradeId);
            Z.Sql("UPDATE trade SET BuyerIdent='other' WHERE TradeId=@p0", trades[2].TradeId);
            WithMainWindowViewModel(() =>
            {
                object main = Z.Get(Z.T("Zenmetra.MainWindow"), "view");
                var login = (Zenmetra.ViewModels.LoginInfo)Z.New("Zenmetra.ViewModels.LoginInfo");
                login.ShopId = 9021;
                Z.Set(Z.Get(main, "ShopsBinding"), "ShoplistSelectedItem", login);
                // The left menu's item 300: the page shows its 全部付款 box.
                var nav = new Zenmetra.Models.MainLeftNavItem { ItemId = 300 };
                Z.Set(main, "SelectedLeftNavItem", nav);
                object page = Page("TradeManagement.TradeListViewModel", new TradeInfo[0]);
                Z.Call(page, "ToggleVisibilityBasedOnTag", nav);
                // A click on the box: its binding sets AllPaidTradeChecked, then FilterButtonClickCommand gets
                // the box and the list reloads on a task.
                Func<bool, IEnumerable<string>> click = check =>
                {
                    object before = Z.Get(page, "TradeList");
                    Z.Set(page, "AllPaidTradeChecked", (bool?)check);
                    object box = Activator.CreateInstance(Type.GetType("System.Windows.Controls.CheckBox, PresentationFramework", true));
                    Z.Set(box, "Tag", Zenmetra.ViewModels.ButtonId.AllPaidTrade);
                    Z.Execute(page, "FilterButtonClickCommand", box);
                    Assert.True(Z.WaitFor(() => Z.Get(page, "TradeList") != before));
                    return ((IEnumerable<TradeInfo>)Z.Get(page, "TradeList")).Select(t => t.TradeNo).Where(no => no.StartsWith(tag)).OrderBy(no => no);
                };
                Assert.Equal(new[] { trades[2].TradeNo }, click(true));
                Assert.Equal(trades.Select(t => t.TradeNo), click(false));
            });
        }
        finally
        {
            Clean(tag);
        }
    }

    [Fact]
    public void ListFilter_SavedFromTheOrderPageIsOfferedInTheFilterList()
    {
        string caption = Tag("flt");
        try
        {
            // 保存筛选 opens ListFilterAdd with the grid's filter under list 1; its view model saves it
            // under the caption typed in.
            var info = new ListFilterInfo { FilterString = "[TradeNo] = 'x' ", ListIdent = 1 };
            object edit = Activator.CreateInstance(Z.T("Zenmetra.ListFilterEditing.ListFilterEditViewModel"), Z.Any, null, new object[] { info }, null);
            Z.Call(edit, "LoadEditedFilter");
            Assert.Equal("[TradeNo] = 'x' ", Z.Get(edit, "FilterString"));
            Z.Set(edit, "Caption", caption);
            Z.Call(edit, "SaveCommandExecute", Z.Window());
            Assert.Equal("[TradeNo] = 'x'", Z.Sql("SELECT FilterString FROM listfilter WHERE ListIdent=1 AND Caption=@p0", caption));

            // 载入筛选 lists the main trade list's filters.
            object choose = Activator.CreateInstance(Z.T("Zenmetra.ViewModels.ListFilterViewModel"), Enum.Parse(Z.T("Zenmetra.ViewModels.ListIdent"), "MainTradeList"));
            Z.Call(choose, "Init");
            Assert.Contains(((IEnumerable<ListFilterInfo>)Z.Get(choose, "FilterList")), f => f.Caption == caption);
        }
        finally
        {
            Z.Sql("DELETE FROM listfilter WHERE Caption=@p0", caption);
        }
    }

    [Fact]
    public void LabelTree_OpensWithTheStoredGroups()
    {
        string group = Tag("grp");
        try
        {
            Z.Sql("INSERT INTO tradefilter (ShopId, GroupName, IsLeafNode, ParentId, Level) VALUES (9021, @p0, 0, 0, 1)", group);
            WithMainWindowViewModel(() =>
            {
                var login = (Zenmetra.ViewModels.LoginInfo)Z.New("Zenmetra.ViewModels.LoginInfo");
                login.ShopId = 9021;
                Z.Set(Z.Get(Z.Get(Z.T("Zenmetra.MainWindow"), "view"), "ShopsBinding"), "ShoplistSelectedItem", login);
                object page = Page("TradeManagement.TradeListViewModel", new TradeInfo[0]);
                // 标签 opens the label tree, loaded through the page's trade-filter service.
                Z.Execute(page, "TradeFilterCommand");
                Assert.Contains((IEnumerable<object>)Z.Get(page, "LabelTreeNodes"), n => (string)Z.Get(n, "DisplayName") == group);
            });
        }
        finally
        {
            Z.Sql("DELETE FROM tradefilter WHERE GroupName=@p0", group);
        }
    }

    [Fact]
    public void PickTable_TableShowsEachGoodsPosition()
    {
        string tag = Tag("pick");
        try
        {
            var trades = StoreTrades(tag, 1);
            trades[0].PrintNo = "1";
            Z.Sql("INSERT INTO productpos (BN, Pos) VALUES (@p0, 'A7')", tag + "bn0");
            // 拣货表 opens PickTable with its view model on the checked trades. Export groups them
            // and builds one table a batch; the workbook's sheet name is a hidden string, which
            // NPOI refuses, so the table is checked before it is written.
            object vm = Z.New("TradeExport.TradeExportViewModel");
            Z.Set(vm, "TradeList", trades);
            Z.Call(vm, "RefreshData");
            Z.Set(vm, "headerLst", Z.Call(vm, "Stata"));
            // The positions dialog, confirmed, regroups the trades before the export groups them.
            Z.Answer(dialog => Z.Set(dialog, "DialogResult", true));
            Z.Execute(vm, "UpdateDataCommand");
            Z.Call(vm, "GroupOrders", trades);
            var table = (System.Data.DataTable)Z.Call(vm, "CreateTable", true, Z.Get(vm, "itemDic"), "坐标");
            var row = table.Rows.Cast<System.Data.DataRow>().Single();
            Assert.Contains(tag + "bn0", row.ItemArray);
            Assert.Contains("A7", row.ItemArray);
            Assert.Equal("1", row["总商品数"]);
        }
        finally
        {
            Z.Answer(null);
            Z.Sql("DELETE FROM productpos WHERE BN=@p0", tag + "bn0");
            Clean(tag);
        }
    }

    // Eleven slots with the same goods, then the first slot again: box counting adds the second count to
    // layer 1's entry alone (C1层2), and layer 11 keeps its own.
    [Fact]
    public void PickTable_ALayerCountStaysApartFromTheLayerTenAbove()
    {
        string tag = Tag("b11");
        try
        {
            var trades = StoreTrades(tag, 12);
            Z.Sql("UPDATE `order` SET ItemCode='item0', SellCode=@p0 WHERE OrderNo LIKE @p1", tag + "bn0", tag + "o%");
            for (int i = 0; i < 12; i++) trades[i].PrintNo = "s" + (i % 11);
            object vm = Z.New("TradeExport.TradeExportViewModel");
            Z.Set(vm, "TradeList", trades);
            Z.Call(vm, "RefreshData");
            Z.Set(vm, "headerLst", Z.Call(vm, "Stata"));
            Assert.Equal(true, Z.Call(vm, "GroupOrders", trades));
            var table = (System.Data.DataTable)Z.Call(vm, "CreateTable", true, Z.Get(vm, "itemDic"), "坐标");
            var row = table.Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal("C1层2C2层1C3层1C4层1C5层1C6层1C7层1C8层1C9层1C10层1C11层1", row["箱数"]);
        }
        finally
        {
            Clean(tag);
        }
    }

    // A batch size that is not a number stops the pick table's export with its message; Export is
    // turned back on, so the size can be corrected and the export run again.
    [Fact]
    public void PickTable_ExportThatFailsCanBeRunAgain()
    {
        string tag = Tag("pkx");
        try
        {
            var trades = StoreTrades(tag, 1);
            object vm = Z.New("TradeExport.TradeExportViewModel");
            Z.Set(vm, "TradeList", trades);
            Z.Call(vm, "RefreshData");
            Z.Set(vm, "NumText", "十");
            Z.Execute(vm, "ExportCommand", Z.Window());
            Assert.Equal(true, Z.Get(vm, "ExportIsEnabled"));
        }
        finally
        {
            // The export saves its choices before it reads the size.
            Z.Sql("DELETE FROM appconfig WHERE CKey IN ('CINPUT_NUM', 'CORDERBY_SELECTEDINDEX')");
            Clean(tag);
        }
    }

    // The positions window's import: an .xlsx picked in its file dialog (which offers it), its barcode and
    // position columns chosen by heading, adds the sheet's rows to the window's list.
    [Fact]
    public void ProductPositions_ImportFromAnXlsxAddsItsRows()
    {
        string tag = Tag("pos");
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), tag + ".xlsx");
        var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
        var sheet = book.CreateSheet("s");
        string[][] cells = { new[] { "条码", "库位" }, new[] { tag + "bn", "B3" } };
        for (int r = 0; r < cells.Length; r++)
        {
            var row = sheet.CreateRow(r);
            for (int c = 0; c < 2; c++) row.CreateCell(c).SetCellValue(cells[r][c]);
        }
        using (var file = System.IO.File.Create(path)) book.Write(file);
        var fileDialog = Type.GetType("Microsoft.Win32.CommonDialog, PresentationFramework", true);
        try
        {
            object vm = Z.Get(Z.New("Zenmetra.BnAndPostion"), "DataContext");
            Z.Set(fileDialog, "Answer", (Action<object>)(d => Z.Set(d, "FileName", path)));
            Z.Answer(dialog =>
            {
                object model = Z.Get(dialog, "model");
                Z.Execute(model, "OperFileCommand", dialog);
                var bn = ((IEnumerable<Zenmetra.Helper.CodeNameListItem>)Z.Get(model, "BnList")).FirstOrDefault(i => i.Name == "条码");
                var pos = ((IEnumerable<Zenmetra.Helper.CodeNameListItem>)Z.Get(model, "PositionList")).FirstOrDefault(i => i.Name == "库位");
                if (bn != null) Z.Set(model, "BnSelectedItem", bn);
                if (pos != null) Z.Set(model, "PositionSelectedItem", pos);
                Z.Execute(model, "ImportCommand", dialog);
            });
            Z.Execute(vm, "ExportCommand");
            var rows = (IEnumerable<ProductPosInfo>)Z.Get(vm, "ProductPosList");
            Assert.Equal("B3", rows.Single(p => p.BN == tag + "bn").Pos);
        }
        finally
        {
            Z.Answer(null);
            Z.Set(fileDialog, "Answer", null);
            System.IO.File.Delete(path);
        }
    }

    [Fact]
    public void PickButtons_TradePageOpensThePickListAndTableOnTheCheckedTrades()
    {
        string tag = Tag("pk");
        var shops = (Zenmetra.ViewModels.LoginInfoCollection)Z.Call(Z.T("LoginSupport.ShopLoader"), "LoadShopCollection");
        var login = (Zenmetra.ViewModels.LoginInfo)Z.New("Zenmetra.ViewModels.LoginInfo");
        login.ShopId = 9021;
        login.ShopType = "TB";
        login.ShopIdent = "s21";
        object sync = Z.Get(Z.T("AppState.ShopSyncService"), "isSyncEnabled");
        try
        {
            var trades = StoreTrades(tag, 1);
            // The trade's shop is signed in (without it both show the version tip).
            shops.PushOne(login);
            Z.Set(Z.T("AppState.ShopSyncService"), "isSyncEnabled", true);
            object page = Page("App.Trading.TradeGridViewModel", trades, trades[0]);
            // 拣货表 and 拣货单 open their windows, which make their view models on the checked trades.
            Z.Click(page, "PickTable");
            Assert.Equal(trades, Z.Get(Z.Get(Z.T("Zenmetra.PickTable"), "_viewModel"), "TradeList"));
            // The pick list's load reads every order of the database (its order filter is a hidden
            // string), so where it stops depends on the rows there.
            try { Z.Click(page, "PickDocument"); } catch (Exception) { }
            Assert.Equal(trades, Z.Call(Z.Get(Z.T("Zenmetra.PickDocument"), "viewModel"), "GetTrades"));
        }
        finally
        {
            Z.Set(Z.T("AppState.ShopSyncService"), "isSyncEnabled", sync);
            shops.RemoveOne(login);
            Clean(tag);
        }
    }

    [Fact]
    public void Resend_TaobaoDialogRefusesAMissingCarrierAndAnOfflineShop()
    {
        string tag = Tag("rs");
        try
        {
            var trades = StoreTrades(tag, 1);
            trades[0].DlyCorpCode = "OLD";
            Z.Sql("INSERT INTO dlycorp (Name, TBCode, IsOnlineTB) VALUES (@p0, @p1, 1)", "快递" + tag, "C" + tag);
            using (new RefusingServer())
            {
                // 改运单号 on a Taobao shop: the window makes its view model, the page hands it the shop and trades.
                var login = (Zenmetra.ViewModels.LoginInfo)Z.New("Zenmetra.ViewModels.LoginInfo");
                login.ShopId = 9021;
                login.ShopType = "TB";
                var vm = (Zenmetra.ViewModels.DeliveryResendViewModel)Z.New("Zenmetra.ViewModels.DeliveryResendViewModel");
                vm.InitChoice(login, trades);
                Assert.Contains(vm.DlyCorpList, c => c.TBCode == "C" + tag);

                // One carrier for all, left blank: refused.
                vm.DlyTypeSelectedIndex = 1;
                vm.DlyCorpSelectedItem = vm.DlyCorpList[0];
                Z.Call(vm, "SaveCommandExecute", Z.Window());
                Assert.Equal("OLD", trades[0].DlyCorpCode);

                // A carrier chosen, but the shop is not signed in: stopped before any trade changes.
                vm.DlyCorpSelectedItem = vm.DlyCorpList.Single(c => c.TBCode == "C" + tag);
                Z.Call(vm, "SaveCommandExecute", Z.Window());
                Assert.Equal("OLD", trades[0].DlyCorpCode);
                Assert.False(vm.IsProcessing);
            }
        }
        finally
        {
            Z.Sql("DELETE FROM dlycorp WHERE TBCode=@p0", "C" + tag);
            Clean(tag);
        }
    }
}
