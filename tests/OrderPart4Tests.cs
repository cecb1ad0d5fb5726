/*
 * Tests the order web service's part-4 endpoints end to end against a live database, as a
 * logged-in admin. Each test seeds rows with raw SQL through Client, calls the service, then
 * checks the returned JSON, any file the service wrote and the database columns it changed. Order,
 * Line, Goods and Post come from DingDanTests through the static import. Shop inserts a shop row
 * directly. Codes from Client.Unique let the tests find their own rows among older data.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using Xunit;
using static TradeManage.Tests.DingDanTests;

namespace TradeManage.Tests
{
    /// <summary>Orders, part 4: AliExpress online logistics, order Excel, weights, buyer messages, OneWorld, promotions, tracking numbers, after-sales.</summary>
    public class OrderPart4Tests
    {
        /// <summary>
        /// Prefix joined to every method name passed to Call, so each call targets this one asmx
        /// service.
        /// </summary>
        const string S = "DingDan/DD_OrderService.asmx/";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test logs in once and reuses that
        /// session.
        /// </summary>
        readonly Client admin = Client.LogIn();

        JToken Call(string method, object args = null) => admin.Call(S + method, args);

        static int Int(string sql, params object[] args) => Client.SqlInt(sql, args);

        /// <summary>
        /// The column name is pasted into the SQL text, so col must be a literal column name; only
        /// the order id is bound.
        /// </summary>
        static object Rev(string col, int order) => Client.Sql("select " + col + " from DT_OrderXXInfo where OrderId=@p0", order);

        /// <summary>
        /// Paths returned by the service are relative to src, which is reached by going four
        /// folders up from the test output folder.
        /// </summary>
        static string SrcPath(string file) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src", file);

        /// <summary>
        /// An empty token gives a shop the service treats as lacking an access token, which is the
        /// failure case below.
        /// </summary>
        static int Shop(string token = "tok") => Int("insert into JC_Shop (CompanyId, ShopName, PlatType, AccessToken) values (1, 's', 1, @p0) returning ShopId", token);

        [Fact]
        public void AliExpressOnlineLogistics()
        {
            int shop = Shop(), bare = Shop("");
            var g = Goods();
            string code = Client.Unique("P"), service = Client.Unique("S");
            // The second fragment sets columns that are later read back through Rev, such as
            // receiver name, address and country.
            int o = Order("ShopId=" + shop, "RevName='Ann', RevAddr='1 #Road', CountryCode='US'", code);
            Line(o, g.detail, 1, null, "杯子");
            // The local function sends the one order with a chosen shop and online post id, plus a
            // sender block, so the failing and passing calls differ only in those two values.
            JToken Online(int s, string post) => Call("Alibaba_Online", new
            {
                list = new[] { new { OrderId = o, ShopId = s, PlatOrderCode = code, OnlinePostId = post } }, PostInfo = "CAINIAO_STANDARD", InnerPostId = 1, InnerName = "顺丰速运", InnerCode = "SF1",
                tempmd = new { name = "Li", mobile = "1", province = "GD", city = "SZ", postcode = "518000", streetAddress = "Rd #2" }
            });
            // The empty-token shop fails, and the reply is the platform order code followed by the
            // failure reason.
            Assert.Equal(code + "创建失败the shop has no access token", (string)Online(bare, ""));
            // An empty reply means every order in the list was created.
            Assert.Equal("", (string)Online(shop, ""));
            // On success, PostInfo is stored as OnlinePostId, InnerCode is copied over and Post is
            // set to 0.
            Assert.Equal(new object[] { "CAINIAO_STANDARD", "SF1", 0 }, new[] { Rev("OnlinePostId", o), Rev("InnerCode", o), Rev("Post", o) });
            // This same list feeds the next three calls and carries the tracking number they
            // should store and print.
            object[] list = { new { OrderId = o, ShopId = shop, PlatOrderCode = code, TrackCode = "LP" + code } };
            Assert.Equal("获取成功", (string)Call("GetOnlineTrackNo", new { list }));
            Assert.Equal("LP" + code, Rev("TrackCode", o));
            // The service writes a label file and returns its path; the file must contain the
            // tracking number, and the order is marked printed.
            string label = (string)Call("GetOnlineLogisticsPrint", new { list });
            Assert.Contains("LP" + code, File.ReadAllText(SrcPath(label)));
            Assert.Equal(1, Int("select PrintState from DT_OrderInfo where OrderId=@p0", o));
            Assert.Equal(2, Call("GetOnlineLogistics", new { OrderCode = code, ShopId = shop }).Count());
            // JC_OnlineLogistics takes values by position, and the new id must appear under
            // logisticsServiceId in the list.
            Client.Sql("insert into JC_OnlineLogistics values (@p0, 'x')", service);
            Assert.Contains(service, Call("GetOnlineLogisticsList").Select(s => (string)s["logisticsServiceId"]));
        }

        [Fact]
        public void OrderExcelAndWeights()
        {
            string code = Client.Unique("P");
            // o carries weight 120 and fee 3 for the export; p is a plain order used later by
            // SaveOrderWeight.
            int o = Order("State=1", "RevName='Ann', TotalWeight=120, PostFee=3", code), p = Order();
            // Name is set to o's unique code, so the first data row should be o.
            string file = (string)Call("ExcelOrderData", new
            {
                PlatType = 0, ShopId = 0, DateType = 0, SDate = (DateTime?)null, EDate = (DateTime?)null, TjType = 1, Name = code, PrintState = -1, MateState = -1, MoneyState = -1,
                OutDays = 0, State = -1, IsSku = 0, IsError = 0, IsDetail = 0, HBOrder = 0
            });
            using (FileStream fs = File.OpenRead(SrcPath(file)))
            {
                // Row 0 is the header, so row 1 is the first order.
                NPOI.SS.UserModel.IRow row = new HSSFWorkbook(fs).GetSheetAt(0).GetRow(1);
                // Cells 0, 6, 16 and 17 hold order code, receiver, fee and weight, with the
                // numbers as two-decimal text.
                Assert.Equal(new[] { code, "Ann", "3.00", "120.00" }, new[] { 0, 6, 16, 17 }.Select(c => row.GetCell(c).StringCellValue));
            }

            // a blank fee leaves the order's as it is; rows with faults are told and skipped
            string xls = Client.SaveExcel(false, new[] { "订单号", "重量(克)", "运费" }, new[] { code, "250", "" }, new[] { "", "5", "1" }, new[] { code, "x", "1" });
            // Sheet rows count from 1 with the header as row 1. Row 2 imports, row 3 has no order
            // code and row 4 has a weight of "x", so the count is 1 and both faults are reported.
            Assert.Equal("数据导入成功【1条】;第3 行订单号没填<br/>第4 行的重量(克)必须是数字<br/>", (string)Call("ImportOrderWeight", new { FileName = xls }));
            // The weight becomes 250 from row 2, and the blank fee leaves 3.
            Assert.Equal(new object[] { 250m, 3m }, new[] { Rev("TotalWeight", o), Rev("PostFee", o) });
            // A sheet with only the order-number header is rejected before any row is read.
            Assert.Equal("导入模板的 重量(克) 列不存在;请导入格式不正确", (string)Call("ImportOrderWeight", new { FileName = Client.SaveExcel(false, new[] { "订单号" }) }));
            // SaveOrderWeight writes the given weight and fee straight onto each listed order.
            Call("SaveOrderWeight", new { list = new[] { new { OrderId = p, PostFee = 7.5, TotalWeight = 80 } } });
            Assert.Equal(new object[] { 80m, 7.5m }, new[] { Rev("TotalWeight", p), Rev("PostFee", p) });
        }

        [Fact]
        public void BuyerMessages()
        {
            int shop = Shop();
            // face is a unique code starting with "/:", registered below as an emoticon image.
            string code = Client.Unique("P"), who = Client.Unique("买家"), face = Client.Unique("/:");
            Order("State=1, ShopId=" + shop, "Post=0", code);
            // The image URL is the code plus ".gif", joined with the SQL || operator.
            Client.Sql("insert into JC_AliFaceImg (Code, ImgUrl) values (@p0, @p0 || '.gif')", face);
            int w1 = Int("insert into DT_Leaveword (ShopId, orderId, senderName, wordContent, wordCreateCN) values (@p0, @p1, @p2, @p3, now()) returning Id", shop, code, who, "hi " + face);
            // The second message is one minute later, so a newest-first list shows w2 before w1.
            int w2 = Int("insert into DT_Leaveword (ShopId, orderId, senderName, wordContent, wordCreateCN) values (@p0, @p1, @p2, 'again', now() + interval '1 minute') returning Id", shop, code, who);
            // ReadState picks unread (0) or read (1), and Content matches the unique sender name.
            JToken Unread(int read) => Call("GetListDT_Leaveword", new { ShopId = shop, SDate = (DateTime?)null, EDate = (DateTime?)null, Content = who, OrderCode = "", State = -1, ReadState = read, PageIndex = 1, PageSize = 10 });
            JToken page = Unread(0);
            Assert.Equal(new[] { w2, w1 }, page["DataSource"].Select(w => (int)w["Id"]));
            // The emoticon code in the text becomes an img tag whose src is the image URL prefixed
            // with "../".
            Assert.Equal("hi <img src='../" + face + ".gif'/>", (string)page["DataSource"][1]["wordContent"]);
            // Marking w1 read removes it from the unread list and leaves w2.
            Call("UpdateLeavewordState", new { list = new[] { new { Id = w1, ShopId = shop, typeId = "1" } } });
            Assert.Equal(new[] { w2 }, Unread(0)["DataSource"].Select(w => (int)w["Id"]));
            // "H" before an order number is left out
            Call("UpdateLeavewordStateForOrder", new { ordercode = "H" + code });
            // After the whole order is marked read, both messages appear in the read list.
            Assert.Equal(2, (int)Unread(1)["RowCount"]);
            // The per-order list is oldest first and also ignores the "H" prefix.
            Assert.Equal(new[] { w1, w2 }, Call("GetLeavewordFromOrder", new { OrderCode = "H" + code }).Select(w => (int)w["Id"]));
        }

        [Fact]
        public void OneWorldParcels()
        {
            var g = Goods();
            Client.Sql("update HW_GoodsDetail set Weight=200 where DetailId=@p0", g.detail);
            // Both posts use code "OW", but only post gets the API credentials and express link
            // below; bare has none.
            int post = Post("OW"), bare = Post("OW");
            int express = Int("insert into JC_Express (Name) values ('OneWorld') returning ExpressID");
            Client.Sql("update JC_ExpressPost set UserCode='u', CheckCode='k', customercode='CORREOS', vipcode='DDU', ExpressID=@p1 where ExpressPostID=@p0", post, express);
            string code = Client.Unique("P"), tm = Client.Unique("P");
            // OrderCode tm differs from the platform code, so later checks can tell which one each
            // service uses.
            int o = Order("State=1, TotalPrice=10, OrderCode='" + tm + "'", "RevName='Ann', RevAddr='1 Road, Town', CountryCode='ES', TotalWeight=300", code);
            Line(o, g.detail);
            object list = new[] { new { OrderId = o } };
            // An empty ShippingMethod fails, and the reply is the code followed by the reason.
            Assert.Equal(code + "创建失败，原因ReferenceId and ShippingMethod are required;", (string)Call("OnewordCreate", new { list, WarehouseCode = "SH", ShippingMethod = "", OId = 2, PostId = post }));
            // the parcel gets OneWorld's process code and then at once its tracking number
            Assert.Equal("", (string)Call("OnewordCreate", new { list, WarehouseCode = "SH", ShippingMethod = "CORREOS", OId = 2, PostId = post }));
            // The process code and tracking number are both built from the platform code, and OId
            // 2 becomes LogisticsId.
            Assert.Equal(new object[] { "OW" + code, "TNOW" + code, 2 }, new[] { Rev("PostOneCode", o), Rev("TrackCode", o), Rev("LogisticsId", o) });
            Assert.Equal("", (string)Call("OnewordGetTrackCode", new { list, PostId = post }));
            // A post without account and token is refused before any order is sent.
            Assert.Equal("该物流需要api的账号和令牌", (string)Call("OnewordGetTrackCode", new { list, PostId = bare }));
            Assert.Contains("OW" + code, File.ReadAllText(SrcPath((string)Call("OnewordGetPdf", new { list, PostId = post }))));
            Assert.Equal("", (string)Call("OnewordUpdateWeight", new { list, PostId = post }));
            // The code and password are the credentials set on post.
            Assert.Equal("成功", (string)Call("OnewordSQ", new { Code = "u", Pwd = "k" }));
            Assert.Equal(5, Call("GetShippingMethods").Count());

            // DD_OrderServiceForTM asks its OneWorld services for the number when the order's is asked for: tracking number, process code
            const string TM = "DingDan/DD_OrderServiceForTM.asmx/";
            JToken t = admin.Call(TM + "GetOrderTrackCodeModel", new { model = new { OrderId = o, Post = post, PlatOrderCode = code, IsSpare = 0 } });
            // This service builds the numbers from OrderCode tm and returns them as
            // "tracking,process".
            Assert.Equal(new[] { "", "TNOW" + tm + ",OW" + tm }, new[] { (string)t["Error"], (string)t["TrackCode"] });
            // The apply row keeps the process code as TrackCode2, with TrackType 1 and the post
            // used.
            Assert.Equal(new object[] { "OW" + tm, 1, post }, new[] { Client.Sql("select TrackCode2 from DT_TrackCodeApply where OrderId=@p0", o), Client.Sql("select TrackType from DT_TrackCodeApply where OrderId=@p0", o), Client.Sql("select PostId from DT_TrackCodeApply where OrderId=@p0", o) });
            // This call returns raw JSON text, so only the success flag is checked.
            Assert.Contains("\"Succeeded\":true", (string)admin.Call(TM + "OnewordUpdateWeight", new { ProcessCode = "OW" + tm, weight = 300 }));
            Assert.Contains("OW" + code, File.ReadAllText(SrcPath((string)admin.Call(TM + "OnewordGetPdf", new { list, PostId = post }))));
            Assert.Equal("验证失败", (string)admin.Call(TM + "OnewordSQ", new { Code = "", Pwd = "k" }));
            Assert.Equal(5, admin.Call(TM + "GetShippingMethods").Count());
        }

        [Fact]
        public void ShopPromotions()
        {
            var g = Goods();
            int shop = Shop();
            string name = Client.Unique("活动");
            // An unknown goods code saves nothing and returns 0; a known one returns the new id.
            Assert.Equal(0, (int)Call("SaveShopActive", new { Model = new { ShopId = shop, GoodsCode = "nope", ActiveName = name } }));
            int id = (int)Call("SaveShopActive", new { Model = new { ShopId = shop, GoodsCode = g.code, ActiveName = name, StartDate = DateTime.Today } });
            // The activity name is passed in the GoodsCode filter, and it finds the row.
            JToken List() => Call("GetListDT_ShopActive", new { ShopId = shop, GoodsCode = name, SDate = DateTime.Today, PageIndex = 1, PageSize = 10 });
            JToken a = List()["DataSource"].Single();
            // InName is the logged-in admin's name, and GoodsId is resolved from the goods code.
            Assert.Equal(new object[] { id, "管理员", Int("select GoodsId from HW_GoodsInfo where GoodsCode=@p0", g.code) }, new object[] { (int)a["Id"], (string)a["InName"], (int)a["GoodsId"] });
            Call("DeleteShopActive", new { Id = id });
            Assert.Equal(0, (int)List()["RowCount"]);
        }

        [Fact]
        public void TrackingNumbersAppliedAndScanned()
        {
            int post = Post("E");
            string code = Client.Unique("P"), t1 = Client.Unique("T"), t2 = Client.Unique("T");
            // A shipped order posted today, so its scan row falls inside today's date range.
            int o = Order("State=2, PostState=1, PostDate=now()", "Post=" + post, code);
            JToken Save(string track, int spare) => Call("SaveTrackCode", new { OrderId = o, TrackType = 2, OrderCode = code, IsSpare = spare, PostId = post, trackcode = track });
            Assert.Equal("成功", (string)Save(t1, 1));
            // The same number cannot be saved twice for the order.
            Assert.Equal("该跟踪码已经存在", (string)Save(t1, 1));
            Save(t2, -1);
            // the order keeps its first number; the others are listed with it
            Assert.Equal(new[] { t1, t2 }, Call("GetOrderTrackCodeList", new { OrderId = o }).Select(t => (string)t["TrackCode"]));
            // The order keeps the first number and its spare flag 1; t2 only joins the list.
            Assert.Equal(new object[] { t1, 1 }, new[] { Rev("TrackCode", o), Client.Sql("select IsSpare from DT_OrderInfo where OrderId=@p0", o) });

            // Reads the confirmation flag of the single scan row for today and this post.
            int Sure() => (int)Call("Get_TrackScanList", new { SDate = DateTime.Today, EDate = DateTime.Today, PostId = post }).Single()["IsSure"];
            Assert.Equal(0, Sure());
            // The first confirmation changes one row, and repeating it changes none.
            Assert.Equal(1, (int)Call("UpdateTrackScanSure", new { TrackCode = t1 }));
            Assert.Equal(0, (int)Call("UpdateTrackScanSure", new { TrackCode = t1 }));
            Assert.Equal(1, Sure());
        }

        [Fact]
        public void AfterSales()
        {
            int o = Order(), img = Int("insert into JC_Resource (CompanyId, FileName) values (1, 'a.jpg') returning id");
            // imglist holds resource ids for the after-sale record.
            Assert.Equal("成功", (string)Call("SaveOrderSaleBack", new { Model = new { OrderId = o, SaleType = 1, BackMoney = 5.5, BackReason1 = "破损", imglist = new[] { new { id = img } } } }));
            JToken back = Call("GetSaleBackModel", new { OrderId = o, SaleType = 1 });
            // The ids are stored as text in ImageIds, and imglist is rebuilt from them.
            Assert.Equal(new object[] { img.ToString(), img, "管理员", 5.5m }, new object[] { (string)back["ImageIds"], (int)back["imglist"][0]["id"], (string)back["InName"], (decimal)back["BackMoney"] });
            // No record of sale type 2 exists, so the model is JSON null.
            Assert.Equal(JTokenType.Null, Call("GetSaleBackModel", new { OrderId = o, SaleType = 2 }).Type);

            Assert.Equal("成功", (string)Call("SaveOrderBlank", new { model = new { OrderId = o, GoodsCode = "G1", GoodsNum = 2 } }));
            // max(Id) picks the blank record just saved for this order.
            JToken blank = Call("GetOrderBlankModel", new { Id = Int("select max(Id) from DT_OrderBlank where OrderId=@p0", o) });
            Assert.Equal(new object[] { 1, "管理员", 2 }, new object[] { (int)blank["State"], (string)blank["InName"], (int)blank["GoodsNum"] });
        }
    }
}
