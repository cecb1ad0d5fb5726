/*
 * Builds a full source company with raw SQL: a user managing a shop, a two-level goods sort, goods
 * with one SKU and stock counters, a purchase, and an order with a locked line. An admin of an
 * empty second company then copies that data with TestDataImport, and each module's list service
 * must show new ids, remapped references and reset counters. The copies are then deleted kind by
 * kind, orders first, checking stock counters after each step and that the source company's rows
 * stay.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TradeManage.Tests
{
    public class TestDataImportTests
    {
        [Fact]
        public void CopyAnotherCompanysDataThenDeleteItKindByKind()
        {
            int old = Client.SqlInt("insert into JC_Company (CompanyName) values ('旧') returning CompanyID");
            int user = Client.SqlInt("insert into JC_UserInfo (CompanyId, UserName, Name) values (@p0, @p1, '店长') returning UserId", old, Client.Unique("u"));
            int shop = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName, PlatType) values (@p0, '店', 1) returning ShopId", old);
            Client.Sql("insert into JC_ShopUser (ShopId, UserId, SType) values (@p0, @p1, 'M')", shop, user);
            int parent = Client.SqlInt("insert into HW_GoodsSort (CompanyId, SortName) values (@p0, '大类') returning SortId", old);
            int sort = Client.SqlInt("insert into HW_GoodsSort (CompanyId, SortName, ParentId) values (@p0, '小类', @p1) returning SortId", old, parent);
            int goods = Client.SqlInt("insert into HW_GoodsInfo (CompanyId, SortId, GoodsCode, GoodsName, State, GoodsNum) values (@p0, @p1, 'G1', '杯', 1, 5) returning GoodsId", old, sort);
            int detail = Client.SqlInt("insert into HW_GoodsDetail (GoodsId, SKU1, GoodsNum, GoodsInNum, GoodsPlanNum, GoodsLockNum) values (@p0, 'G1-S', 5, 3, 2, 2) returning DetailId", goods);
            int chase = Client.SqlInt("insert into CG_Purchase (CompanyId, ChaseCode, State) values (@p0, 'C1', 1) returning ChaseId", old);
            Client.Sql("insert into CG_PurchaseGoods (ChaseId, GoodsCode, GoodsDetailId, GoodsNum, InGoodsNum) values (@p0, 'G1', @p1, 3, 0)", chase, detail);
            int order = Client.SqlInt("insert into DT_OrderInfo (CompanyId, ShopId, PlatOrderCode, State, MateState) values (@p0, @p1, 'P1', 1, 2) returning OrderId", old, shop);
            Client.Sql("insert into DT_OrderXXInfo (OrderId, RevName) values (@p0, '收件人'); insert into DT_OrderGoods (OrderId, DetailId, GoodsNum, GoodsSKU, LockNum) values (@p0, @p1, 2, 'G1-S', 2)", order, detail);

            int company = Client.SqlInt("insert into JC_Company (CompanyName) values ('新') returning CompanyID");
            string admin = Client.Unique("a");
            // This admin has the same display name 店长 as the source shop's manager; the copied
            // shop link is expected to point to this namesake.
            int namesake = Client.SqlInt("insert into JC_UserInfo (CompanyId, UserName, Password, Name, UserType) values (@p0, @p1, 'pw', '店长', 'admin') returning UserId", company, admin);
            Client c = Client.LogIn(admin, "pw");
            c.Call("UserService.asmx/TestDataImport", new { OldCompanyId = old });

            // These local functions query again on each call, so later asserts see the state after
            // each delete.
            JToken shops() => c.Call("SysManage/SysManageService.asmx/GetListJC_Shop", new { CompanyID = 0, PlatType = 1, ShopName = "", PageIndex = 1, PageSize = 10 })["DataSource"];
            JToken sorts() => c.Call("HuoWu/HuoWuService.asmx/GetGoodsSortList");
            JToken goodsList() => c.Call("HuoWu/HuoWuService.asmx/GetGoodsInfoList", new { SortId = 0, TypeCode = 0, Name = "", Supplier = "", SNum = -1, ENum = -1, SPrice = -1, EPrice = -1, IsQH = 0, IsHW = 0, IsKC = 0, PageIndex = 1, PageSize = 10, Sort = "" })["DataSource"];
            JToken chases() => c.Call("CaiGou/CGService.asmx/GetListCG_Purchase", new { IsDetail = 0, ChaseCodeType = 0, ChaseCode = "", NameType = 0, Name = "", SNum = -1, ENum = -1, SPrice = -1, EPrice = -1, DHState = -1, DateType = 0, State = -1, SDate = (DateTime?)null, EDate = (DateTime?)null, PageIndex = 1, PageSize = 10 })["DataSource"];
            JToken orders() => c.Call("DingDan/DD_OrderService.asmx/GetListOrder", new { PlatType = 0, ShopId = 0, DateType = 0, SDate = (DateTime?)null, EDate = (DateTime?)null, TjType = 0, Name = "", PrintState = -1, MateState = -1, MoneyState = -1, OutDays = 0, State = -1, IsSku = 0, IsError = 0, IsDetail = 0, HBOrder = 0, PageIndex = 1, PageSize = 10 })["DataSource"];

            int newShop = (int)shops().Single()["ShopId"];
            Assert.NotEqual(shop, newShop);
            Assert.Equal(namesake, Client.SqlInt("select UserId from JC_ShopUser where ShopId=@p0", newShop));
            int newParent = (int)sorts().Single(s => (string)s["SortName"] == "大类")["SortId"];
            int newSort = (int)sorts().Single(s => (string)s["SortName"] == "小类")["SortId"];
            // The copied child sort must point at the copied parent, not at the source one.
            Assert.Equal(newParent, (int)sorts().Single(s => (string)s["SortName"] == "小类")["ParentId"]);
            JToken g = goodsList().Single();
            Assert.Equal(newSort, (int)g["SortId"]);
            JToken d = c.Call("HuoWu/HuoWuService.asmx/GetGoodsDeatilList", new { GoodsId = (int)g["GoodsId"] }).Single();
            // The source SKU had 5, 3, 2, 2; the copy keeps GoodsInNum and GoodsPlanNum but resets
            // GoodsNum and GoodsLockNum to 0.
            Assert.Equal(new[] { 0, 3, 2, 0 }, new[] { "GoodsNum", "GoodsInNum", "GoodsPlanNum", "GoodsLockNum" }.Select(f => (int)d[f]));
            int newChase = (int)chases().Single()["ChaseId"];
            // The copied purchase line refers to the copied SKU.
            Assert.Equal((int)d["DetailId"], (int)c.Call("CaiGou/CGService.asmx/GetPurchaseGoodsList", new { ChaseId = newChase }).Single()["DetailId"]);
            JToken o = orders().Single();
            // The copied order moves to the new shop, and its MateState 2 becomes 1.
            Assert.Equal(new[] { newShop, 1 }, new[] { (int)o["ShopId"], (int)o["MateState"] });
            JToken line = c.Call("DingDan/DD_OrderService.asmx/GetOrderGoodsListNew", new { OrderId = (int)o["OrderId"] }).Single();
            // The copied order line refers to the copied SKU with LockNum 0.
            Assert.Equal(new[] { (int)d["DetailId"], 0 }, new[] { (int)line["DetailId"], (int)line["LockNum"] });

            // A wrong password yields 0.
            Assert.Equal(0, (int)c.Call("UserService.asmx/IsManage", new { UserName = admin, Password = "wrong" }));
            // Each flag set to 1 deletes that kind of copied data.
            void delete(int shop_, int sort_, int goods_, int chase_, int order_) => c.Call("UserService.asmx/DeleteDataImport", new { IsShop = shop_, IsSort = sort_, IsGoods = goods_, IsChase = chase_, IsOrder = order_ });
            delete(0, 0, 0, 0, 1);
            Assert.Empty(orders());
            // Deleting orders takes GoodsPlanNum from 2 to 0 and leaves GoodsInNum at 3.
            Assert.Equal(new[] { 0, 3, 0, 0 }, new[] { "GoodsNum", "GoodsInNum", "GoodsPlanNum", "GoodsLockNum" }.Select(f => Client.SqlInt("select " + f + " from HW_GoodsDetail where DetailId=@p0", (int)d["DetailId"])));
            delete(0, 0, 0, 1, 0);
            Assert.Empty(chases());
            // Deleting purchases takes GoodsInNum from 3 to 0.
            Assert.Equal(0, Client.SqlInt("select GoodsInNum from HW_GoodsDetail where DetailId=@p0", (int)d["DetailId"]));
            delete(0, 0, 1, 0, 0);
            Assert.Empty(goodsList());
            delete(0, 1, 0, 0, 0);
            Assert.Empty(sorts());
            delete(1, 0, 0, 0, 0);
            Assert.Empty(shops());
            // Deleting shops also removes their JC_ShopUser links.
            Assert.Equal(0, Client.SqlInt("select count(*) from JC_ShopUser where ShopId=@p0", newShop));
            // The source company's order line still has LockNum 2.
            Assert.Equal(1, Client.SqlInt("select count(*) from DT_OrderGoods where OrderId=@p0 and LockNum=2", order));
        }
    }
}
