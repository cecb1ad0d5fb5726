/*
 * Script-callable web service for leave requests: applying, fetching, department and company
 * approval, filtered listing and counting. Each leave method first passes the session to
 * Pages.Login, then uses BaseService for storage. The code treats State 0 as waiting for the
 * department approver, 1 as waiting for the company approver and 2 as closed. Saving or approving
 * writes the row first and then saves a JC_OpenMess notice for whoever acts next. GetListOA_Leave
 * builds a RefParameterCollection in which parentheses inside field names group the OR terms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing.Imaging;
using System.Web;
using System.Web.Services;
using Newtonsoft.Json;
using NetLibrary.Data;
using TradeData;
using TradeModel;

namespace TradeManage.SysManage
{
    /// <summary>
    /// Manage 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class OA_Manage : System.Web.Services.WebService
    {

        /// <summary>
        /// HelloWorld uses no session and skips the Pages.Login step that the leave methods run
        /// first.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        [WebMethod(EnableSession = true)]
        public int SaveLeave(OA_Leave model)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            // Sets InDate to the current time when the client sent none.
            if (model.InDate == null)
                model.InDate = DateTime.Now;
            int id = bs.SaveLeave(model);
            string content=model.InName+"有一个请假"+model.Days+"天申请需要你审批,请尽快在请假管理里审批";
            JC_OpenMess message = new JC_OpenMess();
            // The notice goes to the department approver when one is set, otherwise to the company
            // approver; on a null int? the > 0 test is false, so a null falls through to the next
            // branch.
            if (model.DeptUserId > 0 && model.DeptUserId != null)
                message.UserId = model.DeptUserId;
            else if(model.CompanyUserId>0 && model.CompanyUserId!=null)
                message.UserId =model.CompanyUserId;
            message.UserType = "p";
            message.Content = content;
            message.IsRead = 0;
            message.OpenDate = DateTime.Now;
            // Saved only after SaveLeave has returned the new id.
            BaseService.SaveOpenMess(message);
            return id;
        }
        [WebMethod(EnableSession = true)]
        public OA_Leave GetLeaveModel(int Id)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            OA_Leave oa = null;
            oa = bs.GetLeaveModel(Id);
            return oa;
        }
        [WebMethod(EnableSession = true)]
        public int SaveLeaveDeptCheck(OA_Leave model)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            int id = bs.SaveLeaveCheck(model);
            int userID = 0;
            string content = "";
            // State 1 forwards the request to the company approver, and CompanyUserId.Value throws
            // if that value is null. State 2 closes the request and tells the applicant whether
            // DeptAgree was 1 or 0.
            if (model.State==1)
            {
                userID = model.CompanyUserId.Value;
                content = model.InName + "有一个请假" + model.Days + "天申请需要你审批,请尽快在请假管理里审批";
            }
            else if (model.State == 2)
            {
                userID = model.InUserId.Value;
                if (model.DeptAgree == 1)
                    content = "部门经理已经批准了你的一个请假" + model.Days + "天的申请";
                else if (model.DeptAgree == 0)
                    content = "部门经理没有同意你的一个请假" + model.Days + "天的申请";
            }
            // For any other State the notice is still saved, with UserId 0 and empty content.
            BaseService.SaveOpenMess(new JC_OpenMess() { UserId = userID, UserType = "p", Content = content, IsRead = 0, OpenDate = DateTime.Now });
            return id;
        }
        [WebMethod(EnableSession = true)]
        public int SaveLeaveCompanyCheck(OA_Leave model)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            // State is forced to 2 before saving, so a company decision always closes the request,
            // whatever State the client sent.
            model.State = 2;
            int id = bs.SaveCompanyCheck(model);
            int userID = 0;
            string content = "";
            userID = model.InUserId.Value;
            // Only CompanyAgree values of 1 or 0 choose a text; any other value leaves the content
            // empty.
            if (model.CompanyAgree == 1)
                content = "领导批准了你的一个请假" + model.Days + "天的申请";
            else if (model.CompanyAgree == 0)
                content = "领导没有同意你的一个请假" + model.Days + "天的申请";
            BaseService.SaveOpenMess(new JC_OpenMess() { UserId = userID, UserType = "p", Content = content, IsRead = 0, OpenDate = DateTime.Now });
            return id;
        }

        [WebMethod(EnableSession = true)]
        public JsonModel<List<OA_Leave>> GetListOA_Leave(int Type, int State, string LeaveType, DateTime? Sdate, DateTime? Edate, string Title, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            // Convert.ToInt32 turns a missing session value into 0.
            int userID = Convert.ToInt32(Session["UserId"]);
            BaseService bs = new BaseService();
            RefParameterCollection percl = new RefParameterCollection();
            string order = "Id desc";
            // Passing -1, or any negative value, turns off the state filter.
            if(State>-1)
                percl.Add("State", "=", State, DbType.Int32);
            if (Title != "")
            {
                // The "(" in the field name and the ")" argument wrap both LIKE terms, giving
                // (InName like Title or Reason like Title) so the OR does not spill into the other
                // filters.
                percl.Add("(InName", "like", Title, DbType.String);
                percl.Add("Reason", "like", Title, "or", ")", DbType.String);
            }
            // Type 0 matches rows where the user is the applicant or either approver, 1 only the
            // applicant, and 2 only either approver; any other value adds no user filter.
            if (Type == 0)
            {
                percl.Add("(InUserId", "=", userID, DbType.Int32);
                percl.Add("DeptUserId", "=", userID, "or", DbType.Int32);
                percl.Add("CompanyUserId", "=", userID, "or", ")", DbType.Int32);
            }
            else if (Type == 1)
            {
                percl.Add("InUserId", "=", userID, DbType.Int32);
            }
            else if (Type==2)
            {
                percl.Add("(DeptUserId", "=", userID, DbType.Int32);
                percl.Add("CompanyUserId", "=", userID, "or", ")", DbType.Int32);
            }
            if (Sdate != null)
                percl.Add("SDate", ">=", Sdate, DbType.DateTime);
            // Edate is treated as a whole day: a value at midnight becomes "before the next
            // midnight", so leaves ending at any time that day are kept.
            if (Edate != null)
                percl.Add("EDate", "<", Edate.Value.AddDays(1), DbType.DateTime);
            JsonModel<List<OA_Leave>> jsonmodel = new JsonModel<List<OA_Leave>>();
            int count = 0;
            // count receives the total number of matching rows for paging, not just the rows on
            // this page.
            jsonmodel.DataSource=bs.GetListOA_Leave(percl, PageIndex, PageSize, order, out count);
            jsonmodel.RowCount = count;
            if(jsonmodel.DataSource!=null)
            {
                // A row gets the approval label when the user is its department approver at State
                // 0, or its company approver below State 2; every other row gets the view label.
                foreach(OA_Leave oa in jsonmodel.DataSource)
                {
                    if (oa.DeptUserId == userID && oa.State == 0)
                        oa.DoState = "审批";
                    else if (oa.CompanyUserId == userID && oa.State<2)
                        oa.DoState = "审批";
                    else
                        oa.DoState = "查看";
                }
            }
            return jsonmodel;
        }

        [WebMethod(EnableSession = true)]
        public List<OA_DeptCharge> GetLeaveCharge(int UserId)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            List<OA_DeptCharge> odclist=bs.GetLeaveCharge(UserId);
            return odclist;
        }
        [WebMethod(EnableSession = true)]
        public List<OA_DeptCharge> GetLeaveMasterCharge()
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            List<OA_DeptCharge> odclist = bs.GetLeaveMasterCharge();
            return odclist;
        }

        [WebMethod(EnableSession = true)]
        public List<OA_Leave> GetLeaveCount(DateTime? SDate, DateTime? EDate, string LeaveType, int CheckState)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            // Uses the same one-day shift as GetListOA_Leave so EDate covers a whole day; SDate is
            // passed unchanged.
            if (EDate != null)
                EDate = EDate.Value.AddDays(1);
            List<OA_Leave> leavelist=bs.GetLeaveCount(SDate, EDate, LeaveType,CheckState);
            return leavelist;
        }
        [WebMethod(EnableSession = true)]
        public List<OA_Leave> GetLeaveCountInfo(int UserId,DateTime? SDate, DateTime? EDate, string LeaveType, int CheckState)
        {
            Pages.Login(Session);
            BaseService bs = new BaseService();
            // Applies the same inclusive end-day shift before the per-user query.
            if (EDate != null)
                EDate = EDate.Value.AddDays(1);
            List<OA_Leave> leavelist = bs.GetLeaveCountInfo(UserId,SDate, EDate, LeaveType, CheckState);
            return leavelist;
        }
    }
}
