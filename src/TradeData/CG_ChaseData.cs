/*
 * Reads and writes purchase orders (CG_Purchase), their lines (CG_PurchaseGoods), shipments
 * (CG_PurchasePost) and intake records. It also keeps each detail's in-transit count
 * (HW_GoodsDetail.GoodsInNum) in step. In-transit is raised through UpdateBuyInGoodsNum or
 * UpdateBuyInGoodsNumForTM, and lowered by a line's unreceived remainder (GoodsNum − InGoodsNum)
 * when an order or line is deleted. Paged queries fill a {where} placeholder from a
 * RefParameterCollection and pass their own values as @p0, @p1 and so on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>采购单：新建、审批、入库、异常、采购分配和采购计划；规格的 GoodsInNum 是采购在途数</summary>
    public partial class CG_ChaseData
    {
        /// <summary>公司今天已建的采购单数</summary>
        public int Get_CGOrderCode(int CompanyId)
        {
            // Counts orders whose InDate falls on or after the start of the database's current
            // date.
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from CG_Purchase where CompanyId=@p0 and InDate>=current_date", CompanyId));
        }

        /// <summary>货物的采购备注("" 没有时)</summary>
        public string GetGoodsRemark(int GoodsId)
        {
            return Convert.ToString(DbHelper.Scalar("select coalesce(Remark,'') from HW_GoodsInfo where GoodsId=@p0", GoodsId));
        }

        /// <summary>
        /// Template with {days} and {where} placeholders, filled by GetListCGGoodsInfoForTM.
        /// LeftNum uses stock + in-transit − planned.
        /// </summary>
        const string CGGoods = @"select a.GoodsId, b.DetailId, a.GoodsCode, a.GoodsOldCode, a.GoodsName, b.SKU1, b.TypeDesc, b.GoodsNum, b.GoodsInNum, b.GoodsPlanNum,
            isnull(b.GoodsNum,0)+isnull(b.GoodsInNum,0)-isnull(b.GoodsPlanNum,0) as LeftNum, {days} as DaysNum
            from (select g.*, s.SupplierName from HW_GoodsInfo g left join JC_Supplier s on s.SupplierId=g.Supplier where g.State=1) a join HW_GoodsDetail b on b.GoodsId=a.GoodsId where {where}";

        /// <summary>要采购的货物规格；IsDaysString 是按出库数算的几天用量</summary>
        public List<HW_CGGoods> GetListCGGoodsInfo(string IsDaysString, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            return GetListCGGoodsInfoForTM(IsDaysString, "", where, PageIndex, PageSize, Sort, out RowCount);
        }

        /// <summary>同上，BuyName 不空时只要分给这个采购员的货物</summary>
        public List<HW_CGGoods> GetListCGGoodsInfoForTM(string IsDaysString, string BuyName, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // An empty IsDaysString puts 0 in the days column. Otherwise its text goes into the
            // SQL with GoodsOutNum made null-safe, so "GoodsOutNum/30*7" becomes
            // "coalesce(b.GoodsOutNum,0)/30*7".
            string sql = CGGoods.Replace("{days}", IsDaysString == "" ? "0" : IsDaysString.Replace("GoodsOutNum", "coalesce(b.GoodsOutNum,0)"))
                + " and (@p0='' or exists (select 1 from CG_GoodsMate m where m.GoodsId=a.GoodsId and m.BuyerName like '%' || @p0 || '%'))";
            // An empty BuyName disables the buyer filter. Otherwise a goods row is kept only when
            // a CG_GoodsMate buyer name contains BuyName.
            return DbHelper.QueryPage<HW_CGGoods>(sql, where, Sort, PageIndex, PageSize, out RowCount, BuyName ?? "");
        }

        public CG_GoodsMate GetBuyName(int GoodsId)
        {
            // Takes the newest assignment by Id.
            return DbHelper.First<CG_GoodsMate>("select * from CG_GoodsMate where GoodsId=@p0 order by Id desc limit 1", GoodsId);
        }

        public int SavePurchase(CG_Purchase model)
        {
            return DbHelper.Save(model, "CG_Purchase", "ChaseId");
        }

        public int SavePurchaseForTM(CG_Purchase model)
        {
            return SavePurchase(model);
        }

        /// <summary>拆分：按 model 建一张新单(GoodsNum、GoodsMoney 是拆出的)，原单减掉这些；返回新单</summary>
        public int UpdatePurchaseForTM(CG_Purchase model)
        {
            // Read before the update. The copy keeps all of the original's other fields.
            CG_Purchase old = GetPurchaseModel(model.ChaseId.Value);
            // The original drops by the split amounts; for example 10 units/100 with a split of
            // 4/40 leaves 6/60.
            DbHelper.Execute("update CG_Purchase set GoodsNum=GoodsNum-@p1, GoodsMoney=GoodsMoney-@p2 where ChaseId=@p0", model.ChaseId, model.GoodsNum, model.GoodsMoney);
            // ChaseId is cleared so the copy is saved as a separate order holding 4/40, with a
            // fresh InDate.
            old.ChaseId = 0;
            old.GoodsNum = model.GoodsNum;
            old.GoodsMoney = model.GoodsMoney;
            old.InDate = DateTime.Now;
            return SavePurchase(old);
        }

        public int SavePurchaseGoods(CG_PurchaseGoods model)
        {
            return DbHelper.Save(model, "CG_PurchaseGoods", "Id");
        }

        public void UpdatePurchaseGoods(int Id, int GoodsNum)
        {
            // Only the line quantity changes; in-transit is not adjusted here.
            DbHelper.Execute("update CG_PurchaseGoods set GoodsNum=@p1 where Id=@p0", Id, GoodsNum);
        }

        /// <summary>规格的采购在途数加 Num</summary>
        public void UpdateBuyInGoodsNum(int DetailId, int Num)
        {
            // Num may be negative to lower the count. A null count is treated as 0.
            DbHelper.Execute("update HW_GoodsDetail set GoodsInNum=coalesce(GoodsInNum,0)+@p1 where DetailId=@p0", DetailId, Num);
        }

        /// <summary>采购单没入库的数量从在途数里减掉(审批未通过、差异入库)</summary>
        public void UpdateBuyInGoodsNum(int ChaseId)
        {
            DbHelper.Execute(@"update HW_GoodsDetail d set GoodsInNum=coalesce(d.GoodsInNum,0)-t.Num from
                (select GoodsDetailId, sum(coalesce(GoodsNum,0)-coalesce(InGoodsNum,0)) as Num from CG_PurchaseGoods where ChaseId=@p0 group by GoodsDetailId) t
                where d.DetailId=t.GoodsDetailId and t.Num>0", ChaseId);
        }

        /// <summary>在途数加 Num，并记下最近的采购价</summary>
        public void UpdateBuyInGoodsNumForTM(int DetailId, int Num, decimal? BuyMoney)
        {
            // A null BuyMoney keeps the stored price.
            DbHelper.Execute("update HW_GoodsDetail set GoodsInNum=coalesce(GoodsInNum,0)+@p1, Price=coalesce(@p2, Price) where DetailId=@p0", DetailId, Num, BuyMoney);
        }

        public int SavePurchasePost(CG_PurchasePost model)
        {
            return DbHelper.Save(model, "CG_PurchasePost", "Id");
        }

        public List<CG_PurchasePost> GetchasePostList(int ChaseId)
        {
            return DbHelper.Query<CG_PurchasePost>("select * from CG_PurchasePost where ChaseId=@p0 order by Id", ChaseId);
        }

        public List<CG_PurchasePost> GetchasePostListForTM(int ChaseId)
        {
            return GetchasePostList(ChaseId);
        }

        public void DeletechasePost(int Id)
        {
            DbHelper.Execute("delete from CG_PurchasePost where Id=@p0", Id);
        }

        /// <summary>导入的物流信息记到采购单(BuyCode)的快递(PostCode)上；返回记了几条</summary>
        public int SaveChasePost(string BuyCode, string PostCode, string PostInfo)
        {
            // Updates every shipment with this PostCode on any order carrying this BuyCode.
            return DbHelper.Execute("update CG_PurchasePost set PostInfo=@p2 where PostCode=@p1 and ChaseId in (select ChaseId from CG_Purchase where BuyCode=@p0)", BuyCode, PostCode, PostInfo);
        }

        /// <summary>
        /// NameType 3–6 choose which field Name is matched against. Any other NameType, or an empty
        /// Name, leaves the list unfiltered.
        /// </summary>
        const string PurchaseFilter = @" and (@p1='' or (@p0=3 and exists (select 1 from CG_PurchaseGoods g where g.ChaseId=a.ChaseId and g.GoodsCode like '%' || @p1 || '%'))
            or (@p0=4 and exists (select 1 from CG_PurchaseGoods g join HW_GoodsDetail d on d.DetailId=g.GoodsDetailId where g.ChaseId=a.ChaseId and d.SKU1 like '%' || @p1 || '%'))
            or (@p0=5 and exists (select 1 from CG_PurchaseGoods g join HW_GoodsDetail d on d.DetailId=g.GoodsDetailId join HW_GoodsInfo i on i.GoodsId=d.GoodsId where g.ChaseId=a.ChaseId and i.GoodsName like '%' || @p1 || '%'))
            or (@p0=6 and exists (select 1 from CG_PurchasePost p where p.ChaseId=a.ChaseId and p.PostCode like '%' || @p1 || '%'))
            or @p0 not in (3, 4, 5, 6))";

        /// <summary>采购单分页；NameType 3 货物编号、4 SKU、5 货物名称、6 快递单号按 Name 找</summary>
        public List<CG_Purchase> GetListCG_Purchase(int NameType, string Name, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            return DbHelper.QueryPage<CG_Purchase>("select a.* from CG_Purchase a where {where}" + PurchaseFilter, where, Sort, PageIndex, PageSize, out RowCount, NameType, Name ?? "");
        }

        public List<CG_Purchase> GetListCG_Purchase(RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // NameType 0 means no extra search filter.
            return GetListCG_Purchase(0, "", where, PageIndex, PageSize, Sort, out RowCount);
        }

        /// <summary>入库用的采购单分页：PostCode 快递单号，Goods 货物编号或名称</summary>
        public List<CG_Purchase> GetListCG_PurchaseNew(int CompanyId, string PostCode, string Goods, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // PostCode must match exactly. Goods matches an exact goods code or part of a goods
            // name, and an empty value skips that filter.
            return DbHelper.QueryPage<CG_Purchase>(@"select a.* from CG_Purchase a where a.CompanyId=@p0 and {where}
                and (@p1='' or exists (select 1 from CG_PurchasePost p where p.ChaseId=a.ChaseId and p.PostCode=@p1))
                and (@p2='' or exists (select 1 from CG_PurchaseGoods g join HW_GoodsDetail d on d.DetailId=g.GoodsDetailId join HW_GoodsInfo i on i.GoodsId=d.GoodsId
                    where g.ChaseId=a.ChaseId and (i.GoodsCode=@p2 or i.GoodsName like '%' || @p2 || '%')))", where, Sort, PageIndex, PageSize, out RowCount, CompanyId, PostCode ?? "", Goods ?? "");
        }

        const string PurchaseGoods = "select g.*, d.SKU1, d.TypeDesc from CG_PurchaseGoods g left join HW_GoodsDetail d on d.DetailId=g.GoodsDetailId";

        /// <summary>一组采购单(逗号分隔的 id)的货物</summary>
        public List<CG_PurchaseGoods> GetchaseGoodsList(string ChaseIds)
        {
            RefParameterCollection where = new RefParameterCollection();
            where.Add("g.ChaseId", "in", ChaseIds, DbType.String);
            return DbHelper.Query<CG_PurchaseGoods>(PurchaseGoods + " where {where} order by g.Id", where);
        }

        public List<CG_PurchaseGoods> GetPurchaseGoodsDeatil(int ChaseId)
        {
            return DbHelper.Query<CG_PurchaseGoods>(PurchaseGoods + " where g.ChaseId=@p0 order by g.Id", ChaseId);
        }

        /// <summary>期间内有入库记录的采购单</summary>
        public List<CG_ChaseInStore> GetChaseIds(int CompanyId, DateTime? SDate, DateTime? EDate)
        {
            // One day is added to EDate and compared with "<", so the whole end day is included. A
            // null bound is skipped, and only ChaseId is filled on the results.
            return DbHelper.Query<CG_ChaseInStore>(@"select distinct s.ChaseId from CG_ChaseInStore s join CG_Purchase p on p.ChaseId=s.ChaseId where p.CompanyId=@p0
                and (@p1::timestamp is null or s.InDate>=@p1) and (@p2::timestamp is null or s.InDate<@p2)", CompanyId, SDate, EDate?.AddDays(1));
        }

        public List<HW_RKErrorGoods> GetListCGError(RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            return DbHelper.QueryPage<HW_RKErrorGoods>(@"select a.Id, a.ChaseId, b.ChaseCode, a.GoodsDetailId as DetailId, i.GoodsCode, d.SKU1, a.GoodsNum, a.ErrorDesc, a.DoResult, a.InDate
                from CG_ChaseInStore a join CG_Purchase b on b.ChaseId=a.ChaseId left join HW_GoodsDetail d on d.DetailId=a.GoodsDetailId left join HW_GoodsInfo i on i.GoodsId=d.GoodsId where {where}", where, Sort, PageIndex, PageSize, out RowCount);
        }

        /// <summary>规格有库存的库位编码</summary>
        public string GetPostionDesc(int DetailId)
        {
            // Unlike GetPurchaseGoodsTable, only batches that still hold goods count.
            return Convert.ToString(DbHelper.Scalar("select string_agg(distinct p.PostionCode, ',') from HW_GoodsInList l join CK_StorePostion p on p.PostionId=l.PostionId where l.DetailId=@p0 and l.GoodsNum>0", DetailId));
        }

        public CG_Purchase GetPurchaseModel(int ChaseId)
        {
            return DbHelper.First<CG_Purchase>("select * from CG_Purchase where ChaseId=@p0", ChaseId);
        }

        /// <summary>
        /// BuyNum and OldBuyNum both start as the ordered quantity.
        /// </summary>
        const string SPLines = @"select g.Id, g.GoodsDetailId as DetailId, d.GoodsId, i.GoodsCode, i.GoodsName, d.SKU1, d.TypeDesc, d.GoodsNum, d.GoodsInNum, d.GoodsPlanNum,
            g.GoodsNum as BuyNum, g.GoodsNum as OldBuyNum, g.GoodsPrice as BuyMoney, g.InGoodsNum
            from CG_PurchaseGoods g join HW_GoodsDetail d on d.DetailId=g.GoodsDetailId join HW_GoodsInfo i on i.GoodsId=d.GoodsId where g.ChaseId=@p0 order by g.Id";

        /// <summary>采购单的货物(BuyNum 采购数，InGoodsNum 已入库数)</summary>
        public List<HW_GoodsSPDetail> GetPurchaseGoodsList(int ChaseId)
        {
            return DbHelper.Query<HW_GoodsSPDetail>(SPLines, ChaseId);
        }

        public List<HW_GoodsSPDetail> GetPurchaseGoodsListNew(int ChaseId)
        {
            return GetPurchaseGoodsList(ChaseId);
        }

        public List<HW_GoodsCGDetail> GetPurchaseGoodsForTM(int ChaseId)
        {
            return DbHelper.Query<HW_GoodsCGDetail>(@"select g.GoodsDetailId as DetailId, g.GoodsCode, d.SKU1, d.TypeDesc, g.GoodsNum, g.InGoodsNum
                from CG_PurchaseGoods g join HW_GoodsDetail d on d.DetailId=g.GoodsDetailId where g.ChaseId=@p0 order by g.Id", ChaseId);
        }

        /// <summary>采购单的入库记录；DetailId、State 为 0 时不限</summary>
        public List<CG_ChaseInStore> GetChaseInStoreList(int ChaseId, int DetailId, int State)
        {
            // Passing 0 for DetailId or State turns that filter off.
            return DbHelper.Query<CG_ChaseInStore>("select * from CG_ChaseInStore where ChaseId=@p0 and (@p1=0 or GoodsDetailId=@p1) and (@p2=0 or State=@p2) order by Id", ChaseId, DetailId, State);
        }

        public List<CG_ChaseInStoreDetail> GetChaseInStoreList(int ChaseId)
        {
            return DbHelper.Query<CG_ChaseInStoreDetail>(@"select s.*, i.GoodsCode, i.GoodsName, d.SKU1 from CG_ChaseInStore s left join HW_GoodsDetail d on d.DetailId=s.GoodsDetailId
                left join HW_GoodsInfo i on i.GoodsId=d.GoodsId where s.ChaseId=@p0 order by s.Id", ChaseId);
        }

        /// <summary>删掉采购单(记为删除)，没入库的在途数还原</summary>
        public void DeletePurchase(int ChaseId)
        {
            // In-transit is restored before the order is flagged. The rows stay in place with
            // IsDelete set to 1.
            UpdateBuyInGoodsNum(ChaseId);
            DbHelper.Execute("update CG_Purchase set IsDelete=1 where ChaseId=@p0", ChaseId);
        }

        /// <summary>删掉采购单的一种货物，没入库的在途数还原</summary>
        public void DeletePurchaseGoods(int Id)
        {
            // Two statements in one call. The in-transit remainder is subtracted only while the
            // line is not fully received, and the line is deleted either way.
            DbHelper.Execute(@"update HW_GoodsDetail d set GoodsInNum=coalesce(d.GoodsInNum,0)-(coalesce(g.GoodsNum,0)-coalesce(g.InGoodsNum,0)) from CG_PurchaseGoods g
                where g.Id=@p0 and d.DetailId=g.GoodsDetailId and coalesce(g.GoodsNum,0)>coalesce(g.InGoodsNum,0); delete from CG_PurchaseGoods where Id=@p0", Id);
        }

        public void CheckPurchase(int ChaseId, string Remark, string CheckContent, int State)
        {
            // Writes the approval fields only; no counters change here. Null texts are stored as
            // empty strings.
            DbHelper.Execute("update CG_Purchase set State=@p3, Remark=@p1, CheckContent=@p2 where ChaseId=@p0", ChaseId, Remark ?? "", CheckContent ?? "", State);
        }

        public void UpdateChaseRemark(int ChaseId, string ErrorInfo, string Remark)
        {
            DbHelper.Execute("update CG_Purchase set ErrorInfo=@p1, Remark=@p2 where ChaseId=@p0", ChaseId, ErrorInfo ?? "", Remark ?? "");
        }

        public void UpdateChaseCheck(int ChaseId, int IsCheck)
        {
            DbHelper.Execute("update CG_Purchase set IsCheck=@p1 where ChaseId=@p0", ChaseId, IsCheck);
        }
    }
}
