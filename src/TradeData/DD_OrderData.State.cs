/*
 * Moves orders through their stock states (locked, shipped, returned) and their print and post
 * states, and swaps the sort order of distribution settings. UpdateMateGoodsNew locks batches for
 * matched lines and sets MateState 2. MoveOrderStock applies or reverses shipment across batches,
 * specs and goods totals, and the Post, weighing and return methods combine it with state updates.
 * Package weighing marks the order as posted only once no package is still pending.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>订单状态：优先级、备货、出库(称重发货时)和退回，打印、发货状态；配货排序和店铺等级</summary>
    public partial class DD_OrderData
    {
        public void UpdateOrderLevel(int OrderId, int AddNum)
        {
            // A null OrderLevel counts as 0, and AddNum may be negative.
            DbHelper.Execute("update DT_OrderInfo set OrderLevel=coalesce(OrderLevel,0)+@p1 where OrderId=@p0", OrderId, AddNum);
        }

        /// <summary>备货：订单已匹配的货物还没锁定的数全部锁定(库存不够也锁)，从规格的各批里按先入的取还有的，订单记为已锁定(2)</summary>
        public void UpdateMateGoodsNew(int OrderId)
        {
            // need holds each matched line's unlocked quantity n. lot lists that spec's batches
            // with free stock f and a running total upto by InId. A batch is used while upto-f <
            // n, taking least(f, n-(upto-f)). Example: n 5 with batches of 3 and 4 takes 3 and
            // then 2. The spec lock is raised by the full n even when the batches fall short, and
            // it must run before LockNum is set to GoodsNum, because it reads the old LockNum.
            DbHelper.Execute(@"with need as (select Id, OrderId, DetailId, GoodsNum-coalesce(LockNum,0) as n from DT_OrderGoods where OrderId=@p0 and DetailId is not null and GoodsNum>coalesce(LockNum,0)),
                lot as (select need.Id, need.OrderId, need.n, l.InId, l.Price, l.PostPrice, l.GoodsNum-coalesce(l.GoodsLockNum,0) as f,
                    sum(l.GoodsNum-coalesce(l.GoodsLockNum,0)) over (partition by need.Id order by l.InId) as upto
                    from need join HW_GoodsInList l on l.DetailId=need.DetailId and l.GoodsNum>coalesce(l.GoodsLockNum,0)),
                ins as (insert into DT_OrderGoodsOutList (OrderGoodsId, OrderId, InId, LockNum, Price, PostPrice)
                    select Id, OrderId, InId, least(f, n-(upto-f)), Price, PostPrice from lot where upto-f<n returning InId, LockNum)
                update HW_GoodsInList l set GoodsLockNum=coalesce(l.GoodsLockNum,0)+s.n from (select InId, sum(LockNum) as n from ins group by InId) s where l.InId=s.InId;
                update HW_GoodsDetail d set GoodsLockNum=coalesce(d.GoodsLockNum,0)+s.n from (select DetailId, sum(GoodsNum-coalesce(LockNum,0)) as n from DT_OrderGoods
                    where OrderId=@p0 and DetailId is not null group by DetailId) s where d.DetailId=s.DetailId;
                update DT_OrderGoods set LockNum=GoodsNum where OrderId=@p0 and DetailId is not null;
                update DT_OrderInfo set MateState=2 where OrderId=@p0", OrderId);
        }

        public void UpdateMateGoodsNew2(int OrderId)
        {
            UpdateMateGoodsNew(OrderId);
        }

        /// <summary>已自发货的订单备货：锁定后就出库</summary>
        public void UpdateMateGoodsNewPost(int OrderId)
        {
            // Lock first so the lines have LockNum; UpdateDelOrderGoods then ships exactly those
            // locked quantities.
            UpdateMateGoodsNew(OrderId);
            UpdateDelOrderGoods(OrderId);
        }

        public void UpdateMateGoodsNewPost2(int OrderId)
        {
            UpdateMateGoodsNewPost(OrderId);
        }

        /// <summary>出库：订单货物锁定而没出库的数从锁定的批、规格的库存和锁定、订单需求里减掉，记为已出库(OutNum)</summary>
        public void UpdateDelOrderGoods(int OrderId)
        {
            // Applies to lines that are matched, unshipped and locked, and sets OutNum to the
            // locked quantity.
            MoveOrderStock(OrderId, -1, "coalesce(g.OutNum,0)=0 and g.LockNum>0", "OutNum=LockNum");
        }

        /// <summary>OrderId 的货物(cond)的库存按 sign 出库(-1)或放回(1)：批和规格的库存、锁定，规格的订单需求，货物的总库存；再改货物(set)</summary>
        static void MoveOrderStock(int OrderId, int sign, string cond, string set)
        {
            // cond is inserted unchanged into every statement, so it must only use the alias g.
            string lines = "select g.* from DT_OrderGoods g where g.OrderId=@p0 and g.DetailId is not null and " + cond;
            // Batches and specs change by sign times the locked quantity, while spec demand
            // changes by sign times GoodsNum. Goods totals are recomputed from all their specs.
            // Example with sign -1, a line of 5 locked as 3 and 2 in two batches: those batches
            // lose 3 and 2 of stock and lock, and the spec loses 5 of stock, lock and demand. The
            // set update comes last because it changes the rows that cond selects.
            DbHelper.Execute(@"update HW_GoodsInList l set GoodsNum=l.GoodsNum+@p1*s.n, GoodsLockNum=coalesce(l.GoodsLockNum,0)+@p1*s.n
                    from (select o.InId, sum(o.LockNum) as n from DT_OrderGoodsOutList o join (" + lines + @") g on g.Id=o.OrderGoodsId group by o.InId) s where l.InId=s.InId;
                update HW_GoodsDetail d set GoodsNum=coalesce(d.GoodsNum,0)+@p1*s.n, GoodsLockNum=coalesce(d.GoodsLockNum,0)+@p1*s.n, GoodsPlanNum=coalesce(d.GoodsPlanNum,0)+@p1*s.p
                    from (select g.DetailId, sum(g.LockNum) as n, sum(g.GoodsNum) as p from (" + lines + @") g group by g.DetailId) s where d.DetailId=s.DetailId;
                update HW_GoodsInfo i set GoodsNum=(select sum(coalesce(GoodsNum,0)) from HW_GoodsDetail where GoodsId=i.GoodsId)
                    where GoodsId in (select d.GoodsId from HW_GoodsDetail d join (" + lines + @") g on g.DetailId=d.DetailId);
                update DT_OrderGoods g set " + set + " where g.OrderId=@p0 and g.DetailId is not null and " + cond, OrderId, sign);
        }

        /// <summary>拆分发包的订单：包裹都发了时出库</summary>
        public void UpdateDelSpareOrderGoods(int OrderId)
        {
            // Ships only when IsSpare is 1 and no package has PostState 0 or null. An order with
            // no packages passes this test.
            if (Convert.ToInt32(DbHelper.Scalar("select count(*) from DT_OrderInfo a where OrderId=@p0 and IsSpare=1 and not exists (select 1 from DT_OrderSpare where OrderId=a.OrderId and coalesce(PostState,0)=0)", OrderId)) > 0)
            {
                UpdateDelOrderGoods(OrderId);
            }
        }

        public void UpdateDelSpareOrderGoodsNew(int OrderId)
        {
            UpdateDelSpareOrderGoods(OrderId);
        }

        /// <summary>称重后：订单的重量、邮费，记为已发货(PostState 1)</summary>
        public void UpdateOrderGoods(int OrderId, decimal Weight, decimal PostFee)
        {
            DbHelper.Execute(@"update DT_OrderXXInfo set TotalWeight=@p1, PostFee=@p2 where OrderId=@p0;
                update DT_OrderInfo set PostState=1, PostDate=now() where OrderId=@p0", OrderId, Weight, PostFee);
        }

        /// <summary>称重后，同时出库</summary>
        public void UpdateOrderGoodsNew(int OrderId, decimal Weight, decimal PostFee)
        {
            UpdateOrderGoods(OrderId, Weight, PostFee);
            UpdateDelOrderGoods(OrderId);
        }

        /// <summary>再次称重：只改重量、邮费</summary>
        public void UpdateOrderGoodsAgin(int OrderId, decimal Weight, decimal PostFee)
        {
            DbHelper.Execute("update DT_OrderXXInfo set TotalWeight=@p1, PostFee=@p2 where OrderId=@p0", OrderId, Weight, PostFee);
        }

        /// <summary>拆分的包裹称重：包裹的重量、邮费，记为已发；包裹都发了时订单记为已发货</summary>
        public void UpdateOrderSparePost(int SpareId, int OrderId, decimal Weight, decimal PostFee)
        {
            // The package is marked first, so the order check that follows already sees it as
            // posted.
            DbHelper.Execute(@"update DT_OrderSpare set Weight=@p2, PostFee=@p3, PostState=1 where SpareId=@p0;
                update DT_OrderInfo a set PostState=1, PostDate=now() where OrderId=@p1 and not exists (select 1 from DT_OrderSpare where OrderId=@p1 and coalesce(PostState,0)=0)", SpareId, OrderId, Weight, PostFee);
        }

        /// <summary>改回未打印</summary>
        public void UpdatePrintState(int OrderId)
        {
            DbHelper.Execute("update DT_OrderInfo set PrintState=0, PrintDate=null where OrderId=@p0", OrderId);
        }

        /// <summary>改回原始单：未打印、未发货</summary>
        public void UpdatePrintStateNew(int OrderId)
        {
            DbHelper.Execute("update DT_OrderInfo set PrintState=0, PrintDate=null, PostState=0, PostDate=null where OrderId=@p0", OrderId);
        }

        /// <summary>改回未发货(正常)</summary>
        public void UpdateOrderNoPost(int OrderId)
        {
            DbHelper.Execute("update DT_OrderInfo set State=1, PostState=0, PostDate=null where OrderId=@p0", OrderId);
        }

        /// <summary>改回未发货，出库了的放回库存(仍锁定)</summary>
        public void UpdateOrderNoPostNew(int OrderId)
        {
            // Returns shipped quantities to batches and specs, restoring their locks and demand,
            // and sets OutNum back to 0. The order then goes back to State 1 and unposted.
            MoveOrderStock(OrderId, 1, "g.OutNum>0", "OutNum=0");
            UpdateOrderNoPost(OrderId);
        }

        /// <summary>打印完成</summary>
        public void UpdateOrderPrint(int OrderId)
        {
            DbHelper.Execute("update DT_OrderInfo set PrintState=1, PrintDate=now() where OrderId=@p0", OrderId);
        }

        public void UpdateOrderCode(int OrderId, string OrderCode)
        {
            DbHelper.Execute("update DT_OrderInfo set OrderCode=@p1 where OrderId=@p0", OrderId, OrderCode);
        }

        /// <summary>两项配货排序对调次序</summary>
        public void UpdateLevelConfig(int UpId, int DownId)
        {
            // Each row takes the other's SortNo from the old values. Example: SortNo 3 and 5
            // become 5 and 3. Passing the same Id twice leaves it unchanged.
            DbHelper.Execute("update DT_LevelConfig a set SortNo=b.SortNo from DT_LevelConfig b where (a.Id=@p0 and b.Id=@p1) or (a.Id=@p1 and b.Id=@p0)", UpId, DownId);
        }

        public void UpdateShopLevel(int ShopId, int LevelGrade)
        {
            DbHelper.Execute("update JC_Shop set LevelGrade=@p1 where ShopId=@p0", ShopId, LevelGrade);
        }
    }
}
