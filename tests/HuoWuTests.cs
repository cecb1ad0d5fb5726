/*
 * Integration tests for the goods service: sorts and generated goods codes, goods editing and SKU
 * checks, stock in and out, Excel import, properties, product comparison and stock reports. Most
 * tests create goods through the service itself with NewGoods, then add stock with StoreIn, which
 * builds a fresh store and position each time. Results are checked both through the service's read
 * methods and directly in the database, using Stock or ad-hoc SQL. Stock counts in the assertions
 * follow from the quantities each test posts in and out.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TradeManage.Tests
{
    public class HuoWuTests
    {
        /// <summary>
        /// Path prefix of the goods web service; Call puts it in front of each method name.
        /// </summary>
        const string H = "HuoWu/HuoWuService.asmx/";
        readonly Client admin = Client.LogIn();

        JToken Call(string method, object args = null) => admin.Call(H + method, args);

        /// <summary>A goods item with one SKU and stock 0; returns (GoodsId, DetailId, code, sku).</summary>
        (int goods, int detail, string code, string sku) NewGoods()
        {
            string code = Client.Unique("G"), sku = Client.Unique("S");
            int sort = Client.SqlInt("insert into HW_GoodsSort (CompanyId, SortName, EnglishCode) values (1, 's', 'Z') returning SortId");
            // The goods is saved through SaveGoods, not by SQL, so the service creates the goods
            // and detail rows itself. The service returns the GoodsId, and the DetailId is read
            // back from the database.
            int goods = (int)Call("SaveGoods", new { model = new { GoodsCode = code, GoodsName = "杯子" + code, SortId = sort }, DetailList = new[] { new { SKU1 = sku, TypeCode = "001", Price = 2.5 } }, LinkList = new object[0], shoplist = new object[0] });
            return (goods, Client.SqlInt("select DetailId from HW_GoodsDetail where GoodsId=@p0", goods), code, sku);
        }

        /// <summary>
        /// Each call makes a new store and position with a unique code, so store-filtered reports
        /// see only this test's goods. The stock-in is always posted with InCode "IN1" at price 2.
        /// </summary>
        int StoreIn(int detail, int num, out int postion)
        {
            int store = Client.SqlInt("insert into CK_StoreHouse (CompanyId, StoreName) values (1, '主仓') returning StoreId");
            postion = Client.SqlInt("insert into CK_StorePostion (CompanyId, StoreId, PostionCode) values (1, @p0, @p1) returning PostionId", store, Client.Unique("P"));
            Call("SaveGoodsIn", new { model = new { InCode = "IN1" }, RKList = new[] { new { DetailId = detail, StoreId = store, PostionId = postion, InNum = num, Price = 2 } } });
            return store;
        }

        int Stock(int detail) => Client.SqlInt("select GoodsNum from HW_GoodsDetail where DetailId=@p0", detail);

        [Fact]
        public void SortsAndGoodsCodes()
        {
            // Three upper-cased characters from Client.Unique serve as both the sort's English
            // code and the prefix of the generated goods codes.
            string eg = Client.Unique("").Substring(0, 3).ToUpper();
            Assert.Equal(0, (int)Call("SaveGoodsSort", new { model = new { SortId = 0, SortName = "一级", SortCode = eg, EnglishCode = eg, SortNo = "1" } }));
            int parent = (int)Call("GetGoodsSortList").Single(s => (string)s["EnglishCode"] == eg)["SortId"];
            // Saving another sort with the same EnglishCode is rejected with -1.
            Assert.Equal(-1, (int)Call("SaveGoodsSort", new { model = new { SortId = 0, SortName = "重复", EnglishCode = eg, SortNo = "2" } }));
            Call("SaveGoodsSort", new { model = new { SortId = 0, ParentId = parent, SortName = "二级", SortCode = "b", SortNo = "1" } });
            JToken child = Call("GetGoodsSortList").Single(s => (int?)s["ParentId"] == parent);
            // The child was saved with SortNo "1" and reads back padded to "001".
            Assert.Equal("001", (string)Call("GetGoodsSortModel", new { SortId = (int)child["SortId"] })["SortNo"]);
            // The generated code joins the parent's English code, the child's SortCode upper-cased
            // ("b" becomes "B") and a four-digit counter, giving eg + "B0001".
            Assert.Equal(eg + "B0001", (string)Call("GetGoodsCode", new { SortId = (int)child["SortId"] }));
            Assert.Equal("0", (string)Call("GetGoodsCodeForTM", new { SortId = (int)child["SortId"] }));

            Call("SaveGoods", new { model = new { GoodsCode = eg + "B0001", GoodsName = "g", SortId = (int)child["SortId"] }, DetailList = new object[0], LinkList = new object[0], shoplist = new object[0] });
            // Once a goods item uses eg + "B0001", the next generated code moves on to B0002.
            Assert.Equal(eg + "B0002", (string)Call("GetGoodsCode", new { SortId = (int)child["SortId"] }));
            // The child sort, which now has a goods item, is deleted with result 1; the parent is
            // then deleted with result 0.
            Assert.Equal(1, (int)Call("DeleteGoodsSort", new { SortId = (int)child["SortId"] }));
            Assert.Equal(0, (int)Call("DeleteGoodsSort", new { SortId = parent }));
        }

        [Fact]
        public void GoodsEditing()
        {
            var g = NewGoods();
            int shop = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName, PlatType) values (1, 'shop', 2) returning ShopId");
            // SaveGoods with an existing GoodsCode returns -1.
            Assert.Equal(-1, (int)Call("SaveGoods", new { model = new { GoodsCode = g.code, GoodsName = "x", SortId = 0 }, DetailList = new object[0], LinkList = new object[0], shoplist = new object[0] }));
            // SaveGoodsNew with a new code but an SKU1 already in use returns the SKU followed by
            // "已经存在；" instead of saving.
            Assert.Equal(g.sku + "已经存在；", (string)Call("SaveGoodsNew", new { model = new { GoodsCode = g.code + "n", GoodsName = "x", SortId = 0 }, DetailList = new[] { new { SKU1 = g.sku } }, LinkList = new object[0], shoplist = new object[0] }));
            // Passing GoodsId and DetailId makes this an update of the existing goods. The name,
            // price, buy link and shop links read back below all come from this call.
            Assert.Equal("", (string)Call("SaveGoodsNew", new { model = new { GoodsId = g.goods, GoodsCode = g.code, GoodsName = "新名", SortId = 0 },
                DetailList = new[] { new { DetailId = g.detail, GoodsId = g.goods, SKU1 = g.sku, TypeCode = "001", Price = 3 } },
                LinkList = new[] { new { LinkUrl = "http://shop.example/1" } }, shoplist = new[] { new { ShopId = shop } } }));
            // With DetailId 0 the SKU counts as taken. With the detail's own DetailId (next line),
            // the same SKU is not reported.
            Assert.Equal(g.sku + "已经存在；", (string)Call("IsSKU", new { DetailId = 0, SKU1 = g.sku, SKU2 = "", SKU3 = "", SKU4 = "", SKU5 = "", SKU6 = "", SKU7 = "", SKU8 = "" }));
            Assert.Equal("", (string)Call("IsSKUList", new { list = new[] { new { DetailId = g.detail, SKU1 = g.sku, SKU2 = "", SKU3 = "", SKU4 = "", SKU5 = "", SKU6 = "", SKU7 = "", SKU8 = "" } } }));
            Assert.Equal(1, (int)Call("IsGoodsSKU", new { DetailId = 0, SKU = g.sku }));

            Assert.Equal("新名", (string)Call("GetGoodsInfoModel", new { GoodsId = g.goods })["GoodsName"]);
            int supplier = Client.SqlInt("insert into JC_Supplier (CompanyId, SupplierName) values (1, @p0) returning SupplierId", g.code);
            Client.Sql("insert into JC_SupplierGoods (SupplierId, GoodsId) values (@p0, @p1)", supplier, g.goods);
            // GetGoodsInfoModelNew fills SupplierId with the supplier's name, which is why it
            // equals g.code here.
            Assert.Equal(g.code, (string)Call("GetGoodsInfoModelNew", new { GoodsId = g.goods })["SupplierId"]);
            Assert.Single(Call("GetGoodsInfoModelForTM", new { GoodsId = g.goods })["SupplierList"]);
            Assert.Equal(3m, (decimal)Call("GetGoodsDeatilList", new { GoodsId = g.goods }).Single()["Price"]);
            int link = (int)Call("GetGoodsLink", new { GoodsId = g.goods }).Single()["LinkId"];
            // The shop created with PlatType 2 is listed under the "eBay" group and marked as
            // checked, because the update above linked it.
            Assert.True((bool)Call("GetShopList", new { GoodsId = g.goods }).Single(p => (string)p["PlatName"] == "eBay")["ShopList"].Single(s => (int)s["ShopId"] == shop)["IsCheck"]);

            // With IsGYS 1 the SupplierId field is looked up as a supplier name. An unknown name
            // returns this message and nothing is saved.
            Assert.Equal("供应商名字不存在，请确定填写是否正确或者把校验去掉", (string)Call("SaveGoodsForTM", new { model = new { GoodsCode = g.code + "t", GoodsName = "t", SortId = 0, IsGYS = 1, SupplierId = "无此供应商" }, DetailList = new object[0], LinkList = new object[0], shoplist = new object[0] }));
            Assert.Equal("", (string)Call("SaveGoodsForTM", new { model = new { GoodsCode = g.code + "t", GoodsName = "t", SortId = 0, IsGYS = 1, SupplierId = g.code, Weight = 9 }, DetailList = new[] { new { SKU1 = g.sku + "t" } }, LinkList = new object[0], shoplist = new object[0] }));
            // With a known name, the goods row stores that supplier's numeric id in its Supplier
            // column.
            Assert.Equal(supplier, Client.SqlInt("select Supplier from HW_GoodsInfo where GoodsCode=@p0", g.code + "t"));
            Call("EditGoodsForTM", new { model = new { DetailId = g.detail, GoodsId = g.goods, SKU1 = g.sku, TypeDesc = "红色" } });
            Assert.Equal("红色", (string)Client.Sql("select TypeDesc from HW_GoodsDetail where DetailId=@p0", g.detail));

            Call("DeleteBuyLink", new { LinkId = link });
            Assert.Empty(Call("GetGoodsLink", new { GoodsId = g.goods }));
            // Stock is put in before the delete attempts; DeleteGoodsInfo answers 1 at this point
            // and 0 once the detail is removed.
            StoreIn(g.detail, 1, out _);
            Assert.Equal(1, (int)Call("DeleteGoodsInfo", new { GoodsId = g.goods }));
            Call("DeleteGoodsDetail", new { DetailId = g.detail });
            Assert.Equal(0, (int)Call("DeleteGoodsInfo", new { GoodsId = g.goods }));
        }

        [Fact]
        public void GoodsListsFilterByStockAndSku()
        {
            var g = NewGoods();
            StoreIn(g.detail, 5, out _);
            // Each request varies only the search text, the TypeCode search mode and SNum; the
            // other filters stay at fixed values.
            object args(string name, int type, int snum) => new { SortId = 0, TypeCode = type, Name = name, Supplier = "", SNum = snum, ENum = 0, SPrice = 0, EPrice = 0, IsQH = 0, IsHW = 1, IsKC = 0, PageIndex = 1, PageSize = 10, Sort = "" };
            JToken list = Call("GetGoodsInfoList", args(g.sku, 4, 5));
            Assert.Equal(1, (int)list["RowCount"]);
            Assert.Equal(g.sku, (string)list["DataSource"][0]["GoodsList"].Single()["SKU1"]);
            // The goods holds 5 in stock. SNum 5 finds it and SNum 6 does not.
            Assert.Equal(0, (int)Call("GetGoodsInfoList", args(g.sku, 4, 6))["RowCount"]);
            Assert.Equal(1, (int)Call("GetGoodsInfoListForTM", args(g.code, 2, 5))["RowCount"]);
        }

        [Fact]
        public void GoodsInAndOutOfTheWarehouse()
        {
            var g = NewGoods();
            int store = StoreIn(g.detail, 5, out int postion);
            Assert.Equal(5, Stock(g.detail));
            // Searches the stock-in records by the "IN1" code StoreIn always uses, by the goods
            // code, and by today's date.
            JToken ins = Call("GetListHW_GoodsInList", new { Code = "IN1", GoodsName = g.code, SDate = DateTime.Today, EDate = DateTime.Today, PageIndex = 1, PageSize = 10, Sort = "" });
            int inId = (int)ins["DataSource"].Single()["Id"];
            Assert.Equal(5, (int)Call("GetGoodsInRecordModel", new { Id = inId })["InNum"]);
            Assert.Equal(g.sku, (string)Call("GetRKDetailList", new { Id = inId }).Single()["SKU1"]);
            Assert.Equal(postion, (int)Call("GetGoodsInDetailNew", new { GoodsCode = g.code }).Single()["PostionId"]);

            // Only the first character of the generated out code is checked.
            Assert.StartsWith("1", (string)Call("GetOutCode"));
            // The three lookups report the full 5 units before anything is taken out.
            Assert.Equal(5, (int)Call("GetGoodsOutCK", new { DetailId = g.detail }).Single()["GoodsNum"]);
            Assert.Equal(5, (int)Call("GetGoodsCKDetail", new { GoodsCode = g.code }).Single()["GoodsNum"]);
            Assert.Equal(postion, (int)Call("GetGoodsOutDetail", new { GoodsCode = g.code }).Single()["PostionId"]);
            Assert.Single(Call("GetGoodsOutDetailNew", new { GoodsCode = g.code }));

            // Every out row draws from the store and position the stock was put into.
            object row(int num) => new { DetailId = g.detail, StoreId = store, PostionId = postion, OutNum = num };
            int out1 = (int)Call("SaveGoodsOut", new { model = new { OutCode = "O1" }, CKList = new[] { row(2) } });
            int out2 = (int)Call("SaveGoodsOutNew", new { model = new { OutCode = "O2" }, CKList = new[] { row(1) } });
            // Both save methods reduce stock: 5 - 2 - 1 = 2.
            Assert.Equal(2, Stock(g.detail));
            Assert.Equal(2, (int)Call("GetOutCKModel", new { OutId = out1 })["OutNum"]);
            Assert.Equal(g.sku, (string)Call("GetOutCKDetailList", new { OutId = out2 }).Single()["SKU1"]);
            Assert.Equal(2, (int)Call("GetListHW_GoodsOutList", new { Code = "", GoodsName = g.code, SDate = DateTime.Today, EDate = DateTime.Today, PageIndex = 1, PageSize = 10, Sort = "" })["RowCount"]);

            Call("DeleteOut", new { OutId = out1 });
            // Deleting the 2-unit out puts those units back: 2 + 2 = 4, on both the detail and the
            // goods row.
            Assert.Equal(4, Stock(g.detail));
            Assert.Equal(4, Client.SqlInt("select GoodsNum from HW_GoodsInfo where GoodsId=@p0", g.goods));
        }

        [Fact]
        public void GoodsImportFromExcel()
        {
            string[] head = { "货物编号", "货物名称", "一级分类", "二级分类", "三级分类", "SKU", "单价", "重量(克)", "单件运费成本", "入库数量", "库位编码", "颜色" };
            // A template missing the 入库数量 column is refused before any row is read.
            Assert.Equal("导入模板的 入库数量 列不存在;请重新下载模板导入", (string)Call("ImportGoods", new { FileName = Client.SaveExcel(false, head.Where(h => h != "入库数量").ToArray()) }));
            string pos = Client.Unique("P");
            // The position code used in the import row must already exist; here it is created with
            // StoreId 0.
            Client.Sql("insert into CK_StorePostion (CompanyId, StoreId, PostionCode) values (1, 0, @p0)", pos);
            string code = Client.Unique("XY"), sku = Client.Unique("S");
            string file = Client.SaveExcel(false, head, new[] { code, "杯子", "厨房", "杯", "", sku, "3.5", "100", "1", "7", pos, "红" }, new[] { code, "杯子", "", "", "", sku + "b", "abc", "", "", "1", "", "" });
            // Row numbers count the header as row 1. The second data row, with price "abc", is
            // therefore reported as row 3, and the first data row is still imported.
            Assert.Equal("第3 行的单价必须是数字<br/>其它数据导入成功;", (string)Call("ImportGoods", new { FileName = file }));
            Assert.Equal(7, Client.SqlInt("select d.GoodsNum from HW_GoodsDetail d join HW_GoodsInfo g on g.GoodsId=d.GoodsId where g.GoodsCode=@p0 and d.SKU1=@p1", code, sku));
            // The colour column is stored in TypeDesc with a trailing space.
            Assert.Equal("红 ", (string)Client.Sql("select TypeDesc from HW_GoodsDetail where SKU1=@p0", sku));
            // The third-level column is empty, and the goods' SortName is the second-level "杯".
            Assert.Equal("杯", (string)Client.Sql("select SortName from HW_GoodsInfo where GoodsCode=@p0", code));

            string xlsx = Client.SaveExcel(true, head, new[] { code, "杯子", "厨房", "杯", "", sku + "c", "1", "", "", "2", "", "" });
            Assert.Equal("数据全部导入成功;", (string)Call("ExcelSaveGoodsNew", new { FileName = xlsx }));
            // The goods now has two details, sku and sku + "c". The sku + "b" row failed on its
            // price.
            Assert.Equal(2, Client.SqlInt("select count(*) from HW_GoodsDetail d join HW_GoodsInfo g on g.GoodsId=d.GoodsId where g.GoodsCode=@p0", code));
        }

        [Fact]
        public void GoodsProperties()
        {
            string name = Client.Unique("颜色");
            Call("SaveProperty", new { list = new[] { new { Id = 0, PropertyName = name, DetailList = new[] { new { DetailName = "红" } } } } });
            JToken prop = Call("GetPropertyList").Single(p => (string)p["PropertyName"] == name);
            // SavePropertyForTM adds one more value to the property, so the list below holds the
            // first value followed by the new one.
            Call("SavePropertyForTM", new { model = new { PropertyId = (int)prop["Id"], DetailName = "蓝" } });
            JToken details = Call("GetPropertyDetailList", new { PropertyId = (int)prop["Id"] });
            Assert.Equal(new[] { "红", "蓝" }, details.Select(d => (string)d["DetailName"]));
            Call("DeletePropertyForTM", new { Id = (int)details[0]["Id"] });
            Assert.Single(Call("GetPropertyDetailList", new { PropertyId = (int)prop["Id"] }));
        }

        [Fact]
        public void ProductComparisonAndSales()
        {
            int before = (int)Call("GetCompareUseNum");
            // The two product ids differ only in surrounding spaces and are saved as one detail
            // that keeps the later entry's description.
            int id = (int)Call("SaveProductCompare", new { model = new { CompareName = "c" }, list = new[] { new { ProductId = " 123 ", ProductDesc = "" }, new { ProductId = "123", ProductDesc = "again" } } });
            Assert.Equal(before + 1, (int)Call("GetCompareUseNum"));
            Assert.Contains(Call("GetListCP_ProductCompare")["DataSource"], c => (int)c["Id"] == id);
            JToken detail = Call("GetCompareDetailList", new { CompareId = id }).Single();
            Assert.Equal("again", (string)detail["ProductDesc"]);

            Assert.Equal("ok", (string)Call("GetProductData", new { list = new[] { detail } }));
            // Two sales records for today: price 10 with quantity 2, and price 20 with quantity 1.
            Client.Sql("insert into CP_ProductCompareRecord (DetailId, rid, price, quantity, date) values (@p0, 'a', 10, 2, @p1), (@p0, 'b', 20, 1, @p1)", (int)detail["Id"], DateTime.Today);
            // A start date after the end date returns "-1".
            Assert.Equal("-1", (string)Call("GetProductCount", new { SDate = DateTime.Today, EDate = DateTime.Today.AddDays(-1), list = new[] { detail } }));
            // The row shows total quantity 2 + 1 = 3, then 15.00 as the plain mean of the two
            // prices (10 + 20) / 2 (not the quantity-weighted 40 / 3), then the highest price
            // 20.00 and the lowest 10.00.
            Assert.Contains("<td>3</td><td>15.00</td><td>20.00</td><td>10.00</td>", (string)Call("GetProductCount", new { SDate = DateTime.Today, EDate = DateTime.Today, list = new[] { detail } }));
            JToken chart = Call("GetProductCountChart", new { SDate = DateTime.Today, EDate = DateTime.Today, list = new[] { detail }, ChartType = 3 });
            // The chart's Data field is itself a JSON string and is parsed a second time; its
            // first series starts at 20.
            Assert.Equal(20m, (decimal)JArray.Parse((string)chart["Data"])[0]["data"][0]);

            Call("DeleteProductCompare", new { Id = id });
            // Deleting the comparison also removes its details.
            Assert.Empty(Call("GetCompareDetailList", new { CompareId = id }));
        }

        [Fact]
        public void LabelsAndStockReport()
        {
            var g = NewGoods();
            int store = StoreIn(g.detail, 3, out int postion);
            // Type 1 looks labels up by goods code, and Num is the 3 units just put in. Type 2
            // below looks them up by today's date.
            Assert.Equal(3, (int)Call("GetPrintGoods", new { Type = 1, Name = "", Code = g.code, SDate = (DateTime?)null, EDate = (DateTime?)null }).Single()["Num"]);
            Assert.Contains(Call("GetPrintGoods", new { Type = 2, Name = "", Code = "", SDate = DateTime.Today, EDate = DateTime.Today }), p => (string)p["SKU1"] == g.sku);

            JToken left = Call("GetList_GoodsLeft", new { PostionCode = "", GoodsName = g.code, StoreId = store, PageIndex = 1, PageSize = 10 });
            Assert.Equal(3, (int)left["DataSource"].Single()["GoodsNum"]);
            // StoreId 0 does not narrow the list, and the goods' only position is still found.
            Assert.Equal(postion, (int)Call("GetList_GoodsLeftList", new { PostionCode = "", GoodsName = g.code, StoreId = 0 }).Single()["PostionId"]);
            string file = (string)Call("GetList_GoodsLeftExcel", new { PostionCode = "", GoodsName = g.code, StoreId = 0 });
            // The export returns a path, which is fetched with the logged-in client and expected
            // to answer 200 OK.
            Assert.Equal(System.Net.HttpStatusCode.OK, admin.Get(file).StatusCode);
        }
    }
}
