// README example: both DalvaVio clients against the stand-in server. Run from tests/DalvaVio.Tests/bin/Debug:
//   csharp -r:DalvaVio.dll -r:DalvaVio.Tests.dll ../../readme-example.csx
using System.Net; using DalvaVio; using DalvaVio.Parser; using DalvaVio.Request; using DalvaVio.Response;
var server = new StandInServer();                          // stand-in marketplace server on 127.0.0.1
var v1 = new ApiClient("100", "secret", "123", "token");   // v1 takes its URL as an argument
v1.addParamInStringField("orderId", "9");
bool sent = v1.invokeApi(server.Url + "appstore/getAppOrderList.xhtml?charset=utf-8&format=xml");
var orders = new TopXmlParser<AppOrderListGetResponse>().Parse(v1.ToString());
Console.WriteLine("v1: order " + orders.OrderList[0].DealCode + " of " + orders.TotalNum);
WebRequest.DefaultWebProxy = new WebProxy(server.Url);     // v2 keeps its fixed URLs; the stand-in is its proxy
var v2 = new RalsaVelClient("app1", "key1", "123", "token");
var evals = v2.Execute(new DealEvalListGetRequest { SellerUin = "123", DealCode = "D1" });
Console.WriteLine("v2: review of deal " + evals.EvalList[0].DealCode + ": " + evals.EvalList[0].Content);
