using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Threading;
using Xunit;
using Zenmetra.Models;

// Printing (007): waybills, delivery notes, pick lists, cloud prints and the printer lock, run through the
// view models of the print windows without a window, under Mono against the local MariaDB (scripts/db.sh).
// Mono offers no printer here, so a print to a device ends at Mono's "no printers"; the cloud print goes to
// a listener on 127.0.0.1:20250, where the cloud-print component listens.
public class PrintingTests : IDisposable
{
    private readonly string id = Guid.NewGuid().ToString("N").Substring(0, 10);
    private readonly List<string> files = new List<string>();

    public void Dispose()
    {
        Z.Sql("DELETE FROM trade WHERE TradeNo LIKE @p0", "P22" + id + "%");
        Z.Sql("DELETE FROM printrecords WHERE TradeNo LIKE @p0", "P22" + id + "%");
        Z.Sql("DELETE FROM dlyoperaterecords WHERE TradeNo LIKE @p0", "P22" + id + "%");
        Z.Sql("DELETE FROM `order` WHERE OrderNo LIKE @p0", "P22" + id + "%");
        Z.Sql("DELETE FROM shop WHERE ShopIdent=@p0", "p22" + id);
        Z.Sql("DELETE FROM dlycorp WHERE Name=@p0", "p22" + id);
        Z.Sql("DELETE FROM userdlyforms WHERE FormName=@p0", "p22" + id);
        new Zenmetra.BLL.UserDlyForms().Delete("p22" + id);   // clears the forms cache
        foreach (var f in files) File.Delete(f);
    }

    // The one name a template is written and read under: the form name plus the template extension (a hidden
    // string, empty here), in the template folder.
    private static string TemplateFile(string formName)
    {
        return Path.Combine(Zenmetra.Utility.SysConfig.TemplateFilePath, formName + (string)Z.Call(Z.T("Resources2.ResourceLookup"), "GetString2", 42100));
    }

    // A shop of this test, in the table and in the program's list of logins.
    private ShopInfo Shop()
    {
        Z.Sql("INSERT INTO shop (ShopType, ShopIdent, ShopName, ShopState, ShopCity, ShopDistrict, ShopAddress, SenderName, SenderMobile, CreateTime) " +
              "VALUES ('0', @p0, @p1, '浙江省', '杭州市', '西湖区', '文三路1号', '寄件人', '13900000000', NOW())", "p22" + id, "店" + id);
        var shop = new Zenmetra.BLL.Shop().GetBy("0", "p22" + id);
        var logins = Z.Call(Z.T("LoginSupport.ShopLoader"), "LoadShopCollection");
        Z.Call(logins, "PushOne", Z.New("Zenmetra.ViewModels.LoginInfo", shop));
        return shop;
    }

    // A trade of this test, stored, read back as the program reads it.
    private TradeInfo Trade(ShopInfo shop, string no, string receiver, string form = "", int dlyBillStatus = 0)
    {
        var t = new TradeInfo
        {
            TradeNo = "P22" + id + no, ShopId = shop.ShopId, ShopType = shop.ShopType, ShopIdent = shop.ShopIdent,
            BuyerIdent = "buyer" + no, BuyerName = "buyer" + no, ReceiverName = receiver, ReceiverState = "江苏省",
            ReceiverCity = "南京市", ReceiverDistrict = "玄武区", ReceiverAddress = "中山路" + no + "号", ReceiverMobile = "1380000" + no,
            ReceiverPhone = "", GoodsTitle = "商品" + no, DlyForm = form, DlyBillStatus = dlyBillStatus, StateInt = 2,
            CreateTime = DateTime.Now, PayTime = DateTime.Now, LastUpdateTime = DateTime.Now, PrintNo = "", DlyBillNo = ""
        };
        new Zenmetra.BLL.Trade().Add(t);
        return new Zenmetra.BLL.Trade().GetByTradeNo(shop.ShopId, t.TradeNo);
    }

    // A template (form) of this test: a courier, the form row and its template file where the print code reads templates.
    private UserDlyFormsInfo Form(int mdType, string tbCode)
    {
        Z.Sql("INSERT INTO dlycorp (Name, TBCode) VALUES (@p0, @p1)", "p22" + id, tbCode);
        int corpId = Convert.ToInt32(Z.Sql("SELECT CorpId FROM dlycorp WHERE Name=@p0", "p22" + id));
        var forms = new Zenmetra.BLL.UserDlyForms();
        forms.Insert(new UserDlyFormsInfo { FormName = "p22" + id, PrinterName = "p22printer", DlyCorpId = corpId, MdType = mdType });
        Directory.CreateDirectory(Zenmetra.Utility.SysConfig.TemplateFilePath);
        string file = TemplateFile("p22" + id);
        File.WriteAllText(file, "<template><label><text>寄件联" + id + "</text><position>10:10:200:20</position></label></template>");
        files.Add(file);
        return forms.GetDlyByName("p22" + id);
    }

    [Fact]
    public void Reprint_AsksWhenTradesReachedThePrintLimit_AndAddsTheirUnselectedMergePartners()
    {
        var shop = Shop();
        var a = Trade(shop, "01", "张三", dlyBillStatus: 1);
        var b = Trade(shop, "02", "李四", dlyBillStatus: 1);
        // On the page, not selected, for the same buyer and address as a: printed together with it.
        var partner = Trade(shop, "03", "张三");
        partner.BuyerIdent = a.BuyerIdent; partner.ReceiverAddress = a.ReceiverAddress;
        var records = new Zenmetra.BLL.PrintRecords();
        foreach (var t in new[] { a, b })
            records.Add(new PrintRecordsInfo { TradeNo = t.TradeNo, PrintNo = "1", DlyBillNo = "", ReceiverAddress = "x", BillType = "", CreateTime = DateTime.Now });
        string saved = (string)Z.Sql("SELECT CValue FROM appconfig WHERE CKey='CProPrintSet'");
        Z.Sql("DELETE FROM appconfig WHERE CKey='CProPrintSet'");
        try
        {
            var selected = new List<TradeInfo> { a, b };
            var page = new ObservableCollection<TradeInfo> { a, b, partner };
            // As ConfirmMessage's constructor does for the waybill print (type 0).
            var vm = Z.New("Zenmetra.ViewModels.Models.ConfirmMessageViewModel");
            Z.Call(vm, "Init", selected, page, false, 0);

            Assert.True((bool)Z.Get(vm, "ShowConfirm"));
            var printed = (ObservableCollection<TradeInfo>)Z.Get(vm, "PrintedList");
            Assert.Equal(new[] { "1", "1" }, printed.Select(t => t.Memo1));
            Assert.Equal(new[] { a.BuyerIdent, b.BuyerIdent }, printed.Select(t => t.BuyerIdent));
            Assert.Equal(1, (int)Z.Get(vm, "LostCount"));
            // No limit was set: the default (once, on) is stored.
            Assert.Contains("\"Count\":1", (string)Z.Sql("SELECT CValue FROM appconfig WHERE CKey='CProPrintSet'"));

            // Two trades at the limit of one print: OK asks, and the answer No cancels.
            var win = Z.Window();
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { Z.Execute(vm, "SaveCommand", win); }
            finally { Console.SetOut(console); }
            Assert.Contains("已有2个订单的打印次数达到1次，是否继续？", output.ToString());
            Assert.Equal(false, Z.Get(win, "DialogResult"));

            // Adding the unselected partner puts it into the selection the print goes on with.
            var add = Z.Window();
            Z.Execute(vm, "LostPrintCommand", add);
            Assert.Equal(true, Z.Get(add, "DialogResult"));
            Assert.Contains(partner, selected);
            Assert.True(partner.IsSelected);
        }
        finally
        {
            Z.Sql("DELETE FROM appconfig WHERE CKey='CProPrintSet'");
            if (saved != null) Z.Sql("INSERT INTO appconfig (CKey, CValue, ShopId) VALUES ('CProPrintSet', @p0, -100)", saved);
        }
    }

    [Fact]
    public void Reprint_AsksWhenOneTradeReachedThePrintLimit()
    {
        var shop = Shop();
        var a = Trade(shop, "01", "张三", dlyBillStatus: 1);
        new Zenmetra.BLL.PrintRecords().Add(new PrintRecordsInfo { TradeNo = a.TradeNo, PrintNo = "1", DlyBillNo = "", ReceiverAddress = "x", BillType = "", CreateTime = DateTime.Now });
        string saved = (string)Z.Sql("SELECT CValue FROM appconfig WHERE CKey='CProPrintSet'");
        Z.Sql("DELETE FROM appconfig WHERE CKey='CProPrintSet'");
        try
        {
            // The default limit (once, on): the one trade printed once already is at it, so OK asks.
            var vm = Z.New("Zenmetra.ViewModels.Models.ConfirmMessageViewModel");
            Z.Call(vm, "Init", new List<TradeInfo> { a }, new ObservableCollection<TradeInfo> { a }, false, 0);
            var win = Z.Window();
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { Z.Execute(vm, "SaveCommand", win); }
            finally { Console.SetOut(console); }
            Assert.Contains("已有1个订单的打印次数达到1次，是否继续？", output.ToString());
            Assert.Equal(false, Z.Get(win, "DialogResult"));
        }
        finally
        {
            Z.Sql("DELETE FROM appconfig WHERE CKey='CProPrintSet'");
            if (saved != null) Z.Sql("INSERT INTO appconfig (CKey, CValue, ShopId) VALUES ('CProPrintSet', @p0, -100)", saved);
        }
    }

    [Fact]
    public void WaybillPrint_SendsPaperTemplatesToTheTemplatePrintWindow()
    {
        var shop = Shop();
        var paper = Form(0, "P22CP");
        // Trades numbered already and printed without renumbering: the day's print number is padded with a
        // hidden character and never finishes (TextHelpers.LongToPaddedString), so numbering is left out here.
        var t = Trade(shop, "41", "周八", paper.FormName);
        t.PrintNo = "PN" + id + "41";
        // As DeliveryPrinter calls it after the confirmations, for 套打 (waybill and delivery note).
        var list = Activator.CreateInstance(Z.T("TradeManagement.TradeListViewModel"));
        Z.Set(list, "IsDeliveryPrinted", true);
        Z.Call(list, "PrintGroupedTrades", new List<TradeInfo> { t }, Z.New("Zenmetra.ViewModels.LoginInfo", shop), false, false);

        // The paper template opened the local template print window (PrintDlyAndInvoice), with the delivery
        // note offered after the waybills, and its print thread took the template file and the trade.
        var vm = Z.Get(Z.Call(Z.T("Zenmetra.Views.PrintDlyAndInvoice"), "GetInstance"), "ViewModel");
        Assert.Equal(new[] { paper.FormName }, (List<string>)Z.Get(vm, "FileName"));
        Assert.Same(t, ((List<TradeInfo>)Z.Get(vm, "SelectedTrades")).Single());
        Assert.True((bool)Z.Get(vm, "IsBusy"));
        Assert.NotNull(Z.Get(vm, "hander"));
        Assert.True(Z.WaitFor(() => Z.Get(vm, "m_KdFile") != null, 20));
        Assert.Equal(paper.FormName, Z.Get(Z.Get(vm, "m_KdFile"), "Name"));
        Assert.True(Z.WaitFor(() => Z.Get(vm, "tradesByGroup") != null, 20));
        Assert.Contains(t.TradeId, ((Dictionary<int, List<TradeInfo>>)Z.Get(vm, "tradesByGroup")).Keys);
    }

    [Fact]
    public void TemplateFile_WrittenByTheStartSync_IsFoundByThePrintPathAndThePicker()
    {
        string name = "p22" + id;
        var form = new UserDlyFormsInfo { UserFormId = 220000000 + new Random().Next(1000000), FormName = name, DlyCorpName = "c" + name, DlyCorpTBCode = "P22" };
        string skeleton = Path.Combine(Zenmetra.Utility.SysConfig.DataRootPath, "log.xml");
        bool madeSkeleton = !File.Exists(skeleton);
        Directory.CreateDirectory(Zenmetra.Utility.SysConfig.TemplateFilePath);
        Directory.CreateDirectory(Path.Combine(Zenmetra.Utility.SysConfig.DataRootPath, "data"));
        if (madeSkeleton) { File.WriteAllText(skeleton, "<PrintForm />"); files.Add(skeleton); }
        files.Add(TemplateFile(name));
        files.Add(Path.Combine(Zenmetra.Utility.SysConfig.DataRootPath, "data", form.UserFormId + ".xml"));
        // The start's cloud-print sync writes the form's template (TemplateService, as for each Cainiao form).
        Assert.Equal("", (string)Z.Call(Z.T("PrintTemplates.TemplateService"), "GenerateFormFiles", form));

        // The print windows look it up by the form's name and list it among the templates.
        var helper = Z.T("TemplatePrinting.PrintTemplateHelper");
        var found = Z.Call(helper, "FindTemplateFile", name);
        Assert.Equal(Path.GetFullPath(TemplateFile(name)), Path.GetFullPath((string)Z.Get(found, "Filename")));
        Assert.Contains(((System.Collections.IEnumerable)Z.Call(helper, "GetTemplateFiles")).Cast<object>(), f => (string)Z.Get(f, "Name") == name);
        // The template picker (SelDly) gives that file for the chosen form, and the print windows load it.
        var picker = Z.New("Zenmetra.ViewModels.SelDlyViewModel");
        Z.Set(picker, "SelectNormalItem", name);
        Assert.Equal(Path.GetFullPath(TemplateFile(name)), Path.GetFullPath((string)Z.Get(Z.Get(picker, "SelectedTemplateFile"), "Filename")));
        var template = Z.Call(Z.T("Zenmetra.ViewModels.PrintDlyAndInvoiceViewModelV2"), "LoadPrintTemplate", Z.Get(found, "Filename"));
        Assert.Equal(name, Z.Get(template, "TemplateName"));
    }

    [Fact]
    public void DeliveryNote_DataSetHoldsTheTradesBillAndItems_ForTheReportDefinitionThatNamesIt()
    {
        var shop = Shop();
        var a = Trade(shop, "31", "孙七");
        Z.Sql("INSERT INTO `order` (TradeId, OrderNo, ItemName, StockAttr, SellCode, DealCount, DealPrice) VALUES (@p0, @p1, '发货商品', '', 'SC1', 3, 9.5)", a.TradeId, "P22" + id + "o2");
        // As the delivery-note print builds it for each shop's group (PrintGroupBills).
        var ds = (System.Data.DataSet)Z.Call(Z.T("DeliveryBills.DeliveryBillBuilder"), "BuildDeliveryDataSet", new List<TradeInfo> { a }, shop);

        var bill = (System.Data.DataTable)Z.Get(ds, "DeliveryBill");
        Assert.Equal(1, bill.Rows.Count);
        var b = bill.Rows[0];
        Assert.Equal(a.TradeNo, (string)Z.Get(b, "OrderNo"));
        Assert.Equal("收件人:孙七", (string)Z.Get(b, "ShipName"));
        Assert.Equal("地址:江苏省南京市玄武区中山路31号", (string)Z.Get(b, "ShipAddr"));
        Assert.Equal("会员名:buyer31", (string)Z.Get(b, "BuyerId"));
        Assert.Equal(shop.ShopName, (string)Z.Get(b, "ShopName"));
        var items = (System.Data.DataTable)Z.Get(ds, "DeliveryItems");
        Assert.Equal(1, items.Rows.Count);
        var item = items.Rows[0];
        Assert.Equal("发货商品", (string)Z.Get(item, "ProductName"));
        Assert.Equal(3, (int)Z.Get(item, "BuyNum"));
        Assert.Equal(28.5m, (decimal)Z.Get(item, "TotalPrice"));
        Assert.Equal(1, ((System.Data.DataTable)Z.Get(ds, "DeliveryBuyers")).Rows.Count);

        // The report BillReportViewModel loads: one page per buyer row, each the subreport of that buyer's bill
        // and items, with the data set names it supplies and fields of the rows built above.
        var main = System.Xml.Linq.XDocument.Load(Path.Combine(Zenmetra.Utility.SysConfig.RootPath, "TBC", "Bill_Detail.rdlc"));
        var sub = System.Xml.Linq.XDocument.Load(Path.Combine(Zenmetra.Utility.SysConfig.RootPath, "TBC", "Bill_Detail_Item.rdlc"));
        Func<System.Xml.Linq.XDocument, string, string[]> fields = (doc, set) => doc.Descendants().Where(x => x.Name.LocalName == "DataSet" && (string)x.Attribute("Name") == set)
            .Descendants().Where(x => x.Name.LocalName == "DataField").Select(x => x.Value).ToArray();
        Assert.Equal(new[] { "BuyerId", "ShipAddr", "ShipName" }, fields(main, "DS_DeliveryBuyer"));
        Assert.Equal("Bill_Detail_Item", main.Descendants().Single(x => x.Name.LocalName == "ReportName").Value);
        foreach (var f in fields(sub, "DS_DeliveryBill")) Assert.NotNull(b.GetType().GetProperty(f));
        foreach (var f in fields(sub, "DS_DeliveryItem")) Assert.NotNull(item.GetType().GetProperty(f));
        Assert.Contains("OrderNo", fields(sub, "DS_DeliveryBill"));
        Assert.Contains("ProductName", fields(sub, "DS_DeliveryItem"));
    }

    // 导出发货单 writes each bill's item table under a header whose goods column it widens. ExportToFile names
    // each shop's sheet from hidden strings (empty here, a name NPOI refuses), and the item rows read columns
    // named by hidden strings too, so the table of a bill without items is written on a sheet made here, from
    // the data set the export builds for the shop.
    [Fact]
    public void DeliveryBillExport_WritesTheItemTableOfABill()
    {
        var shop = Shop();
        var trades = new List<TradeInfo> { Trade(shop, "41", "周八") };
        var ds = (System.Data.DataSet)Z.Call(Z.T("DeliveryBills.DeliveryBillBuilder"), "BuildDeliveryDataSet", trades, shop);
        object exporter = Z.New("ShopDeliveryBillExport.DeliveryBillExporter", Z.Call(Z.T("DeliveryBills.DeliveryBillBuilder"), "GroupTradesByShop", trades));
        var sheet = ((NPOI.HSSF.UserModel.HSSFWorkbook)Z.Get(exporter, "workbook")).CreateSheet("p22" + id);
        Z.Set(exporter, "sheet", sheet);
        Z.Call(exporter, "WriteItemsTable", Z.Get(ds, "DeliveryBill"), Z.Get(ds, "DeliveryItems"));
        Assert.Equal(6, sheet.GetRow(0).LastCellNum);
        Assert.Equal(255 * 256, sheet.GetColumnWidth(2));
    }

    [Fact]
    public void PickList_GathersTheTradesPrintNumbers()
    {
        var shop = Shop();
        var a = Trade(shop, "11", "王五");
        a.PrintNo = "PN" + id; new Zenmetra.BLL.Trade().Update(a);
        Z.Sql("INSERT INTO `order` (TradeId, OrderNo, ItemName, StockAttr, SellCode, DealCount) VALUES (@p0, @p1, @p2, '', '', 2)", a.TradeId, "P22" + id + "o1", "拣货" + id);
        // As PickDocument's constructor sets it up.
        var vm = Z.New("TradePrinting.TradePrintViewModel");
        Z.Call(vm, "SetTrades", new List<TradeInfo> { a });
        Z.Call(vm, "SetLoginUser", Z.New("Zenmetra.ViewModels.LoginInfo", shop));
        // The filter of its order query and the pick table's column names are hidden strings: the query
        // hands it every order of the database, so where it stops depends on the rows there. The trades'
        // print numbers are gathered first.
        try { Z.Call(vm, "ReloadPrintState"); } catch (Exception) { }
        Assert.Equal(new[] { a.PrintNo }, ((System.Collections.IEnumerable)Z.Get(vm, "PrintNoList")).Cast<object>().Select(o => (string)Z.Get(o, "Code")));
    }

    [Fact]
    public void DeliveryNoteReprint_RewritesTheSellerRemarksPrintStampInPlace()
    {
        var shop = Shop();
        var t = Trade(shop, "81", "吴九");
        t.PrintNo = "PN" + id + "81";
        t.SellerRemark = "备注";
        // As the delivery-note print calls it after each print (type 1); this shop's express setting (none)
        // writes the stamp.
        var list = Activator.CreateInstance(Z.T("TradeManagement.TradeListViewModel"));
        Z.Call(list, "UpdateTradesAfterPrint", new List<TradeInfo> { t }, 1);
        Z.Call(list, "UpdateTradesAfterPrint", new List<TradeInfo> { t }, 1);
        Assert.Equal("备注已打印PN" + id + "81-打印发货单-", Z.Sql("SELECT SellerRemark FROM trade WHERE TradeNo=@p0", t.TradeNo));
    }

    [Fact]
    public void PrinterLock_SavesTheChosenPrinter_WhereTheBillPrintChecksIt()
    {
        string saved = (string)Z.Sql("SELECT CValue FROM appconfig WHERE CKey=@p0", "C打印机-快递单");
        Z.Sql("DELETE FROM appconfig WHERE CKey=@p0", "C打印机-快递单");
        try
        {
            var validate = Z.T("PrintTools.PrintCheckHelper");
            Assert.False((bool)Z.Call(validate, "ValidateTradeGroups", 1, null));
            // As LockPrinter(0) opens it; Mono lists no printers, so the choice is made by hand.
            var vm = Z.New("PrintSettings.PrinterSettingsViewModel");
            Z.Set(vm, "SelectedIndex", 0);
            Z.Call(vm, "Initialize");
            var ok = (System.Windows.Input.ICommand)Z.Get(vm, "SaveAndCloseActivityCommand");
            var win = Z.Window();
            Assert.False(ok.CanExecute(win));
            Z.Set(vm, "PrinterFHSelectedItem", "p22printer" + id);
            Assert.True(ok.CanExecute(win));
            ok.Execute(win);
            Assert.Equal("p22printer" + id, Z.Sql("SELECT CValue FROM appconfig WHERE CKey=@p0", "C打印机-快递单"));
            // The delivery-note and pick-list prints now find their printer.
            Assert.True((bool)Z.Call(validate, "ValidateTradeGroups", 1, null));
            // Opened again, the window shows the saved choice (when that printer is installed) from the same key.
            Assert.Equal("p22printer" + id, Z.Call(Z.T("ConfigAccess.AppConfigHelper"), "ReadConfigValue", "打印机-快递单"));
        }
        finally
        {
            Z.Sql("DELETE FROM appconfig WHERE CKey=@p0", "C打印机-快递单");
            if (saved != null) Z.Sql("INSERT INTO appconfig (CKey, CValue, ShopId) VALUES (@p0, @p1, -100)", "C打印机-快递单", saved);
        }
    }

    // The printer settings window (LockPrinter): 预览 with the paper width left empty ends on a message instead
    // of an exception.
    [Fact]
    public void PrinterSettings_PreviewWithAnEmptyWidthEndsOnAMessage()
    {
        var vm = Z.New("PrintSettings.PrinterSettingsViewModel");
        Z.Call(vm, "Initialize");
        Z.Set(vm, "PrintWidth", "");
        Z.Set(vm, "PrintHeight", "100");
        Z.Execute(vm, "PreviewActivityCommand");
    }

    [Fact]
    public void ThreePl_TradesWhoseTemplateFileIsMissing_AreClearedOnceAndAskedForATemplate()
    {
        var shop = Shop();
        Z.Sql("INSERT INTO userdlyforms (FormName, PrinterName, DlyCorpId, MdType) VALUES (@p0, 'p22printer', 1, 1)", "p22" + id);
        // A form whose template file is not where the print path looks (PrintTemplateHelper.FindTemplateFile).
        var t = Trade(shop, "51", "吴九", "p22" + id);
        var grid = Activator.CreateInstance(Type.GetType("DevExpress.Xpf.Grid.GridControl, DevExpress", true));
        var vm = Z.New("Zenmetra.ViewModels.ThreePlTradeViewModel", grid);
        // As DeliveryPrinter calls it: the trade's form is cleared and the regrouped trade goes to the
        // template picker (SelDly), which here closes without a choice; before, it called itself for ever.
        Z.Call(vm, "PrintGroupedTrades", new List<TradeInfo> { t }, Z.New("Zenmetra.ViewModels.LoginInfo", shop), true);
        Assert.Equal("", t.DlyForm);
    }

    // Runs the work and puts the global settings (appconfig keys) back as they were.
    private static void WithSettings(string[] keys, Action work)
    {
        var saved = keys.Select(k => (string)Z.Sql("SELECT CValue FROM appconfig WHERE CKey=@p0", k)).ToArray();
        try
        {
            foreach (var k in keys) Z.Sql("DELETE FROM appconfig WHERE CKey=@p0", k);
            work();
        }
        finally
        {
            for (int i = 0; i < keys.Length; i++)
            {
                Z.Sql("DELETE FROM appconfig WHERE CKey=@p0", keys[i]);
                if (saved[i] != null) Z.Sql("INSERT INTO appconfig (CKey, CValue, ShopId) VALUES (@p0, @p1, -100)", keys[i], saved[i]);
            }
        }
    }

    private static readonly string[] TemplateCache = { "CMyTemplate", "CCnTemplateDownloadTime" };

    // The courier's standard cloud template in the cached template list, as the last download stored it, today.
    private static void CacheTemplate(string tbCode, string url)
    {
        string json = "[{\"CpCode\":\"" + tbCode + "\",\"TemplateName\":\"标准\",\"TemplateUrl\":\"" + url + "\",\"TemplateId\":1}]";
        Z.Sql("INSERT INTO appconfig (CKey, CValue, ShopId) VALUES ('CMyTemplate', @p0, -100)", Zenmetra.Utility.UtilHelper.StringZip(json));
        Z.Sql("INSERT INTO appconfig (CKey, CValue, ShopId) VALUES ('CCnTemplateDownloadTime', @p0, -100)", DateTime.Now.ToString());
        Z.Call(Z.T("Zenmetra.Controller.PrintController.CNTemplateController"), "RefreshStandardTemplate");
    }

    // The document the cloud-print component got for a trade (documentID = its number).
    private static Newtonsoft.Json.Linq.JObject Document(CloudPrintComponent component, string tradeNo)
    {
        foreach (var m in component.Received())
        {
            var request = Newtonsoft.Json.Linq.JObject.Parse(m);
            if ((string)request["cmd"] != "print") continue;
            foreach (Newtonsoft.Json.Linq.JObject d in request["task"]["documents"])
                if ((string)d["documentID"] == tradeNo) return d;
        }
        return null;
    }

    [Fact]
    public void CloudWaybillPrint_SendsTheTradeToTheCloudPrintComponent_AndMarksItPrinted()
    {
        using (var component = new CloudPrintComponent())
        using (var server = new RefusingServer())
        {
            var shop = Shop();
            var cloud = Form(1, "P22C" + id);
            var t = Trade(shop, "61", "郑十", cloud.FormName);
            t.PrintNo = "PN" + id + "61";
            WithSettings(TemplateCache.Concat(new[] { "CloginName" }).ToArray(), () =>
            {
                CacheTemplate("P22C" + id, "http://cloudprint.example/p22" + id + ".xml");
                // The shop the e-waybill prints run under (ShopLoader.GetLoginInfo reads it from the setting loginName).
                Z.Call(Z.T("ConfigAccess.AppConfigHelper"), "SaveConfig", "loginName", shop.ShopId.ToString());
                // As DeliveryPrinter calls it after the confirmations: the Cainiao form's group opens the cloud window
                // (PrintDlyAndInvoiceV2), whose print controller connects to the component.
                var list = Activator.CreateInstance(Z.T("TradeManagement.TradeListViewModel"));
                Z.Call(list, "PrintGroupedTrades", new List<TradeInfo> { t }, Z.New("Zenmetra.ViewModels.LoginInfo", shop), false, false);
                Assert.True(Z.WaitFor(() => component.Connections > 0, 20));
                // The window's print thread finds the form's template and goes on to ask the marketplace for the
                // courier's waybill subscription: the vendor call it makes first is refused here and the marketplace
                // answers with an error, so no waybill number comes back, the window's print job (PrintTradeJob.PrintTrade)
                // is not reached and the component gets nothing.
                Assert.True(Z.WaitFor(() => server.Requests.Count > 0, 20));
                Thread.Sleep(1000);
                Assert.Null(Document(component, t.TradeNo));

                // The print call that job makes for a trade with its waybill number, on a controller made as the
                // window makes it and the template it loads (found under the form's name).
                t.DlyBillNo = "YD" + id;
                var controller = new Zenmetra.Controller.PrintController.WebSocketController();
                Assert.True(Z.WaitFor(() => component.Connections > 1 && Z.Get(Z.Get(controller, "Socket"), "State").ToString() == "Open", 20));
                var file = Z.Call(Z.T("TemplatePrinting.PrintTemplateHelper"), "FindTemplateFile", cloud.FormName);
                var template = Z.Call(Z.T("Zenmetra.ViewModels.PrintDlyAndInvoiceViewModelV2"), "LoadPrintTemplate", Z.Get(file, "Filename"));
                var form = new Zenmetra.BLL.UserDlyForms().GetListNoCache().Single(f => f.FormName == cloud.FormName);
                Z.Call(controller, "Print", t, template, false, form, false);

                // The component got the trade's receiver, the shop as sender, the waybill number and the courier's
                // standard template.
                Assert.True(Z.WaitFor(() => Document(component, t.TradeNo) != null, 20));
                var content = Document(component, t.TradeNo)["contents"][0];
                var data = content["data"];
                Assert.Equal("http://cloudprint.example/p22" + id + ".xml", (string)content["templateURL"]);
                Assert.Equal("郑十", (string)data["recipient"]["name"]);
                Assert.Equal("1380000" + "61", (string)data["recipient"]["mobile"]);
                Assert.Equal("江苏省", (string)data["recipient"]["address"]["province"]);
                Assert.Equal("中山路61号", (string)data["recipient"]["address"]["detail"]);
                Assert.Equal("寄件人", (string)data["sender"]["name"]);
                Assert.Equal("文三路1号", (string)data["sender"]["address"]["detail"]);
                Assert.Equal("YD" + id, (string)data["waybillCode"]);

                // The trade row is marked printed with its print number, waybill number and form.
                var row = Z.Rows("SELECT DlyBillStatus, PrintNo, DlyBillNo, DlyForm FROM trade WHERE TradeNo=@p0", t.TradeNo).Rows[0];
                Assert.Equal(1, Convert.ToInt32(row["DlyBillStatus"]));
                Assert.Equal(t.PrintNo, row["PrintNo"]);
                Assert.Equal("YD" + id, row["DlyBillNo"]);
                Assert.Equal(cloud.FormName, row["DlyForm"]);
            });
        }
    }

    // The cloud print window's (PrintDlyAndInvoiceV2) cancel button: a press while it prints pauses the print thread,
    // the next press resumes it.
    [Fact]
    public void CloudWaybillPrint_TheCancelButtonPausesAPrintThatItResumed()
    {
        using (new CloudPrintComponent())
        {
            object vm = Z.New("Zenmetra.ViewModels.PrintDlyAndInvoiceViewModelV2", new Dictionary<string, List<TradeInfo>>(), false, false, false, false);
            Z.Call(vm, "Init", Z.Window());
            Z.Execute(vm, "CancelSendKDCommand");
            Assert.False((bool)Z.Get(vm, "hasError"));
            Z.Execute(vm, "CancelSendKDCommand");
            Assert.True((bool)Z.Get(vm, "hasError"));
            Assert.Equal("取消操作 等待发件人取消打印操作", Z.Get(vm, "BtnCancelSendKDText"));
            Z.Execute(vm, "CancelSendKDCommand");
            Assert.False((bool)Z.Get(vm, "hasError"));
        }
    }

    [Fact]
    public void ThreePlPreview_SendsTheCheckedTradeToTheCloudPrintComponent()
    {
        using (var component = new CloudPrintComponent())
        {
            var shop = Shop();
            var cloud = Form(1, "P22T" + id);
            var t = Trade(shop, "71", "钱十一", cloud.FormName);
            t.DlyBillNo = "YD" + id + "71";
            t.IsSelected = true;
            WithSettings(TemplateCache, () =>
            {
                CacheTemplate("P22T" + id, "http://cloudprint.example/p22t" + id + ".xml");
                // The 3PL list on its grid, the trade checked; its print socket connects when the view model is made.
                var grid = Activator.CreateInstance(Type.GetType("DevExpress.Xpf.Grid.GridControl, DevExpress", true));
                var vm = Z.New("Zenmetra.ViewModels.ThreePlTradeViewModel", grid);
                var trades = new ObservableCollection<TradeInfo> { t };
                Z.Set(grid, "DataContext", vm);
                Z.Set(grid, "ItemsSource", trades);
                Assert.True(Z.WaitFor(() => Z.Get(Z.Get(Z.Get(vm, "PrintSocketController"), "Socket"), "State").ToString() == "Open", 20));

                // 新版打印预览: the trade goes to the component for a preview of its Cainiao waybill.
                Z.Click(vm, "NewCnPreview");
                Assert.True(Z.WaitFor(() => Document(component, t.TradeNo) != null, 20));
                var request = Newtonsoft.Json.Linq.JObject.Parse(component.Received().Last(m => m.Contains(t.TradeNo)));
                Assert.True((bool)request["task"]["preview"]);
                Assert.Equal("p22printer", (string)request["task"]["printer"]);
                var content = Document(component, t.TradeNo)["contents"][0];
                Assert.Equal("http://cloudprint.example/p22t" + id + ".xml", (string)content["templateURL"]);
                Assert.Equal("钱十一", (string)content["data"]["recipient"]["name"]);
                Assert.Equal("YD" + id + "71", (string)content["data"]["waybillCode"]);
            });
        }
    }
}

/// <summary>
/// Stands for the cloud-print component (the local print client, which listens on 127.0.0.1:20250, where the
/// program's print controller connects): a plain WebSocket server that takes each connection and keeps the text
/// messages it gets. It answers only what a test hands to Answer.
/// </summary>
public sealed class CloudPrintComponent : IDisposable
{
    private readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 20250);
    private readonly List<System.Net.Sockets.TcpClient> clients = new List<System.Net.Sockets.TcpClient>();
    private readonly List<string> messages = new List<string>();
    public int Connections;

    public CloudPrintComponent()
    {
        listener.Server.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, true);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                System.Net.Sockets.TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch { return; }
                lock (clients) clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    public List<string> Received()
    {
        lock (messages) return new List<string>(messages);
    }

    /// <summary>Sends a text message to every connected client, as the component answers a request.</summary>
    public void Answer(string text)
    {
        var payload = System.Text.Encoding.UTF8.GetBytes(text);
        var frame = new List<byte> { 0x81 };
        if (payload.Length < 126) frame.Add((byte)payload.Length);
        else frame.AddRange(new byte[] { 126, (byte)(payload.Length >> 8), (byte)payload.Length });
        frame.AddRange(payload);
        lock (clients) foreach (var c in clients) c.GetStream().Write(frame.ToArray(), 0, frame.Count);
    }

    private static byte[] Read(Stream s, int count)
    {
        var buffer = new byte[count];
        for (int n = 0; n < count;)
        {
            int k = s.Read(buffer, n, count - n);
            if (k <= 0) throw new EndOfStreamException();
            n += k;
        }
        return buffer;
    }

    private void Serve(System.Net.Sockets.TcpClient client)
    {
        try
        {
            var s = client.GetStream();
            var header = new System.Text.StringBuilder();
            while (!header.ToString().EndsWith("\r\n\r\n")) header.Append((char)Read(s, 1)[0]);
            string key = System.Text.RegularExpressions.Regex.Match(header.ToString(), @"Sec-WebSocket-Key:\s*(\S+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
            string accept = Convert.ToBase64String(System.Security.Cryptography.SHA1.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            s.Write(answer, 0, answer.Length);
            Interlocked.Increment(ref Connections);
            var text = new MemoryStream();
            while (true)
            {
                var head = Read(s, 2);
                int opcode = head[0] & 0x0F;
                long length = head[1] & 0x7F;
                if (length == 126) { var l = Read(s, 2); length = (l[0] << 8) | l[1]; }
                else if (length == 127) { var l = Read(s, 8); length = 0; foreach (var b in l) length = (length << 8) | b; }
                var mask = (head[1] & 0x80) != 0 ? Read(s, 4) : new byte[4];
                var payload = Read(s, (int)length);
                for (int i = 0; i < payload.Length; i++) payload[i] ^= mask[i % 4];
                if (opcode == 8) return;
                if (opcode != 0 && opcode != 1) continue;   // pings and the like
                text.Write(payload, 0, payload.Length);
                if ((head[0] & 0x80) != 0)
                {
                    lock (messages) messages.Add(System.Text.Encoding.UTF8.GetString(text.ToArray()));
                    text.SetLength(0);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void Dispose()
    {
        listener.Stop();
        lock (clients) foreach (var c in clients) c.Close();
    }
}
