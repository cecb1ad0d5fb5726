/*
 * Handles two ways of merging orders. One builds a new order: SaveHBOrder copies the main order
 * and its recipient, HBOrder copies each joined order's goods into it and sets that order to State
 * 0 with JoinOrderId pointing at it, and CancelHBOrder undoes this. The other only tags orders
 * with a shared JoinOrderCode and SubState, set by HBOrderForTM and cleared by CancelHBOrderForTM.
 * HBRows supplies the common columns for every list and ends with a space so a where clause can
 * follow.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>合并订单(见 schema.sql 的 DT_OrderInfo)</summary>
    public partial class DD_OrderData
    {
        /// <summary>
        /// GoodsName is null and GoodsNum 0 for an order without goods.
        /// </summary>
        const string HBRows = @"select a.OrderId, a.PlatOrderCode, a.OrderDate, a.OrderLevel, a.TotalPrice, a.JoinOrderId, a.JoinOrderCode, a.SubState, c.ShopName, b.RevName, b.RevAddr,
            (select string_agg(g.GoodsName, ',' order by g.Id) from DT_OrderGoods g where g.OrderId=a.OrderId) as GoodsName,
            (select coalesce(sum(g.GoodsNum),0)::int from DT_OrderGoods g where g.OrderId=a.OrderId) as GoodsNum
            from DT_OrderInfo a join DT_OrderXXInfo b on b.OrderId=a.OrderId left join JC_Shop c on c.ShopId=a.ShopId ";
        /// <summary>可以合并的：正常、未打印未发货、没锁定库存、没合并过</summary>
        const string Open = "a.State=1 and a.PrintState=0 and a.PostState=0 and a.MateState<2 and a.IsJoin=0 and a.JoinOrderCode is null";

        /// <summary>可以合并的订单：time 以后下单的，同店铺同收件人同地址的有两个以上，按收件人排在一起</summary>
        public List<DT_HBOrder> GetCanHBOrder(int CompanyId, DateTime time)
        {
            // Rewriting with Replace relies on Open containing "a." only as the alias prefix. An
            // order is listed only if another open order of the same shop placed after time has
            // exactly the same RevName and RevAddr; null names or addresses never pair.
            return DbHelper.Query<DT_HBOrder>(HBRows + "where a.CompanyId=@p0 and a.OrderDate>=@p1 and " + Open + @" and exists (select 1 from DT_OrderInfo a2 join DT_OrderXXInfo b2 on b2.OrderId=a2.OrderId
                where a2.CompanyId=@p0 and a2.OrderId<>a.OrderId and a2.OrderDate>=@p1 and a2.ShopId=a.ShopId and b2.RevName=b.RevName and b2.RevAddr=b.RevAddr and " + Open.Replace("a.", "a2.") + @")
                order by a.ShopId, b.RevName, b.RevAddr, a.OrderDate", CompanyId, time);
        }

        public List<DT_HBOrder> GetCanHBOrderForTM(int CompanyId, DateTime time)
        {
            return GetCanHBOrder(CompanyId, time);
        }

        /// <summary>time 以后合并出的订单(还在处理的)</summary>
        public List<DT_HBOrder> GetNowHBOrder(int CompanyId, DateTime time)
        {
            // IsJoin 1 with a null JoinOrderCode picks orders made by SaveHBOrder, which sets
            // IsJoin and does not set JoinOrderCode; InDate is their creation time.
            return DbHelper.Query<DT_HBOrder>(HBRows + "where a.CompanyId=@p0 and a.InDate>=@p1 and a.IsJoin=1 and a.JoinOrderCode is null and a.State>0 order by a.OrderId desc", CompanyId, time);
        }

        /// <summary>time 以后下单的、合并在一个 JoinOrderCode 下的订单，主订单在前</summary>
        public List<DT_HBOrder> GetNowHBOrderForTM(int CompanyId, DateTime time)
        {
            // Sorting by JoinOrderCode, then SubState descending, keeps each group together with
            // its SubState 1 order first.
            return DbHelper.Query<DT_HBOrder>(HBRows + "where a.CompanyId=@p0 and a.OrderDate>=@p1 and a.JoinOrderCode is not null order by a.JoinOrderCode desc, a.SubState desc, a.OrderId", CompanyId, time);
        }

        /// <summary>并进合并订单 HbOrderId 的订单</summary>
        public List<DT_HBOrder> GetHBOrder(string HbOrderId)
        {
            // int.Parse throws on a non-numeric id.
            return DbHelper.Query<DT_HBOrder>(HBRows + "where a.JoinOrderId=@p0 order by a.OrderId", int.Parse(HbOrderId));
        }

        /// <summary>可以并进去的订单，按订单号、收件人(一段，空时不限)找</summary>
        public List<DT_HBOrder> GetNoHBOrder(int CompanyId, string PlatOrderCode, string RevName)
        {
            // Null filters become "", so like '%%' matches anything; RevName is coalesced, but an
            // order with a null PlatOrderCode never matches. JoinOrderId null excludes orders
            // already joined.
            return DbHelper.Query<DT_HBOrder>(HBRows + "where a.CompanyId=@p0 and " + Open + @" and a.JoinOrderId is null
                and a.PlatOrderCode like '%' || @p1 || '%' and coalesce(b.RevName,'') like '%' || @p2 || '%' order by a.OrderId desc", CompanyId, PlatOrderCode ?? "", RevName ?? "");
        }

        /// <summary>新建合并订单：抄主订单 MainOrderId 的订单和收件人，订单号、金额用 model 的；返回它的 OrderId</summary>
        public int SaveHBOrder(DT_HBOrder model, int MainOrderId)
        {
            // Only PlatOrderCode and TotalPrice come from model; State is 1, IsJoin 1, InDate now,
            // and columns not listed, such as JoinOrderCode, are not copied.
            int id = Convert.ToInt32(DbHelper.Scalar(@"insert into DT_OrderInfo (CompanyId, ShopId, PlatId, PlatOrderCode, OrderDate, TotalPrice, MoneyCode, BuyDate, InUserId, InDate, OrderCode, State, OrderLevel, IsFba, IsJoin, OrderOutDate)
                select CompanyId, ShopId, PlatId, @p1, OrderDate, @p2, MoneyCode, BuyDate, InUserId, now(), OrderCode, 1, OrderLevel, IsFba, 1, OrderOutDate from DT_OrderInfo where OrderId=@p0 returning OrderId",
                MainOrderId, model.PlatOrderCode, model.TotalPrice));
            CopyRev(MainOrderId, id);
            return id;
        }

        static void CopyRev(int FromId, int ToId)
        {
            // Copies recipient and post settings only; TrackCode, TotalWeight and PostFee are not
            // copied.
            DbHelper.Execute(@"insert into DT_OrderXXInfo (OrderId, RevName, RevPhone, RevMoblie, RevCountry, CountryName, CountryCode, RevProvince, RevCity, RevArea, RevAddr, RevPostCode, Post, PostInfo, OnlinePostId, SendAddr, IsLeaveWord)
                select @p1, RevName, RevPhone, RevMoblie, RevCountry, CountryName, CountryCode, RevProvince, RevCity, RevArea, RevAddr, RevPostCode, Post, PostInfo, OnlinePostId, SendAddr, IsLeaveWord from DT_OrderXXInfo where OrderId=@p0", FromId, ToId);
        }

        /// <summary>订单并进合并订单：它的货物抄过去(保留匹配的规格)，它不再处理(State 0)；合并订单的货物都匹配了时记为已匹配</summary>
        public void HBOrder(int OrderId, string HbOrderId)
        {
            // Goods are copied without LockNum or OutNum, and GoodsPlanNum is left unchanged.
            // MateState is recomputed after the insert and only while below 2: any goods with a
            // null DetailId set it back to 0.
            DbHelper.Execute(@"insert into DT_OrderGoods (OrderId, DetailId, GoodsNum, GoodsSKU, GoodsName) select @p1, DetailId, GoodsNum, GoodsSKU, GoodsName from DT_OrderGoods where OrderId=@p0 order by Id;
                update DT_OrderInfo set State=0, JoinOrderId=@p1 where OrderId=@p0;
                update DT_OrderInfo a set MateState=case when exists (select 1 from DT_OrderGoods where OrderId=@p1 and DetailId is null) then 0 else 1 end where OrderId=@p1 and MateState<2", OrderId, int.Parse(HbOrderId));
        }

        /// <summary>加进合并订单的订单：金额加到合并订单上</summary>
        public void SaveAddHBOrder(DT_HBOrder model)
        {
            // Nothing changes unless model.OrderId is an order with IsJoin 1; a null TotalPrice in
            // that row counts as 0.
            DbHelper.Execute("update DT_OrderInfo set TotalPrice=coalesce(TotalPrice,0)+@p1 where OrderId=@p0 and IsJoin=1", model.OrderId, model.TotalPrice);
        }

        /// <summary>取消合并：并进去的订单恢复正常，合并订单和它的货物、收件人删掉</summary>
        public void CancelHBOrder(int HbOrderId)
        {
            // merged is true only for an order made by SaveHBOrder (IsJoin 1, no JoinOrderCode);
            // for a tagged order it is false and nothing is deleted.
            bool merged = Convert.ToInt32(DbHelper.Scalar("select count(*) from DT_OrderInfo where OrderId=@p0 and IsJoin=1 and JoinOrderCode is null", HbOrderId)) > 0;
            if (merged)
            {
                UpdateOrderNoBuy(HbOrderId);
            }
            // Joined orders go back to State 1 in every case, before the merged order is deleted;
            // HBOrder never changed their own goods or MateState.
            DbHelper.Execute("update DT_OrderInfo set State=1, JoinOrderId=null where JoinOrderId=@p0", HbOrderId);
            if (merged)
            {
                // Goods and recipient are deleted before the order row.
                DbHelper.Execute("delete from DT_OrderGoods where OrderId=@p0; delete from DT_OrderXXInfo where OrderId=@p0; delete from DT_OrderInfo where OrderId=@p0", HbOrderId);
            }
        }

        /// <summary>订单合并到 JoinOrderCode 下；SubState 1 是主订单</summary>
        public void HBOrderForTM(int OrderId, string JoinOrderCode, int SubState)
        {
            DbHelper.Execute("update DT_OrderInfo set IsJoin=1, JoinOrderCode=@p1, SubState=@p2 where OrderId=@p0", OrderId, JoinOrderCode, SubState);
        }

        public void CancelHBOrderForTM(string JoinOrderCode)
        {
            // Clears every order carrying the code, the main order included.
            DbHelper.Execute("update DT_OrderInfo set IsJoin=0, JoinOrderCode=null, SubState=0 where JoinOrderCode=@p0", JoinOrderCode);
        }
    }
}
