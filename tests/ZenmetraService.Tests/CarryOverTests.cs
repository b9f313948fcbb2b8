using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using MySql.Data.MySqlClient;
using Xunit;
using Zenmetra.Service;
using Zenmetra.Utility;

// The jobs of Zenmetra.Service run through CarryOver as Program.Main calls them, against the local
// MariaDB (scripts/db.sh), with stubs/Windows on PATH and MONO_IOMAP=all. One class, so they run one
// at a time on the shared database; rows of their own are told apart by ShopId 512 or a name prefix.
public class CarryOverTests
{
    private const string Conn = "Server=127.0.0.1;Port=3318;Database=zenmetra;Uid=root;Pwd=;Charset=utf8";
    private static readonly string Root = AppDomain.CurrentDomain.BaseDirectory;
    // Backupdb writes to the last fixed drive, "/" under Mono, in zenmetraBackupDb.
    private const string BackupDir = "/zenmetraBackupDb";
    private static readonly string State = Path.Combine(Root, "winsvc");

    public CarryOverTests()
    {
        // Other test projects stop the server at times; the stand-in keeps service state in a folder of our own.
        var db = new ProcessStartInfo("bash", Path.Combine(Root, "../../../../scripts/db.sh") + " start") { UseShellExecute = false };
        Process.Start(db).WaitForExit();
        Directory.CreateDirectory(State);
        Environment.SetEnvironmentVariable("ZENMETRA_WIN_STATE", State);
    }

    private static void Sql(string sql) { MySqlHelper.ExecuteNonQuery(Conn, sql); }
    private static string Scalar(string sql) { return Convert.ToString(MySqlHelper.ExecuteScalar(Conn, sql)); }

    // Shop 512: a trade completed a day ago, one completed 10 days ago, one still open; one order each.
    private static void SeedTrades()
    {
        Sql(@"DELETE O FROM `order` O JOIN `trade` T ON O.TradeId=T.TradeId WHERE T.ShopId=512; DELETE FROM `trade` WHERE ShopId=512;
DELETE O FROM orderhistory O JOIN tradehistory T ON O.HisTradeId=T.HisTradeId WHERE T.ShopId=512; DELETE FROM tradehistory WHERE ShopId=512;
DELETE FROM hismember WHERE ShopId=512; DELETE FROM hismembersystemrank WHERE ShopId=512;
INSERT INTO hismembersystemrank (RankName,RecencyFrom,MonetaryMinValue,MonetaryMaxValue,ShopId) VALUES ('r512','2000-01-01',0,1000,512);
INSERT INTO `trade` (TradeNo,ShopId,ShopType,BuyerIdent,StateInt,CreateTime,EndTime,GoodsMoney) VALUES
 ('recent',512,'TB','b1',5,NOW()-INTERVAL 3 DAY,NOW()-INTERVAL 1 DAY,30), ('old',512,'TB','b2',5,NOW()-INTERVAL 12 DAY,NOW()-INTERVAL 10 DAY,40),
 ('open',512,'TB','b3',2,NOW()-INTERVAL 1 DAY,NULL,50);
INSERT INTO `order` (TradeId,OrderNo) SELECT TradeId,TradeNo FROM `trade` WHERE ShopId=512;");
    }

    [Fact]
    public void CarryOver_CopiesCompletedTradesWithOrdersIntoRankedMemberHistory()
    {
        SeedTrades();
        CarryOver.RunCarryOver();
        Assert.Equal("old,recent", Scalar("SELECT GROUP_CONCAT(TradeNo ORDER BY TradeNo) FROM `trade` WHERE ShopId=512 AND IsCarryOver=1"));
        Assert.Equal("old,recent", Scalar(@"SELECT GROUP_CONCAT(H.TradeNo ORDER BY H.TradeNo) FROM tradehistory H
JOIN hismember M ON M.MemberId=H.MemberID AND M.MemberIdent=H.BuyerIdent JOIN hismembersystemrank R ON R.RankId=M.RankID AND R.ShopId=512
JOIN orderhistory O ON O.HisTradeId=H.HisTradeId AND O.OrderNo=H.TradeNo WHERE H.ShopId=512"));
        Assert.Equal("3", Scalar("SELECT COUNT(*) FROM `trade` WHERE ShopId=512"));
    }

    [Fact]
    public void Backup_WritesOneDatedDumpAndDataFolderZipsADay_AndDropsOlderOnes()
    {
        string today = DateTime.Now.ToString("yyyy#MM#dd"), old = Path.Combine(BackupDir, "2000#01#01@08$00$00");
        // Today's earlier backups go aside for the test, so that this run makes one.
        var aside = Path.Combine(Root, "aside");
        Directory.CreateDirectory(aside);
        Directory.CreateDirectory(old);
        foreach (var f in Directory.GetFiles(BackupDir, today + "*.zip")) File.Move(f, Path.Combine(aside, Path.GetFileName(f)));
        File.WriteAllText(old + ".sql", "");
        Directory.CreateDirectory(Path.Combine(Root, "data", "print"));
        File.WriteAllText(Path.Combine(Root, "data", "print", "p.txt"), "print");
        try
        {
            CarryOver.RunCarryOver();
            CarryOver.RunCarryOver();
            var zips = Directory.GetFiles(BackupDir, today + "*.zip");
            Assert.Single(zips);
            using (var gz = new GZipStream(File.OpenRead(zips[0]), CompressionMode.Decompress))
                Assert.Contains("CREATE TABLE `trade`", new StreamReader(gz).ReadToEnd());
            Assert.True(File.Exists(Path.Combine(Path.ChangeExtension(zips[0], null), "print.zip")));
            Assert.False(File.Exists(old + ".sql") || Directory.Exists(old));
        }
        finally
        {
            foreach (var f in Directory.GetFiles(aside)) File.Move(f, Path.Combine(BackupDir, Path.GetFileName(f)));
        }
    }

    [Fact]
    public void DailyPurge_DropsOldRecordsAndInstallsTheDbService_ThenWaitsForTomorrow()
    {
        IniAccess.WriteString(SysConfig.FXConfigFile, "setting", "CleanTradesTime", "2000-01-01");
        File.WriteAllText(Path.Combine(State, "tdldbsv.removed"), "");
        long old = CarryOver.Ext_ToTimestamp(DateTime.Now.AddDays(-16)), now = CarryOver.Ext_ToTimestamp(DateTime.Now);
        Sql(string.Format(@"DELETE FROM dlyoperaterecords WHERE TradeNo LIKE 'p5-%'; DELETE FROM dzmddlybillno WHERE DlyBillNo LIKE 'p5-%';
DELETE FROM printrecords WHERE TradeNo LIKE 'p5-%'; DELETE FROM smartwltrades WHERE TradeNo LIKE 'p5-%';
INSERT INTO dlyoperaterecords (ShopType,ShopIdent,TradeNo,DlyForm,DlyBillNo,CreateDate,OperateType,Status) VALUES ('TB','s','p5-old','f','n',{0},0,0),('TB','s','p5-new','f','n',{1},0,0);
INSERT INTO dzmddlybillno (DlyBillNo,IsShipped,CreateTime) VALUES ('p5-old',1,NOW()-INTERVAL 91 DAY),('p5-new',1,NOW()-INTERVAL 89 DAY);
INSERT INTO printrecords (DlyBillNo,ReceiverAddress,BillType,IsMerge,PrintNo,TradeNo,CreateTime) VALUES ('n','a','b',0,'1','p5-old',NOW()-INTERVAL 11 DAY),('n','a','b',0,'1','p5-new',NOW()-INTERVAL 9 DAY);
INSERT INTO smartwltrades (TradeNo,IsSubmit,SmartwlTime) VALUES ('p5-old',1,NOW()),('p5-new',0,NOW());", old, now));
        CarryOver.RunCarryOver();
        Assert.Equal("p5-new,p5-new,p5-new,p5-new", Scalar(@"SELECT GROUP_CONCAT(t) FROM (SELECT TradeNo t FROM dlyoperaterecords UNION ALL
SELECT DlyBillNo FROM dzmddlybillno UNION ALL SELECT TradeNo FROM printrecords UNION ALL SELECT TradeNo FROM smartwltrades) x WHERE t LIKE 'p5-%'"));
        // InstallDb.exe inas, started beside the program, installed tdldbsv through mysqld.exe.
        Assert.False(File.Exists(Path.Combine(State, "tdldbsv.removed")));
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), IniAccess.GetString(SysConfig.FXConfigFile, "setting", "CleanTradesTime", ""));
    }

    // Sleeps five minutes before its one batch, as the program does.
    [Fact]
    public void CleanTrades_MovesTradesEndedOverSevenDaysAgoToHistory_AndDropsExpiredLogs()
    {
        SeedTrades();
        Sql(@"DELETE FROM checklog WHERE TradeNo LIKE 'c5-%'; DELETE FROM smsent WHERE RecName LIKE 'c5-%';
INSERT INTO checklog (TradeNo,CheckTime) VALUES ('c5-old',NOW()-INTERVAL 11 DAY),('c5-new',NOW()-INTERVAL 9 DAY);
INSERT INTO smsent (RecName,SendTime) VALUES ('c5-old',NOW()-INTERVAL 21 DAY),('c5-new',NOW()-INTERVAL 19 DAY);");
        CarryOver.RunCarryOver();
        CarryOver.RunCleanTradesV2();
        Assert.Equal("open,recent", Scalar("SELECT GROUP_CONCAT(TradeNo ORDER BY TradeNo) FROM `trade` WHERE ShopId=512"));
        Assert.Equal("open,recent", Scalar("SELECT GROUP_CONCAT(OrderNo ORDER BY OrderNo) FROM `order` WHERE OrderNo IN ('old','recent','open')"));
        Assert.Equal("old,recent", Scalar("SELECT GROUP_CONCAT(TradeNo ORDER BY TradeNo) FROM tradehistory WHERE ShopId=512"));
        Assert.Equal("c5-new,c5-new", Scalar(@"SELECT GROUP_CONCAT(t) FROM (SELECT TradeNo t FROM checklog UNION ALL SELECT RecName FROM smsent) x WHERE t LIKE 'c5-%'"));
    }
}
