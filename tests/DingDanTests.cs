/*
 * Integration tests for the order service's list, matching and stock-lock methods. Each test seeds
 * its own rows through the static SQL helpers and then calls the service as a logged-in admin.
 * List calls start from a shared all-filters-off template, and the test's own values are merged
 * over it. Ids turns a result into OrderIds in the order returned, so equality checks also pin the
 * service's sort order. Tests that change company-wide rows (level config, sync lock) undo them in
 * finally blocks so later tests see the defaults.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TradeManage.Tests
{
    public class DingDanTests
    {
        /// <summary>
        /// Path prefix of the order web service; Call puts it in front of each method name.
        /// </summary>
        const string S = "DingDan/DD_OrderService.asmx/";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test logs in once and reuses that
        /// client for every call it makes.
        /// </summary>
        readonly Client admin = Client.LogIn();

        JToken Call(string method, object args = null) => admin.Call(S + method, args);

        /// <summary>Every list parameter at its "no filter" value; the service takes the ones it has.</summary>
        static readonly JObject NoFilter = JObject.FromObject(new
        {
            PlatType = 0, ShopId = 0, DateType = 0, SDate = (DateTime?)null, EDate = (DateTime?)null, TjType = 0, Name = "", PrintState = -1, MateState = -1, MoneyState = -1,
            OutDays = 0, State = -1, IsSku = 0, IsError = 0, IsDetail = 1, HBOrder = 0, PageIndex = 1, PageSize = 10, DeptId = 0, IsSD = 0, SaleState = 0, WLId = 0,
            IsWeight = 0, PostId = 0, IsAddr = -1, BackState = -1, PostState = 0, SortId = 0, TrackState = -1, ExpressState = -1, PostInfo = "-全部-", Addr = -1
        });

        /// <summary>
        /// Builds the request from the NoFilter template plus the caller's values. For example,
        /// List("GetListOrder", new { TjType = 2, Name = name, PageSize = 1 }) sends PageSize 1 and
        /// keeps the other 30 keys at their no-filter values.
        /// </summary>
        JToken List(string method, object args)
        {
            // Merge changes the object it is called on, so the shared static template is cloned
            // first. Without the clone, one call's filters would stay in NoFilter and affect every
            // later list call.
            JObject a = (JObject)NoFilter.DeepClone();
            a.Merge(JObject.FromObject(args));
            return Call(method, a);
        }

        /// <summary>
        /// Keeps the order of DataSource, so a check such as new[] { o2, o1 } asserts both which
        /// orders come back and in what order.
        /// </summary>
        static int[] Ids(JToken list) => list["DataSource"].Select(o => (int)o["OrderId"]).ToArray();

        /// <summary>An order of company 1 with its receiver row; order and rev are SQL set-lists for DT_OrderInfo and DT_OrderXXInfo.</summary>
        internal static int Order(string order = "State=1", string rev = "Post=0", string code = null)
        {
            // PlatOrderCode is unique unless the caller passes a code. Tests that share one code
            // can then find their orders with TjType 1 and that code.
            int id = Client.SqlInt("insert into DT_OrderInfo (CompanyId, PlatId, PlatOrderCode, OrderDate, InDate) values (1, 1, @p0, now(), now()) returning OrderId", code ?? Client.Unique("P"));
            // The order and rev strings become part of the SQL text itself, so text values need
            // their own quotes, as in "RevName='x'". The receiver row is inserted before the
            // updates so that the DT_OrderXXInfo update has a row to change.
            Client.Sql("insert into DT_OrderXXInfo (OrderId) values (@p0); update DT_OrderInfo set " + order + " where OrderId=@p0; update DT_OrderXXInfo set " + rev + " where OrderId=@p0", id);
            return id;
        }

        /// <summary>
        /// A detail of 0 is stored as NULL, which leaves the goods line unmatched for the matching
        /// tests. A null sku is stored as an empty string.
        /// </summary>
        internal static void Line(int order, int detail, int num = 1, string sku = null, string name = "货") =>
            Client.Sql("insert into DT_OrderGoods (OrderId, DetailId, GoodsNum, GoodsSKU, GoodsName) values (@p0, @p1, @p2, @p3, @p4)", order, detail == 0 ? (object)DBNull.Value : detail, num, sku ?? "", name);

        /// <summary>A goods item with one SKU (SKU1 = code + "-S"); returns (DetailId, code).</summary>
        internal static (int detail, string code) Goods(int sort = 0)
        {
            string code = Client.Unique("G");
            // The sort argument goes into SortId, which lets the courier test filter orders by a
            // sort that no other goods item uses.
            int goods = Client.SqlInt("insert into HW_GoodsInfo (CompanyId, GoodsCode, GoodsName, State, SortId) values (1, @p0, '货', 1, @p1) returning GoodsId", code, sort);
            return (Client.SqlInt("insert into HW_GoodsDetail (GoodsId, SKU1) values (@p0, @p1) returning DetailId", goods, code + "-S"), code);
        }

        /// <summary>A courier service of company 1 whose courier prints with template "tpl"; returns its id.</summary>
        internal static int Post(string name)
        {
            // The template name 'tpl' belongs to the courier row, and the print list later reads
            // it back as PrintTemplateName.
            int express = Client.SqlInt("insert into JC_Express (Name, PrintTemplateName) values ('e', 'tpl') returning ExpressID");
            return Client.SqlInt("insert into JC_ExpressPost (CompanyId, ExpressID, Name) values (1, @p0, @p1) returning ExpressPostID", express, name);
        }

        [Fact]
        public void OrderListFiltersPagesAndCounts()
        {
            // All three orders share one receiver name and one shop. Only State and OrderCode
            // differ, so each assertion isolates a single filter.
            string name = Client.Unique("收件人"), code = Client.Unique("OC");
            int dept = Client.SqlInt("insert into JC_DepartMent (CompanyId, DeptName) values (1, 'd') returning DeptId");
            int shop = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName, DeptId) values (1, 's', @p0) returning ShopId", dept);
            int o1 = Order("State=1, ShopId=" + shop + ", OrderCode='" + code + "'", "RevName='" + name + "'");
            int o2 = Order("State=2, ShopId=" + shop, "RevName='" + name + "'");
            Order("State=0, ShopId=" + shop + ", OrderCode='" + code + "'", "RevName='" + name + "'");
            Line(o2, 0);

            // With PageSize 1, RowCount still counts both matching orders (the State 0 order is
            // not counted), but only one row is returned: o2, the one listed first.
            JToken page = List("GetListOrder", new { TjType = 2, Name = name, PageSize = 1 });
            Assert.Equal(2, (int)page["RowCount"]);
            Assert.Equal(new[] { o2 }, Ids(page));
            // o2 is the only order given a goods line, so its GoodsList has exactly one entry.
            Assert.Single(page["DataSource"][0]["GoodsList"]);
            // the order-number group stays apart from the other filters: the State 0 order with the same OrderCode is not listed
            Assert.Equal(new[] { o1 }, Ids(List("GetListOrder", new { TjType = 1, Name = code })));
            // an empty search text searches nothing
            Assert.Equal(new[] { o2, o1 }, Ids(List("GetListOrder", new { ShopId = shop, TjType = 1, Name = "" })));
            // Order stamps OrderDate with now(), so an end date of yesterday under DateType 1
            // leaves nothing to list.
            Assert.Empty(Ids(List("GetListOrder", new { ShopId = shop, DateType = 1, EDate = DateTime.Today.AddDays(-1) })));

            // One track code has a weight and one does not. The TM list renders a code with a
            // weight as code + "重量" + weight + "g;" and a code without one as just code + ";".
            Client.Sql("insert into DT_TrackCodeApply (OrderId, TrackCode, Weight) values (@p0, 'A', 120), (@p0, 'B', null)", o1);
            // The DeptId filter reaches these orders through the department of their shop.
            JToken tm = List("GetListOrderForTM", new { DeptId = dept });
            Assert.Equal(new[] { o2, o1 }, Ids(tm));
            // Index 1 is o1, because the assertion above shows o2 listed first.
            Assert.Equal("A重量120g;B;", (string)tm["DataSource"][1]["TrackInfo"]);
        }

        [Fact]
        public void StateListsAndProblemOrders()
        {
            var g = Goods();
            string cc = Client.Unique("C");
            int dept = Client.SqlInt("insert into JC_DepartMent (CompanyId, DeptName) values (1, 'd') returning DeptId");
            int shop = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName, DeptId) values (1, 's', @p0) returning ShopId", dept);
            // sent and ok share a country code, but only sent has State 2. The TjType 4 search by
            // country code therefore tells the state list apart from the general list.
            int sent = Order("State=2, PostState=1", "CountryCode='" + cc + "'");
            int err = Order("State=1, ShopId=" + shop, "ErrorInfo='地址不对'");
            int post = Order("State=1, ShopId=" + shop, "PostError='退件'");
            int ok = Order("State=1", "CountryCode='" + cc + "'");
            // All four orders carry the same goods line, so TjType 7 with the goods code matches
            // every one of them before the other filters apply.
            foreach (int o in new[] { sent, err, post, ok }) Line(o, g.detail);

            Assert.Equal(new[] { sent }, Ids(List("GetListStateOrder", new { State = 1, TjType = 7, Name = g.code })));
            Assert.Equal(new[] { sent }, Ids(List("GetListStateOrder", new { State = 1, TjType = 4, Name = cc })));
            // Without IsError, the error list holds the three State 1 orders, newest first, and
            // leaves out the State 2 order.
            Assert.Equal(new[] { ok, post, err }, Ids(List("GetErrorListOrder", new { TjType = 7, Name = g.code })));
            // IsError 1 keeps only the order with an ErrorInfo text; IsError 6 below keeps only
            // the one with a PostError text.
            Assert.Equal(new[] { err }, Ids(List("GetErrorListOrder", new { IsError = 1, TjType = 7, Name = g.code })));
            Assert.Equal(new[] { post }, Ids(List("GetErrorListOrderForTM", new { IsError = 6, DeptId = dept })));
        }

        [Fact]
        public void WeightAndMatchingLists()
        {
            var g = Goods();
            string postName = Client.Unique("E");
            int post = Post(postName);
            // The two shops differ only in LevelGrade (1 and 5), which the level-config sort below
            // depends on.
            int low = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName, LevelGrade) values (1, 's', 1) returning ShopId");
            int high = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName, LevelGrade) values (1, 's', 5) returning ShopId");
            int o1 = Order("State=1, OrderLevel=2, ShopId=" + high, "Post=" + post + ", TrackCode='T1', TotalWeight=3.5");
            int o2 = Order("State=1, ShopId=" + low);
            Line(o1, g.detail); Line(o2, g.detail);

            JToken weight = List("GetListOrderWeightGoods", new { State = 1, MateState = 0, TjType = 7, Name = g.code });
            Assert.Equal(new[] { o2, o1 }, Ids(weight));
            Assert.Equal(postName, (string)weight["DataSource"][1]["PostInfo"]);
            // The Excel export returns a path relative to the web project. The file is opened from
            // the src folder four levels above the test binaries. Row 1 is the first data row, and
            // cells 3 and 4 hold the courier name and track code.
            string file = (string)List("GetListExcelOrderWeightGoods", new { State = 1, MateState = 0, TjType = 7, Name = g.code, PostId = post });
            using (FileStream fs = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src", file)))
            {
                NPOI.SS.UserModel.IRow row = new NPOI.HSSF.UserModel.HSSFWorkbook(fs).GetSheetAt(0).GetRow(1);
                Assert.Equal(new[] { postName, "T1" }, new[] { row.GetCell(3).StringCellValue, row.GetCell(4).StringCellValue });
            }

            // the scan list sorts as the company's level config says (here: shop grade first)
            int config = Client.SqlInt("insert into DT_LevelConfig (CompanyId, SortType, SortNo) values (1, 3, 1) returning Id");
            try
            {
                JToken mate = List("GetListOrderMate", new { TjType = 7, Name = g.code });
                // o1 sits in the grade 5 shop and comes first, although it is older than o2.
                Assert.Equal(new[] { o1, o2 }, Ids(mate));
                Assert.Equal(postName, (string)mate["DataSource"][0]["LocalPost"]);
            }
            finally
            {
                Client.Sql("delete from DT_LevelConfig where Id=@p0", config);
            }
            // After this update o2 has OrderLevel 3, above o1's 2, and the TM mate list puts it
            // first.
            Client.Sql("update DT_OrderInfo set OrderLevel=3 where OrderId=@p0", o2);
            Assert.Equal(new[] { o2, o1 }, Ids(List("GetListOrderMateForTM", new { TjType = 7, Name = g.code })));
        }

        [Fact]
        public void PrintTrackCodeAndSendLists()
        {
            string code = Client.Unique("PR");
            int post = Post(Client.Unique("E"));
            // Both orders share one plat order code, but only the spare order has IsSpare=1. The
            // IsWeight 2 print list returns just that one.
            int spare = Order("State=1, MateState=2, IsSpare=1", "Post=" + post, code);
            Order("State=1, MateState=2", "Post=" + post, code);
            Client.Sql("insert into DT_OrderSpare (OrderId, TrackCode) values (@p0, 'A'), (@p0, 'B'), (@p0, 'C')", spare);
            JToken print = List("GetListOrderPrint", new { IsWeight = 2, TjType = 1, Name = code });
            Assert.Equal(new[] { spare }, Ids(print));
            // The three spare codes come back joined under a heading, with A,B on one line and C
            // on the next, separated by <br/>.
            Assert.Equal("拆分发包：<br/>A,B<br/>C", (string)print["DataSource"][0]["TrackCode"]);
            Assert.Equal("tpl", (string)print["DataSource"][0]["PrintTemplateName"]);

            // This order matches BackState 1 with PostState 2 and does not appear under BackState
            // 0.
            int back = Order("State=1, PostState=2", "Post=" + post + ", TrackState=1", code);
            Assert.Equal(new[] { back }, Ids(List("GetListOrderBackCode", new { BackState = 1, PostState = 2, TjType = 1, Name = code })));
            Assert.Empty(Ids(List("GetListOrderBackCode", new { BackState = 0, PostState = 2, TjType = 1, Name = code })));

            int send = Order("State=1, MateState=1, PostState=3", "Post=0", code);
            Assert.Equal(new[] { send }, Ids(List("GetListOrderSendGoods", new { MateState = 1, TjType = 1, Name = code })));
        }

        [Fact]
        public void CourierLists()
        {
            string code = Client.Unique("EX"), wanted = Client.Unique("ePacket");
            // The largest existing SortId plus 1000 gives a sort no other goods item has, so the
            // SortId filter can only find this test's goods line.
            int sort = Client.SqlInt("select coalesce(max(SortId),0)+1000 from HW_GoodsInfo");
            var g = Goods(sort);
            // open has no courier chosen (Post=0) and only the wanted courier text. chosen has a
            // real courier, so ExpressState 0 and 1 each return one of them.
            int open = Order("State=1", "Post=0, PostInfo='" + wanted + "'", code);
            int chosen = Order("State=1", "Post=" + Post("E"), code);
            Line(open, g.detail);
            Assert.Equal(new[] { open }, Ids(List("GetListOrderExpress", new { ExpressState = 0, PostInfo = wanted })));
            Assert.Equal(new[] { chosen }, Ids(List("GetListOrderExpress", new { ExpressState = 1, TjType = 1, Name = code })));
            Assert.Equal(new[] { open }, Ids(List("GetListOrderExpress", new { SortId = sort })));

            string service = Client.Unique("CAINIAO");
            Client.Sql("insert into JC_OnlineLogistics values (@p0, '菜鸟特货')", service);
            // Linking the order to the new online logistics row makes the online list show that
            // row's name as LocalPost.
            Client.Sql("update DT_OrderXXInfo set OnlinePostId=@p1 where OrderId=@p0", open, service);
            JToken online = List("GetListOrderOnlineExpress", new { PostId = service });
            Assert.Equal(new[] { open }, Ids(online));
            Assert.Equal("菜鸟特货", (string)online["DataSource"][0]["LocalPost"]);
        }

        [Fact]
        public void MatchingGoodsAndLockingStock()
        {
            var g = Goods();
            int shop = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName) values (1, 's') returning ShopId");
            // The FBA store is StoreType 2, restricted through UseShop and UseCountry. It holds 5
            // units at price 1, while the main store's two lots hold 2 at 10 and 3 at 15.
            int fba = Client.SqlInt("insert into CK_StoreHouse (CompanyId, StoreName, StoreType, UseShop, UseCountry) values (1, 'fba', 2, '0', 'us') returning StoreId");
            int store = Client.SqlInt("insert into CK_StoreHouse (CompanyId, StoreName) values (1, 'main') returning StoreId");
            int lotFba = Client.SqlInt("insert into HW_GoodsInList (DetailId, StoreId, GoodsNum, Price) values (@p0, @p1, 5, 1) returning InId", g.detail, fba);
            int lot1 = Client.SqlInt("insert into HW_GoodsInList (DetailId, StoreId, GoodsNum, Price) values (@p0, @p1, 2, 10) returning InId", g.detail, store);
            int lot2 = Client.SqlInt("insert into HW_GoodsInList (DetailId, StoreId, GoodsNum, Price) values (@p0, @p1, 3, 15) returning InId", g.detail, store);
            int small = Order("State=1, ShopId=" + shop, "RevCountry='US'");
            string bigCode = Client.Unique("M");
            int big = Order("State=1, ShopId=" + shop, "Post=0", bigCode);
            // Both lines start unmatched (detail 0) and carry only the SKU, so matching has to
            // find the detail from SKU1.
            Line(small, 0, 4, g.code + "-S");
            Line(big, 0, 10, g.code + "-S");

            // Matching one order fills its DetailId and adds its 4 units to the detail's
            // GoodsPlanNum.
            Call("MateOrderGoods", new { list = new[] { new { OrderId = small, MateState = 0 } } });
            Assert.Equal(g.detail, Client.SqlInt("select DetailId from DT_OrderGoods where OrderId=@p0", small));
            Assert.Equal(4, Client.SqlInt("select GoodsPlanNum from HW_GoodsDetail where DetailId=@p0", g.detail));
            // The bulk match picks the big order through its plat code and adds its 10 units, so
            // GoodsPlanNum goes from 4 to 14.
            Call("AllMateOrderGoods", new { PlatType = 0, ShopId = shop, SDate = (DateTime?)null, EDate = (DateTime?)null, SDate1 = (DateTime?)null, EDate1 = (DateTime?)null, TjType = 1, Name = bigCode, MateState = -1, IsSku = 0, IsError = 0, HBOrder = 0 });
            Assert.Equal(1, Client.SqlInt("select MateState from DT_OrderInfo where OrderId=@p0", big));
            Assert.Equal(14, Client.SqlInt("select GoodsPlanNum from HW_GoodsDetail where DetailId=@p0", g.detail));

            // the newer order wants 10 of the 5 its shop may use and stays matched; the other takes 2 + 2 from the main store's lots, none from the FBA store
            Assert.Equal("分配完成", (string)Call("AllOrderGoodsLock", new { IsError = 0 }));
            Assert.Equal(new[] { 2, 1 }, new[] { small, big }.Select(o => Client.SqlInt("select MateState from DT_OrderInfo where OrderId=@p0", o)));
            Assert.Equal(new[] { 0, 2, 2 }, new[] { lotFba, lot1, lot2 }.Select(l => Client.SqlInt("select GoodsLockNum from HW_GoodsInList where InId=@p0", l)));
            // MatePrice is the average lock price per unit: (2 × 10 + 2 × 15) / 4 = 50 / 4 = 12.5.
            Assert.Equal(12.5m, (decimal)Client.Sql("select MatePrice from DT_OrderInfo where OrderId=@p0", small));
            Assert.Equal(4, Client.SqlInt("select GoodsLockNum from HW_GoodsDetail where DetailId=@p0", g.detail));
            Assert.Equal(4, Client.SqlInt("select LockNum from DT_OrderGoods where OrderId=@p0", small));

            // An IsLock=1 row for LockType 2, held by another user, makes the next allocation
            // refuse with a busy message instead of running.
            Client.Sql("insert into JC_SyncLock (CompanyId, LockType, UserId, IsLock) values (1, 2, 9, 1) on conflict (CompanyId, LockType) do update set IsLock=1");
            try
            {
                Assert.StartsWith("当前有其他人正在操作库存分配", (string)Call("AllOrderGoodsLock", new { IsError = 0 }));
            }
            finally
            {
                // The lock is released in finally so later allocation calls are not refused.
                Client.Sql("update JC_SyncLock set IsLock=0 where CompanyId=1 and LockType=2");
            }
        }
    }
}
