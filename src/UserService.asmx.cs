/*
 * Exposes script-callable web methods for login and logout, password recovery and change,
 * registration, menus and lookup lists, message prompts, test-data import and deletion, and
 * fetching trade API tokens. Login writes the user's identity into the ASP.NET session, both as
 * separate keys and as one UserModel. Most other methods first pass the session to Pages.Login,
 * and many then read UserId or CompanyId back, so Login must have run in the session for those
 * values to be set. Data work is handed to BaseService and JC_CompanyService, and login and
 * password-mail attempts are recorded through Pages.SaveLog.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using TradeModel;
using TradeData;
using NetLibrary;
using NetLibrary.Log;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace TradeManage
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
     [System.Web.Script.Services.ScriptService]
    public class UserService : System.Web.Services.WebService
    {
       
        /// <summary>
        ///登陆接口
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="PassWord"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool Login(string UserName, string PassWord)
        {
            // Takes the first value of the REMOTE_ADDR server variable as the client address; it
            // goes to BaseService.Login and into both log messages.
            string IP = HttpContext.Current.Request.ServerVariables.GetValues("REMOTE_ADDR")[0];
            JC_UserInfo model = BaseService.Login(UserName, PassWord, IP);
            // A null result means the credentials were not accepted: the attempt is logged under
            // user ID 0 with the name, time and address, and false is returned before the session
            // is touched.
            if (model == null)
            {
                string Mess = "登陆用户名：" + UserName + "登陆时间：" +
                    DateTime.Now.ToString() + "登陆ip：" + IP;
                Pages.SaveLog(0, "登陆日志", Mess, 0);
                return false;
            }
            UserModel userModel = new UserModel();
            // CompanyId is tested for null before use and only a positive value is copied, so a
            // null or non-positive company leaves UserModel.CompanyID at whatever UserModel starts
            // it with.
            if (model.CompanyId != null && model.CompanyId > 0)
            {
                userModel.CompanyID = (int)model.CompanyId;
            }
            userModel.Name = model.Name;
            userModel.UserID = (int)model.UserId;
            userModel.UserType = model.UserType;
            userModel.UserName = UserName;
            userModel.PassWord = PassWord;
            userModel.CompanyName = model.CompanyName;
            // These separate keys are what the other methods read back through Convert.ToInt32,
            // such as Session["UserId"] and Session["CompanyId"]; Login_UserModel holds the whole
            // model for Pages.Login2.
            Session["CompanyId"] = userModel.CompanyID;
            Session["Name"] = userModel.Name;
            Session["UserId"] = userModel.UserID;
            Session["UserName"] = userModel.UserName;
            Session["UserType"] = userModel.UserType;
            Session["CompanyName"] = userModel.CompanyName;
            Session["Login_UserModel"] = userModel; //记住用户登录状态
            string MemIp = "登陆用户名：" + UserName + "姓名：" + userModel.Name + "登陆时间：" +
                    DateTime.Now.ToString() + "登陆ip：" + IP;
            // A successful login is logged under the user's own ID, with the display name added to
            // the message.
            Pages.SaveLog(userModel.UserID, "登陆日志", MemIp, 0);
            return true;
        }
        /// <summary>
        /// 通过邮箱找回密码
        /// </summary>
        /// <param name="Email"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string GetUserPwd(string Email)
        {
           // Needs no prior login; a null lookup result gets a fixed reply asking the caller to
           // check the address or contact the software provider, and no mail is sent.
           BaseService Service = new BaseService();
           JC_UserInfo model= Service.GetUserPwd(Email);
           if (model == null)
           {
               return "邮箱不正确，如果忘记邮箱地址请与软件服务商联系";
           }
           // The mail body carries the user name and password taken from the looked-up account.
           string Content = "您好，您在蜜糖erp的登陆用户名为："+ model.UserName+"密码："+model.Password+";请您尽快登陆平台修改密码，并妥善保管，谢谢！";
            // SendMail returns either its success text or an exception message, so Mess is logged
            // under user ID 0 and returned to the caller whatever the outcome.
            string Mess=SendMail("蜜糖erp账号获取", Content,Email);
            string ss = "获取邮箱：" + Email + "获取时间：" +
                    DateTime.Now.ToString() + Mess;
            Pages.SaveLog(0, "获取密码", ss, 0);
           return Mess;
        }
        /// <summary>
        /// 获取本机ip地址
        /// </summary>
        /// <returns></returns>
        public string GetIp()
        {
            // Not a web method. Joins every address of the local host, each followed by a
            // semicolon, so two addresses give "a;b;"; no addresses give an empty string, and any
            // exception is caught and also yields an empty string.
            try
            {
                string IP = "";
                string hostname = System.Net.Dns.GetHostName();
                System.Net.IPAddress[] addressList = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList;
                //获取本机所有的ip地址
                for (int i = 0; i < addressList.Length; i++)
                {
                    IP = IP + addressList[i].ToString() + ";";

                   
                }
                return IP;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 退出  重置sesstion
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void LoginOut()
        {
            // The user is read from the session before any keys are removed, because ExitLogin
            // needs that user's ID.
            UserModel user = Pages.Login2(Session);
            BaseService.ExitLogin(user.UserID);
            Session.Remove("CompanyId");
            Session.Remove("Name");
            Session.Remove("UserId");
            Session.Remove("UserName");
            Session.Remove("UserType");
            Session.Remove("Login_UserModel");
        }
        /// <summary>
        /// 读取菜单
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_MenuList> GetListMenu()
        {
            // Pages.Login gets the session before any key is read; a missing key converts to 0,
            // since Convert.ToInt32 returns 0 for null.
            Pages.Login(Session);
            int UserId = Convert.ToInt32(Session["UserId"]);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The menu list depends on both the session user and the session company.
            List<JC_MenuList> result = BaseService.GetListMenu(UserId, CompanyId);
            return result;
        }
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int UpdatePassWord(string UserName, string OldPassword, string NewPassWord)
        {
            Pages.Login(Session);
            int UserId = Convert.ToInt32(Session["UserId"]);
            // The user name comes from the caller while the user ID comes from the session;
            // BaseService's integer result is returned unchanged.
            return BaseService.UpdatePassWord(UserName, UserId, OldPassword, NewPassWord);
        }
        /// <summary>
        /// 添加账户
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int AddUser(string UserName, string Password, int CompanyId)
        {
            Pages.Login(Session);
            // The company ID here comes from the caller, not from the session.
            return BaseService.AddUser(UserName, Password, CompanyId);
        }
        [WebMethod(EnableSession = true)]
        public int IsShopAdd()
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService service = new BaseService();
            return service.IsShopAdd(CompanyId);
        }
        /// <summary>
        /// 读取基础信息代码
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<BaseModel> GetListBaseCode(int CompanyID, string KeyName)
        {
            Pages.Login(Session);
            // A CompanyID of 0 means the caller's own company: 0 is replaced by the session's
            // CompanyId, while any other value, say 5, is passed on as given.
            if (CompanyID == 0)
            {
                CompanyID = Convert.ToInt32(Session["CompanyId"]);
            }
            return BaseService.GetListBaseCode(CompanyID, KeyName);
        }
        [WebMethod(EnableSession = true)]
        public List<JC_BaseCodeDetail> GetPlatBaseCode(int CompanyID, string KeyName)
        {
            Pages.Login(Session);
            // Same rule as GetListBaseCode: 0 selects the session company.
            if (CompanyID == 0)
            {
                CompanyID = Convert.ToInt32(Session["CompanyId"]);
            }
            return BaseService.GetPlatBaseCode(CompanyID, KeyName);
        }
        /// <summary>
        /// 读取子公司
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<BaseModel> GetListCompany()
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            return BaseService.GetListCompany(CompanyId);
        }
        /// <summary>
        /// 读取部门列表
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<BaseModel> GetListDept(int CompanyID)
        {
            Pages.Login(Session);
            // Same rule: 0 selects the session company, other values pass through.
            if (CompanyID == 0)
            {
                CompanyID = Convert.ToInt32(Session["CompanyId"]);
            }
            return BaseService.GetListDept(CompanyID);
        }
        /// <summary>
        /// 获取只有人员的部门
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_UserInfoNew> GetListWork(int DeptId)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService work=new BaseService();
            // The company comes from the session and the department from the caller.
            return work.GetUserWork(CompanyId, DeptId);
        }
        /// <summary>
        /// 获取公司部门
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_DepartMent> GetMyListDept()
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            // Both company and user come from the session, so the result depends only on who is
            // logged in.
            return BaseService.GetMyListDept(CompanyId,UserId);
        }
        /// <summary>
        /// 读取用户
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<BaseModel> GetListUser(int CompanyID, int DeptID)
        {
            Pages.Login(Session);
            // Unlike GetListUserInfo, a CompanyID of 0 is passed on here unchanged.
            return BaseService.GetListUser(CompanyID, DeptID);
        }
        /// <summary>
        /// 读取用户信息
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<BaseModel> GetListUserInfo(int CompanyID, int DeptID, string Name, string Persons)
        {
            Pages.Login(Session);
            // 0 selects the session company; the name and person filters pass through as given.
            if (CompanyID == 0)
            {
                CompanyID = Convert.ToInt32(Session["CompanyId"]);
            }
            return BaseService.GetListUserInfo(CompanyID, DeptID,Name,Persons);
        }
        /// <summary>
        /// 查找消息窗口
        /// </summary>
        /// <returns></returns>
        [WebMethod(Description="读取消息提示",EnableSession = true)]
        public List<object> GetListWindowMess()
        {
            Pages.Login(Session);
            int UserID = Convert.ToInt32(Session["UserId"]);
            BaseService Service = new BaseService();
            // Passes the literal "P" with the session user ID; the first table of the returned
            // DataSet is expected to exist.
            DataSet ds = Service.UserOpenMess("P",UserID);
            List<object> resultList = new List<object>();
            string Content = "";
            // Each row becomes one object with a single text member holding Content followed
            // directly by OpenDate, with no separator; an empty table yields an empty list.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                Content = row["Content"].ToString();
                Content += row["OpenDate"].ToString();
                resultList.Add(new { text = Content });
            }
            return resultList;
        }
        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int Register(JC_FriendCode model)
        {
            BaseService Service = new BaseService();
            // Returns 0 when IsFriendCode gives 0 for the friend code, 1 when IsUserName gives a
            // positive count for the name, and 2 after creation; both checks run before any write,
            // so results 0 and 1 leave nothing behind.
            if (Service.IsFriendCode(model.FriendCode) == 0)
            {
                return 0;
            }
            if (Service.IsUserName(model.UserName) > 0)
            {
                return 1;
            }
            JC_Company model2 = new JC_Company();
            model2.CompanyName = model.CompanyName;
            // A new company starts with WeightRate 20 and State 1.
            model2.WeightRate = 20;
            model2.State = 1;
            // Names shorter than 10 characters are kept whole and longer ones cut to their first
            // 9, so a 9-character name stays as is while a 10-character name loses its last
            // character.
            model2.SimpleName = model.CompanyName.Length >= 10 ? model.CompanyName.Substring(0, 9) : model.CompanyName;
            model2.Email = model.Email;
            model2.Phone = model.Phone;
            // CompanyID 0 goes to JC_CompanyService.Save, and the ID it returns feeds the starting
            // data and the new user; that user's ID then marks the friend code, so each step needs
            // the key made by the one before.
            model2.CompanyID = 0;
            int CompanyId = JC_CompanyService.Save(model2);
            Service.SaveStartData(CompanyId);
            int UserId = Service.RegisterAddUser(model.UserName, model.PassWord, CompanyId);
            Service.UpdateFriendCode(model.FriendCode, UserId);
            return 2;
        }
        /// <summary>
        /// 通过邮箱将用户帐号密码发送到用户邮箱
        /// </summary>
        /// <returns></returns>
        public string SendMail(string Title,string Content,string Email)
        {
            // Not a web method. Sends a UTF-8 body from a fixed sender through a fixed SMTP host
            // and credentials; any exception, from a malformed recipient to a failed send, is
            // caught and its message returned instead of the success text, so callers tell
            // outcomes apart only by the string.
            try
            {
                System.Net.Mail.MailMessage mailobj = new System.Net.Mail.MailMessage();
                mailobj.From = new System.Net.Mail.MailAddress("erp-mailer@mail.example");
                mailobj.To.Add(Email);
                mailobj.Subject = Title;
                mailobj.BodyEncoding = System.Text.Encoding.UTF8;
                mailobj.Body = Content;
                System.Net.Mail.SmtpClient smtpObj = new System.Net.Mail.SmtpClient();
                smtpObj.Host = "smtp.163.com";
                smtpObj.UseDefaultCredentials = true;
                smtpObj.Credentials = new System.Net.NetworkCredential("erp-mailer@mail.example", "YOUR_SMTP_PASSWORD");
                smtpObj.Send(mailobj);
                return "已发送至邮箱，请注意查收";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        #region "客户数据迁移和数据删除"

        /// <summary>
        /// 数据迁移
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public void TestDataImport(int OldCompanyId)
        {
            Pages.Login(Session);
            BaseService Service = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The source company comes from the caller and the target is the session company, so
            // data moves into the logged-in user's company.
            Service.TestDataImport(OldCompanyId, CompanyId);
        }
        /// <summary>
        /// 验证管理员
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int IsManage(string UserName,string Password)
        {
            Pages.Login(Session);
            BaseService Service = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The given admin name and password are checked within the session company, and the
            // integer result is returned unchanged.
            return Service.IsManage(UserName, Password, CompanyId);
        }
        /// <summary>
        /// 数据删除
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public void DeleteDataImport(int IsShop, int IsSort, int IsGoods, int IsChase, int IsOrder)
        {
            Pages.Login(Session);
            BaseService Service = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The five integer flags are passed straight to DeleteTestData with the session
            // company; this method does not interpret them.
            Service.DeleteTestData(CompanyId, IsShop, IsSort, IsGoods, IsChase, IsOrder);
        }
        #endregion
        /// <summary>
        /// 获取授权令牌
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JC_Shop SaveCode(string Appkey,string DeveKey,string Code)
        {
            Pages.Login(Session);
            NetLibrary.OnlineTrade.AlibabaApi api = new NetLibrary.OnlineTrade.AlibabaApi();
            // The three keys are trimmed before use; GetAllToken reports failure by writing text
            // into Mess, and any non-empty text makes this method return null.
            api.Appkey = Appkey.Trim(); api.DeveKey = DeveKey.Trim(); api.Code = Code.Trim();
            string Mess = "";
            api.GetAllToken(ref Mess);
            if (!string.IsNullOrEmpty(Mess))
            {
                return null;
            }
            else
            {
                // Only the two tokens and their times are set on the returned JC_Shop; this method
                // does not store it.
                return new JC_Shop
                {
                    RefreshToken = api.RefreshToken,
                    AccessToken = api.AccessToken,
                    RefreshTokenSaveTime = api.RefreshTokenSaveTime,
                    AccessTokenUpdateTime = api.AccessTokenUpdateTime
                };
            }
        }
    }
}
