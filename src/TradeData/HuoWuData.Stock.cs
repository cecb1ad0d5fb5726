/*
 * Moves stock in and out of lots and reports it. Each HW_GoodsInList lot holds a remaining
 * GoodsNum at a store and position. When a lot changes, AddStock applies the same change to the
 * detail's GoodsNum and recomputes the goods total. Inbound writes a header, its lines, then one
 * lot per line. Outbound writes a header and lines, then takes units from given lots or, one unit
 * per call, from the oldest lot at a position. DeleteOut returns taken units to their lots, and
 * the reports sum positive lots per detail, store and position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>入库、出库、库存报告和标签；规格的库存 GoodsNum 随每批库存(HW_GoodsInList)增减</summary>
    public partial class HuoWuData
    {
        /// <summary>规格的库存加 num，货物的库存随之重算</summary>
        internal static void AddStock(int DetailId, int num)
        {
            // The detail changes by num, which is negative to reduce, and null stock counts as 0.
            // The goods total is then recomputed as the sum of its details rather than
            // incremented. Example: details at 3 and 5 with num 2 on the first give 5 and 5, and
            // goods 10.
            DbHelper.Execute(@"update HW_GoodsDetail set GoodsNum=coalesce(GoodsNum,0)+@p1 where DetailId=@p0;
                update HW_GoodsInfo g set GoodsNum=(select sum(coalesce(GoodsNum,0)) from HW_GoodsDetail where GoodsId=g.GoodsId) where GoodsId=(select GoodsId from HW_GoodsDetail where DetailId=@p0)", DetailId, num);
        }

        /// <summary>
        /// The text ends with "and ", so a caller appends one condition and then StockGroup. Only
        /// lots with stock left are summed, and left joins keep lots whose store or position is not
        /// found.
        /// </summary>
        const string StockRows = @"select d.DetailId, g.GoodsId, g.GoodsCode, g.GoodsName, d.SKU1, d.TypeCode, d.TypeDesc, l.StoreId, h.StoreName, l.PostionId, p.PostionCode, sum(l.GoodsNum)::int as GoodsNum
            from HW_GoodsInList l join HW_GoodsDetail d on d.DetailId=l.DetailId join HW_GoodsInfo g on g.GoodsId=d.GoodsId
            left join CK_StoreHouse h on h.StoreId=l.StoreId left join CK_StorePostion p on p.PostionId=l.PostionId
            where l.GoodsNum>0 and ";
        const string StockGroup = " group by d.DetailId, g.GoodsId, g.GoodsCode, g.GoodsName, d.SKU1, d.TypeCode, d.TypeDesc, l.StoreId, h.StoreName, l.PostionId, p.PostionCode order by d.DetailId, l.StoreId, l.PostionId";

        /// <summary>规格在各库位上的库存</summary>
        public List<HW_GoodsOutCK> GetGoodsOutCK(int DetailId)
        {
            return DbHelper.Query<HW_GoodsOutCK>(StockRows + "d.DetailId=@p0" + StockGroup, DetailId);
        }

        /// <summary>货物(按编号)各规格的总库存</summary>
        public List<HW_GoodsCKDetail> GetGoodsCKDetail(int CompanyId, string GoodsCode)
        {
            // Reads each detail's stored GoodsNum rather than summing lots, so details with zero
            // stock are listed too.
            return DbHelper.Query<HW_GoodsCKDetail>(@"select d.DetailId, g.GoodsId, g.GoodsCode, g.GoodsName, d.SKU1, d.TypeCode, d.TypeDesc, d.GoodsNum
                from HW_GoodsDetail d join HW_GoodsInfo g on g.GoodsId=d.GoodsId where g.CompanyId=@p0 and g.GoodsCode=@p1 and g.State=1 order by d.TypeCode, d.DetailId", CompanyId, GoodsCode ?? "");
        }

        /// <summary>货物(按编号)各规格在各库位上的库存</summary>
        public List<HW_GoodsCKDetail> GetGoodsOutDetail(int CompanyId, string GoodsCode)
        {
            return DbHelper.Query<HW_GoodsCKDetail>(StockRows + "g.CompanyId=@p0 and g.GoodsCode=@p1" + StockGroup, CompanyId, GoodsCode ?? "");
        }

        public List<HW_GoodsOutCK> GetGoodsOutDetailNew(int CompanyId, string GoodsCode)
        {
            // Runs the same query as GetGoodsOutDetail, mapped to the outbound row type.
            return DbHelper.Query<HW_GoodsOutCK>(StockRows + "g.CompanyId=@p0 and g.GoodsCode=@p1" + StockGroup, CompanyId, GoodsCode ?? "");
        }

        /// <summary>入库单用的货物(按编号)规格，带最早一批的库位</summary>
        public List<HW_GoodsInRK> GetGoodsInDetailNew(int CompanyId, string GoodsCode)
        {
            // Each subquery takes the lot with the lowest InId, whether or not stock remains in
            // it. Details with no lots get nulls, and PostionCode is also null when the lot's
            // position is not found.
            return DbHelper.Query<HW_GoodsInRK>(@"select d.DetailId, g.GoodsCode, g.GoodsName, d.SKU1, d.TypeDesc, d.Price,
                (select l.StoreId from HW_GoodsInList l where l.DetailId=d.DetailId order by l.InId limit 1) as StoreId,
                (select l.PostionId from HW_GoodsInList l where l.DetailId=d.DetailId order by l.InId limit 1) as PostionId,
                (select p.PostionCode from HW_GoodsInList l join CK_StorePostion p on p.PostionId=l.PostionId where l.DetailId=d.DetailId order by l.InId limit 1) as PostionCode
                from HW_GoodsDetail d join HW_GoodsInfo g on g.GoodsId=d.GoodsId where g.CompanyId=@p0 and g.GoodsCode=@p1 and g.State=1 order by d.TypeCode, d.DetailId", CompanyId, GoodsCode ?? "");
        }

        /// <summary>库位上还有库存的各批，先入的在前</summary>
        public List<HW_GoodsInList> GetGoodsCKInList(int DetailId, int StoreId, int PostionId)
        {
            // Callers pass 0 for no store or position, which coalesce matches against null
            // columns. Ordering by InId puts the oldest lot first.
            return DbHelper.Query<HW_GoodsInList>("select * from HW_GoodsInList where DetailId=@p0 and coalesce(StoreId,0)=@p1 and coalesce(PostionId,0)=@p2 and GoodsNum>0 order by InId", DetailId, StoreId, PostionId);
        }

        public List<HW_GoodsOutRecord> GetListHW_GoodsOutList(string GoodsName, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // An empty GoodsName turns the filter off. Otherwise a record matches when any of its
            // lines belongs to goods whose name contains the text or whose code equals it. Without
            // a sort, the newest OutId comes first.
            return DbHelper.QueryPage<HW_GoodsOutRecord>(@"select * from HW_GoodsOutRecord r where {where} and (@p0='' or exists (select 1 from HW_GoodsOutDetail o join HW_GoodsDetail d on d.DetailId=o.DetailId
                join HW_GoodsInfo g on g.GoodsId=d.GoodsId where o.OutId=r.OutId and (g.GoodsName like '%' || @p0 || '%' or g.GoodsCode=@p0)))", where, string.IsNullOrEmpty(Sort) ? "OutId desc" : Sort, PageIndex, PageSize, out RowCount, GoodsName ?? "");
        }

        public int SaveGoodsOut(HW_GoodsOutRecord model)
        {
            return DbHelper.Save(model, "HW_GoodsOutRecord", "OutId");
        }

        /// <summary>出库的一行：记下取自哪几批，减掉这些批和规格的库存</summary>
        public int SaveGoodsOutDetail(HW_GoodsOutDetail model)
        {
            // The line is saved first so that each lot link can carry its id.
            int id = DbHelper.Save(model, "HW_GoodsOutDetail", "Id");
            // A null list saves the line with no stock change.
            foreach (HW_GoodsOutInnerIn item in model.OutInnerInList ?? new List<HW_GoodsOutInnerIn>())
            {
                item.OutDetailId = id;
                DbHelper.Save(item, "HW_GoodsOutInnerIn", "Id");
                // Both the lot and the detail drop by the link's Num. DetailId and each Num must
                // be set, because .Value throws on null.
                DbHelper.Execute("update HW_GoodsInList set GoodsNum=GoodsNum-@p1 where InId=@p0", item.InId, item.Num);
                AddStock(model.DetailId.Value, -item.Num.Value);
            }
            return id;
        }

        public int SaveGoodsOutDetailNew(HW_GoodsOutCK model)
        {
            // Writes the line only; stock is taken afterwards by SaveGoodsOutInnerInNew, one call
            // per unit.
            return DbHelper.Save(new HW_GoodsOutDetail { OutId = model.OutId, DetailId = model.DetailId, StoreId = model.StoreId, PostionId = model.PostionId, OutNum = model.OutNum }, "HW_GoodsOutDetail", "Id");
        }

        /// <summary>出库一件：从库位上最早的一批里取</summary>
        public void SaveGoodsOutInnerInNew(HW_GoodsOutCK model)
        {
            // Find with an always-true test returns the first, oldest lot. With no stock at this
            // position, nothing is written.
            HW_GoodsInList lot = GetGoodsCKInList(model.DetailId.Value, model.StoreId ?? 0, model.PostionId ?? 0).Find(l => true);
            if (lot == null) return;
            // Links to the newest line for this record and detail, so SaveGoodsOutDetailNew must
            // have saved that line first.
            int outDetailId = Convert.ToInt32(DbHelper.Scalar("select max(Id) from HW_GoodsOutDetail where OutId=@p0 and DetailId=@p1", model.OutId, model.DetailId));
            // Each call moves exactly one unit, so an OutNum of 3 needs three calls.
            DbHelper.Save(new HW_GoodsOutInnerIn { OutDetailId = outDetailId, InId = lot.InId, Num = 1 }, "HW_GoodsOutInnerIn", "Id");
            DbHelper.Execute("update HW_GoodsInList set GoodsNum=GoodsNum-1 where InId=@p0", lot.InId);
            AddStock(model.DetailId.Value, -1);
        }

        /// <summary>删掉出库单，出掉的库存放回原来的批</summary>
        public void DeleteOut(int OutId)
        {
            // Every lot link of the record is reversed before its rows are removed.
            foreach (HW_GoodsOutInnerIn item in DbHelper.Query<HW_GoodsOutInnerIn>("select i.* from HW_GoodsOutInnerIn i join HW_GoodsOutDetail o on o.Id=i.OutDetailId where o.OutId=@p0", OutId))
            {
                DbHelper.Execute("update HW_GoodsInList set GoodsNum=GoodsNum+@p1 where InId=@p0", item.InId, item.Num);
                // The detail to restock is read from the lot, not from the outbound line.
                AddStock(Convert.ToInt32(DbHelper.Scalar("select DetailId from HW_GoodsInList where InId=@p0", item.InId)), item.Num.Value);
            }
            // Child rows go before parents because the first two statements find their rows
            // through the lines and the record.
            DbHelper.Execute(@"delete from HW_GoodsOutInnerIn where OutDetailId in (select Id from HW_GoodsOutDetail where OutId=@p0);
                delete from HW_GoodsOutDetail where OutId=@p0; delete from HW_GoodsOutRecord where OutId=@p0", OutId);
        }

        public HW_GoodsOutRecord GetOutCKModel(int OutId)
        {
            return DbHelper.First<HW_GoodsOutRecord>("select * from HW_GoodsOutRecord where OutId=@p0", OutId);
        }

        public List<HW_GoodsOutDetailList> GetOutCKDetailList(int OutId)
        {
            return DbHelper.Query<HW_GoodsOutDetailList>(@"select o.*, g.GoodsCode, g.GoodsName, d.SKU1, d.TypeDesc, h.StoreName, p.PostionCode from HW_GoodsOutDetail o
                join HW_GoodsDetail d on d.DetailId=o.DetailId join HW_GoodsInfo g on g.GoodsId=d.GoodsId
                left join CK_StoreHouse h on h.StoreId=o.StoreId left join CK_StorePostion p on p.PostionId=o.PostionId where o.OutId=@p0 order by o.Id", OutId);
        }

        public List<HW_GoodsInRecord> GetListHW_GoodsInRecord(string GoodsName, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // Uses the same name filter as the outbound list, with lines joined by InId to the
            // record Id; by default the newest Id comes first.
            return DbHelper.QueryPage<HW_GoodsInRecord>(@"select * from HW_GoodsInRecord r where {where} and (@p0='' or exists (select 1 from HW_GoodsInRecordDetail o join HW_GoodsDetail d on d.DetailId=o.DetailId
                join HW_GoodsInfo g on g.GoodsId=d.GoodsId where o.InId=r.Id and (g.GoodsName like '%' || @p0 || '%' or g.GoodsCode=@p0)))", where, string.IsNullOrEmpty(Sort) ? "Id desc" : Sort, PageIndex, PageSize, out RowCount, GoodsName ?? "");
        }

        public int SaveGoodsInRecord(HW_GoodsInRecord model)
        {
            return DbHelper.Save(model, "HW_GoodsInRecord", "Id");
        }

        public int SaveInRecordDetail(HW_GoodsInRK model)
        {
            // Copies the line into the record detail only; the lot and the stock come from
            // SaveGoodsInInnerIn.
            return DbHelper.Save(new HW_GoodsInRecordDetail { InId = model.InId, DetailId = model.DetailId, StoreId = model.StoreId, PostionId = model.PostionId, InNum = model.InNum, Price = model.Price }, "HW_GoodsInRecordDetail", "Id");
        }

        /// <summary>入库一行：库位上新的一批，规格的库存加上</summary>
        public int SaveGoodsInInnerIn(HW_GoodsInRK model)
        {
            // A null store or position is stored as 0, which matches the coalesce lookups. InNum
            // and DetailId must be set for AddStock.
            int id = SaveGoodsInList(new HW_GoodsInList { DetailId = model.DetailId, StoreId = model.StoreId ?? 0, PostionId = model.PostionId ?? 0, ChaseId = 0, GoodsNum = model.InNum, GoodsLockNum = 0, Price = model.Price, InDate = DateTime.Now, InUserId = model.InUserId });
            AddStock(model.DetailId.Value, model.InNum.Value);
            return id;
        }

        public HW_GoodsInRecord GetGoodsInRecordModel(int Id)
        {
            return DbHelper.First<HW_GoodsInRecord>("select * from HW_GoodsInRecord where Id=@p0", Id);
        }

        public List<HW_GoodsInRecordDetail> GetRKDetailList(int Id)
        {
            return DbHelper.Query<HW_GoodsInRecordDetail>(@"select o.*, g.GoodsCode, g.GoodsName, d.SKU1, d.TypeDesc, h.StoreName, p.PostionCode from HW_GoodsInRecordDetail o
                join HW_GoodsDetail d on d.DetailId=o.DetailId join HW_GoodsInfo g on g.GoodsId=d.GoodsId
                left join CK_StoreHouse h on h.StoreId=o.StoreId left join CK_StorePostion p on p.PostionId=o.PostionId where o.InId=@p0 order by o.Id", Id);
        }

        /// <summary>要打印标签的规格：Type 1 按货物名称或编号，2 按期间内入库的(Num 是入库数)</summary>
        public List<HW_GoodsPrintModel> GetPrintGoods(int CompanyId, int Type, string Name, string Code, DateTime? SDate, DateTime? EDate)
        {
            // Type 2 lists one row per lot; any other Type takes the name and code branch.
            if (Type == 2)
            {
                // Num is the lot's GoodsNum, which outbound steps lower. A null date leaves that
                // end open, and EDate is exclusive.
                return DbHelper.Query<HW_GoodsPrintModel>(@"select d.DetailId, g.GoodsCode, g.GoodsName, d.SKU1, d.TypeDesc, p.PostionCode, l.GoodsNum as Num from HW_GoodsInList l
                    join HW_GoodsDetail d on d.DetailId=l.DetailId join HW_GoodsInfo g on g.GoodsId=d.GoodsId left join CK_StorePostion p on p.PostionId=l.PostionId
                    where g.CompanyId=@p0 and (@p1::timestamp is null or l.InDate>=@p1) and (@p2::timestamp is null or l.InDate<@p2) order by l.InId", CompanyId, SDate, EDate);
            }
            // Num is the detail's stored stock, and PostionCode comes from its oldest lot. An
            // empty Name or Code turns that filter off; Name matches a substring and Code an exact
            // value.
            return DbHelper.Query<HW_GoodsPrintModel>(@"select d.DetailId, g.GoodsCode, g.GoodsName, d.SKU1, d.TypeDesc, d.GoodsNum as Num,
                (select p.PostionCode from HW_GoodsInList l join CK_StorePostion p on p.PostionId=l.PostionId where l.DetailId=d.DetailId order by l.InId limit 1) as PostionCode
                from HW_GoodsDetail d join HW_GoodsInfo g on g.GoodsId=d.GoodsId where g.CompanyId=@p0 and g.State=1
                and (@p1='' or g.GoodsName like '%' || @p1 || '%') and (@p2='' or g.GoodsCode=@p2) order by g.GoodsCode, d.TypeCode", CompanyId, Name ?? "", Code ?? "");
        }

        /// <summary>
        /// Sums lots per detail and store-position pair, counting a null store, position or lock as
        /// 0, and keeps only pairs with positive stock. PostionDesc joins the store name and
        /// position code with a space, using blanks for missing ones, and pk is always empty.
        /// </summary>
        const string GoodsLeft = @"select a.DetailId, a.StoreId, a.PostionId, f.GoodsOldCode, f.GoodsCode, f.GoodsName, b.TypeCode, b.TypeDesc, a.GoodsNum, a.LockNum, c.StoreName,
            coalesce(c.StoreName,'') || ' ' || coalesce(d.PostionCode,'') as PostionDesc, '' as pk
            from (select DetailId, coalesce(StoreId,0) as StoreId, coalesce(PostionId,0) as PostionId, sum(GoodsNum)::int as GoodsNum, sum(coalesce(GoodsLockNum,0))::int as LockNum
                  from HW_GoodsInList group by DetailId, coalesce(StoreId,0), coalesce(PostionId,0)) a
            join HW_GoodsDetail b on b.DetailId=a.DetailId join HW_GoodsInfo f on f.GoodsId=b.GoodsId
            left join CK_StoreHouse c on c.StoreId=a.StoreId left join CK_StorePostion d on d.PostionId=a.PostionId where a.GoodsNum>0 and {where}";

        /// <summary>库存报告：各规格在各库位上的库存和锁定数</summary>
        public List<HW_GoodsLeft> GetList_GoodsLeft(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<HW_GoodsLeft>(GoodsLeft, where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        public DataTable GetList_GoodsLeftExcel(RefParameterCollection where, string OrderBy)
        {
            // Returns every matching row in one DataTable, ordered by OrderBy, without paging.
            return DbHelper.DataSet(GoodsLeft + " order by " + OrderBy, where).Tables[0];
        }

        public DataTable GetList_GoodsLeftList(RefParameterCollection where, string OrderBy)
        {
            // Returns the same result as the Excel variant.
            return GetList_GoodsLeftExcel(where, OrderBy);
        }
    }
}
