/*
 * Integration tests call the web service's base-data methods through Client and check both the
 * JSON they return and the rows they leave in the database. Each test seeds its own rows with
 * Client.Sql or Insert, and the assertions then look for names made by Client.Unique. Many seeds
 * put a company 1 row next to a company 99999 row, so list assertions show which company's rows
 * the logged-in admin gets. The upload tests build PNG images in memory and post them as multipart
 * forms.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TradeManage.Tests
{
    public class BaseDataTests
    {
        /// <summary>
        /// Path of the base-data service; each Call below adds a method name to it.
        /// </summary>
        const string B = "Service.asmx/";

        /// <summary>
        /// Converts the single value Client.Sql gives to int. It serves both "insert ... returning"
        /// and one-id selects, so the statement must yield a value Convert.ToInt32 accepts.
        /// </summary>
        static int Insert(string sql, params object[] args)
        {
            return Convert.ToInt32(Client.Sql(sql, args));
        }

        [Fact]
        public void CheckConfigStepsAreReplacedPerCheckType()
        {
            Client admin = Client.LogIn();
            string type = Client.Unique("T");
            // Step 1's CheckUserId ends with a comma and step 2's does not. Both steps are saved
            // in one list for the same CheckType.
            object step1 = new { CheckType = type, StepNo = 1, StepName = "主管", CheckUserId = "1," };
            object step2 = new { CheckType = type, StepNo = 2, StepName = "经理", CheckUserId = "1" };
            admin.Call(B + "SaveCheckConfig", new { list = new[] { step1, step2 }, CheckType = type });
            // The ids in CheckUserId are expected back as user names: "1," gives the single name
            // admin.
            Assert.Equal("admin", (string)admin.Call(B + "GetCheckConfig", new { StepNo = 1, CheckType = type }).Single()["UserName"]);

            // Saving again with only step 1 must replace the type's stored steps, not add to them.
            // Step 2 is then gone, and asking for it answers JSON null.
            admin.Call(B + "SaveCheckConfig", new { list = new[] { step1 }, CheckType = type });
            Assert.Equal(JTokenType.Null, admin.Call(B + "GetCheckConfig", new { StepNo = 2, CheckType = type }).Type);
        }

        [Fact]
        public void ShopListsByPlatformAndDepartment()
        {
            Client admin = Client.LogIn();
            string name = Client.Unique("shop");
            int dept = Insert("insert into JC_DepartMent (CompanyId, DeptName) values (1, 'd') returning DeptId");
            // Three shops share one name: company 1 on platform 3 in the new department, company 1
            // on platform 4 with no department, and company 99999 on platform 3 in the same
            // department.
            Insert("insert into JC_Shop (CompanyId, ShopName, PlatType, DeptId) values (1, @p0, 3, @p1), (1, @p0, 4, null), (99999, @p0, 3, @p1) returning ShopId", name, dept);

            // Single shows that only one of the two platform-3 shops is listed: the company 99999
            // row is left out.
            Assert.Equal(3, (int)admin.Call(B + "GetShopList", new { PlatType = 3 }).Single(s => (string)s["ShopName"] == name)["PlatType"]);
            // With PlatType 0 and the department, exactly one shop is expected. The platform-4
            // shop has no department, and the other platform-3 shop belongs to company 99999.
            Assert.Equal(name, (string)admin.Call(B + "GetDeptShopList", new { PlatType = 0, DeptId = dept }).Single()["ShopName"]);
            // Both company 1 shops are listed, whatever their platform, but not the third.
            Assert.Equal(2, admin.Call(B + "GetAllShopList").Count(s => (string)s["ShopName"] == name));
        }

        /// <summary>
        /// Encodes a blank bitmap of the given size as PNG bytes, so a test can compare the stored
        /// image's size with what it sent.
        /// </summary>
        static byte[] Png(int width, int height)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Posts data as one file part, named by field and fileName, to path under Client.Root, and
        /// blocks until the response arrives.
        /// </summary>
        static HttpResponseMessage Upload(Client c, string path, string field, string fileName, byte[] data)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(data), field, fileName);
            return new HttpClient().PostAsync(Client.Root + path, form).Result;
        }

        [Fact]
        public void UploadedImageIsScaledAndListedAsResource()
        {
            Client admin = Client.LogIn();
            // The query asks for width 10 and height 5, so the 40 by 20 upload must be stored at
            // 10 by 5. The answer's fileUrl and Id lead to the saved file and its resource row.
            JObject up = JObject.Parse(Upload(admin, "GlobalAshx/AjaxFileUpload.ashx?DirectoryName=ServerCookies&width=10&height=5", "file", "a.png", Png(40, 20)).Content.ReadAsStringAsync().Result);
            byte[] saved = admin.Get((string)up["fileUrl"]).Content.ReadAsByteArrayAsync().Result;
            using (Bitmap bmp = new Bitmap(new MemoryStream(saved)))
            {
                Assert.Equal(new Size(10, 5), bmp.Size);
            }
            // Ids is a comma-terminated list, here just the one uploaded file's Id.
            JToken res = admin.Call(B + "GetResourceList", new { Ids = up["Id"] + "," });
            Assert.Equal("a.png", (string)res.Single()["FileName"]);
        }

        [Fact]
        public void EditorUploadKeepsImagesAndRefusesOtherFiles()
        {
            Client c = new Client();
            // The editor handler answers error 0 and a url for an accepted image. Substring(3)
            // drops the url's first three characters before the fetch, and the 3 by 3 image must
            // come back 3 pixels wide.
            JObject ok = JObject.Parse(Upload(c, "NorviTra/GlobalAshx/UploadHandler.ashx", "imgFile", "b.png", Png(3, 3)).Content.ReadAsStringAsync().Result);
            Assert.Equal(0, (int)ok["error"]);
            Assert.Equal(3, new Bitmap(new MemoryStream(c.Get(((string)ok["url"]).Substring(3)).Content.ReadAsByteArrayAsync().Result)).Width);

            // A .txt file is refused with the handler's message about a disallowed extension.
            JObject bad = JObject.Parse(Upload(c, "NorviTra/GlobalAshx/UploadHandler.ashx", "imgFile", "b.txt", new byte[] { 1 }).Content.ReadAsStringAsync().Result);
            Assert.Equal("上传文件扩展名是不允许的扩展名。", (string)bad["message"]);
            Assert.Equal("0", c.Get("NorviTra/GlobalAshx/UploadifyCheck.ashx").Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void HomePageFigures()
        {
            string code = Client.Unique("reg");
            Client.Sql("insert into JC_FriendCode (FriendCode, UseState) values (@p0, 0)", code);
            // Registering with an unused friend code is expected to answer 2. The new user gets
            // its own company, whose ids are read back below.
            Assert.Equal(2, (int)new Client().Call("UserService.asmx/Register", new { model = new { FriendCode = code, UserName = code, PassWord = "pw", CompanyName = "c" } }));
            Client user = Client.LogIn(code, "pw");
            int companyId = Insert("select CompanyId from JC_UserInfo where UserName=@p0", code);
            int userId = Insert("select UserId from JC_UserInfo where UserName=@p0", code);
            // The new company has two orders today (10 and 5.5) and one of 100 two days back.
            // Company 1's order of 7 must not count for this user.
            Client.Sql("insert into DT_OrderInfo (CompanyId, OrderDate, TotalPrice) values (@p0, now(), 10), (@p0, now(), 5.5), (@p0, now() - interval '2 days', 100), (1, now(), 7)", companyId);
            int notice = Insert("insert into TZ_Notice (CompayId, Title) values (@p0, 'n') returning Id", companyId);
            // The user receives the notice twice, once unread and once read, and also has one
            // unread open message. Only the unread ones are counted below.
            Client.Sql("insert into TZ_NoticeRece (NoticeId, ReceType, ReceId, IsRead) values (@p0, 1, @p1, 0), (@p0, 1, @p1, 1); insert into JC_OpenMess (UserId, UserType, Content, IsRead) values (@p1, 'p', 'm', 0)", notice, userId);

            // With st null and MRate 2, OrderNum counts today's two orders. AddPrice is their
            // total times the rate: (10 + 5.5) × 2 = 31. The two-day-old order and company 1's
            // order are left out.
            JToken day = user.Call(B + "GetDefaultData", new { st = (DateTime?)null, MRate = 2 });
            Assert.Equal(2, (int)day["OrderNum"]);
            Assert.Equal(31m, (decimal)day["AddPrice"]);
            JToken unread = user.Call(B + "GetDefaultUnRead");
            Assert.Equal(1, (int)unread["NoticeNum"]);
            Assert.Equal(1, (int)unread["MessNum"]);
            JToken use = user.Call(B + "GetCompanyUseModel", new { CompanyId = companyId });
            // Use figures: one user, no shops, and all three of the company's orders, including
            // the two-day-old one.
            Assert.Equal(new[] { 1, 0, 3 }, new[] { (int)use["UserNum"], (int)use["ShopNum"], (int)use["OrderNum"] });
        }

        [Fact]
        public void ExpressCountryNoticeAndInnerPostLists()
        {
            Client admin = Client.LogIn();
            string post = Client.Unique("post");
            // Each list gets a row for company 1 and one for company 99999, and the assertions
            // expect only company 1's rows.
            Client.Sql("insert into JC_ExpressPost (CompanyId, ExpressID, Name) values (1, 7, @p0), (99999, 7, @p0 || 'x')", post);
            Client.Sql("insert into JC_Country (CompanyId, Code, Name) values (1, 'ZZ', '某国'), (99999, 'ZY', 'other')");
            string title = Client.Unique("notice");
            Client.Sql("insert into TZ_Notice (CompayId, Title, InDate) values (1, @p0, now()), (99999, @p0, now())", title);

            // StartsWith would also match company 99999's name, post followed by x. Single
            // therefore shows that row is not listed for express 7.
            Assert.Single(admin.Call(B + "GetExpressPostList", new { LogisticsId = 7 }), p => ((string)p["Name"]).StartsWith(post));
            Assert.DoesNotContain(admin.Call(B + "GetExpressPostList", new { LogisticsId = 8 }), p => (string)p["Name"] == post);
            JToken countries = admin.Call(B + "GetCountryList");
            // US is expected without being seeded here, beside company 1's ZZ; company 99999's ZY
            // must not appear.
            Assert.Contains(countries, c => (string)c["Code"] == "US");
            Assert.Contains(countries, c => (string)c["Code"] == "ZZ");
            Assert.DoesNotContain(countries, c => (string)c["Code"] == "ZY");
            Assert.Single(admin.Call(B + "GetNoticeList"), n => (string)n["Title"] == title);
            // SF is expected in the inner post list, though this test does not seed it.
            Assert.Contains(admin.Call(B + "GetInnerPostList"), p => (string)p["Code"] == "SF");
        }

        [Fact]
        public void MessageTemplates()
        {
            Client admin = Client.LogIn();
            string title = Client.Unique("tpl");
            admin.Call(B + "SaveLY_Templete", new { model = new { Title = title, Content = "Thanks" } });
            // The template's Id is found through its unique title, then used to read and delete
            // it.
            int id = (int)admin.Call(B + "GetTempleteList").Single(t => (string)t["Title"] == title)["Id"];
            Assert.Equal("Thanks", (string)admin.Call(B + "GetLY_Templete", new { Id = id })["Content"]);
            admin.Call(B + "DeleteLY_Templete", new { Id = id });
            // After deletion, reading that Id answers JSON null.
            Assert.Equal(JTokenType.Null, admin.Call(B + "GetLY_Templete", new { Id = id }).Type);
        }

        [Fact]
        public void BuyerMessagesAreSavedAndSent()
        {
            Client admin = Client.LogIn();
            // The same call is made first with a null list, before any rows exist.
            admin.Call(B + "SaveLY_Content", new { list = (object)null });
            // The shop needs a non-empty AccessToken, without which AlibabaApi's reply methods set
            // an error.
            int shop = Insert("insert into JC_Shop (CompanyId, ShopName, AccessToken) values (1, 's', 't') returning ShopId");
            // The order number is used bare in DT_Leaveword and in the log text, and with "H" in
            // front as the reply's OrderCode.
            string order = Client.Unique("");
            Client.Sql("insert into DT_Leaveword (orderId, wordContent) values (@p0, 'where?')", order);
            // Maps the face code /:001 to face/1.gif, for the second save below.
            Client.Sql("insert into JC_AliFaceImg (Code, ImgUrl) values ('/:001', 'face/1.gif')");

            admin.Call(B + "SaveLY_Content", new { list = new[] { new { ShopId = shop, OrderCode = "H" + order, CustomId = "buyer", BackContent = "sent" } } });
            Assert.Equal(1L, Client.Sql("select count(*) from LY_Content where OrderCode=@p0 and BackContent='sent'", "H" + order));
            // The log row's text is the bare order number followed by 留言.
            Assert.Equal(1L, Client.Sql("select count(*) from JC_Log where LogType='回复留言' and LogContext=@p0", order + "留言"));

            admin.Call(B + "SaveLY_Content2", new { list = new[] { new { ShopId = shop, OrderCode = "H" + order, CustomId = "buyer", BackContent = "ok <img src='../face/1.gif'/>!" } } });
            // SaveLY_Content2 is expected to turn the img tag for ../face/1.gif back into its
            // code. So "ok <img src='../face/1.gif'/>!" is stored as "ok /:001!".
            Assert.Equal("ok /:001!", (string)Client.Sql("select BackContent from LY_Content where OrderCode=@p0 and BackContent like 'ok%'", "H" + order));
            // The buyer's message row must then have BackState 1.
            Assert.Equal(1, Client.Sql("select BackState from DT_Leaveword where orderId=@p0", order));
        }

        [Fact]
        public void OnlineShippingTemplates()
        {
            Client admin = Client.LogIn();
            string name = Client.Unique("temp");
            // The template is saved from the md model, and its Id is then found by the unique
            // TempName.
            admin.Call(B + "SaveOnlineTemp", new { md = new { TempName = name, city = "深圳", DeclareAmount = 5 } });
            int id = (int)admin.Call(B + "GetOnlineTempList").Single(t => (string)t["TempName"] == name)["Id"];
            Assert.Equal("深圳", (string)admin.Call(B + "GetOnlineTempModel", new { Id = id })["city"]);
            admin.Call(B + "DeleteOnlineTemp", new { Id = id });
            // After deletion, no listed template has that Id.
            Assert.DoesNotContain(admin.Call(B + "GetOnlineTempList"), t => (int)t["Id"] == id);
        }
    }
}
