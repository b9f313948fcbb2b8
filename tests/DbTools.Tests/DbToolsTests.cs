using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MySql.Data.MySqlClient;
using Xunit;

// The three database tools run through their own Main against the local MariaDB (scripts/db.sh), with
// stubs/Windows on PATH and MONO_IOMAP=all. They stop and start the server, so they run one at a time
// (one class) and leave it running.
public class DbToolsTests
{
    private const string Conn = "Server=127.0.0.1;Port=3318;Database=zenmetra;Uid=root;Pwd=;Charset=utf8";
    private static readonly string Root = AppDomain.CurrentDomain.BaseDirectory;

    private static void RunMain(string program, params string[] args)
    {
        Assembly.Load(program).EntryPoint.Invoke(null, new object[] { args });
    }

    private static object Scalar(string sql)
    {
        return MySqlHelper.ExecuteScalar(Conn, sql);
    }

    private static bool ServerAnswers()
    {
        try { Scalar("SELECT 1"); return true; } catch (MySqlException) { return false; }
    }

    // Every base table of zenmetra with its row checksum and creation time.
    private static Dictionary<string, string> Snapshot()
    {
        var tables = new List<string>();
        using (var r = MySqlHelper.ExecuteReader(Conn, "SHOW FULL TABLES WHERE Table_type='BASE TABLE'"))
            while (r.Read()) tables.Add(r.GetString(0));
        var snap = new Dictionary<string, string>();
        using (var r = MySqlHelper.ExecuteReader(Conn, "CHECKSUM TABLE `" + string.Join("`,`", tables) + "`"))
            while (r.Read()) snap[r.GetString(0)] = r.GetValue(1).ToString();
        using (var r = MySqlHelper.ExecuteReader(Conn, "SELECT TABLE_NAME, CREATE_TIME FROM information_schema.TABLES WHERE TABLE_SCHEMA='zenmetra' AND TABLE_TYPE='BASE TABLE'"))
            while (r.Read()) snap["created " + r.GetString(0)] = r.GetValue(1).ToString();
        return snap;
    }

    // Returns what the program wrote to the console.
    private static string RunRepairDb(string answer)
    {
        TextReader saved = Console.In;
        TextWriter savedOut = Console.Out;
        var output = new StringWriter();
        Console.SetIn(new StringReader(answer + Environment.NewLine));
        Console.SetOut(output);
        try { RunMain("RepairDb"); } finally { Console.SetIn(saved); Console.SetOut(savedOut); }
        return output.ToString();
    }

    private static void SeedRows()
    {
        MySqlHelper.ExecuteNonQuery(Conn, "REPLACE INTO tb_sku (Oid, SkuId, CreateTime) VALUES (1, 11, 100), (2, 22, 200)");
    }

    private static long TradeAttrTables()
    {
        return Convert.ToInt64(Scalar("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA='zenmetra' AND TABLE_NAME='tradeattr'"));
    }

    private static void RunUpUtilAt(string version)
    {
        Directory.CreateDirectory(Path.Combine(Root, "tmp"));
        File.WriteAllText(Path.Combine(Root, "tmp", "settings.ini"), "[APPLICATION]\r\nversion=" + version + "\r\n");
        RunMain("ZenmetraUpUtil");
    }

    [Fact]
    public void UpUtil_BringsOldVersionUpToNewestSteps()
    {
        MySqlHelper.ExecuteNonQuery(Conn, "DROP TABLE IF EXISTS tradeattr");
        MySqlHelper.ExecuteNonQuery(Conn, "ALTER TABLE userdlyforms DROP COLUMN branchCode");

        RunUpUtilAt("4.2.180518.0");
        Assert.Equal(0L, TradeAttrTables());

        RunUpUtilAt("4.0.140805");
        Assert.Equal(1L, TradeAttrTables());
        Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA='zenmetra' AND TABLE_NAME='userdlyforms' AND COLUMN_NAME='branchCode'")));
        Assert.Contains("bind-address=127.0.0.1", File.ReadAllText(Path.Combine(Root, "data", "db", "my.ini")));
    }

    [Fact]
    public void RepairDb_YesReloadsTheSameRows()
    {
        SeedRows();
        var before = Snapshot();
        System.Threading.Thread.Sleep(1100);

        string output = RunRepairDb("y");

        var after = Snapshot();
        Assert.Equal(before["zenmetra.tb_sku"], after["zenmetra.tb_sku"]);
        Assert.NotEqual(before["created tb_sku"], after["created tb_sku"]);
        foreach (var entry in before)
            if (!entry.Key.StartsWith("created ")) Assert.Equal(entry.Value, after[entry.Key]);
        Assert.DoesNotContain("innodb_force_recovery", File.ReadAllText(Path.Combine(Root, "data", "db", "my.ini")));
        // The MyISAM step finds no data folder for zenmetra here (the server keeps its tables elsewhere), and says so.
        Assert.Contains(Path.Combine(Root, "data", "db", "data"), output);
    }

    [Fact]
    public void RepairDb_FoldersWithSpacesReloadTheSameRows()
    {
        // An install folder and a user temp folder whose names hold a space.
        string folder = Path.Combine(Path.GetTempPath(), "zm repair");
        string db = Path.Combine(folder, "Program Files", "data", "db");
        Directory.CreateDirectory(Path.Combine(db, "bin"));
        Directory.CreateDirectory(Path.Combine(folder, "Local Temp"));
        foreach (string exe in Directory.GetFiles(Path.Combine(Root, "data", "db", "bin")))
            File.Copy(exe, Path.Combine(db, "bin", Path.GetFileName(exe)), true);
        Type repair = Assembly.Load("RepairDb").GetType("RepairDb.RepairMySql");
        var paths = new Dictionary<string, object> { { "dbPath", db }, { "mysqldumpFile", Path.Combine(db, @"bin\mysqldump.exe") },
            { "mysqlFile", Path.Combine(db, @"bin\mysql.exe") }, { "tempPath", Path.Combine(folder, "Local Temp") + Path.DirectorySeparatorChar } };
        var saved = new Dictionary<string, object>();
        foreach (var path in paths)
        {
            FieldInfo field = repair.GetField(path.Key, BindingFlags.Static | BindingFlags.NonPublic);
            saved[path.Key] = field.GetValue(null);
            field.SetValue(null, path.Value);
        }
        SeedRows();
        var before = Snapshot();
        System.Threading.Thread.Sleep(1100);
        try
        {
            RunRepairDb("y");
        }
        finally
        {
            foreach (var path in saved)
                repair.GetField(path.Key, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, path.Value);
            Directory.Delete(folder, true);
        }

        var after = Snapshot();
        Assert.Equal(before["zenmetra.tb_sku"], after["zenmetra.tb_sku"]);
        Assert.NotEqual(before["created tb_sku"], after["created tb_sku"]);
    }

    [Fact]
    public void RepairDb_DumpThatFailsLeavesTheDatabase()
    {
        // A view whose table is gone: the dump stops on it, so the database is neither dropped nor reloaded.
        SeedRows();
        MySqlHelper.ExecuteNonQuery(Conn, "CREATE TABLE a_gone (Id int); CREATE OR REPLACE VIEW a_view AS SELECT Id FROM a_gone; DROP TABLE a_gone");
        var before = Snapshot();
        try
        {
            RunRepairDb("y");
            Assert.Equal(before, Snapshot());
        }
        finally
        {
            MySqlHelper.ExecuteNonQuery(Conn, "DROP VIEW IF EXISTS a_view");
        }
    }

    [Fact]
    public void RepairDb_RestoreThatFailsKeepsTheDump()
    {
        // A dump cut short: its reload fails, the failure reaches Main, and the dump stays for another try.
        string dump = Path.Combine(Path.GetTempPath(), "zenmetra.sql");
        File.WriteAllText(dump, "CREATE TABLE restore_cut (Id int");
        try
        {
            MethodInfo restore = Assembly.Load("RepairDb").GetType("RepairDb.RepairMySql").GetMethod("RestoreDb", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Throws<TargetInvocationException>(() => restore.Invoke(null, null));
            Assert.True(File.Exists(dump));
        }
        finally
        {
            File.Delete(dump);
        }
    }

    [Fact]
    public void RepairDb_NoChangesNothing()
    {
        SeedRows();
        var before = Snapshot();
        System.Threading.Thread.Sleep(1100);

        RunRepairDb("N");

        Assert.Equal(before, Snapshot());
    }

    [Fact]
    public void InstallDb_StopThenStartStopsAndStartsTheServer()
    {
        try
        {
            RunMain("InstallDb", "stop");
            Assert.False(ServerAnswers());
        }
        finally
        {
            RunMain("InstallDb", "start");
        }
        Assert.True(ServerAnswers());
    }

    [Fact]
    public void InstallDb_UnknownVerbChangesNothing()
    {
        string ini = Path.Combine(Root, "data", "db", "my.ini");
        string iniBefore = File.Exists(ini) ? File.ReadAllText(ini) : null;

        RunMain("InstallDb", "restart");

        Assert.True(ServerAnswers());
        Assert.Equal(iniBefore, File.Exists(ini) ? File.ReadAllText(ini) : null);
    }
}
