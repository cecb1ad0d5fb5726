/*
 * Serves statistical reports. Report definitions and their ordered columns come through DbHelper,
 * while report rows come from running a ready-made SQL text against SQL Server through
 * SqlServer.Table.
 */
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>统计报表：报表和它的列(JC_Report、JC_RepoartCols)，报表的数据</summary>
    public partial class BaseService
    {
        /// <summary>报表的数据：给定的 SQL Server 查询(值已写在里面)</summary>
        public DataTable GetReportData(string sql)
        {
            // The text runs exactly as given, with no parameters.
            return SqlServer.Table(sql);
        }

        public static JC_Report GetReportModel(int ReportId)
        {
            return DbHelper.First<JC_Report>("select * from JC_Report where ReportId=@p0", ReportId);
        }

        /// <summary>报表的列，按顺序</summary>
        public List<JC_RepoartCols> GetRepoartColsList(int ReportId)
        {
            // Id breaks ties among columns with equal SortNo.
            return DbHelper.Query<JC_RepoartCols>("select * from JC_RepoartCols where ReportId=@p0 order by SortNo, Id", ReportId);
        }

        public List<JC_Report> GetReportList()
        {
            return DbHelper.Query<JC_Report>("select * from JC_Report order by ReportId");
        }
    }
}
