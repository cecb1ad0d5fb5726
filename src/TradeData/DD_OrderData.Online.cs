/*
 * Writes the results of online shipping, OneWorld parcel creation, tracking numbers and imported
 * freight and weight into an order's DT_OrderXXInfo row, and reads buyer messages and marks them
 * read. Each write is a single update keyed by OrderId. The two ImportOrderWeight overloads share
 * the SetWeight prefix and differ only in the id list appended after "in". Buyer messages reach an
 * order through DT_Leaveword.orderId, which holds the platform order code, and every message query
 * starts from the Leavewords select.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>速卖通线上发货、OneWorld 包裹、导入的重量运费、买家留言</summary>
    public partial class DD_OrderData
    {
        /// <summary>已建线上发货单：记下线上物流服务、国内快递和它的单号，物流服务 Post</summary>
        public void UpdateOrderOnline(int OrderId, int InnerPostId, string InnerCode, int Post, string OnlinePostId)
        {
            // A null InnerCode or OnlinePostId is stored as an empty string, so this update never
            // sets those columns to null.
            DbHelper.Execute("update DT_OrderXXInfo set InnerPostId=@p1, InnerCode=@p2, Post=@p3, OnlinePostId=@p4 where OrderId=@p0", OrderId, InnerPostId, InnerCode ?? "", Post, OnlinePostId ?? "");
        }

        /// <summary>订单的跟踪号</summary>
        public void UpdateOrderTrackCode(int OrderId, string TrackCode)
        {
            DbHelper.Execute("update DT_OrderXXInfo set TrackCode=@p1 where OrderId=@p0", OrderId, TrackCode);
        }

        public void UpdateOrderOnlineTrackNo(int OrderId, string TrackCode)
        {
            UpdateOrderTrackCode(OrderId, TrackCode);
        }

        public void UpdatePrintOrder(int OrderId)
        {
            UpdateOrderPrint(OrderId);
        }

        /// <summary>OneWorld 建了包裹：物流服务、OneWorld 的物流方式(LogisticsId)、处理号和跟踪号</summary>
        public void UpdateOrderPostOneCode(int OrderId, int PostId, int LogisticsId, string ProcessCode, string TrackCode)
        {
            // Two separate updates run in turn: the logistics columns and process code first, then
            // the tracking number through UpdateOrderTrackCode.
            UpdateOrderPostOneCode2(OrderId, PostId, LogisticsId, ProcessCode);
            UpdateOrderTrackCode(OrderId, TrackCode);
        }

        /// <summary>同上，还没有跟踪号</summary>
        public void UpdateOrderPostOneCode2(int OrderId, int PostId, int LogisticsId, string ProcessCode)
        {
            DbHelper.Execute("update DT_OrderXXInfo set Post=@p1, LogisticsId=@p2, PostOneCode=@p3 where OrderId=@p0", OrderId, PostId, LogisticsId, ProcessCode);
        }

        /// <summary>平台订单号的订单记下运费和重量(克)；小于 0 的不改</summary>
        public void ImportOrderWeight(string PlatOrderCode, decimal PostFee, decimal TotalWeight)
        {
            // Every order whose PlatOrderCode matches is updated, so a code shared by several
            // orders sets the same fee and weight on all of them.
            DbHelper.Execute(SetWeight + "(select OrderId from DT_OrderInfo where PlatOrderCode=@p0)", PlatOrderCode, PostFee, TotalWeight);
        }

        public void ImportOrderWeight(int OrderId, decimal PostFee, decimal TotalWeight)
        {
            DbHelper.Execute(SetWeight + "(@p0)", OrderId, PostFee, TotalWeight);
        }

        /// <summary>
        /// A negative argument keeps the current column value. For example, PostFee -1 with
        /// TotalWeight 250 leaves PostFee as it is and sets TotalWeight to 250. The text ends with
        /// "in " so callers must append a parenthesised id list or subquery.
        /// </summary>
        const string SetWeight = "update DT_OrderXXInfo set PostFee=case when @p1<0 then PostFee else @p1 end, TotalWeight=case when @p2<0 then TotalWeight else @p2 end where OrderId in ";

        const string Leavewords = "select a.*, c.ShopName from DT_Leaveword a left join JC_Shop c on c.ShopId=a.ShopId ";

        /// <summary>买家留言，b 是留言的订单(平台订单号)</summary>
        public List<DT_Leaveword> GetListDT_Leaveword(RefParameterCollection where, int PageIndex, int PageSize, string Order, ref int RowCount)
        {
            // The inner join keeps only messages whose orderId equals some order's PlatOrderCode,
            // and a message that matches several orders comes back once per order. The where
            // collection supplies the condition placed at {where}.
            return DbHelper.QueryPage<DT_Leaveword>(Leavewords + "join DT_OrderInfo b on b.PlatOrderCode=a.orderId where {where}", where, Order, PageIndex, PageSize, out RowCount);
        }

        /// <summary>订单(平台订单号)的买家留言，先留的在前</summary>
        public List<DT_Leaveword> GetLeavewordFromOrder(string OrderCode)
        {
            return DbHelper.Query<DT_Leaveword>(Leavewords + "where a.orderId=@p0 order by a.wordCreateCN, a.Id", OrderCode);
        }

        /// <summary>同上，未读的</summary>
        public List<DT_Leaveword> GetLeavewordFromOrderNoRead(string OrderCode)
        {
            // A null isRead counts as unread. Id breaks ties between messages with the same
            // wordCreateCN.
            return DbHelper.Query<DT_Leaveword>(Leavewords + "where a.orderId=@p0 and not coalesce(a.isRead,false) order by a.wordCreateCN, a.Id", OrderCode);
        }

        public void UpdateLeavewordState(int Id)
        {
            DbHelper.Execute("update DT_Leaveword set isRead=true where Id=@p0", Id);
        }

        /// <summary>订单的留言都记为已读</summary>
        public void UpdateLeavewordStateForOrder(string OrderCode)
        {
            DbHelper.Execute("update DT_Leaveword set isRead=true where orderId=@p0", OrderCode);
        }
    }
}
