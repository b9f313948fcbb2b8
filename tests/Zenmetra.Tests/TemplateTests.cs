using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenmetra.Models;
using Zenmetra.Utility;

// Print templates, couriers, e-waybill numbers, rules and the print settings, run through their view
// models (and the dialogs' view models) under Mono without a window, against the local MariaDB
// (scripts/db.sh) and the program's template folder.
public class TemplateTests
{
    static string Unique(string prefix)
    {
        return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    static int UniqueShopId()
    {
        return -1000000 - new Random().Next(1000000);
    }

    /// <summary>The one name a template is written and found under: the form name plus the template extension lookup, in the template folder.</summary>
    static string TemplateFile(string formName)
    {
        return Path.Combine(SysConfig.TemplateFilePath, formName + (string)Z.Call(Z.T("Resources2.ResourceLookup"), "GetString2", 42100));
    }

    static object Grid(object dataContext, IList items)
    {
        object grid = Activator.CreateInstance(Type.GetType("DevExpress.Xpf.Grid.GridControl, DevExpress", true));
        Z.Set(grid, "DataContext", dataContext);
        Z.Set(grid, "ItemsSource", items);
        return grid;
    }

    static object Find(IEnumerable items, string member, object value)
    {
        return items.Cast<object>().FirstOrDefault(i => Equals(Z.Get(i, member), value));
    }

    static object Login(int shopId)
    {
        object login = Z.New("Zenmetra.ViewModels.LoginInfo");
        Z.Set(login, "ShopId", shopId);
        return login;
    }

    [Fact]
    public void TemplateFile_TheStartSyncWritesItUnderTheNameThatPrintingAndCopyFind()
    {
        string name = Unique("tf");
        string skeleton = Path.Combine(SysConfig.DataRootPath, "log.xml");
        bool madeSkeleton = !File.Exists(skeleton);
        Directory.CreateDirectory(SysConfig.TemplateFilePath);
        Directory.CreateDirectory(Path.Combine(SysConfig.DataRootPath, "data"));
        if (madeSkeleton) File.WriteAllText(skeleton, "<PrintForm />");
        var form = new UserDlyFormsInfo { UserFormId = 900000000 + new Random().Next(1000000), FormName = name, DlyCorpName = "c" + name };
        try
        {
            // The start's sync writes a cloud-print form's template (it was written as .text, and nothing found it).
            Assert.Equal("", (string)Z.Call(Z.T("PrintTemplates.TemplateService"), "GenerateFormFiles", form));
            Assert.True(File.Exists(TemplateFile(name)));

            // The printing code's loader reads it back under that name.
            object template = Z.Call(Z.T("Zenmetra.ViewModels.KDPrintTemplate"), "LoadFromFile", TemplateFile(name));
            Assert.Equal(name, Z.Get(template, "TemplateName"));

            // Copying a template refuses a new name that a template file already has (it looked for *.tdpt).
            object copy = Z.New("Zenmetra.ViewModels.InputCopyTemplateNameViewModel", name + "x");
            object window = Z.Window();
            Z.Set(copy, "InputTemplateName", name);
            Z.Execute(copy, "SaveCommand", window);
            Assert.Null(Z.Get(window, "DialogResult"));
            Z.Set(copy, "InputTemplateName", name + "x");
            Z.Execute(copy, "SaveCommand", window);
            Assert.Equal(true, Z.Get(window, "DialogResult"));
        }
        finally
        {
            File.Delete(TemplateFile(name));
            File.Delete(Path.Combine(SysConfig.DataRootPath, "data", form.UserFormId + ".xml"));
            if (madeSkeleton) File.Delete(skeleton);
        }
    }

    [Fact]
    public void TemplateFile_TheStartSyncLeavesATemplateThatFailsToParseAndGoesOn()
    {
        string name = Unique("tp");
        string skeleton = Path.Combine(SysConfig.DataRootPath, "log.xml");
        bool madeSkeleton = !File.Exists(skeleton);
        Directory.CreateDirectory(SysConfig.TemplateFilePath);
        Directory.CreateDirectory(Path.Combine(SysConfig.DataRootPath, "data"));
        if (madeSkeleton) File.WriteAllText(skeleton, "<PrintForm />");
        // A line whose rectangle has three parts: parsing stops there.
        string text = "<PrintForm><linebase><Rectangle>1:1:9</Rectangle></linebase></PrintForm>";
        File.WriteAllText(TemplateFile(name), text);
        var form = new UserDlyFormsInfo { UserFormId = 900000000 + new Random().Next(1000000), FormName = name, DlyCorpName = "c" + name };
        try
        {
            Assert.Equal("", (string)Z.Call(Z.T("PrintTemplates.TemplateService"), "GenerateFormFiles", form));
            Assert.Equal(text, File.ReadAllText(TemplateFile(name)));
        }
        finally
        {
            File.Delete(TemplateFile(name));
            File.Delete(Path.Combine(SysConfig.DataRootPath, "data", form.UserFormId + ".xml"));
            if (madeSkeleton) File.Delete(skeleton);
        }
    }

    [Fact]
    public void TemplateArchive_ExportCarriesTheTemplateFileThatImportPutsBack()
    {
        string name = Unique("ta");
        string zip = Path.Combine(Path.GetTempPath(), name + ".zip");
        string unzipped = Path.Combine(Path.GetTempPath(), name);
        Directory.CreateDirectory(SysConfig.TemplateFilePath);
        File.WriteAllText(TemplateFile(name), "<PrintTemplate margin=\"1.00:2.00\"><label><text>x</text></label></PrintTemplate>");
        try
        {
            // What ExportTemplates zips for a selected template, and how ImportTemplates unpacks it: one folder per template.
            Type archive = Z.T("PrintTemplateArchive.PrintTemplateArchive");
            object template = Z.Call(Z.T("Zenmetra.ViewModels.KDPrintTemplate"), "LoadFromFile", TemplateFile(name));
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(template.GetType()));
            list.Add(template);
            Z.Call(archive, "ZipPrintTemplates", list, zip);
            Z.Call(archive, "UnzipTemplates", zip, unzipped);
            string[] files = Directory.GetFiles(Path.Combine(unzipped, name));
            Assert.Equal(new[] { Path.GetFileName(TemplateFile(name)) }, files.Select(Path.GetFileName).ToArray());
            Assert.Equal(File.ReadAllText(TemplateFile(name)), File.ReadAllText(files[0]));
        }
        finally
        {
            File.Delete(TemplateFile(name));
            File.Delete(zip);
            if (Directory.Exists(unzipped)) Directory.Delete(unzipped, true);
        }
    }

    [Fact]
    public void TemplateBackup_APickedFileThatIsNotXmlIsRefusedInTheDialog()
    {
        string file = Path.Combine(Path.GetTempPath(), Unique("bk") + ".xml");
        File.WriteAllText(file, "<PrintTemplate");
        try
        {
            // As the upload's file dialog runs its check on the picked file before it closes.
            object vm = Z.New("BackupTemplates.BackupViewModel");
            object dialog = Activator.CreateInstance(Type.GetType("Microsoft.Win32.OpenFileDialog, PresentationFramework", true));
            Z.Set(dialog, "FileName", file);
            var ok = new System.ComponentModel.CancelEventArgs();
            Z.Call(vm, "OnBackupFileOk", dialog, ok);
            Assert.True(ok.Cancel);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void KDPrintTemplate_ReadsTheMarginUnderTheNameTheDesignerWrites()
    {
        string file = Path.Combine(Path.GetTempPath(), Unique("km") + ".xml");
        // The Designer writes (and reads) the margin as margin="left:top".
        File.WriteAllText(file, "<PrintTemplate width=\"100.00\" height=\"50.00\" margin=\"3.50:2.00\" />");
        try
        {
            object template = Z.Call(Z.T("Zenmetra.ViewModels.KDPrintTemplate"), "LoadFromFile", file);
            Assert.Equal(3.5f, (float)Z.Get(template, "LeftMargin"));
            Assert.Equal(2f, (float)Z.Get(template, "TopMargin"));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void Couriers_AddedAndEditedThroughTheEditDialogAreListed()
    {
        string name = Unique("dc");
        try
        {
            object action = Z.T("Zenmetra.ViewModels.ActionType");
            object add = Z.New("DlyCorpDialogs.DlyCorpEditViewModel", Enum.Parse((Type)action, "Add"), new DlyCorpInfo());
            object activity = Z.Get(add, "DlyCorpActivity");
            Z.Set(activity, "Name", " " + name + " ");
            Z.Set(activity, "TBCode", "T" + name);
            object window = Z.Window();
            Z.Execute(add, "SaveCommand", window);
            Assert.Equal(true, Z.Get(window, "DialogResult"));
            var added = (DlyCorpInfo)Z.Get(add, "DlyCorpInfo");
            Assert.True(added.CorpId > 0);
            Assert.Equal(name, Z.Sql("SELECT Name FROM dlycorp WHERE CorpId=@p0", added.CorpId));

            // The courier list opens with it; editing it through the same dialog stores the new name.
            object list = Z.New("CorpInfoEditor.CorpInfoViewModel");
            var listed = (DlyCorpInfo)Find((IEnumerable)Z.Get(list, "DlyCorp"), "CorpId", added.CorpId);
            Assert.Equal("T" + name, listed.TBCode);
            object edit = Z.New("DlyCorpDialogs.DlyCorpEditViewModel", Enum.Parse((Type)action, "Edit"), listed);
            Assert.Equal(name, Z.Get(Z.Get(edit, "DlyCorpActivity"), "Name"));
            Z.Set(Z.Get(edit, "DlyCorpActivity"), "Name", name + "e");
            Z.Execute(edit, "SaveCommand", Z.Window());
            Assert.Equal(name + "e", Z.Sql("SELECT Name FROM dlycorp WHERE CorpId=@p0", added.CorpId));
            Assert.NotNull(Find((IEnumerable)Z.Get(Z.New("CorpInfoEditor.CorpInfoViewModel"), "DlyCorp"), "Name", name + "e"));
        }
        finally
        {
            Z.Sql("DELETE FROM dlycorp WHERE TBCode=@p0", "T" + name);
        }
    }

    [Fact]
    public void Couriers_TheOfflineTickOfTheEditDialogIsStored()
    {
        string name = Unique("do");
        try
        {
            object action = Z.T("Zenmetra.ViewModels.ActionType");
            // A new courier's dialog opens with the offline box ticked.
            object add = Z.New("DlyCorpDialogs.DlyCorpEditViewModel", Enum.Parse((Type)action, "Add"), new DlyCorpInfo());
            Z.Set(Z.Get(add, "DlyCorpActivity"), "Name", name);
            Z.Set(Z.Get(add, "DlyCorpActivity"), "TBCode", "T" + name);
            Z.Execute(add, "SaveCommand", Z.Window());
            var added = (DlyCorpInfo)Z.Get(add, "DlyCorpInfo");
            Assert.Equal(1, Convert.ToInt32(Z.Sql("SELECT IsOfflineTB+0 FROM dlycorp WHERE CorpId=@p0", added.CorpId)));

            object edit = Z.New("DlyCorpDialogs.DlyCorpEditViewModel", Enum.Parse((Type)action, "Edit"), added);
            Z.Set(edit, "IsOfflineTBIsChecked", false);
            Z.Execute(edit, "SaveCommand", Z.Window());
            Assert.Equal(0, Convert.ToInt32(Z.Sql("SELECT IsOfflineTB+0 FROM dlycorp WHERE CorpId=@p0", added.CorpId)));
        }
        finally
        {
            Z.Sql("DELETE FROM dlycorp WHERE TBCode=@p0", "T" + name);
        }
    }

    [Fact]
    public void GoodsShortNames_TheFilterWordsAreTakenOutOfTheTickedGoodsShortNames()
    {
        string code = Unique("gs");
        Z.Sql("INSERT INTO goods (ShopId, ItemCode, SellCode, StockCode, OriginalName, ShortName, PicUrl) VALUES (0, @p0, '', '', '', @p1, '')", code, "红色大号" + code);
        int id = Convert.ToInt32(Z.Sql("SELECT GoodId FROM goods WHERE ItemCode=@p0", code));
        try
        {
            object vm = Z.New("Zenmetra.ViewModels.GoodsShortNameViewModel");
            var good = new GoodsInfo { GoodId = id, ItemCode = code, ShortName = "红色大号" + code, IsSelected = true };
            var goods = new System.Collections.ObjectModel.ObservableCollection<GoodsInfo> { good };
            Z.Set(vm, "GcFilterList", goods);
            Z.Set(vm, "GcFilter", Grid(vm, goods));
            Z.Set(vm, "MenoFiltertext", " 大号 ");
            // The search button: the filter words are taken out of the ticked goods' short names, in the background.
            Z.Execute(vm, "ListUpdateCommand");
            Assert.True(Z.WaitFor(() => (string)Z.Sql("SELECT ShortName FROM goods WHERE GoodId=@p0", id) == "红色" + code, 30));
            Assert.Equal("大号", Z.Get(vm, "MenoFiltertext"));
        }
        finally
        {
            Z.Sql("DELETE FROM goods WHERE GoodId=@p0", id);
        }
    }

    [Fact]
    public void GoodsShortNames_ExportWritesTheChosenShopsGoodsToItsFile()
    {
        int shopId = UniqueShopId();
        string ident = Unique("gx");
        Z.Sql("INSERT INTO goods (ShopId, ItemCode, SellCode, StockCode, OriginalName, ShortName, PicUrl) VALUES (@p0, @p1, 'sc', 'st', '红色大号杯子', '红杯', '')", shopId, ident);
        object login = Login(shopId);
        Z.Set(login, "ShopType", "TaoBao");
        Z.Set(login, "ShopIdent", ident);
        try
        {
            // The shop chosen in the window's combo (whose change also reloads the list behind a progress window,
            // which can't load here); 导出 asks GoodsExport which shops, and 当前店铺 is answered.
            object vm = Z.New("Zenmetra.ViewModels.GoodsShortNameViewModel");
            Z.Set(vm, "CurrentLoginInfo", login);
            Z.Answer(dialog =>
            {
                object export = Z.Get(dialog, "ViewModel");
                Z.Set(export, "SelectIndex", 0);
                Z.Execute(export, "OKCommand", dialog);
            });
            try { Z.Execute(vm, "ImportOutCommand"); }
            finally { Z.Answer(null); }
            // The save dialog takes the suggested name: the shop's ident and the minute.
            string file = Directory.GetFiles(".", "sku简称导出_" + ident + "_*.txt").Single();
            Assert.Contains("TaoBao," + ident + "," + ident + ",sc,st,红色大号杯子,红杯,,0", File.ReadAllLines(file));
        }
        finally
        {
            Z.Sql("DELETE FROM goods WHERE ShopId=@p0", shopId);
            foreach (string file in Directory.GetFiles(".", "sku简称导出_" + ident + "_*.txt")) File.Delete(file);
        }
    }

    // The Pinduoduo goods refresh while the vendor's service refuses: the page comes back without goods, so the
    // paging ends on the service's message with nothing gathered and the page counter set back to the first page.
    [Fact]
    public void GoodsShortNames_ARefusedPddGoodsPageEndsThePagingWithNoGoods()
    {
        object login = Login(UniqueShopId());
        using (new RefusingServer())
        {
            object vm = Z.New("Zenmetra.ViewModels.GoodsShortNameViewModel");
            Z.Call(vm, "LoadPddGoods", login);
            Assert.Equal(0, ((ICollection)Z.Get(vm, "PendingGoods")).Count);
            Assert.Equal(1, Z.Get(vm, "currentPage"));
        }
    }

    [Fact]
    public void Rules_AddedAndEditedThroughTheEditDialogAreListedAndExported()
    {
        string province = Unique("省");
        long regionId = 2000000000L + new Random().Next(100000000);
        string csv = Path.Combine(Path.GetTempPath(), province + ".csv");
        Z.Sql("INSERT INTO region (RegionId, Type, Name, ParentId) VALUES (@p0, 2, @p1, 1)", regionId, province);
        try
        {
            Type action = Z.T("Zenmetra.ViewModels.ActionType");
            var rule = new RulesInfo { Priority = 3, NoSendAdd = " 不送 " };
            object add = Z.New("RulesEditor.RulesEditViewModel", Enum.Parse(action, "Add"), 0, rule);
            object binding = Z.Get(add, "RegionBingding");
            Z.Set(binding, "SelectedState", Find((IEnumerable)Z.Get(binding, "States"), "Name", province));
            Z.Set(add, "MDListSelectedItem", new UserDlyFormsInfo { FormName = "f" + province });
            object window = Z.Window();
            Z.Execute(add, "SaveCommand", window);
            Assert.Equal(true, Z.Get(window, "DialogResult"));
            Assert.True(rule.ID > 0);

            // The rules window lists it; editing it through the same dialog says 修改成功 and stores the new priority.
            object rules = Z.New("Zenmetra.ViewModels.ShowRulesViewModel");
            Z.Call(rules, "Init");
            var listed = (RulesInfo)Find((IEnumerable)Z.Get(rules, "RulesList"), "ID", rule.ID);
            Assert.Equal("不送", listed.NoSendAdd);
            Assert.Equal("f" + province, listed.FormName);
            object edit = Z.New("RulesEditor.RulesEditViewModel", Enum.Parse(action, "Edit"), 0, listed);
            Z.Set(edit, "MDListSelectedItem", new UserDlyFormsInfo { FormName = "f" + province });
            listed.Priority = 7;
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { Z.Execute(edit, "SaveCommand", Z.Window()); }
            finally { Console.SetOut(console); }
            Assert.Contains("修改成功", output.ToString());
            Assert.Equal(7, Convert.ToInt32(Z.Sql("SELECT Priority FROM rules WHERE ID=@p0", rule.ID)));

            // Export writes one line a rule, in the columns the import reads back.
            Z.Call(rules, "ExportRulesToExcel", new List<RulesInfo> { listed }, csv);
            string[] lines = File.ReadAllLines(csv);
            Assert.Equal(2, lines.Length);
            Assert.Equal(new[] { province, "", "", "f" + province, "7", "不送", "0" }, lines[1].Split(','));
        }
        finally
        {
            Z.Sql("DELETE FROM rules WHERE ProvinceName=@p0", province);
            Z.Sql("DELETE FROM region WHERE RegionId=@p0", regionId);
            File.Delete(csv);
        }
    }

    [Fact]
    public void Rules_TheEditDialogOfAStoredRulePreselectsItsFormSoOkCanRun()
    {
        string form = Unique("rf");
        var forms = new Zenmetra.BLL.UserDlyForms();
        forms.Insert(new UserDlyFormsInfo { FormName = form });
        Z.Sql("INSERT INTO rules (FormName, ProvinceName) VALUES (@p0, '')", form);
        try
        {
            // 修改 opens the edit dialog on the rule the rules window lists.
            object rules = Z.New("Zenmetra.ViewModels.ShowRulesViewModel");
            Z.Call(rules, "Init");
            object listed = Find((IEnumerable)Z.Get(rules, "RulesList"), "FormName", form);
            object dialog = Z.New("Zenmetra.Views.SetLogisticsRules", Enum.Parse(Z.T("Zenmetra.ViewModels.ActionType"), "Edit"), 0, listed);
            object edit = Z.Get(dialog, "ViewModel");
            Assert.True(((System.Windows.Input.ICommand)Z.Get(edit, "SaveActivityCommand")).CanExecute(dialog));
            Assert.Equal(form, ((UserDlyFormsInfo)Z.Get(edit, "MDListSelectedItem")).FormName);
        }
        finally
        {
            Z.Sql("DELETE FROM rules WHERE FormName=@p0", form);
            Z.Sql("DELETE FROM userdlyforms WHERE FormName=@p0", form);
            forms.Delete(form);
        }
    }

    [Fact]
    public void TemplateManagement_AFormAddedBeforeAnyOrderGetsTheIdItIsStoredUnder()
    {
        // A new install has no orders yet: the trades the other tests left are set aside meanwhile.
        string name = Unique("nf");
        var forms = new Zenmetra.BLL.UserDlyForms();
        Z.Sql("CREATE TABLE trade_aside AS SELECT * FROM trade");
        Z.Sql("DELETE FROM trade");
        try
        {
            var form = new UserDlyFormsInfo { FormName = name, PrinterName = "p" + name, MatchKeyword = "" };
            forms.Insert(form);
            Assert.Equal(Convert.ToInt32(Z.Sql("SELECT UserFormId FROM userdlyforms WHERE FormName=@p0", name)), form.UserFormId);
        }
        finally
        {
            Z.Sql("INSERT INTO trade SELECT * FROM trade_aside");
            Z.Sql("DROP TABLE trade_aside");
            Z.Sql("DELETE FROM userdlyforms WHERE FormName=@p0", name);
            forms.Delete(name);
        }
    }

    [Fact]
    public void WaybillSettings_TheShopsFlagsSavedAreReadBackWhenTheShopIsChosen()
    {
        int shopId = UniqueShopId();
        try
        {
            object login = Login(shopId);
            object vm = Z.New("DeliveryBillSettings.ShopSettingsViewModel");
            Z.Set(Z.Get(vm, "ShoplistBinding"), "ShoplistSelectedItem", login);
            Z.Set(vm, "IsGPName", true);
            Z.Set(vm, "IsMemoPrintNo", true);
            Z.Set(vm, "MemoFiltering", "过滤");
            Z.Execute(vm, "SaveActivityCommand", Z.Window());
            Assert.Equal("1", Z.Sql("SELECT CValue FROM appconfig WHERE ShopId=@p0 AND CKey='IsGPName'", shopId));

            object again = Z.New("DeliveryBillSettings.ShopSettingsViewModel");
            Z.Set(Z.Get(again, "ShoplistBinding"), "ShoplistSelectedItem", login);
            Z.Execute(again, "ShopChangedCommand");
            Assert.True((bool)Z.Get(again, "IsGPName"));
            Assert.True((bool)Z.Get(again, "IsMemoPrintNo"));
            Assert.False((bool)Z.Get(again, "IsGPBn"));
            Assert.Equal("过滤", Z.Get(again, "MemoFiltering"));
        }
        finally
        {
            Z.Sql("DELETE FROM appconfig WHERE ShopId=@p0", shopId);
        }
    }

    [Fact]
    public void EmsAccountSettings_AreSavedAndReadBack()
    {
        object kept = Z.Sql("SELECT CValue FROM appconfig WHERE CKey=@p0", "C配置信息");
        string account = Unique("ems");
        try
        {
            object vm = Z.New("AccountSettings.AccountViewModel");
            Z.Set(vm, "SysAccount", " " + account + " ");
            Z.Set(vm, "Password", "pw");
            Z.Set(vm, "IsPrintItemsThat", true);
            Z.Execute(vm, "SaveActivityCommand", Z.Window());
            Assert.Contains(account, (string)Z.Sql("SELECT CValue FROM appconfig WHERE CKey=@p0", "C配置信息"));

            object again = Z.New("AccountSettings.AccountViewModel");
            Z.Call(again, "Initialize");
            Assert.Equal(account, Z.Get(again, "SysAccount"));
            Assert.True((bool)Z.Get(again, "IsPrintItemsThat"));
        }
        finally
        {
            if (kept == null) Z.Sql("DELETE FROM appconfig WHERE CKey=@p0", "C配置信息");
            else Z.Sql("UPDATE appconfig SET CValue=@p1 WHERE CKey=@p0", "C配置信息", kept);
        }
    }

    [Fact]
    public void EWaybillNumbers_TheUnusedNumbersWindowListsTheStoredNumbers()
    {
        string number = Unique("dz");
        Z.Sql("INSERT INTO dzmddlybillnoguid (DlyBillNoGuid, DlyBillNo, TBCode, ShopID, CreateTime) VALUES (@p0, @p1, 'ZTO', 0, NOW())", "g" + number, number);
        try
        {
            object vm = Z.New("BillNoDelivery.DzmdDlyBillNoViewModel");
            Z.Call(vm, "LoadBillNos");
            object listed = Find((IEnumerable)Z.Get(vm, "DzmdDlyBillNoList"), "DlyBillNo", number);
            Assert.NotNull(listed);
            Assert.Equal("g" + number, Z.Get(listed, "DlyBillNoGuid"));
        }
        finally
        {
            Z.Sql("DELETE FROM dzmddlybillnoguid WHERE DlyBillNo=@p0", number);
        }
    }

    [Fact]
    public void TemplateManagement_ListsTheTemplateThePrintPathFinds_SetsItsPrinterSize_ExportsAndDeletesIt()
    {
        string name = Unique("tm");
        object keptIndex = Z.Sql("SELECT CValue FROM appconfig WHERE CKey='CDlyIndex'");
        var forms = new Zenmetra.BLL.UserDlyForms();
        Directory.CreateDirectory(SysConfig.TemplateFilePath);
        // A Cainiao template as the start's sync leaves it: its row (not yet numbered) and its file under the one name.
        File.WriteAllText(TemplateFile(name), "<PrintForm Dpi=\"1\" TemplateName=\"" + name + "\" MdType=\"1\" PaperSize=\"180mm,105mm\" />");
        forms.Insert(new UserDlyFormsInfo { FormName = name, PrinterName = "p" + name, MdType = 1, MatchKeyword = "" });
        try
        {
            using (var component = new CloudPrintComponent())
            {
                // As TemplateManage makes it; 刷新 lists the template, numbered after the highest.
                object vm = Z.New("Zenmetra.ViewModels.TemplateManageViewModel");
                Z.Execute(vm, "RefreshCommand");
                var list = (IList<UserDlyFormsInfo>)Z.Get(vm, "UserDlyFormsList");
                var listed = list.Single(f => f.FormName == name);
                Assert.Equal(Convert.ToInt32(Z.Sql("SELECT MAX(IndexID) FROM userdlyforms")), Convert.ToInt32(Z.Sql("SELECT IndexID FROM userdlyforms WHERE FormName=@p0", name)));
                // The print path finds the listed template's file under the same name.
                Assert.Equal(name, Z.Get(Z.Call(Z.T("TemplatePrinting.PrintTemplateHelper"), "FindTemplateFile", name), "Name"));

                // Ticked on the grid, 设置打印机尺寸 sends its printer's paper size to the cloud-print component.
                listed.IsSelected = true;
                object grid = Grid(vm, (IList)list);
                Z.Set(vm, "GcTemplate", grid);
                Assert.True(Z.WaitFor(() => Z.Get(Z.Get(Z.Get(vm, "ws"), "Socket"), "State").ToString() == "Open", 20));
                Z.Execute(vm, "SetPrinterCommand");
                Assert.True(Z.WaitFor(() => component.Received().Any(m => m.Contains("p" + name)), 20));
                var set = Newtonsoft.Json.Linq.JObject.Parse(component.Received().Single(m => m.Contains("p" + name)));
                Assert.Equal("printer.set", (string)set["cmd"]);
                Assert.Equal(100, (int)set["printer"]["paperSize"]["width"]);
                Assert.Equal(180, (int)set["printer"]["paperSize"]["height"]);

                // 导出 reads the ticked template from its file and asks where to save it: the save dialog accepts the
                // name it suggests, which is a hidden string (empty here), and the archive can't be created there.
                var refused = Assert.Throws<ArgumentException>(() => Z.Execute(vm, "ExportCommand"));
                Assert.Contains("ZipPrintTemplates", refused.StackTrace);

                // 删除 the highlighted template, confirmed: its row is marked deleted, its file is gone, it leaves the
                // list, and the print path no longer finds it.
                Z.Set(grid, "SelectedItem", listed);
                ((IList)Z.Get(grid, "SelectedItems")).Add(listed);
                Z.Execute(vm, "DeleteTemplateCommand");
                Assert.Equal(1, Convert.ToInt32(Z.Sql("SELECT DeleteStatus FROM userdlyforms WHERE FormName=@p0", name)));
                Assert.False(File.Exists(TemplateFile(name)));
                Assert.DoesNotContain(((IList<UserDlyFormsInfo>)Z.Get(vm, "UserDlyFormsList")), f => f.FormName == name);
                Assert.Null(Z.Call(Z.T("TemplatePrinting.PrintTemplateHelper"), "FindTemplateFile", name));
            }
        }
        finally
        {
            forms.Delete(name);
            Z.Sql("DELETE FROM userdlyforms WHERE FormName=@p0", name);
            File.Delete(TemplateFile(name));
            Z.Sql("DELETE FROM appconfig WHERE CKey='CDlyIndex'");
            if (keptIndex != null) Z.Sql("INSERT INTO appconfig (CKey, CValue, ShopId) VALUES ('CDlyIndex', @p0, -100)", keptIndex);
        }
    }

    /// <summary>The template order the page stores (setting DlyIndex): each template's place by its name.</summary>
    static Dictionary<string, int> StoredTemplateOrder()
    {
        string zipped = (string)Z.Call(Z.T("ConfigAccess.AppConfigHelper"), "ReadConfigValue", "DlyIndex");
        return Newtonsoft.Json.Linq.JArray.Parse(UtilHelper.StringUnZip(zipped))
            .GroupBy(d => (string)d["DlyName"]).ToDictionary(g => g.Key, g => (int)g.Last()["Index"]);
    }

    // 删除 a template on the template page: it leaves the stored template order, and the templates after it move
    // up one place.
    [Fact]
    public void TemplateManagement_ADeletedTemplateLeavesTheStoredOrder_AndTheOnesAfterItMoveUp()
    {
        string a = Unique("to"), b = a + "b";
        object keptIndex = Z.Sql("SELECT CValue FROM appconfig WHERE CKey='CDlyIndex'");
        var forms = new Zenmetra.BLL.UserDlyForms();
        Directory.CreateDirectory(SysConfig.TemplateFilePath);
        foreach (string name in new[] { a, b })
        {
            File.WriteAllText(TemplateFile(name), "<PrintForm Dpi=\"1\" TemplateName=\"" + name + "\" MdType=\"1\" PaperSize=\"180mm,105mm\" />");
            forms.Insert(new UserDlyFormsInfo { FormName = name, PrinterName = "p" + name, MdType = 1, MatchKeyword = "" });
        }
        try
        {
            using (new CloudPrintComponent())
            {
                object vm = Z.New("Zenmetra.ViewModels.TemplateManageViewModel");
                Z.Execute(vm, "RefreshCommand");
                var before = StoredTemplateOrder();
                Assert.True(before[a] < before[b]);

                var list = (IList<UserDlyFormsInfo>)Z.Get(vm, "UserDlyFormsList");
                var listed = list.Single(f => f.FormName == a);
                object grid = Grid(vm, (IList)list);
                Z.Set(vm, "GcTemplate", grid);
                Z.Set(grid, "SelectedItem", listed);
                ((IList)Z.Get(grid, "SelectedItems")).Add(listed);
                Z.Execute(vm, "DeleteTemplateCommand");
                var after = StoredTemplateOrder();
                Assert.False(after.ContainsKey(a));
                Assert.Equal(before[b] - 1, after[b]);
            }
        }
        finally
        {
            foreach (string name in new[] { a, b })
            {
                Z.Sql("DELETE FROM userdlyforms WHERE FormName=@p0", name);
                File.Delete(TemplateFile(name));
            }
            Z.Sql("DELETE FROM appconfig WHERE CKey='CDlyIndex'");
            if (keptIndex != null) Z.Sql("INSERT INTO appconfig (CKey, CValue, ShopId) VALUES ('CDlyIndex', @p0, -100)", keptIndex);
        }
    }

    [Fact]
    public void DeliveryBillSettings_SettingsTakenFromTheServiceFillTheFourthField()
    {
        // As SubmitDeliveryBillSettings hands them on once the user agrees to replace: the shop's config rows, here one
        // stored under the key the save writes the fourth field under (the keys come from the absent string table, so
        // here they are all one key and the row stands for the part count too: a number).
        var rows = new List<AppConfigInfo> { new AppConfigInfo { CKey = (string)Z.Call(Z.T("Resources2.ResourceLookup"), "GetString2", 275116), CValue = "3" } };
        object vm = Z.New("Zenmetra.ViewModels.DeliveryBillSettingViewModel");
        // The option lists, as choosing a shop builds them.
        Z.Call(vm, "InitializeControls");
        // The texts are set before the option lists are ticked by label, which stops as when a shop is chosen.
        Assert.Throws<NullReferenceException>(() => Z.Call(vm, "LoadSettings", Tuple.Create<DeliveryBillSettingInfo, ShippingSettingInfo, ShopInfo, List<AppConfigInfo>>(null, null, null, rows)));
        Assert.Equal("3", Z.Get(vm, "Four"));
    }

    [Fact]
    public void DeliveryBillSettings_ChoosingAShopReadsItsStoredSettings_UntilTheOptionLists()
    {
        int shopId = UniqueShopId();
        string text = Unique("db");
        foreach (var key in new[] { "invoiceTitle", "memo", "p1" })
            Z.Sql("INSERT INTO appconfig (CKey, CValue, ShopId) VALUES (@p0, @p1, @p2)", key, key + text, shopId);
        new Zenmetra.BLL.DeliveryBillSetting().Insert(new DeliveryBillSettingInfo { ShopId = shopId, PaperType = "3", PrintStub = "0" });
        try
        {
            // As DeliveryBillSetting opens it, with the shop chosen in its shop box.
            object vm = Z.New("Zenmetra.ViewModels.DeliveryBillSettingViewModel");
            Z.Set(Z.Get(vm, "ShoplistBinding"), "ShoplistSelectedItem", Login(shopId));
            // Choosing the shop reads its texts and its stored bill setting, then ticks the option lists by label:
            // the first label it ticks ("交易号") is on no item of the lists (they carry "显示交易订单号", ...), so it stops there.
            var stop = Assert.Throws<NullReferenceException>(() => Z.Execute(vm, "ShopChangedCommand"));
            Assert.Contains("SetNamedItemChecked", stop.StackTrace);
            Assert.Contains("ApplyShopInfo", stop.StackTrace);
            Assert.Equal("invoiceTitle" + text, Z.Get(vm, "InvoiceTitle"));
            Assert.Equal("memo" + text, Z.Get(vm, "Memo"));
            Assert.Equal("p1" + text, Z.Get(vm, "First"));
            Assert.Equal("p2", Z.Get(vm, "Second"));
            Assert.Equal("3", ((DeliveryBillSettingInfo)Z.Get(vm, "deliveryBillSettingInfo")).PaperType);

            // Saving writes the texts under hidden keys and stops at the first option it reads by a hidden name
            // (the order number's), before the bill setting row is written.
            Z.Set(vm, "PageTypeSelectedIndex", 0);
            stop = Assert.Throws<NullReferenceException>(() => Z.Execute(vm, "SaveCommand", Z.Window()));
            Assert.Contains("IsNamedItemChecked", stop.StackTrace);
            Assert.Contains("TrySaveBillSettings", stop.StackTrace);
            Assert.Equal("3", Z.Sql("SELECT PaperType FROM deliverybillsetting WHERE ShopId=@p0", shopId));
        }
        finally
        {
            Z.Sql("DELETE FROM appconfig WHERE ShopId=@p0", shopId);
            Z.Sql("DELETE FROM deliverybillsetting WHERE ShopId=@p0", shopId);
        }
    }
}
