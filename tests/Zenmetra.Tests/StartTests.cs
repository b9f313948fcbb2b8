using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MySql.Data.MySqlClient;
using Xunit;

// The start's work (Init's view model) runs under Mono without a window against the local MariaDB
// (scripts/db.sh). The vendor's server is out of reach: the .NET proxy setting points its calls at a
// stand-in on 127.0.0.1 that refuses every request.
public class StartTests
{
    private const string Conn = "Server=127.0.0.1;Port=3318;Database=zenmetra;Uid=root;Pwd=;Charset=utf8";
    private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    private static Type App(string name)
    {
        return Type.GetType(name + ", Zenmetra", true);
    }

    private static object Sql(string sql, string key)
    {
        using (var c = new MySqlConnection(Conn))
        {
            c.Open();
            var cmd = new MySqlCommand(sql, c);
            cmd.Parameters.AddWithValue("@k", key);
            return cmd.ExecuteScalar();
        }
    }

    [Fact]
    public void Start_ChecksDatabaseThenStopsWhenTheVendorRefuses()
    {
        // A machine not yet bound: the start looks its account up by the machine key.
        Sql("DELETE FROM appconfig WHERE CKey=@k", "ClastLogin");
        var requests = new List<string>();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch { return; }
                using (client)
                {
                    var reader = new StreamReader(client.GetStream());
                    var line = reader.ReadLine();
                    lock (requests) requests.Add(line);
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    client.GetStream().Write(answer, 0, answer.Length);
                }
            }
        }) { IsBackground = true }.Start();
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        try
        {
            Type vmType = App("DataInitialization.ShopSyncViewModel");
            object vm = Activator.CreateInstance(vmType, Any, null, new object[] { null }, null);
            PropertyInfo close = vmType.GetProperty("CloseVisibility");
            var deadline = DateTime.Now.AddSeconds(90);
            // The close button shows only when the work has failed.
            while (close.GetValue(vm).ToString() != "Visible" && DateTime.Now < deadline)
            {
                Thread.Sleep(200);
            }
            Assert.Equal("Visible", close.GetValue(vm).ToString());
            Assert.True((bool)vmType.GetField("failed", Any).GetValue(vm));
            // It got past the database check and the tables, to the vendor lookup by machine key.
            lock (requests) Assert.Contains(requests, r => r.StartsWith("CONNECT api.example:443"));
            Assert.StartsWith("连接数据库时出现异常", (string)vmType.GetProperty("Msg").GetValue(vm));
            // Nothing passed: no account was bound and no vendor token is held.
            Assert.Null(Sql("SELECT CValue FROM appconfig WHERE CKey=@k", "ClastLogin"));
            Assert.Null(App("Clock.SyncSession").GetMethod("GetCurrentToken", Any).Invoke(null, null));
            Assert.False(string.IsNullOrEmpty((string)App("TradeSync4.TradeSyncService").GetMethod("GetSessionKey", Any).Invoke(null, null)));
        }
        finally
        {
            WebRequest.DefaultWebProxy = null;
            listener.Stop();
        }
    }
}
