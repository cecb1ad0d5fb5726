/*
 * Reads and writes the shipping side of an order: goods with weight and volume, split packages in
 * DT_OrderSpare and DT_OrderSpareDetail, the sender address, post and track states, and the rows a
 * carrier spreadsheet is filled from. Splitting goes through UpdateOrderSpare, which clears old
 * packages first; SaveOrderSpare and SaveOrderSpareDetail then store each new package.
 * UpdateSendState only moves orders out of PostState 0, UpdateSendDoneState sets PostState 1, and
 * the export queries pick PostState 1 orders by PostDate. Several methods only forward to another
 * with the same arguments.
 */
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>给物流接口的货物，拆分的包裹，寄件地址，向平台声明发货，发货状态，物流商的 Excel 的数据</summary>
    public partial class DD_OrderData
    {
        /// <summary>订单的货物，带规格的重量(克)、体积和订单的币种</summary>
        public List<DT_OrderGoods> GetOrderGoodsDetailList(int OrderId)
        {
            // Weight and volume come from the spec row when set, else from the goods row; goods
            // with no matched spec get null GoodsCode, weight and volume. The inner join to
            // DT_OrderInfo is there for MoneyCode.
            return DbHelper.Query<DT_OrderGoods>(@"select g.*, i.GoodsCode, d.SKU1, d.TypeDesc, a.MoneyCode, coalesce(d.Weight, i.Weight) as Weight, coalesce(d.Solid, i.Solid) as Solid
                from DT_OrderGoods g join DT_OrderInfo a on a.OrderId=g.OrderId left join HW_GoodsDetail d on d.DetailId=g.DetailId left join HW_GoodsInfo i on i.GoodsId=d.GoodsId where g.OrderId=@p0 order by g.Id", OrderId);
        }

        public List<DT_OrderSpare> GetSpareOrderListNew(int OrderId)
        {
            return GetOrderSpareList(OrderId);
        }

        public void UpdateSpareOrderTrackCode(int SpareId, string TrackCode)
        {
            DbHelper.Execute("update DT_OrderSpare set TrackCode=@p1 where SpareId=@p0", SpareId, TrackCode);
        }

        /// <summary>不再拆分发包：包裹和它们的货物删掉</summary>
        public void CancelOrderSpare(int OrderId)
        {
            // Package details are deleted first because their subquery finds packages by OrderId;
            // deleting DT_OrderSpare first would leave the details behind. An order with no
            // packages only gets IsSpare reset to 0.
            DbHelper.Execute(@"delete from DT_OrderSpareDetail where SpareId in (select SpareId from DT_OrderSpare where OrderId=@p0);
                delete from DT_OrderSpare where OrderId=@p0; update DT_OrderInfo set IsSpare=0 where OrderId=@p0", OrderId);
        }

        /// <summary>重新拆分发包：原来的包裹删掉，订单记为拆分，第一个包裹的跟踪号和物流服务记在订单上</summary>
        public void UpdateOrderSpare(int OrderId, string TrackCode, int Post)
        {
            // Packages saved before this call are removed by it, so new ones must be saved with
            // SaveOrderSpare after it.
            CancelOrderSpare(OrderId);
            // IsSpare goes back to 1 right after CancelOrderSpare set it to 0; TrackCode and Post
            // overwrite whatever the order had.
            DbHelper.Execute("update DT_OrderInfo set IsSpare=1 where OrderId=@p0; update DT_OrderXXInfo set TrackCode=@p1, Post=@p2 where OrderId=@p0", OrderId, TrackCode, Post);
        }

        public int SaveOrderSpare(DT_OrderSpare model)
        {
            return DbHelper.Save(model, "DT_OrderSpare", "SpareId");
        }

        public int SaveOrderSpareDetail(DT_OrderSpareDetail model)
        {
            return DbHelper.Save(model, "DT_OrderSpareDetail", "Id");
        }

        /// <summary>订单的寄件地址</summary>
        public void UpdateOrderAddr(int OrderId, int AddrId)
        {
            DbHelper.Execute("update DT_OrderXXInfo set AddrId=@p1 where OrderId=@p0", OrderId, AddrId);
        }

        /// <summary>已向平台声明发货(TrackState 1)</summary>
        public void UpdateOrderTrack(int OrderId)
        {
            DbHelper.Execute("update DT_OrderXXInfo set TrackState=1 where OrderId=@p0", OrderId);
        }

        /// <summary>合并订单里的订单：并进它的，或同一个 JoinOrderCode 的</summary>
        public List<DT_HBOrder> GetHBOrderList(int OrderId)
        {
            // Matches both ways of merging: orders whose JoinOrderId is this order, and orders
            // sharing its JoinOrderCode, which includes this order itself when it has a code; a
            // null code makes the second test match nothing.
            return DbHelper.Query<DT_HBOrder>(HBRows + "where a.JoinOrderId=@p0 or a.JoinOrderCode=(select JoinOrderCode from DT_OrderInfo where OrderId=@p0) order by a.OrderId", OrderId);
        }

        /// <summary>已声明发货(PostState 2)</summary>
        public void UpdatePostState(int OrderId)
        {
            DbHelper.Execute("update DT_OrderInfo set PostState=2 where OrderId=@p0", OrderId);
        }

        /// <summary>待发货(PostState 3)：只改还在这个配货状态、未发货的正常订单</summary>
        public void UpdateSendState(int OrderId, int MateState)
        {
            // If the order is not State 1, already has a post state, or its MateState differs from
            // the one passed, no row changes and nothing reports it.
            DbHelper.Execute("update DT_OrderInfo set PostState=3 where OrderId=@p0 and MateState=@p1 and State=1 and PostState=0", OrderId, MateState);
        }

        public void UpdateSendStateNew(int OrderId, int MateState)
        {
            UpdateSendState(OrderId, MateState);
        }

        /// <summary>发货完成：State 2，PostState 1</summary>
        public void UpdateSendDoneState(int OrderId)
        {
            // coalesce keeps the first PostDate, so calling this again does not move the order
            // into a later export window of PostOrders.
            DbHelper.Execute("update DT_OrderInfo set State=2, PostState=1, PostDate=coalesce(PostDate, now()) where OrderId=@p0", OrderId);
        }

        /// <summary>发货完成，锁定的货物出库</summary>
        public void UpdateSendDoneStateNew(int OrderId)
        {
            UpdateSendDoneState(OrderId);
            UpdateDelOrderGoods(OrderId);
        }

        /// <summary>公司 @p0 用物流服务 @p1 在 @p2 到 @p3 间称重装箱(PostState 1)的订单：收件人，寄件人(订单的寄件地址，没有时物流服务的)，货物名称和件数</summary>
        const string PostOrders = @"select a.OrderId, a.PlatOrderCode, a.OrderCode, a.PostDate, a.TotalPrice as Price, b.TrackCode, b.TotalWeight, b.TotalWeight as Weight, b.RevName, b.RevPhone,
            b.RevCountry, b.CountryName, b.RevProvince, b.RevCity, b.RevAddr, b.RevPostCode, '' as RevCompany, p.Name as postname, m.CompanyName, s.SendName, s.Phone, s.EnglishAddress,
            '' as GoodsType, '' as bz, a.PlatOrderCode as ckh, '' as bgh, (select string_agg(g.GoodsName, ',' order by g.Id) from DT_OrderGoods g where g.OrderId=a.OrderId) as GoodsName,
            q.GoodsNum, q.GoodsNum as sl
            from DT_OrderInfo a join DT_OrderXXInfo b on b.OrderId=a.OrderId cross join lateral (select coalesce(sum(g.GoodsNum),0)::int as GoodsNum from DT_OrderGoods g where g.OrderId=a.OrderId) q join JC_ExpressPost p on p.ExpressPostID=b.Post left join JC_Company m on m.CompanyID=a.CompanyId
            left join JC_PostAddress s on s.Id=coalesce(b.AddrId, p.AddrId) where a.CompanyId=@p0 and b.Post=@p1 and a.PostDate>=@p2 and a.PostDate<=@p3 and a.State>0 and a.PostState=1 order by a.OrderId";

        /// <summary>同上，再是这些订单的货物(跟踪号、名称、件数、重量、单价、原产地)</summary>
        const string PostOrderGoods = PostOrders + @"; select o.TrackCode, g.GoodsName, g.GoodsNum, coalesce(d.Weight, i.Weight) as Weight, g.GoodsPrice as Price, 'CN' as CN
            from DT_OrderGoods g join (" + PostOrders + @") o on o.OrderId=g.OrderId left join HW_GoodsDetail d on d.DetailId=g.DetailId left join HW_GoodsInfo i on i.GoodsId=d.GoodsId order by g.OrderId, g.Id";

        public DataTable GetPostDataOrder(int CompanyId, int PostId, System.DateTime SDate, System.DateTime EDate)
        {
            // CompanyId, PostId, SDate and EDate fill @p0 to @p3, and both date bounds are
            // inclusive. The lateral sum always yields one row, so an order without goods still
            // appears with GoodsNum 0 and a null GoodsName. Only the first result table is
            // returned.
            return DbHelper.DataSet(PostOrders, CompanyId, PostId, SDate, EDate).Tables[0];
        }

        public DataTable GetNJPostDataOrder(int CompanyId, int PostId, System.DateTime SDate, System.DateTime EDate)
        {
            return GetPostDataOrder(CompanyId, PostId, SDate, EDate);
        }

        public DataTable GetPostDataOrderNew(int CompanyId, int PostId, System.DateTime SDate, System.DateTime EDate)
        {
            return GetPostDataOrder(CompanyId, PostId, SDate, EDate);
        }

        /// <summary>同上，带序号列 IndexNo(给调用的填)</summary>
        public DataTable GetHZPostDataOrder(int CompanyId, int PostId, System.DateTime SDate, System.DateTime EDate)
        {
            // Wrapping PostOrders as a subquery keeps its four parameters and puts an IndexNo
            // column holding 0 in front of every row.
            return DbHelper.DataSet("select 0 as IndexNo, t.* from (" + PostOrders + ") t order by t.OrderId", CompanyId, PostId, SDate, EDate).Tables[0];
        }

        /// <summary>订单(表 0)和它们的货物(表 1)</summary>
        public DataSet GetPostDataOrderXB(int CompanyId, int PostId, System.DateTime SDate, System.DateTime EDate)
        {
            // PostOrderGoods runs PostOrders twice, as table 0 and as the join that picks table
            // 1's goods, so both tables cover the same orders for the same four parameters. Goods
            // carry their order's TrackCode, are ordered by order then goods Id, and get a null
            // Weight when unmatched.
            return DbHelper.DataSet(PostOrderGoods, CompanyId, PostId, SDate, EDate);
        }

        public DataSet GetPostDataOrderHZXB(int CompanyId, int PostId, System.DateTime SDate, System.DateTime EDate)
        {
            return GetPostDataOrderXB(CompanyId, PostId, SDate, EDate);
        }
    }
}
