using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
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
        new Zenmetra.BLL.UserDlyForms().Delete("p22" + id);
        foreach (var f in files) File.Delete(f);
    }

    // A window for the commands that take one (WPF's Window; under Mono the test stand-in).
    private static object NewWindow()
    {
        return Activator.CreateInstance(Type.GetType("System.Windows.Window, PresentationFramework", true));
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
        string dir = Zenmetra.Utility.SysConfig.TemplateFilePath;
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "p22" + id + ".xml");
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
            var win = NewWindow();
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { ((System.Windows.Input.ICommand)Z.Get(vm, "SaveCommand")).Execute(win); }
            finally { Console.SetOut(console); }
            Assert.Contains("已有2个订单的打印次数达到1次，是否继续？", output.ToString());
            Assert.Equal(false, Z.Get(win, "DialogResult"));

            // Adding the unselected partner puts it into the selection the print goes on with.
            var add = NewWindow();
            ((System.Windows.Input.ICommand)Z.Get(vm, "LostPrintCommand")).Execute(add);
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
    public void Explore_PickDocument()
    {
        var shop = Shop();
        var a = Trade(shop, "11", "王五");
        a.PrintNo = "PN" + id; new Zenmetra.BLL.Trade().Update(a);
        Z.Sql("INSERT INTO `order` (TradeId, OrderNo, ItemName, StockAttr, SellCode, DealCount) VALUES (@p0, @p1, '拣货商品', '', '', 2)", a.TradeId, "P22" + id + "o1");
        var vm = Z.New("TradePrinting.TradePrintViewModel");
        Z.Call(vm, "SetTrades", new List<TradeInfo> { a });
        Z.Call(vm, "SetLoginUser", Z.New("Zenmetra.ViewModels.LoginInfo", shop));
        try { vm.GetType().GetMethod("ReloadPrintState").Invoke(vm, null); } catch (Exception e) { Console.WriteLine("RELOAD: " + e.InnerException); }
        Console.WriteLine("TradeList=" + Z.Get(vm, "TradeList") + " printNos=" + string.Join(",", ((System.Collections.IEnumerable)Z.Get(vm, "PrintNoList")).Cast<object>().Select(o => Z.Get(o, "Code"))));
    }

    [Fact]
    public void Explore_DeliveryNote()
    {
        var shop = Shop();
        var a = Trade(shop, "31", "孙七");
        Z.Sql("INSERT INTO `order` (TradeId, OrderNo, ItemName, StockAttr, SellCode, DealCount, DealPrice) VALUES (@p0, @p1, '发货商品', '', 'SC1', 3, 9.5)", a.TradeId, "P22" + id + "o2");
        var ds = (System.Data.DataSet)Z.Call(Z.T("DeliveryBills.DeliveryBillBuilder"), "BuildDeliveryDataSet", new List<TradeInfo> { a }, shop);
        foreach (System.Data.DataTable t in ds.Tables)
        {
            Console.WriteLine("TABLE '" + t.TableName + "' rows=" + t.Rows.Count + " cols=" + string.Join(",", t.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName)));
            foreach (System.Data.DataRow r in t.Rows) Console.WriteLine("  " + string.Join(" | ", r.ItemArray));
        }
    }

    // Runs the window's dispatcher (the test thread's) until the condition holds or the time is up, as WPF's
    // message loop would while a print window is open.
    private static bool Pump(Func<bool> done, int seconds)
    {
        var deadline = DateTime.Now.AddSeconds(seconds);
        var dispatcherType = Type.GetType("System.Windows.Threading.Dispatcher, WindowsBase", true);
        var frameType = Type.GetType("System.Windows.Threading.DispatcherFrame, WindowsBase", true);
        var dispatcher = dispatcherType.GetProperty("CurrentDispatcher").GetValue(null);
        while (!done() && DateTime.Now < deadline)
        {
            var frame = Activator.CreateInstance(frameType);
            Action stop = () => frameType.GetProperty("Continue").SetValue(frame, false);
            new Thread(() => { Thread.Sleep(100); dispatcherType.GetMethod("BeginInvoke", new[] { typeof(Delegate), Type.GetType("System.Windows.Threading.DispatcherPriority, WindowsBase"), typeof(object[]) }).Invoke(dispatcher, new object[] { stop, 9, new object[0] }); }).Start();
            dispatcherType.GetMethod("PushFrame").Invoke(null, new[] { frame });
        }
        return done();
    }
}

/// <summary>
/// Stands for the cloud-print component the program talks to on 127.0.0.1:20250 (a local WebSocket server):
/// it accepts the program's connection and keeps each text message it is sent.
/// </summary>
public sealed class CloudPrintListener : IDisposable
{
    private readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 20250);
    public readonly List<string> Messages = new List<string>();

    public CloudPrintListener()
    {
        listener.Server.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, true);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                System.Net.Sockets.TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    private void Serve(System.Net.Sockets.TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream);
            string line, key = null;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase)) key = line.Substring(18).Trim();
            string accept = Convert.ToBase64String(System.Security.Cryptography.SHA1.Create().ComputeHash(
                System.Text.Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(answer, 0, answer.Length);
            try
            {
                var text = new List<byte>();
                while (true)
                {
                    int b0 = stream.ReadByte(), b1 = stream.ReadByte();
                    if (b0 < 0 || b1 < 0) return;
                    long length = b1 & 0x7f;
                    if (length == 126) length = (stream.ReadByte() << 8) | stream.ReadByte();
                    else if (length == 127) { length = 0; for (int i = 0; i < 8; i++) length = (length << 8) | (long)stream.ReadByte(); }
                    var mask = new byte[4];
                    if ((b1 & 0x80) != 0) Read(stream, mask);
                    var payload = new byte[length];
                    Read(stream, payload);
                    for (int i = 0; i < payload.Length; i++) payload[i] ^= mask[i % 4];
                    int opcode = b0 & 0x0f;
                    if (opcode == 8) return;
                    if (opcode == 1 || opcode == 0) text.AddRange(payload);
                    if ((b0 & 0x80) != 0 && (opcode == 1 || opcode == 0))
                    {
                        lock (Messages) Messages.Add(System.Text.Encoding.UTF8.GetString(text.ToArray()));
                        text.Clear();
                    }
                }
            }
            catch (IOException) { }
        }
    }

    private static void Read(Stream stream, byte[] buffer)
    {
        for (int read = 0; read < buffer.Length; )
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n <= 0) throw new IOException("closed");
            read += n;
        }
    }

    public void Dispose()
    {
        listener.Stop();
    }
}
