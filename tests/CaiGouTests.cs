/*
 * Drives the purchasing web service over HTTP as the logged-in administrator. It seeds goods,
 * suppliers and orders straight into the database, then checks both the service's answers and the
 * stock columns the service should change. Goods builds an item with one SKU whose stock,
 * in-transit and order-wanted counts the test chooses. Purchase places a purchase through
 * SaveChase and finds it again by its unique code. Codes from Unique let each test find its own
 * rows among data left by earlier runs.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TradeManage.Tests
{
    public class CaiGouTests
    {
        /// <summary>
        /// Prefix that Call puts before every method name, so tests pass only the web method's
        /// name.
        /// </summary>
        const string G = "CaiGou/CGService.asmx/";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test logs in and gets its own session
        /// cookie.
        /// </summary>
        readonly Client admin = Client.LogIn();

        JToken Call(string method, object args = null) => admin.Call(G + method, args);

        /// <summary>A goods item with one SKU (stock, in transit, wanted by orders); returns (GoodsId, DetailId, code).</summary>
        static (int goods, int detail, string code) Goods(int stock = 0, int inNum = 0, int plan = 0)
        {
            // The random code is the goods code, the SKU stem and the name later searched for, so
            // lookups by it match only this item.
            string code = Client.Unique("CG");
            // Setting State to 1 makes the item a live product.
            int goods = Client.SqlInt("insert into HW_GoodsInfo (CompanyId, GoodsCode, GoodsName, State, Remark) values (1, @p0, '采购品', 1, '易碎;') returning GoodsId", code);
            // The SKU is code + "-S", which GetGoodsSPDetailFromType searches for. Price 2 is the
            // BuyMoney that GetGoodsSPDetail is expected to return.
            int detail = Client.SqlInt("insert into HW_GoodsDetail (GoodsId, SKU1, TypeCode, GoodsNum, GoodsInNum, GoodsPlanNum, Price) values (@p0, @p1, '001', @p2, @p3, @p4, 2) returning DetailId", goods, code + "-S", stock, inNum, plan);
            return (goods, detail, code);
        }

        /// <summary>
        /// column is pasted into the query text, not bound as a parameter, so callers pass a bare
        /// HW_GoodsDetail column name such as GoodsInNum or GoodsNum.
        /// </summary>
        static int Detail(int detail, string column) => Client.SqlInt("select " + column + " from HW_GoodsDetail where DetailId=@p0", detail);

        /// <summary>A purchase of num pieces of the goods through SaveChase; returns its ChaseId.</summary>
        int Purchase((int goods, int detail, string code) g, int num, int checkUid = 0)
        {
            // One code serves as ChaseCode and BuyCode, and code + "P" as the waybill. The courier
            // import test relies on that pairing to match its file rows to the purchase.
            string code = Client.Unique("C");
            // ChaseId 0 asks SaveChase for a new purchase. A non-zero CheckUid sends it for
            // approval.
            Call("SaveChase", new { model = new { ChaseId = 0, ChaseCode = code, BuyCode = code, CheckUid = checkUid, GoodsNum = num }, Goodslist = new[] { new { Id = 0, DetailId = g.detail, GoodsCode = g.code, BuyNum = num, BuyMoney = 3 } }, Postlist = new[] { new { PostCode = code + "P", PostName = "顺丰" } } });
            // SaveChase's answer is ignored. The new id is read back by the unique ChaseCode.
            return Client.SqlInt("select ChaseId from CG_Purchase where ChaseCode=@p0", code);
        }

        [Fact]
        public void GoodsToBuyAndTheirSuppliers()
        {
            // Stock 1, nothing in transit and 3 wanted by orders.
            var g = Goods(stock: 1, plan: 3);
            int supplier = Client.SqlInt("insert into JC_Supplier (CompanyId, SupplierName, BuyUserId, BuyerName) values (1, @p0, 1, '管理员') returning SupplierId", g.code);
            Client.Sql("insert into JC_SupplierGoods (SupplierId, GoodsId, GoodsPrice) values (@p0, @p1, 1.5); update HW_GoodsInfo set Supplier=@p0 where GoodsId=@p1", supplier, g.goods);
            JToken list = Call("GetListCGGoodsInfo", new { IsXYCG = 1, SortId = 0, IsAQKC = 0, IsDays = 30, GoodsCode = g.code, SKU = "", Supplier = "", SNum = -1, ENum = -1, SCKNum = -1, ECKNum = -1, PageIndex = 1, PageSize = 10, Sort = "" });
            // LeftNum traces as 1 in stock + 0 in transit - 3 wanted = -2.
            Assert.Equal(-2, (int)list["DataSource"].Single()["LeftNum"]);
            // SupplierId comes back as the supplier's name, which equals g.code because the
            // supplier was named after the goods.
            Assert.Equal(g.code, (string)list["DataSource"].Single()["SupplierId"]);
            // The buyer lookups below expect the buyer name from the supplier row inserted above.
            Call("BuyGoodsMate");
            // Only the buyer filter varies. "管理" is part of "管理员", so the first query shows the
            // filter matches on part of a name. "别人" must match nothing.
            object tm(string buyer) => new { IsXYCG = 0, SortId = 0, IsAQKC = 0, IsDays = 0, GoodsCode = g.code, SKU = "", Supplier = "", SNum = -1, ENum = -1, BuyName = buyer, PageIndex = 1, PageSize = 10, Sort = "" };
            Assert.Equal("管理员", (string)Call("GetListCGGoodsInfoForTM", tm("管理"))["DataSource"].Single()["BuyName"]);
            Assert.Equal(0, (int)Call("GetListCGGoodsInfoForTM", tm("别人"))["RowCount"]);
            Assert.Equal(g.code, (string)Call("GetListCG_GoodsMate", new { SupplierName = g.code, Goods = "", Buyer = "", PageIndex = 1, PageSize = 10 })["DataSource"].Single()["GoodsCode"]);

            // GoodsNum echoes the stock of 1 given to Goods.
            Assert.Equal(1, (int)Call("GetListJC_CGSupplier", new { GoodsCode = g.code, Supplier = "", State = 1, PageIndex = 1, PageSize = 10 })["DataSource"].Single()["GoodsNum"]);
            Assert.Equal(g.code, (string)Call("GetSupplierModel", new { SupplierId = supplier })["SupplierName"]);
            // Expected: "1", then today's date as yyyyMMdd, then four digits, 13 characters in
            // all. The TM variant drops the leading "1".
            Assert.Matches("^1" + DateTime.Today.ToString("yyyyMMdd") + "\\d{4}$", (string)Call("GetCGGCode"));
            Assert.Matches("^" + DateTime.Today.ToString("yyyyMMdd") + "\\d{4}$", (string)Call("GetCGGCodeForTM"));
            Assert.Contains(Call("GetSNGoods"), s => (int)s["DetailId"] == g.detail);
            // The plain detail gives the SKU's own Price of 2. The supplier variant gives that
            // supplier's GoodsPrice of 1.5.
            Assert.Equal(2m, (decimal)Call("GetGoodsSPDetail", new { GoodsId = g.goods }).Single()["BuyMoney"]);
            Assert.Equal(1.5m, (decimal)Call("GetGoodsSPDetailForTM", new { GoodsId = g.goods, SupplierId = supplier }).Single()["BuyMoney"]);
            Assert.Single(Call("GetGoodsForSupplier", new { SupplierId = supplier }));
            Assert.Single(Call("GetGoodsSPDetailNew", new { IsLeft = 1, GoodsCode = g.code }));
            Assert.Single(Call("GetGoodsSPDetailFromType", new { Type = 2, IsLeft = 0, GoodsCode = g.code + "-S" }));

            // Saves user 1 as step-1 approver for CG purchases, so GetCheckConfig must name that
            // user "admin".
            admin.Call("Service.asmx/SaveCheckConfig", new { list = new[] { new { CheckType = "CG", StepNo = 1, CheckUserId = "1" } }, CheckType = "CG" });
            Assert.Equal("admin", (string)Call("GetCheckConfig", new { StepNo = 1 }).Single()["UserName"]);
        }

        [Fact]
        public void PurchaseOrdersFollowInTransitStock()
        {
            // With CheckUid 1, buying 5 raises GoodsInNum from 0 to 5 and pushes an approval
            // message as the newest window message.
            var g = Goods();
            int chase = Purchase(g, 5, checkUid: 1);
            Assert.Equal(5, Detail(g.detail, "GoodsInNum"));
            Assert.Contains("采购审批模块", (string)admin.Call("UserService.asmx/GetListWindowMess").Last()["text"]);
            JToken line = Call("GetPurchaseGoodsList", new { ChaseId = chase }).Single();
            Assert.Equal(5, (int)line["BuyNum"]);

            // The line fetched from the service is edited and sent back whole, so its other fields
            // keep their stored values.
            line["BuyNum"] = 8;
            Call("SaveChaseForTM", new { model = new { ChaseId = chase, ChaseCode = "x" }, Goodslist = new[] { line }, Postlist = new object[0] });
            Assert.Equal(8, Detail(g.detail, "GoodsInNum"));
            // The log records the change in transit: 8 - 5 = 3.
            Assert.Equal(3, Client.SqlInt("select ChangeNum from HW_Log where DetailId=@p0 and ChageType=3", g.detail));

            // CFNum 3 splits 3 of the 8 into a new purchase whose id comes back. The original
            // keeps 8 - 3 = 5, and the new header's GoodsNum is 3.
            line["BuyNum"] = 8; line["CFNum"] = 3;
            int split = (int)Call("SaveCFChaseForTM", new { model = new { ChaseId = chase }, Goodslist = new[] { line } });
            Assert.Equal(3, (int)Call("GetPurchaseGoodsList", new { ChaseId = split }).Single()["BuyNum"]);
            Assert.Equal(5, (int)Call("GetPurchaseGoodsList", new { ChaseId = chase }).Single()["BuyNum"]);
            Assert.Equal(3, (int)Call("GetPurchaseModel", new { ChaseId = split })["GoodsNum"]);

            // Searching by goods code with ChaseCodeType 3 finds both the original and the split
            // purchase, so RowCount is 2.
            Assert.Equal(2, (int)Call("GetListCG_PurchaseForTM", new { IsDetail = 1, ChaseCodeType = 3, ChaseCode = g.code, DateType = 0, SNum = -1, ENum = -1, SPrice = -1, EPrice = -1, DHState = -1, State = -1, PostState = 0, IsGC = 0, IsBH = 0, Supplier = "", BuyAccount = "0", SDate = (DateTime?)null, EDate = (DateTime?)null, PageIndex = 1, PageSize = 10 })["RowCount"]);
            JToken page = Call("GetListCG_Purchase", new { IsDetail = 1, ChaseCodeType = 0, ChaseCode = "", NameType = 1, Name = "管理员", SNum = 2, ENum = 2, SPrice = -1, EPrice = -1, DHState = 0, DateType = 1, State = 0, SDate = DateTime.Today, EDate = DateTime.Today, PageIndex = 1, PageSize = 100 });
            // Needs the original purchase in today's page with its goods line carrying SKU1.
            Assert.Contains(page["DataSource"], p => (int)p["ChaseId"] == chase && p["GoodsList"].Single()["SKU1"] != null);
        }

        [Fact]
        public void CheckingAPurchase()
        {
            var g = Goods();
            // The purchase needs approval, so it shows in the approval list filtered with State 0.
            int chase = Purchase(g, 4, checkUid: 1);
            JToken mine = Call("GetListCG_CheckPurchase", new { IsDetail = 0, ChaseCode = "", BuyCode = "", Goods = "", Name = "", DHState = -1, State = 0, SDate = (DateTime?)null, EDate = (DateTime?)null, PageIndex = 1, PageSize = 100 });
            Assert.Contains(mine["DataSource"], p => (int)p["ChaseId"] == chase);
            Call("SaveChaseCheck", new { ChaseId = chase, IsCheck = 1 });
            Assert.Equal(1, (int)Call("GetPurchaseModel", new { ChaseId = chase })["IsCheck"]);
            // Rejecting with State 2 takes the 4 pieces back out of transit, so GoodsInNum returns
            // to 0 and the purchase's State becomes 2.
            Call("CheckPurchase", new { Code = "c", Remark = "贵", InUserId = 1, ChaseId = chase, CheckContent = "不买", State = 2 });
            Assert.Equal(0, Detail(g.detail, "GoodsInNum"));
            Assert.Equal(2, (int)Call("GetPurchaseModel", new { ChaseId = chase })["State"]);
        }

        [Fact]
        public void ReceivingPurchases()
        {
            var g = Goods();
            int chase = Purchase(g, 5);
            // Receives 3 of 5 pieces. The line sent back in list1 carries InGoodsNum 3, and list
            // holds the matching store row.
            JToken line = Call("GetPurchaseInGoodsList", new { ChaseId = chase }).Single();
            line["InGoodsNum"] = 3;
            Call("SaveChaseInStore", new { ChaseId = chase, ErrorInfo = "", State = 1, list = new[] { new { GoodsDetailId = g.detail, StoreId = 0, GoodsNum = 3, AddNum = 3, Price = 3, State = 1 } }, list1 = new[] { line }, list2 = new object[0] });
            // Stock rises 0 → 3 and in transit falls 5 → 2. GoodsState 1 marks a partly received
            // purchase.
            Assert.Equal(3, Detail(g.detail, "GoodsNum"));
            Assert.Equal(2, Detail(g.detail, "GoodsInNum"));
            Assert.Equal(1, (int)Call("GetPurchaseModel", new { ChaseId = chase })["GoodsState"]);
            // Found by goods code with receipt dates set to today, since the receipt was just
            // made.
            JToken inList = Call("GetListCG_Inchase", new { PostCode = "", IsDetail = 1, ChaseCode = "", BuyCode = "", Goods = g.code, Name = "", DHState = 1, State = -1, SDate = (DateTime?)null, EDate = (DateTime?)null, SRKDate = DateTime.Today, ERKDate = DateTime.Today, PageIndex = 1, PageSize = 10 });
            Assert.Equal(chase, (int)inList["DataSource"].Single()["ChaseId"]);

            int row = (int)Call("GetChaseInStoreList", new { ChaseId = chase, State = 1 }).Single()["Id"];
            // Deleting the receipt row undoes it: stock back to 0, in transit back to 5.
            Call("DeleteChaseInStore", new { Id = row });
            Assert.Equal(0, Detail(g.detail, "GoodsNum"));
            Assert.Equal(5, Detail(g.detail, "GoodsInNum"));

            var direct = Goods();
            int chaseDirect = Purchase(direct, 5);
            // ChaseInStore receives the whole purchase at once and answers 0. All 5 move from
            // transit to stock, and GoodsState becomes 2.
            Assert.Equal(0, (int)Call("ChaseInStore", new { ChaseId = chaseDirect }));
            Assert.Equal(5, Detail(direct.detail, "GoodsNum"));
            Assert.Equal(0, Detail(direct.detail, "GoodsInNum"));
            Assert.Equal(2, (int)Call("GetPurchaseModel", new { ChaseId = chaseDirect })["GoodsState"]);
            Call("SaveChaseInStoreNew", new { ChaseId = chaseDirect, ErrorInfo = "", State = 1, list = new[] { new { GoodsDetailId = direct.detail, StoreId = 0, GoodsNum = 1, AddNum = 0, Price = 3, State = 1 } }, list1 = new object[0], list2 = new object[0] });
            // Once another receipt row exists for the purchase, the same call answers 1 instead of
            // 0.
            Assert.Equal(1, (int)Call("ChaseInStore", new { ChaseId = chaseDirect }));

            var g2 = Goods();
            int chase2 = Purchase(g2, 2);
            // The New variant also receives everything and answers 0. The TM list then shows
            // InGoodsNum 2.
            Assert.Equal(0, (int)Call("ChaseInStoreNew", new { ChaseId = chase2 }));
            Assert.Equal(2, Detail(g2.detail, "GoodsNum"));
            Assert.Equal(2, (int)Call("GetPurchaseInGoodsForTM", new { ChaseId = chase2 }).Single()["InGoodsNum"]);

            var g3 = Goods();
            int chase3 = Purchase(g3, 4);
            // A full receipt of 4 with IsDH 1 puts all 4 in stock and sets GoodsState 3.
            Call("SaveChaseInStoreForTM", new { ChaseId = chase3, PostionId = 0, IsGC = 0, list = new[] { new { GoodsDetailId = g3.detail, AddNum = 4, State = 1, ErrorDesc = "" } }, IsZJ = 0, IsDH = 1 });
            Assert.Equal(4, Detail(g3.detail, "GoodsNum"));
            Assert.Equal(3, (int)Call("GetPurchaseModel", new { ChaseId = chase3 })["GoodsState"]);
        }

        [Fact]
        public void ReceivingErrors()
        {
            var g = Goods();
            int chase = Purchase(g, 5);
            // Records 2 surplus pieces against the purchase line.
            Call("SaveChaseInStoreError", new { ChaseId = chase, ErrorInfo = "多发货", DetailId = g.detail, ErrorNum = 2 });
            JToken errors = Call("GetListCG_Error", new { IsDone = 0, TjType = "", Name = "", ISCG = 0, Error = "", Hours = 0, SDate = (DateTime?)null, EDate = (DateTime?)null, SDoDate = (DateTime?)null, EDoDate = (DateTime?)null, PageIndex = 1, PageSize = 1000 });
            Assert.Contains(errors["DataSource"], e => (int)e["ChaseId"] == chase && (string)e["ErrorDesc"] == "多发货");
            JToken line = Call("GetPurchaseInGoodsList", new { ChaseId = chase }).Single();
            Assert.Equal(2, (int)line["DFErrorNum"]);
            // The TM text joins the error description, the count and "个".
            Assert.Contains("多发货2个", (string)Call("GetPurchaseInGoodsForTM", new { ChaseId = chase }).Single()["Error"]);
            Call("DeleteChaseErrorTM", new { ChaseId = chase, DetailId = g.detail });
            // Errors are stored as State 2 receipt rows, so deleting the error leaves none.
            Assert.Empty(Call("GetChaseInStoreList", new { ChaseId = chase, State = 2 }));
        }

        [Fact]
        public void ExcelExportAndCourierImport()
        {
            var g = Goods(plan: 2);
            int chase = Purchase(g, 1);
            // ExcelCGTable answers with a path that must be fetchable by GET.
            string table = (string)Call("ExcelCGTable", new { ChaseId = chase, Code = "c", BuyDate = "", DoneDate = "" });
            Assert.Equal(System.Net.HttpStatusCode.OK, admin.Get(table).StatusCode);
            Assert.Equal(System.Net.HttpStatusCode.OK, admin.Get((string)Call("ExcelChaseData")).StatusCode);

            string buyCode = (string)Call("GetPurchaseModel", new { ChaseId = chase })["BuyCode"];
            // The file goes under ServerCookies in the program's source folder, which the path
            // reaches from the test binary's folder. ImportAliPost is given that relative name.
            string name = "ServerCookies/" + Guid.NewGuid().ToString("N") + ".csv";
            // JSON logistics data with every quote doubled, as CSV needs inside a quoted field.
            string info = "{\"\"failureText\"\":\"\"\"\",\"\"detail\"\":[{\"\"time\"\":\"\"2026-12-01\"\",\"\"info\"\":\"\"已签收\"\"}]}";
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path,
                "订单号,运单号,物流信息\nAli" + buyCode + "," + buyCode + "P,\"" + info + "\"\n");
            Assert.Equal("数据导入并对应成功有【1条】;", (string)Call("ImportAliPost", new { FileName = name }));
            // Each detail entry becomes its time in brackets, then its info, then "<br/>".
            Assert.Equal("[2026-12-01]已签收<br/>", (string)Call("GetchasePostList", new { ChaseId = chase }).Single()["PostInfo"]);
        }

        [Fact]
        public void PurchasePlanMarksOrdersToBuy()
        {
            // covered has 2 in transit against an order for 2. missing has nothing against an
            // order for 1.
            var covered = Goods(inNum: 2);
            var missing = Goods();
            int o1 = Client.SqlInt("insert into DT_OrderInfo (CompanyId, OrderDate) values (1, now()) returning OrderId");
            int o2 = Client.SqlInt("insert into DT_OrderInfo (CompanyId, OrderDate) values (1, now()) returning OrderId");
            Client.Sql("insert into DT_OrderGoods (OrderId, DetailId, GoodsNum) values (@p0, @p1, 2), (@p2, @p3, 1)", o1, covered.detail, o2, missing.detail);
            Assert.Equal("完成", (string)Call("OrderBuyDate"));
            // ExecuteScalar returns DBNull.Value for a null column. Only the uncovered order gets
            // a BuyDate.
            Assert.Equal(DBNull.Value, Client.Sql("select BuyDate from DT_OrderInfo where OrderId=@p0", o1));
            Assert.IsType<DateTime>(Client.Sql("select BuyDate from DT_OrderInfo where OrderId=@p0", o2));
        }
    }
}
