/*
 * Maintains departments in JC_DepartMent, keyed by DeptId, and their user links in JC_DeptUser.
 * Delete removes the links before the department row in a single command. SaveDeptUser replaces
 * the links wholesale, and the two Check methods count other departments with the same name or
 * code, leaving out the given DeptId.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>部门</summary>
    public partial class JC_DepartMentService
    {
        public static int Save(JC_DepartMent model)
        {
            return DbHelper.Save(model, "JC_DepartMent", "DeptId");
        }

        public static void Delete(int DeptId)
        {
            // The link rows are deleted first, so no JC_DeptUser row is left pointing at the
            // removed department.
            DbHelper.Execute("delete from JC_DeptUser where DeptId=@p0; delete from JC_DepartMent where DeptId=@p0", DeptId);
        }

        public static List<JC_DepartMent> GetListJC_DepartMent(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<JC_DepartMent>("select * from JC_DepartMent where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        /// <summary>别的部门已用这个名称时为 true</summary>
        public static bool CheckDeptName(int DeptID, string DeptName)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_DepartMent where DeptName=@p1 and DeptId<>@p0", DeptID, DeptName)) > 0;
        }

        public static bool CheckDeptCode(int DeptID, string DeptCode)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_DepartMent where DeptCode=@p1 and DeptId<>@p0", DeptID, DeptCode)) > 0;
        }

        /// <summary>部门的管理人员换成 ListModel(Id 是人员 id)</summary>
        public static void SaveDeptUser(int DeptID, List<BaseModel> ListModel)
        {
            // This replaces rather than merges: all existing links are deleted before the inserts,
            // so a null or empty list leaves the department with no users. Only each item's Id is
            // read.
            DbHelper.Execute("delete from JC_DeptUser where DeptId=@p0", DeptID);
            foreach (BaseModel item in ListModel ?? new List<BaseModel>())
            {
                DbHelper.Execute("insert into JC_DeptUser (DeptId, UserId) values (@p0, @p1)", DeptID, item.Id);
            }
        }

        public List<JC_DepartMent> GetDepartList(int CompanyId, string DeptType)
        {
            // A null or empty DeptType turns the type filter off, so every department of the
            // company is returned.
            return DbHelper.Query<JC_DepartMent>("select * from JC_DepartMent where CompanyId=@p0 and (@p1='' or DeptType=@p1) order by DeptId", CompanyId, DeptType ?? "");
        }
    }
}
