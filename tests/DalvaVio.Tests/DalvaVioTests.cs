using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using DalvaVio;
using DalvaVio.Parser;
using DalvaVio.Request;
using DalvaVio.Response;
using Xunit;

public class DalvaVioTests : IDisposable
{
    private readonly StandInServer server = new StandInServer();
    private readonly IWebProxy savedProxy = WebRequest.DefaultWebProxy;

    public void Dispose()
    {
        WebRequest.DefaultWebProxy = savedProxy;
        server.Dispose();
    }

    private static string Md5(string s)
    {
        using (MD5 md5 = MD5.Create())
            return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLower();
    }

    [Fact]
    public void ApiClient_PostsSignedMultipartAndKeepsReply()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "picture");
        ApiClient client = new ApiClient();
        client.SetSpid("100");
        client.SetSKey("secret");
        client.SetUin(123);
        client.SetToken("tk");
        client.addParamInStringField("orderId", "9");
        client.addParamInFileField("pic", file);

        Assert.True(client.invokeApi(server.Url + "appstore/getAppOrderList.xhtml?charset=utf-8&format=xml"));

        // Sorted keys, URL query included, the file left out of the sign: apiName + k1v1k2v2... + key.
        string sign = Md5("appstore.getAppOrderList" + "charsetutf-8formatxmlorderId9spid100tokentkuin123" + "secret");
        Assert.Contains("sign: " + sign, server.LastHead);
        Assert.Equal("picture", server.LastParams["pic"]);
        Assert.Equal(HttpStatusCode.OK, client.GetLastStatusCode());
        Assert.Equal(client.ToString(), client.GetLastResponseContentString());
        Assert.Equal(client.ToString(), client.GetLastResponseContentStringByASCII());
        AppOrderListGetResponse rsp = new TopXmlParser<AppOrderListGetResponse>().Parse(client.ToString());
        Assert.Equal("9", rsp.OrderList[0].DealCode);
    }

    [Fact]
    public void ApiClient_UnreachableServer_ReturnsFalseWithErrorXml()
    {
        string url = server.Url;
        server.Dispose();
        ApiClient client = new ApiClient("100", "secret", "123", "tk");

        Assert.False(client.invokeApi(url + "appstore/getAppOrderList.xhtml"));
        Assert.Contains("<errorCode>999999</errorCode>", client.ToString());
        Assert.Equal("", client.GetLastResponseContentString());
        Assert.Equal("", client.GetLastResponseContentStringByASCII());
        Assert.Equal("", client.GetLastResponseContentStringByUNICODE());
    }

    [Fact]
    public void RalsaVelClient_AppOrderList_GoesToFixedUrlAndParsesOrders()
    {
        WebRequest.DefaultWebProxy = new WebProxy(server.Url);
        RalsaVelClient client = new RalsaVelClient("app1", "key1", "123", "tk");
        AppOrderListGetRequest request = new AppOrderListGetRequest
        {
            UserUin = "555", AppId = 7, ItemId = 42, OrderId = 9, FromDate = new DateTime(2015, 5, 13, 8, 0, 0), PageSize = 10
        };

        AppOrderListGetResponse rsp = client.Execute(request);

        Assert.StartsWith("POST http://api.ralsavel.com/appstore/getAppOrderList.xhtml?charset=utf-8&format=xml ", server.LastHead);
        Assert.False(server.LastParams.ContainsKey("url"));
        Assert.False(server.LastParams.ContainsKey("toDate"));
        Assert.Equal("123", server.LastParams["uin"]);
        Assert.Equal(0, rsp.ErrorCode);
        Assert.Equal("9", rsp.OrderList[0].DealCode);
        Assert.Equal("555", rsp.OrderList[0].BuyerUin);
        Assert.Equal("2015-05-13 08:00:00", rsp.OrderList[0].CreateTime);
        Assert.Equal("42", rsp.OrderList[0].DealItemList[0].ItemCode);
        Assert.Contains("<dealCode>9</dealCode>", client.Body);
    }

    [Fact]
    public void RalsaVelClient_DealEvalList_ClampsPagingAndParsesReviews()
    {
        WebRequest.DefaultWebProxy = new WebProxy(server.Url);
        RalsaVelClient client = new RalsaVelClient("app1", "key1", "123", "tk");
        DealEvalListGetRequest request = new DealEvalListGetRequest { SellerUin = "123", DealCode = "D1", PageIndex = 0, PageSize = 35 };

        DealEvalListGetResponse rsp = client.Execute(request, null);

        Assert.StartsWith("POST http://api.ralsavel.com/evaluation/getDealEvalList.xhtml?charset=utf-8&format=xml ", server.LastHead);
        Assert.Equal("D1", rsp.EvalList[0].DealCode);
        Assert.Equal("123", rsp.EvalList[0].ReplyerUin);
        Assert.Equal("page 1 of 20", rsp.EvalList[0].Content);
    }
}
