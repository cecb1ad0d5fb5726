/*
 * Drives the system-management web service over HTTP as a logged-in administrator, checking
 * results through the service's own query methods and through direct SQL on its tables. Each test
 * runs save, list, uniqueness-check and delete calls in sequence, and later asserts depend on the
 * rows earlier steps left behind. Names come from Client.Unique and later lookups filter on them,
 * so listings are expected to hold exactly the row just made. Several tests seed rows with raw
 * inserts and read them back through the service, and some log in as other users or call
 * anonymously.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TradeManage.Tests
{
    public class SysManageTests
    {
        /// <summary>
        /// Relative endpoint; the helper below appends the web method name to it.
        /// </summary>
        const string S = "SysManage/SysManageService.asmx/";
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so every test logs in
        /// afresh.
        /// </summary>
        readonly Client admin = Client.LogIn();

        /// <summary>
        /// Shorthand for this service only; calls to UserService go through admin.Call with their
        /// own path.
        /// </summary>
        JToken Call(string method, object args = null) => admin.Call(S + method, args);

        [Fact]
        public void Companies()
        {
            string name = Client.Unique("公司");
            // Saving a new company returns its id, and the save is expected to seed four detail
            // rows under the 'ptlx' key for that company.
            int id = (int)Call("Save_JC_Company", new { Model = new { CompanyName = name, SimpleName = name, CompanyCode = name, Shen = "浙江" } });
            Assert.Equal(4, Client.SqlInt("select count(*) from JC_BaseCodeDetail where CompanyId=@p0 and KeyName='ptlx'", id));
            // This getter takes no arguments and answers with the caller's own company, not the
            // one just created.
            Assert.Equal("示例公司", (string)Call("Get_JC_CompanyModel")["CompanyName"]);

            JToken page = Call("Select_JC_CompanyPageList", new { Shen = "浙江", Shi = "", Qu = "", CompanyName = name, PageIndex = 1, PageSize = 10 });
            Assert.Equal(1, (int)page["RowCount"]);
            // The Check methods return true when the value is used by some row other than the
            // given id: id 0 sees the new name as taken, while the owner's id excludes it and
            // gives false.
            Assert.True((bool)Call("CheckCompanyName", new { CompanyID = 0, CompanyName = name }));
            Assert.False((bool)Call("CheckCompanyName", new { CompanyID = id, CompanyName = name }));
            Assert.True((bool)Call("CheckSimpleName", new { CompanyID = 0, SimpleName = name }));
            Assert.True((bool)Call("CheckCompanyCode", new { CompanyID = 0, CompanyCode = name }));

            // Sending only the id and State changes the state; the new value is read back from the
            // table.
            Call("Update_JC_Company", new { CompanyID = id, State = 0 });
            Assert.Equal(0, Client.SqlInt("select State from JC_Company where CompanyID=@p0", id));
            Call("Delete_JC_Company", new { CompanyID = id });
            // False here shows the delete removed the row, not just its state.
            Assert.False((bool)Call("CheckCompanyName", new { CompanyID = 0, CompanyName = name }));
        }

        [Fact]
        public void Dictionaries()
        {
            Assert.Contains(Call("GetJC_BaseCode", new { CompanyID = 1, ModuleName = "" }), c => (string)c["KeyName"] == "ptlx");
            string key = Client.Unique("k");
            // Two detail rows go under a fresh key, and the listing is expected in SortNo order.
            Call("Save_JC_BaseCodeDetail", new { CompanyID = 1, KeyName = key, ListModel = new[] { new { Name = "甲", SortNo = 1 }, new { Name = "乙", SortNo = 2 } } });
            JToken list = Call("GetJC_BaseCodeDetail", new { CompanyID = 1, KeyName = key });
            Assert.Equal(new[] { "甲", "乙" }, list.Select(t => (string)t["Name"]));
            // Deleting the first row by its Id leaves exactly one.
            Call("DeleteCodeDetail", new { Code = (int)list[0]["Id"] });
            Assert.Single(Call("GetJC_BaseCodeDetail", new { CompanyID = 1, KeyName = key }));

            // Save_JPLXBaseCode replaces the key's rows with the new list: afterwards only the new
            // entry is left and the surviving earlier row is gone.
            Call("Save_JPLXBaseCode", new { KeyName = key, list = new[] { new { KeyName = key, Name = "丙", SortNo = 3 } } });
            Assert.Equal("丙", (string)Call("GetJC_BaseCodeDetail", new { CompanyID = 1, KeyName = key }).Single()["Name"]);
            // Company 99999 still yields four 'ptlx' entries.
            Assert.Equal(4, Call("GetJC_BaseCodePTLX", new { CompanyID = 99999, KeyName = "ptlx" }).Count());
        }

        [Fact]
        public void Departments()
        {
            string name = Client.Unique("部门");
            int id = (int)Call("Save_JC_DepartMent", new { Model = new { DeptName = name, DeptCode = name, DeptType = "仓库" } });
            Assert.Equal(1, (int)Call("Select_JC_DepartMentPageList", new { CompanyID = 0, DeptName = name, PageIndex = 1, PageSize = 10 })["RowCount"]);
            Assert.True((bool)Call("CheckDeptName", new { DeptID = 0, DeptName = name }));
            // Passing the department's own id makes its code count as free.
            Assert.False((bool)Call("CheckDeptCode", new { DeptID = id, DeptCode = name }));
            Assert.Contains(Call("GetDepartList", new { DeptType = "仓库" }), d => (int)d["DeptId"] == id);

            string user = Client.Unique("head");
            // The head user is made through UserService with a known password so the test can log
            // in as it.
            admin.Call("UserService.asmx/AddUser", new { UserName = user, Password = "pw", CompanyId = 1 });
            int userId = Client.SqlInt("select UserId from JC_UserInfo where UserName=@p0", user);
            Call("SaveDeptUser", new { DeptID = id, ListModel = new[] { new { Id = userId } } });
            // A fresh login as the assigned user must see exactly this one department.
            Assert.Equal(id, (int)Client.LogIn(user, "pw").Call("UserService.asmx/GetMyListDept").Single()["DeptId"]);

            Call("Delete_JC_DepartMent", new { DeptId = id });
            Assert.DoesNotContain(Call("GetDepartList", new { DeptType = "" }), d => (int)d["DeptId"] == id);
        }

        [Fact]
        public void Staff()
        {
            string name = Client.Unique("员工");
            // UserCode is set equal to the unique name so one value serves all later lookups.
            int id = (int)Call("Save_JC_UserInfo", new { Model = new { UserName = name, Password = "pw", Name = name, UserCode = name } });
            Assert.Equal(name, (string)Call("GetModel_JC_UserInfo", new { UserId = id })["UserCode"]);
            Assert.Equal(1, (int)Call("GetListJC_UserInfo", new { CompanyID = 0, DeptID = 0, Name = name, PageIndex = 1, PageSize = 10 })["RowCount"]);
            Assert.True((bool)Call("CheckName", new { UserID = 0, Name = name }));
            Assert.True((bool)Call("CheckUserCode", new { UserID = 0, UserCode = name }));
            // With the user's own id, its user name is not a clash.
            Assert.False((bool)Call("CheckUserName", new { UserID = id, UserName = name }));
            Call("Delete_JC_UserInfo", new { UserId = id });
            // After delete the same name filter finds no rows.
            Assert.Equal(0, (int)Call("GetListJC_UserInfo", new { CompanyID = 0, DeptID = 0, Name = name, PageIndex = 1, PageSize = 10 })["RowCount"]);

            // The role is seeded with a raw insert that returns its generated id.
            int roleId = Client.SqlInt("insert into JC_RoleInfo (CompanyId, RoleName) values (1, 'r') returning RoleId");
            string tm = Client.Unique("tm");
            int tmId = (int)Call("Save_JC_UserInfoForTM", new { Model = new { UserName = tm, Name = tm, State = 1, HuKou = "本地", RoleId = roleId } });
            // The filters match the saved State and HuKou, and the name filter narrows the result
            // to this one user, whose RoleId must be the seeded role.
            JToken tmList = Call("GetListJC_UserInfoForTM", new { CompanyID = 0, DeptID = 0, Name = tm, State = 1, IsRoom = -1, HuKou = "本地", EmployeeType = "-1", PageIndex = 1, PageSize = 10 });
            Assert.Equal(roleId, (int)tmList["DataSource"].Single()["RoleId"]);
            // The work description saved here is read back through the work listing by the same
            // name.
            Call("SaveUserWork", new { UserId = tmId, WorkDesc = "拣货" });
            Assert.Equal("拣货", (string)Call("GetListJC_UserWorkForTM", new { DeptID = 0, Name = tm, PageIndex = 1, PageSize = 10 })["DataSource"].Single()["WorkDesc"]);
        }

        [Fact]
        public void Roles()
        {
            string name = Client.Unique("角色");
            // The save result is not used; the id is found by name in the listing.
            Call("Save_JC_RoleInfo", new { RoleID = 0, CompanyID = 1, RoleName = name });
            int id = (int)Call("GetList_JC_RoleInfo", new { CompanyID = 0 }).Single(r => (string)r["RoleName"] == name)["RoleId"];
            Call("SaveDetail_JC_RoleInfo", new { CompanyID = 1, Model = new { RoleId = id, RoleName = name, MenuIds = "3,2" } });
            // Menu ids saved as "3,2" come back as "2,3", so they are returned in ascending order.
            Assert.Equal("2,3", (string)Call("GetModel_JC_RoleInfo", new { CompanyID = 1, RoleID = id })["MenuIds"]);
            // Every entry of the parent menu list has ParentId 0.
            Assert.All(Call("GetParentMenuList", new { CompanyID = 1 }), m => Assert.Equal(0, (int)m["ParentId"]));
            Call("Delete_JC_RoleInfo", new { RoleId = id });
            // A deleted role comes back as JSON null, not as an error.
            Assert.Equal(JTokenType.Null, Call("GetModel_JC_RoleInfo", new { CompanyID = 1, RoleID = id }).Type);
        }

        [Fact]
        public void ShopsAndMarketplaceKeys()
        {
            string shop = Client.Unique("店");
            // Save_Shop resolves Master, Buyer and ShopUser to users by name; an unknown name
            // yields the name followed by ';' and a not-found message, while empty Buyer and
            // ShopUser are accepted.
            Assert.Equal("某人;没有在系统找到，请确定名字填写是否正确", (string)Call("Save_Shop", new { Model = new { ShopName = shop, PlatType = 1, Master = "某人", Buyer = "", ShopUser = "" } }));
            // With known names it succeeds; Master and Buyer name the same user, yet JC_ShopUser
            // gets two rows, one per role.
            Assert.Equal("成功", (string)Call("Save_Shop", new { Model = new { ShopName = shop, PlatType = 1, Master = "管理员", Buyer = "管理员", ShopUser = "" } }));
            int shopId = Client.SqlInt("select ShopId from JC_Shop where ShopName=@p0", shop);
            Assert.Equal(2, Client.SqlInt("select count(*) from JC_ShopUser where ShopId=@p0", shopId));
            Assert.Equal(1, (int)Call("GetListJC_Shop", new { CompanyID = 0, PlatType = 1, ShopName = shop, PageIndex = 1, PageSize = 10 })["RowCount"]);
            Assert.Equal(1, (int)Call("GetListJC_ShopForTM", new { CompanyID = 0, DeptId = 0, PlatType = 0, ShopName = shop, Master = "管理员", Buyer = "", ShopUser = "", PageIndex = 1, PageSize = 10 })["RowCount"]);
            // Renames through the other save method, then deletes; the delete is checked in the
            // table directly.
            Call("Save_JC_Shop", new { Model = new { ShopId = shopId, ShopName = shop + "2", PlatType = 1 } });
            Call("Delete_JC_Shop", new { ShopId = shopId });
            Assert.Equal(0, Client.SqlInt("select count(*) from JC_Shop where ShopId=@p0", shopId));

            // Each key getter is pinned to a specific field of its result, which differs from the
            // getter's name for the second and third.
            Assert.Equal("alibaba-appkey", (string)Call("GetAppkeyOrDeveKey")["Appkey"]);
            Assert.Equal("amazon-secret-access-key", (string)Call("GetAccessKeyIdOrSecretAccessKey")["DeveKey"]);
            Assert.Equal("ebay-certkey", (string)Call("GetEbay_AppkeyOrDeveKey")["RefreshToken"]);
            // The app key is trimmed before it goes into the authorization URL: " key1 " becomes
            // client_id=key1.
            Assert.Contains("client_id=key1", (string)Call("GetAlibaba_Code", new { Appkey = " key1 ", DeveKey = "s" }));
            Assert.Contains("client_id=key1", (string)Call("GetAlibaba_Code2", new { Appkey = "key1", DeveKey = "s" }));
            // The returned access token is expected to contain the code passed in.
            Assert.Contains("c9", (string)Call("GetAlibaba_RefreshToken", new { Appkey = "k", DeveKey = "s", Code = "c9" })["AccessToken"]);
            Assert.Contains(Call("GetList_API_Country", new { PlatType = 1 }), c => (string)c["Code"] == "RU");
        }

        [Fact]
        public void ShopUsers()
        {
            int shopId = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName) values (1, 's') returning ShopId");
            // User Id 1 becomes the shop's only member, and the listing names it 管理员.
            Call("SaveShopUser", new { ShopId = shopId, ListModel = new[] { new { Id = 1 } } });
            Assert.Equal("管理员", (string)Call("GetListShopUser", new { ShopId = shopId }).Single()["Name"]);
        }

        [Fact]
        public void ImportOrdersFromMarketplaces()
        {
            // A shop with PlatType 1 and no access token, so the import must report it by name.
            int shopId = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName, PlatType) values (1, 'noauth', 1) returning ShopId");
            string code = Client.Unique("API");
            // A pending API order (IsAdd 0) that the import is expected to move into DT_OrderInfo.
            Client.Sql("insert into API_OrderInfo (CompanyId, ShopId, PlatType, PlatOrderCode, OrderDate, TotalPrice, IsAdd) values (1, @p0, 1, @p1, now(), 12.5, 0)", shopId, code);

            // Sets the sync lock for company 1, type 1 to held: updates an existing row, or
            // inserts one when none exists.
            Client.Sql("update JC_SyncLock set IsLock=1 where CompanyId=1 and LockType=1; insert into JC_SyncLock (CompanyId, LockType, IsLock) select 1, 1, 1 where not exists (select 1 from JC_SyncLock where CompanyId=1 and LockType=1)");
            // While the lock is held, ImportApi refuses with the busy message.
            Assert.Equal("当前有其他人正在导入，请稍候再尝试此操作", (string)Call("ImportApi", new { PlatType = 1, StartDate = (DateTime?)null, StopDate = (DateTime?)null, ListModel = new[] { shopId } }));
            // Releases the lock so the next import can run.
            Client.Sql("update JC_SyncLock set IsLock=0 where CompanyId=1 and LockType=1");

            // Unlocked, the import reports each failing shop as "name：message;" but still moves
            // pending API rows, copying TotalPrice 12.5, and flags the source row IsAdd 1.
            Assert.Equal("noauth：the shop has no access token;", (string)Call("ImportApi", new { PlatType = 1, StartDate = (DateTime?)null, StopDate = (DateTime?)null, ListModel = new[] { shopId } }));
            Assert.Equal(12.5m, Convert.ToDecimal(Client.Sql("select TotalPrice from DT_OrderInfo where PlatOrderCode=@p0", code)));
            Assert.Equal(1, Client.SqlInt("select IsAdd from API_OrderInfo where PlatOrderCode=@p0", code));
            // A TM import with no shops returns an empty string and must not duplicate the order
            // already moved.
            Assert.Equal("", (string)Call("ImportApiForTM", new { PlatType = 9, StartDate = (DateTime?)null, StopDate = (DateTime?)null, ListModel = new int[0] }));
            Assert.Equal(1, Client.SqlInt("select count(*) from DT_OrderInfo where PlatOrderCode=@p0", code));
        }

        [Fact]
        public void CouriersAndPostage()
        {
            string name = Client.Unique("post");
            // ExpressID 77 is the logistics id the listing below filters on as LogisticsId.
            Call("Save_Express", new { Model = new { ExpressPostID = 0, ExpressID = 77, Name = name } });
            int postId = (int)Call("GetListJC_Express", new { LogisticsId = 77, IsAddr = 0 }).Single(p => (string)p["Name"] == name)["ExpressPostID"];
            // IsAddr 1 lists only posts with an address; the new post has none until
            // UpdateExpressAddr gives it AddrId 5.
            Assert.DoesNotContain(Call("GetListJC_Express", new { LogisticsId = 77, IsAddr = 1 }), p => (int)p["ExpressPostID"] == postId);
            Call("UpdateExpressAddr", new { list = new[] { new { ExpressPostID = postId } }, AddrId = 5 });
            Assert.Contains(Call("GetListJC_Express", new { LogisticsId = 77, IsAddr = 1 }), p => (int)p["ExpressPostID"] == postId);

            int shopId = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName) values (1, 's') returning ShopId");
            Call("SaveShopExpress", new { ShopId = shopId, ListModel = new[] { new { ExpressPostID = postId } } });
            // Linking the post to a shop creates a link row with its own Id.
            Assert.NotNull((int?)Call("GetListShopExpress", new { ShopId = shopId }).Single(p => (int)p["ExpressPostID"] == postId)["Id"]);

            // A file name that does not exist yields the not-found message.
            Assert.Equal("要导入的文件路径不存在", (string)Call("ImportExpressCode", new { FileName = "none.xls", ExpressId = postId }));
            // Header plus three codes, one repeated: an empty result means success, and the
            // repeated RR1 is dropped, so two unused codes remain.
            Assert.Equal("", (string)Call("ImportExpressCode", new { FileName = Client.SaveExcel(false, new[] { "快递单号" }, new[] { "RR1" }, new[] { "RR2" }, new[] { "RR1" }), ExpressId = postId }));
            JToken codes = Call("GetListJC_ExpressCode", new { ExpressID = postId, IsUse = 0, PostCode = "", PageIndex = 1, PageSize = 10 });
            Assert.Equal(2, (int)codes["RowCount"]);
            Call("DeleteExpressCode", new { Id = (int)codes["DataSource"][0]["Id"] });
            // Codes are removed once singly and once in batch; the "RR" search with IsUse -1 then
            // finds none.
            Call("DeleteExpressCodeM", new { list = new[] { new { Id = (int)codes["DataSource"][1]["Id"] } } });
            Assert.Equal(0, (int)Call("GetListJC_ExpressCode", new { ExpressID = postId, IsUse = -1, PostCode = "RR", PageIndex = 1, PageSize = 10 })["RowCount"]);
            // The template method returns a path the logged-in client can download.
            string template = (string)Call("TemplateExpressCode");
            Assert.Equal(System.Net.HttpStatusCode.OK, admin.Get(template).StatusCode);

            // Two weight bands, 0 to 1 at fee 10 and 1 to 2 at fee 15.
            Call("Save_JC_PostFee", new { Model = new { ExpressID = postId, Name = "fee", DetailList = new[] { new { SWeight = 0, EWeight = 1, Fee = 10 }, new { SWeight = 1, EWeight = 2, Fee = 15 } } } });
            JToken fee = Call("GetModel_JC_PostFee", new { ExpressID = postId });
            Assert.Equal(2, fee["DetailList"].Count());
            // Deleting one band leaves the other, and the fee itself stays listed once.
            Call("DeletePostFeeDetail", new { Id = (int)fee["DetailList"][0]["Id"] });
            Assert.Single(Call("GetModel_JC_PostFee", new { ExpressID = postId })["DetailList"]);
            Assert.Equal(1, (int)Call("GetListJC_PostFee", new { ExpressID = postId, PageIndex = 1, PageSize = 10 })["RowCount"]);

            Call("DeleteExpress", new { ExpressPostID = postId });
            Assert.Empty(Call("GetListJC_Express", new { LogisticsId = 77, IsAddr = 0 }).Where(p => (int)p["ExpressPostID"] == postId));
            // The zip barcode of the first order comes back wrapped in asterisks.
            Assert.Equal("*42015987*", (string)Call("GetListOrder")[0]["RevZipBarCode"]);
        }

        [Fact]
        public void CurrenciesAndCountries()
        {
            // The currency code is the first eight characters of a unique string.
            string code = Client.Unique("M").Substring(0, 8);
            Call("SaveMoney", new { list = new[] { new { MoneyCode = code, MoneyName = "m", MoneyRate = 6.5 } } });
            int moneyId = (int)Call("GetMoneyList").Single(m => (string)m["MoneyCode"] == code)["Id"];
            Call("DeleteMoney", new { Id = moneyId });
            Assert.DoesNotContain(Call("GetMoneyList"), m => (string)m["MoneyCode"] == code);

            string country = Client.Unique("国");
            Call("Save_JC_Country", new { Model = new { Code = country, Name = country, EnglishName = "Q" } });
            JToken page = Call("GetListJC_Country", new { Name = country, PageIndex = 1, PageSize = 10 });
            Assert.Equal(1, (int)page["RowCount"]);
            int id = (int)page["DataSource"][0]["Id"];
            Assert.True((bool)Call("CheckName_JC_Country", new { Id = 0, Name = country }));
            // With the country's own id its code is not a clash.
            Assert.False((bool)Call("CheckCode_JC_Country", new { Id = id, Code = country }));
            Call("Delete_JC_Country", new { Id = id });
            Assert.Equal(0, (int)Call("GetListJC_Country", new { Name = country, PageIndex = 1, PageSize = 10 })["RowCount"]);
        }

        [Fact]
        public void NoticesAndSenderAddresses()
        {
            string title = Client.Unique("通知");
            // SaveNotice returns the notice id and stores one receiver given by user id.
            int id = (int)Call("SaveNotice", new { Model = new { Id = 0, Title = title, SendName = "管理员" }, list = new[] { new { ReceId = 1, ReceName = "管理员" } } });
            // The response field is spelled CompayId.
            Assert.Equal(1, (int)Call("GetNoticeModel", new { Id = id })["CompayId"]);
            Assert.Equal(1, (int)Call("GetNoticeReceList", new { NoticeId = id }).Single()["ReceType"]);
            // Today-to-today date range with IsFB 1 must find the notice just saved.
            Assert.Equal(1, (int)Call("GetListTZ_Notice", new { IsFB = 1, Title = title, Name = "", SDate = DateTime.Today, EDate = DateTime.Today, PageIndex = 1, PageSize = 10 })["RowCount"]);
            Call("DeleteNotice", new { Id = id });
            // A deleted notice comes back as JSON null.
            Assert.Equal(JTokenType.Null, Call("GetNoticeModel", new { Id = id }).Type);
            Assert.Contains(Call("GetCompanyList", new { Name = "示例" }), c => (int)c["CompanyID"] == 1);

            string sender = Client.Unique("寄");
            // Sender addresses are saved, found by the unique SendName, deleted and checked gone.
            Call("SavePostAddress", new { Model = new { SendName = sender, city = "宁波" } });
            int addr = (int)Call("GetPostAddressList").Single(a => (string)a["SendName"] == sender)["Id"];
            Call("DeletePostAddress", new { Id = addr });
            Assert.DoesNotContain(Call("GetPostAddressList"), a => (int)a["Id"] == addr);

            Assert.NotEmpty(Call("GetExpressTypeList"));
            // A raw courier row with LogisticsId 88 lets GetExpressTemp return its print template
            // name.
            Client.Sql("insert into JC_Express (LogisticsId, Name, PrintTemplateName) values (88, 'EUB', 'EUB.txt')");
            Assert.Equal("EUB.txt", (string)Call("GetExpressTemp", new { LogisticsId = 88 })[0]["PrintTemplateName"]);
            // GetDefaultTime adds Days to today and formats yyyy-MM-dd; with 31 that is today plus
            // 31 days.
            Assert.Equal(DateTime.Today.AddDays(31).ToString("yyyy-MM-dd"), (string)Call("GetDefaultTime", new { Days = 31 }));
        }

        [Fact]
        public void InvitationCodesLetCompaniesRegister()
        {
            // Counts unused codes (State 0) from today onward before creating more.
            int before = (int)Call("GetListJC_FriendCode", new { Code = "", State = 0, Sdate = DateTime.Today, Edate = (DateTime?)null, PageIndex = 1, PageSize = 1000 })["RowCount"];
            Call("CreateCode", new { Num = 2 });
            JToken page = Call("GetListJC_FriendCode", new { Code = "", State = 0, Sdate = DateTime.Today, Edate = (DateTime?)null, PageIndex = 1, PageSize = 1000 });
            // CreateCode with Num 2 adds exactly two unused codes.
            Assert.Equal(before + 2, (int)page["RowCount"]);
            // Any two unused codes serve, so the first two rows are taken whatever their order.
            JToken first = page["DataSource"][0], second = page["DataSource"][1];

            Call("UpdateFriendCode", new { list = new[] { new { Id = (int)first["Id"], Remark = "给客户" } } });
            Assert.Equal("给客户", (string)Client.Sql("select Remark from JC_FriendCode where Id=@p0", (int)first["Id"]));
            string user = Client.Unique("reg");
            // Registering from an anonymous client with a valid code returns 2.
            Assert.Equal(2, (int)new Client().Call("UserService.asmx/Register", new { model = new { FriendCode = (string)first["FriendCode"], UserName = user, PassWord = "pw", CompanyName = "c" } }));

            Call("DeleteFriendCode", new { list = new[] { new { Id = (int)second["Id"] } } });
            // The same registration with a deleted code returns 0.
            Assert.Equal(0, (int)new Client().Call("UserService.asmx/Register", new { model = new { FriendCode = (string)second["FriendCode"], UserName = user + "x", PassWord = "pw", CompanyName = "c" } }));
        }

        [Fact]
        public void Suppliers()
        {
            string name = Client.Unique("供");
            string goods = Client.Unique("G");
            int goodsId = Client.SqlInt("insert into HW_GoodsInfo (CompanyId, GoodsCode, GoodsName) values (1, @p0, '杯子') returning GoodsId", goods);
            Call("SaveSupplier", new { Model = new { SupplierName = name, Phone = "123" } });
            int id = (int)Call("GetListJC_Supplier", new { Name = name, Phone = "", Goods = "", PageIndex = 1, PageSize = 10 })["DataSource"].Single()["SupplierId"];
            // Filtering by the goods code finds nothing until the goods is linked to the supplier.
            Assert.Equal(0, (int)Call("GetListJC_Supplier", new { Name = name, Phone = "", Goods = goods, PageIndex = 1, PageSize = 10 })["RowCount"]);

            Call("SaveSupplierGoods", new { list = new[] { new { SupplierId = id, GoodsId = goodsId, GoodsPrice = 3.5 } }, SupplierId = id });
            Assert.Equal(1, (int)Call("GetListJC_Supplier", new { Name = name, Phone = "", Goods = goods, PageIndex = 1, PageSize = 10 })["RowCount"]);
            // A partial goods name finds the link with its saved price 3.5.
            Assert.Equal(3.5m, (decimal)Call("GetSupplierGoods", new { GoodsName = "杯", SupplierId = id }).Single()["GoodsPrice"]);
            // With SupplierId 0, searching by goods code still finds the goods.
            Assert.Contains(Call("GetSupplierGoods", new { GoodsName = goods, SupplierId = 0 }), g => (int)g["GoodsId"] == goodsId);
            Assert.Single(Call("GetSupplierGoodsForTM", new { GoodsName = "", SupplierId = id }));
            JToken tm = Call("GetListJC_SupplierForTM", new { Name = name, Buyer = "", MoneyType = "0", IsCG = 1, IsHW = 1, Phone = "123", Goods = "", PageIndex = 1, PageSize = 10 });
            Assert.Equal(goods, (string)tm["DataSource"].Single()["GoodsList"].Single()["GoodsCode"]);
            Assert.Single(Call("GetSupplierListFromName", new { Name = name, GoodsId = goodsId }));
            Assert.Contains(Call("GetSupplierList"), s => (int)s["SupplierId"] == id);

            // The buyer name is trimmed before lookup: " 某人 " appears in the message as 某人.
            Assert.Equal("某人没有在系统找到该人，请确定人名填写是否正确", (string)Call("SaveSupplierBuyer", new { Model = new { SupplierId = id, BuyerName = " 某人 " } }));
            Assert.Equal("成功", (string)Call("SaveSupplierBuyer", new { Model = new { SupplierId = id, BuyerName = "管理员" } }));
            // A known buyer stores that user's id, 1, on the supplier.
            Assert.Equal(1, Client.SqlInt("select BuyUserId from JC_Supplier where SupplierId=@p0", id));
            // An empty BuyerName is accepted by the TM save.
            Assert.Equal("成功", (string)Call("SaveSupplierForTM", new { Model = new { SupplierId = id, SupplierName = name, BuyerName = "" } }));

            // The links are replaced per goods: an empty list removes every supplier link of that
            // goods, so this supplier's goods list is empty.
            Call("SaveSupplierGoods2", new { list = new object[0], GoodsId = goodsId });
            Assert.Empty(Call("GetSupplierGoods", new { GoodsName = "", SupplierId = id }));
            Call("SaveSupplierGoodsForTM", new { list = new[] { new { SupplierId = id, GoodsId = goodsId } }, SupplierId = id });
            Call("DeleteSupplier", new { SupplierId = id });
            // Deleting the supplier also removes its rows in JC_SupplierGoods.
            Assert.Equal(0, Client.SqlInt("select count(*) from JC_SupplierGoods where SupplierId=@p0", id));
            Call("DeleteSupplierForTM", new { SupplierId = id });
        }

        [Fact]
        public void CourierExcelTemplates()
        {
            int expressId = Client.SqlInt("insert into JC_ExpressPost (CompanyId, Name) values (1, 'x') returning ExpressPostID");
            // Both columns are sent with Id 9, and the saved rows get SortNo 1 and 2 by position.
            Call("SavePostExcelTemp", new { model = new { TempName = "t", ExpressId = expressId }, list = new[] { new { Id = 9, ColName = "订单号", ColValue = "PlatOrderCode", PageNo = 1 }, new { Id = 9, ColName = "备注", ColValue = "0", PageNo = 1 } } });
            JToken detail = Call("GetPostExcelTempDetail", new { ExpressId = expressId });
            Assert.Equal(new[] { 1, 2 }, detail.Select(d => (int)d["SortNo"]));
            JToken temp = Call("GetPostExcelTempModel", new { ExpressId = expressId });
            Assert.Contains(Call("GetPostExcelTemp"), t => (int)t["ExcelId"] == (int)temp["ExcelId"]);
            Assert.Contains(Call("GetPostExcelTempRow"), r => (string)r["ColValue"] == "PlatOrderCode");
            // Deleting the template by ExcelId also removes its detail rows.
            Call("DeletePostExcelTemp", new { ExcelId = (int)temp["ExcelId"] });
            Assert.Empty(Call("GetPostExcelTempDetail", new { ExpressId = expressId }));
        }

        [Fact]
        public void ShopPerformanceFigures()
        {
            int shopId = Client.SqlInt("insert into JC_Shop (CompanyId, ShopName) values (1, 's') returning ShopId");
            int id = (int)Call("SaveShopData", new { Model = new { ShopId = shopId, ODR = 0.5 } });
            JToken page = Call("GetListJC_ShopData", new { ShopId = shopId, SDate = DateTime.Today, EDate = DateTime.Today, PageIndex = 1, PageSize = 10 });
            // InName is the name of the user who saved the figures.
            Assert.Equal("管理员", (string)page["DataSource"].Single()["InName"]);
            Call("DeleteShopData", new { Id = id });
            // Null dates apply no date filter, so the count reflects only the delete.
            Assert.Equal(0, (int)Call("GetListJC_ShopData", new { ShopId = shopId, SDate = (DateTime?)null, EDate = (DateTime?)null, PageIndex = 1, PageSize = 10 })["RowCount"]);
        }
    }
}
