using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Threading;
using MySql.Data.MySqlClient;
using Xunit;
using Zenmetra.Service;

// 002's restore window, driven as a user drives it (pick a backup, 还原), on a backup that 012's daily
// backup job wrote, against the local MariaDB (scripts/db.sh), with stubs/Windows on PATH and MONO_IOMAP=all.
public class RestoreTests
{
    private const string Conn = "Server=127.0.0.1;Port=3318;Database=zenmetra;Uid=root;Pwd=;Charset=utf8";
    private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    private static readonly string Root = AppDomain.CurrentDomain.BaseDirectory;
    // 012 writes to the last fixed drive, "/" under Mono, in zenmetraBackupDb.
    private const string BackupDir = "/zenmetraBackupDb";
    private static readonly Type WindowType = Type.GetType("BackupDb.MainWindow, BackupDb", true);

    private static void Db(string verb)
    {
        Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "../../../../scripts/db.sh") + " " + verb) { UseShellExecute = false }).WaitForExit();
    }
    private static void Sql(string sql) { MySqlHelper.ExecuteNonQuery(Conn, sql); }
    private static object Get(object o, string name)
    {
        var field = o.GetType().GetField(name, Members);
        return field != null ? field.GetValue(o) : o.GetType().GetProperty(name, Members).GetValue(o);
    }
    private static void Call(object o, string name, params object[] args) { WindowType.GetMethod(name, Members).Invoke(o, args); }

    // InitializeComponent loads the XAML, which needs WPF: the window is made on this (its UI) thread
    // with the two named controls the XAML makes, then lists the backups as its constructor does.
    private static object NewWindow()
    {
        object window = FormatterServices.GetUninitializedObject(WindowType);
        WindowType.BaseType.GetConstructor(Type.EmptyTypes).Invoke(window, null);
        foreach (var name in new[] { "ComboBox", "message" })
        {
            var field = WindowType.GetField(name, Members);
            field.SetValue(window, Activator.CreateInstance(field.FieldType));
        }
        Call(window, "Init");
        return window;
    }

    [Fact]
    public void Restore_BringsBackTheRowsAndDataFoldersOfA012Backup()
    {
        Db("start");
        string state = Path.Combine(Root, "winsvc"), data = Path.Combine(Root, "data"), today = DateTime.Now.ToString("yyyy#MM#dd");
        Directory.CreateDirectory(state);
        File.Delete(Path.Combine(state, "tdlcrmsv.stopped"));
        Environment.SetEnvironmentVariable("ZENMETRA_WIN_STATE", state);
        // Report is one of the folders 002 names; print is not, and 012 zips it all the same.
        string report = Path.Combine(data, "Report", "r.txt"), print = Path.Combine(data, "print", "p.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(report));
        Directory.CreateDirectory(Path.GetDirectoryName(print));
        File.WriteAllText(report, "report");
        File.WriteAllText(print, "print");
        Sql("DELETE FROM appconfig WHERE CKey='__RestoreTest__'; INSERT INTO appconfig (CKey,CValue) VALUES ('__RestoreTest__','kept');");
        // 012 backs up once a day: today's earlier backups go aside, so that this run makes one.
        var aside = Path.Combine(Root, "aside");
        Directory.CreateDirectory(aside);
        Directory.CreateDirectory(BackupDir);
        foreach (var f in Directory.GetFiles(BackupDir, today + "*.zip")) File.Move(f, Path.Combine(aside, Path.GetFileName(f)));
        try
        {
            CarryOver.Backupdb();
            string zip = Directory.GetFiles(BackupDir, today + "*.zip").Single();
            Sql("DELETE FROM appconfig WHERE CKey='__RestoreTest__'");
            File.WriteAllText(report, "changed");
            File.Delete(print);

            object window = NewWindow(), combo = Get(window, "ComboBox");
            combo.GetType().GetProperty("SelectedItem").SetValue(combo, ((IEnumerable)Get(combo, "Items")).Cast<object>()
                .Single(item => ((string)Get(item, "Path")).EndsWith(Path.GetFileName(zip))));
            Call(window, "Button_Click", null, null);
            // The restore runs on a task that hands each step to the window's thread: this thread runs them.
            string log = "";
            for (var watch = Stopwatch.StartNew(); !log.Contains("还原成功\r\n") && watch.Elapsed.TotalMinutes < 2; Thread.Sleep(50))
            {
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() => frame.Continue = false), DispatcherPriority.Background);
                Dispatcher.PushFrame(frame);
                log = (string)Get(Get(window, "message"), "Text");
            }

            Assert.Contains("还原成功\r\n", log);
            Assert.DoesNotContain("失败", log);
            Assert.Equal("kept", Convert.ToString(MySqlHelper.ExecuteScalar(Conn, "SELECT CValue FROM appconfig WHERE CKey='__RestoreTest__'")));
            Assert.Equal("report", File.ReadAllText(report));
            Assert.Equal("print", File.ReadAllText(print));
            // The member service was stopped for the copy and started again.
            Assert.False(File.Exists(Path.Combine(state, "tdlcrmsv.stopped")));
        }
        finally
        {
            // A restore that failed after the drop would leave the shared database without its tables.
            if (Convert.ToInt32(MySqlHelper.ExecuteScalar(Conn, "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema='zenmetra'")) == 0) Db("reset");
            Sql("DELETE FROM appconfig WHERE CKey='__RestoreTest__'");
            foreach (var f in Directory.GetFiles(aside)) File.Move(f, Path.Combine(BackupDir, Path.GetFileName(f)));
        }
    }

    // Runs what the restore hands to the window's thread (this one) until done, or the time is up.
    private static string Pump(object window, Func<string, bool> done, double seconds)
    {
        string log = "";
        for (var watch = Stopwatch.StartNew(); !done(log) && watch.Elapsed.TotalSeconds < seconds; Thread.Sleep(50))
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() => frame.Continue = false), DispatcherPriority.Background);
            Dispatcher.PushFrame(frame);
            log = (string)Get(Get(window, "message"), "Text");
        }
        return log;
    }

    private static object NewWindowOn(string zip)
    {
        object window = NewWindow(), combo = Get(window, "ComboBox");
        combo.GetType().GetProperty("SelectedItem").SetValue(combo, ((IEnumerable)Get(combo, "Items")).Cast<object>().Single(item => ((string)Get(item, "Path")).EndsWith(Path.GetFileName(zip))));
        return window;
    }

    [Fact]
    public void Restore_OfADumpThatWillNotUnpack_LeavesTheDatabaseAsItWas()
    {
        Db("start");
        Directory.CreateDirectory(BackupDir);
        string zip = Path.Combine(BackupDir, DateTime.Now.AddDays(-1).ToString("yyyy#MM#dd@HH$mm$ss") + ".zip");
        File.WriteAllText(zip, "not a gzip file");
        Sql("DELETE FROM appconfig WHERE CKey='__RestoreTest__'; INSERT INTO appconfig (CKey,CValue) VALUES ('__RestoreTest__','kept');");
        try
        {
            object window = NewWindowOn(zip);
            Call(window, "Button_Click", null, null);
            string log = Pump(window, l => l.Contains("还原成功\r\n"), 8);

            Assert.Contains("解压缩数据包失败", log);
            Assert.DoesNotContain("清理原数据库", log);
            Assert.Equal("kept", Convert.ToString(MySqlHelper.ExecuteScalar(Conn, "SELECT CValue FROM appconfig WHERE CKey='__RestoreTest__'")));
        }
        finally
        {
            if (Convert.ToInt32(MySqlHelper.ExecuteScalar(Conn, "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema='zenmetra'")) == 0) Db("reset");
            Sql("DELETE FROM appconfig WHERE CKey='__RestoreTest__'");
            File.Delete(zip);
            File.Delete(Path.ChangeExtension(zip, ".sql"));
        }
    }

    [Fact]
    public void Restore_OfADataFolderWithASubfolder_BringsBackItsFiles()
    {
        string name = DateTime.Now.AddDays(-1).ToString("yyyy#MM#dd@HH$mm$ss"), set = Path.Combine(BackupDir, name);
        string folder = Path.Combine(Root, "nested"), restored = Path.Combine(Root, "data", "Report", "sub", "s.txt");
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        File.WriteAllText(Path.Combine(folder, "sub", "s.txt"), "nested");
        Directory.CreateDirectory(set);
        // A backup as 012 writes it: the dump (not read by this step) and a zip per data folder beside it.
        File.WriteAllText(set + ".zip", "");
        Zenmetra.Utility.GZIPHelper.CompressDirectory(folder, Path.Combine(set, "Report.zip"), 9, 1024);
        try
        {
            object window = NewWindowOn(set + ".zip");
            Call(window, "CopyToData");
            Pump(window, l => l.Contains("成功"), 5);

            Assert.Equal("nested", File.ReadAllText(restored));
        }
        finally
        {
            Directory.Delete(set, true);
            File.Delete(set + ".zip");
            Directory.Delete(folder, true);
            if (File.Exists(restored)) Directory.Delete(Path.GetDirectoryName(restored), true);
        }
    }
}
