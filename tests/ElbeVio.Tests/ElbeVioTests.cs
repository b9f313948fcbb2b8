using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Microsoft.Win32;
using Xunit;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace ElbeVio.Tests
{
    // The wizard's view model, driven as MainWindow drives it (new, Init, then its commands), with no window.
    public class ElbeVioTests
    {
        static readonly Type VmType = Type.GetType("ElbeVio.ViewModels.MainWindowViewModel, ElbeVio", true);

        static object NewVm()
        {
            object vm = Activator.CreateInstance(VmType);
            VmType.GetMethod("Init").Invoke(vm, null);
            return vm;
        }

        static object Get(object vm, string name) { return VmType.GetProperty(name).GetValue(vm); }
        static void Set(object vm, string name, object value) { VmType.GetProperty(name).SetValue(vm, value); }
        static void Run(object vm, string command) { ((ICommand)Get(vm, command)).Execute(null); }
        static void Call(object vm, string method, params object[] args)
        {
            VmType.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, args);
        }

        static string[] RowNames(object vm)
        {
            return ((IEnumerable)Get(vm, "DetectResults")).Cast<object>()
                .Select(r => (string)r.GetType().GetProperty("Name").GetValue(r)).ToArray();
        }

        [Fact]
        public void DetectShowsTheActivatedAccountAndWritesTheReport()
        {
            // The account as the main program's start stores it when it signs in (Zenmetra.exe's ShopSyncViewModel).
            const string key = "ClastLogin";
            var config = new Zenmetra.BLL.AppConfig();
            config.DeleteByKey(key);
            string account = Newtonsoft.Json.JsonConvert.SerializeObject(new Zenmetra.Common.Models.Account { AccountId = 7, Mobile = "13800000000" });
            Type.GetType("DataInitialization.ShopSyncViewModel, Zenmetra", true).GetMethod("SetSessionValue", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { "lastLogin", account });
            try
            {
                object vm = NewVm();
                Run(vm, "Tab1NextIsCommand");
                for (int i = 0; i < 300 && Get(vm, "DetectReportContent1Text") == null; i++) Thread.Sleep(100);

                string[] rows = RowNames(vm);
                Assert.Equal("淘打已激活", rows[0]);
                // WMI and the disk query are Windows calls: under Mono each probe fails into its own message, scored 0.
                Assert.StartsWith("获取CPU信息失败", rows[1]);
                Assert.StartsWith("获取内存信息失败", rows[2]);
                Assert.StartsWith("获取硬盘信息失败", rows[3]);
                Assert.Equal("检测错误，请联系技术支持！", rows[4]);
                Assert.Equal(0, Get(vm, "HardScore"));
                Assert.StartsWith("您的电脑性能不如意", (string)Get(vm, "DetectReportContent1Text"));
                Assert.True((bool)Get(vm, "Tab2NextIsEnabled"));
                Assert.True((bool)Get(vm, "DetectIsEnabled"));
            }
            finally
            {
                config.DeleteByKey(key);
            }
        }

        [Fact]
        public void BackToStepOneAndNextAgain_WhileDetecting_KeepsTheRunningDetection()
        {
            object vm = NewVm();
            Run(vm, "Tab1NextIsCommand");
            Run(vm, "Tab2PreIsCommand");
            // The detection started by the first Next takes about nine seconds: it is still running.
            Run(vm, "Tab1NextIsCommand");
            Assert.False((bool)Get(vm, "DetectIsEnabled"));
            for (int i = 0; i < 300 && Get(vm, "DetectReportContent1Text") == null; i++) Thread.Sleep(100);
            Assert.Equal(5, RowNames(vm).Length);
            Assert.True((bool)Get(vm, "DetectIsEnabled"));
        }

        [Fact]
        public void ScoreWeighsCpuMemoryAndDiskThirtyFortyThirty()
        {
            object vm = NewVm();
            Call(vm, "BackgroundWorker1_ProgressChanged", null, new ProgressChangedEventArgs(2, Tuple.Create(89, "cpu", "")));
            Call(vm, "BackgroundWorker1_ProgressChanged", null, new ProgressChangedEventArgs(3, Tuple.Create(84, "16GB", "")));
            Call(vm, "BackgroundWorker1_ProgressChanged", null, new ProgressChangedEventArgs(4, Tuple.Create(90, "ssd", "")));
            Call(vm, "BackgroundWorker1_ProgressChanged", null, new ProgressChangedEventArgs(5, Tuple.Create(90, "ssd", "")));
            Call(vm, "BackgroundWorker1_RunWorkerCompleted", null, null);

            Assert.Equal(27 + 34 + 27, Get(vm, "HardScore"));
            Assert.Equal(3, RowNames(vm).Length);
            Assert.StartsWith("恭喜！您的电脑性能卓越", (string)Get(vm, "DetectReportContent1Text"));
        }

        [Fact]
        public void StepsMoveBetweenTheTabs()
        {
            object vm = NewVm();
            Assert.Equal(0, Get(vm, "TabControlSelectedIndex"));
            Run(vm, "Tab2NextIsCommand");
            Assert.Equal(2, Get(vm, "TabControlSelectedIndex"));
            Assert.True((bool)Get(vm, "Tab3"));
            Run(vm, "Tab3PreIsCommand");
            Assert.Equal(1, Get(vm, "TabControlSelectedIndex"));
            Assert.True((bool)Get(vm, "Tab2"));
            Assert.False((bool)Get(vm, "Tab3"));
            Run(vm, "Tab2PreIsCommand");
            Assert.Equal(0, Get(vm, "TabControlSelectedIndex"));
            Assert.True((bool)Get(vm, "Tab1"));
        }

        [Fact]
        public void ChangeConfigRewritesMyIniForTheChosenProfile()
        {
            const string regKey = @"HKEY_CURRENT_USER\Software\Zenmetra";
            string install = Path.Combine(Path.GetTempPath(), "ElbeVio.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(install, "data", "db"));
            // The same path expression as the view model's, so it names one file with or without MONO_IOMAP.
            string ini = Path.Combine(Path.Combine(install, "data"), @"db\my.ini");
            File.WriteAllText(ini, "[mysqld]\nlog-bin=mysql-bin\nkey_buffer_size=8M\ninnodb_log_file_size=48M\n[client]\nport=3318\n");
            object old = Registry.GetValue(regKey, "InstallLocation", null);
            Registry.SetValue(regKey, "InstallLocation", install);
            try
            {
                object vm = NewVm();
                Set(vm, "HardScore", 75);
                Run(vm, "ChangeConfigInfoCommand");
                Assert.Equal("修改成功，关闭淘打，重启电脑才能生效！", Get(vm, "ProcessContent3"));
                Assert.Equal("1024M", IniAccess.GetString(ini, "mysqld", "key_buffer_size", ""));
                Assert.Equal("16M", IniAccess.GetString(ini, "mysqld", "sort_buffer_size", ""));
                Assert.Equal("1536M", IniAccess.GetString(ini, "mysqld", "innodb_buffer_pool_size", ""));
                Assert.Equal("4M", IniAccess.GetString(ini, "mysqld", "innodb_log_file_size", ""));
                Assert.Equal("none", IniAccess.GetString(ini, "mysqld", "log-bin", "none"));
                Assert.Equal("3318", IniAccess.GetString(ini, "client", "port", ""));

                Set(vm, "ChangeConfigSelectedIndex", 1);
                Run(vm, "ChangeConfigInfoCommand");
                Assert.Equal("64M", IniAccess.GetString(ini, "mysqld", "key_buffer_size", ""));
                Assert.Equal("1M", IniAccess.GetString(ini, "mysqld", "sort_buffer_size", ""));
                Assert.Equal("64M", IniAccess.GetString(ini, "mysqld", "innodb_buffer_pool_size", ""));
            }
            finally
            {
                if (old != null) Registry.SetValue(regKey, "InstallLocation", old);
                else using (var k = Registry.CurrentUser.OpenSubKey(@"Software\Zenmetra", true)) k?.DeleteValue("InstallLocation", false);
                Directory.Delete(install, true);
            }
        }
    }
}
