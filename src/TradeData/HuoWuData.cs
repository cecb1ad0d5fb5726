/*
 * Maintains the goods catalogue: a sort tree linked by ParentId, goods rows where State 1 marks
 * active ones, details with up to eight SKU columns, buy links and shop rows. The uniqueness
 * checks return counts of other rows, so any value above 0 means taken. Goods codes are built from
 * the English codes along the sort chain plus a next serial number. Stopping a goods is a State 0
 * update, allowed only at zero stock. BaseService adds a supplier lookup and properties with their
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>货物、分类、规格、购买链接和上架店铺</summary>
    public partial class HuoWuData
    {
        public List<HW_GoodsSortModel> GetGoodsSort(int CompanyId)
        {
            // A null ParentSort sorts as empty, followed by SortNo and then SortId.
            return DbHelper.Query<HW_GoodsSortModel>("select * from HW_GoodsSort where CompanyId=@p0 order by coalesce(ParentSort,''), SortNo, SortId", CompanyId);
        }

        public HW_GoodsSortModel GetSortModelModel(int SortId)
        {
            return DbHelper.First<HW_GoodsSortModel>("select * from HW_GoodsSort where SortId=@p0", SortId);
        }

        /// <summary>同一父分类下别的分类已用这个英文编码的个数</summary>
        public int IsGoodsEgCode(int CompanyId, int SortId, string EnglishCode, int ParentId)
        {
            // The match ignores case. SortId excludes the sort being edited, and ParentId 0
            // matches a top-level sort with a null parent.
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from HW_GoodsSort where CompanyId=@p0 and SortId<>@p1 and upper(EnglishCode)=upper(@p2) and coalesce(ParentId,0)=@p3", CompanyId, SortId, EnglishCode ?? "", ParentId));
        }

        public int SaveGoodsSort(HW_GoodsSortModel model)
        {
            return DbHelper.Save(model, "HW_GoodsSort", "SortId");
        }

        /// <summary>用这个分类的货物数</summary>
        public int IsSortGoods(int SortId)
        {
            // Stopped goods (State 0) are not counted.
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from HW_GoodsInfo where SortId=@p0 and State=1", SortId));
        }

        public void DeleteGoodsSort(int SortId, int CompanyId)
        {
            DbHelper.Execute("delete from HW_GoodsSort where SortId=@p0 and CompanyId=@p1", SortId, CompanyId);
        }

        public string GetGoodsSortName(int SortId)
        {
            return Convert.ToString(DbHelper.Scalar("select SortName from HW_GoodsSort where SortId=@p0", SortId));
        }

        /// <summary>分类从顶层起的英文编码，和这些编码开头的货物编号的下一个流水号</summary>
        public HW_GoodsCode GetGoodsCodeNew(int SortId, int CompanyId)
        {
            // Walks from the sort up to the root, with depth 0 being the sort itself, and joins
            // the codes root first: root A with child B gives AB. Only the starting sort is
            // checked against the company, and a null code adds nothing.
            string prefix = Convert.ToString(DbHelper.Scalar(@"with recursive p as (select SortId, ParentId, EnglishCode, 0 as depth from HW_GoodsSort where SortId=@p0 and CompanyId=@p1
                union all select s.SortId, s.ParentId, s.EnglishCode, p.depth+1 from HW_GoodsSort s join p on s.SortId=p.ParentId)
                select string_agg(coalesce(EnglishCode,''), '' order by depth desc) from p", SortId, CompanyId));
            // An unknown sort, or codes that are all empty, return null.
            if (string.IsNullOrEmpty(prefix)) return null;
            // Among goods whose code starts with the prefix, ignoring case, the prefix is cut off,
            // the leading digits are read, and 1 is added to the largest. Example: prefix AB with
            // AB007 and AB012X gives 13; with no numbered codes the result is 1.
            int next = Convert.ToInt32(DbHelper.Scalar(@"select coalesce(max(substring(GoodsCode from '^[0-9]+')::int), 0) + 1 from
                (select substring(GoodsCode from length(@p1) + 1) as GoodsCode from HW_GoodsInfo where CompanyId=@p0 and upper(GoodsCode) like upper(@p1) || '%') t", CompanyId, prefix));
            // GoodsCode carries the prefix and SortCode the number; the two are not joined here.
            return new HW_GoodsCode { GoodsCode = prefix, SortCode = next };
        }

        public HW_GoodsCode GetGoodsCodeForTM(int SortId, int CompanyId)
        {
            return GetGoodsCodeNew(SortId, CompanyId);
        }

        public HW_GoodsCode GetGoodsCode(int SortId)
        {
            // The company is read from the sort. A missing sort gives company 0, and so a null
            // result.
            return GetGoodsCodeNew(SortId, Convert.ToInt32(DbHelper.Scalar("select CompanyId from HW_GoodsSort where SortId=@p0", SortId) ?? 0));
        }

        /// <summary>货物规格的最大型号("" 没有规格时)</summary>
        public string GetDetailCode(int GoodsId)
        {
            return Convert.ToString(DbHelper.Scalar("select max(TypeCode) from HW_GoodsDetail where GoodsId=@p0", GoodsId));
        }

        const string GoodsList = "select * from (select a.*, s.SupplierName, (select string_agg(j.SupplierName, ',') from JC_SupplierGoods sg join JC_Supplier j on j.SupplierId=sg.SupplierId where sg.GoodsId=a.GoodsId) as SupplierId from HW_GoodsInfo a left join JC_Supplier s on s.SupplierId=a.Supplier) a"
            + " where {where} and (@p1='' or exists (select 1 from HW_GoodsDetail d where d.GoodsId=a.GoodsId and @p1 in (d.SKU1, d.SKU2, d.SKU3, d.SKU4, d.SKU5, d.SKU6, d.SKU7, d.SKU8)))"
            + " and (@p2<>1 or dbo.GetGoodsNum(a.GoodsId)>0) and (@p2<>2 or dbo.GetGoodsNum(a.GoodsId)<=0)";

        /// <summary>货物分页；skuname 是要找的 SKU，IsKC 1 只要有库存的，2 只要没库存的</summary>
        public List<HW_Goods> GetListHW_GoodsInfoNew(int CompanyId, string skuname, int IsKC, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // Arguments bind in order to @p0, @p1 and @p2, so CompanyId, skuname and IsKC must
            // stay in this order.
            return DbHelper.QueryPage<HW_Goods>(GoodsList, where, Sort, PageIndex, PageSize, out RowCount, CompanyId, skuname ?? "", IsKC);
        }

        public List<HW_Goods> GetListHW_GoodsInfoNewForTM(int CompanyId, string skuname, int IsKC, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            return GetListHW_GoodsInfoNew(CompanyId, skuname, IsKC, where, PageIndex, PageSize, Sort, out RowCount);
        }

        /// <summary>一组货物(逗号分隔的 id)的规格</summary>
        public List<HW_GoodsDetail> GetGoodsDetailList(string GoodsIds)
        {
            RefParameterCollection where = new RefParameterCollection();
            where.Add("GoodsId", "in", GoodsIds, DbType.String);
            // GoodsIds is passed as one string for an in condition.
            return DbHelper.Query<HW_GoodsDetail>("select * from HW_GoodsDetail where {where} order by GoodsId, TypeCode, DetailId", where);
        }

        /// <summary>公司里别的货物已用这个编号的个数</summary>
        public int IsGoodsCode(int CompanyId, int GoodsId, string GoodsCode)
        {
            // Only active goods count, and GoodsId excludes the goods being edited.
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from HW_GoodsInfo where CompanyId=@p0 and GoodsId<>@p1 and GoodsCode=@p2 and State=1", CompanyId, GoodsId, GoodsCode ?? ""));
        }

        /// <summary>公司里别的规格已用这个 SKU 的个数</summary>
        public int IsGoodsSKU(int CompanyId, int DetailId, string SKU)
        {
            // Looks for an exact match against any of the eight SKU columns, in active goods only,
            // excluding the detail being edited.
            return Convert.ToInt32(DbHelper.Scalar(@"select count(*) from HW_GoodsDetail d join HW_GoodsInfo g on g.GoodsId=d.GoodsId where g.CompanyId=@p0 and g.State=1 and d.DetailId<>@p1
                and @p2 in (d.SKU1, d.SKU2, d.SKU3, d.SKU4, d.SKU5, d.SKU6, d.SKU7, d.SKU8)", CompanyId, DetailId, SKU ?? ""));
        }

        /// <summary>已被别的规格用了的 SKU，每个写成"X已经存在；"</summary>
        public string IsSKU(int CompanyId, int DetailId, params string[] SKUs)
        {
            // Empty strings are skipped. With A taken and B free, the result is A已经存在；, and an
            // empty result means every SKU is free.
            return string.Concat(SKUs.Where(s => s != "" && IsGoodsSKU(CompanyId, DetailId, s) > 0).Select(s => s + "已经存在；"));
        }

        public int SaveGoodsInfo(HW_Goods model)
        {
            // A null State becomes 1, which marks the goods active.
            model.State = model.State ?? 1;
            return DbHelper.Save(model, "HW_GoodsInfo", "GoodsId");
        }

        public int SaveGoodsInfoForTM(HW_Goods model)
        {
            return SaveGoodsInfo(model);
        }

        public int SaveGoodsDetail(HW_GoodsDetail model)
        {
            return DbHelper.Save(model, "HW_GoodsDetail", "DetailId");
        }

        public HW_Goods GetGoodsModel(int GoodsId)
        {
            // The supplier name comes from the Supplier column and is null when no supplier
            // matches.
            return DbHelper.First<HW_Goods>("select a.*, s.SupplierName from HW_GoodsInfo a left join JC_Supplier s on s.SupplierId=a.Supplier where a.GoodsId=@p0", GoodsId);
        }

        public List<HW_GoodsDetail> GetGoodsDetail(int GoodsId)
        {
            return DbHelper.Query<HW_GoodsDetail>("select * from HW_GoodsDetail where GoodsId=@p0 order by TypeCode, DetailId", GoodsId);
        }

        /// <summary>货物各规格最早的一批库存(带库位编码)</summary>
        public List<HW_GoodsInList> GetFirstGoodsInList(int GoodsId)
        {
            // distinct on keeps the first row per DetailId in InId order, which is the oldest lot
            // even if it is empty. Details with no lots are absent.
            return DbHelper.Query<HW_GoodsInList>(@"select distinct on (l.DetailId) l.*, p.PostionCode from HW_GoodsInList l join HW_GoodsDetail d on d.DetailId=l.DetailId
                left join CK_StorePostion p on p.PostionId=l.PostionId where d.GoodsId=@p0 order by l.DetailId, l.InId", GoodsId);
        }

        /// <summary>货物的一批库存(入库时没算进规格库存的)</summary>
        public int SaveGoodsInList(HW_GoodsInList model)
        {
            // SaveGoodsInInnerIn pairs this call with AddStock; called alone, it leaves the detail
            // and goods totals as they were.
            return DbHelper.Save(model, "HW_GoodsInList", "InId");
        }

        public int SaveGoodsInListNew(HW_GoodsInList model)
        {
            return SaveGoodsInList(model);
        }

        public int SaveBuyLink(HW_BuyLink model)
        {
            return DbHelper.Save(model, "HW_BuyLink", "LinkId");
        }

        public List<HW_BuyLink> GetGoodsBuyLink(int GoodsId)
        {
            return DbHelper.Query<HW_BuyLink>("select * from HW_BuyLink where GoodsId=@p0 order by LinkId", GoodsId);
        }

        public void DeleteBuyLink(int LinkId)
        {
            DbHelper.Execute("delete from HW_BuyLink where LinkId=@p0", LinkId);
        }

        public void DeleteShop(int GoodsId)
        {
            DbHelper.Execute("delete from HW_Shop where GoodsId=@p0", GoodsId);
        }

        public int SaveShop(HW_Shop model)
        {
            return DbHelper.Save(model, "HW_Shop", "Id");
        }

        public List<HW_Shop> GetGoodsShop(int GoodsId)
        {
            return DbHelper.Query<HW_Shop>("select * from HW_Shop where GoodsId=@p0", GoodsId);
        }

        /// <summary>停用货物；还有库存时不停用，返回库存数</summary>
        public int DeleteGoodsInfo(int GoodsId)
        {
            // Stock is the sum of the details' GoodsNum. A positive sum is returned and nothing is
            // stopped; a return of 0 means the goods was set to State 0.
            int num = Convert.ToInt32(DbHelper.Scalar("select coalesce(sum(GoodsNum),0) from HW_GoodsDetail where GoodsId=@p0", GoodsId));
            if (num > 0) return num;
            DbHelper.Execute("update HW_GoodsInfo set State=0 where GoodsId=@p0", GoodsId);
            return 0;
        }

        public void DeleteGoodsDetail(int DetailId)
        {
            // Lots are deleted before the detail they belong to.
            DbHelper.Execute("delete from HW_GoodsInList where DetailId=@p0; delete from HW_GoodsDetail where DetailId=@p0", DetailId);
        }

        /// <summary>公司里这个编号的货物，没有时 0</summary>
        public static int GetGoodsId(int CompanyId, string GoodsCode)
        {
            // Matches goods in any State.
            return Convert.ToInt32(DbHelper.Scalar("select GoodsId from HW_GoodsInfo where CompanyId=@p0 and GoodsCode=@p1 limit 1", CompanyId, GoodsCode ?? "") ?? 0);
        }
    }

    public partial class BaseService
    {
        /// <summary>公司里这个名称的供应商 id，没有时为 0</summary>
        public static int GetSupplierId(int CompanyId, string SupplierName)
        {
            // Duplicate names give the lowest id.
            return Convert.ToInt32(DbHelper.Scalar("select SupplierId from JC_Supplier where CompanyId=@p0 and SupplierName=@p1 order by SupplierId limit 1", CompanyId, SupplierName) ?? 0);
        }

        public List<JC_Property> GetPropertyList(int CompanyId)
        {
            // Loads the values of all the company's properties in one query and gives each
            // property the values carrying its Id; a property with none gets an empty list.
            List<JC_Property> list = DbHelper.Query<JC_Property>("select * from JC_Property where CompanyId=@p0 order by Id", CompanyId);
            List<JC_PropertyDetail> details = DbHelper.Query<JC_PropertyDetail>("select * from JC_PropertyDetail where PropertyId in (select Id from JC_Property where CompanyId=@p0) order by Id", CompanyId);
            foreach (JC_Property model in list) model.DetailList = details.FindAll(d => d.PropertyId == model.Id);
            return list;
        }

        public List<JC_PropertyDetail> GetPropertyDetailList(int PropertyId)
        {
            return DbHelper.Query<JC_PropertyDetail>("select * from JC_PropertyDetail where PropertyId=@p0 order by Id", PropertyId);
        }

        public void DeleteProperty(int CompanyId, int Id)
        {
            // Values are deleted before the property, and both deletes are limited to the company.
            DbHelper.Execute("delete from JC_PropertyDetail where PropertyId=@p1 and CompanyId=@p0; delete from JC_Property where Id=@p1 and CompanyId=@p0", CompanyId, Id);
        }

        /// <summary>保存属性和它的值</summary>
        public int SaveProperty(JC_Property model)
        {
            int id = DbHelper.Save(model, "JC_Property", "Id");
            foreach (JC_PropertyDetail item in model.DetailList ?? new List<JC_PropertyDetail>())
            {
                // Before saving, each value gets Id 0, the saved property's id and the property's
                // company.
                item.Id = 0;
                item.PropertyId = id;
                item.CompanyId = model.CompanyId;
                SavePropertyDetail(item);
            }
            return id;
        }

        public int SavePropertyDetail(JC_PropertyDetail model)
        {
            return DbHelper.Save(model, "JC_PropertyDetail", "Id");
        }

        public void DeletePropertyDetail(int Id)
        {
            DbHelper.Execute("delete from JC_PropertyDetail where Id=@p0", Id);
        }
    }
}
