/*
 * Maintains user records in JC_UserInfo, keyed by UserId, which are saved either as JC_UserInfo or
 * as JC_UserInfoNew into the same table. Delete sets State to 0 instead of removing the row, so
 * GetModel still returns a stopped user. The lists take caller-built where clauses. The three
 * Check methods share Exists, which counts users other than the given one that hold a name, code
 * or login value.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>人员</summary>
    public partial class JC_UserInfoService
    {
        public List<JC_UserInfo> GetUserInfoList(RefParameterCollection where)
        {
            return DbHelper.Query<JC_UserInfo>("select * from JC_UserInfo where {where} order by UserId", where);
        }

        public static int Save(JC_UserInfo model)
        {
            return DbHelper.Save(model, "JC_UserInfo", "UserId");
        }

        public static int SaveUserInfoForTM(JC_UserInfoNew model)
        {
            return DbHelper.Save(model, "JC_UserInfo", "UserId");
        }

        /// <summary>人员停用(State 0)，不删记录</summary>
        public static void Delete(int UserId)
        {
            DbHelper.Execute("update JC_UserInfo set State=0 where UserId=@p0", UserId);
        }

        public static JC_UserInfo GetModel(int UserId)
        {
            return DbHelper.First<JC_UserInfo>("select * from JC_UserInfo where UserId=@p0", UserId);
        }

        public static List<JC_UserInfo> GetListJC_UserInfo(int DeptID, RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            // DeptID is passed as an extra argument for @p0, and a value of 0 turns the department
            // filter off.
            return DbHelper.QueryPage<JC_UserInfo>("select * from JC_UserInfo where {where} and (@p0=0 or DeptId=@p0)", where, OrderBy, PageIndex, PageSize, out RowCount, DeptID);
        }

        public static List<JC_UserInfoNew> GetListJC_UserInfoForTM(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<JC_UserInfoNew>("select a.* from JC_UserInfo a where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        public static void SaveUserWork(JC_UserInfoNew model)
        {
            // Only WorkDesc is written; every other field of model is ignored.
            DbHelper.Execute("update JC_UserInfo set WorkDesc=@p1 where UserId=@p0", model.UserId, model.WorkDesc);
        }

        /// <summary>别人已用这个姓名时为 true</summary>
        public static bool CheckName(int UserID, string Name)
        {
            return Exists("Name", UserID, Name);
        }

        public static bool CheckUserCode(int UserID, string UserCode)
        {
            return Exists("UserCode", UserID, UserCode);
        }

        public static bool CheckUserName(int UserID, string UserName)
        {
            return Exists("UserName", UserID, UserName);
        }

        static bool Exists(string column, int UserID, string value)
        {
            // column is concatenated into the SQL text, while the value and the excluded UserId
            // are bound. There is no State filter, so stopped users still count. For example,
            // CheckUserName(12, "li") is true when any user other than 12 has UserName li.
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_UserInfo where " + column + "=@p1 and UserId<>@p0", UserID, value)) > 0;
        }
    }
}
