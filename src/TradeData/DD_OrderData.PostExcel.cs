/*
 * Reads and saves per-company Excel export templates for logistics providers, along with their
 * ordered column details and the table of available rows. Templates are found by CompanyId or
 * ExpressId, and their details are linked through ExcelId.
 */
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>物流商的 Excel 导出模板</summary>
    public partial class DD_OrderData
    {
        public List<DT_PostExcelTemp> GetPostExcelTemp(int CompanyId)
        {
            return DbHelper.Query<DT_PostExcelTemp>("select * from DT_PostExcelTemp where CompanyId=@p0 order by ExcelId", CompanyId);
        }

        /// <summary>物流服务的模板的列，按顺序</summary>
        public List<DT_PostExcelTempDetail> GetPostExcelTempDetail(int ExpressId)
        {
            // Joins through every template with this ExpressId, so if several templates share it
            // their columns are merged and sorted by SortNo.
            return DbHelper.Query<DT_PostExcelTempDetail>("select d.* from DT_PostExcelTempDetail d join DT_PostExcelTemp t on t.ExcelId=d.ExcelId where t.ExpressId=@p0 order by d.SortNo", ExpressId);
        }

        public List<DT_PostExcelRow> GetPostExcelTempRow()
        {
            return DbHelper.Query<DT_PostExcelRow>("select * from DT_PostExcelRow order by Id");
        }

        public DT_PostExcelTemp GetExcelTempModel(int ExpressId)
        {
            // When several templates share the ExpressId, the one with the lowest ExcelId is
            // returned.
            return DbHelper.First<DT_PostExcelTemp>("select * from DT_PostExcelTemp where ExpressId=@p0 order by ExcelId limit 1", ExpressId);
        }

        public int SavePostExcelTemp(DT_PostExcelTemp model)
        {
            return DbHelper.Save(model, "DT_PostExcelTemp", "ExcelId");
        }

        public void DeleteExcelTempDetail(int ExcelId)
        {
            DbHelper.Execute("delete from DT_PostExcelTempDetail where ExcelId=@p0", ExcelId);
        }

        public int SavePostExcelTempDetail(DT_PostExcelTempDetail model)
        {
            return DbHelper.Save(model, "DT_PostExcelTempDetail", "Id");
        }

        public void DeletePostExcelTemp(int ExcelId)
        {
            // Details are deleted before the template, so no detail rows are left pointing at a
            // removed ExcelId.
            DbHelper.Execute("delete from DT_PostExcelTempDetail where ExcelId=@p0; delete from DT_PostExcelTemp where ExcelId=@p0", ExcelId);
        }
    }
}
