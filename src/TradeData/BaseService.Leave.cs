/*
 * Reads and writes leave requests and their two approval stages, and saves pop-up messages.
 * Department and company approval each update only State and their own agree field, so one stage
 * does not overwrite the other's decision. The count queries share the LeaveFilter text, and both
 * must pass its parameters @p0 to @p3 in the same order.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>请假和弹窗消息</summary>
    public partial class BaseService
    {
        public static int SaveOpenMess(JC_OpenMess model)
        {
            return DbHelper.Save(model, "JC_OpenMess", "Id");
        }

        public int SaveLeave(OA_Leave model)
        {
            return DbHelper.Save(model, "OA_Leave", "Id");
        }

        public OA_Leave GetLeaveModel(int Id)
        {
            return DbHelper.First<OA_Leave>("select * from OA_Leave where Id=@p0", Id);
        }

        /// <summary>部门审批：记下同意与否和下一步的状态</summary>
        public int SaveLeaveCheck(OA_Leave model)
        {
            // Only State and DeptAgree change; the other fields on model are not written.
            DbHelper.Execute("update OA_Leave set State=@p1, DeptAgree=@p2 where Id=@p0", model.Id, model.State, model.DeptAgree);
            // Returns 0 when model has no Id, and in that case the update matched no row.
            return model.Id ?? 0;
        }

        public int SaveCompanyCheck(OA_Leave model)
        {
            DbHelper.Execute("update OA_Leave set State=@p1, CompanyAgree=@p2 where Id=@p0", model.Id, model.State, model.CompanyAgree);
            return model.Id ?? 0;
        }

        public List<OA_Leave> GetListOA_Leave(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<OA_Leave>("select * from OA_Leave where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        /// <summary>人员所在部门的负责人</summary>
        public List<OA_DeptCharge> GetLeaveCharge(int UserId)
        {
            // Starts from the asker's own DeptId and lists every user linked to that department
            // through JC_DeptUser, with the department name.
            return DbHelper.Query<OA_DeptCharge>(@"select u.UserId, u.Name, d.DeptId, d.DeptName from JC_UserInfo me join JC_DeptUser du on du.DeptId=me.DeptId
                join JC_UserInfo u on u.UserId=du.UserId join JC_DepartMent d on d.DeptId=du.DeptId where me.UserId=@p0 order by u.UserId", UserId);
        }

        /// <summary>公司审批人：各公司的管理员</summary>
        public List<OA_DeptCharge> GetLeaveMasterCharge()
        {
            // Not scoped to a company; only admin rows with State above 0 are returned.
            return DbHelper.Query<OA_DeptCharge>("select UserId, Name, DeptId from JC_UserInfo where UserType='admin' and State>0 order by UserId");
        }

        /// <summary>
        /// Each part switches off when its argument is empty: a null date, an empty LeaveType, or
        /// CheckState -1. SDate must be at or after the start and before the end.
        /// </summary>
        const string LeaveFilter = " (@p0::timestamp is null or SDate>=@p0) and (@p1::timestamp is null or SDate<@p1) and (@p2='' or LeaveType=@p2) and (@p3=-1 or State=@p3)";

        /// <summary>期间内各人的请假次数(Num)和天数</summary>
        public List<OA_Leave> GetLeaveCount(DateTime? SDate, DateTime? EDate, string LeaveType, int CheckState)
        {
            // Rows are grouped by InUserId and InName together. Num is cast to int to fit the
            // model.
            return DbHelper.Query<OA_Leave>("select InUserId, InName, count(*)::int as Num, sum(Days) as Days from OA_Leave where" + LeaveFilter + " group by InUserId, InName order by InUserId",
                SDate, EDate, LeaveType ?? "", CheckState);
        }

        public List<OA_Leave> GetLeaveCountInfo(int UserId, DateTime? SDate, DateTime? EDate, string LeaveType, int CheckState)
        {
            // UserId goes last as @p4, so the shared filter keeps @p0 to @p3.
            return DbHelper.Query<OA_Leave>("select * from OA_Leave where InUserId=@p4 and" + LeaveFilter + " order by SDate",
                SDate, EDate, LeaveType ?? "", CheckState, UserId);
        }
    }
}
