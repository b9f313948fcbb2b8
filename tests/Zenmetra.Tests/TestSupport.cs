using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MySql.Data.MySqlClient;
using Xunit;

// The tests share one database: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the tests of 007 share: the local MariaDB (scripts/db.sh), 007's types and members by name
// (most are internal), and a stand-in for the vendor's and the marketplaces' servers.
public static class Z
{
    public const string Conn = "Server=127.0.0.1;Port=3318;Database=zenmetra;Uid=root;Pwd=;Charset=utf8";
    public const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>A type of 007 by its full name.</summary>
    public static Type T(string name)
    {
        return Type.GetType(name + ", Zenmetra", true);
    }

    /// <summary>Runs SQL with @p0, @p1, ... and gives the first value of the first row.</summary>
    public static object Sql(string sql, params object[] args)
    {
        using (var c = new MySqlConnection(Conn))
        {
            c.Open();
            var cmd = new MySqlCommand(sql, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return cmd.ExecuteScalar();
        }
    }

    /// <summary>Rows of a query with @p0, @p1, ...</summary>
    public static DataTable Rows(string sql, params object[] args)
    {
        using (var c = new MySqlConnection(Conn))
        {
            var cmd = new MySqlCommand(sql, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            var table = new DataTable();
            new MySqlDataAdapter(cmd).Fill(table);
            return table;
        }
    }

    /// <summary>Creates an object of 007 through any instance constructor that fits the arguments.</summary>
    public static object New(string type, params object[] args)
    {
        return Activator.CreateInstance(T(type), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, args, null);
    }

    /// <summary>A plain window of the WPF stand-in, to own dialogs and view models.</summary>
    public static object Window()
    {
        return Activator.CreateInstance(Type.GetType("System.Windows.Window, PresentationFramework", true));
    }

    /// <summary>Stands for the user of the dialogs the code opens: each is handed to the answer as it is shown (null: nobody answers).</summary>
    public static void Answer(Action<object> answer)
    {
        Set(Type.GetType("System.Windows.Window, PresentationFramework", true), "Answer", answer);
    }

    /// <summary>Runs a command of a view model, as a bound control does.</summary>
    public static void Execute(object vm, string command, object parameter = null)
    {
        ((System.Windows.Input.ICommand)Get(vm, command)).Execute(parameter);
    }

    /// <summary>A toolbar or menu item of a page: its ButtonId through the page's ButtonMenuItemClickCommand.</summary>
    public static void Click(object vm, string buttonId)
    {
        Call(Get(vm, "ButtonMenuItemClickCommand"), "Execute", Enum.Parse(T("Zenmetra.ViewModels.ButtonId"), buttonId));
    }

    public static object Call(object target, string method, params object[] args)
    {
        Type type = target as Type ?? target.GetType();
        try
        {
            return type.InvokeMember(method, Any | BindingFlags.InvokeMethod, null, target is Type ? null : target, args);
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
    }

    public static object Get(object target, string member)
    {
        Type type = target as Type ?? target.GetType();
        object instance = target is Type ? null : target;
        for (Type t = type; t != null; t = t.BaseType)
        {
            PropertyInfo p = t.GetProperty(member, Any | BindingFlags.DeclaredOnly);
            if (p != null) return p.GetValue(instance);
            FieldInfo f = t.GetField(member, Any | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(instance);
        }
        throw new MissingMemberException(type.FullName, member);
    }

    public static void Set(object target, string member, object value)
    {
        Type type = target as Type ?? target.GetType();
        object instance = target is Type ? null : target;
        for (Type t = type; t != null; t = t.BaseType)
        {
            PropertyInfo p = t.GetProperty(member, Any | BindingFlags.DeclaredOnly);
            if (p != null && p.CanWrite) { p.SetValue(instance, value); return; }
            FieldInfo f = t.GetField(member, Any | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(instance, value); return; }
        }
        throw new MissingMemberException(type.FullName, member);
    }

    /// <summary>Waits until the condition holds, or the time is up.</summary>
    public static bool WaitFor(Func<bool> done, int seconds = 60)
    {
        var deadline = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < deadline) Thread.Sleep(100);
        return done();
    }
}

/// <summary>
/// Stands for the vendor's and the marketplaces' servers, which can't be had here: while it lives, the
/// .NET proxy setting sends every web call to it, and it refuses each one (403) and keeps its first line.
/// </summary>
public sealed class RefusingServer : IDisposable
{
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    public readonly List<string> Requests = new List<string>();

    public RefusingServer()
    {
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
                    lock (Requests) Requests.Add(line);
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    client.GetStream().Write(answer, 0, answer.Length);
                }
            }
        }) { IsBackground = true }.Start();
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
    }

    public void Dispose()
    {
        WebRequest.DefaultWebProxy = null;
        listener.Stop();
    }
}
