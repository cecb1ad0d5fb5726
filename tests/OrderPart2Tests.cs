/*
 * Drives the order service as the admin user through stock locking, order state changes, merging
 * and unmerging, order views, printing, postage, scan-to-post, order editing and courier choice.
 * Each test builds its own goods, lots, orders and couriers with the DingDanTests helpers and the
 * small SQL helpers here. It then calls service methods through Call and reads columns straight
 * from the database to see what the service changed. Unique names and codes from Client.Unique let
 * a test pick out its own rows among any others the service returns, as the mine filter in the
 * merge test does.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static TradeManage.Tests.DingDanTests;

namespace TradeManage.Tests
{
    /// <summary>Orders, part 2: stock locks, order states, merged orders, views, printing, scanning, postage, editing, couriers.</summary>
    public class OrderPart2Tests
    {
        /// <summary>
        /// Prefix of the order service; Call appends the method name to it.
        /// </summary>
        const string S = "DingDan/DD_OrderService.asmx/";
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test logs in afresh as
        /// admin.
        /// </summary>
        readonly Client admin = Client.LogIn();

        /// <summary>
        /// Calls an order-service method as admin and returns the parsed JSON result.
        /// </summary>
        JToken Call(string method, object args = null) => admin.Call(S + method, args);

        static int Int(string sql, params object[] args) => Client.SqlInt(sql, args);

        /// <summary>The values of one integer column (sql has @p0) for each id.</summary>
        static int[] Ints(string sql, params int[] ids) => ids.Select(id => Int(sql, id)).ToArray();

        /// <summary>
        /// Adds a store house to company 1 and returns its StoreId.
        /// </summary>
        static int Store() => Int("insert into CK_StoreHouse (CompanyId, StoreName) values (1, 'main') returning StoreId");

        /// <summary>
        /// Adds a stock lot of num pieces at price for a goods detail in the given store, at
        /// position postion (0 by default), and returns its InId.
        /// </summary>
        static int Lot(int detail, int store, int num, decimal price, int postion = 0) =>
            Int("insert into HW_GoodsInList (DetailId, StoreId, PostionId, GoodsNum, Price) values (@p0, @p1, @p2, @p3, @p4) returning InId", detail, store, postion, num, price);

        /// <summary>A courier service whose parcels go from a sender address ("Li"); returns its id.</summary>
        static int PostWithAddress(string name)
        {
            int post = Post(name);
            // The address row is inserted first and its id becomes the courier's AddrId. The
            // printing test expects SendPerson Li to come from it.
            Client.Sql("update JC_ExpressPost set AddrId=@p1 where ExpressPostID=@p0", post,
                Int("insert into JC_PostAddress (CompanyId, SendEnglishName, EnglishAddress) values (1, 'Li', 'Road 1') returning Id"));
            return post;
        }

        [Fact]
        public void LockingStockPartlyAndThenFully()
        {
            var g = Goods();
            int store = Store();
            int lot1 = Lot(g.detail, store, 3, 10);
            int o = Order("State=1, MateState=1");
            Line(o, g.detail, 5);
            // The four queries read the order's MateState, its line's LockNum, one lot's
            // GoodsLockNum and the goods detail's GoodsLockNum.
            const string State = "select MateState from DT_OrderInfo where OrderId=@p0", Lock = "select LockNum from DT_OrderGoods where OrderId=@p0",
                LotLock = "select GoodsLockNum from HW_GoodsInList where InId=@p0", SkuLock = "select GoodsLockNum from HW_GoodsDetail where DetailId=@p0";

            // too little stock: the 3 there are locked and the order stays matched (1) for the next run
            Assert.Equal("分配完成", (string)Call("PartOrderGoodsLock", new { IsError = 0, OrderIds = o + ", " }));
            // Trace: the line wants 5 and lot1 holds 3, so the line, lot1 and the detail each lock
            // 3 and MateState stays 1.
            Assert.Equal(new[] { 1, 3, 3, 3 }, new[] { Int(State, o), Int(Lock, o), Int(LotLock, lot1), Int(SkuLock, g.detail) });
            // A second lot of 4 is added. The next run locks only the 2 still missing: the line
            // reaches 5, lot2 locks 2 of its 4, the detail's lock reaches 5 and MateState becomes
            // 2.
            int lot2 = Lot(g.detail, store, 4, 20);
            // OrderIds is a comma-separated text. The first call passed a trailing comma and
            // space, this one a bare id, and both must be accepted.
            Call("PartOrderGoodsLock", new { IsError = 0, OrderIds = o.ToString() });
            Assert.Equal(new[] { 2, 5, 2, 5 }, new[] { Int(State, o), Int(Lock, o), Int(LotLock, lot2), Int(SkuLock, g.detail) });

            // one piece a row: two lots of one piece each, the cost is their mean
            var h = Goods();
            Lot(h.detail, store, 1, 8);
            Lot(h.detail, store, 1, 12);
            int p = Order("State=1, MateState=1");
            Line(p, h.detail, 2);
            // Runs PartOrderGoodsLockNew with two single-piece lots, at 8 and 12, for a line of 2.
            Assert.Equal("分配完成", (string)Call("PartOrderGoodsLockNew", new { IsError = 0, OrderIds = p.ToString() }));
            // Expected: MateState 2, detail lock 2, and two out-list rows for the order, one per
            // lot taken.
            Assert.Equal(new[] { 2, 2, 2 }, new[] { Int(State, p), Int(SkuLock, h.detail), Int("select count(*) from DT_OrderGoodsOutList where OrderId=@p0", p) });
            // The two lot prices give (8 + 12) / 2 = 10.
            Assert.Equal(10m, (decimal)Client.Sql("select MatePrice from DT_OrderInfo where OrderId=@p0", p));
        }

        [Fact]
        public void OrderStatesAndPreparingGoods()
        {
            var g = Goods();
            int lot = Lot(g.detail, Store(), 1, 10);
            // The order starts at level 1 and is already printed (PrintState 1).
            int o = Order("State=1, MateState=1, PrintState=1, OrderLevel=1");
            Line(o, g.detail, 3);
            // AddNum 2 raises the level from 1 to 3.
            Call("UpdateOrderLevel", new { OrderId = o, AddNum = 2 });
            // preparing locks all 3 though one lot of 1 is there
            Call("UpdateMateGoods", new { OrderId = o });
            // Resets PrintState from 1 to 0 for the listed order.
            Call("UpdatePrintStateList", new { list = new[] { new { OrderId = o, PostState = 0 } } });
            // Expected: OrderLevel 1 + 2 = 3, MateState 2, PrintState 0, and the line locked for
            // all 3.
            Assert.Equal(new[] { 3, 2, 0, 3 }, new[] { "OrderLevel", "MateState", "PrintState" }.Select(c => Int("select " + c + " from DT_OrderInfo where OrderId=@p0", o))
                .Concat(new[] { Int("select LockNum from DT_OrderGoods where OrderId=@p0", o) }));
            // The lot locks only the 1 it holds, while the detail's lock counts all 3. The
            // detail's lock can therefore exceed what its lots hold.
            Assert.Equal(new[] { 1, 3 }, new[] { Int("select GoodsLockNum from HW_GoodsInList where InId=@p0", lot), Int("select GoodsLockNum from HW_GoodsDetail where DetailId=@p0", g.detail) });

            // an order already sent takes its goods out of stock when prepared, and gets them back when made unsent
            int p = Order("State=2, MateState=1, PostState=1");
            // State 2 with PostState 1 is the order already sent.
            Line(p, g.detail, 1);
            const string Stock = "select GoodsNum from HW_GoodsDetail where DetailId=@p0", Out = "select OutNum from DT_OrderGoods where OrderId=@p0";
            // The detail's GoodsNum starts at 0, as the value after the undo shows. Taking 1 out
            // leaves -1, and the line's OutNum becomes 1.
            Call("UpdateMateGoodsList", new { list = new[] { new { OrderId = p, PostState = 1 } } });
            Assert.Equal(new[] { -1, 1 }, new[] { Int(Stock, g.detail), Int(Out, p) });
            // Making the order unsent puts the piece back (0), clears OutNum and returns the order
            // to State 1 and PostState 0.
            Call("UpdateOrderNoPostNew", new { list = new[] { new { OrderId = p } } });
            Assert.Equal(new[] { 0, 0, 1, 0 }, new[] { Int(Stock, g.detail), Int(Out, p), Int("select State from DT_OrderInfo where OrderId=@p0", p), Int("select PostState from DT_OrderInfo where OrderId=@p0", p) });
        }

        [Fact]
        public void MergingOrdersAndUndoingIt()
        {
            var g = Goods();
            // A unique receiver name picks these orders out of every list, and a unique platform
            // code goes to o2.
            string name = Client.Unique("R"), code = Client.Unique("P");
            int shop = Int("insert into JC_Shop (CompanyId, ShopName) values (1, 's') returning ShopId");
            // Both orders share the receiver's name and address and the shop, and
            // GetCanHBOrderList must list exactly these two for the name.
            string rev = "RevName='" + name + "', RevAddr='a 1'";
            int o1 = Order("State=1, TotalPrice=5, ShopId=" + shop, rev), o2 = Order("State=1, TotalPrice=7, OrderLevel=1, ShopId=" + shop, rev, code);
            Line(o1, g.detail, 1);
            // o2's line has no detail (0) and SKU x. Its 2 pieces still count toward the merged
            // goods number.
            Line(o2, 0, 2, "x");
            // Calls a list method and keeps only the rows for this test's receiver name.
            Func<string, JToken[]> mine = m => Call(m).Where(x => (string)x["RevName"] == name).ToArray();

            JToken[] can = mine("GetCanHBOrderList");
            Assert.Equal(new[] { o1, o2 }, can.Select(x => (int)x["OrderId"]));
            // the merged order takes the number of the higher level one, the sum of the prices and copies of the goods
            Call("SaveHBOrder", new { OId = 0, list = can });
            // OId 0 made a new merged order. o2 has the higher OrderLevel, so the code is H plus
            // o2's code. The total is 5 + 7 = 12 and the goods are 1 + 2 = 3.
            JToken hb = mine("GetNowHBOrderList").Single();
            Assert.Equal(new object[] { "H" + code, 12m, 3 }, new object[] { (string)hb["PlatOrderCode"], (decimal)hb["TotalPrice"], (int)hb["GoodsNum"] });
            int id = (int)hb["OrderId"];
            Assert.Equal(new[] { o1, o2 }, Call("GetHBOrder", new { OrderId = id }).Select(x => (int)x["OrderId"]));
            // While the merged order exists, both source orders sit at State 0.
            Assert.Equal(new[] { 0, 0 }, Ints("select State from DT_OrderInfo where OrderId=@p0", o1, o2));
            Call("CancelHBOrder", new { HbOrderId = id });
            // After the undo both sources are back at State 1, and the merged order no longer has
            // a State 1 row.
            Assert.Equal(new[] { 1, 1, 0 }, Ints("select count(*) from DT_OrderInfo where OrderId=@p0 and State=1", o1, o2, id));

            // the other way keeps the orders under one code, the chosen one first
            Call("SaveHBOrderForTM", new { OId = o2, list = can });
            // OId o2 picks the order listed first. Only that first row is checked for SubState 1.
            JToken[] tm = mine("GetNowHBOrderListForTM");
            Assert.Equal(new[] { o2, o1 }, tm.Select(x => (int)x["OrderId"]));
            Assert.Equal(1, (int)tm[0]["SubState"]);
            // The merge is undone by its shared JoinOrderCode; afterwards no row for the name
            // remains in the list.
            Call("CancelHBOrderForTM", new { JoinOrderCode = (string)tm[0]["JoinOrderCode"] });
            Assert.Empty(mine("GetNowHBOrderListForTM"));
        }

        [Fact]
        public void LevelConfigAndShopLevel()
        {
            // Two level-config rows with SortNo 1 and 2.
            int a = Int("insert into DT_LevelConfig (CompanyId, SortType, SortNo) values (1, 1, 1) returning Id");
            int b = Int("insert into DT_LevelConfig (CompanyId, SortType, SortNo) values (1, 2, 2) returning Id");
            try
            {
                // Moving b up over a must make GetLevelConfig list b before a.
                Call("UpdateLevelConfig", new { UpId = b, DownId = a });
                Assert.Equal(new[] { b, a }, Call("GetLevelConfig").Select(x => (int)x["Id"]).Where(x => x == a || x == b));
            }
            finally
            {
                // The finally block removes both rows whether or not the assert passes.
                Client.Sql("delete from DT_LevelConfig where Id in (@p0, @p1)", a, b);
            }
            int shop = Int("insert into JC_Shop (CompanyId, ShopName) values (1, 's') returning ShopId");
            // LevelGrade 4 is written to the listed shop.
            Call("UpdateShopLevel", new { list = new[] { new { ShopId = shop, LevelGrade = 4 } } });
            Assert.Equal(4, Int("select LevelGrade from JC_Shop where ShopId=@p0", shop));
        }

        [Fact]
        public void OrderViewsStayInTheCompany()
        {
            var g = Goods();
            string postName = Client.Unique("E");
            // A random day in a span of 20000 days from 1950 (roughly 55 years), so the one-day
            // history query below is unlikely to find another order's goods.
            DateTime day = new DateTime(1950, 1, 1).AddDays(new Random().Next(20000));
            // IsSpare 1 marks a split order; the two DT_OrderSpare rows below give its tracking
            // codes A and B.
            int o = Order("State=1, IsSpare=1, RMBPrice=30, OrderDate='" + day.ToString("yyyy-MM-dd") + " 10:00'", "Post=" + Post(postName));
            Line(o, g.detail, 2);
            Client.Sql("insert into DT_OrderSpare (OrderId, TrackCode) values (@p0, 'A'), (@p0, 'B')", o);

            JToken look = Call("GetOrderModelLook", new { OrderId = o });
            // GetOrderModelLook shows the spare codes with a label and HTML breaks, and the
            // courier's name as FactPostInfo. GetOrderModelNew gives only the codes joined by a
            // comma.
            Assert.Equal(new[] { "拆分发包：<br/>A,B<br/>", postName }, new[] { (string)look["TrackCode"], (string)look["FactPostInfo"] });
            Assert.Equal("A,B", (string)Call("GetOrderModelNew", new { OrderId = o })["TrackCode"]);
            Assert.Equal(g.code, (string)Call("GetOrderGoodsDetail", new { OrderId = o })[0]["GoodsCode"]);
            Assert.Equal(2, (int)Call("GetOrderGoodsListNew", new { OrderId = o })[0]["GoodsNum"]);
            JToken his = Call("GetHisOrderGoods", new { Sdate = day, Edate = day });
            // For that day: 1 order, 2 goods and an RMBPrice of 30.
            Assert.Equal(new object[] { 1, 2, 30m }, new object[] { (int)his["OrderNum"], (int)his["GoodsNum"], (decimal)his["RMBPrice"] });

            // An order of company 99999 rather than the admin's company 1. Both lookups below must
            // return JSON null for it.
            int other = Int("insert into DT_OrderInfo (CompanyId, State) values (99999, 1) returning OrderId");
            Client.Sql("insert into DT_OrderXXInfo (OrderId) values (@p0)", other);
            Line(other, g.detail);
            Assert.Equal(JTokenType.Null, Call("GetOrderGoodsDetail", new { OrderId = other }).Type);
            Assert.Equal(JTokenType.Null, Call("GetOrderModel", new { OrderId = other }).Type);
        }

        [Fact]
        public void PrintingParcelsAndPickLists()
        {
            var g = Goods();
            // A colour description, which the parcel's goods name must carry.
            Client.Sql("update HW_GoodsDetail set TypeDesc='红' where DetailId=@p0", g.detail);
            string postName = Client.Unique("E"), code = Client.Unique("P"), place = Client.Unique("A-");
            int post = PostWithAddress(postName);
            int fee = Int("insert into JC_PostFee (ExpressID, Name) values (@p0, 'f') returning Id", post);
            // One fee band from 0 to 2000 g for DE and US with Groups 3. The US parcel's
            // AreaSerial must come out as 3.
            Client.Sql("insert into JC_PostFeeDetail (PostFeeId, SWeight, EWeight, Country, Groups) values (@p0, 0, 2000, 'DE, US', '3')", fee);
            // A unique position code; the lot is placed there, so both print-outs can be checked
            // for it.
            int pos = Int("insert into CK_StorePostion (CompanyId, PostionCode) values (1, @p0) returning PostionId", place);
            Lot(g.detail, Store(), 5, 10, pos);
            int o = Order("State=1, MateState=1", "RevName='Tom', RevAddr='1 Main St', RevCity='NY', RevPostCode='10001', RevCountry='United States', CountryCode='US', Post=" + post, code);
            Line(o, g.detail, 2, g.code + "-S", "杯子");
            // Locks the 2 pieces from the lot at that position before printing.
            Call("PartOrderGoodsLock", new { IsError = 0, OrderIds = o.ToString() });
            var list = new[] { new { OrderId = o, ExpressID = post } };

            JToken parcel = Call("GetOrderPrint", new { list }).Single();
            // Keys and expected values line up by index. ListPrintTemplate is an array read
            // through its single element. RevAddress joins address, city, zip and country with
            // commas, and CountGoodsNum is the line's 2.
            Assert.Equal(new[] { postName, "tpl", "3", "Li", "1 Main St,NY,10001,United States", "2" }, new[] { "ExpressService", "ListPrintTemplate", "AreaSerial", "SendPerson", "RevAddress", "CountGoodsNum" }
                .Select(k => k == "ListPrintTemplate" ? (string)parcel[k].Single() : (string)parcel[k]));
            // The goods name is built as name, colour, then the SKU and the position, each in
            // brackets.
            Assert.Equal("杯子,红[" + g.code + "-S][" + place + "]", (string)parcel["ListModel"][0]["GoodsName"]);
            JToken pick = Call("GetOrderJHDPrint", new { list }).Single();
            Assert.Equal(new[] { code, place }, new[] { (string)pick["OrderCode"], (string)pick["ListModel"][0]["PostionDesc"] });
            // GetOrderDonePrint marks the listed orders printed: PrintState 1.
            Call("GetOrderDonePrint", new { list });
            Assert.Equal(1, Int("select PrintState from DT_OrderInfo where OrderId=@p0", o));

            // a split order prints a parcel for each of its parts
            int spare = Int("update DT_OrderInfo set IsSpare=1 where OrderId=@p0; insert into DT_OrderSpare (OrderId, TrackCode) values (@p0, 'SP1') returning SpareId", o);
            // The statement above sets IsSpare and adds a spare with track SP1, returning its
            // SpareId. This line gives that spare 1 piece of each of the order's lines.
            Client.Sql("insert into DT_OrderSpareDetail (SpareId, OrderGoodsId, GoodsNum) select @p0, Id, 1 from DT_OrderGoods where OrderId=@p1", spare, o);
            JToken part = Call("GetOrderPrintModel", new { OrderId = o }).Single();
            // The part's BarCode is its own track code, its count is 1 and its area stays 3.
            Assert.Equal(new[] { "SP1", "1", "3" }, new[] { (string)part["BarCode"], (string)part["CountGoodsNum"], (string)part["AreaSerial"] });
        }

        [Fact]
        public void PostageFromWeightCountryAndTable()
        {
            int post = Post(Client.Unique("E"));
            string money = Client.Unique("M");
            // A currency with rate 7, used by the first band.
            Client.Sql("insert into JC_Money (CompanyId, MoneyCode, MoneyRate) values (1, @p0, 7)", money);
            int fee = Int("insert into JC_PostFee (ExpressID, Name) values (@p0, 'f') returning Id", post);
            // Two US bands. The first runs 0–2000 g with price 1 and 0.01 a gram in that currency,
            // so 210 g gives (1 + 210 × 0.01) × 7 = 3.1 × 7 = 21.7. The second starts at 2000 with
            // EWeight 0, rate 3 and no currency, and 2500 g must fall in it.
            Client.Sql(@"insert into JC_PostFeeDetail (PostFeeId, SWeight, EWeight, Country, FeeType, FeePrice, FeeRate, MoneyCode) values
                (@p0, 0, 2000, 'US', 1, 1, 0.01, @p1), (@p0, 2000, 0, 'US', 1, null, 3, null)", fee, money);

            // up to 2000 g: (1 + 210 * 0.01) at the rate 7; beyond it the last band, by the kilogram in the older form
            Assert.Equal(21.7m, (decimal)Call("GetPostFeeDetailNew", new { PostId = post, Weight = 210, Country = "US" }));
            Assert.Equal(6m, (decimal)Call("GetPostFeeDetailList", new { PostId = post, Weight = 2500, Country = "US" }));
            // No band covers DE, so the fee is 0.
            Assert.Equal(0m, (decimal)Call("GetPostFeeDetailNew", new { PostId = post, Weight = 210, Country = "DE" }));
            // GetPostFeeDesc lists both bands of the table.
            Assert.Equal(2, Call("GetPostFeeDesc", new { PostId = post })["DetailList"].Count());
        }

        [Fact]
        public void ScanningWeighsPostsAndTakesStockOut()
        {
            var g = Goods();
            // Each piece weighs 100 g and the detail holds 5.
            Client.Sql("update HW_GoodsDetail set Weight=100, GoodsNum=5 where DetailId=@p0", g.detail);
            int post = Post(Client.Unique("E"));
            // Courier limit of 2000 g; a scan at 2500 g is refused for that reason.
            Client.Sql("update JC_ExpressPost set LimitWeight=2000 where ExpressPostID=@p0", post);
            int fee = Int("insert into JC_PostFee (ExpressID, Name) values (@p0, 'f') returning Id", post);
            // One band up to 3000 g: price 5 plus 0.05 a gram.
            Client.Sql("insert into JC_PostFeeDetail (PostFeeId, SWeight, EWeight, FeeType, FeePrice, FeeRate) values (@p0, 0, 3000, 1, 5, 0.05)", fee);
            int lot = Lot(g.detail, Store(), 5, 10);
            string code = Client.Unique("P");
            int o = Order("State=1, MateState=1, PrintState=1", "CountryCode='US', Post=" + post, code);
            Line(o, g.detail, 2);
            Call("PartOrderGoodsLock", new { IsError = 0, OrderIds = o.ToString() });

            Assert.Equal("超出重量限制", (string)Call("ScanOrderPost", new { OrderCode = code, Weight = 2500 })["PostError"]);
            // 2 x 100 g with the company's 20%: 300 g is too much
            Assert.StartsWith("根据订单计算重量为200", (string)Call("ScanOrderPost", new { OrderCode = code, Weight = 300 })["PostError"]);
            // 210 g lies within 200 g plus the 20%. The code is sent with spaces around it and
            // must still be found. Fee: 5 + 210 × 0.05 = 15.5, and PostState becomes 1.
            JToken done = Call("ScanOrderPostNew", new { OrderCode = " " + code + " ", Weight = 210 });
            Assert.Equal(new[] { 1m, 15.5m }, new[] { (decimal)done["PostState"], (decimal)done["PostFee"] });
            Assert.Equal(15.5m, (decimal)Client.Sql("select PostFee from DT_OrderXXInfo where OrderId=@p0", o));

            // posted: its 2 leave the lot and the goods' stock, and come back when the order is made unsent again
            const string Lots = "select GoodsNum*10+GoodsLockNum from HW_GoodsInList where InId=@p0", Sku = "select GoodsNum*10+GoodsLockNum from HW_GoodsDetail where DetailId=@p0";
            // Each query packs GoodsNum × 10 + GoodsLockNum into one number, so 30 is 3 held with
            // 0 locked. Before posting, both the lot and the detail were 5 held with 2 locked.
            // Posting takes the 2 out and frees the lock.
            Assert.Equal(new[] { 30, 30 }, new[] { Int(Lots, lot), Int(Sku, g.detail) });
            Call("UpdateOrderNoPostNew", new { list = new[] { new { OrderId = o } } });
            // Unsent again, the 2 come back and are locked again: 5 held and 2 locked, 52.
            Assert.Equal(new[] { 52, 52 }, new[] { Int(Lots, lot), Int(Sku, g.detail) });
        }

        [Fact]
        public void EditingAnOrderAndFindingGoodsBySku()
        {
            var g = Goods();
            var h = Goods();
            // The full SKU (code plus -S) with spaces around it must find h.
            Assert.Equal(h.detail, (int)Call("GetGoodsModelFromSku", new { SKU = " " + h.code + "-S " })["DetailId"]);
            // The code without its first character must match h and nothing else.
            Assert.Equal(new[] { h.detail }, Call("GetGoodsModelFromSku1", new { SKU = h.code.Substring(1) }).Select(x => (int)x["DetailId"]));
            Assert.Equal(h.code, (string)Call("GetGoodsModelFromType", new { Type = 1, SKU = h.code })[0]["GoodsCode"]);

            int o = Order("State=1, MateState=1");
            Line(o, g.detail, 1);
            int line = Int("select Id from DT_OrderGoods where OrderId=@p0", o);
            // g carries a demand of 1, which leaves g when the line is replaced.
            Client.Sql("update HW_GoodsDetail set GoodsPlanNum=1 where DetailId=@p0", g.detail);
            // the address is saved with the country found, and the wrong zip reported
            Assert.Equal("美国邮编必须是5位", (string)Call("UpdateOrderAddr", new { Model = new { OrderId = o, RevCountry = "united states", RevPostCode = "123" } }));
            // The lower-case country name is resolved to US and stored, even though the 3-digit
            // zip is reported.
            Assert.Equal("US", (string)Client.Sql("select CountryCode from DT_OrderXXInfo where OrderId=@p0", o));

            string track = Client.Unique("T");
            // Another order already holds the track code, so o may not take it.
            Order("State=1", "TrackCode='" + track + "'");
            var none = new object[0];
            Assert.Equal("该跟踪码已经被别的订单使用", (string)Call("UpdateOrderInfoNew", new { Model = new { OrderId = o, RevCountry = "US", RevPostCode = "12345", TrackCode = track, NoBuy = 0 }, GoodsList = none, DelGoodsList = none }));
            // g's line goes; a line with h's SKU comes and is matched, the demand moves with it
            Assert.Equal("", (string)Call("UpdateOrderInfoNew", new
            {
                Model = new { OrderId = o, RevCountry = "US", RevPostCode = "12345", TrackCode = "", TotalPrice = 9, NoBuy = 0 },
                GoodsList = new[] { new { Id = 0, GoodsNum = 3, GoodsSKU = h.code + "-S", GoodsName = "新" } }, DelGoodsList = new[] { new { Id = line } }
            }));
            // After the edit, the order's only line points to h and MateState is 1.
            Assert.Equal(new[] { h.detail, 1 }, new[] { Int("select DetailId from DT_OrderGoods where OrderId=@p0", o), Int("select MateState from DT_OrderInfo where OrderId=@p0", o) });
            // g's demand drops from 1 to 0, and h's becomes 3 from the new line.
            Assert.Equal(new[] { 0, 3 }, Ints("select GoodsPlanNum from HW_GoodsDetail where DetailId=@p0", g.detail, h.detail));
            // UpdateOrderBase is sent only OrderId and OrderLevel. The level becomes 4 and the
            // TotalPrice of 9 saved by the edit must stay.
            Call("UpdateOrderBase", new { Model = new { OrderId = o, OrderLevel = 4 } });
            Assert.Equal(new[] { 4, 9 }, new[] { Int("select OrderLevel from DT_OrderInfo where OrderId=@p0", o), Int("select TotalPrice::int from DT_OrderInfo where OrderId=@p0", o) });
        }

        [Fact]
        public void ChoosingACourierAndGettingTrackingNumbers()
        {
            string code = Client.Unique("P"), none = Client.Unique("P"), track = Client.Unique("T");
            // service 9 is the manual courier, which takes any order: the services here get ids past it
            Client.Sql("select setval(pg_get_serial_sequence('jc_expresspost', 'expresspostid'), greatest(100, (select max(ExpressPostID) from JC_ExpressPost)))");
            // o has country US; n has Post 0 and no CountryCode.
            int o = Order("State=1", "CountryCode='US'", code), n = Order("State=1", "Post=0", none);
            // A courier without a sender address is refused.
            Assert.StartsWith("该物流渠道没有设置过发货地址", (string)Call("SaveOrderPost", new { list = new[] { new { OrderId = o, Post = 0 } }, PostId = Post("E") }));
            int post = PostWithAddress("E");
            // With the address in place, only n is reported, by its code, and o still gets the
            // courier.
            Assert.Equal(none + "的订单国家代码没对应;;", (string)Call("SaveOrderPost", new { list = new[] { new { OrderId = o, Post = 0 }, new { OrderId = n, Post = 0 } }, PostId = post }));
            Assert.Equal(post, Int("select Post from DT_OrderXXInfo where OrderId=@p0", o));

            // a courier without an API hands out the numbers the company imported, one each
            Client.Sql("insert into JC_ExpressCode (CompanyId, ExpressID, PostCode, IsUse) values (1, @p0, @p1, 0)", post, track);
            // The company has one unused number for this courier. o takes it, and the empty result
            // means no error.
            Assert.Equal("", (string)Call("GetOrderTrackCode", new { list = new[] { new { OrderId = o, Post = post, PlatOrderCode = code } } }));
            Assert.Equal(track, (string)Client.Sql("select TrackCode from DT_OrderXXInfo where OrderId=@p0", o));
            int p = Order("State=1", "CountryCode='US'", none);
            // The only number is already used, so p gets none. The courier is still saved on p,
            // and the reason is kept in PostError, as the query with Post=@p1 shows.
            Assert.Equal(none + "的订单未获取到跟踪码;", (string)Call("SaveOrderPostAndGetTrackCode", new { list = new[] { new { OrderId = p, Post = 0, PlatOrderCode = none } }, PostId = post }));
            Assert.Equal("未获取到跟踪码", (string)Client.Sql("select PostError from DT_OrderXXInfo where OrderId=@p0 and Post=@p1", p, post));
        }
    }
}
