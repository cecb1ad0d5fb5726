/*
 * Continues the order-service tests as admin: buying state and line edits, courier choice and
 * tracking numbers, orders saved by hand, cancel and restore, the posted list and courier Excel
 * exports, marketplace track-back, split parcels, post and send states, file imports, and sending
 * part of an order. Files are uploaded through the site's AjaxFileUpload.ashx handler. Excel files
 * the service writes are read back from disk under the src folder with NPOI, so the tests need the
 * same file system as the site. Each test seeds its own rows, calls the service and reads columns
 * back by SQL.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;
using static TradeManage.Tests.DingDanTests;

namespace TradeManage.Tests
{
    /// <summary>Orders, part 3: order lines, couriers and tracking numbers, saving, cancelling, courier Excel, declaring sent, parcels, states, imports, sending part.</summary>
    public class OrderPart3Tests
    {
        const string S = "DingDan/DD_OrderService.asmx/";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test logs in afresh as admin.
        /// </summary>
        readonly Client admin = Client.LogIn();

        JToken Call(string method, object args = null) => admin.Call(S + method, args);

        static int Int(string sql, params object[] args) => Client.SqlInt(sql, args);

        /// <summary>Column col of DT_OrderInfo (or of another table keyed by OrderId, "table.col").</summary>
        static int Col(string col, int order) => Int(col.Contains(".") ? "select " + col.Split('.')[1] + " from " + col.Split('.')[0] + " where OrderId=@p0" : "select " + col + " from DT_OrderInfo where OrderId=@p0", order);

        /// <summary>
        /// Reads column col of the goods detail row.
        /// </summary>
        static int Sku(string col, int detail) => Int("select " + col + " from HW_GoodsDetail where DetailId=@p0", detail);

        /// <summary>
        /// Adds a lot with no store for the detail; the price defaults to 0. Returns its InId.
        /// </summary>
        static int Lot(int detail, int num, decimal price = 0) =>
            Int("insert into HW_GoodsInList (DetailId, GoodsNum, Price) values (@p0, @p1, @p2) returning InId", detail, num, price);

        /// <summary>
        /// Builds the { OrderId } items the list-taking service methods expect.
        /// </summary>
        static object Ids(params int[] ids) => ids.Select(id => new { OrderId = id }).ToArray();

        /// <summary>Uploads a file through AjaxFileUpload.ashx; returns its path from the web root.</summary>
        static string Upload(string name, byte[] data)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(data), "file", name);
            // Sends the bytes as a multipart field named file and reads fileUrl from the JSON
            // answer. Each .Result blocks until that step completes.
            return (string)JObject.Parse(new HttpClient().PostAsync(Client.Root + "GlobalAshx/AjaxFileUpload.ashx", form).Result.Content.ReadAsStringAsync().Result)["fileUrl"];
        }

        /// <summary>
        /// Four levels up from the test binaries to the src folder; paths the service returns are
        /// resolved against it.
        /// </summary>
        static string SrcPath(string file) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src", file);

        /// <summary>
        /// Client.SaveExcel writes the rows and returns a path under src. The file's bytes are then
        /// uploaded as a.xls.
        /// </summary>
        static string UploadExcel(params string[][] rows) => Upload("a.xls", File.ReadAllBytes(SrcPath(Client.SaveExcel(false, rows))));

        static ISheet Sheet(string file, int index)
        {
            // HSSFWorkbook reads the whole stream in its constructor, so the sheet stays usable
            // after the stream is disposed.
            using (FileStream fs = File.OpenRead(SrcPath(file))) return new HSSFWorkbook(fs).GetSheetAt(index);
        }

        /// <summary>
        /// Reads a cell's text; a missing row or cell ends in a NullReferenceException.
        /// </summary>
        static string Cell(ISheet sheet, int row, int col) => sheet.GetRow(row).GetCell(col).StringCellValue;

        [Fact]
        public void BuyingStateAndOrderLines()
        {
            var g = Goods();
            var h = Goods();
            Lot(g.detail, 5);
            int o = Order("State=1, MateState=0");
            // The line has no detail (0), only g's SKU. UpdateOrderBuy must match it to g, set
            // MateState 1 and add the 2 to g's demand.
            Line(o, 0, 2, g.code + "-S");
            Call("UpdateOrderBuy", new { OrderId = o });
            Assert.Equal(new[] { 1, 2 }, new[] { Col("MateState", o), Sku("GoodsPlanNum", g.detail) });
            Call("UpdateMateGoods", new { OrderId = o });
            Call("UpdateOrderNoBuy", new { OrderId = o });
            // UpdateOrderNoBuy, after preparing, must free the lock (0) and leave MateState at 1.
            Assert.Equal(new[] { 1, 0 }, new[] { Col("MateState", o), Sku("GoodsLockNum", g.detail) });

            // a line changed to another SKU takes the demand with it; deleted, the order has nothing matched
            int line = Col("DT_OrderGoods.Id", o);
            // Switching the line to h moves the demand: g loses its 2, h gets the new count of 4,
            // and the new price is saved.
            Call("UpdateOrderGoodsSKU", new { OrderId = o, Id = line, GoodsPrice = 3.5, GoodsNum = 4, DetailId = h.detail, GoodsSKU = h.code + "-S", GoodsName = "换" });
            Assert.Equal(new[] { 0, 4, 4 }, new[] { Sku("GoodsPlanNum", g.detail), Sku("GoodsPlanNum", h.detail), Col("DT_OrderGoods.GoodsNum", o) });
            Assert.Equal(3.5m, (decimal)Client.Sql("select GoodsPrice from DT_OrderGoods where Id=@p0", line));
            Call("DeleteOrderGoodsSKU", new { OrderId = o, Id = line, GoodsSKU = "", GoodsName = "" });
            // Deleting the line removes h's demand; with no lines left, MateState is 0.
            Assert.Equal(new[] { 0, 0, 0 }, new[] { Sku("GoodsPlanNum", h.detail), Col("MateState", o), Int("select count(*) from DT_OrderGoods where OrderId=@p0", o) });
            // Id 0 adds the line, with its price
            Call("UpdateOrderGoodsSKU", new { OrderId = o, Id = 0, GoodsPrice = 2, GoodsNum = 1, DetailId = h.detail, GoodsSKU = h.code + "-S", GoodsName = "新" });
            // The line added with Id 0 keeps the price of 2.
            Assert.Equal(2m, (decimal)Client.Sql("select GoodsPrice from DT_OrderGoods where OrderId=@p0", o));
        }

        [Fact]
        public void CourierChoiceAndTrackingNumbers()
        {
            var g = Goods();
            string code = Client.Unique("P"), split = Client.Unique("P"), t1 = Client.Unique("T"), t2 = Client.Unique("T");
            int o = Order("State=1", "CountryCode='US'", code);
            Line(o, g.detail);
            // A new courier has no sender address and is refused.
            Assert.StartsWith("该物流渠道没有设置过发货地址", (string)Call("ChangeOrderPost", new { OrderId = o, PostId = Post("E") }));
            int post = Post("E");
            // Setting AddrId 1 is enough for ChangeOrderPost to accept the courier.
            Client.Sql("update JC_ExpressPost set AddrId=1 where ExpressPostID=@p0", post);
            Assert.Equal("", (string)Call("ChangeOrderPost", new { OrderId = o, PostId = post }));
            Assert.Equal(post, Col("DT_OrderXXInfo.Post", o));

            // each courier with an API (its key in CheckCode) gives a number, for the order and for each parcel of a split one;
            // electronic waybills (4) ask for none
            int s = Order("State=1, IsSpare=1", "Post=" + post, split);
            Line(s, g.detail);
            Client.Sql("insert into DT_OrderSpare (OrderId) values (@p0), (@p0)", s);
            // Asks for a number for one order; spare 1 asks for a number for each parcel of the
            // split order.
            JToken Track(int order, string plat, int spare = 0) => Call("GetOrderTrackCodeModel", new { model = new { OrderId = order, Post = post, PlatOrderCode = plat, IsSpare = spare } });
            // Reads the track code of the split order's last parcel.
            string Spare() => (string)Client.Sql("select TrackCode from DT_OrderSpare where OrderId=@p0 order by SpareId desc limit 1", s);
            // Each courier type with the number it must return, built from the platform code. Type
            // 4 returns an empty code, and its parcel's code is not checked.
            foreach (var (type, number) in new[] { (1, "LK{0}CN"), (2, "LV{0}BE"), (3, "SF{0}"), (4, "") })
            {
                Client.Sql("update JC_ExpressPost set PostType=@p1, CheckCode='key' where ExpressPostID=@p0", post, type);
                JToken t = Track(o, code);
                Assert.Equal(new[] { "", string.Format(number, code) }, new[] { (string)t["Error"], (string)t["TrackCode"] });
                Track(s, split, 1);
                Assert.Equal(string.Format(number, split), type == 4 ? "" : Spare());
            }
            // The order keeps the number from type 3, the last type that returned a code.
            Assert.Equal("SF" + code, (string)Client.Sql("select TrackCode from DT_OrderXXInfo where OrderId=@p0", o));

            // without a key: the company's imported numbers, one for each parcel; none left, the reason is kept
            Client.Sql("update JC_ExpressPost set PostType=0, CheckCode=null where ExpressPostID=@p0", post);
            Client.Sql("insert into JC_ExpressCode (CompanyId, ExpressID, PostCode, IsUse) values (1, @p0, @p1, 0), (1, @p0, @p2, 0)", post, t1, t2);
            // The two imported numbers go one to each parcel and come back joined by a comma; the
            // last parcel has t2.
            Assert.Equal(t1 + "," + t2, (string)Track(s, split, 1)["TrackCode"]);
            Assert.Equal(t2, Spare());
            // Both numbers are used, so the order itself gets an error that names its code.
            Assert.Equal(code + "的订单未获取到跟踪码", (string)Track(o, code)["Error"]);
            Assert.Equal("未获取到跟踪码", (string)Client.Sql("select PostError from DT_OrderXXInfo where OrderId=@p0", o));
        }

        [Fact]
        public void SavingAnOrderByHand()
        {
            var g = Goods();
            Lot(g.detail, 5);
            string code = Client.Unique("S"), track = Client.Unique("T");
            // Another order holds this track code, for the first check below.
            Order("State=1", "TrackCode='" + track + "'");
            // Every call saves the same platform code. Only the fourth call passes, so the fifth
            // fails because the code now exists.
            string Save(string country, string postCode, string trackCode = "") => (string)Call("SaveOrder", new
            {
                Model = new { PlatOrderCode = code, TrackCode = trackCode, RevCountry = country, RevPostCode = postCode, RevName = "Bob", OrderDate = DateTime.Today, TotalPrice = 12 },
                GoodsList = new[] { new { GoodsSKU = g.code + "-S", GoodsName = "货", GoodsNum = 2, GoodsPrice = 6 } }
            });
            Assert.Equal("该物流跟踪码已经被别的订单占用", Save("US", "12345", track));
            Assert.Equal("购买国家对应不到，请确定国家全称或者简称填写是否正确", Save("Atlantis", "1"));
            Assert.Equal("美国邮编必须是5位", Save("United States", "123"));
            Assert.Equal("", Save("United States", "12345"));
            Assert.Equal("该订单号已经存在", Save("US", "12345"));

            // normal, matched by SKU with its demand, the receiver under the country's code
            int o = Int("select OrderId from DT_OrderInfo where PlatOrderCode=@p0", code);
            // The saved order is normal (State 1) and matched (MateState 1), and g's demand is the
            // line's 2.
            Assert.Equal(new[] { 1, 1, 2 }, new[] { Col("State", o), Col("MateState", o), Sku("GoodsPlanNum", g.detail) });
            Assert.Equal("US", (string)Client.Sql("select CountryCode from DT_OrderXXInfo where OrderId=@p0", o));
            Call("UpdateMateGoods", new { OrderId = o });
            // Preparing locks both pieces of the line.
            Assert.Equal(2, (int)Call("GetMateGoodsDetail", new { Id = Col("DT_OrderGoods.Id", o) }).Single()["LockNum"]);
        }

        [Fact]
        public void DeletingCancellingAndRestoring()
        {
            var g = Goods();
            Lot(g.detail, 3);
            int o = Order("State=1, MateState=1");
            Line(o, g.detail, 2);
            // g's demand is set to 2 so the cancel can be seen clearing it.
            Client.Sql("update HW_GoodsDetail set GoodsPlanNum=2 where DetailId=@p0", g.detail);
            Call("UpdateMateGoods", new { OrderId = o });
            // cancelled, its stock is free and nothing is wanted for it; restored, it is wanted again
            Call("DeleteCancelOrder", new { OrderId = o });
            // Cancelled: State 3, MateState 1, and g has no lock and no demand.
            Assert.Equal(new[] { 3, 1, 0, 0 }, new[] { Col("State", o), Col("MateState", o), Sku("GoodsLockNum", g.detail), Sku("GoodsPlanNum", g.detail) });
            Call("CancelBackOrder", new { OrderId = o });
            // Restored: State 1, and the demand is back at 2.
            Assert.Equal(new[] { 1, 2 }, new[] { Col("State", o), Sku("GoodsPlanNum", g.detail) });

            int p = Order();
            Call("DeleteCancelOrderForTM", new { list = Ids(p) });
            Assert.Equal(3, Col("State", p));
            Call("CancelBackOrderForTM", new { list = Ids(p) });
            Assert.Equal(1, Col("State", p));
            Call("DeleteOrder", new { OrderId = p });
            // DeleteOrder keeps the row and sets State to -1.
            Assert.Equal(-1, Col("State", p));
        }

        [Fact]
        public void PostedOrdersAndTheCouriersExcel()
        {
            var g = Goods();
            // the exports take service ids up to 74 for courier types (GoodsFlowComtype)
            Client.Sql("select setval(pg_get_serial_sequence('jc_expresspost', 'expresspostid'), greatest(100, (select max(ExpressPostID) from JC_ExpressPost)))");
            int post = Post(Client.Unique("E"));
            string track = Client.Unique("T"), sender = Client.Unique("寄");
            // A posted order dated now, with the courier and a track code. The next order is
            // unposted and must not be listed.
            int o = Order("State=2, PostState=1, PostDate=now()", "Post=" + post + ", TrackCode='" + track + "'");
            Line(o, g.detail, 2, null, "货A");
            Order("State=1, PostState=0", "Post=" + post);
            JToken list = Call("GetListOrderPostInfo", new { SDate = DateTime.Today, EDate = DateTime.Today.AddDays(1), PostId = post, PageIndex = 1, PageSize = 10 });
            Assert.Equal(o, (int)list["DataSource"].Single()["OrderId"]);

            // the parcels go from the address chosen for them
            int addr = Int("insert into JC_PostAddress (CompanyId, SendName, EnglishAddress) values (1, @p0, 'Road 1') returning Id", sender);
            // The chosen sender address goes on the order, and the export must show its SendName.
            Call("SaveOrderPostAddr", new { list = Ids(o), AddrId = addr });
            ISheet sheet = Sheet((string)Call("ExcelPostData", new { SDate = DateTime.Today, EDate = (DateTime?)null, PostId = post }), 0);
            // Row 1 is the first data row; columns 0, 9 and 14 must hold the track code, the
            // sender and the goods name.
            Assert.Equal(new[] { track, sender, "货A" }, new[] { 0, 9, 14 }.Select(c => Cell(sheet, 1, c)));

            // a template of the courier's own: order columns, a fixed value, goods columns on a second sheet
            int excel = Int("insert into DT_PostExcelTemp (CompanyId, ExpressId, TempName) values (1, @p0, 't') returning ExcelId", post);
            // ColValue names the field to show. The third row has ColValue '0' and shows its
            // ColData as a fixed text. PageNo 2 puts the goods count on the second sheet.
            Client.Sql(@"insert into DT_PostExcelTempDetail (ExcelId, SortNo, PageNo, ColName, ColValue, ColData) values
                (@p0, 1, 1, '序号', 'IndexNo', null), (@p0, 2, 1, '跟踪码', 'TrackCode', null), (@p0, 3, 1, '类型', '0', '礼品'), (@p0, 4, 2, '件数', 'GoodsNum', null)", excel);
            string file = (string)Call("ExcelPostDataNew", new { SDate = DateTime.Today, EDate = (DateTime?)null, PostId = post });
            // IndexNo numbers the rows from 1.
            Assert.Equal(new[] { "1", track, "礼品", "2" }, new[] { Cell(Sheet(file, 0), 1, 0), Cell(Sheet(file, 0), 1, 1), Cell(Sheet(file, 0), 1, 2), Cell(Sheet(file, 1), 1, 0) });
        }

        [Fact]
        public void TrackingNumbersBackToTheMarketplaces()
        {
            // With a shop of PlatType 1 in the company, GetAlibaba_Express must leave exactly one
            // EMS_ZX_ZX_US courier in JC_Express.
            Int("insert into JC_Shop (CompanyId, ShopName, PlatType) values (1, 'ali', 1) returning ShopId");
            Call("GetAlibaba_Express");
            Assert.Equal(1, Int("select count(*) from JC_Express where EName='EMS_ZX_ZX_US'"));

            int shop = Int("insert into JC_Shop (CompanyId, ShopName, PlatType, AccessToken) values (1, 's', 1, 'tok') returning ShopId");
            int bare = Int("insert into JC_Shop (CompanyId, ShopName, PlatType) values (1, 's', 1) returning ShopId");
            int post = Post("E");
            // m is a merged order (IsJoin 1); b and c are set as its members below.
            int a = Order(), b = Order(), c = Order(), d = Order(), m = Order("IsJoin=1");
            Client.Sql("update DT_OrderInfo set JoinOrderId=@p0 where OrderId in (@p1, @p2)", m, b, c);
            // Builds one track-back item. Its platform code and track code are P and T followed by
            // the order id.
            object Back(int o, int s, int join = 0) => new[] { new { OrderId = o, ShopId = s, PlatOrderCode = "P" + o, TrackCode = "T" + o, Post = post, IsJoin = join } };
            Assert.Equal("", (string)Call("Alibaba_TrackBack", new { list = Back(a, shop) }));
            // A shop with no access token is refused with this message.
            Assert.Equal("the shop has no access token;", (string)Call("Alibaba_TrackBack", new { list = Back(b, bare) }));
            // a merged order is declared for each order in it
            Call("Alibaba_TrackBack", new { list = Back(m, shop, 1) });
            // Two log rows ending in True for m, one for each of its members.
            Assert.Equal(2, Int("select count(*) from JC_Log where InnerId=@p0 and LogContext like '%True'", m));
            Call("wish_TrackBack", new { list = Back(c, shop) });
            Call("ebay_TrackBack", new { list = Back(d, shop) });
            // Each reported order, merged one included, gets TrackState 1.
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { a, m, c, d }.Select(o => Col("DT_OrderXXInfo.TrackState", o)));
            // The eBay call logs a row ending in Success for d.
            Assert.Equal(1, Int("select count(*) from JC_Log where InnerId=@p0 and LogContext like '%Success'", d));
        }

        [Fact]
        public void ReplacementParcels()
        {
            var g = Goods();
            int o = Order(), post = Post("E");
            Line(o, g.detail, 3);
            int line = Col("DT_OrderGoods.Id", o);
            // Two parcels. BGIndex ties the goods rows to parcels: 1 piece to TA and 2 to TB. TB's
            // order code is 22 characters long.
            Call("SaveSpare", new
            {
                OrderId = o,
                list1 = new[] { new { OrderId = o, OrderCode = "A1", TrackCode = "TA", Post = post, BGIndex = 1 }, new { OrderId = o, OrderCode = new string('x', 22), TrackCode = "TB", Post = post, BGIndex = 2 } },
                list2 = new[] { new { OrderGoodsId = line, GoodsNum = 1, BGIndex = 1 }, new { OrderGoodsId = line, GoodsNum = 2, BGIndex = 2 } }
            });
            Assert.Equal(new[] { 1, post }, new[] { Col("IsSpare", o), Col("DT_OrderXXInfo.Post", o) });
            // The order takes the first parcel's track code.
            Assert.Equal("TA", (string)Client.Sql("select TrackCode from DT_OrderXXInfo where OrderId=@p0", o));
            // a code too long is replaced by the company and the time; each parcel has its goods
            Assert.StartsWith("1" + DateTime.Now.ToString("MMdd"), (string)Client.Sql("select OrderCode from DT_OrderSpare where OrderId=@p0 and TrackCode='TB'", o));
            // The replacement code starts with the company id 1 followed by the month and day. The
            // TB parcel holds its 2 pieces.
            Assert.Equal(2, Int("select d.GoodsNum from DT_OrderSpareDetail d join DT_OrderSpare s on s.SpareId=d.SpareId where s.OrderId=@p0 and s.TrackCode='TB'", o));
            Call("CancelOrderSpare", new { OrderId = o });
            // Undone: IsSpare 0 and no parcels left.
            Assert.Equal(new[] { 0, 0 }, new[] { Col("IsSpare", o), Int("select count(*) from DT_OrderSpare where OrderId=@p0", o) });
        }

        [Fact]
        public void PostAndSendStates()
        {
            int a = Order("State=1, MateState=1"), b = Order("State=1, MateState=2");
            // to be sent: only orders still in the state the list showed
            Call("UpdateSendState", new { list = Ids(a, b), MateState = 1 });
            // b had MateState 2 rather than the 1 sent, so only a gets PostState 3.
            Assert.Equal(new[] { 3, 0 }, new[] { Col("PostState", a), Col("PostState", b) });
            // The New form, sent MateState 2, sets b to 3.
            Call("UpdateSendStateNew", new { list = Ids(b), MateState = 2 });
            Assert.Equal(3, Col("PostState", b));
            Call("UpdatePostState", new { list = Ids(a) });
            Assert.Equal(2, Col("PostState", a));
            Call("UpdateSendDoneState", new { list = Ids(a) });
            // Sent: State 2 and PostState 1.
            Assert.Equal(new[] { 2, 1 }, new[] { Col("State", a), Col("PostState", a) });

            // sent the new way, the locked goods leave the stock
            var g = Goods();
            // Both the detail's stock and the lot are 2. The line of 2 is locked and then sent,
            // leaving 0 in both.
            int lot = Lot(g.detail, 2);
            Client.Sql("update HW_GoodsDetail set GoodsNum=2 where DetailId=@p0", g.detail);
            int c = Order("State=1, MateState=1");
            Line(c, g.detail, 2);
            Call("UpdateMateGoods", new { OrderId = c });
            Call("UpdateSendDoneStateNew", new { list = Ids(c) });
            Assert.Equal(new[] { 2, 0, 0 }, new[] { Col("State", c), Sku("GoodsNum", g.detail), Int("select GoodsNum from HW_GoodsInList where InId=@p0", lot) });
        }

        [Fact]
        public void ImportingMarketplaceOrders()
        {
            var g = Goods();
            string c1 = Client.Unique("A"), c2 = Client.Unique("A");
            // The column headers of the marketplace sheet; a missing column is reported by its
            // name.
            string[] head = { "订单编号", "实付款(元)", "订单状态", "订单创建时间", "订单付款时间", "收货人姓名", "收货地址", "邮编", "联系电话", "联系手机", "单价(元)", "数量", "货号", "货品种类", "买家留言", "物流公司运单号", "货品标题", "买家公司名", "买家会员名" };
            // Builds one row. A row with an empty order code adds a goods line to the order above
            // it, as the line count of 2 for c1 shows.
            string[] Row(string code, string sku, string name = "") => new[] { code, "30", "交易成功", "2024-01-02 10:00", "", name, "路1号", "", "1", "2", "10", "1", sku, "", "", "", "货", "", "" };
            string file = UploadExcel(head, Row(c1, g.code + "-S", "张三"), Row("", "X-1"), Row(c2, "X-2", "李四"));
            // Three rows give two orders.
            Assert.Equal("数据成功共【2条】;", (string)Call("ImportAliOrder", new { FileName = file, ShopId = 0 }));
            int o1 = Int("select OrderId from DT_OrderInfo where PlatOrderCode=@p0", c1);
            // c1 has 2 lines, State 1 and OrderState 2.
            Assert.Equal(new[] { 2, 1, 2 }, new[] { Int("select count(*) from DT_OrderGoods where OrderId=@p0", o1), Col("State", o1), Col("OrderState", o1) });
            // Only the line whose SKU matched g adds demand: 1.
            Assert.Equal(1, Sku("GoodsPlanNum", g.detail));
            Assert.Equal("李四", (string)Client.Sql("select b.RevName from DT_OrderInfo a join DT_OrderXXInfo b on b.OrderId=a.OrderId where a.PlatOrderCode=@p0", c2));

            // An empty file name is refused.
            Assert.Equal("要导入的文件路径不能为空", (string)Call("ImportAliOrder", new { FileName = "", ShopId = 0 }));
            // A sheet without the zip column is refused, naming the column.
            Assert.Equal("导入模板的 邮编 列不存在;请导入格式不正确", (string)Call("ImportAliOrder", new { FileName = UploadExcel(head.Where(h => h != "邮编").ToArray()), ShopId = 0 }));

            // Taobao: orders and their goods in two text files
            string t = Client.Unique("TB");
            string orders = Upload("o.csv", System.Text.Encoding.UTF8.GetBytes("订单编号,买家会员名,买家支付宝账号,买家应付邮费,总金额,订单状态,买家实际支付金额,买家留言,收货人姓名,收货地址,修改后的收货地址,联系电话,联系手机,订单创建时间,订单付款时间,物流单号,物流公司\n"
                + t + ",bob,b@x,0,20,交易关闭,20,,王五,\"旧址,1\",新址,1,2,2024-01-02 10:00,2024-01-02 11:00,,\n"));
            // The goods file ties its lines to orders by order code. In the order file, the quoted
            // address keeps its comma inside one field.
            string goods = Upload("g.csv", System.Text.Encoding.UTF8.GetBytes("订单编号,标题,价格,购买数量,商家编码,商品属性,订单状态\n" + t + ",杯子,20,1," + g.code + "-S,红,交易关闭\n"));
            Assert.Equal("数据成功共【1条】;", (string)Call("ImportTaobaoOrder", new { FileName1 = orders, FileName2 = goods, ShopId = 0 }));
            int o = Int("select OrderId from DT_OrderInfo where PlatOrderCode=@p0", t);
            // The closed trade gets OrderState 3, and g's demand grows from 1 to 2.
            Assert.Equal(new[] { 3, 2 }, new[] { Col("OrderState", o), Sku("GoodsPlanNum", g.detail) });
            // The changed-address column wins over the first address.
            Assert.Equal("新址", (string)Client.Sql("select RevAddr from DT_OrderXXInfo where OrderId=@p0", o));
        }

        [Fact]
        public void SendingPartOfAnOrder()
        {
            var g = Goods();
            // lot1 holds 1 at 10; lot2 holds 5 at 20.
            int lot1 = Lot(g.detail, 1, 10), lot2 = Lot(g.detail, 5, 20);
            // Detail stock 6 = 1 + 5, with a demand of 3.
            Client.Sql("update HW_GoodsDetail set GoodsNum=6, GoodsPlanNum=3 where DetailId=@p0", g.detail);
            int o = Order("State=1, MateState=1");
            Line(o, g.detail, 3);
            JToken goods = Call("GetOrderGoods", new { OrderId = o });
            Assert.Equal(3, (int)goods.Single()["NowNum"]);
            // the first lot is emptied, the next gives the rest: stock and demand fall, the cost is kept
            Assert.Equal("发货成功，已经扣除库存", (string)Call("UpdateOrderPartGoods", new { OrderId = o, list = goods }));
            // Trace: 3 wanted. lot1 gives 1 (down to 0) and lot2 gives 2 (5 down to 3). Stock
            // falls 6 − 3 = 3, demand falls to 0 and OutNum is 3.
            Assert.Equal(new[] { 0, 3, 3, 0, 3 }, new[] { Int("select GoodsNum from HW_GoodsInList where InId=@p0", lot1), Int("select GoodsNum from HW_GoodsInList where InId=@p0", lot2),
                Sku("GoodsNum", g.detail), Sku("GoodsPlanNum", g.detail), Col("DT_OrderGoods.OutNum", o) });
            // Cost: 1 × 10 + 2 × 20 = 50.
            Assert.Equal(50m, (decimal)Client.Sql("select MatePrice from DT_OrderInfo where OrderId=@p0", o));

            var h = Goods();
            int p = Order("State=1, MateState=1");
            Line(p, h.detail, 1);
            // h has no lots, so the send is refused with the stock message.
            Assert.Equal("库存数量不足货物库存已经被其它订单锁定，不能发货", (string)Call("UpdateOrderPartGoods", new { OrderId = p, list = Call("GetOrderGoods", new { OrderId = p }) }));
        }
    }
}
