/*
 * Reads a single order for viewing, printing, weighing and barcode scanning, and edits its header,
 * recipient and goods lines while keeping stock figures consistent. Goods edits follow a fixed
 * order: release the order's locks (UpdateOrderNoBuy), withdraw its demand (Plan -1), change the
 * lines, add the demand back (Plan +1), then recompute MateState. OrderFrom joins the order, its
 * DT_OrderXXInfo row and its shop, and most reads build on it. The print queries share the
 * PrintGoods template, whose first column list is filled by string.Format.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>一个订单：查看、打印和称重的货物、扫描、修改、取消分配和重新匹配、物流和跟踪号</summary>
    public partial class DD_OrderData
    {
        /// <summary>
        /// Inner join on DT_OrderXXInfo, so an order without that row is never found by these
        /// queries. Left join on JC_Shop, so ShopName is null when the shop is missing.
        /// </summary>
        const string OrderFrom = " from DT_OrderInfo a join DT_OrderXXInfo b on b.OrderId=a.OrderId left join JC_Shop c on c.ShopId=a.ShopId ";

        /// <summary>订单和它的收件人、店铺；没有时 null</summary>
        public DT_OrderModel GetOrderModel(int OrderId)
        {
            // Id is aliased to OrderId. GoodsNum is the sum over the order's goods lines and stays
            // null when the order has none.
            return DbHelper.First<DT_OrderModel>("select a.*, b.*, c.ShopName, a.OrderId as Id, (select sum(GoodsNum) from DT_OrderGoods where OrderId=a.OrderId)::int as GoodsNum" + OrderFrom + "where a.OrderId=@p0", OrderId);
        }

        public DT_OrderModel GetOrderPrintModel(int OrderId)
        {
            return GetOrderModel(OrderId);
        }

        /// <summary>拆分发包的各包裹，带订单的收件人；Id、TrackCode 是包裹的</summary>
        public List<DT_OrderModel> GetSpareOrderList(int OrderId)
        {
            // Returns one row per DT_OrderSpare package, ordered by SpareId. Each row repeats the
            // order and recipient columns, with Id and TrackCode taken from the package.
            return DbHelper.Query<DT_OrderModel>("select a.*, b.*, c.ShopName, p.SpareId as Id, p.TrackCode" + OrderFrom + "join DT_OrderSpare p on p.OrderId=a.OrderId where a.OrderId=@p0 order by p.SpareId", OrderId);
        }

        public List<DT_OrderGoods> GetOrderGoodsList(int OrderId)
        {
            return GetOrderGoodsList(OrderId.ToString());
        }

        public List<DT_OrderMateGoods> GetOrderGoodsListNew(int OrderId)
        {
            return DbHelper.Query<DT_OrderMateGoods>(OrderGoodsSql, new[] { OrderId });
        }

        /// <summary>公司 Sdate 到 Edate 前下单的订单数、货物件数、人民币金额</summary>
        public DT_HisGoods GetHisOrderGoods(int CompanyId, DateTime? Sdate, DateTime Edate)
        {
            // Counts orders with State above 0 in the half-open range [Sdate, Edate). A null Sdate
            // becomes 1900-01-01, so all earlier orders are counted. The coalesce calls turn an
            // empty result into 0 instead of null.
            return DbHelper.First<DT_HisGoods>(@"select count(*)::int as OrderNum, coalesce(sum((select sum(g.GoodsNum) from DT_OrderGoods g where g.OrderId=a.OrderId)),0)::int as GoodsNum,
                coalesce(sum(a.RMBPrice),0) as RMBPrice from DT_OrderInfo a where a.CompanyId=@p0 and a.State>0 and a.OrderDate>=@p1 and a.OrderDate<@p2", CompanyId, Sdate ?? new DateTime(1900, 1, 1), Edate);
        }

        /// <summary>{0} 是件数(和包裹)的列；库位是货物锁定的各批所在的</summary>
        const string PrintGoods = @"select {0}, i.GoodsCode, g.GoodsName, d.SKU1, d.TypeDesc, coalesce(d.Weight, i.Weight) as Weight,
            (select string_agg(distinct p.PostionCode, ',') from DT_OrderGoodsOutList o join HW_GoodsInList l on l.InId=o.InId join CK_StorePostion p on p.PostionId=l.PostionId where o.OrderGoodsId=g.Id) as PostionDesc
            from DT_OrderGoods g left join HW_GoodsDetail d on d.DetailId=g.DetailId left join HW_GoodsInfo i on i.GoodsId=d.GoodsId ";
        /// <summary>
        /// Built once from PrintGoods and adds one row per package detail, so a goods line split
        /// across two packages appears twice, each with its own package quantity.
        /// </summary>
        static readonly string SpareGoods = string.Format(PrintGoods, "s.GoodsNum, s.SpareId") + "join DT_OrderSpareDetail s on s.OrderGoodsId=g.Id ";

        public List<DT_OrderPrintGoods> GetPrintGoodsModel(int OrderId)
        {
            // Weight prefers the spec weight over the goods weight. PostionDesc lists the distinct
            // position codes of the batches locked for the line, or is null when none are locked.
            return DbHelper.Query<DT_OrderPrintGoods>(string.Format(PrintGoods, "g.GoodsNum") + "where g.OrderId=@p0 order by g.Id", OrderId);
        }

        public List<DT_OrderPrintGoods> GetWeightGoodsModel(int OrderId)
        {
            return GetPrintGoodsModel(OrderId);
        }

        /// <summary>订单各包裹的货物</summary>
        public List<DT_OrderPrintGoods> GetPrintSpareGoodsModel(int OrderId)
        {
            return DbHelper.Query<DT_OrderPrintGoods>(SpareGoods + "where g.OrderId=@p0 order by s.SpareId, s.Id", OrderId);
        }

        /// <summary>一个包裹的货物</summary>
        public List<DT_OrderPrintGoods> GetSparePrintGoodsModel(int SpareId)
        {
            return DbHelper.Query<DT_OrderPrintGoods>(SpareGoods + "where s.SpareId=@p0 order by s.Id", SpareId);
        }

        public List<DT_OrderPrintGoods> GetSpareWeightGoodsModel(int SpareId)
        {
            return GetSparePrintGoodsModel(SpareId);
        }

        /// <summary>扫描的条码：拆分的包裹(编号或跟踪号)，或订单(订单号或跟踪号)；带公司的称重误差</summary>
        public DT_OrderModel GetScanOrderModel(int CompanyId, string OrderCode)
        {
            // The left join matches a package whose OrderCode or TrackCode equals the scanned
            // code. The where clause then accepts the order when a package matched, or when the
            // code equals the order's PlatOrderCode or TrackCode. With a package match, Id is
            // SpareId, IsSpare is 1 and TrackCode is the package's; otherwise Id is OrderId and
            // IsSpare is 0. Orders of other companies and orders with State 0 or below are
            // excluded, and the newest OrderId wins when several match.
            return DbHelper.First<DT_OrderModel>("select a.*, b.*, c.ShopName, coalesce(p.SpareId, a.OrderId) as Id, (p.SpareId is not null)::int as IsSpare, coalesce(p.TrackCode, b.TrackCode) as TrackCode, m.WeightRate::int as WeightRate"
                + OrderFrom + @"join JC_Company m on m.CompanyID=a.CompanyId left join DT_OrderSpare p on p.OrderId=a.OrderId and @p1 in (p.OrderCode, p.TrackCode)
                where a.CompanyId=@p0 and a.State>0 and (p.SpareId is not null or @p1 in (a.PlatOrderCode, b.TrackCode)) order by a.OrderId desc limit 1", CompanyId, OrderCode);
        }

        /// <summary>发往这个国家要发票时大于 0</summary>
        public int IsCountryFP(string CountryCode)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_Country where Code=@p0 and IsFP=1", CountryCode ?? ""));
        }

        /// <summary>
        /// Only specs of goods with State 1 belonging to CompanyId are returned. Each caller
        /// appends its own condition after the trailing "and".
        /// </summary>
        const string SkuRows = @"select d.DetailId, d.GoodsId, i.GoodsCode, i.GoodsName, d.SKU1, d.TypeDesc, coalesce(d.Weight, i.Weight) as Weight, d.GoodsNum, coalesce(d.FirstImgUrl, i.FirstImgUrl) as FirstImgUrl
            from HW_GoodsDetail d join HW_GoodsInfo i on i.GoodsId=d.GoodsId where i.CompanyId=@p0 and i.State=1 and ";

        public HW_GoodsSKUModel GetGoodsModelFromSku(int CompanyId, string SKU)
        {
            // Exact SKU1 match. If several specs share the SKU, the lowest DetailId is returned;
            // null is returned when none matches.
            return DbHelper.First<HW_GoodsSKUModel>(SkuRows + "d.SKU1=@p1 order by d.DetailId limit 1", CompanyId, SKU);
        }

        /// <summary>SKU 含这一段的规格</summary>
        public List<HW_GoodsSKUModel> GetGoodsModelFromSku1(int CompanyId, string SKU)
        {
            return GetGoodsModelFromType(CompanyId, 0, SKU);
        }

        /// <summary>Type 1 按货物编号、2 按货物名称、其他按 SKU 找含这一段的规格</summary>
        public List<HW_GoodsSKUModel> GetGoodsModelFromType(int CompanyId, int Type, string SKU)
        {
            // Substring match on the column chosen by Type. An empty SKU gives '%%', which matches
            // every non-null value of that column.
            return DbHelper.Query<HW_GoodsSKUModel>(SkuRows + "case @p1 when 1 then i.GoodsCode when 2 then i.GoodsName else d.SKU1 end like '%' || @p2 || '%' order by d.SKU1, d.DetailId", CompanyId, Type, SKU);
        }

        /// <summary>改收件人：Model 里有的收件人列</summary>
        public void UpdateOrderAddr(DT_OrderModel Model)
        {
            DbHelper.Save(Model, "DT_OrderXXInfo", "OrderId");
        }

        /// <summary>改订单：Model 里有的订单列</summary>
        public void UpdateOrderBaseInfo(DT_OrderModel Model)
        {
            DbHelper.Save(Model, "DT_OrderInfo", "OrderId");
        }

        /// <summary>改订单、收件人和货物：先取消分配和订单需求，删掉 DelGoodsList，存 GoodsList(不是这个订单的行新加)，再按匹配了的规格记需求；货物都匹配了时为已匹配(1)，否则 0</summary>
        public void UpdateOrderInfo(DT_OrderModel Model, List<DT_OrderMateGoods> GoodsList, List<DT_OrderMateGoods> DelGoodsList)
        {
            // Model.OrderId must be set, because .Value throws on null.
            int OrderId = Model.OrderId.Value;
            UpdateOrderBaseInfo(Model);
            UpdateOrderAddr(Model);
            // Locks must be released before lines are deleted or rewritten, otherwise the batch
            // and spec lock counts would still hold quantities for rows that are gone.
            UpdateOrderNoBuy(OrderId);
            // Demand from the old lines is withdrawn here and re-added at the end from the new
            // lines. Example: a line changed from 3 to 5 of the same spec moves GoodsPlanNum by -3
            // then +5, a net change of +2.
            Plan(OrderId, -1);
            foreach (DT_OrderMateGoods item in DelGoodsList ?? new List<DT_OrderMateGoods>())
            {
                // The OrderId condition restricts deletes to this order's lines. An item with a
                // null Id becomes 0 and deletes nothing.
                DbHelper.Execute("delete from DT_OrderGoods where Id=@p0 and OrderId=@p1", item.Id ?? 0, OrderId);
            }
            foreach (DT_OrderMateGoods item in GoodsList ?? new List<DT_OrderMateGoods>())
            {
                // The CTE updates the line when Id belongs to this order; otherwise, as with Id 0
                // or another order's Id, it inserts a new line. DetailId 0 is stored as null,
                // which marks the line as unmatched.
                DbHelper.Execute(@"with u as (update DT_OrderGoods set DetailId=nullif(@p2,0), GoodsNum=@p3, GoodsSKU=@p4, GoodsName=@p5 where Id=@p0 and OrderId=@p1 returning Id)
                    insert into DT_OrderGoods (OrderId, DetailId, GoodsNum, GoodsSKU, GoodsName) select @p1, nullif(@p2,0), @p3, @p4, @p5 where not exists (select 1 from u)",
                    item.Id ?? 0, OrderId, item.DetailId ?? 0, item.GoodsNum ?? 0, item.GoodsSKU ?? "", item.GoodsName ?? "");
            }
            Plan(OrderId, 1);
            // MateState becomes 1 only when the order has at least one line and none is unmatched.
            // An order left with no lines gets 0.
            DbHelper.Execute(@"update DT_OrderInfo a set MateState=case when exists (select 1 from DT_OrderGoods where OrderId=@p0)
                and not exists (select 1 from DT_OrderGoods where OrderId=@p0 and DetailId is null) then 1 else 0 end where OrderId=@p0", OrderId);
        }

        public void UpdateOrderInfoNew(DT_OrderModel Model, List<DT_OrderMateGoods> GoodsList, List<DT_OrderMateGoods> DelGoodsList)
        {
            UpdateOrderInfo(Model, GoodsList, DelGoodsList);
        }

        /// <summary>订单没出库的已匹配货物的数按 sign 记进或减出规格的订单需求</summary>
        static void Plan(int OrderId, int sign)
        {
            // Adds sign times the quantity of this order's matched lines that have not shipped
            // (OutNum 0 or null), grouped by spec. Unmatched lines and lines already partly
            // shipped are skipped.
            DbHelper.Execute(@"update HW_GoodsDetail d set GoodsPlanNum=coalesce(d.GoodsPlanNum,0)+@p1*s.n from (select DetailId, sum(GoodsNum) as n from DT_OrderGoods
                where OrderId=@p0 and DetailId is not null and coalesce(OutNum,0)=0 group by DetailId) s where d.DetailId=s.DetailId", OrderId, sign);
        }

        /// <summary>复制订单和收件人(未处理的)，返回新订单的 OrderId</summary>
        public int CopyOrder(int OrderId)
        {
            // The copy gets a new InDate and State 1, and keeps PlatOrderCode and OrderCode.
            // CopyRev is then called with the old and new ids, and the new id is returned.
            int id = Convert.ToInt32(DbHelper.Scalar(@"insert into DT_OrderInfo (CompanyId, ShopId, PlatId, PlatOrderCode, OrderDate, TotalPrice, MoneyCode, BuyDate, InUserId, InDate, OrderCode, State, OrderLevel, IsFba, RMBPrice, OrderOutDate)
                select CompanyId, ShopId, PlatId, PlatOrderCode, OrderDate, TotalPrice, MoneyCode, BuyDate, InUserId, now(), OrderCode, 1, OrderLevel, IsFba, RMBPrice, OrderOutDate from DT_OrderInfo where OrderId=@p0 returning OrderId", OrderId));
            CopyRev(OrderId, id);
            return id;
        }

        /// <summary>别的订单或包裹已用这个跟踪号时大于 0</summary>
        public int IsTrackCode(int OrderId, string TrackCode)
        {
            // Adds the order-level and package-level counts for other orders, so a tracking number
            // reused inside the same order gives 0.
            return Convert.ToInt32(DbHelper.Scalar(@"select (select count(*) from DT_OrderXXInfo where TrackCode=@p1 and OrderId<>@p0) + (select count(*) from DT_OrderSpare where TrackCode=@p1 and OrderId<>@p0)", OrderId, TrackCode));
        }

        /// <summary>取消库存分配：没出库的货物锁定的批和规格放开，锁定了的订单回到已匹配(1)</summary>
        public void UpdateOrderNoBuy(int OrderId)
        {
            const string Lines = "select Id, DetailId, LockNum from DT_OrderGoods where OrderId=@p0 and coalesce(OutNum,0)=0 and LockNum>0";
            // Lines selects this order's unshipped lines that still hold locks. The statements run
            // in order: batches give back what the out-list rows locked, those rows are deleted,
            // specs give back the line totals, and only then is LockNum zeroed. If LockNum were
            // zeroed earlier, Lines would match nothing and the other statements would change
            // nothing. MateState drops from 2 to 1 only.
            DbHelper.Execute(@"update HW_GoodsInList l set GoodsLockNum=l.GoodsLockNum-s.n from (select o.InId, sum(o.LockNum) as n from DT_OrderGoodsOutList o join (" + Lines + @") g on g.Id=o.OrderGoodsId group by o.InId) s where l.InId=s.InId;
                delete from DT_OrderGoodsOutList where OrderGoodsId in (select Id from (" + Lines + @") g);
                update HW_GoodsDetail d set GoodsLockNum=d.GoodsLockNum-s.n from (select DetailId, sum(LockNum) as n from (" + Lines + @") g group by DetailId) s where d.DetailId=s.DetailId;
                update DT_OrderGoods set LockNum=0 where Id in (select Id from (" + Lines + @") g);
                update DT_OrderInfo set MateState=1 where OrderId=@p0 and MateState=2", OrderId);
        }

        /// <summary>重新匹配订单还没匹配的货物</summary>
        public void UpdateOrderBuy(int OrderId, int CompanyId)
        {
            MateGoods(CompanyId, OrderId, 0);
        }

        /// <summary>订单选物流服务</summary>
        public void UpdateTrackPost(int PostId, int OrderId)
        {
            DbHelper.Execute("update DT_OrderXXInfo set Post=@p0 where OrderId=@p1", PostId, OrderId);
        }

        /// <summary>订单取到了跟踪号</summary>
        public void UpdateTrackCode(string TrackCode, int PostId, int OrderId, string Error)
        {
            // An empty or null Error is stored as null, which clears any earlier PostError.
            DbHelper.Execute("update DT_OrderXXInfo set TrackCode=@p0, Post=@p1, PostError=nullif(@p3,'') where OrderId=@p2", TrackCode, PostId, OrderId, Error ?? "");
        }

        /// <summary>没取到跟踪号：记下原因(物流异常)</summary>
        public void UpdateTrackCodeError(int OrderId, int PostId, string Error)
        {
            // A null Error is stored as an empty string rather than null.
            DbHelper.Execute("update DT_OrderXXInfo set Post=@p1, PostError=@p2 where OrderId=@p0", OrderId, PostId, Error ?? "");
        }
    }
}
