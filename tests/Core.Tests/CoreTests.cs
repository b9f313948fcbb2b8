using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Core.Tests
{
    /// <summary>
    /// The core libraries' jobs through the BLL against the local MariaDB (scripts/db.sh start).
    /// </summary>
    public class CoreTests
    {
        private static readonly string Tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        private static TradeInfo NewTrade(string tradeNo, int shopId)
        {
            return new TradeInfo
            {
                TradeNo = tradeNo, ShopId = shopId, ShopType = "Custom", ShopIdent = "shop" + Tag,
                BuyerIdent = "buyer" + Tag, BuyerName = "张三", ReceiverName = "张三", ReceiverMobile = "13800000000",
                ReceiverState = "浙江省", ReceiverCity = "杭州市", ReceiverDistrict = "西湖区", ReceiverAddress = "文三路 1 号",
                SellerRemark = "卖家备注", BuyerRemark = "买家备注", GoodsAmount = 2, PostFee = 5, TotalCash = 100,
                CreateTime = DateTime.Now, LastUpdateTime = DateTime.Now, PayTime = DateTime.Now,
                EndTime = ConstInfo.MySqlMaxDate, ConsignTime = ConstInfo.MySqlMaxDate, StateInt = 1, Visible = true,
            };
        }

        [Fact]
        public void TradeWithOrdersIsAddedQueriedAndPrinted()
        {
            var bll = new Trade();
            int tradeId = bll.Add(NewTrade("T" + Tag, 1));
            Assert.True(tradeId > 0);
            new Order().Add(new OrderInfo { TradeId = tradeId, OrderNo = "1" + DateTime.Now.Ticks % 100000, ItemName = "杯子", SellCode = "SC1", DealCount = 2, DealPrice = 47.5 });
            Assert.Equal("杯子", new Order().GetByTradeId(tradeId).Single().ItemName);

            var trade = bll.GetModelList("TradeId=" + tradeId, true).Single();
            Assert.Equal("T" + Tag, trade.TradeNo);
            Assert.Equal("SC1", trade.GoodsSellCode);

            trade.PrintNo = "P1"; trade.DlyBillNo = "YT" + Tag; trade.DlyForm = "圆通";
            Assert.True(bll.UpdatePrintNo(trade));
            trade.DlyBillStatus = 1;
            Assert.True(bll.UpdatePrintStatus(trade));
            var printed = bll.GetModel(tradeId);
            Assert.Equal("YT" + Tag, printed.DlyBillNo);
            Assert.Equal(1, printed.DlyBillStatus);

            // A second Add of the same TradeNo and shop updates the row instead of inserting one.
            var again = NewTrade("T" + Tag, 1);
            again.TradeId = tradeId; again.SellerRemark = "改了";
            Assert.Equal(tradeId, bll.Add(again));
            Assert.Equal(1, bll.GetTradeCount("TradeNo='T" + Tag + "'"));
        }

        [Fact]
        public void TradeBatchCountsATradeThatWasNotStoredAsFailed()
        {
            var stored = NewTrade("BA" + Tag, 7);
            stored.Orders = new List<OrderInfo>();
            var tooLong = NewTrade("BB" + Tag, 7);
            tooLong.Orders = new List<OrderInfo>();
            tooLong.GoodsTitle = new string('杯', 256);
            Assert.Equal(Tuple.Create(1, 1), new Trade().Add(new List<TradeInfo> { stored, tooLong }));
            Assert.Equal(1, new Trade().GetTradeCount("TradeNo IN ('BA" + Tag + "', 'BB" + Tag + "')"));
        }

        [Fact]
        public void ShopIsAddedAndFoundByTypeAndIdent()
        {
            var bll = new Shop();
            var shop = new ShopInfo { ShopType = "Custom", ShopIdent = "s" + Tag, ShopName = "店铺" + Tag, CreateTime = DateTime.Now, LastDownloadTrade = DateTime.Now, LastDownloadGoods = DateTime.Now, RefreshTime = DateTime.Now };
            shop.ShopId = bll.Add(shop);
            Assert.True(bll.Exists("Custom", "s" + Tag));
            Assert.Equal("店铺" + Tag, bll.GetBy("Custom", "s" + Tag).ShopName);
            bll.VirtualDelete(shop.ShopId);
            Assert.DoesNotContain(bll.GetNotDeletedList(), s => s.ShopId == shop.ShopId);
        }

        [Fact]
        public void CourierCompanyIsAddedUpdatedAndDeleted()
        {
            var bll = new DlyCorp();
            int id = bll.Add(new DlyCorpInfo { Name = "快递" + Tag, TBCode = "TB" + Tag });
            Assert.Equal(id, bll.GetByTBCode("TB" + Tag).CorpId);
            var corp = bll.GetBy(id);
            corp.Name = "快递改" + Tag;
            Assert.True(bll.Update(corp));
            Assert.True(bll.Exists("快递改" + Tag));
            Assert.True(bll.Delete(id));
            Assert.False(bll.Exists("快递改" + Tag));
        }

        [Fact]
        public void PackagesAreMadeFromTradesAndTakeAnotherTradesRemarks()
        {
            var trades = new Trade();
            var first = NewTrade("PA" + Tag, 2);
            first.TradeId = trades.Add(first);
            var second = NewTrade("PB" + Tag, 2);
            second.SellerRemark = "第二单";
            second.Orders = new List<OrderInfo>();
            second.TradeId = trades.Add(second);

            var order = new OrderInfo { TradeId = first.TradeId, OrderNo = "2" + DateTime.Now.Ticks % 100000, ItemName = "碗", DealCount = 1 };
            order.OrderId = new Order().Add(order);
            first.Orders = new List<OrderInfo> { order };

            var bll = new Package();
            var groups = new Dictionary<int, List<TradeInfo>> { { first.TradeId, new List<TradeInfo> { first } } };
            Assert.Equal(1, bll.CreatePackage(new List<Tuple<string, TradeInfo>> { Tuple.Create("M" + Tag, first) }, groups));
            long mergedId = trades.GetModel(first.TradeId).MergedId;
            var package = bll.GetByMergedId(mergedId).Single();
            Assert.Equal(first.ReceiverAddress, package.ReceiverAddress);

            package.SellerRemark = "卖家备注";
            Assert.True(bll.AddTradeToPackage(package, second));
            Assert.Equal("卖家备注；第二单", package.SellerRemark);
            Assert.Equal(10m, package.PostFee);
            Assert.Contains(second.TradeId, trades.GetTradeIdsByMergedId(mergedId));
        }

        [Fact]
        public void TradeAddedToPackageKeepsItsItemQuantity()
        {
            var trades = new Trade();
            var first = NewTrade("QA" + Tag, 4);
            first.Orders = new List<OrderInfo>();
            first.TradeId = trades.Add(first);
            var second = NewTrade("QB" + Tag, 4);
            second.TradeId = trades.Add(second);
            var order = new OrderInfo { TradeId = second.TradeId, OrderNo = "3" + DateTime.Now.Ticks % 100000, ItemName = "盘", ItemCode = "G" + Tag, DealCount = 3 };
            order.OrderId = new Order().Add(order);
            second.Orders = new List<OrderInfo> { order };

            var bll = new Package();
            var groups = new Dictionary<int, List<TradeInfo>> { { first.TradeId, new List<TradeInfo> { first } } };
            bll.CreatePackage(new List<Tuple<string, TradeInfo>> { Tuple.Create("Q" + Tag, first) }, groups);
            var package = bll.GetByMergedId(trades.GetModel(first.TradeId).MergedId).Single();
            Assert.True(bll.AddTradeToPackage(package, second));
            Assert.Equal(3, new PackageItem().GetByPackageId(package.PackageId).Single().DealCount);
        }

        [Fact]
        public void ThreePlTradeNumberPast32BitsIsListed()
        {
            long tradeNo = 5000000000L + DateTime.Now.Ticks % 1000000000L;
            MySqlHelperUtil.ExecuteNonQuery(Zenmetra.DAL.DbAccess.BelrariaConnString, System.Data.CommandType.Text,
                "INSERT INTO threepltrade (TradeNo, ShopId, MergedId) VALUES (" + tradeNo + ", 6, " + tradeNo + ")");
            var dal = new Zenmetra.DAL.ThreePlTrade();
            Assert.Equal(new[] { tradeNo }, dal.GetTradeNoList("TradeNo=" + tradeNo).Select(n => (long)n));
            Assert.Equal(new[] { tradeNo }, dal.GetTradeIdsByMergedId(tradeNo).Select(n => (long)n));
        }

        [Fact]
        public void ThreePlTradeSoftDeletedIsRestored()
        {
            long tradeNo = 6000000000L + DateTime.Now.Ticks % 1000000000L;
            MySqlHelperUtil.ExecuteNonQuery(Zenmetra.DAL.DbAccess.BelrariaConnString, System.Data.CommandType.Text,
                "INSERT INTO threepltrade (TradeNo, ShopId) VALUES (" + tradeNo + ", 6)");
            var dal = new Zenmetra.DAL.ThreePlTrade();
            Assert.True(dal.Delete(new[] { tradeNo }, true));
            Assert.True(dal.RevertDelete(new[] { tradeNo }));
            Assert.Equal(1L, Convert.ToInt64(MySqlHelperUtil.ExecuteScalar(Zenmetra.DAL.DbAccess.BelrariaConnString, System.Data.CommandType.Text,
                "SELECT COUNT(*) FROM threepltrade WHERE IsDelete=0 AND TradeNo=" + tradeNo)));
        }

        [Fact]
        public void AppSettingIsWrittenThenChanged()
        {
            var bll = new AppConfig();
            bll.SetConfig("K" + Tag, "1", 0);
            bll.SetConfig("K" + Tag, "2", 0);
            Assert.Equal("2", bll.GetByKey("K" + Tag, 0).CValue);
        }

        [Fact]
        public void CompletedTradeBecomesMemberHistory()
        {
            var trade = NewTrade("H" + Tag, 3);
            trade.StateInt = (int)EnumTradeStatus.Completed;
            using (var conn = new MySql.Data.MySqlClient.MySqlConnection(Zenmetra.DAL.DbAccess.BelrariaConnString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    Assert.Equal("buyer" + Tag, new HisMember().SaveHisMember(trade, trans).MemberIdent);
                    trans.Commit();
                }
                using (var trans = conn.BeginTransaction())
                {
                    Assert.Equal("张三", new HisMember().GetBy(3, "Custom", "buyer" + Tag, trans).MemberName);
                }
            }
        }

        [Fact]
        public void NullColumnsReadAsDefaults()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("Name"); table.Columns.Add("Time", typeof(DateTime)); table.Columns.Add("Flag", typeof(bool));
            var row = table.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value);
            Assert.Equal("", MySqlHelperUtil.GetString(row, "Name"));
            Assert.Equal(ConstInfo.MySqlMaxDate, row.GetDateTime("Time", ConstInfo.MySqlMaxDate));
            Assert.False(row.GetBoolean("Flag", false));
            Assert.Equal(0, row.GetInt("Missing"));
        }

        [Fact]
        public void IniKeepsOtherKeysAndFallsBackToDefaults()
        {
            string file = Path.Combine(Path.GetTempPath(), Tag, "service.ini");
            Assert.Equal("3318", IniAccess.GetString(file, "DB", "DbPort", "3318"));
            IniAccess.WriteString(file, "DB", "DbServer", "127.0.0.1");
            IniAccess.WriteString(file, "DB", "DbPort", "3400");
            IniAccess.WriteString(file, "db", "dbport", "3401");
            Assert.Equal("3401", IniAccess.GetString(file, "DB", "DbPort", ""));
            IniAccess.DelKey(file, "DB", "DbPort");
            Assert.Equal("x", IniAccess.GetString(file, "DB", "DbPort", "x"));
            Assert.Equal("127.0.0.1", IniAccess.GetString(file, "DB", "DbServer", ""));
        }

        [Fact]
        public void DesRoundTripsAndPlaceholderGivesEmptyPassword()
        {
            Assert.Equal("秘密", Security.DecryptDES(Security.EncryptDES("秘密", "k3y!k3y!"), "k3y!k3y!"));
            Assert.Equal("", Security.DecryptDES("<encrypted-db-password>", "<des-key>"));
            Assert.Equal(DateTime.Now.Date, DateTime.Now.Date.Ext_ToTimestamp().Ext_ToDateTime());
        }
    }
}
