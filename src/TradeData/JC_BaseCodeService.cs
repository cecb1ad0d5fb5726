/*
 * Data access for the shared dictionaries. Headers are read from JC_BaseCode. The detail entries
 * of a key are read through BaseService.GetPlatBaseCode and are saved or deleted row by row in
 * JC_BaseCodeDetail. Rows with CompanyId 0 act as system-wide entries: the header query returns
 * them alongside the company's own, and GetJC_BaseCodePTLX falls back to them when the company has
 * none.
 */
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>公共字典</summary>
    public partial class JC_BaseCodeService
    {
        public static List<JC_BaseCode> GetJC_BaseCode(int CompanyID, string ModuleName)
        {
            // Rows of company 0 come back together with the company's own rows, and a null or
            // empty ModuleName turns the module filter off. For example, (5, null) returns every
            // header of company 0 and company 5, ordered by Id.
            return DbHelper.Query<JC_BaseCode>("select * from JC_BaseCode where CompanyId in (0, @p0) and (@p1='' or ModuleName=@p1) order by Id", CompanyID, ModuleName ?? "");
        }

        public static List<JC_BaseCodeDetail> GetJC_BaseCodeDetail(int CompanyID, string KeyName)
        {
            return BaseService.GetPlatBaseCode(CompanyID, KeyName);
        }

        /// <summary>平台类型：公司自己没有时用系统的</summary>
        public static List<JC_BaseCodeDetail> GetJC_BaseCodePTLX(int CompanyID, string KeyName)
        {
            List<JC_BaseCodeDetail> list = BaseService.GetPlatBaseCode(CompanyID, KeyName);
            // The fallback to company 0 happens only when the company's list is empty, so a
            // company with even one entry of its own never sees the system entries.
            return list.Count > 0 ? list : BaseService.GetPlatBaseCode(0, KeyName);
        }

        public static void DeleteCodeDetail(int Code)
        {
            DbHelper.Execute("delete from JC_BaseCodeDetail where Id=@p0", Code);
        }

        /// <summary>保存一个字典的明细：新的加上，有的改掉</summary>
        public static void Save(int CompanyID, string KeyName, List<JC_BaseCodeDetail> ListModel)
        {
            if (ListModel == null) return;
            foreach (JC_BaseCodeDetail item in ListModel)
            {
                // Each item is stamped with the given company and key before saving, which
                // overwrites any values already on the item; DbHelper.Save is keyed on the Id
                // column.
                item.CompanyId = CompanyID;
                item.KeyName = KeyName;
                DbHelper.Save(item, "JC_BaseCodeDetail", "Id");
            }
        }

        public void DeleteKeyName(int CompanyId, string KeyName)
        {
            DbHelper.Execute("delete from JC_BaseCodeDetail where CompanyId=@p0 and KeyName=@p1", CompanyId, KeyName);
        }

        public int SaveBaseCode(JC_BaseCodeDetail model)
        {
            return DbHelper.Save(model, "JC_BaseCodeDetail", "Id");
        }
    }
}
