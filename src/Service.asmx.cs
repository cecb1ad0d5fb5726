/*
 * Exposes session-bound web methods, callable from script, that read and save a company's base
 * data: approval step settings, shop lists, dashboard figures, message templates, online
 * templates, express and country lists, and replies to order messages. Every method except
 * HelloWorld calls Pages.Login(Session) first and only then reads CompanyId or UserId from the
 * session. A new BaseService is created for each call and does the data work, so the class keeps
 * no state between calls. The two reply methods also send each reply to the shop's remote account
 * through AlibabaApi and write a log entry.
 */
using System.Web;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Data;
using TradeData;
using System.Web.Services;
using NetLibrary.OnlineTrade;
using System;
using TradeModel;
using NetLibrary.Data;
using Newtonsoft.Json;

namespace TradeManage
{
    /// <summary>
    /// Service 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class BaseData : System.Web.Services.WebService
    {
        [WebMethod]
        public string HelloWorld()
        {
            // Unlike the other methods, this one does no login step and reads nothing from the
            // session.
            return "Hello World";
        }

        [WebMethod(EnableSession = true)]
        public int SaveCheckConfig(List<SP_CheckConfig> list, string CheckType)
        {
            Pages.Login(Session);

            BaseService bs = new BaseService();
            // Convert.ToInt32 turns a missing session value into 0, so a session without CompanyId
            // works against company 0.
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            // Existing settings for this CheckType are deleted before the new list is written, so
            // the call replaces the whole set, and an empty list leaves the type with no settings.
            bs.DeleteCheckConfig(CheckType, companyId);

            for (int i = 0; i < list.Count; i++)
            {
                list[i].CompanyId = companyId;
                // Leading and trailing commas are dropped from the id list, so ",12,7," becomes
                // "12,7" while the inner commas stay.
                list[i].CheckUserId = list[i].CheckUserId.Trim(',');
                bs.SaveCheckConfig(list[i]);
            }
            // The result is always 0 once the loop finishes.
            return 0;
        }

        [WebMethod(EnableSession = true)]
        public List<JC_UserInfo> GetCheckConfig(int StepNo, string CheckType)
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            // Looks up the setting for one step of one check type; when no setting is found, or
            // the setting has no CheckUserId, the method returns null instead of an empty list.
            SP_CheckConfig m = bs.GetCheckConfig(companyId, CheckType, StepNo);
            if (m != null)
            {
                if (m.CheckUserId != null)
                {
                    JC_UserInfoService us = new JC_UserInfoService();
                    RefParameterCollection findParams = new RefParameterCollection();
                    // The trimmed comma list feeds an "in" filter on UserId, so ",12,7," selects
                    // users 12 and 7.
                    findParams.Add("UserId", "in", m.CheckUserId.Trim(','), DbType.String);
                    var users = us.GetUserInfoList(findParams);
                    return users;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        [WebMethod(EnableSession = true)]
        public List<JC_Shop> GetShopList(int PlatType)
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            // Shops are filtered by the session company and PlatType; GetDeptShopList below also
            // filters by DeptId, and GetAllShopList drops PlatType.
            List<JC_Shop> list = bs.GetShopList(companyId, PlatType);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<JC_Shop> GetDeptShopList(int PlatType, int DeptId)
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            List<JC_Shop> list = bs.GetDeptShopList(companyId, PlatType, DeptId);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<JC_Shop> GetAllShopList()
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            List<JC_Shop> list = bs.GetAllShopList(companyId);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<JC_Resource> GetResourceList(string Ids)
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            // Ids is passed to the service as given, without the session's company.
            List<JC_Resource> list = bs.GetResourceList(Ids);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public DT_DefaultData GetDefaultData(DateTime? st, decimal MRate)
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            // AddPrice is derived only when a model comes back: a TotalPrice of 200 with an MRate
            // of 0.05 gives 10. A null model is returned as is.
            DT_DefaultData model = bs.GetDefaultData(companyId, st);
            if (model != null)
            {
                model.AddPrice = model.TotalPrice * MRate;
            }
            return model;
        }

        [WebMethod(EnableSession = true)]
        public DefaultReadNum GetDefaultUnRead()
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            // This method also reads UserId, so the unread counts are per user within the company.
            int userId = Convert.ToInt32(Session["UserId"]);
            BaseService bs = new BaseService();
            DefaultReadNum m = bs.GetDefaultUnRead(companyId, userId);
            return m;
        }


        [WebMethod(EnableSession = true)]
        public List<JC_ExpressDetail> GetExpressPostList(int LogisticsId)
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            // Express details are scoped to the session company and the given LogisticsId.
            List<JC_ExpressDetail> list = bs.GetExpressPostList(companyId, LogisticsId);
            return list;
        }
        
        [WebMethod(EnableSession = true)]
        public List<JC_Country> GetCountryList()
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            return bs.GetCountryList(companyId);
        }

        [WebMethod(EnableSession = true)]
        public List<TZ_Notice> GetNoticeList()
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            List<TZ_Notice> list = bs.GetNoticeList(companyId);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<LY_Templete> GetTempleteList()
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            return bs.GetLY_TempleteList(companyId);
        }

        [WebMethod(EnableSession = true)]
        public void SaveLY_Content(List<LY_Content> list)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            int userId = Convert.ToInt32(Session["UserId"]);
            // A null list ends the call with nothing saved or sent.
            if (list == null)
                return;
            foreach (var m in list)
            {
                m.InUserId = userId;
                // Each entry is stamped with the session user and the current server time before
                // it is saved.
                m.InDate = DateTime.Now;
                bs.SaveLY_Content(m);

                // 保存到阿里巴巴
                AlibabaApi api = new AlibabaApi();
                // The shop's keys and tokens, including their save and update times, are copied
                // onto a fresh client for every entry.
                JC_Shop shop = JC_ShopService.GetModel((int)m.ShopId);
                api.Appkey = shop.Appkey;
                api.DeveKey = shop.DeveKey;
                api.RefreshToken = shop.RefreshToken;
                api.AccessToken = shop.AccessToken;
                api.GroupName = shop.ShopName;
                
                api.RefreshTokenSaveTime = shop.RefreshTokenSaveTime;
                api.AccessTokenUpdateTime = shop.AccessTokenUpdateTime;
                string rtnErr = "";

                // A leading "H" is removed before the remote calls, so "H1024" is sent as "1024";
                // the local save above has already run with the unstripped code.
                if (m.OrderCode.StartsWith("H"))
                    m.OrderCode = m.OrderCode.Substring(1);
                // Errors reported through rtnErr do not change the flow, so the read-state refresh
                // and the log entry run regardless.
                api.BackLeaveWord(m.OrderCode, m.CustomId, m.BackContent, "order_msg", ref rtnErr);

                // 刷新订单留言的阅读状态
                api.GetMsgData(m.OrderCode, ref rtnErr);
                // One log entry is written per reply, using the order code after the prefix is
                // stripped.
                Pages.SaveLog(userId, "回复留言", m.OrderCode.ToString()+"留言", 0);
            }
        }

        [WebMethod(EnableSession = true)]
        public void SaveLY_Content2(List<LY_Content> list)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            int userId = Convert.ToInt32(Session["UserId"]);
            if (list == null)
                return;
            // The face image list is read once per call and reused for every entry.
            var faceList = bs.GetAliFaceImgList();
            foreach (var m in list)
            {
                m.InUserId = userId;
                m.InDate = DateTime.Now;

                // Each pass replaces the first <img ... /> tag with the Code of the first face
                // entry whose ImgUrl occurs in that tag, or with nothing if no entry matches; the
                // loop ends once no "<img" is left. For example, "ok<img src='u1'/>!" with a face
                // entry of ImgUrl "u1" and Code "[c]" becomes "ok[c]!".
                while (m.BackContent.Contains("<img"))
                {
                    int x = m.BackContent.IndexOf("<img");
                    int y = m.BackContent.IndexOf("/>", x);
                    // imgHtml runs from "<img" up to but not including "/>"; the cut below skips
                    // two more characters so that "/>" is dropped as well.
                    string imgHtml = m.BackContent.Substring(x, y - x);
                    string code = "";
                    if (faceList != null)
                    {
                        foreach (var f in faceList)
                        {
                            if (imgHtml.Contains(f.ImgUrl))
                            {
                                code = f.Code;
                                break;
                            }
                        }
                    }

                    m.BackContent = m.BackContent.Substring(0, x) +
                        code + m.BackContent.Substring(y + 2);
                }


                // Saving happens after the tags are turned into codes, so the stored text matches
                // what is sent.
                bs.SaveLY_Content(m);

                // 保存到阿里巴巴
                AlibabaApi api = new AlibabaApi();
                JC_Shop shop = JC_ShopService.GetModel((int)m.ShopId);
                api.Appkey = shop.Appkey;
                api.DeveKey = shop.DeveKey;
                api.RefreshToken = shop.RefreshToken;
                api.AccessToken = shop.AccessToken;
                api.GroupName = shop.ShopName;

                api.RefreshTokenSaveTime = shop.RefreshTokenSaveTime;
                api.AccessTokenUpdateTime = shop.AccessTokenUpdateTime;
                string rtnErr = "";

                if (m.OrderCode.StartsWith("H"))
                    m.OrderCode = m.OrderCode.Substring(1);
                var odr = new DD_OrderData();
                // The order's reply state is updated with the stripped code before the reply is
                // sent.
                odr.UpdateLeavewordBackState(m.OrderCode);
                api.BackLeaveWord(m.OrderCode, m.CustomId, m.BackContent, "order_msg", ref rtnErr);

                // 刷新订单留言的阅读状态
                api.GetMsgData(m.OrderCode, ref rtnErr);
                Pages.SaveLog(userId, "回复留言", m.OrderCode.ToString() + "留言", 0);
            }
        }


        /// <summary>
        /// 删除产品短语
        /// </summary>
        /// <param name="Id"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteLY_Templete(int Id)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            bs.DeleteTemplete(Id);
        }

        [WebMethod(EnableSession = true)]
        public void SaveLY_Templete(LY_Templete model)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            // CompanyId is overwritten from the session, so a value sent by the client is ignored.
            model.CompanyId = companyId;
            bs.SaveLY_Templete(model);
        }

        [WebMethod(EnableSession = true)]
        public LY_Templete GetLY_Templete(int Id)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            return bs.GetTempleteModel(Id);
        }


        /// <summary>
        /// 获取公司使用情况
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JC_CompanyUse GetCompanyUseModel(int CompanyId)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            // The company is taken from the CompanyId argument, not from the session.
            return bs.GetCompanyUseModel(CompanyId);
        }

        [WebMethod(EnableSession = true)]
        public void SaveOnlineTemp(JC_OnlineTemp md)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            // As in SaveLY_Templete, the session company replaces any CompanyId the client sent.
            md.CompanyId = companyId;
            bs.SaveOnlineTemp(md);
        }

        [WebMethod(EnableSession = true)]
        public List<JC_OnlineTemp> GetOnlineTempList()
        {
            Pages.Login(Session);
            int companyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            return bs.GetOnlineTempList(companyId);
        }

        [WebMethod(EnableSession = true)]
        public JC_OnlineTemp GetOnlineTempModel(int Id)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            return bs.GetOnlineTempModel(Id);
        }

        [WebMethod(EnableSession = true)]
        public void DeleteOnlineTemp(int Id)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            bs.DeleteOnlineTemp(Id);
        }

        [WebMethod(EnableSession = true)]
        public List<JC_InnerExpress> GetInnerPostList()
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            // The list is read without any company or user filter.
            return bs.GetInnerPostList();
        }
    }
}
