/*
 * Locks stock for a chosen subset of orders, given as a comma-separated id string, and can lock
 * part of an order's goods at a time. The part lists reuse LockOrders, so only chosen orders still
 * normal and matched come back. GetMateOrderGoodsInListNew lists free stock one unit per row;
 * UpdateOrderGoodsLockNew2 groups the chosen units into per-lot rows and hands them to
 * UpdateOrderGoodsLockNew, which adds the counts to lots, goods and specs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>选定订单(逗号列表)的库存锁定，和按件锁定。订单货物的 LockNum 是累计锁定的数：锁了一部分的订单仍是已匹配(1)，下次再锁</summary>
    public partial class DD_OrderData
    {
        public List<DT_Order> GetLockPartOrderList(int CompanyId, string OrderIds, int IsError, string Sort)
        {
            // @p2 is the id array; chosen orders that are no longer State 1 and MateState 1 are
            // left out without notice.
            return DbHelper.Query<DT_Order>("select a.OrderId, a.ShopId, a.IsFba, b.RevCountry" + LockOrders + " and a.OrderId=any(@p2) order by " + Sort, CompanyId, IsError, IdList(OrderIds));
        }

        public List<DT_OrderGoods> GetLockPartOrderGoods(int CompanyId, string OrderIds, int IsError)
        {
            return DbHelper.Query<DT_OrderGoods>("select g.Id, g.OrderId, g.DetailId, g.GoodsNum, g.LockNum, g.OutNum from DT_OrderGoods g where g.OrderId in (select a.OrderId" + LockOrders + " and a.OrderId=any(@p2)) order by g.Id",
                CompanyId, IsError, IdList(OrderIds));
        }

        static int[] IdList(string list)
        {
            // An empty string gives an empty array, so any(@p2) matches nothing and both part
            // lists come back empty instead of Ids throwing.
            return list == "" ? new int[0] : Ids(list);
        }

        /// <summary>规格还没锁定的库存，一件一行(按批展开)，按仓库、先入的在前</summary>
        public List<HW_GoodsLockInList> GetMateOrderGoodsInListNew(int OrderId, int DetailId)
        {
            // generate_series yields one row per free unit and none when the free count is zero or
            // less; a lot with GoodsNum 5 and GoodsLockNum 2 gives three rows with GoodsNum 1. A
            // null StoreId sorts as store 0, first.
            return DbHelper.Query<HW_GoodsLockInList>(@"select l.InId, coalesce(l.StoreId,0) as StoreId, h.StoreType, coalesce(h.UseShop,'') as UseShop, coalesce(h.UseCountry,'') as UseCountry,
                1 as GoodsNum, l.Price, l.PostPrice from HW_GoodsInList l left join CK_StoreHouse h on h.StoreId=l.StoreId cross join generate_series(1, l.GoodsNum-coalesce(l.GoodsLockNum,0))
                where l.DetailId=@p0 order by coalesce(l.StoreId,0), l.InId", DetailId);
        }

        /// <summary>锁定订单的库存：记下取的各批并锁定它们；货物的 LockNum(本次锁定的数)加到货物和规格上；订单记为 State(2 全部锁定，1 部分)和平均成本价、运费</summary>
        public void UpdateOrderGoodsLockNew(int OrderId, int State, decimal MatePrice, decimal MatePostPrice, List<DT_OrderGoods> GoodsList, List<DT_OrderGoodsOutList> OutList)
        {
            LockLots(OutList);
            foreach (DT_OrderGoods item in GoodsList)
            {
                // LockNum here is the amount locked this time and is added, not set: locking 2 and
                // later 3 of a goods gives LockNum 5, and a null adds 0. The spec's GoodsLockNum
                // rises by the same amount through the join on DetailId.
                DbHelper.Execute(@"update DT_OrderGoods set LockNum=coalesce(LockNum,0)+@p1 where Id=@p0;
                    update HW_GoodsDetail d set GoodsLockNum=coalesce(d.GoodsLockNum,0)+@p1 from DT_OrderGoods g where g.Id=@p0 and d.DetailId=g.DetailId", item.Id, item.LockNum ?? 0);
            }
            DbHelper.Execute("update DT_OrderInfo set MateState=@p1, MatePrice=@p2, MatePostPrice=@p3 where OrderId=@p0", OrderId, State, MatePrice, MatePostPrice);
        }

        /// <summary>同上，取的库存一件一行：按订单货物和批合起来</summary>
        public void UpdateOrderGoodsLockNew2(int OrderId, int State, decimal MatePrice, decimal MatePostPrice, List<DT_OrderGoods> GoodsList, List<HW_GoodsInDetail> InList)
        {
            // Example: three unit rows for goods 7 from lot 40 and one from lot 41 become two out
            // rows with LockNum 3 and 1; Price and PostPrice come from the first row in each
            // group.
            List<DT_OrderGoodsOutList> outList = InList.GroupBy(i => new { i.OrderGoodsId, i.InId }).Select(g => new DT_OrderGoodsOutList
            {
                OrderGoodsId = g.Key.OrderGoodsId, OrderId = OrderId, InId = g.Key.InId, LockNum = g.Count(), Price = g.First().Price, PostPrice = g.First().PostPrice
            }).ToList();
            UpdateOrderGoodsLockNew(OrderId, State, MatePrice, MatePostPrice, GoodsList, outList);
        }
    }
}
