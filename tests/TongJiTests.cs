/*
 * Tests for the statistics web service, run through a logged-in Client against rows each test
 * inserts itself. The constructor creates a fresh company with a USD rate of 7 and an EUR rate of
 * 8, plus an admin user, and logs that user in. The helpers then add shops, goods and orders for
 * that company, and each test compares the service's numbers, HTML tables or Excel files with sums
 * worked out from those rows. Order times come from an hour counter held per instance, so a test's
 * orders land one hour apart on their day.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using Xunit;

namespace TradeManage.Tests
{
    /// <summary>Statistics: order counts, sales money, courier discounts, reports; each test in a company of its own (USD 7, EUR 8 yuan).</summary>
    public class TongJiTests
    {
        /// <summary>
        /// Path prefix of the statistics service; Call puts it in front of each method name.
        /// </summary>
        const string S = "TongJi/TJ_CountServer.asmx/";
        static readonly DateTime Today = DateTime.Today;
        /// <summary>
        /// Field initialisers run once per instance, and xUnit makes a new instance for each test,
        /// so every test gets its own company and no other test's rows reach its figures.
        /// </summary>
        readonly int company = Client.SqlInt("insert into JC_Company (CompanyName, State) values ('tj', 1) returning CompanyID");
        readonly Client user;
        /// <summary>
        /// Starts at 8 in each instance and is bumped on each Order call, so a test's orders fall
        /// at 08:00, 09:00, 10:00 and so on. The fourth order lands at 11:00 even when it is on
        /// another day.
        /// </summary>
        int hour = 8;

        public TongJiTests()
        {
            string name = Client.Unique("tj");
            Client.Sql("insert into JC_UserInfo (CompanyId, UserName, Password, Name, UserType) values (@p0, @p1, 'pw', @p1, 'admin')", company, name);
            // Rates are yuan per unit, so 10 USD + 8 EUR = 70 + 64 = 134 yuan. The dollar figures
            // divide by 7, giving 134 / 7 = 19.14.
            Client.Sql("insert into JC_Money (CompanyId, MoneyCode, MoneyRate) values (@p0, 'USD', 7), (@p0, 'EUR', 8)", company);
            // The service sees this session's company, so every query below is scoped to it.
            user = Client.LogIn(name, "pw");
        }

        JToken Call(string method, object args = null) => user.Call(S + method, args);

        int Shop(string name, int dept = 0) => Client.SqlInt("insert into JC_Shop (CompanyId, ShopName, DeptId) values (@p0, @p1, @p2) returning ShopId", company, name, dept);

        /// <summary>An order of the company ordered and sent on day (today by default), each an hour after the one before; rev is a SQL set-list for DT_OrderXXInfo.</summary>
        int Order(int shop, decimal price, string money, int state = 1, string rev = "PostFee=0", int plat = 1, DateTime? day = null)
        {
            // OrderDate, PostDate and InDate all take @p4, so the order falls in the same hour
            // whichever of these dates a report filters on.
            int id = Client.SqlInt(@"insert into DT_OrderInfo (CompanyId, ShopId, PlatId, PlatOrderCode, OrderDate, PostDate, InDate, TotalPrice, MoneyCode, State)
                values (@p0, @p1, @p2, @p3, @p4, @p4, @p4, @p5, @p6, @p7) returning OrderId", company, shop, plat, Client.Unique("T"), (day ?? Today).AddHours(hour++), price, money, state);
            // The detail row is inserted empty and then updated with rev pasted in as raw SQL. rev
            // must therefore be a valid set-list for DT_OrderXXInfo; the default only sets PostFee
            // to 0.
            Client.Sql("insert into DT_OrderXXInfo (OrderId) values (@p0); update DT_OrderXXInfo set " + rev + " where OrderId=@p0", id);
            return id;
        }

        static string Code(int order) => (string)Client.Sql("select PlatOrderCode from DT_OrderInfo where OrderId=@p0", order);

        /// <summary>An order line; with price, the lot it locked (LockNum = num, PostPrice 1).</summary>
        static void Line(int order, int detail, int num, decimal? price = null)
        {
            int line = Client.SqlInt("insert into DT_OrderGoods (OrderId, DetailId, GoodsNum) values (@p0, @p1, @p2) returning Id", order, detail, num);
            // Without a price no lot row exists, so statements that cost goods from lots see 0 for
            // that line, as with the second order's lines in SalesMoneyRowsTotalsAndExcel.
            if (price != null) Client.Sql("insert into DT_OrderGoodsOutList (OrderGoodsId, OrderId, LockNum, Price, PostPrice) values (@p0, @p1, @p2, @p3, 1)", line, order, num, price);
        }

        /// <summary>Goods of the company (old code = code, supplier "sup" + code) with one SKU bought at 2 plus 0.5 post; returns (DetailId, code).</summary>
        (int detail, string code) Goods()
        {
            string code = Client.Unique("G");
            // The supplier id is "sup" plus the code, so a Supplier filter of "sup" finds it. The
            // supply code is "S" plus the code, which report 4 shows.
            int goods = Client.SqlInt("insert into HW_GoodsInfo (CompanyId, GoodsCode, GoodsOldCode, GoodsName, SupplierId, GoodsSupplyCode) values (@p0, @p1, @p1, 'cup', 'sup' || @p1, 'S' || @p1) returning GoodsId", company, code);
            return (Client.SqlInt("insert into HW_GoodsDetail (GoodsId, TypeCode, TypeDesc, Price, PostPrice) values (@p0, 'T', 'red', 2, 0.5) returning DetailId", goods), code);
        }

        static HSSFWorkbook Excel(JToken file)
        {
            // The services return a path relative to the web project's src folder, reached four
            // levels up from the test output folder. The workbook is read in full before the
            // stream closes.
            using (FileStream fs = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src", (string)file))) return new HSSFWorkbook(fs);
        }

        [Fact]
        public void OrderCountsByShopPlatformAndTurnover()
        {
            int a = Shop("A"), b = Shop("B");
            int o1 = Order(a, 10, "USD", rev: "PostFee=5");
            Order(a, 8, "EUR");
            Order(a, 100, "USD", state: 3);
            Order(b, 5, "USD", plat: 2, day: Today.AddDays(-1));
            Line(o1, 0, 2, 3);
            // Shop lists go to the count services as Id and Name pairs.
            object[] shops = { new { Id = a, Name = "A" }, new { Id = b, Name = "B" } };

            // the home page: ten days back to today, cancelled orders left out
            JArray series = JArray.Parse((string)Call("GetDefaultOrderCount", new { listshop = shops })["Data"]);
            // Index 10 is today and 9 is yesterday. Shop A has 2 today because the state 3 order
            // is not counted, and shop B has 1 yesterday only.
            Assert.Equal(new[] { 2m, 0m, 1m, 0m }, new[] { (decimal)series[0]["data"][10], (decimal)series[1]["data"][10], (decimal)series[1]["data"][9], (decimal)series[0]["data"][9] });

            // money in dollars by the company's rates: 10 USD + 8 EUR (64 yuan); by platform this month
            object NumCount(int platType, int countType, object list, int dateType, object dates, DateTime? s = null) => new
            {
                PlatType = platType, CountType = countType, listshop = list, DateType = dateType, DateList = dates, SDate = s ?? Today, EDate = Today
            };
            // PlatType 1 with CountType 2 sums money over today: 134 yuan / 7 = 19.14. The
            // cancelled order and yesterday's order are not counted.
            Assert.Equal(19.14m, (decimal)Call("GetOrderNumCount", NumCount(1, 2, shops, 1, null))["listData"][0]["Data"]);
            // A span from 31 days back to today is refused with an error text in place of data.
            Assert.Equal("日期范围不能超过31天", (string)Call("GetOrderNumCount", NumCount(1, 1, shops, 1, null, Today.AddDays(-31)))["Error"]);
            object month = new[] { new { DateName = "m", DateValue = Today.Month } }, quarter = new[] { new { DateName = "q", DateValue = (Today.Month + 2) / 3 } };
            // PlatType 2 groups by the listed platform ids. Platform 1 has two counted orders this
            // month; the plat 2 order is not in the list.
            Assert.Equal(2m, (decimal)Call("GetOrderNumCount", NumCount(2, 1, new[] { new { Id = 1, Name = "AE" } }, 2, month))["listData"][0]["Data"]);

            // turnover of the quarter in yuan: 70 + 64, cost 2 × (3 + 1) goods and 5 post, profit 121
            JToken price = Call("GetOrderPriceCount", new { PlatId = 0, ShopId = a, DateType = 3, DateList = quarter, SDate = (DateTime?)null, EDate = (DateTime?)null });
            // The three rows are turnover 134, cost 13 and profit 134 - 13 = 121. The cost is 2
            // goods × (lot price 3 + post 1) = 8, plus the order's PostFee of 5.
            Assert.Equal(new[] { 134m, 13m, 121m }, price["listData"].Select(d => (decimal)d["Data"]));
        }

        [Fact]
        public void SalesMoneyRowsTotalsAndExcel()
        {
            int shop = Shop("A");
            // With OffNum 0.5 the statements charge half of each order's PostFee: 3 × 0.5 = 1.5.
            int post = Client.SqlInt("insert into JC_ExpressPost (CompanyId, Name, OffNum) values (@p0, 'EUB', 0.5) returning ExpressPostID", company);
            var g = Goods();
            int one = Order(shop, 10, "USD", rev: "PostFee=3, Post=" + post), two = Order(shop, 8, "EUR", rev: "PostFee=3, Post=" + post);
            Line(one, g.detail, 2, 3);
            Line(two, g.detail, 1);
            Line(two, g.detail, 3);
            // ShopIds is a comma-ended id list, and PersonFee is taken off each order.
            object args = new { ShopIds = shop + ",", PersonFee = 3, SDate = Today, EDate = Today };

            // one line: 70 yuan less post 3 × 0.5, goods 2 × 3, their post 2 × 1 and the person fee;
            // two lines: the order's row (64 - 1.5 - 3), then its lines by their costs (no lots locked: 0)
            JArray rows = (JArray)Call("GetOrderSaleMoneyNew", args);
            // Rows come in this order: order one, order two, two's two lines, then the sums row.
            // The total 117 is 57.50 + 59.50, and the lines add 0. Values come back as formatted
            // strings, so their scale is asserted too: "3.0" but "57.50".
            Assert.Equal(new[] { "57.50", "1.50", "3.0", "59.50", "0.00", "0.00", "117.00" }, new[] { rows[0]["FactMoney"], rows[0]["PostFee"], rows[0]["PersonMoney"], rows[1]["FactMoney"], rows[2]["FactMoney"], rows[3]["FactMoney"], rows[4]["FactMoney"] }.Select(v => (string)v));
            Assert.Equal(new[] { Code(two), "", "合计：" }, new[] { rows[1]["PlatOrderCode"], rows[1]["GoodsCode"], rows[4]["TrackCode"] }.Select(v => (string)v));

            // the older statement costs the goods at the SKU's prices: 2 × 2 and 2 × 0.5
            rows = (JArray)Call("GetOrderSaleMoney", args);
            // 60.50 = 70 - 1.5 - 4 - 1 - 3.
            Assert.Equal(new[] { "4.00", "1.00", "60.50" }, new[] { rows[0]["GoodsFee"], rows[0]["GNPostFee"], rows[0]["FactMoney"] }.Select(v => (string)v));

            foreach (string excel in new[] { "ExcelOrderSaleMoney", "ExcelOrderSaleMoneyNew" })
            {
                NPOI.SS.UserModel.ISheet sheet = Excel(Call(excel, args)).GetSheetAt(0);
                // Both exports give a header row, order one in row 1 and the sums label in row 5,
                // column 7.
                Assert.Equal(new[] { "订单号", Code(one), "合计：" }, new[] { sheet.GetRow(0).GetCell(1), sheet.GetRow(1).GetCell(1), sheet.GetRow(5).GetCell(7) }.Select(c => c.StringCellValue));
            }
        }

        [Fact]
        public void CourierDiscountsAndPersonFee()
        {
            int post = Client.SqlInt("insert into JC_ExpressPost (CompanyId, Name) values (@p0, 'EUB') returning ExpressPostID", company);
            // A company with no saved person fee reads 2.
            Assert.Equal(2m, (decimal)Call("GetPersonFee"));
            Call("SaveExpressOff", new { list = new[] { new { ExpressPostID = post, OffNum = 0.8 } }, PersonFee = 4 });
            // This save, with an empty list and a negative fee, leaves both the 0.8 discount and
            // the fee of 4 as they were.
            Call("SaveExpressOff", new { list = new object[0], PersonFee = -1 });
            Assert.Equal(0.8m, (decimal)Call("GetExpressOff").Single()["OffNum"]);
            Assert.Equal(4m, (decimal)Call("GetPersonFee"));
        }

        [Fact]
        public void ReportsWithSumsColoursAndExcel()
        {
            int dept = Client.SqlInt("insert into JC_DepartMent (CompanyId, DeptName) values (@p0, 'Dept') returning DeptId", company);
            int shop = Shop("ShopA", dept);
            var g = Goods();
            // Three planned for the SKU, which feeds the stock report compared in tables[2].
            Client.Sql("update HW_GoodsDetail set GoodsPlanNum=3 where DetailId=@p0", g.detail);
            // The shop's ODR for today, which report 1 prints as 0.5000.
            Client.Sql("insert into JC_ShopData (ShopId, ODR, InDate) values (@p0, 0.5, @p1)", shop, Today.AddHours(8));
            // Both orders share one customer id, so report 3 with SNum 2 lists c1.
            int o1 = Order(shop, 10, "USD", rev: "RevMail='m@x', RevName='Ann', CustomID='c1'"), o2 = Order(shop, 8, "EUR", rev: "RevMail='m@x', RevName='Ann', CustomID='c1'");
            Line(o1, g.detail, 2);
            Line(o2, g.detail, 1);
            string reason = Client.Unique("R");
            // The unique reason lets report 6's Reason1 filter match only this 150 refund.
            Client.Sql("insert into DT_OrderSaleBack (OrderId, BackDate, InDate, BackMoney, BackReason1) values (@p0, @p1, @p1, 150, @p2)", o1, Today.AddHours(9), reason);

            // shop day sales: 2 orders, 19.14 dollars, 134 yuan, the shop's ODR of the day, and the sums row
            string html = (string)Call("GetReportTable1", new { InDate = Today, DeptId = dept, ShopId = 0, PlatId = 0, MoneyCode = "0" });
            foreach (string cell in new[] { "'>ShopA</td>", "'>2</td>", "'>19.14</td>", "'>134.00</td>", "'>0.5000</td>", "<td>合计：</td><td></td><td>2</td><td>19.14</td><td>134.00</td>" })
                Assert.Contains(cell, html);

            object range = new { SDate = Today, EDate = Today, PlatId = 0, ShopId = 0 };
            // Merges each report's own filters into a copy of the shared date and shop range.
            JObject With(object extra) { JObject o = JObject.FromObject(range); o.Merge(JObject.FromObject(extra)); return o; }
            string[] tables =
            {
                (string)Call("GetReportTable2", With(new { GoodsCode = g.code })),
                (string)Call("GetReportTable3", With(new { SNum = 2, ENum = (int?)null })),
                (string)Call("GetReportTable4", With(new { Supplier = "sup", GoodsCode = g.code })),
                (string)Call("GetReportTable6", With(new { Reason1 = reason, Reason2 = "0", Reason3 = "0", DeptId = dept })),
                (string)Call("GetReportTable8", With(new { Supplier = "sup", GoodsCode = g.code })),
                (string)Call("GetReportTable10", With(new { Date1 = Today })),
            };
            // sold 3 in 2 orders of 18; one returning buyer; short of 3 (red); 150 paid back (red); per SKU today and over the days
            Assert.Contains("<td>合计：</td><td></td><td></td><td></td><td></td><td>3</td><td>2</td><td>18.00</td>", tables[0]);
            Assert.Contains("'>c1</td>", tables[1]);
            // These checks match raw markup, style and rowindex attributes included, so any change
            // to the generated HTML breaks them.
            Assert.Contains("style='color:red' rowindex='6' rowtr='0'>-3</td>", tables[2]);
            Assert.Contains("'>S" + g.code + "</td>", tables[2]);
            Assert.Contains("style='color:red' rowindex='6' rowtr='0'>150.00</td>", tables[3]);
            Assert.Contains("'>" + Today.ToString("yyyy-MM-dd") + "</td>", tables[3]);
            Assert.Contains("'>ShopA</td><td  rowindex='2' rowtr='0'>" + g.code + "</td>", tables[4]);
            Assert.Contains("<td>合计：</td><td></td><td>2</td><td>18.00</td><td>2</td><td>18.00</td>", tables[5]);

            // Report 3 defines five columns.
            Assert.Equal(5, Call("GetReportCols", new { ReportId = 3 }).Count());
            Assert.Equal(new[] { 1, 2, 3, 4, 6, 8, 10 }, Call("GetReportList").Select(r => (int)r["ReportId"]));

            // report 1 as Excel (its query takes every price as dollars: 18 × 7): its columns for Excel, the sums row under the first text column
            NPOI.SS.UserModel.ISheet sheet = Excel(Call("GetReportExcel", new { InDate = Today })).GetSheetAt(0);
            // Row 0 holds the headers and row 1 the shop. Row 2 holds the sums label, the count 2
            // in column 1 and 126.00 in column 3.
            Assert.Equal(new[] { "店铺", "ShopA", "合计：", "2", "126.00" }, new[] { sheet.GetRow(0).GetCell(0), sheet.GetRow(1).GetCell(0), sheet.GetRow(2).GetCell(0), sheet.GetRow(2).GetCell(1), sheet.GetRow(2).GetCell(3) }.Select(c => c.StringCellValue));
        }
    }
}
