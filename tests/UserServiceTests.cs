/*
 * Tests for the user web service through Client sessions, mostly against company 1 and its default
 * admin. They cover login and logout, menus built from roles, adding users and changing passwords,
 * and registering a company by invitation code. They also cover the lookup lists of the pages,
 * password mail and saving marketplace tokens. The rows each test adds carry unique names, so
 * tests can share one database.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TradeManage.Tests
{
    public class UserServiceTests
    {
        const string U = "UserService.asmx/";

        [Fact]
        public void LogInLogsOutAndLogsWrongPasswords()
        {
            Client anon = new Client();
            // A call without a logged-in session throws an Exception carrying the session-lost
            // text.
            Assert.Equal("Session丢失", Assert.Throws<Exception>(() => anon.Call(U + "GetListMenu")).Message);

            string name = Client.Unique("nobody");
            Assert.False((bool)anon.Call(U + "Login", new { UserName = name, PassWord = "x" }));
            // A failed login writes a login log row with user id 0 whose text holds the name that
            // was tried.
            Assert.Equal(1L, Client.Sql("select count(*) from JC_Log where InUserId=0 and LogType='登陆日志' and LogContext like @p0", "%" + name + "%"));

            Client admin = Client.LogIn();
            Assert.NotEmpty(admin.Call(U + "GetListMenu"));
            admin.Call(U + "LoginOut");
            // After LoginOut the same client's session no longer serves calls.
            Assert.Throws<Exception>(() => admin.Call(U + "GetListMenu"));
        }

        [Fact]
        public void MenuOfAUserComesFromItsRoles()
        {
            Client admin = Client.LogIn();
            // The default admin sees four menus.
            Assert.Equal(4, admin.Call(U + "GetListMenu").Count());

            string name = Client.Unique("clerk");
            int userId = (int)admin.Call(U + "AddUser", new { UserName = name, Password = "pw", CompanyId = 1 });
            Client clerk = Client.LogIn(name, "pw");
            // A new user with no role gets an empty menu.
            Assert.Empty(clerk.Call(U + "GetListMenu"));

            int roleId = Convert.ToInt32(Client.Sql("insert into JC_RoleInfo (CompanyId, RoleName) values (1, 'clerks') returning RoleId"));
            // RoleType 1 ties the role to one user, and menu 2 is the one whose MenuUrl is
            // UserBook.aspx.
            Client.Sql("insert into JC_RoleUser (RoleId, RoleType, UserId) values (@p0, 1, @p1); insert into JC_RoleMenu (RoleId, MenuId) values (@p0, 2)", roleId, userId);
            JToken menu = clerk.Call(U + "GetListMenu");
            Assert.Equal("UserBook.aspx", (string)menu.Single()["MenuUrl"]);
        }

        [Fact]
        public void AddUserAndChangeItsPassword()
        {
            Client admin = Client.LogIn();
            string name = Client.Unique("user");
            Assert.True((int)admin.Call(U + "AddUser", new { UserName = name, Password = "old", CompanyId = 1 }) > 0);
            // A second AddUser with the same name returns 0 instead of a new id.
            Assert.Equal(0, (int)admin.Call(U + "AddUser", new { UserName = name, Password = "other", CompanyId = 1 }));

            Client user = Client.LogIn(name, "old");
            // UpdatePassWord returns 0 for a wrong old password and 1 on success, after which only
            // the new password logs in.
            Assert.Equal(0, (int)user.Call(U + "UpdatePassWord", new { UserName = name, OldPassword = "wrong", NewPassWord = "new" }));
            Assert.Equal(1, (int)user.Call(U + "UpdatePassWord", new { UserName = name, OldPassword = "old", NewPassWord = "new" }));
            Assert.False((bool)new Client().Call(U + "Login", new { UserName = name, PassWord = "old" }));
            Client.LogIn(name, "new");
        }

        [Fact]
        public void RegisterANewCompanyWithAnInvitationCode()
        {
            Client anon = new Client();
            string code = Client.Unique("code");
            string name = Client.Unique("boss");
            object model = new { FriendCode = code, UserName = name, PassWord = "pw", CompanyName = "新公司", Email = "boss@example.com", Phone = "1" };
            // A code not in JC_FriendCode returns 0.
            Assert.Equal(0, (int)anon.Call(U + "Register", new { model }));

            Client.Sql("insert into JC_FriendCode (FriendCode, UseState, CreatTime) values (@p0, 0, now())", code);
            // With the code stored, the name admin returns 1, the new name returns 2, and the same
            // model again returns 0.
            Assert.Equal(1, (int)anon.Call(U + "Register", new { model = new { FriendCode = code, UserName = "admin", PassWord = "pw", CompanyName = "x" } }));
            Assert.Equal(2, (int)anon.Call(U + "Register", new { model }));
            Assert.Equal(0, (int)anon.Call(U + "Register", new { model }));

            Client boss = Client.LogIn(name, "pw");
            Assert.Equal("新公司", (string)boss.Call(U + "GetListCompany").Single()["Name"]);
            // The new company sees the four ptlx platform names in this order.
            Assert.Equal(new[] { "速卖通", "eBay", "Wish", "Amazon" }, boss.Call(U + "GetPlatBaseCode", new { CompanyID = 0, KeyName = "ptlx" }).Select(t => (string)t["Name"]));
            Assert.Equal(1, (int)boss.Call(U + "IsManage", new { UserName = name, Password = "pw" }));
        }

        [Fact]
        public void ListsOfThePages()
        {
            Client admin = Client.LogIn();
            int deptId = Convert.ToInt32(Client.Sql("insert into JC_DepartMent (CompanyId, DeptName) values (1, '仓库部') returning DeptId"));
            string name = Client.Unique("worker");
            int userId = Convert.ToInt32(Client.Sql("insert into JC_UserInfo (CompanyId, DeptId, UserName, Password, Name, WorkDesc) values (1, @p0, @p1, 'pw', @p1, '打包') returning UserId", deptId, name));
            Client.Sql("insert into JC_Shop (CompanyId, ShopName) values (1, 'shop')");
            Client.Sql("insert into JC_OpenMess (UserId, UserType, Content, IsRead, OpenDate) values (@p0, 'p', '请审批', 0, now())", userId);

            Assert.True((int)admin.Call(U + "IsShopAdd") > 0);
            // In the ptlx list eBay has Id 2.
            Assert.Equal(2, (int)admin.Call(U + "GetListBaseCode", new { CompanyID = 0, KeyName = "ptlx" }).Single(t => (string)t["Name"] == "eBay")["Id"]);
            Assert.Contains(admin.Call(U + "GetListDept", new { CompanyID = 0 }), t => (int)t["Id"] == deptId);
            Assert.Equal("打包", (string)admin.Call(U + "GetListWork", new { DeptId = deptId }).Single()["WorkDesc"]);
            Assert.Equal(name, (string)admin.Call(U + "GetListUser", new { CompanyID = 1, DeptID = deptId }).Single()["Name"]);
            Assert.Equal(name, (string)admin.Call(U + "GetListUserInfo", new { CompanyID = 0, DeptID = 0, Name = name, Persons = "" }).Single()["Name"]);
            // Users whose ids are in Persons are left out of the list.
            Assert.Empty(admin.Call(U + "GetListUserInfo", new { CompanyID = 0, DeptID = 0, Name = name, Persons = userId + "," }));

            Client worker = Client.LogIn(name, "pw");
            Assert.Equal(deptId, (int)worker.Call(U + "GetMyListDept").Single()["DeptId"]);
            Assert.StartsWith("请审批", (string)worker.Call(U + "GetListWindowMess").Single()["text"]);
            // A window message is returned once; the next call gets nothing.
            Assert.Empty(worker.Call(U + "GetListWindowMess"));
        }

        [Fact]
        public void ForgottenPasswordGoesToTheMailSend()
        {
            Client anon = new Client();
            Assert.Equal("邮箱不正确，如果忘记邮箱地址请与软件服务商联系", (string)anon.Call(U + "GetUserPwd", new { Email = "none@example.com" }));
            string reply = (string)anon.Call(U + "GetUserPwd", new { Email = "admin@example.com" });
            Assert.NotEqual("邮箱不正确，如果忘记邮箱地址请与软件服务商联系", reply);
            // A known address gets past the address check, yet the reply is neither the
            // wrong-address text nor the sent text.
            Assert.NotEqual("已发送至邮箱，请注意查收", reply);
        }

        [Fact]
        public void SaveCodeMakesMarketplaceTokens()
        {
            Client admin = Client.LogIn();
            // The access token holds the given code, and Appkey is passed with spaces around it.
            JToken shop = admin.Call(U + "SaveCode", new { Appkey = " key ", DeveKey = "secret", Code = "c1" });
            Assert.Contains("c1", (string)shop["AccessToken"]);
            Assert.False(string.IsNullOrEmpty((string)shop["RefreshToken"]));
            // An empty code gives a JSON null in place of a shop.
            Assert.Equal(JTokenType.Null, admin.Call(U + "SaveCode", new { Appkey = "key", DeveKey = "secret", Code = "" }).Type);
        }
    }
}
