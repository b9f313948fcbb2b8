using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Updater;
using Updater.Services;
using Xunit;
using Zenmetra.Utility;

// The update work MainWindow runs, through the services it calls; the XML and zip come from an HttpListener on 127.0.0.1.
public class UpdaterTests : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
    private readonly string _base;

    public UpdaterTests()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _base = "http://127.0.0.1:" + port + "/";
        _listener.Prefixes.Add(_base);
        _listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
        File.Delete(SysConfig.UpdaterSettingFile);
    }

    private void Serve()
    {
        try
        {
            while (true)
            {
                var ctx = _listener.GetContext();
                byte[] body;
                lock (_files) _files.TryGetValue(ctx.Request.Url.AbsolutePath, out body);
                ctx.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }
        catch (Exception) { } // listener stopped
    }

    public void Dispose()
    {
        _listener.Close();
        File.Delete(SysConfig.UpdaterSettingFile);
    }

    private LocSettingInfo LocalSettings(string version)
    {
        IniAccess.WriteString(SysConfig.UpdaterSettingFile, "UpdaterOptions", "ApplicationName", "Zenmetra");
        IniAccess.WriteString(SysConfig.UpdaterSettingFile, "UpdaterOptions", "LocExeFile", "Zenmetra.exe");
        IniAccess.WriteString(SysConfig.UpdaterSettingFile, "UpdaterOptions", "KeepVersion", version);
        IniAccess.WriteString(SysConfig.UpdaterSettingFile, "UpdaterOptions", "Check_Update", _base + "update.xml");
        return LocSettingService.LoadLocSettingInfo();
    }

    private UpdateInfo ServeAndLoad(string version, string force)
    {
        string xml = "<UpdateInfo><General><Version>" + version + "</Version><DownlaodUrl>" + _base + "setup</DownlaodUrl>" +
            "<ForceUpdate>" + force + "</ForceUpdate></General>" +
            "<ShowUpdateInfo><ShowAfterUpdate>1</ShowAfterUpdate><WinWidth>640</WinWidth></ShowUpdateInfo><UpdateFiles>" +
            "<UpdateFile FromVersion='4.1.0.0' ToVersion='4.2.0.0'><Action Type='run' Location='{app}/x.exe' Destination='inas'/></UpdateFile>" +
            "<UpdateFile FromVersion='4.0.0.0' ToVersion='4.1.0.0'><Action Type='download' Location='" + _base + "p.zip'/>" +
            "<Action Type='unzip' Location='{temp}/p.zip' Destination='{app}'/></UpdateFile>" +
            "</UpdateFiles><IniItems><IniItem Key='KeepVersion' Value='" + version + "'/></IniItems></UpdateInfo>";
        lock (_files) _files["/update.xml"] = Encoding.UTF8.GetBytes(xml);
        string path = UpdateService.DownloadVersionXml(LocalSettings("4.0.0.0"));
        return UpdateService.LoadUpdateInfo(path);
    }

    [Fact]
    public void LocalSettings_AreReadAndIniItemsSaved()
    {
        Assert.Null(LocSettingService.LoadLocSettingInfo()); // no updater.ini: the check stops with an error

        LocSettingInfo loc = LocalSettings("4.0.0.0");
        Assert.Equal("Zenmetra", loc.ApplicationName);
        Assert.Equal("Zenmetra.exe", loc.LocExeFile);
        Assert.Equal(new Version(4, 0, 0, 0), loc.LocVersion);

        LocSettingService.SaveToLocSetting(new List<IniItemInfo> { new IniItemInfo { Key = "KeepVersion", Value = "4.2.0.0" } });
        Assert.Equal(new Version(4, 2, 0, 0), LocSettingService.LoadLocSettingInfo().LocVersion);
    }

    [Fact]
    public void ForcedUpdate_XmlIsDownloadedAndReadWithItsStepsInOrder()
    {
        UpdateInfo info = ServeAndLoad("4.2.0.0", "true");

        Assert.True(new Version(info.General.Version) > LocSettingService.LoadLocSettingInfo().LocVersion);
        Assert.True(info.General.ForceUpdate.Ext_IsTrue());
        Assert.Equal(_base + "setup", info.General.DownlaodUrl);
        Assert.True(info.ShowUpdateInfo.ShowAfterUpdate.Ext_IsTrue());
        Assert.Equal(640, info.ShowUpdateInfo.WinWidth);
        Assert.Equal(300, info.ShowUpdateInfo.WinHeight);
        var steps = info.UpdateFiles.OrderBy(o => o, new ComparerUpdateFile()).ToList();
        Assert.Equal(new[] { "4.1.0.0", "4.2.0.0" }, steps.Select(o => o.ToVersion));
        Assert.Equal(new[] { "download", "unzip" }, steps[0].Actions.Select(a => a.Type));
        Assert.Equal("inas", steps[1].Actions[0].Destination);
        Assert.Equal("KeepVersion", info.IniItems.Single().Key);
        Assert.Equal("UpdaterOptions", info.IniItems.Single().Section);
    }

    [Fact]
    public void NothingNewer_ServerVersionIsNotAboveLocal()
    {
        UpdateInfo info = ServeAndLoad("4.0.0.0", "false");

        Assert.False(new Version(info.General.Version) > LocSettingService.LoadLocSettingInfo().LocVersion);
        Assert.False(info.General.ForceUpdate.Ext_IsTrue());
    }

    [Fact]
    public void DownloadedZip_IsUnzippedIntoTheRestoredDestination()
    {
        string src = Path.Combine(Path.GetTempPath(), "upd-src-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(src);
        File.WriteAllText(Path.Combine(src, "new.txt"), "v4.1");
        string zip = src + ".zip";
        new FastZip().CreateZip(zip, src, false, null);
        lock (_files) _files["/p.zip"] = File.ReadAllBytes(zip);
        Directory.CreateDirectory(PathConfig.UpdateTempPath);
        string dest = PathService.RestoreLocation("{app}/upd-dest");
        Directory.CreateDirectory(dest);

        string tmpfile = Path.Combine(PathConfig.UpdateTempPath, "p.zip");
        Assert.Equal(tmpfile, PathService.RestoreLocation("{temp}/p.zip"));
        new WebClient().DownloadFile(_base + "p.zip", tmpfile);
        ZipService.UnZipFile(tmpfile, dest);

        Assert.Equal("v4.1", File.ReadAllText(Path.Combine(dest, "new.txt")));
        Directory.Delete(dest, true);
        Directory.Delete(src, true);
        File.Delete(zip);
    }

    [Fact]
    public void RunAction_RunsTheProgramWithItsArgumentsAndWaits()
    {
        if (Path.DirectorySeparatorChar != '/') return; // the program run here is /bin/sh
        string script = PathService.RestoreLocation("{app}/run-action.sh");
        string output = script + ".out";
        File.WriteAllText(script, "sleep 1\necho \"$1\" > \"" + output + "\"\n");

        Utils.Run(new ActionInfo { Type = "run", Location = "/bin/sh", Destination = "\"" + script + "\" inas" });

        Assert.Equal("inas", File.ReadAllText(output).Trim());
        File.Delete(script);
        File.Delete(output);
    }

    [Fact]
    public void FailedDownload_GivesNoXml()
    {
        var loc = LocalSettings("4.0.0.0");
        loc.CheckUpdateUrl = _base + "missing.xml";
        Assert.Equal("", UpdateService.DownloadVersionXml(loc));
    }
}
