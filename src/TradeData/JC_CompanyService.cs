/*
 * Maintains company rows in JC_Company, keyed by CompanyID, with separate updates for the state
 * and the per-order labour fee, a paged list filtered by a caller-built where clause, and a name
 * search. The three uniqueness checks share Exists, which counts companies other than the given
 * CompanyID that hold the value. Passing the company's own id lets an edit keep its current value
 * without reporting a clash.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>公司</summary>
    public partial class JC_CompanyService
    {
        public static int Save(JC_Company model)
        {
            return DbHelper.Save(model, "JC_Company", "CompanyID");
        }

        public static void Delete(int CompanyID)
        {
            DbHelper.Execute("delete from JC_Company where CompanyID=@p0", CompanyID);
        }

        public static void UpdateCompany(int CompanyID, int State)
        {
            DbHelper.Execute("update JC_Company set State=@p1 where CompanyID=@p0", CompanyID, State);
        }

        /// <summary>公司的人工费(每单)</summary>
        public static void UpdatePersonFee(int CompanyID, decimal PersonFee)
        {
            DbHelper.Execute("update JC_Company set PersonFee=@p1 where CompanyID=@p0", CompanyID, PersonFee);
        }

        public static JC_Company GetModel(int CompanyID)
        {
            return DbHelper.First<JC_Company>("select * from JC_Company where CompanyID=@p0", CompanyID);
        }

        public static List<JC_Company> GetListJC_Company(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<JC_Company>("select a.* from JC_Company a where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        public static List<JC_Company> GetCompanyList(string Name)
        {
            // Substring match built with the SQL || operator. A null Name becomes an empty string,
            // giving the pattern '%%', which matches every company with a non-null name.
            return DbHelper.Query<JC_Company>("select * from JC_Company where CompanyName like '%' || @p0 || '%' order by CompanyID", Name ?? "");
        }

        /// <summary>别的公司已用这个名称时为 true</summary>
        public static bool CheckCompanyName(int CompanyID, string CompanyName)
        {
            return Exists("CompanyName", CompanyID, CompanyName);
        }

        public static bool CheckSimpleName(int CompanyID, string SimpleName)
        {
            return Exists("SimpleName", CompanyID, SimpleName);
        }

        public static bool CheckCompanyCode(int CompanyID, string CompanyCode)
        {
            return Exists("CompanyCode", CompanyID, CompanyCode);
        }

        static bool Exists(string column, int CompanyID, string value)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_Company where " + column + "=@p1 and CompanyID<>@p0", CompanyID, value)) > 0;
        }
    }
}
