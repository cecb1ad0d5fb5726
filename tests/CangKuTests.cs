/*
 * Drives the warehouse web service: stores, shelf positions, moving stock between positions, and
 * importing a courier bill. NewStore and NewPostion create stores and positions through the
 * service. Stocked writes a SKU and its stock row straight into the database at a chosen position.
 * Each test checks the service's answers and reads stock rows back with SQL.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TradeManage.Tests
{
    public class CangKuTests
    {
        const string C = "CangKu/CangKuServer.asmx/";
        readonly Client admin = Client.LogIn();

        JToken Call(string method, object args = null) => admin.Call(C + method, args);

        /// <summary>
        /// UseShop and UseCountry are comma-terminated id lists. GetStoreModel returns UseShop as
        /// "1", without the trailing comma.
        /// </summary>
        int NewStore() => (int)Call("SaveStore", new { model = new { StoreId = 0, StoreName = "仓", StoreCode = Client.Unique("C"), UseShop = "1,", UseCountry = "US," } });

        int NewPostion(int store, out string code)
        {
            // The code is unique and handed back, so a test can reuse it to trip the duplicate
            // check.
            code = Client.Unique("P");
            return (int)Call("SaveGoodsPostion", new { model = new { PostionId = 0, CompanyId = 1, StoreId = store, PostionCode = code } });
        }

        /// <summary>A SKU with num pieces on the position; returns its DetailId.</summary>
        static int Stocked(int store, int postion, int num, out string sku)
        {
            sku = Client.Unique("S");
            int goods = Client.SqlInt("insert into HW_GoodsInfo (CompanyId, GoodsCode, GoodsName, State) values (1, @p0, 'g', 1) returning GoodsId", sku);
            int detail = Client.SqlInt("insert into HW_GoodsDetail (GoodsId, SKU1, GoodsNum) values (@p0, @p1, @p2) returning DetailId", goods, sku, num);
            // The stock row holds the same count as the detail's GoodsNum, so per-position and
            // total stock agree.
            Client.Sql("insert into HW_GoodsInList (DetailId, StoreId, PostionId, GoodsNum) values (@p0, @p1, @p2, @p3)", detail, store, postion, num);
            return detail;
        }

        [Fact]
        public void Warehouses()
        {
            int store = NewStore();
            Assert.Equal("1", (string)Call("GetStoreModel", new { StoreId = store })["UseShop"]);
            Assert.Contains(Call("GetUseStoreHouse"), s => (int)s["StoreId"] == store);
            NewPostion(store, out _);
            // With a position in it, disabling and deleting the store each answer 1. An empty
            // store answers 0 to both and drops out of both lists.
            Assert.Equal(1, (int)Call("UpdateStoreHouse", new { StoreId = store, IsUse = 0 }));
            Assert.Equal(1, (int)Call("DeleteStore", new { StoreId = store }));
            int empty = NewStore();
            Assert.Equal(0, (int)Call("UpdateStoreHouse", new { StoreId = empty, IsUse = 0 }));
            Assert.DoesNotContain(Call("GetUseStoreHouse"), s => (int)s["StoreId"] == empty);
            Assert.Equal(0, (int)Call("DeleteStore", new { StoreId = empty }));
            Assert.DoesNotContain(Call("GetStoreHouseInfo"), s => (int)s["StoreId"] == empty);

            int shop = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName, PlatType) values (1, 'fba', 4) returning ShopId");
            // A PlatType 4 shop is listed under the platform name the test expects and is checked
            // because its id is in ShopIds.
            Assert.True((bool)Call("GetShopList", new { ShopIds = shop + "," }).Single(p => (string)p["PlatName"] == "Amazon")["ShopList"].Single(s => (int)s["ShopId"] == shop)["IsCheck"]);
            JToken countries = Call("GetFbaCountry", new { CountryIds = "GB," });
            Assert.True((bool)countries.Single(c => (string)c["Code"] == "GB")["IsCheck"]);
            // GB is checked because it was passed. RU is not offered at all.
            Assert.DoesNotContain(countries, c => (string)c["Code"] == "RU");
        }

        [Fact]
        public void ShelfPositions()
        {
            int store = NewStore();
            int id = NewPostion(store, out string code);
            // Reusing a position code in the same store answers -1.
            Assert.Equal(-1, (int)Call("SaveGoodsPostion", new { model = new { PostionId = 0, StoreId = store, PostionCode = code } }));
            // Only unknown codes are reported, each followed by the message.
            Assert.Equal(code + "X库位编码不存在;", (string)Call("IsPostionCode", new { list = new[] { new { PostionCode = code }, new { PostionCode = code + "X" } } }));
            Assert.Single(Call("GetStorePostion", new { StoreId = store }));
            Assert.Single(Call("GetStorePostionForTM", new { StoreId = store, IsLS = 0 }));
            Assert.Equal(1, (int)Call("GetStorePostionList", new { StoreId = store, PageIndex = 1, PageSize = 10, Sort = "" })["RowCount"]);

            // IsMH 1 replaces a leading part of the code. "P1a2b3c4d" loses "P1a" and becomes
            // "Q2b3c4d", one row changed.
            Assert.Equal(1, (int)Call("UpdatePostionCode", new { StoreId = store, IsMH = 1, OldCode = code.Substring(0, 3), NewCode = "Q" }));
            string renamed = "Q" + code.Substring(3);
            // Renaming a code to itself answers -1.
            Assert.Equal(-1, (int)Call("UpdatePostionCode", new { StoreId = store, IsMH = 0, OldCode = renamed, NewCode = renamed }));

            int other = NewPostion(store, out string otherCode);
            int detail = Stocked(store, id, 5, out _);
            // Rows are numbered from 1 in the message.
            Assert.Equal("第1行库位编号NONE不存在；", (string)Call("UpdatePostionGoods", new { list = new[] { new { StoreId = store, DetailId = detail, PostionId = id, GoodsNum = 5, OutNum = 2, NewPostionCode = "NONE", IsOut = "false" } } }));
            // With IsOut "true", 2 of 5 pieces go to the other position. The old position ends at
            // 0 and the SKU's total drops from 5 to 2.
            Assert.Equal("提交成功", (string)Call("UpdatePostionGoods", new { list = new[] { new { StoreId = store, DetailId = detail, PostionId = id, GoodsNum = 5, OutNum = 2, NewPostionCode = otherCode, IsOut = "true" } } }));
            Assert.Equal(2, Client.SqlInt("select sum(GoodsNum) from HW_GoodsInList where DetailId=@p0 and PostionId=@p1", detail, other));
            Assert.Equal(0, Client.SqlInt("select sum(GoodsNum) from HW_GoodsInList where DetailId=@p0 and PostionId=@p1", detail, id));
            Assert.Equal(2, Client.SqlInt("select GoodsNum from HW_GoodsDetail where DetailId=@p0", detail));

            Call("DeletePostion", new { PostionId = other });
            Assert.Single(Call("GetStorePostion", new { StoreId = store }));
        }

        [Fact]
        public void MovingGoods()
        {
            int store = NewStore();
            int from = NewPostion(store, out string fromCode), to = NewPostion(store, out string toCode);
            int detail = Stocked(store, from, 3, out string sku);
            JToken lot = Call("GetCKGoodsList", new { StoreId = store, PostionId = from, Name = sku }).Single();
            Call("MoveCKGoods", new { list = new[] { new { InId = (int)lot["InId"], OldStoreId = store, OldPostionId = from, NewStoreId = store, NewPostionId = to } } });
            Assert.Single(Call("GetCKGoodsList", new { StoreId = store, PostionId = to, Name = "" }));

            Assert.Equal("库位编号不存在", (string)Call("UpdateSKUPostion", new { SKUS = sku, PostionCode = "NONE" }));
            // SKUS is newline-separated. Unknown SKUs come back, each followed by a newline, while
            // known ones move to PostionCode.
            Assert.Equal("NOSKU\n", (string)Call("UpdateSKUPostion", new { SKUS = "NOSKU\n" + sku, PostionCode = fromCode }));
            Assert.Equal(from, Client.SqlInt("select PostionId from HW_GoodsInList where DetailId=@p0", detail));

            Assert.Equal("调出仓库库位编码不存在", (string)Call("UpdateSKUPostionForTM", new { SKUS = sku, StoreId = store, PostionCode = "NONE" }));
            // In the TM form the first line is the target position and the rest are SKUs.
            // PostionCode is the position they leave, and success answers "".
            Assert.Equal("", (string)Call("UpdateSKUPostionForTM", new { SKUS = toCode + "\n" + sku, StoreId = store, PostionCode = fromCode }));
            Assert.Equal(to, Client.SqlInt("select PostionId from HW_GoodsInList where DetailId=@p0", detail));
            // The scan is logged, and the newest record keeps the text exactly as sent.
            JToken record = Call("GetScanImportRecord").First;
            Assert.Equal(toCode + "\n" + sku, (string)Call("GetScanImportRecordModel", new { Id = (int)record["Id"] })["ScanContent"]);
        }

        [Fact]
        public void TrackingNumberCheckAgainstACourierList()
        {
            string name = Client.Unique("账单");
            // A file without the 运费 column is refused before any row is read.
            Assert.Equal("导入文件没有 运费 列;请重新下载模板导入", (string)Call("ExcelSaveTrackCompare", new { FileName = Client.SaveExcel(false, new[] { "运单号", "重量" }), Month = 1, Year = 2026, Name = name, PostId = 1 }));
            string file = Client.SaveExcel(true, new[] { "运单号", "订单号", "重量", "运费" }, new[] { "RR1", "O1", "0.5", "12" }, new[] { "RR2", "O2", "x", "3" });
            // Row numbers count the header as row 1, so the bad weight of "x" is on row 3. The
            // valid row still imports.
            Assert.Equal("第3 行的重量必须是数字<br/>导入成功;1条", (string)Call("ExcelSaveTrackCompare", new { FileName = file, Month = 1, Year = 2026, Name = name, PostId = 1 }));
            // Picks the bill with this name that holds exactly one detail row.
            int id = (int)Call("GetTrackCompareList").First(t => (string)t["Name"] == name && Client.SqlInt("select count(*) from WL_TrackCompareDetail where MasterId=@p0", (int)t["Id"]) == 1)["Id"];
            // Fee comes from the 运费 column. Sql returns object, hence Convert.ToDecimal.
            Assert.Equal(12m, Convert.ToDecimal(Client.Sql("select Fee from WL_TrackCompareDetail where MasterId=@p0", id)));
            Call("DeleteTrackCompare", new { Id = id });
            Assert.DoesNotContain(Call("GetTrackCompareList"), t => (int)t["Id"] == id);
        }
    }
}
