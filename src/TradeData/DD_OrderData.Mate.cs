/*
 * Matches order goods to company specs and locks stock for matched orders, moving MateState from 0
 * to 1 to 2. MateGoods fills DetailId by SKU and adds the quantities to the spec's GoodsPlanNum.
 * The lock lists pick normal orders with MateState 1 through LockOrders and the free lots of a
 * spec; UpdateOrderGoodsLock then records the lots through LockLots, raises lock counts to the
 * full quantity and marks the order locked.
 */
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>订单匹配和库存锁定：MateState 0 未匹配，1 货物都对上了规格，2 库存已锁定。
    /// 匹配时对上的数量记进规格的订单需求(GoodsPlanNum)；锁定时数量记进库存批和规格的 GoodsLockNum，订单货物的 LockNum，锁定的批记在 DT_OrderGoodsOutList</summary>
    public partial class DD_OrderData
    {
        /// <summary>订单的货物中还没匹配的，按 SKU 对上公司的规格(SKU1)；货物都对上了，订单记为已匹配。库存已锁定的订单不动</summary>
        public void MateGoods(int CompanyId, int OrderId, int MateState)
        {
            if (MateState > 1) return;
            // Only goods with no DetailId (null or 0) are matched, so a repeat call does not add
            // their quantity to GoodsPlanNum twice; two goods with the same SKU and counts 2 and 3
            // add 5 to that spec. The order update is a separate statement after the CTE, so it
            // sees the new DetailIds, and an order without goods stays unmatched.
            DbHelper.Execute(@"with m as (update DT_OrderGoods g set DetailId=d.DetailId from HW_GoodsDetail d join HW_GoodsInfo i on i.GoodsId=d.GoodsId
                    where g.OrderId=@p1 and coalesce(g.DetailId,0)=0 and i.CompanyId=@p0 and i.State=1 and d.SKU1=g.GoodsSKU returning g.DetailId, g.GoodsNum)
                update HW_GoodsDetail d set GoodsPlanNum=coalesce(d.GoodsPlanNum,0)+s.Num from (select DetailId, sum(GoodsNum) as Num from m group by DetailId) s where d.DetailId=s.DetailId;
                update DT_OrderInfo set MateState=1 where OrderId=@p1 and CompanyId=@p0 and MateState<2 and exists (select 1 from DT_OrderGoods where OrderId=@p1)
                    and not exists (select 1 from DT_OrderGoods where OrderId=@p1 and coalesce(DetailId,0)=0)", CompanyId, OrderId);
        }

        /// <summary>要锁定库存的订单(正常、已匹配)；IsError 1 只要有返回地址或留言的</summary>
        const string LockOrders = @" from DT_OrderInfo a join DT_OrderXXInfo b on b.OrderId=a.OrderId left join JC_Shop d on d.ShopId=a.ShopId
            where a.CompanyId=@p0 and a.State=1 and a.MateState=1 and (@p1<>1 or b.SendAddr>0 or b.IsLeaveWord=1)";

        public List<DT_Order> GetLockOrderList(int CompanyId, int IsError, string Sort)
        {
            // IsError fills @p1; any value other than 1 turns the address and message test off.
            return DbHelper.Query<DT_Order>("select a.OrderId, a.ShopId, a.IsFba, b.RevCountry" + LockOrders + " order by " + Sort, CompanyId, IsError);
        }

        public List<DT_OrderGoods> GetLockOrderGoods(int CompanyId, int IsError)
        {
            return DbHelper.Query<DT_OrderGoods>("select g.Id, g.OrderId, g.DetailId, g.GoodsNum, g.LockNum, g.OutNum from DT_OrderGoods g where g.OrderId in (select a.OrderId" + LockOrders + ") order by g.Id", CompanyId, IsError);
        }

        /// <summary>规格还没锁定完的各批库存(GoodsNum 是未锁定的数)，按仓库、先入的在前</summary>
        public List<HW_GoodsLockInList> GetMateOrderGoodsInList(int OrderId, int DetailId)
        {
            // The free count is used both as the returned GoodsNum and as the filter, so fully
            // locked lots are skipped.
            return DbHelper.Query<HW_GoodsLockInList>(@"select l.InId, coalesce(l.StoreId,0) as StoreId, h.StoreType, coalesce(h.UseShop,'') as UseShop, coalesce(h.UseCountry,'') as UseCountry,
                l.GoodsNum-coalesce(l.GoodsLockNum,0) as GoodsNum, l.Price, l.PostPrice from HW_GoodsInList l left join CK_StoreHouse h on h.StoreId=l.StoreId
                where l.DetailId=@p0 and l.GoodsNum-coalesce(l.GoodsLockNum,0)>0 order by coalesce(l.StoreId,0), l.InId", DetailId);
        }

        /// <summary>锁定订单的库存：记下取的各批并锁定它们，货物和它们的规格记为锁定，订单记为已锁定(2)和它的平均成本价、运费</summary>
        public void UpdateOrderGoodsLock(int OrderId, decimal MatePrice, decimal MatePostPrice, List<DT_OrderGoods> GoodsList, List<DT_OrderGoodsOutList> OutList)
        {
            LockLots(OutList);
            foreach (DT_OrderGoods item in GoodsList)
            {
                // The spec gets only the still unlocked part, GoodsNum minus LockNum, before
                // LockNum is set to GoodsNum; swapping the two statements would add 0. Example:
                // GoodsNum 5 with 2 already locked adds 3.
                DbHelper.Execute(@"update HW_GoodsDetail d set GoodsLockNum=coalesce(d.GoodsLockNum,0)+g.GoodsNum-coalesce(g.LockNum,0) from DT_OrderGoods g where g.Id=@p0 and d.DetailId=g.DetailId;
                    update DT_OrderGoods set LockNum=GoodsNum where Id=@p0", item.Id);
            }
            DbHelper.Execute("update DT_OrderInfo set MateState=2, MatePrice=@p1, MatePostPrice=@p2 where OrderId=@p0", OrderId, MatePrice, MatePostPrice);
        }

        /// <summary>记下订单取的各批，并把取的数加到批的锁定上</summary>
        static void LockLots(List<DT_OrderGoodsOutList> OutList)
        {
            foreach (DT_OrderGoodsOutList item in OutList)
            {
                DbHelper.Save(item, "DT_OrderGoodsOutList", "Id");
                // The lot's lock count rises by the row's LockNum right after the row is saved; an
                // empty OutList changes nothing.
                DbHelper.Execute("update HW_GoodsInList set GoodsLockNum=coalesce(GoodsLockNum,0)+@p1 where InId=@p0", item.InId, item.LockNum);
            }
        }
    }
}
