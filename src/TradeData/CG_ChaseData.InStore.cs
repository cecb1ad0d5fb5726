/*
 * Moves goods that arrive on purchase orders from the in-transit count (GoodsInNum) into stock,
 * and undoes that when an intake record is deleted. It also marks orders as arrived, lists
 * shortages, assigns goods to buyers and handles order buy dates, with helpers on HuoWuData and
 * BaseService. GoodsArrive is the shared path for intake. It lowers the in-transit count through
 * UpdateBuyInGoodsNum, then for a nonzero stock quantity saves a new HW_GoodsInList batch, calls
 * HuoWuData.AddStock and writes an HW_Log entry. UpdateGoodsNum, UpdateGoodsNumForTM,
 * UpdateChaseInStore and UpdateGoodsInDetailNew differ only in the values they pass to it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>采购入库：到货的数量从在途数转进库存(新的一批)，并记进货物日志 HW_Log</summary>
    public partial class CG_ChaseData
    {
        /// <summary>规格到货 InNum 件：在途减、库存加 StockNum 件(放进仓库 StoreId 的一批)，记日志</summary>
        void GoodsArrive(int DetailId, int StoreId, int InNum, int StockNum, decimal? Price, int ChaseId, int UserId)
        {
            // The full InNum leaves in-transit even when less goes to stock. For example, InNum 10
            // and StockNum 0 lower in-transit by 10, and nothing enters stock.
            UpdateBuyInGoodsNum(DetailId, -InNum);
            // With a zero stock quantity there is no batch, no stock change and no log entry.
            if (StockNum == 0) return;
            // Each arrival makes a new batch with position 0, nothing locked and the current time.
            new HuoWuData().SaveGoodsInList(new HW_GoodsInList { DetailId = DetailId, StoreId = StoreId, PostionId = 0, ChaseId = ChaseId, GoodsNum = StockNum, GoodsLockNum = 0, Price = Price, InDate = DateTime.Now, InUserId = UserId });
            HuoWuData.AddStock(DetailId, StockNum);
            // The logged name is looked up by UserId. Convert.ToString turns a missing row or a
            // null name into an empty string.
            HuoWuData.SaveHW_Log(new HW_Log { DetailId = DetailId, ChageType = 1, ChangeNum = StockNum, InName = Convert.ToString(DbHelper.Scalar("select Name from JC_UserInfo where UserId=@p0", UserId)) });
        }

        /// <summary>
        /// Writes through DbHelper.Save with Id as the key column. The three methods below forward
        /// here unchanged.
        /// </summary>
        public int SaveChaseInStore(CG_ChaseInStore model)
        {
            return DbHelper.Save(model, "CG_ChaseInStore", "Id");
        }

        public int SaveChaseInStoreNew(CG_ChaseInStore model)
        {
            return SaveChaseInStore(model);
        }

        public int SaveChaseInStoreForTM(CG_ChaseInStore model)
        {
            return SaveChaseInStore(model);
        }

        public int SaveChaseInStoreNewForTM(CG_ChaseInStore model)
        {
            return SaveChaseInStore(model);
        }

        /// <summary>入库 AddNum 件到仓库 StoreId</summary>
        public void UpdateGoodsNum(int DetailId, int StoreId, int AddNum, decimal Price)
        {
            // The same AddNum is used for both in-transit and stock, with ChaseId and UserId 0.
            // The log name is therefore looked up for user 0.
            GoodsArrive(DetailId, StoreId, AddNum, AddNum, Price, 0, 0);
        }

        /// <summary>到货 AddNum 件，其中 num 件进库存(工厂单不进)</summary>
        public void UpdateGoodsNumForTM(int DetailId, int AddNum, int num, int StoreId)
        {
            // Price is null here. The parameter order differs from GoodsArrive: AddNum leaves
            // in-transit and num enters stock.
            GoodsArrive(DetailId, StoreId, AddNum, num, null, 0, 0);
        }

        /// <summary>记下采购单货物的已入库数</summary>
        public void SaveInchaseGoods(HW_GoodsSPDetail model)
        {
            // Overwrites the received count with an absolute value, unlike SaveInchaseGoodsForTM,
            // which adds to it.
            DbHelper.Execute("update CG_PurchaseGoods set InGoodsNum=@p1 where Id=@p0", model.Id, model.InGoodsNum);
        }

        public void SaveInchaseGoodsForTM(int ChaseId, int DetailId, int AddNum, string ErrorDesc)
        {
            // Adds AddNum to every line of this order with this detail, treating a null count as
            // 0.
            DbHelper.Execute("update CG_PurchaseGoods set InGoodsNum=coalesce(InGoodsNum,0)+@p2 where ChaseId=@p0 and GoodsDetailId=@p1", ChaseId, DetailId, AddNum);
        }

        /// <summary>删掉一条入库记录；已入库的数量退出库存、回到在途，记日志</summary>
        public void DeleteChaseInStore(int Id)
        {
            CG_ChaseInStore model = DbHelper.First<CG_ChaseInStore>("select * from CG_ChaseInStore where Id=@p0", Id);
            if (model == null) return;
            // Only records in State 1 or 3 are treated as having reached stock. Any other state is
            // just deleted, with nothing reversed.
            int num = (model.State == 1 || model.State == 3) ? model.AddNum ?? 0 : 0;
            if (num > 0)
            {
                // Requires GoodsDetailId to be set. The quantity goes back into in-transit,
                // mirroring the decrease made in GoodsArrive.
                UpdateBuyInGoodsNum(model.GoodsDetailId.Value, num);
                // The quantity is taken back out of the record's store, or store 0 when the record
                // has none.
                new CK_HouseData().UpdateGoodsOut(model.StoreId ?? 0, model.GoodsDetailId.Value, 0, num);
                // Same change type as an arrival, with a negative count marking the reversal. For
                // example, AddNum 5 in State 3 gives in-transit +5, store −5 and a log entry of
                // −5.
                HuoWuData.SaveHW_Log(new HW_Log { DetailId = model.GoodsDetailId, ChageType = 1, ChangeNum = -num, InName = "" });
            }
            DbHelper.Execute("delete from CG_ChaseInStore where Id=@p0", Id);
        }

        /// <summary>入库后的采购单：到货状态 GoodsState，State 3 时记为差异入库</summary>
        public void UpdateChase(int ChaseId, string ErrorInfo, int State, int GoodsState)
        {
            // State changes only when 3 is passed; otherwise it stays as it was. DoneDate is
            // stamped only when GoodsState is 2, and a null ErrorInfo is stored as an empty
            // string.
            DbHelper.Execute("update CG_Purchase set ErrorInfo=@p1, State=case when @p2=3 then 3 else State end, GoodsState=@p3, DoneDate=case when @p3=2 then now() else DoneDate end where ChaseId=@p0",
                ChaseId, ErrorInfo ?? "", State, GoodsState);
        }

        /// <summary>差异入库：没入库的(含异常的)数量从在途数里还原</summary>
        public void UpdateErrorInGoodsNum(int ChaseId)
        {
            // Delegates to the ChaseId overload, which subtracts each detail's unreceived
            // remainder (ordered minus received) from in-transit.
            UpdateBuyInGoodsNum(ChaseId);
        }

        public void UpdateChaseForTM(int ChaseId, int GoodsState, int PostionId, int PostState, int IsZJ)
        {
            // Unlike UpdateChase, this stamps DoneDate whatever GoodsState is.
            DbHelper.Execute("update CG_Purchase set GoodsState=@p1, PostionId=@p2, PostState=@p3, IsZJ=@p4, DoneDate=now() where ChaseId=@p0", ChaseId, GoodsState, PostionId, PostState, IsZJ);
        }

        /// <summary>采购单的货物都记为已到货</summary>
        public void UpdateGoodsInNum(int ChaseId)
        {
            // Only the received counts change here; in-transit and stock are left untouched.
            DbHelper.Execute("update CG_PurchaseGoods set InGoodsNum=GoodsNum where ChaseId=@p0", ChaseId);
        }

        public void DeleteChaseErrorTM(int ChaseId, int DetailId)
        {
            // Only State 2 records for this detail are removed, with no change to stock or
            // in-transit.
            DbHelper.Execute("delete from CG_ChaseInStore where ChaseId=@p0 and GoodsDetailId=@p1 and State=2", ChaseId, DetailId);
        }

        /// <summary>采购单的入库记录数(0 时可以直接入库)</summary>
        public int IsChaseInStore(int ChaseId)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from CG_ChaseInStore where ChaseId=@p0", ChaseId));
        }

        /// <summary>直接入库：货物没入库的数量都进库存，采购单记为已到货</summary>
        public void UpdateChaseInStore(int ChaseId, int UserId, int CompanyId)
        {
            // The remainders must be read before UpdateChaseInStoreNew sets InGoodsNum equal to
            // GoodsNum. In the other order every remainder would be 0 and nothing would reach
            // stock.
            foreach (CG_PurchaseGoods g in GetPurchaseGoodsDeatil(ChaseId))
            {
                // For example, ordered 10 and received 4 leaves 6, which go into store 0. Lines
                // with a remainder of 0 or less are skipped.
                int num = (g.GoodsNum ?? 0) - (g.InGoodsNum ?? 0);
                if (num > 0) GoodsArrive(g.GoodsDetailId.Value, 0, num, num, g.GoodsPrice, ChaseId, UserId);
            }
            UpdateChaseInStoreNew(ChaseId, UserId, CompanyId);
        }

        /// <summary>一种货物入库(一批库存)</summary>
        public void UpdateGoodsInDetailNew(HW_GoodsInList model, int CompanyId)
        {
            // DetailId and GoodsNum must be set, because .Value throws on null. The whole GoodsNum
            // goes both out of in-transit and into stock.
            GoodsArrive(model.DetailId.Value, model.StoreId ?? 0, model.GoodsNum.Value, model.GoodsNum.Value, model.Price, model.ChaseId ?? 0, model.InUserId ?? 0);
        }

        /// <summary>采购单的货物记为全部入库，采购单记为已到货</summary>
        public void UpdateChaseInStoreNew(int ChaseId, int UserId, int CompanyId)
        {
            UpdateGoodsInNum(ChaseId);
            // Marks the order as arrived (GoodsState 2) and stamps DoneDate.
            DbHelper.Execute("update CG_Purchase set GoodsState=2, DoneDate=now() where ChaseId=@p0", ChaseId);
        }

        /// <summary>采购备货表：货物、采购价、数量和库位</summary>
        public List<HW_ChaseGoods> GetPurchaseGoodsTable(int ChaseId)
        {
            // PostionDesc joins the distinct position codes of every batch of the detail,
            // including empty batches, unlike GetPostionDesc.
            return DbHelper.Query<HW_ChaseGoods>(@"select i.GoodsName, d.SKU1, d.TypeDesc, g.GoodsPrice, g.GoodsNum,
                (select string_agg(distinct p.PostionCode, ',') from HW_GoodsInList l join CK_StorePostion p on p.PostionId=l.PostionId where l.DetailId=d.DetailId) as PostionDesc
                from CG_PurchaseGoods g join HW_GoodsDetail d on d.DetailId=g.GoodsDetailId join HW_GoodsInfo i on i.GoodsId=d.GoodsId where g.ChaseId=@p0 order by g.Id", ChaseId);
        }

        /// <summary>要采购的规格(可用库存小于 0)</summary>
        public DataTable GetNeedBuyGoodsList(int CompanyId)
        {
            // LeftNum is stock plus in-transit minus planned; for example 3+2−8=−3, so that detail
            // is listed. The column named SupplierId holds the joined supplier names.
            return DbHelper.DataSet(@"select i.GoodsCode, i.GoodsName, (select string_agg(s.SupplierName, ',') from JC_SupplierGoods sg join JC_Supplier s on s.SupplierId=sg.SupplierId where sg.GoodsId=i.GoodsId) as SupplierId,
                d.SKU1, d.TypeDesc, d.GoodsNum, d.GoodsPlanNum, d.GoodsInNum, isnull(d.GoodsNum,0)+isnull(d.GoodsInNum,0)-isnull(d.GoodsPlanNum,0) as LeftNum
                from HW_GoodsDetail d join HW_GoodsInfo i on i.GoodsId=d.GoodsId where i.CompanyId=@p0 and i.State=1
                and isnull(d.GoodsNum,0)+isnull(d.GoodsInNum,0)-isnull(d.GoodsPlanNum,0)<0 order by i.GoodsCode, d.SKU1", CompanyId).Tables[0];
        }

        public List<CG_GoodsMate> GetListCG_GoodsMate(RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // {where} is filled from the RefParameterCollection. Paging and Sort are applied by
            // QueryPage.
            return DbHelper.QueryPage<CG_GoodsMate>(@"select a.*, b.GoodsCode, d.SupplierName from CG_GoodsMate a join HW_GoodsInfo b on b.GoodsId=a.GoodsId
                left join JC_UserInfo c on c.UserId=a.BuyUserId left join JC_Supplier d on d.SupplierId=a.Supplier where {where}", where, Sort, PageIndex, PageSize, out RowCount);
        }

        /// <summary>有供应商、还没分给采购员的货物</summary>
        public List<CG_GoodsNoMate> GetNoMateList(int CompanyId)
        {
            // Only active goods with a positive Supplier and no CG_GoodsMate row yet.
            return DbHelper.Query<CG_GoodsNoMate>("select GoodsId, Supplier from HW_GoodsInfo g where CompanyId=@p0 and State=1 and coalesce(Supplier,0)>0 and not exists (select 1 from CG_GoodsMate m where m.GoodsId=g.GoodsId) order by GoodsId", CompanyId);
        }

        /// <summary>货物分给它的供应商的采购员</summary>
        public void BuyGoodsMate(int CompanyId, int GoodsId, int Supplier)
        {
            // Buyer id and name are copied from the supplier row. If no supplier row matches,
            // nothing is inserted.
            DbHelper.Execute("insert into CG_GoodsMate (CompanyId, GoodsId, Supplier, BuyUserId, BuyerName) select @p0, @p1, @p2, BuyUserId, BuyerName from JC_Supplier where SupplierId=@p2", CompanyId, GoodsId, Supplier);
        }

        /// <summary>
        /// Shared select for order lines, ending in "where " so callers append their condition.
        /// IsBuy is always 1 here.
        /// </summary>
        const string OrderLines = "select o.OrderId, g.DetailId, g.GoodsNum, 1 as IsBuy from DT_OrderGoods g join DT_OrderInfo o on o.OrderId=g.OrderId where ";

        /// <summary>还没记采购日期的订单货物(IsBuy 先记为要采购)</summary>
        public List<CG_GoodsNoBuyDate> GetChaseGoodsNoBuyDate(int CompanyId)
        {
            return DbHelper.Query<CG_GoodsNoBuyDate>(OrderLines + "o.CompanyId=@p0 and o.BuyDate is null order by o.OrderId, g.DetailId", CompanyId);
        }

        /// <summary>各规格的采购在途数</summary>
        public List<CG_GoodsNoBuyDateNum> GetChaseGoodsNoBuyDateNum(int CompanyId)
        {
            // Lists only details whose in-transit count is positive, reported as LeftNum.
            return DbHelper.Query<CG_GoodsNoBuyDateNum>("select d.DetailId, d.GoodsInNum as LeftNum from HW_GoodsDetail d join HW_GoodsInfo i on i.GoodsId=d.GoodsId where i.CompanyId=@p0 and coalesce(d.GoodsInNum,0)>0 order by d.DetailId", CompanyId);
        }

        /// <summary>记了采购日期、要这个规格的订单货物</summary>
        public List<CG_GoodsNoBuyDate> GetChaseGoodsCancelBuyDate(int DetailId)
        {
            // Oldest buy date first, so the earliest-marked orders come first.
            return DbHelper.Query<CG_GoodsNoBuyDate>(OrderLines + "g.DetailId=@p0 and o.BuyDate is not null order by o.BuyDate, o.OrderId", DetailId);
        }

        public void UpdateOrderBuyDate(int OrderId)
        {
            DbHelper.Execute("update DT_OrderInfo set BuyDate=now() where OrderId=@p0", OrderId);
        }

        public void CancelOrderBuyDate(int OrderId)
        {
            DbHelper.Execute("update DT_OrderInfo set BuyDate=null where OrderId=@p0", OrderId);
        }
    }

    public partial class HuoWuData
    {
        public static int SaveHW_Log(HW_Log model)
        {
            // Fills in the current time only when the caller left InDate empty.
            model.InDate = model.InDate ?? DateTime.Now;
            return DbHelper.Save(model, "HW_Log", "Id");
        }

        /// <summary>
        /// Shared detail select, ending in "and " so callers append a condition. LeftNum uses the
        /// same stock + in-transit − planned formula.
        /// </summary>
        const string SPDetail = @"select d.DetailId, d.GoodsId, i.GoodsCode, i.GoodsName, d.SKU1, d.TypeDesc, d.GoodsNum, d.GoodsInNum, d.GoodsPlanNum,
            isnull(d.GoodsNum,0)+isnull(d.GoodsInNum,0)-isnull(d.GoodsPlanNum,0) as LeftNum, d.Price as BuyMoney
            from HW_GoodsDetail d join HW_GoodsInfo i on i.GoodsId=d.GoodsId where i.State=1 and ";

        /// <summary>缺货的规格</summary>
        public List<HW_SNGoods> GetSNGoodsList(int CompanyId)
        {
            // Wrapped in a subquery so the LeftNum alias can be filtered.
            return DbHelper.Query<HW_SNGoods>("select * from (" + SPDetail + "i.CompanyId=@p0) t where LeftNum<0 order by GoodsCode, SKU1", CompanyId);
        }

        /// <summary>货物的规格，带可用库存和采购价</summary>
        public List<HW_GoodsSPDetail> GetGoodsSPDetail(int GoodsId)
        {
            return DbHelper.Query<HW_GoodsSPDetail>(SPDetail + "d.GoodsId=@p0 order by d.TypeCode, d.DetailId", GoodsId);
        }

        /// <summary>同上，采购价取供应商的供货价</summary>
        public List<HW_GoodsSPDetail> GetGoodsSPDetailForTM(int GoodsId, int SupplierId)
        {
            // Swaps the BuyMoney expression for the supplier's price, falling back to d.Price.
            // This depends on the exact text in SPDetail.
            return DbHelper.Query<HW_GoodsSPDetail>(SPDetail.Replace("d.Price as BuyMoney", "coalesce((select GoodsPrice from JC_SupplierGoods where SupplierId=@p1 and GoodsId=d.GoodsId limit 1), d.Price) as BuyMoney")
                + "d.GoodsId=@p0 order by d.TypeCode, d.DetailId", GoodsId, SupplierId);
        }

        public List<HW_GoodsSPDetail> GetGoodsForSupplier(int SupplierId)
        {
            return DbHelper.Query<HW_GoodsSPDetail>(SPDetail + "d.GoodsId in (select GoodsId from JC_SupplierGoods where SupplierId=@p0) order by i.GoodsCode, d.TypeCode", SupplierId);
        }

        /// <summary>按货物编号找规格；IsLeft 1 只要缺货的</summary>
        public List<HW_GoodsSPDetail> GetGoodsSPDetailNew(int CompanyId, int IsLeft, string GoodsCode)
        {
            // Fixed to Type 1, a lookup by goods code.
            return GetGoodsSPDetailFromType(CompanyId, 1, IsLeft, GoodsCode);
        }

        /// <summary>Type 1 按货物编号，2 按 SKU，3 按货物名称找规格；IsLeft 1 只要缺货的</summary>
        public List<HW_GoodsSPDetail> GetGoodsSPDetailFromType(int CompanyId, int Type, int IsLeft, string GoodsCode)
        {
            // When IsLeft is not 1, the shortage filter is dropped. A Type other than 1–3 matches
            // nothing, and a null GoodsCode is searched as an empty string.
            return DbHelper.Query<HW_GoodsSPDetail>("select * from (" + SPDetail + @"i.CompanyId=@p0 and ((@p1=1 and i.GoodsCode=@p3) or (@p1=2 and @p3 in (d.SKU1, d.SKU2, d.SKU3, d.SKU4))
                or (@p1=3 and i.GoodsName like '%' || @p3 || '%'))) t where (@p2<>1 or LeftNum<0) order by GoodsCode, SKU1", CompanyId, Type, IsLeft, GoodsCode ?? "");
        }
    }

    public partial class BaseService
    {
        /// <summary>给人员发一条弹窗消息</summary>
        public static void SendOpenMess(int UserId, string Content, string Url)
        {
            // The message is saved as unread for user type "p", stamped with the current time.
            SaveOpenMess(new JC_OpenMess { UserId = UserId, UserType = "p", Content = Content, IsRead = 0, OpenDate = DateTime.Now });
        }

        public JC_Supplier GetSupplierModel(int SupplierId)
        {
            return DbHelper.First<JC_Supplier>("select * from JC_Supplier where SupplierId=@p0", SupplierId);
        }

        /// <summary>供应商和它供应的货物数(GoodsNum)；GoodsCode 不空时只要供应这种货物的，State 1 只要有货物的，0 只要没有的</summary>
        public List<JC_Supplier> GetListJC_CGSupplier(int CompanyId, string GoodsCode, int State, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // State −1 applies no goods-count filter, and values other than −1, 0 or 1 match
            // nothing. GoodsCode is a substring match on any goods the supplier provides.
            return DbHelper.QueryPage<JC_Supplier>(@"select * from (select a.*, (select count(*) from JC_SupplierGoods g where g.SupplierId=a.SupplierId)::int as GoodsNum from JC_Supplier a
                where a.CompanyId=@p0 and {where} and (@p1='' or a.SupplierId in (select g.SupplierId from JC_SupplierGoods g join HW_GoodsInfo i on i.GoodsId=g.GoodsId where i.GoodsCode like '%' || @p1 || '%'))) a
                where (@p2=-1 or (@p2=1 and GoodsNum>0) or (@p2=0 and GoodsNum=0))", where, Sort, PageIndex, PageSize, out RowCount, CompanyId, GoodsCode ?? "", State);
        }
    }
}
