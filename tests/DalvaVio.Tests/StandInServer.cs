// Stand-in for the marketplace's open-API server, which can't be had: a plain HTTP/1.1 server on
// 127.0.0.1 that answers getAppOrderList and getDealEvalList with XML built from the request's
// parameters. It serves both as the server itself (ApiClient takes its URL as an argument) and as
// the HTTP proxy that RalsaVelClient's calls to their fixed URLs go through.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public sealed class StandInServer : IDisposable
{
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

    public StandInServer()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public string Url => "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";

    /// <summary>Request line and headers of the last request.</summary>
    public string LastHead { get; private set; }

    /// <summary>Parameters of the last request (multipart or url-encoded form).</summary>
    public Dictionary<string, string> LastParams { get; private set; }

    public void Dispose() => listener.Stop();

    private void Serve()
    {
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)stream.ReadByte());
                Match len = Regex.Match(head.ToString(), @"Content-Length:\s*(\d+)", RegexOptions.IgnoreCase);
                var body = new byte[len.Success ? int.Parse(len.Groups[1].Value) : 0];
                for (int n = 0; n < body.Length; ) n += stream.Read(body, n, body.Length - n);

                LastHead = head.ToString();
                LastParams = ParseForm(LastHead, Encoding.UTF8.GetString(body));
                byte[] reply = Encoding.UTF8.GetBytes(Reply(LastHead.Split(' ')[1], LastParams));
                byte[] top = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: "
                    + reply.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(top, 0, top.Length);
                stream.Write(reply, 0, reply.Length);
            }
        }
    }

    private static Dictionary<string, string> ParseForm(string head, string body)
    {
        var form = new Dictionary<string, string>();
        if (head.Contains("multipart/form-data"))
            foreach (Match m in Regex.Matches(body, "name=\"([^\"]+)\"[^\r]*\r\n(?:[^\r]+\r\n)*\r\n([^\r]*)\r\n"))
                form[m.Groups[1].Value] = m.Groups[2].Value;
        else
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=');
                form[WebUtility.UrlDecode(kv[0])] = WebUtility.UrlDecode(kv[1]);
            }
        return form;
    }

    private static string Reply(string target, Dictionary<string, string> p)
    {
        Func<string, string> v = k => SecurityElement.Escape(p.TryGetValue(k, out string s) ? s : "");
        if (target.Contains("/appstore/getAppOrderList.xhtml"))
            return "<AppOrderListGetResponse><errorCode>0</errorCode><totalNum>1</totalNum><orderList><order>"
                + "<dealCode>" + v("orderId") + "</dealCode><buyerUin>" + v("userUin") + "</buyerUin><createTime>" + v("fromDate") + "</createTime>"
                + "<itemList><itemInfo><itemCode>" + v("itemId") + "</itemCode><itemName>app " + v("appId") + "</itemName><itemDealCount>1</itemDealCount></itemInfo></itemList>"
                + "</order></orderList></AppOrderListGetResponse>";
        if (target.Contains("/evaluation/getDealEvalList.xhtml"))
            return "<DealEvalListGetResponse><errorCode>0</errorCode><totalNum>1</totalNum><evalList><eval>"
                + "<replyerUin>" + v("sellerUin") + "</replyerUin><dealCode>" + v("dealCode") + "</dealCode>"
                + "<content>page " + v("pageIndex") + " of " + v("pageSize") + "</content></eval></evalList></DealEvalListGetResponse>";
        return "<error><errorCode>404</errorCode><errorMessage>unknown api " + SecurityElement.Escape(target) + "</errorMessage></error>";
    }
}
