/*
 * Builds the order list queries: OrderWhere joins each order to its recipient and shop, keeps the
 * {where} placeholder for the caller's conditions, and adds optional goods-code and goods-name
 * filters; OrderRows picks the columns and CompanyOrders limits them to one company. Each list
 * method passes the goods filters as @p0 to @p2, the company as @p3 and its own switches after
 * them, then pages with QueryPage or reads all rows. Comma-separated id strings become int arrays
 * through Ids for any() lookups, and DD_OrderDataRef lets callers holding a ref count reach the
 * out-based methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>订单列表：订单 a(DT_OrderInfo)、收件人和物流 b(DT_OrderXXInfo)、店铺 c(JC_Shop)，条件是服务给的 {where}；
    /// 货物条件 @p0 是货物编号(IsSku @p2 为 1 时是订单货物的 SKU)，@p1 是订单货物名称的一段，空时不限</summary>
    public partial class DD_OrderData
    {
        const string OrderWhere = @" from DT_OrderInfo a join DT_OrderXXInfo b on b.OrderId=a.OrderId left join JC_Shop c on c.ShopId=a.ShopId where {where}
            and (@p0='' or exists (select 1 from DT_OrderGoods g left join HW_GoodsDetail d on d.DetailId=g.DetailId left join HW_GoodsInfo i on i.GoodsId=d.GoodsId
                where g.OrderId=a.OrderId and case when @p2=1 then g.GoodsSKU else i.GoodsCode end=@p0))
            and (@p1='' or exists (select 1 from DT_OrderGoods g where g.OrderId=a.OrderId and g.GoodsName like '%' || @p1 || '%'))";
        const string OrderRows = @"select a.*, c.ShopName, b.RevName, b.RevPhone, b.RevMoblie, b.RevCountry, b.CountryName, b.CountryCode, b.RevProvince, b.RevCity, b.RevArea, b.RevAddr, b.RevPostCode,
            b.Post, b.PostInfo, b.OnlinePostId, b.TrackCode, b.TrackState, b.TotalWeight, b.PostFee, b.SendAddr, b.IsLeaveWord, b.ErrorInfo, b.PostError" + OrderWhere;
        /// <summary>
        /// Appending to OrderRows keeps the positional layout: CompanyId must be the fourth
        /// parameter value, after the three goods filters.
        /// </summary>
        const string CompanyOrders = OrderRows + " and a.CompanyId=@p3";

        public List<DT_Order> GetListDT_OrderInfo(int CompanyId, string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            return DbHelper.QueryPage<DT_Order>(CompanyOrders, where, Sort, PageIndex, PageSize, out RowCount, GoodsCode, GoodsName, IsSku, CompanyId);
        }

        public List<DT_Order> GetListDT_OrderInfoForTM(int CompanyId, string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            return GetListDT_OrderInfo(CompanyId, GoodsCode, GoodsName, IsSku, where, PageIndex, PageSize, Sort, out RowCount);
        }

        public List<DT_Order> GetListDT_OrderSendInfo(int CompanyId, string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            return GetListDT_OrderInfo(CompanyId, GoodsCode, GoodsName, IsSku, where, PageIndex, PageSize, Sort, out RowCount);
        }

        public List<DT_Order> GetListDT_OrderTrackInfo(int CompanyId, string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, int PageIndex, int PageSize, string Sort, ref int RowCount)
        {
            // RowCount is ref here but passed on as out, so any value it came in with is replaced.
            return GetListDT_OrderInfo(CompanyId, GoodsCode, GoodsName, IsSku, where, PageIndex, PageSize, Sort, out RowCount);
        }

        public List<DT_Order> GetListDT_OrderInfoMate(string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // With OrderRows alone there is no CompanyId condition and only the three goods
            // parameters; any company limit has to come from where.
            return DbHelper.QueryPage<DT_Order>(OrderRows, where, Sort, PageIndex, PageSize, out RowCount, GoodsCode, GoodsName, IsSku);
        }

        /// <summary>不分页的订单，按 Sort 排(空时不排)</summary>
        public List<DT_Order> GetAllListDT_OrderInfo(int CompanyId, string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, string Sort)
        {
            // Sort is appended as raw SQL after "order by"; an empty or null Sort leaves the rows
            // in no set order.
            return DbHelper.Query<DT_Order>(CompanyOrders + (string.IsNullOrEmpty(Sort) ? "" : " order by " + Sort), where, GoodsCode, GoodsName, IsSku, CompanyId);
        }

        /// <summary>问题订单；ErrorType 1 只要有地址问题(ErrorInfo)的</summary>
        public List<DT_Order> GetListDT_OrderErrorInfo(int CompanyId, string GoodsCode, string GoodsName, int ErrorType, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // Passing 0 for isErrorForTM turns the PostError filter off.
            return GetListDT_OrderErrorInfoForTM(CompanyId, 0, GoodsCode, GoodsName, ErrorType, where, PageIndex, PageSize, Sort, out RowCount);
        }

        /// <summary>同上；isErrorForTM 1 只要物流异常(PostError)的</summary>
        public List<DT_Order> GetListDT_OrderErrorInfoForTM(int CompanyId, int isErrorForTM, string GoodsCode, string GoodsName, int ErrorType, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // IsSku is fixed at 0, so @p0 is always compared with the goods code, never the SKU.
            // @p4 and @p5 are tested against 0, so any non-zero ErrorType or isErrorForTM, not
            // only 1, turns its filter on; an empty or null ErrorInfo or PostError then drops the
            // order.
            return DbHelper.QueryPage<DT_Order>(CompanyOrders + " and (@p4=0 or coalesce(b.ErrorInfo,'')<>'') and (@p5=0 or coalesce(b.PostError,'')<>'')",
                where, Sort, PageIndex, PageSize, out RowCount, GoodsCode, GoodsName, 0, CompanyId, ErrorType, isErrorForTM);
        }

        /// <summary>要打印的订单；IsWeight 1 只要已称重的</summary>
        public List<DT_Order> GetListDT_PrintOrderInfo(int CompanyId, string GoodsCode, int IsWeight, string GoodsName, int IsSku, RefParameterCollection where, int PageIndex, int PageSize, string Sort, ref int RowCount)
        {
            // Only IsWeight exactly 1 filters; a null or zero TotalWeight then drops the order.
            return DbHelper.QueryPage<DT_Order>(CompanyOrders + " and (@p4<>1 or b.TotalWeight>0)", where, Sort, PageIndex, PageSize, out RowCount, GoodsCode, GoodsName, IsSku, CompanyId, IsWeight);
        }

        /// <summary>发货的订单；SortId 大于 0 时只要有这个分类的货物的，TrackState 不小于 0 时只要这个跟踪状态的</summary>
        public List<DT_Order> GetListDT_OrderInfoExpress(int SortId, int TrackState, string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // Built on OrderRows with no company filter, so SortId and TrackState take @p3 and
            // @p4. The inner joins mean unmatched goods never satisfy the category test. Any
            // negative TrackState turns the state test off, while 0 keeps only orders whose
            // TrackState is 0, not null.
            return DbHelper.QueryPage<DT_Order>(OrderRows + @" and (@p3=0 or exists (select 1 from DT_OrderGoods g join HW_GoodsDetail d on d.DetailId=g.DetailId join HW_GoodsInfo i on i.GoodsId=d.GoodsId
                where g.OrderId=a.OrderId and i.SortId=@p3)) and (@p4<0 or b.TrackState=@p4)", where, Sort, PageIndex, PageSize, out RowCount, GoodsCode, GoodsName, IsSku, SortId, TrackState);
        }

        public List<DT_Order> GetOnlineDT_OrderInfoExpress(int SortId, int TrackState, string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, int PageIndex, int PageSize, string Sort, ref int RowCount)
        {
            return GetListDT_OrderInfoExpress(SortId, TrackState, GoodsCode, GoodsName, IsSku, where, PageIndex, PageSize, Sort, out RowCount);
        }

        /// <summary>导出的订单：带店铺名、货物件数和物流方式的名称(PostInfo)</summary>
        public DataTable GetExcelDT_OrderInfo(int CompanyId, string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, string Sort)
        {
            // GoodsNum has no coalesce, so an order without goods gets null. PostInfo here is the
            // JC_ExpressPost name looked up by Post, not the stored b.PostInfo. Sort follows
            // "order by" directly, so it has to be a non-empty sort expression.
            return DbHelper.DataSet(@"select a.OrderId, a.PlatOrderCode, c.ShopName, a.OrderDate, a.InDate, a.TotalPrice, (select sum(g.GoodsNum) from DT_OrderGoods g where g.OrderId=a.OrderId)::int as GoodsNum,
                b.RevName, b.RevAddr, b.RevPostCode, b.RevCity, b.RevProvince, b.RevPhone, b.RevMoblie, b.CountryName, coalesce(b.Post,0) as Post,
                (select Name from JC_ExpressPost where ExpressPostID=b.Post) as PostInfo, b.TrackCode, b.PostFee, b.TotalWeight" + OrderWhere + " and a.CompanyId=@p3 order by " + Sort,
                where, GoodsCode, GoodsName, IsSku, CompanyId).Tables[0];
        }

        const string OrderGoodsSql = @"select g.*, i.GoodsCode, d.SKU1, d.TypeDesc from DT_OrderGoods g left join HW_GoodsDetail d on d.DetailId=g.DetailId
                left join HW_GoodsInfo i on i.GoodsId=d.GoodsId where g.OrderId=any(@p0) order by g.OrderId, g.Id";

        /// <summary>订单(逗号列表)的货物，带匹配到的货物编号和规格</summary>
        public List<DT_OrderGoods> GetOrderGoodsList(string OrderIds)
        {
            return DbHelper.Query<DT_OrderGoods>(OrderGoodsSql, Ids(OrderIds));
        }

        /// <summary>订单(逗号列表)申请到的跟踪号</summary>
        public List<DT_TrackCodeApply> GetTrackCodeApplyList(string OrderIds)
        {
            return DbHelper.Query<DT_TrackCodeApply>("select * from DT_TrackCodeApply where OrderId=any(@p0) order by Id", Ids(OrderIds));
        }

        static int[] Ids(string list)
        {
            // Example: "3,5,8" gives {3,5,8}; int.Parse accepts spaces around each id, but an
            // empty item, as in "3,,8", or an empty string throws FormatException.
            return Array.ConvertAll(list.Split(','), int.Parse);
        }

        public List<DT_OrderSpare> GetOrderSpareList(int OrderId)
        {
            // SpareId is returned a second time under the name Id.
            return DbHelper.Query<DT_OrderSpare>("select *, SpareId as Id from DT_OrderSpare where OrderId=@p0 order by SpareId", OrderId);
        }

        /// <summary>公司的配货排序项，按 SortNo；没有时为 null(调用的用它默认的排序)</summary>
        public List<DT_LevelConfig> GetLevelConfig(int CompanyId, int UserId)
        {
            List<DT_LevelConfig> list = DbHelper.Query<DT_LevelConfig>("select * from DT_LevelConfig where CompanyId=@p0 order by SortNo, Id", CompanyId);
            // Callers must test for null, not for an empty list.
            return list.Count == 0 ? null : list;
        }
    }

    /// <summary>DD_Order.asmx.cs 以 ref 取发货订单列表的总数，DD_OrderService.3 以 out；C# 不许只差 ref/out 的重载</summary>
    public static class DD_OrderDataRef
    {
        /// <summary>
        /// A call written with ref RowCount cannot bind to the instance method's out parameter, so
        /// it resolves to this extension, which forwards the same variable as out.
        /// </summary>
        public static List<DT_Order> GetListDT_OrderSendInfo(this DD_OrderData data, int CompanyId, string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, int PageIndex, int PageSize, string Sort, ref int RowCount)
        {
            return data.GetListDT_OrderSendInfo(CompanyId, GoodsCode, GoodsName, IsSku, where, PageIndex, PageSize, Sort, out RowCount);
        }

        /// <summary>DD_OrderService.10 以 ref 取</summary>
        public static List<DT_Order> GetListDT_OrderInfoMate(this DD_OrderData data, string GoodsCode, string GoodsName, int IsSku, RefParameterCollection where, int PageIndex, int PageSize, string Sort, ref int RowCount)
        {
            return data.GetListDT_OrderInfoMate(GoodsCode, GoodsName, IsSku, where, PageIndex, PageSize, Sort, out RowCount);
        }
    }
}
