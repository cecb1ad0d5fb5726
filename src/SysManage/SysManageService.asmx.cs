using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Web.Services;
using TradeData;
using TradeModel;
using NetLibrary;
using NetLibrary.Data;

namespace TradeManage.SysManage
{
    /// <summary>
    /// SysManageService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class SysManageService : System.Web.Services.WebService
    {
        #region 公司代码

        /// <summary>
        /// 保存公司
        /// </summary>
        /// <param name="Model"></param>
        /// <returns>返回新增公司ID</returns>
        [WebMethod(EnableSession = true)]
        public int Save_JC_Company(JC_Company Model)
        {
            // The session check is the first step here and in every other method of this class
            // that calls it, so nothing is read or written ahead of it.
            Pages.Login(Session);
            // The id returned by Save is what this method hands back, and it is also the id used
            // to seed start data below.
            int CompanyID = JC_CompanyService.Save(Model);
            // A null or non-positive CompanyID on the posted model marks a company that had no id
            // when it was sent, so only then does the returned id go to SaveStartData; editing
            // company 5, for example, sends CompanyID 5 and skips the seeding.
            if (Model.CompanyID == null || Model.CompanyID <= 0)
            {
                // SaveStartData is called on a BaseService instance, while other BaseService
                // members used in this class, such as SyncLock and OrderAdd, are called
                // statically.
                BaseService DataService = new BaseService();
                DataService.SaveStartData(CompanyID);
            }
            return CompanyID;
        }

        /// <summary>
        /// 删除公司
        /// </summary>
        /// <param name="CompanyID">公司流水号</param>
        [WebMethod(EnableSession = true)]
        public void Delete_JC_Company(int CompanyID)
        {
            Pages.Login(Session);
            // Only the id is passed; no session company is applied to the delete, so the id alone
            // decides which company is removed.
            JC_CompanyService.Delete(CompanyID);
        }

        /// <summary>
        /// 更新公司状态
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="State"></param>
        [WebMethod(EnableSession = true)]
        public void Update_JC_Company(int CompanyID, int State)
        {
            Pages.Login(Session);
            // The State value goes to UpdateCompany exactly as the caller sent it; no range is
            // checked here.
            JC_CompanyService.UpdateCompany(CompanyID, State);
        }

        /// <summary>
        /// 返回当前登录公司信息
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JC_Company Get_JC_CompanyModel()
        {
            Pages.Login(Session);
            // Convert.ToInt32 turns a missing CompanyId session entry (null) into 0, so without a
            // stored value GetModel is asked for company 0.
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            return JC_CompanyService.GetModel(CompanyID);
        }

        /// <summary>
        /// 分页获取公司列表
        /// </summary>
        /// <param name="Shen">省</param>
        /// <param name="Shi">市</param>
        /// <param name="Qu">区</param>
        /// <param name="CompanyName">公司名称</param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_Company>> Select_JC_CompanyPageList(string Shen, string Shi, string Qu, string CompanyName
            , int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            // JsonModel carries the page of rows in DataSource and the count in RowCount, the pair
            // the paged grids on the pages read.
            JsonModel<List<JC_Company>> JMList = new JsonModel<List<JC_Company>>();
            int RowCount = 0;
            // An empty OrderBy leaves the row order to the service.
            string OrderBy = "";
            // Each Add contributes one condition, and only non-empty arguments add one; with Shen
            // set to "X" and the rest empty the query has the single condition a.Shen = X, and
            // with every argument empty all companies are listed.
            RefParameterCollection refParameters = new RefParameterCollection();
            if (!string.IsNullOrEmpty(Shen)) refParameters.Add("a.Shen", "=", Shen, System.Data.DbType.String);
            if (!string.IsNullOrEmpty(Shi)) refParameters.Add("a.Shi", "=", Shi, System.Data.DbType.String);
            if (!string.IsNullOrEmpty(Qu)) refParameters.Add("a.Qu", "=", Qu, System.Data.DbType.String);
            // CompanyName is matched with like while the three area fields use exact equality.
            if (!string.IsNullOrEmpty(CompanyName)) refParameters.Add("CompanyName", "like", CompanyName, System.Data.DbType.String);

            // The service fills RowCount through the out parameter, and it is copied into JMList
            // right after the rows are assigned.
            JMList.DataSource = JC_CompanyService.GetListJC_Company(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        /// <summary>
        /// 判断公司名称是否存在
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="CompanyName"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool CheckCompanyName(int CompanyID, string CompanyName)
        {
            Pages.Login(Session);
            // The company's own id travels with the name to the service, which alone produces the
            // true or false result.
            return JC_CompanyService.CheckCompanyName(CompanyID, CompanyName);
        }

        /// <summary>
        /// 判断公司简称是否存在
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="SimpleName"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool CheckSimpleName(int CompanyID, string SimpleName)
        {
            Pages.Login(Session);
            // Same pattern as CheckCompanyName, but for the short name.
            return JC_CompanyService.CheckSimpleName(CompanyID, SimpleName);
        }

        /// <summary>
        /// 判断公司代码是否存在
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="CompanyCode"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool CheckCompanyCode(int CompanyID, string CompanyCode)
        {
            Pages.Login(Session);
            // Same pattern again, for the company code.
            return JC_CompanyService.CheckCompanyCode(CompanyID, CompanyCode);
        }

        #endregion

        #region 公共字典

        /// <summary>
        /// 获取公共字典数据
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<JC_BaseCode> GetJC_BaseCode(int CompanyID, string ModuleName)
        {
            // The company id here is the caller's argument rather than the session value, and no
            // Pages.Login call comes first.
            return JC_BaseCodeService.GetJC_BaseCode(CompanyID, ModuleName);
        }

        /// <summary>
        /// 获取公共字典明细
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_BaseCodeDetail> GetJC_BaseCodeDetail(int CompanyID, string KeyName)
        {
            // Like GetJC_BaseCode, this takes the company from the argument and reads details by
            // KeyName.
            return JC_BaseCodeService.GetJC_BaseCodeDetail(CompanyID, KeyName);
        }

        /// <summary>
        /// 获取公共字典明细
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_BaseCodeDetail> GetJC_BaseCodePTLX(int CompanyID, string KeyName)
        {
            // Same arguments as GetJC_BaseCodeDetail but read through the service's
            // GetJC_BaseCodePTLX method.
            return JC_BaseCodeService.GetJC_BaseCodePTLX(CompanyID, KeyName);
        }

        /// <summary>
        /// 删除公共字典详情
        /// </summary>
        /// <param name="Code"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteCodeDetail(int Code)
        {
            // The detail row is removed by its Code alone, with no company or session value
            // involved.
            JC_BaseCodeService.DeleteCodeDetail(Code);
        }

        /// <summary>
        /// 保存公共字典明细
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="KeyName"></param>
        /// <param name="ListModel"></param>
        [WebMethod(EnableSession = true)]
        public void Save_JC_BaseCodeDetail(int CompanyID, string KeyName, List<JC_BaseCodeDetail> ListModel)
        {
            // The whole list is handed to JC_BaseCodeService.Save together with the
            // caller-supplied company id and key name.
            JC_BaseCodeService.Save(CompanyID, KeyName, ListModel);
        }

        /// <summary>
        /// 保存快递平台类型
        /// </summary>
        /// <param name="KeyName"></param>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void Save_JPLXBaseCode(string KeyName,List<JC_BaseCodeDetail> list)
        {
            Pages.Login(Session);
            // Unlike Save_JC_BaseCodeDetail, this method takes the company from Session, not from
            // an argument.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            JC_BaseCodeService DataService = new JC_BaseCodeService();
            // Every detail stored under KeyName for this company is deleted first, so the posted
            // list becomes the complete set; a null list leaves the key with no entries at all.
            DataService.DeleteKeyName(CompanyId, KeyName);
            if (list != null)
            {
                foreach (JC_BaseCodeDetail item in list)
                {
                    // The session company overwrites whatever CompanyId each posted item carried
                    // before it is saved one by one.
                    item.CompanyId = CompanyId;
                    DataService.SaveBaseCode(item);
                }
            }
        }

        #endregion

        #region 部门

        /// <summary>
        /// 保存部门信息
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int Save_JC_DepartMent(JC_DepartMent Model)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The session company overwrites any CompanyId in the posted model, so a department is
            // always saved under the logged-in company.
            Model.CompanyId = CompanyId;
            // The value returned by JC_DepartMentService.Save is passed straight back to the
            // caller.
            return JC_DepartMentService.Save(Model);
        }

        /// <summary>
        /// 删除部门信息
        /// </summary>
        /// <param name="DeptId"></param>
        [WebMethod(EnableSession = true)]
        public void Delete_JC_DepartMent(int DeptId)
        {
            Pages.Login(Session);
            // The department is removed by DeptId alone; no company condition is added here.
            JC_DepartMentService.Delete(DeptId);
        }

        /// <summary>
        /// 分页获取部门列表
        /// </summary>
        /// <param name="CompanyID">公司流水号</param>
        /// <param name="DeptName">部门名称</param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_DepartMent>> Select_JC_DepartMentPageList(int CompanyID, string DeptName, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            // The CompanyID argument is replaced by the session value, so whatever the caller
            // passes has no effect on the query.
            CompanyID = Convert.ToInt32(Session["CompanyId"]);
            JsonModel<List<JC_DepartMent>> JMList = new JsonModel<List<JC_DepartMent>>();
            int RowCount = 0;
            string OrderBy = "";
            RefParameterCollection refParameters = new RefParameterCollection();
            // The company condition is always present, so only departments of the session company
            // are listed; DeptName adds a like condition when not empty.
            refParameters.Add("CompanyID", "=", CompanyID, System.Data.DbType.Int32);
            if (!string.IsNullOrEmpty(DeptName)) refParameters.Add("DeptName", "like", DeptName, System.Data.DbType.String);

            JMList.DataSource = JC_DepartMentService.GetListJC_DepartMent(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        /// <summary>
        /// 判断部门名称是否存在
        /// </summary>
        /// <param name="DeptID"></param>
        /// <param name="DeptName"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool CheckDeptName(int DeptID, string DeptName)
        {
            Pages.Login(Session);
            // The department's own id is sent with the name; the service decides whether the name
            // counts as taken.
            return JC_DepartMentService.CheckDeptName(DeptID, DeptName);
        }

        /// <summary>
        /// 判断部门代码是否存在
        /// </summary>
        /// <param name="DeptID"></param>
        /// <param name="DeptCode"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool CheckDeptCode(int DeptID, string DeptCode)
        {
            Pages.Login(Session);
            // Same pattern as CheckDeptName, for the department code.
            return JC_DepartMentService.CheckDeptCode(DeptID, DeptCode);
        }

        /// <summary>
        /// 部门管理人员保存
        /// </summary>
        /// <param name="DeptID"></param>
        /// <param name="ListModel"></param>
        [WebMethod(EnableSession = true)]
        public void SaveDeptUser(int DeptID, List<BaseModel> ListModel)
        {
            Pages.Login(Session);
            // The posted BaseModel list and the department id go to SaveDeptUser unchanged.
            JC_DepartMentService.SaveDeptUser(DeptID, ListModel);
        }
        #endregion

        #region 员工管理

        /// <summary>
        /// 保存人员
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int Save_JC_UserInfo(JC_UserInfo Model)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            // The session company overwrites the posted CompanyId before the user is saved.
            Model.CompanyId = CompanyID;
            return JC_UserInfoService.Save(Model);
        }

        /// <summary>
        /// 保存人员信息
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int Save_JC_UserInfoForTM(JC_UserInfoNew Model)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            Model.CompanyId = CompanyID;
            // InDate is set to the current time on every call, including saves of an existing
            // user.
            Model.InDate = DateTime.Now;
            // The id returned here is used both for the role link below and as this method's
            // result.
            int UserId = JC_UserInfoService.SaveUserInfoForTM(Model);
            // A role link is written only when RoleId has a value above 0; for RoleId 3 and Name
            // "Wang" a JC_RoleUser with RoleId 3, RoleType 1, the returned UserId and UserName
            // "Wang" is saved, while null or 0 leaves roles untouched.
            if (Model.RoleId!=null&&Model.RoleId.Value>0)
            {
                JC_RoleUser RoleModel = new JC_RoleUser();
                RoleModel.RoleId = Model.RoleId.Value;
                // Links created by this method always carry RoleType 1.
                RoleModel.RoleType = 1;
                // The returned id is used rather than the posted one, so a brand-new user is
                // linked by the id it was just given.
                RoleModel.UserId = UserId;
                RoleModel.UserName = Model.Name;
                JC_RoleInfoService.SaveRoleUser(RoleModel);
            }

            return UserId;
        }

        /// <summary>
        /// 删除人员
        /// </summary>
        /// <param name="UserId"></param>
        [WebMethod(EnableSession = true)]
        public void Delete_JC_UserInfo(int UserId)
        {
            Pages.Login(Session);
            // The user is deleted by UserId alone, without a company condition.
            JC_UserInfoService.Delete(UserId);
        }

        /// <summary>
        /// 人员详情
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JC_UserInfo GetModel_JC_UserInfo(int UserId)
        {
            Pages.Login(Session);
            // Returns the JC_UserInfoService model for the given id as is.
            return JC_UserInfoService.GetModel(UserId);
        }

        /// <summary>
        /// 分页查询人员
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="DeptID"></param>
        /// <param name="Name"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_UserInfo>> GetListJC_UserInfo(int CompanyID, int DeptID, string Name, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            JsonModel<List<JC_UserInfo>> JMList = new JsonModel<List<JC_UserInfo>>();
            int RowCount = 0;
            string OrderBy = "";
            // The CompanyID argument is overwritten with the session value before any condition is
            // built.
            CompanyID = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection refParameters = new RefParameterCollection();
            refParameters.Add("CompanyID", "=", CompanyID, System.Data.DbType.Int32);
            // Only users whose State is greater than 0 are listed; a State of 0 or below is left
            // out.
            refParameters.Add("State", ">", 0, System.Data.DbType.Int32);
            if (!string.IsNullOrEmpty(Name))
            {
                // The opening parenthesis in the column name and the "or" and ")" arguments on the
                // next line group the two conditions, so a Name of "li" matches users whose Name
                // or whose UserName is like "li".
                refParameters.Add("(Name", "like", Name, System.Data.DbType.String);
                refParameters.Add("UserName", "like", Name, "or", ")", System.Data.DbType.String);
            }
           
            // DeptID is not a condition but a separate argument to the service, and it is passed
            // even when it is 0.
            JMList.DataSource = JC_UserInfoService.GetListJC_UserInfo(DeptID, refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        /// <summary>
        /// 分页查询人员
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="DeptID"></param>
        /// <param name="Name"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_UserInfoNew>> GetListJC_UserInfoForTM(int CompanyID, int DeptID, string Name
            , int State, int IsRoom, string HuKou, string EmployeeType
            , int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            JsonModel<List<JC_UserInfoNew>> JMList = new JsonModel<List<JC_UserInfoNew>>();
            int RowCount = 0;
            string OrderBy = "";
            // As in GetListJC_UserInfo, the session company replaces the CompanyID argument.
            CompanyID = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection refParameters = new RefParameterCollection();
            refParameters.Add("a.CompanyID", "=", CompanyID, System.Data.DbType.Int32);

            // A DeptID of 0 or below means all departments of the company.
            if (DeptID > 0)
            {
                refParameters.Add("a.DeptId", "=", DeptID, System.Data.DbType.Int32);
            }
            // State is always matched exactly, so this query has no all-states option, unlike
            // IsRoom, HuKou and EmployeeType.
            refParameters.Add("a.State", "=", State, System.Data.DbType.Int32);
            // IsRoom uses -1 as its no-filter value; any value from 0 up becomes an equality
            // condition.
            if (IsRoom >-1)
            {
                refParameters.Add("a.IsRoom", "=", IsRoom, System.Data.DbType.Int32);
            }
            // HuKou and EmployeeType use the string "-1" as their no-filter value; an empty string
            // or null is not equal to "-1" and therefore does add a condition.
            if (HuKou!="-1")
            {
                refParameters.Add("a.HuKou", "=", HuKou, System.Data.DbType.String);
            }
            if (EmployeeType!="-1")
            {
                refParameters.Add("a.EmployeeType", "=", EmployeeType, System.Data.DbType.String);
            }
            if (!string.IsNullOrEmpty(Name))
            {
                // Same grouped Name-or-UserName search as in GetListJC_UserInfo.
                refParameters.Add("(Name", "like", Name, System.Data.DbType.String);
                refParameters.Add("UserName", "like", Name, "or", ")", System.Data.DbType.String);
            }

            JMList.DataSource = JC_UserInfoService.GetListJC_UserInfoForTM(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            // The role lookup only runs when the service returned a list.
            if (JMList.DataSource!=null)
            {
                foreach (JC_UserInfoNew Model in JMList.DataSource)
                {
                    // Each user on the page costs one extra role query; UserId.Value requires
                    // every returned row to carry a UserId.
                    List<JC_RoleUser> RoleList = JC_RoleInfoService.GetUserRoleList(Model.UserId.Value);
                    if (RoleList!=null&&RoleList.Count>0)
                    {
                        // Only the first role in the returned list is copied, so a user with
                        // several roles shows just one RoleId.
                        Model.RoleId = RoleList[0].RoleId;
                    }
                }
            }
            return JMList;
        }

        /// <summary>
        /// 分页查询人员
        /// </summary>
        /// <param name="DeptID"></param>
        /// <param name="Name"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_UserInfoNew>> GetListJC_UserWorkForTM(int DeptID, string Name
            , int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            JsonModel<List<JC_UserInfoNew>> JMList = new JsonModel<List<JC_UserInfoNew>>();
            int RowCount = 0;
            string OrderBy = "";
            // This method has no CompanyID parameter and takes the company from Session directly.
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection refParameters = new RefParameterCollection();
            refParameters.Add("a.CompanyID", "=", CompanyID, System.Data.DbType.Int32);
            if (DeptID > 0)
            {
                refParameters.Add("a.DeptId", "=", DeptID, System.Data.DbType.Int32);
            }
            // State is fixed at 1 here instead of coming from the caller.
            refParameters.Add("a.State", "=", 1, System.Data.DbType.Int32);
            if (!string.IsNullOrEmpty(Name))
            {
                refParameters.Add("(Name", "like", Name, System.Data.DbType.String);
                refParameters.Add("UserName", "like", Name, "or", ")", System.Data.DbType.String);
            }

            // Uses the same service call as GetListJC_UserInfoForTM but skips the per-user role
            // lookup.
            JMList.DataSource = JC_UserInfoService.GetListJC_UserInfoForTM(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        /// <summary>
        /// Saves only a user's work description: the model handed to SaveUserWork is built with
        /// just UserId and WorkDesc set.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void SaveUserWork(int UserId,string WorkDesc)
        {
            Pages.Login(Session);
            JC_UserInfoService.SaveUserWork(new JC_UserInfoNew() { UserId = UserId, WorkDesc = WorkDesc });
        }

        /// <summary>
        /// 判断姓名是否已存在
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool CheckName(int UserID, string Name)
        {
            Pages.Login(Session);
            // The user's own id is sent with the name; the result comes straight from the service.
            return JC_UserInfoService.CheckName(UserID, Name);
        }

        /// <summary>
        /// 判断用户代码是否已存在
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="UserCode"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool CheckUserCode(int UserID, string UserCode)
        {
            Pages.Login(Session);
            // Same pattern, checking the user code.
            return JC_UserInfoService.CheckUserCode(UserID, UserCode);
        }

        /// <summary>
        /// 判断登录用户名是否已存在
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="UserName"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool CheckUserName(int UserID, string UserName)
        {
            Pages.Login(Session);
            // Same pattern, checking the login user name.
            return JC_UserInfoService.CheckUserName(UserID, UserName);
        }
        #endregion

        #region 角色管理

        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_RoleInfo> GetList_JC_RoleInfo(int CompanyID)
        {
            Pages.Login(Session);
            // A CompanyID of 0 means the session company is used; any other value is passed on as
            // given.
            if (CompanyID == 0) CompanyID = Convert.ToInt32(Session["CompanyId"]);
            return JC_RoleInfoService.GetList(CompanyID);
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="RoleId"></param>
        [WebMethod(EnableSession = true)]
        public void Delete_JC_RoleInfo(int RoleId)
        {
            Pages.Login(Session);
            // The role is deleted by RoleId alone.
            JC_RoleInfoService.Delete(RoleId);
        }

        /// <summary>
        /// 保存 角色基本信息
        /// </summary>
        /// <param name="RoleID"></param>
        /// <param name="CompanyID"></param>
        /// <param name="RoleName"></param>
        [WebMethod(EnableSession = true)]
        public void Save_JC_RoleInfo(int RoleID, int CompanyID, string RoleName)
        {
            Pages.Login(Session);
            // RoleID, CompanyID and RoleName are passed as sent; CompanyID is not replaced from
            // Session in this method.
            JC_RoleInfoService.Save(RoleID, CompanyID, RoleName);
        }

        /// <summary>
        /// 按公司保存角色菜单 授权框架列表
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="Model">角色信息</param>
        [WebMethod(EnableSession = true)]
        public void SaveDetail_JC_RoleInfo(int CompanyID, JC_RoleInfo Model)
        {
            Pages.Login(Session);
            // The role model with its menu data goes to SaveDetail together with the caller's
            // company id.
            JC_RoleInfoService.SaveDetail(CompanyID, Model);
        }

        /// <summary>
        /// 获取一级菜单列表
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_MenuList> GetParentMenuList(int CompanyID)
        {
            Pages.Login(Session);
            // The company id comes from the caller, not from Session.
            return JC_RoleInfoService.GetParentMenuList(CompanyID);
        }

        /// <summary>
        /// 获取角色详情
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="RoleID"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JC_RoleInfo GetModel_JC_RoleInfo(int CompanyID, int RoleID)
        {
            Pages.Login(Session);
            // Both ids come from the caller and are passed to GetModel unchanged.
            return JC_RoleInfoService.GetModel(CompanyID, RoleID);
        }
        #endregion

        #region 店铺

        /// <summary>
        /// 保存店铺
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int Save_JC_Shop(JC_Shop Model)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            // The session company overwrites the posted CompanyId before saving.
            Model.CompanyId = CompanyID;
            return JC_ShopService.Save(Model);
        }

        /// <summary>
        /// 保存店铺
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string Save_Shop(JC_Shop Model)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            Model.CompanyId = CompanyID;
            // InDate is set to the current time on every save of a shop, new or existing.
            Model.InDate = DateTime.Now;
            // ex collects every name that could not be resolved, each followed by ";", across all
            // three name fields.
            string ex = "";
            int UserId = 0;
            // Resolved users are gathered here with their role letter first, and nothing is
            // written until every name has been checked.
            List<JC_ShopUser> ListShopUser = new List<JC_ShopUser>();

            // Master holds space-separated names; the whole value is trimmed before splitting, so
            // "Li Wang" becomes "Li" and "Wang", while two spaces in a row still produce an empty
            // entry that is looked up too.
            if (Model.Master.Trim()!="")
            {
                string[] TempList = Model.Master.Trim().Split(' ');
                for (int i = 0; i < TempList.Length; i++)
                {
                    // A result above 0 is taken as the user id; any other result counts as not
                    // found.
                    UserId = JC_ShopService.IsShopUser(CompanyID, TempList[i].Trim());
                    if (UserId > 0)
                    {
                        JC_ShopUser item = new JC_ShopUser();
                        // SType records which field the user came from: "M" for Master, "B" for
                        // Buyer and "S" for ShopUser.
                        item.SType = "M";
                        item.UserId = UserId;
                        ListShopUser.Add(item);
                    }
                    else
                    {
                        // An unknown name is remembered with a trailing ";" and the loop
                        // continues, so all bad names are reported together.
                        ex += TempList[i].Trim() + ";";
                    }
                }
            }

            // Same resolution as for Master, for the Buyer field.
            if (Model.Buyer.Trim() != "")
            {
                string[] TempList = Model.Buyer.Trim().Split(' ');
                for (int i = 0; i < TempList.Length; i++)
                {
                    UserId = JC_ShopService.IsShopUser(CompanyID, TempList[i].Trim());
                    if (UserId > 0)
                    {
                        JC_ShopUser item = new JC_ShopUser();
                        item.SType = "B";
                        item.UserId = UserId;
                        ListShopUser.Add(item);
                    }
                    else
                    {
                        ex += TempList[i].Trim() + ";";
                    }
                }
            }

            // Same resolution again, for the ShopUser field.
            if (Model.ShopUser.Trim() != "")
            {
                string[] TempList = Model.ShopUser.Trim().Split(' ');
                for (int i = 0; i < TempList.Length; i++)
                {
                    UserId = JC_ShopService.IsShopUser(CompanyID, TempList[i].Trim());
                    if (UserId > 0)
                    {
                        JC_ShopUser item = new JC_ShopUser();
                        item.SType = "S";
                        item.UserId = UserId;
                        ListShopUser.Add(item);
                    }
                    else
                    {
                        ex += TempList[i].Trim() + ";";
                    }
                }
            }


            // Any unresolved name stops the method before the shop is saved, so the shop and its
            // users stay as they were; Buyer "Zhao" unmatched returns "Zhao;" followed by the
            // not-found message.
            if (ex != "")
            {
                return ex+"没有在系统找到，请确定名字填写是否正确";
            }

            // SaveShop returns the shop id that the user links need; it is only known after this
            // call.
            int ShopId= JC_ShopService.SaveShop(Model);
            // Existing user links for the shop are removed first, so the three name fields fully
            // replace the stored users.
            JC_ShopService.DeleteShopUser(ShopId);

            if (ListShopUser!=null)
            {
                foreach (JC_ShopUser item in ListShopUser)
                {
                    // Each collected link receives the shop id only now, after SaveShop has
                    // returned it.
                    item.ShopId = ShopId;
                    JC_ShopService.SaveShopUser(item);
                }
            }
           
            // The exact text "成功" is the success result; any other text is the not-found message
            // built above.
            return "成功";
        }

        /// <summary>
        /// 删除店铺
        /// </summary>
        /// <param name="ShopId"></param>
        [WebMethod(EnableSession = true)]
        public void Delete_JC_Shop(int ShopId)
        {
            Pages.Login(Session);
            // The shop is deleted by ShopId alone.
            JC_ShopService.Delete(ShopId);
        }

        /// <summary>
        /// 分页获取店铺列表
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="PlatType"></param>
        /// <param name="ShopName"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_Shop>> GetListJC_Shop(int CompanyID, int PlatType, string ShopName, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            // A CompanyID of 0 falls back to the session company.
            if (CompanyID == 0) CompanyID = Convert.ToInt32(Session["CompanyId"]);
            JsonModel<List<JC_Shop>> JMList = new JsonModel<List<JC_Shop>>();
            int RowCount = 0;
            string OrderBy = "";
            RefParameterCollection refParameters = new RefParameterCollection();
            refParameters.Add("CompanyID", "=", CompanyID, System.Data.DbType.Int32);
            // PlatType is always added, so 0 filters on PlatType = 0 instead of listing all
            // platforms, unlike GetListJC_ShopForTM.
            refParameters.Add("PlatType", "=", PlatType, System.Data.DbType.Int32);
            // ShopName is matched with like only when not empty.
            if (!string.IsNullOrEmpty(ShopName)) refParameters.Add("ShopName", "like", ShopName, System.Data.DbType.String);

            JMList.DataSource = JC_ShopService.GetListJC_Shop(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        /// <summary>
        /// Shop list variant that is ordered by department and can also filter by department and by
        /// like matches on the Master, Buyer and ShopUser fields.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_Shop>> GetListJC_ShopForTM(int CompanyID, int DeptId,int PlatType, string ShopName,string Master,string Buyer,string ShopUser, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            // As in GetListJC_Shop, a CompanyID of 0 means the session company.
            if (CompanyID == 0) CompanyID = Convert.ToInt32(Session["CompanyId"]);
            JsonModel<List<JC_Shop>> JMList = new JsonModel<List<JC_Shop>>();
            int RowCount = 0;
            // Rows are ordered by a.DeptId so shops of one department come together.
            string OrderBy = "a.DeptId";
            RefParameterCollection refParameters = new RefParameterCollection();
            // A DeptId of 0 or below leaves the department unrestricted.
            if (DeptId > 0)
            {
                refParameters.Add("a.DeptId", "=", DeptId, System.Data.DbType.Int32);
            }
            refParameters.Add("a.CompanyID", "=", CompanyID, System.Data.DbType.Int32);

            // Here a PlatType of 0 or below means all platforms.
            if (PlatType > 0)
            {
                refParameters.Add("PlatType", "=", PlatType, System.Data.DbType.Int32);
            }
            if (!string.IsNullOrEmpty(ShopName)) refParameters.Add("ShopName", "like", ShopName, System.Data.DbType.String);
            // The three name fields are each matched with like when not empty, and all conditions
            // are combined with the company condition.
            if (!string.IsNullOrEmpty(Master)) refParameters.Add("Master", "like", Master, System.Data.DbType.String);
            if (!string.IsNullOrEmpty(Buyer)) refParameters.Add("Buyer", "like", Buyer, System.Data.DbType.String);
            if (!string.IsNullOrEmpty(ShopUser)) refParameters.Add("ShopUser", "like", ShopUser, System.Data.DbType.String);

            JMList.DataSource = JC_ShopService.GetListJC_ShopForTM(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        /// <summary>
        /// 获取阿里巴巴的Appkey、DeveKey
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JC_Shop GetAppkeyOrDeveKey()
        {
            Pages.Login(Session);
            JC_Shop Model = new JC_Shop();
            // A session value takes priority; only Alibaba_Appkey is tested, and Convert.ToString
            // turns a missing Alibaba_DeveKey entry into an empty string.
            if (Session["Alibaba_Appkey"] ==null)
            {
                // Both keys are read from Web.config in the application's base directory when the
                // session has none.
                string FilePath = AppDomain.CurrentDomain.BaseDirectory + "Web.config";
                // The values read from the file are not written back to Session, so every call
                // without session keys reads the file again.
                string Appkey = NetLibrary.Common.Configuration.ConfigurationSourceSection.LoadXml_Attribute(FilePath, "Alibaba_Appkey");
                string DeveKey = NetLibrary.Common.Configuration.ConfigurationSourceSection.LoadXml_Attribute(FilePath, "Alibaba_DeveKey");
                Model.Appkey = Appkey;
                Model.DeveKey = DeveKey;
            }
            else
            {
                Model.Appkey = Convert.ToString(Session["Alibaba_Appkey"]);
                Model.DeveKey = Convert.ToString(Session["Alibaba_DeveKey"]);
            }
            return Model;
        }

        /// <summary>
        /// 获取阿里巴巴的授权URL
        /// </summary>
        /// <param name="Appkey"></param>
        /// <param name="DeveKey"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string GetAlibaba_Code(string Appkey, string DeveKey)
        {
            Pages.Login(Session);
            // Both keys are trimmed before use; a null key fails at Trim before any API call.
            NetLibrary.OnlineTrade.AlibabaApi ali = new NetLibrary.OnlineTrade.AlibabaApi()
            {
                Appkey = Appkey.Trim(),
                DeveKey = DeveKey.Trim()
            };
            // The URL comes from AlibabaApi.GetAuthUrl; GetAlibaba_Code2 differs only in calling
            // GetAuthUrl2.
            return ali.GetAuthUrl();
        }

        /// <summary>
        /// 获取阿里巴巴的授权URL
        /// </summary>
        /// <param name="Appkey"></param>
        /// <param name="DeveKey"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string GetAlibaba_Code2(string Appkey, string DeveKey)
        {
            Pages.Login(Session);
            NetLibrary.OnlineTrade.AlibabaApi ali = new NetLibrary.OnlineTrade.AlibabaApi()
            {
                Appkey = Appkey.Trim(),
                DeveKey = DeveKey.Trim()
            };
            // Identical setup to GetAlibaba_Code, with the URL built by GetAuthUrl2.
            return ali.GetAuthUrl2();
        }

        /// <summary>
        /// 获取RefreshToken、AccessToken
        /// </summary>
        /// <param name="Appkey"></param>
        /// <param name="DeveKey"></param>
        /// <param name="Code"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JC_Shop GetAlibaba_RefreshToken(string Appkey, string DeveKey, string Code)
        {
            Pages.Login(Session);
            NetLibrary.OnlineTrade.AlibabaApi ali = new NetLibrary.OnlineTrade.AlibabaApi();

            // Appkey, DeveKey and the returned authorization Code are all trimmed before the token
            // request.
            ali.Appkey = Appkey.Trim();
            ali.DeveKey = DeveKey.Trim();
            ali.Code = Code.Trim();

            string ErrMsg = "";
            // GetAllToken reports failure through the ErrMsg reference rather than a return value.
            ali.GetAllToken(ref ErrMsg);
            // Any non-empty ErrMsg makes the method return null, and the message text itself is
            // not passed on to the caller.
            if (!string.IsNullOrEmpty(ErrMsg))
            {
                return null;
            }
            else
            {
                // Only the two tokens and their two time stamps are filled in; every other JC_Shop
                // property keeps its default.
                return new JC_Shop()
                {
                    RefreshToken = ali.RefreshToken,
                    AccessToken = ali.AccessToken,
                    RefreshTokenSaveTime = ali.RefreshTokenSaveTime,
                    AccessTokenUpdateTime = ali.AccessTokenUpdateTime
                };
            }
        }

        /// <summary>
        /// 获取亚马逊的AccessKeyId（AWS 访问 ID）、SecretAccessKey（AWS 私有访问密钥）
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JC_Shop GetAccessKeyIdOrSecretAccessKey()
        {
            Pages.Login(Session);
            JC_Shop Model = new JC_Shop();
            // Same session-first pattern as GetAppkeyOrDeveKey, with the Amazon access key id
            // placed in Appkey and the secret access key in DeveKey.
            if (Session["Amazon_AccessKeyId"] == null)
            {
                string FilePath = AppDomain.CurrentDomain.BaseDirectory + "Web.config";
                string Appkey = NetLibrary.Common.Configuration.ConfigurationSourceSection.LoadXml_Attribute(FilePath, "Amazon_AccessKeyId");
                string DeveKey = NetLibrary.Common.Configuration.ConfigurationSourceSection.LoadXml_Attribute(FilePath, "Amazon_SecretAccessKey");
                Model.Appkey = Appkey;
                Model.DeveKey = DeveKey;
            }
            else
            {
                Model.Appkey = Convert.ToString(Session["Amazon_AccessKeyId"]);
                Model.DeveKey = Convert.ToString(Session["Amazon_SecretAccessKey"]);
            }
            return Model;
        }

        /// <summary>
        /// 获取平台国家
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<API_Country> GetList_API_Country(int PlatType)
        {
            Pages.Login(Session);
            // Countries are listed by PlatType alone, without a company value.
            return JC_ShopService.GetList_API_Country(PlatType);
        }

        /// <summary>
        /// 获取eBay的Appkey、DeveKey、CertKey
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JC_Shop GetEbay_AppkeyOrDeveKey()
        {
            Pages.Login(Session);
            JC_Shop Model = new JC_Shop();
            // Same session-first pattern, testing only Ebay_Appkey; the certificate key is
            // returned in the RefreshToken property of the model.
            if (Session["Ebay_Appkey"] == null)
            {
                string FilePath = AppDomain.CurrentDomain.BaseDirectory + "Web.config";
                string Appkey = NetLibrary.Common.Configuration.ConfigurationSourceSection.LoadXml_Attribute(FilePath, "Ebay_Appkey");
                string DeveKey = NetLibrary.Common.Configuration.ConfigurationSourceSection.LoadXml_Attribute(FilePath, "Ebay_DeveKey");
                string CertKey = NetLibrary.Common.Configuration.ConfigurationSourceSection.LoadXml_Attribute(FilePath, "Ebay_CertKey");
                Model.Appkey = Appkey;
                Model.DeveKey = DeveKey;
                Model.RefreshToken = CertKey;
            }
            else
            {
                Model.Appkey = Convert.ToString(Session["Ebay_Appkey"]);
                Model.DeveKey = Convert.ToString(Session["Ebay_DeveKey"]);
                Model.RefreshToken = Convert.ToString(Session["Ebay_CertKey"]);
            }
            return Model;
        }
        #endregion

        #region 店铺授权人管理

        /// <summary>
        /// Returns the users linked to one shop as BaseModel items, read by ShopId alone.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<BaseModel> GetListShopUser(int ShopId)
        {
            Pages.Login(Session);
            return JC_ShopService.GetListShopUser(ShopId);
        }

        /// <summary>
        /// Hands the shop id and the whole list to the JC_ShopService.SaveShopUser overload that
        /// takes both, not the per-item overload used in Save_Shop.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void SaveShopUser(int ShopId,List<BaseModel> ListModel)
        {
            Pages.Login(Session);
            JC_ShopService.SaveShopUser(ShopId, ListModel);
        }

        #endregion

        #region 订单管理
        /// <summary>
        /// 导入API订单
        /// </summary>
        /// <param name="PlatType"></param>
        /// <param name="StartDate"></param>
        /// <param name="StopDate"></param>
        /// <param name="ListModel"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string ImportApi(int PlatType, DateTime? StartDate, DateTime? StopDate
            ,List<int> ListModel)
        {
            Pages.Login(Session);
            // The company whose orders are imported comes from Session.
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            // The session user id is recorded with the lock taken below.
            int UserId = Convert.ToInt32(Session["UserId"]);

            // SyncLock is asked for the company lock with the current time; false means someone
            // else holds it and the method returns the busy message without importing anything.
            bool IsLock = BaseService.SyncLock(CompanyID, 1, UserId, DateTime.Now);
            if (!IsLock)
            {
                return "当前有其他人正在导入，请稍候再尝试此操作";
            }
            string ex = "";
            // A missing start date defaults to today minus seven days, so a call on the 20th with
            // no StartDate imports from midnight of the 13th; StopDate is passed on as given, null
            // included.
            if (!StartDate.HasValue)
            {
                StartDate = DateTime.Today.AddDays(-7);
            }
            // PlatType 1 to 4 picks the importer, and the Wish importer receives no dates; any
            // other value imports nothing, yet the order step and the unlock below still run.
            switch (PlatType)
            {
                case 1:
                    ex = API_OrderInfoService.ImportAlibab(StartDate, StopDate, ListModel);
                    break;
                case 2:
                    ex = API_OrderInfoService.ImportAmazon(StartDate, StopDate, ListModel);
                    break;
                case 3:
                    ex = API_OrderInfoService.ImportEbay(StartDate, StopDate, ListModel);
                    break;
                case 4:
                    ex = API_OrderInfoService.ImportWish(ListModel);
                    break;
            }
            // After the import, every id returned by GetList for the company is passed to
            // BaseService.OrderAdd, and this happens even when the importer returned error text.
            List<int> list = API_OrderInfoService.GetList(CompanyID);
            foreach (int item in list)
            {
                BaseService.OrderAdd(CompanyID, item);
            }
            // The lock is released with the same company and the same second argument 1 used in
            // SyncLock.
            BaseService.UnSyncLock(CompanyID, 1,DateTime.Now);
            // The result is the importer's message, which stays empty when PlatType is outside 1
            // to 4.
            return ex;
        }

        /// <summary>
        /// 导入API订单
        /// </summary>
        /// <param name="PlatType"></param>
        /// <param name="StartDate"></param>
        /// <param name="StopDate"></param>
        /// <param name="ListModel"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string ImportApiForTM(int PlatType, DateTime? StartDate, DateTime? StopDate
            , List<int> ListModel)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            // As in ImportApi, the session user is recorded as the lock holder.
            int UserId = Convert.ToInt32(Session["UserId"]);

            // Same lock as ImportApi, taken with the same company and second argument 1.
            bool IsLock = BaseService.SyncLock(CompanyID, 1, UserId, DateTime.Now);
            if (!IsLock)
            {
                return "当前有其他人正在导入订单，请稍候再尝试此操作";
            }
            string ex = "";
            if (!StartDate.HasValue)
            {
                // This variant defaults the start date to today minus fifteen days instead of
                // seven.
                StartDate = DateTime.Today.AddDays(-15);
            }
            switch (PlatType)
            {
                case 1:
                    ex = API_OrderInfoService.ImportAlibab(StartDate, StopDate, ListModel);
                    break;
                case 2:
                    ex = API_OrderInfoService.ImportAmazon(StartDate, StopDate, ListModel);
                    break;
                case 3:
                    // Only eBay uses a different importer here, ImportEbayForTM; the other
                    // platforms use the same methods as ImportApi.
                    ex = API_OrderInfoService.ImportEbayForTM(StartDate, StopDate, ListModel);
                    break;
                case 4:
                    ex = API_OrderInfoService.ImportWish(ListModel);
                    break;
            }
            List<int> list = API_OrderInfoService.GetList(CompanyID);
            foreach (int item in list)
            {
                // OrderAddForTM also receives the importing user's id, which ImportApi does not
                // pass to OrderAdd.
                BaseService.OrderAddForTM(CompanyID, item, UserId);
            }
            // The lock is released only after all orders have been added.
            BaseService.UnSyncLock(CompanyID, 1, DateTime.Now);
            return ex;
        }
        #endregion

        #region 快递管理

        /// <summary>
        /// 保存快递服务
        /// </summary>
        /// <param name="Model"></param>
        [WebMethod(EnableSession = true)]
        public void Save_Express(JC_ExpressPost Model)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            // The session company overwrites the posted CompanyId.
            Model.CompanyId = CompanyID;
            // Only a record with ExpressPostID 0 gets IsSys set to 0; an existing record keeps the
            // IsSys value the caller sent.
            if (Model.ExpressPostID==0)
            {
                Model.IsSys = 0;
            }
            JC_ExpressService.SaveExpressPost(Model);
        }

        /// <summary>
        /// Points each listed express service at the address AddrId with one update per item; a
        /// null list does nothing, and each item needs an ExpressPostID value.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void UpdateExpressAddr(List<JC_ExpressPost> list,int AddrId)
        {
            Pages.Login(Session);
            if (list!=null)
            {
                foreach (JC_ExpressPost item in list)
                {
                    JC_ExpressService.UpdateExpressAddr(item.ExpressPostID.Value, AddrId);
                }
            }
        }

        /// <summary>
        /// 删除快递服务
        /// </summary>
        /// <param name="ExpressPostID"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteExpress(int ExpressPostID)
        {
            Pages.Login(Session);
            // The express service is deleted by ExpressPostID alone.
            JC_ExpressService.DeleteExpress(ExpressPostID);
        }

        /// <summary>
        /// 获取快递列表
        /// </summary>
        /// <param name="LogisticsId"></param>
        /// <param name="IsAddr"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_ExpressPost> GetListJC_Express(int LogisticsId,int IsAddr)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            // The session company is combined with the two caller filters LogisticsId and IsAddr.
            return JC_ExpressService.GetListJC_Express(CompanyID,LogisticsId,IsAddr);
        }

        /// <summary>
        /// 测试方法
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<OrderPrcel> GetListOrder()
        {
            // Builds a fixed list of fourteen sample parcels for express IDs 1 to 4 and 6 to 15,
            // each with service name, print template file names, sender, receiver and one or two
            // goods rows; nothing is read from Session or the database.
            List<OrderPrcel> ListModel = new List<OrderPrcel>();
            OrderPrcel Model = null;
            OrderPrcelDetail Detail = null;
            Model = new OrderPrcel();
            // Each parcel starts with its ExpressID, the service name and one or more print
            // template files added to ListPrintTemplate.
            Model.ExpressID = 1;
            Model.ExpressService = "中国邮政(EUB)";
            Model.ListPrintTemplate.Add("EUB.txt");
            Model.ListPrintTemplate.Add("EUB2.txt");
            Model.AreaSerial = "1";
            Model.RevCountry = "加拿大";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevMobile = "0000000000";
            Model.RevZip = "42015987";
            // CreateRevZipBarCode is called only after RevZip is assigned, so the zip is already
            // in place when it runs; the same order holds for parcels 10 to 15.
            Model.CreateRevZipBarCode();
            Model.SendPerson = "sender";
            Model.SendAddress = "Example Road 1 （Example Park Building 1）,Example District,Example City,China";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            // Goods rows go into the parcel's ListModel; their totals match the CountGoods fields
            // set just above.
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);

            // The finished parcel is added before Model is replaced by a new instance, so each
            // list entry is a separate object.
            ListModel.Add(Model);
            Model = new OrderPrcel();
            // Parcel 2 has one template file and two identical goods rows.
            Model.ExpressID = 2;
            Model.ExpressService = "中国邮政(宁波小包)";
            Model.ListPrintTemplate.Add("宁波小包.txt");
            Model.AreaSerial = "5";
            Model.RevCountry = "拉脱维亚";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevMobile = "0000000000";
            Model.RevZip = "34236";
            Model.SendPerson = "sender";
            Model.SendAddress = "Building 1 Example road <br />No.1 EXAMPLE CITY";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            ListModel.Add(Model);
            Model = new OrderPrcel();
            // Parcel 3 is the only one that sets CountryCode "BTNC", together with AreaSerial2
            // "21".
            Model.ExpressID = 3;
            Model.ExpressService = "中国邮政(甬沪小包)";
            Model.ListPrintTemplate.Add("甬沪小包.txt");
            Model.AreaSerial = "5";
            Model.RevCountry = "拉脱维亚";
            Model.CountryCode = "BTNC";
            Model.AreaSerial2 = "21";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevMobile = "0000000000";
            Model.RevZip = "34236";
            Model.SendPerson = "sender";
            Model.SendAddress = "Building 1 Example road <br />No.1 EXAMPLE CITY";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            ListModel.Add(Model);
            Model = new OrderPrcel();
            // Parcel 4 follows the same shape as parcel 2 with its own template file.
            Model.ExpressID = 4;
            Model.ExpressService = "中国邮政(上海小包)";
            Model.ListPrintTemplate.Add("上海小包.txt");
            Model.AreaSerial = "5";
            Model.RevCountry = "拉脱维亚";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevMobile = "0000000000";
            Model.RevZip = "34236";
            Model.SendPerson = "sender";
            Model.SendAddress = "Building 1 Example road <br />No.1 EXAMPLE CITY";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            ListModel.Add(Model);
            Model = new OrderPrcel();
            // Express ID 5 is skipped; this parcel is ID 6 with two template files.
            Model.ExpressID = 6;
            Model.ExpressService = "中国邮政(俄邮宝)";
            Model.ListPrintTemplate.Add("俄邮宝.txt");
            Model.ListPrintTemplate.Add("俄邮宝2.txt");
            Model.AreaSerial = "5";
            Model.RevCountry = "拉脱维亚";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevZip = "34236";
            Model.SendPerson = "sender";
            Model.SendAddress = "Building 1 Example road <br />No.1 EXAMPLE CITY";
            Model.SendPhone = "(000)00000000";
            Model.RevMobile = "0000000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            ListModel.Add(Model);
            Model = new OrderPrcel();
            Model.ExpressID = 7;
            // Parcel 7 uses a single template and two goods rows.
            Model.ExpressService = "顺丰";
            Model.ListPrintTemplate.Add("顺丰.txt");
            Model.AreaSerial = "5";
            Model.RevCountry = "拉脱维亚";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevZip = "34236";
            Model.SendPerson = "sender";
            Model.SendAddress = "Building 1 Example road <br />No.1 EXAMPLE CITY";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            ListModel.Add(Model);
            Model = new OrderPrcel();
            // Parcel 8 follows the same layout as parcel 7.
            Model.ExpressID = 8;
            Model.ExpressService = "比利时邮政";
            Model.ListPrintTemplate.Add("比利时邮政.txt");
            Model.AreaSerial = "5";
            Model.RevCountry = "拉脱维亚";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevZip = "34236";
            Model.SendPerson = "sender";
            Model.SendAddress = "Building 1 Example road <br />No.1 EXAMPLE CITY";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.RevMobile = "0000000000";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            ListModel.Add(Model);
            Model = new OrderPrcel();
            Model.ExpressID = 9;
            // Parcel 9 has one goods row and the template EUB3.txt.
            Model.ExpressService = "EUB缩放";
            Model.ListPrintTemplate.Add("EUB3.txt");
            Model.AreaSerial = "5";
            Model.RevCountry = "拉脱维亚";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevMobile = "0000000000";
            Model.RevZip = "34236";
            Model.SendPerson = "sender";
            Model.SendAddress = "Building 1 Example road <br />No.1 EXAMPLE CITY";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);
            ListModel.Add(Model);

            Model = new OrderPrcel();
            // From parcel 10 on, the samples set CountryCode and CountryName as well.
            Model.ExpressID = 10;
            Model.ExpressService = "中国邮政(平邮)";
            Model.ListPrintTemplate.Add("宁波平邮.txt");
            Model.AreaSerial = "1";
            Model.RevCountry = "RU";
            Model.CountryCode = "RU";
            Model.RevMobile = "10000000000";
            Model.CountryName = "俄罗斯";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            // RevMobile is assigned a second time here, and this later value is the one the parcel
            // keeps.
            Model.RevMobile = "0000000000";
            Model.RevZip = "42015987";
            Model.CreateRevZipBarCode();
            Model.SendPerson = "sender";
            Model.SendAddress = "Example Road 1 （Example Park Building 1）,Example District,Example City,China";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);

            ListModel.Add(Model);
            Model = new OrderPrcel();
            // Parcel 11 shares the service name of parcel 10 but uses two different template
            // files.
            Model.ExpressID = 11;
            Model.ExpressService = "中国邮政(平邮)";
            Model.ListPrintTemplate.Add("燕文上海平邮.txt");
            Model.ListPrintTemplate.Add("燕文上海平邮2.txt");
            Model.AreaSerial = "1";
            Model.RevCountry = "RU";
            Model.CountryCode = "RU";
            Model.RevMobile = "10000000000";
            Model.CountryName = "俄罗斯";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevZip = "42015987";
            Model.CreateRevZipBarCode();
            Model.SendPerson = "sender";
            Model.SendAddress = "Example Road 1 （Example Park Building 1）,Example District,Example City,China";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);

            ListModel.Add(Model);
            Model = new OrderPrcel();
            Model.ExpressID = 12;
            Model.ExpressService = "中国邮政(燕邮宝)";
            Model.ListPrintTemplate.Add("燕邮宝.txt");
            Model.AreaSerial = "1";
            Model.RevCountry = "RU";
            Model.CountryCode = "RU";
            Model.RevMobile = "10000000000";
            Model.CountryName = "俄罗斯";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevZip = "42015987";
            Model.CreateRevZipBarCode();
            Model.SendPerson = "sender";
            Model.SendAddress = "Example Road 1 （Example Park Building 1）,Example District,Example City,China";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            // Parcel 12 also gets OrderDate as today's date formatted yyyy/MM/dd.
            Model.OrderDate = DateTime.Today.ToString("yyyy/MM/dd");
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);

            ListModel.Add(Model);
            Model = new OrderPrcel();
            Model.ExpressID = 13;
            // Parcel 13 uses two template files and a RevPhone without separators.
            Model.ExpressService = "中国邮政(燕文北京)";
            Model.ListPrintTemplate.Add("燕文北京平邮.txt");
            Model.ListPrintTemplate.Add("燕文北京平邮2.txt");           
            Model.AreaSerial = "1";
            Model.RevCountry = "RU";
            Model.CountryCode = "RU";
            Model.RevMobile = "10000000000";
            Model.CountryName = "俄罗斯";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "0000000000";
            Model.RevZip = "42015987";
            Model.CreateRevZipBarCode();
            Model.SendPerson = "sender";
            Model.SendAddress = "Example Road 1 （Example Park Building 1）,Example District,Example City,China";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);

            ListModel.Add(Model);

            Model = new OrderPrcel();
            Model.ExpressID = 14;
            Model.ExpressService = "中国邮政";
            Model.ListPrintTemplate.Add("杭州小包.txt");
            // Parcels 14 and 15 use AreaSerial "4" with AreaSerial2 "22" and also carry today's
            // OrderDate.
            Model.AreaSerial = "4";
            Model.AreaSerial2 = "22";
            Model.RevCountry = "RU";
            Model.CountryCode = "RU";
            Model.RevMobile = "10000000000";
            Model.CountryName = "俄罗斯";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevZip = "42015987";
            Model.CreateRevZipBarCode();
            Model.SendPerson = "sender";
            Model.SendAddress = "Example Road 1 （Example Park Building 1）,Example District,Example City,China";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Model.OrderDate = DateTime.Today.ToString("yyyy/MM/dd");
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);

            ListModel.Add(Model);

            Model = new OrderPrcel();
            // Parcel 15 repeats parcel 14 apart from its ID and template file.
            Model.ExpressID = 15;
            Model.ExpressService = "中国邮政";
            Model.ListPrintTemplate.Add("杭州平邮.txt");
            Model.AreaSerial = "4";
            Model.AreaSerial2 = "22";
            Model.RevCountry = "RU";
            Model.CountryCode = "RU";
            Model.RevMobile = "10000000000";
            Model.CountryName = "俄罗斯";
            Model.RevPerson = "john sample";
            Model.RevAddress = "100 Example rd springfield<br />Example State United States";
            Model.RevPhone = "00-000-00000000";
            Model.RevZip = "42015987";
            Model.CreateRevZipBarCode();
            Model.SendPerson = "sender";
            Model.SendAddress = "Example Road 1 （Example Park Building 1）,Example District,Example City,China";
            Model.SendPhone = "(000)00000000";
            Model.SendZip = "315520";
            Model.BarCode = "LN729029398CN";
            Model.OrderCode = "D123456789";
            Model.CountGoodsNum = "1";
            Model.CountGoodsPrice = "79.98";
            Model.CountGoodsWeight = "0.56";
            Model.OrderDate = DateTime.Today.ToString("yyyy/MM/dd");
            Detail = new OrderPrcelDetail();
            Detail.GoodsNum = "1";
            Detail.GoodsPrice = "79.98";
            Detail.GoodsWeight = "0.56";
            Detail.GoodsName = "New Women Flat Ankle Snow Motorcycle Boots Female Suede Leather Lace-Up Martin Boot Plus Size 4.5-10";
            Detail.GoodsSimpleName = "Snow Motorcycle";
            Detail.GoodsOrigin = "China";
            Detail.GoodsSku = "sku123456789";
            Model.ListModel.Add(Detail);

            ListModel.Add(Model);

            // The list holds the parcels in the order they were added above.
            return ListModel;
        }

        /// <summary>
        /// 获取店铺可用快递
        /// </summary>
        /// <param name="ShopId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_ShopExpress> GetListShopExpress(int ShopId)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            // The session company is combined with the shop id to read the shop's express
            // services.
            return JC_ShopService.GetListShopExpress(CompanyID, ShopId);
        }

        /// <summary>
        /// 保存店铺可用快递
        /// </summary>
        /// <param name="ShopId"></param>
        /// <param name="ListModel"></param>
        [WebMethod(EnableSession = true)]
        public void SaveShopExpress(int ShopId,List<JC_ShopExpress> ListModel)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            // The session company, the shop id and the posted list all go to SaveShopExpress in
            // one call.
            JC_ShopService.SaveShopExpress(CompanyID, ShopId, ListModel);
        }

        /// <summary>
        /// 导入快递单号
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="ExpressId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string ImportExpressCode(string FileName,int ExpressId)
        {
            Pages.Login(Session);
            // An empty or null file name is rejected with a message before any file access.
            if (string.IsNullOrEmpty(FileName))
            {
                return "要导入的文件路径不能为空";
            }
            // FileName is appended directly to the application base directory, so
            // "Upload/codes.xls" refers to that path below the site root.
            string FilePath = AppDomain.CurrentDomain.BaseDirectory+ FileName;
            if (!System.IO.File.Exists(FilePath))
            {
                return "要导入的文件路径不存在";
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Everything from reading the workbook to saving the codes runs inside this try, so
            // any exception there produces the same fixed error text.
            try
            {
                NetLibrary.MicrosoftExcel ms = new NetLibrary.MicrosoftExcel();
                System.Data.DataTable dttable = ms.ImportExcel(FilePath);
                string ex = "";
                // The sheet must have a column titled 快递单号, the same header TemplateExpressCode
                // writes; without it the method returns a message and saves nothing.
                if (!dttable.Columns.Contains("快递单号"))
                {
                    ex += "导入模板的 快递单号 列不存在";
                }
                if (!string.IsNullOrEmpty(ex))
                {
                    return ex;
                }
                List<string> list = new List<string>();
                foreach (System.Data.DataRow dr in dttable.Rows)
                {
                    // Every row's cell becomes a string; an empty cell comes through as an empty
                    // string because DBNull.ToString returns "".
                    list.Add(dr["快递单号"].ToString());
                }
                // All collected codes are passed together with the session company and ExpressId
                // in a single call.
                JC_ExpressCodeService.ImportExpressCode(CompanyId, ExpressId, list);
            }
            catch (Exception)
            {
                return "文件导入失败！请严格按照模板，填写数据，重新导入！！！";
            }
            // An empty string signals success; any non-empty result is an error message.
            return "";
        }

        /// <summary>
        /// 删除快递单号
        /// </summary>
        /// <param name="Id"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteExpressCode(int Id)
        {
            Pages.Login(Session);
            // The express code is deleted by its Id alone.
            JC_ExpressCodeService.Delete(Id);
        }

        /// <summary>
        /// 批量删除快递单号
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteExpressCodeM(List<JC_ExpressCode> list)
        {
            Pages.Login(Session);
            if (list != null)
            {
                foreach (JC_ExpressCode item in list)
                {
                    // Codes are deleted one by one by Id; a null list does nothing and each item
                    // needs an Id value.
                    JC_ExpressCodeService.Delete(item.Id.Value);
                }
            }
        }



        /// <summary>
        /// 分页获取快递单号列表
        /// </summary>
        /// <param name="ExpressID"></param>
        /// <param name="IsUse"></param>
        /// <param name="PostCode"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_ExpressCode>> GetListJC_ExpressCode(int ExpressID, int IsUse
            , string PostCode
            , int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            // The session company always limits the express code list.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            JsonModel<List<JC_ExpressCode>> JMList = new JsonModel<List<JC_ExpressCode>>();
            int RowCount = 0;
            string OrderBy = "";
            RefParameterCollection refParameters = new RefParameterCollection();
            refParameters.Add("a.CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            // IsUse uses -1 as its no-filter value; 0 and higher add an equality condition.
            if (IsUse > -1)
            {
                refParameters.Add("a.IsUse", "=", IsUse, System.Data.DbType.Int32);
            }
            // Only an empty PostCode skips the like condition.
            if (PostCode != "")
            {
                refParameters.Add("a.PostCode", "like", PostCode, System.Data.DbType.String);
            }
            // An ExpressID of 0 or below means codes of all express services.
            if (ExpressID > 0)
            {
                refParameters.Add("a.ExpressID", "=", ExpressID, System.Data.DbType.Int32);
            }
            JMList.DataSource = JC_ExpressCodeService.GetListJC_ExpressCode(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        /// <summary>
        /// 下载快递单号Excel文件
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string TemplateExpressCode()
        {
            Pages.Login(Session);
            // The template maps the PostCode column to the header 快递单号, the column name
            // ImportExpressCode requires.
            NetLibrary.ReportPrint.TableColumnCollection ListColumn = new NetLibrary.ReportPrint.TableColumnCollection();
            ListColumn.Add("PostCode", "快递单号", System.Data.DbType.String);
            System.Data.DataTable dt = new System.Data.DataTable();
            // The table has only the PostCode column and no rows, so the export carries just the
            // header.
            dt.Columns.Add("PostCode");
            NetLibrary.MicrosoftExcel ms = new NetLibrary.MicrosoftExcel();

            // The string that Export produces is returned to the caller as is.
            return ms.Export(dt, ListColumn);
        }

        /// <summary>
        /// 保存物流费用模板
        /// </summary>
        /// <param name="Model"></param>
        [WebMethod(EnableSession = true)]
        public void Save_JC_PostFee(JC_PostFee Model)
        {
            Pages.Login(Session);
            // The fee model is saved as posted; no session company is stamped onto it here.
            JC_PostFeeService.Save(Model);
        }

        /// <summary>
        /// 删除物流费用模板区间
        /// </summary>
        /// <param name="Id"></param>
        [WebMethod(EnableSession = true)]
        public void DeletePostFeeDetail(int Id)
        {
            Pages.Login(Session);
            // A single fee band is removed by its Id.
            JC_PostFeeService.DeletePostFeeDetail(Id);
        }

        /// <summary>
        /// 获取物流费用模板详情
        /// </summary>
        /// <param name="ExpressID"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JC_PostFee GetModel_JC_PostFee(int ExpressID)
        {
            Pages.Login(Session);
            // The fee template is looked up by express id only.
            return JC_PostFeeService.GetModel(ExpressID);
        }

        /// <summary>
        /// 分页获取物流费用模板列表
        /// </summary>
        /// <param name="ExpressID"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_PostFee>> GetListJC_PostFee(int ExpressID
            , int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            JsonModel<List<JC_PostFee>> JMList = new JsonModel<List<JC_PostFee>>();
            int RowCount = 0;
            // Rows are ordered by express id ascending.
            string OrderBy = "b.ExpressID asc";
            RefParameterCollection refParameters = new RefParameterCollection();
            refParameters.Add("a.CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            // Only templates with IsUse true are listed; the caller has no way to include the
            // others.
            refParameters.Add("a.IsUse","=",true,System.Data.DbType.Boolean);
            if (ExpressID > 0)
            {
                // An ExpressID of 0 or below lists all express services.
                refParameters.Add("b.ExpressID", "=", ExpressID, System.Data.DbType.Int32);
            }
            JMList.DataSource = JC_PostFeeService.GetListJC_PostFee(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        #endregion

        #region 货币设置

        /// <summary>
        /// 获取货币列表
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_Money> GetMoneyList()
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            BaseService DataService = new BaseService();
            // Currencies are read for the session company.
            return DataService.GetMoneyList(CompanyID);
        }

        /// <summary>
        /// 批量保存货币
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void SaveMoney(List<JC_Money> list)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            if (list!=null)
            {
                // Each currency is stamped with the session company and saved in turn; nothing is
                // deleted first, so currencies absent from the list remain stored.
                foreach (JC_Money Model in list)
                {
                    Model.CompanyId = CompanyID;
                    DataService.SaveMoney(Model);
                }
            }           
        }

        /// <summary>
        /// 删除货币
        /// </summary>
        /// <param name="Id"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteMoney(int Id)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            // The currency is removed by Id alone.
            DataService.DeleteMoney(Id);
        }
        #endregion

        #region 国家设置

        /// <summary>
        /// 保存国家
        /// </summary>
        /// <param name="Model"></param>
        [WebMethod(EnableSession = true)]
        public void Save_JC_Country(JC_Country Model)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The session company overwrites the posted CompanyId.
            Model.CompanyId = CompanyId;
            JC_CountryService.Save(Model);
        }


        /// <summary>
        /// 删除国家
        /// </summary>
        /// <param name="Id"></param>
        [WebMethod(EnableSession = true)]
        public void Delete_JC_Country(int Id)
        {
            Pages.Login(Session);
            // The country is deleted by Id alone.
            JC_CountryService.Delete(Id);
        }

        /// <summary>
        /// 分页获取国家列表
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_Country>> GetListJC_Country(string Name, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            JsonModel<List<JC_Country>> JMList = new JsonModel<List<JC_Country>>();
            int RowCount = 0;
            string OrderBy = "";
            RefParameterCollection refParameters = new RefParameterCollection();
            if (Name!="")
            {
                // With a non-empty Name the three conditions form one group: Code equal to Name,
                // or Name like it, or EnglishName like it, so "RU" finds code RU as well as names
                // containing it.
                refParameters.Add("(a.Code", "=", Name, System.Data.DbType.String);
                // The middle condition only adds "or"; the group is opened by the first column
                // name and closed by the ")" on the next line.
                refParameters.Add("a.Name", "like", Name,"or", System.Data.DbType.String);
                refParameters.Add("a.EnglishName", "like", Name, "or", ")", System.Data.DbType.String);
            }

            JMList.DataSource = JC_CountryService.GetListJC_Country(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }


        /// <summary>
        /// 判断名称是否已存在
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool CheckName_JC_Country(int Id,string Name)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            // The session company is passed with the record id and the name to CheckName.
            return JC_CountryService.CheckName(Id, CompanyID, Name);
        }

        /// <summary>
        /// 判断编码是否已存在
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="Code"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public bool CheckCode_JC_Country(int Id, string Code)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            // Same pattern as CheckName_JC_Country, for the country code.
            return JC_CountryService.CheckCode(Id, CompanyID, Code);
        }

        #endregion

        #region 通知

        /// <summary>
        /// 保存通知
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int SaveNotice(TZ_Notice Model,List<TZ_NoticeRece> list)
        {
            Pages.Login(Session);
            int CompanyID = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            // InUserId and CompayId are taken from Session on every save, so editing a notice
            // records the editing user as its InUserId.
            Model.InUserId = UserId;
            Model.CompayId = CompanyID;
            // InDate is only set for a new notice (Id 0); an edited notice keeps the InDate it was
            // sent with.
            if (Model.Id==0)
            {
                Model.InDate = DateTime.Now;
            }
            BaseService DataService = new BaseService();
            // SaveNotice returns the notice id that the recipients are attached to.
            int Id = DataService.SaveNotice(Model);
            // Existing recipients are removed first, so the posted list replaces them; a null list
            // leaves the notice without recipients.
            DataService.DeleteNoticeRece(Id);
            if (list!=null)
            {
                foreach (TZ_NoticeRece item in list)
                {
                    item.NoticeId = Id;
                    // Every recipient saved here gets NoticeId and ReceType 1.
                    item.ReceType = 1;
                    DataService.SaveNoticeRece(item);
                }
            }

            return Id;
        }

        /// <summary>
        /// 获取通知实体信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public TZ_Notice GetNoticeModel(int Id)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            TZ_Notice Model = DataService.GetNoticeModel(Id);
            return Model;
        }

        /// <summary>
        /// 获取公司列表
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_Company> GetCompanyList(string Name)
        {
            Pages.Login(Session);
            // Companies are looked up by Name alone, without the session company.
            List<JC_Company> list = JC_CompanyService.GetCompanyList(Name);
            return list;
        }

        /// <summary>
        /// 根据通知ID获取收件人列表
        /// </summary>
        /// <param name="NoticeId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<TZ_NoticeRece> GetNoticeReceList(int NoticeId)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            // Recipients are read by NoticeId only.
            List<TZ_NoticeRece> list = DataService.GetNoticeReceList(NoticeId);
            return list;
        }

        /// <summary>
        /// 删除通知
        /// </summary>
        /// <param name="Id"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteNotice(int Id)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            // The notice is removed by Id only.
            DataService.DeleteNotice(Id);
          
        }


        /// <summary>
        /// 获取通知信息列表
        /// </summary>
        /// <param name="IsFB">是否是在发布列表调用</param>
        /// <param name="Title">标题</param>
        /// <param name="Name">发布人</param>
        /// <param name="SDate">开始时间</param>
        /// <param name="EDate">结束时间</param>
        /// <param name="PageIndex">页索引</param>
        /// <param name="PageSize">页大小</param>
        /// <returns></returns>
        [WebMethod(Description ="分页查询通知", EnableSession = true)]
        public JsonModel<List<TZ_Notice>> GetListTZ_Notice(int IsFB, string Title,string Name, DateTime? SDate, DateTime? EDate, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            RefParameterCollection refParameters = new RefParameterCollection();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            // IsFB 1 limits the list to notices entered by the session user; any other value
            // leaves the author unrestricted.
            if (IsFB==1)
            {
                refParameters.Add("a.InUserId", "=", UserId, System.Data.DbType.Int32);
            }

            // Title and Name each add a like condition only when they are not empty strings.
            if (Title != "")
            {
                refParameters.Add("a.Title", "like", Title, System.Data.DbType.String);
            }
            if (Name != "")
            {
                refParameters.Add("a.SendName", "like", Name, System.Data.DbType.String);
            }
            if (SDate.HasValue)
            {
                refParameters.Add("a.InDate", ">=", SDate, System.Data.DbType.DateTime);
            }


            if (EDate.HasValue)
            {
                // Comparing with "<" one day after EDate includes the whole end day: an EDate of
                // the 10th at midnight keeps rows up to, but not including, midnight of the 11th.
                refParameters.Add("a.InDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
            }

            JsonModel<List<TZ_Notice>> JMList = new JsonModel<List<TZ_Notice>>();

            int RowCount = 0;
            // Newest notices come first by id.
            string OrderBy = "id desc";
            // The session company is a separate argument to the service rather than a condition in
            // refParameters.
            JMList.DataSource = DataService.GetListTZ_Notice(CompanyId, refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }


        /// <summary>
        /// 保存寄件地址簿
        /// </summary>
        /// <param name="Model"></param>
        [WebMethod(EnableSession = true)]
        public void SavePostAddress(JC_PostAddress Model)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The session company overwrites the posted CompanyId before the address is saved.
            Model.CompanyId = CompanyId;
            DataService.SavePostAddress(Model);
        }


        /// <summary>
        /// 删除寄件地址簿
        /// </summary>
        /// <param name="Id"></param>
        [WebMethod(EnableSession = true)]
        public void DeletePostAddress(int Id)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            // The address is deleted by Id alone.
            DataService.DeletePostAddress(Id);

        }

        /// <summary>
        /// 获取寄件地址簿列表
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_PostAddress> GetPostAddressList()
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService DataService = new BaseService();
            // Addresses are read for the session company.
            List<JC_PostAddress> list = DataService.GetPostAddressList(CompanyId);
            return list;
        }

        /// <summary>
        /// 获取快递平台类型列表
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_ExpressType> GetExpressTypeList()
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            JC_ExpressService DataService = new JC_ExpressService();
            // GetExpressTypeList takes no arguments, so the result does not depend on the company.
            List<JC_ExpressType> list = DataService.GetExpressTypeList();
            return list;
        }

        /// <summary>
        /// 获取快递模板
        /// </summary>
        /// <param name="LogisticsId">物流类型</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_Express> GetExpressTemp(int LogisticsId)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            JC_ExpressService DataService = new JC_ExpressService();
            // The templates are chosen by LogisticsId alone.
            List<JC_Express> list = DataService.GetExpressTemp(LogisticsId);
            return list;
        }

        #endregion


        /// <summary>
        /// 获取默认日期时间
        /// </summary>
        /// <param name="Days">从当天开始加上天数作为默认结束日期，如31作为商家备货设置默认商家分配结束时间的格式</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string GetDefaultTime(int Days)
        {
            // DateTime.Today has no time part, so the result is a date string only; Days 31 gives
            // the date 31 days ahead, 0 gives today and a negative value gives an earlier day.
            DateTime dt = DateTime.Today;
            return dt.AddDays((double)Days).ToString("yyyy-MM-dd");
        }
        #region 邀请码管理

        /// <summary>
        /// 生成邀请码
        /// </summary>
        /// <param name="Num"></param>
        [WebMethod(EnableSession = true)]
        public void CreateCode(int Num)
        {
            // One random generator serves every code in the batch and is disposed when the loop
            // ends.
            using (System.Security.Cryptography.RandomNumberGenerator rand = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                BaseService DataService = new BaseService();
                // A Num of 0 or less creates no codes.
                for (int i = 0; i < Num; i++)
                {
                    // Rand1 falls in 1000 to 9998 and so always has four digits, while Rand2 falls
                    // in 1 to 9998 and is padded by the "0000" format, so 7 becomes "0007".
                    int Rand1 = NextRandom(rand, 1000, 9999);
                    int Rand2 = NextRandom(rand, 1, 9999);
                    // The code is 4 random digits, a 12-character timestamp and 4 more digits, 20
                    // characters in all; the format yyyyMMddHHss has year, month, day, hour and
                    // seconds but no minutes, and codes made in the same second differ only in
                    // their random parts.
                    string Code = Rand1.ToString() + DateTime.Now.ToString("yyyyMMddHHss") + Rand2.ToString("0000");
                    JC_FriendCode Model = new JC_FriendCode();
                    Model.FriendCode = Code;
                    // Each code starts with UseState 0 and the current time and is saved on its
                    // own.
                    Model.UseState = 0;
                    Model.CreatTime = DateTime.Now;
                    DataService.SaveFriendCode(Model);

                }
            }
        }

        /// <summary>
        /// 返回[MinValue, MaxValue)区间内的随机数
        /// </summary>
        private static int NextRandom(System.Security.Cryptography.RandomNumberGenerator rand, int MinValue, int MaxValue)
        {
            // Four random bytes become an unsigned 32-bit value, which is reduced modulo the range
            // width and shifted up by MinValue; with 1000 and 9999 the width is 8999, and a value
            // of 20000 gives 20000 % 8999 = 2002, returned as 3002. MaxValue must be greater than
            // MinValue.
            byte[] Bytes = new byte[4];
            rand.GetBytes(Bytes);
            uint Value = BitConverter.ToUInt32(Bytes, 0);
            return MinValue + (int)(Value % (uint)(MaxValue - MinValue));
        }

        /// <summary>
        /// 分页查询邀请码
        /// </summary>
        /// <param name="Code"></param>
        /// <param name="State"></param>
        /// <param name="Sdate"></param>
        /// <param name="Edate"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(Description = "分页查询邀请码", EnableSession = true)]
        public JsonModel<List<JC_FriendCode>> GetListJC_FriendCode(string Code,int State,DateTime? Sdate, DateTime? Edate, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            RefParameterCollection refParameters = new RefParameterCollection();
            // State uses -1 as its no-filter value; 0 and above add an equality condition on
            // UseState.
            if (State>-1)
            {
                refParameters.Add("a.UseState", "=", State, System.Data.DbType.Int32);
            }
            // Code adds a like condition only when it is not an empty string.
            if (Code != "")
            {
                refParameters.Add("a.FriendCode", "like", Code, System.Data.DbType.String);
            }


            if (Sdate.HasValue)
            {
                refParameters.Add("a.CreatTime", ">=", Sdate, System.Data.DbType.DateTime);
            }

            
            if (Edate.HasValue)
            {
                // As in GetListTZ_Notice, the end date covers its whole day through the "<"
                // comparison with the following day.
                refParameters.Add("a.CreatTime", "<", Edate.Value.AddDays(1), System.Data.DbType.DateTime);
            }
            JsonModel<List<JC_FriendCode>> JMList = new JsonModel<List<JC_FriendCode>>();

            int RowCount = 0;
            // Newest codes come first by id.
            string OrderBy = "id desc";
            JMList.DataSource = DataService.GetListJC_FriendCode(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        /// <summary>
        /// 删除邀请码
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteFriendCode(List<JC_FriendCode> list)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();

            if (list!=null)
            {
                foreach (JC_FriendCode item in list)
                {
                    // Codes are deleted one by one by Id; a null list does nothing.
                    DataService.DeleteFriendCode(item.Id.Value);
                }
            }
        }

        /// <summary>
        /// Writes each posted item's Remark onto the invitation code with the same Id through
        /// SetFriendCode; the other fields of the items are not used.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void UpdateFriendCode(List<JC_FriendCode> list)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();

            if (list != null)
            {
                foreach (JC_FriendCode item in list)
                {
                    DataService.SetFriendCode(item.Remark, item.Id.Value);
                }
            }
        }

        #endregion

        #region 供应商管理 

        /// <summary>
        /// 分页查询供应商
        /// </summary>
        /// <param name="Name">姓名</param>
        /// <param name="Phone">手机号或电话</param>
        /// <param name="Goods">商品公司ID</param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_Supplier>> GetListJC_Supplier(string Name,string Phone,string Goods, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection refParameters = new RefParameterCollection();
            // Suppliers are always limited to the session company.
            refParameters.Add("a.CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            if (Name!="")
            {
                // The emptiness test uses the untrimmed Name, so a value of only spaces still adds
                // a condition, with an empty string after trimming.
                refParameters.Add("a.SupplierName", "like", Name.Trim(), System.Data.DbType.String);
            }
            if (Phone!="")
            {
                Phone = Phone.Trim();
                // The phone text is searched in Mobile, Phone and Person as one grouped OR, so a
                // match in any of the three keeps the supplier.
                refParameters.Add("(a.Mobile", "like", Phone, System.Data.DbType.String);
                refParameters.Add("a.Phone", "like", Phone, "or", System.Data.DbType.String);
                refParameters.Add("a.Person", "like", Phone, "or", ")", System.Data.DbType.String);
            }
            

            JsonModel<List<JC_Supplier>> JMList = new JsonModel<List<JC_Supplier>>();

            int RowCount = 0;
            string OrderBy = "SupplierId desc";
            // Goods is trimmed and passed separately to the service, so a null Goods fails at
            // Trim.
            JMList.DataSource = DataService.GetListJC_Supplier(CompanyId,Goods.Trim(),refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        /// <summary>
        /// 分页查询供应商
        /// </summary>
        /// <param name="Name">姓名</param>
        /// <param name="Phone">手机号或电话</param>
        /// <param name="Goods">商品公司ID</param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_Supplier>> GetListJC_SupplierForTM(string Name, string Buyer, string MoneyType,int IsCG,int IsHW, string Phone, string Goods, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection refParameters = new RefParameterCollection();
            refParameters.Add("a.CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            if (Name != "")
            {
                refParameters.Add("a.SupplierName", "like", Name.Trim(), System.Data.DbType.String);
            }
            if (Buyer!="")
            {
                // Buyer adds a like condition on BuyerName when not empty.
                refParameters.Add("a.BuyerName", "like", Buyer.Trim(), System.Data.DbType.String);
            }
            // MoneyType uses "0" as its no-filter value; any other string is matched exactly.
            if (MoneyType!="0")
            {
                refParameters.Add("a.MoneyType", "=", MoneyType, System.Data.DbType.String);
            }
            // IsCG 1 keeps only suppliers without a BuyUserId; any other value adds no condition.
            if (IsCG==1)
            {
                refParameters.Add("a.BuyUserId ", "is", null, System.Data.DbType.String);
            }
            if (Phone != "")
            {
                Phone = Phone.Trim();
                refParameters.Add("(a.Mobile", "like", Phone, System.Data.DbType.String);
                refParameters.Add("a.Phone", "like", Phone, "or", System.Data.DbType.String);
                refParameters.Add("a.Person", "like", Phone, "or", ")", System.Data.DbType.String);
            }


            JsonModel<List<JC_Supplier>> JMList = new JsonModel<List<JC_Supplier>>();

            int RowCount = 0;
            string OrderBy = "SupplierId desc";
            JMList.DataSource = DataService.GetListJC_SupplierForTM(CompanyId, Goods.Trim(), refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
          
            // With IsHW 1 each supplier on the page gets its goods list through one extra query,
            // which requires every row to carry a SupplierId.
            if (JMList.DataSource!=null&& IsHW == 1)
            {
                foreach (JC_Supplier Model in JMList.DataSource)
                {
                    Model.GoodsList = DataService.GetSupplierGoodsList(Model.SupplierId.Value);
                }
            }
            return JMList;
        }

        /// <summary>
        /// 获取供应商名称列表
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_Supplier> GetSupplierList()
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Supplier names are read for the session company.
            List<JC_Supplier> list = DataService.GetSupplierList(CompanyId);
            return list;
        }


        /// <summary>
        /// 获取供应商名称列表
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_Supplier> GetSupplierListFromName(string Name,int GoodsId)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Name is trimmed and passed with GoodsId and the session company.
            List<JC_Supplier> list = DataService.GetSupplierListFromName(CompanyId,Name.Trim(), GoodsId);
            return list;
        }

        /// <summary>
        /// 根据供应商ID返回供应商商品
        /// </summary>
        /// <param name="GoodsName"></param>
        /// <param name="SupplierId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<HW_Goods> GetSupplierGoods(string GoodsName,int SupplierId)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<HW_Goods> list = new List<HW_Goods>();
            // A SupplierId of 0 lists goods from all suppliers of the session company; any other
            // id lists only that supplier's goods; GoodsName is passed untouched in both cases.
            if (SupplierId == 0)
            {
                list = DataService.GetSupplierGoodsAll(CompanyId, GoodsName);
            }
            else
            {
                list = DataService.GetSupplierGoods(SupplierId, GoodsName);
            }
            return list;
        }

        /// <summary>
        /// 根据供应商ID返回供应商商品
        /// </summary>
        /// <param name="GoodsName"></param>
        /// <param name="SupplierId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<HW_Goods> GetSupplierGoodsForTM(string GoodsName, int SupplierId)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<HW_Goods> list = new List<HW_Goods>();
            // Same choice as GetSupplierGoods, using the ForTM service methods.
            if (SupplierId == 0)
            {
                list = DataService.GetSupplierGoodsAllForTM(CompanyId, GoodsName);
            }
            else
            {
                list = DataService.GetSupplierGoodsForTM(SupplierId, GoodsName);
            }
            return list;
        }


        /// <summary>
        /// 删除供应商
        /// </summary>
        /// <param name="SupplierId"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteSupplier(int SupplierId)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The supplier row is deleted first and its goods links after it.
            DataService.DeleteSupplier(SupplierId);
            DataService.DeleteSupplierGoods(SupplierId);
        }

        /// <summary>
        /// 删除供应商
        /// </summary>
        /// <param name="SupplierId"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteSupplierForTM(int SupplierId)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // This variant removes only the supplier row and leaves its goods links in place.
            DataService.DeleteSupplier(SupplierId);
        }

        /// <summary>
        /// 保存供应商商品
        /// </summary>
        /// <param name="list"></param>
        /// <param name="SupplierId"></param>
        [WebMethod(EnableSession = true)]
        public void SaveSupplierGoods(List<JC_SupplierGoods> list,int SupplierId)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // All goods links of the supplier are deleted, then each posted model is saved as
            // sent; SupplierId is not stamped onto the items, so each item carries its own.
            DataService.DeleteSupplierGoods(SupplierId);
            if (list!=null)
            {
                foreach (JC_SupplierGoods Model in list)
                {
                    DataService.SaveSupplierGoods(Model);
                }
            }
        }

        /// <summary>
        /// 保存供应商商品
        /// </summary>
        /// <param name="list"></param>
        /// <param name="SupplierId"></param>
        [WebMethod(EnableSession = true)]
        public void SaveSupplierGoodsForTM(List<JC_SupplierGoods> list, int SupplierId)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Same replace pattern as SaveSupplierGoods, through the ForTM delete and save
            // methods.
            DataService.DeleteSupplierGoodsForTM(SupplierId);
            if (list != null)
            {
                foreach (JC_SupplierGoods Model in list)
                {
                    DataService.SaveSupplierGoodsForTM(Model);
                }
            }
        }

        /// <summary>
        /// 保存商品供应商
        /// </summary>
        /// <param name="list"></param>
        /// <param name="GoodsId"></param>
        [WebMethod(EnableSession = true)]
        public void SaveSupplierGoods2(List<JC_SupplierGoods> list, int GoodsId)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Here the existing links are cleared by goods id instead of supplier id, so the list
            // replaces the suppliers of one product.
            DataService.DeleteSupplierFromGoods(GoodsId);
            if (list != null)
            {
                foreach (JC_SupplierGoods Model in list)
                {
                    DataService.SaveSupplierGoods(Model);
                }
            }
        }

        /// <summary>
        /// 保存供应商
        /// </summary>
        /// <param name="Model"></param>
        [WebMethod(EnableSession = true)]
        public void SaveSupplier(JC_Supplier Model)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            // Company, entering user and InDate are set from the session and the clock on every
            // save.
            Model.CompanyId = CompanyId;
            Model.InUserId = UserId;
            Model.InDate = DateTime.Now;
            DataService.SaveSupplier(Model);
        }

        /// <summary>
        /// 保存供应商
        /// </summary>
        /// <param name="Model"></param>
        [WebMethod(EnableSession = true)]
        public string SaveSupplierForTM(JC_Supplier Model)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            Model.CompanyId = CompanyId;
            Model.InUserId = UserId;
            Model.InDate = DateTime.Now;
            // A non-empty BuyerName must match a user of the company; an empty one skips the check
            // and leaves BuyUserId as posted.
            if (Model.BuyerName.Trim()!="")
            {
                int tempId = JC_ShopService.IsShopUser(CompanyId, Model.BuyerName.Trim());
                // Only a result of 0 is treated as not found here, and the method returns the
                // message without saving the supplier.
                if (tempId == 0)
                {
                    return Model.BuyerName.Trim() + "没有在系统找到该人，请确定人名填写是否正确";
                }
                // The stored buyer name is the trimmed one, paired with the id that was found.
                Model.BuyerName = Model.BuyerName.Trim();
                Model.BuyUserId = tempId;
            }

            // The result "成功" is returned only after the save call.
            DataService.SaveSupplierForTM(Model);
            return "成功";
        }

        /// <summary>
        /// 保存供应商采购员
        /// </summary>
        /// <param name="Model"></param>
        [WebMethod(EnableSession = true)]
        public string SaveSupplierBuyer(JC_Supplier Model)
        {
            Pages.Login(Session);
            BaseService DataService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
         
            // Same buyer resolution as SaveSupplierForTM, but the supplier is then updated with
            // UpdateSupplierForTM and no company, user or date is stamped.
            if (Model.BuyerName.Trim() != "")
            {
                int tempId = JC_ShopService.IsShopUser(CompanyId, Model.BuyerName.Trim());
                if (tempId == 0)
                {
                    return Model.BuyerName.Trim() + "没有在系统找到该人，请确定人名填写是否正确";
                }
                Model.BuyerName = Model.BuyerName.Trim();
                Model.BuyUserId = tempId;
            }

            DataService.UpdateSupplierForTM(Model);
            return "成功";
        }
        #endregion

        #region Excel导出模板
        /// <summary>
        /// 获取Excel模板设置
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<DT_PostExcelTemp> GetPostExcelTemp()
        {
            Pages.Login(Session);
            DD_OrderData DataService = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Export templates are read for the session company.
            List<DT_PostExcelTemp> list = DataService.GetPostExcelTemp(CompanyId);
            return list;
        }

        /// <summary>
        /// 获取模板内容
        /// </summary>
        /// <param name="ExpressId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<DT_PostExcelTempDetail> GetPostExcelTempDetail(int ExpressId)
        {
            Pages.Login(Session);
            DD_OrderData DataService = new DD_OrderData();
            // Template details are read by ExpressId only.
            List<DT_PostExcelTempDetail> list = DataService.GetPostExcelTempDetail(ExpressId);
            return list;
        }

        /// <summary>
        /// 获取Excel模板行设置
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<DT_PostExcelRow> GetPostExcelTempRow()
        {
            Pages.Login(Session);
            DD_OrderData DataService = new DD_OrderData();
            // Row settings are read without any company or express value.
            List<DT_PostExcelRow> list = DataService.GetPostExcelTempRow();
            return list;
        }

        /// <summary>
        /// 获取Excel模板编辑实体
        /// </summary>
        /// <param name="ExpressId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public DT_PostExcelTemp GetPostExcelTempModel(int ExpressId)
        {
            Pages.Login(Session);
            DD_OrderData DataService = new DD_OrderData();
            // The edit model is looked up by ExpressId only.
            DT_PostExcelTemp list = DataService.GetExcelTempModel(ExpressId);
            return list;
        }

        /// <summary>
        /// 保存导出模板
        /// </summary>
        /// <param name="model"></param>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void SavePostExcelTemp(DT_PostExcelTemp model,List<DT_PostExcelTempDetail> list)
        {
            Pages.Login(Session);
            DD_OrderData DataService = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The session company overwrites the posted CompanyId.
            model.CompanyId = CompanyId;
            // SavePostExcelTemp returns the template id that the detail rows are tied to.
            int ExcelId = DataService.SavePostExcelTemp(model);
            // Existing detail rows are removed before the posted ones are saved, so the list
            // replaces them; a null list leaves the template with no details.
            DataService.DeleteExcelTempDetail(ExcelId);
            if (list!=null)
            {
                int SortNo = 1;
                foreach (DT_PostExcelTempDetail item in list)
                {
                    item.ExcelId = ExcelId;
                    // Each detail's Id is reset to 0 and SortNo follows list order, so three
                    // posted columns get SortNo 1, 2 and 3 whatever SortNo they arrived with.
                    item.Id = 0;
                    item.SortNo = SortNo;
                    DataService.SavePostExcelTempDetail(item);
                    SortNo++;

                }
            }
        }

        /// <summary>
        /// 删除导出模板
        /// </summary>
        /// <param name="ExcelId"></param>
        [WebMethod(EnableSession = true)]
        public void DeletePostExcelTemp(int ExcelId)
        {
            Pages.Login(Session);
            DD_OrderData DataService = new DD_OrderData();
            // The template is deleted by ExcelId only.
            DataService.DeletePostExcelTemp(ExcelId);
        }

        #endregion

        #region 部门
        /// <summary>
        /// 获取可用部门列表
        /// </summary>
        /// <param name="DeptType"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_DepartMent> GetDepartList(string DeptType)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            JC_DepartMentService DataService = new JC_DepartMentService();
            // Departments are read for the session company and the given DeptType.
            List<JC_DepartMent> list = DataService.GetDepartList(CompanyId,DeptType);
            return list;
        }
        #endregion

        #region 营销工具数据录入

        /// <summary>
        /// 保存店铺数据
        /// </summary>
        /// <param name="Model"></param>
        [WebMethod(EnableSession = true)]
        public int SaveShopData(JC_ShopData Model)
        {
            Pages.Login(Session);
            DD_OrderData DataService = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // A null or 0 Id marks a new record, which gets the current time as InDate; an
            // existing record keeps the InDate it was sent with.
            if (Model.Id==null || Model.Id.Value==0)
            {
                Model.InDate = DateTime.Now;
            }
            // InName and InUserId come from Session on every save; Session["Name"] must be
            // present, since ToString is called on it directly.
            Model.InName = Session["Name"].ToString();
            Model.InUserId = Convert.ToInt32(Session["UserId"]);
            // Saving goes through the static BaseService.SaveShopData, whose returned id is passed
            // back to the caller.
            int Id = BaseService.SaveShopData(Model);
            return Id;
        }

        /// <summary>
        /// 删除店铺数据
        /// </summary>
        /// <param name="Id"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteShopData(int Id)
        {
            Pages.Login(Session);
            // The shop data row is deleted by Id only.
            BaseService.DeleteShopData(Id);
        }

        /// <summary>
        /// 分页获取店铺数据列表
        /// </summary>
        /// <param name="ShopId"></param>
        /// <param name="SDate"></param>
        /// <param name="EDate"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_ShopData>> GetListJC_ShopData(int ShopId, DateTime? SDate, DateTime? EDate
            , int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            RefParameterCollection refParameters = new RefParameterCollection();
            // A ShopId of 0 or below lists data for all shops.
            if (ShopId > 0)
            {
                refParameters.Add("ShopId", "=", ShopId, System.Data.DbType.Int32);
            }
            if (SDate.HasValue)
            {
                // SDate is a lower bound on InDate, inclusive.
                refParameters.Add("InDate", ">=", SDate, System.Data.DbType.DateTime);
            }


            if (EDate.HasValue)
            {
                // The end date covers its whole day, as in the other date-ranged lists here.
                refParameters.Add("InDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
            }
            JsonModel<List<JC_ShopData>> JMList = new JsonModel<List<JC_ShopData>>();

            int RowCount = 0;
            // Newest rows come first by Id.
            string OrderBy = "Id desc";
            // The static BaseService.GetListJC_ShopData fills RowCount through its out parameter,
            // copied into JMList next.
            JMList.DataSource = BaseService.GetListJC_ShopData(refParameters, PageIndex, PageSize, OrderBy, out RowCount);
            JMList.RowCount = RowCount;
            return JMList;
        }

        #endregion
    }
}
