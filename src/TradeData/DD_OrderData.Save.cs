/*
 * Creates orders by manual entry or Excel import, edits or deletes single goods lines by
 * delegating to UpdateOrderInfo, changes order State, and ships stock by hand. New orders are
 * saved first, then get demand recorded through Plan, then go to MateGoods. Cancel and restore
 * undo or redo the lock, demand and matching steps. Manual shipping releases the order's locks and
 * then books the chosen batches directly.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>新订单(手工录入、Excel 导入)，改、删订单的货物行，删除、取消和恢复订单，手工出库</summary>
    public partial class DD_OrderData
    {
        /// <summary>公司里这个平台订单号的订单数</summary>
        public int IsOrderCode(int CompanyId, string PlatOrderCode)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from DT_OrderInfo where CompanyId=@p0 and PlatOrderCode=@p1", CompanyId, PlatOrderCode ?? ""));
        }

        /// <summary>存新订单、收件人和货物，按 SKU 匹配货物并记订单需求；返回 OrderId</summary>
        public int SaveOrder(DT_SaveOrderInfo Model, List<DT_OrderGoods> GoodsList)
        {
            // The value returned by DbHelper.Save is taken as the new OrderId and written back to
            // Model, so later saves and the goods lines use it.
            int OrderId = DbHelper.Save(Model, "DT_OrderInfo", "OrderId");
            Model.OrderId = OrderId;
            // The detail row is inserted first with only OrderId and IsLeaveWord (1 when LeaveWord
            // is non-empty); Save on the next line then writes Model's matching columns into it.
            DbHelper.Execute("insert into DT_OrderXXInfo (OrderId, IsLeaveWord) values (@p0, @p1)", OrderId, string.IsNullOrEmpty(Model.LeaveWord) ? 0 : 1);
            DbHelper.Save(Model, "DT_OrderXXInfo", "OrderId");
            foreach (DT_OrderGoods item in GoodsList ?? new List<DT_OrderGoods>())
            {
                // Clearing Id makes every incoming line save as a new row of this order, even if
                // it carried an Id.
                item.Id = null;
                item.OrderId = OrderId;
                DbHelper.Save(item, "DT_OrderGoods", "Id");
            }
            // Records demand only for lines that arrived with a DetailId; then MateGoods runs with
            // CompanyId (0 when null) and mode 0.
            Plan(OrderId, 1);
            MateGoods(Model.CompanyId ?? 0, OrderId, 0);
            return OrderId;
        }

        /// <summary>Excel 导入的订单：它的 OrderCode 是平台订单号；订单为正常(1)</summary>
        public int ExcelOrderAdd(DT_ExcelOrderInfo info)
        {
            // The imported OrderCode becomes the platform code and OrderCode is left null. A null
            // GoodsList becomes an empty list, and each Excel line is cast to DT_OrderGoods.
            info.PlatOrderCode = info.OrderCode;
            info.OrderCode = null;
            info.State = 1;
            info.InDate = DateTime.Now;
            return SaveOrder(info, (info.GoodsList ?? new List<DT_OrderExcelGoods>()).ConvertAll(g => (DT_OrderGoods)g));
        }

        /// <summary>改订单的一行货物(Id 0 时新加)和单价；同 UpdateOrderInfo，订单的库存分配取消，需求随规格改</summary>
        public void UpdateOrderGoodsSKU(int Id, int OrderId, decimal? GoodsPrice, int GoodsNum, int DetailId, string GoodsSKU, string GoodsName)
        {
            // Runs the full UpdateOrderInfo cycle on a single line; the model carries only
            // OrderId. The price update then targets row Id if it belongs to the order, and
            // otherwise the order's highest Id, which is taken to be the newly added line.
            UpdateOrderInfo(new DT_OrderModel { OrderId = OrderId }, new List<DT_OrderMateGoods> { new DT_OrderMateGoods { Id = Id, GoodsNum = GoodsNum, DetailId = DetailId, GoodsSKU = GoodsSKU, GoodsName = GoodsName } }, null);
            // 新加的一行是订单最后的一行
            DbHelper.Execute("update DT_OrderGoods set GoodsPrice=@p1 where Id=coalesce((select Id from DT_OrderGoods where Id=@p0 and OrderId=@p2), (select max(Id) from DT_OrderGoods where OrderId=@p2))", Id, GoodsPrice, OrderId);
        }

        /// <summary>删订单的一行货物，同 UpdateOrderInfo</summary>
        public void DeleteOrderGoodsSKU(int Id)
        {
            // Looks up the owning order so UpdateOrderInfo can release its locks and rebalance
            // demand. When the lookup gives null, nothing is deleted.
            object OrderId = DbHelper.Scalar("select OrderId from DT_OrderGoods where Id=@p0", Id);
            if (OrderId != null)
            {
                UpdateOrderInfo(new DT_OrderModel { OrderId = Convert.ToInt32(OrderId) }, null, new List<DT_OrderMateGoods> { new DT_OrderMateGoods { Id = Id } });
            }
        }

        public void UpdateOrderBuyForTM(int OrderId, int CompanyId)
        {
            UpdateOrderBuy(OrderId, CompanyId);
        }

        /// <summary>订单的一行货物锁定的各批库存</summary>
        public List<DT_MateGoodsDetail> GetMateGoodsDetail(int Id)
        {
            return DbHelper.Query<DT_MateGoodsDetail>(@"select o.InId, i.GoodsCode, i.GoodsName, d.SKU1, d.TypeDesc, p.PostionCode, o.LockNum, o.Price from DT_OrderGoodsOutList o
                join DT_OrderGoods g on g.Id=o.OrderGoodsId left join HW_GoodsDetail d on d.DetailId=g.DetailId left join HW_GoodsInfo i on i.GoodsId=d.GoodsId
                left join HW_GoodsInList l on l.InId=o.InId left join CK_StorePostion p on p.PostionId=l.PostionId where o.OrderGoodsId=@p0 order by o.Id", Id);
        }

        /// <summary>逻辑删除(State -1)</summary>
        public void DeleteOrder(int OrderId, int UserId)
        {
            SetState(OrderId, -1, UserId);
        }

        /// <summary>取消订单(State 3)</summary>
        public void DeleteCancelOrder(int OrderId, int UserId)
        {
            SetState(OrderId, 3, UserId);
        }

        /// <summary>恢复为正常(State 1)</summary>
        public void CancelBackOrder(int OrderId, int UserId)
        {
            SetState(OrderId, 1, UserId);
        }

        static void SetState(int OrderId, int State, int UserId)
        {
            DbHelper.Execute("update DT_OrderInfo set State=@p1, CancelUserId=@p2, CancelDate=now() where OrderId=@p0", OrderId, State, UserId);
        }

        /// <summary>取消了的订单：没出库的货物放开锁定的库存，不再记订单需求</summary>
        public void UpdateCancelOrderGoods(int OrderId)
        {
            UpdateOrderNoBuy(OrderId);
            Plan(OrderId, -1);
        }

        /// <summary>恢复了的订单：匹配了的货物再记订单需求，没匹配的再匹配</summary>
        public void UpdateBuyOrderGoods(int OrderId)
        {
            Plan(OrderId, 1);
            MateGoods(Convert.ToInt32(DbHelper.Scalar("select CompanyId from DT_OrderInfo where OrderId=@p0", OrderId)), OrderId, 0);
        }

        /// <summary>手工出库用：公司订单的货物，NowNum 是还没出库的数</summary>
        public List<DT_OrderOutGoods> GetOrderGoods(int OrderId, int CompanyId)
        {
            return DbHelper.Query<DT_OrderOutGoods>(@"select g.*, i.GoodsCode, d.SKU1, d.TypeDesc, g.GoodsNum-coalesce(g.OutNum,0) as NowNum from DT_OrderGoods g join DT_OrderInfo a on a.OrderId=g.OrderId
                left join HW_GoodsDetail d on d.DetailId=g.DetailId left join HW_GoodsInfo i on i.GoodsId=d.GoodsId where g.OrderId=@p0 and a.CompanyId=@p1 order by g.Id", OrderId, CompanyId);
        }

        /// <summary>订单货物的规格可出库的各批(先入的在前)：GoodsNum 是没锁定的数加上这个订单没出库的货物锁定的</summary>
        public List<HW_GoodsInList> GetOrderStoreGoods(int OrderId)
        {
            // Available per batch means stock minus all locks plus this order's own unshipped
            // locks, so batches the order already holds count as free. Example: GoodsNum 10 and
            // GoodsLockNum 6, of which this order holds 4, gives 8. Batches at 0 or below are
            // dropped, and the rest are ordered by InId.
            return DbHelper.Query<HW_GoodsInList>(@"select * from (select l.InId, l.DetailId, l.Price, l.PostPrice, l.GoodsNum-coalesce(l.GoodsLockNum,0)+coalesce((select sum(o.LockNum) from DT_OrderGoodsOutList o
                join DT_OrderGoods g on g.Id=o.OrderGoodsId where o.InId=l.InId and g.OrderId=@p0 and coalesce(g.OutNum,0)=0),0)::int as GoodsNum
                from HW_GoodsInList l where l.DetailId in (select DetailId from DT_OrderGoods where OrderId=@p0)) s where GoodsNum>0 order by InId", OrderId);
        }

        /// <summary>手工出库：先取消订单没出库的库存分配；记下取的各批，批和规格的库存减掉出库的数，规格不再记这行的需求，货物记为出库了(LockNum 同 OutNum)；订单记下出库的货物金额和运费</summary>
        public void UpdateOrderPartGoods(int OrderId, decimal GoodsPrice, decimal PostPrice, List<DT_OrderGoods> GoodsList, List<DT_OrderGoodsOutList> OutList)
        {
            // Releases and deletes the order's unshipped lock rows first, so the OutList rows
            // saved below replace them. OutList and GoodsList must not be null.
            UpdateOrderNoBuy(OrderId);
            foreach (DT_OrderGoodsOutList item in OutList)
            {
                DbHelper.Save(item, "DT_OrderGoodsOutList", "Id");
                // Only the batch's GoodsNum is reduced, not its lock count, because the locks were
                // already released above.
                DbHelper.Execute("update HW_GoodsInList set GoodsNum=GoodsNum-@p1 where InId=@p0", item.InId, item.OutNum ?? 0);
            }
            foreach (DT_OrderGoods item in GoodsList)
            {
                // Demand falls by the whole GoodsNum only on a line's first shipment (OutNum still
                // 0). Both assignments read the old OutNum, so LockNum ends equal to the new
                // OutNum. Example: OutNum 0 and OutNum argument 3 leave OutNum 3 and LockNum 3.
                DbHelper.Execute(@"update HW_GoodsDetail d set GoodsPlanNum=coalesce(d.GoodsPlanNum,0)-case when coalesce(g.OutNum,0)=0 then g.GoodsNum else 0 end
                    from DT_OrderGoods g where g.Id=@p0 and d.DetailId=g.DetailId;
                    update DT_OrderGoods set OutNum=coalesce(OutNum,0)+@p1, LockNum=coalesce(OutNum,0)+@p1 where Id=@p0", item.Id, item.OutNum ?? 0);
                // DetailId must be set, because .Value throws on null.
                HuoWuData.AddStock(item.DetailId.Value, -(item.OutNum ?? 0));
            }
            // Overwrites MatePrice and MatePostPrice with the given totals rather than adding to
            // them.
            DbHelper.Execute("update DT_OrderInfo set MatePrice=@p1, MatePostPrice=@p2 where OrderId=@p0", OrderId, GoodsPrice, PostPrice);
        }
    }
}
