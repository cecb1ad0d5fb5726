/*
 * Stores shop activities, tracking numbers applied for or scanned as received, and after-sale and
 * out-of-stock records for orders. SaveTrackCodeApply also fills an order's missing tracking
 * number, which Get_TrackScanList then joins to scan records by that number. UpdateTrackScanSure
 * records a receipt only once per order and tracking number, so scanning the same code again
 * changes nothing.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>店铺活动，申请的和扫描签收的跟踪号，售后和缺货登记</summary>
    public partial class DD_OrderData
    {
        public int SaveShopActive(DT_ShopActive model)
        {
            return DbHelper.Save(model, "DT_ShopActive", "Id");
        }

        public void DeleteShopActive(int Id)
        {
            DbHelper.Execute("delete from DT_ShopActive where Id=@p0", Id);
        }

        public List<DT_ShopActive> GetListDT_ShopActive(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, ref int RowCount)
        {
            // The shop name comes from a subquery per row, so activities whose shop is missing
            // still appear with a null ShopName.
            return DbHelper.QueryPage<DT_ShopActive>("select a.*, (select ShopName from JC_Shop where ShopId=a.ShopId) as ShopName from DT_ShopActive a where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        public List<DT_TrackCodeApply> GetOrderTrackCode(int OrderId)
        {
            return DbHelper.Query<DT_TrackCodeApply>("select * from DT_TrackCodeApply where OrderId=@p0 order by Id", OrderId);
        }

        /// <summary>订单已申请过这个跟踪号时大于 0</summary>
        public int IsOrderTrackCode(int OrderId, string TrackCode)
        {
            // A null number is compared as an empty string.
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from DT_TrackCodeApply where OrderId=@p0 and TrackCode=@p1", OrderId, TrackCode ?? ""));
        }

        /// <summary>记下申请到的跟踪号；订单还没有跟踪号时就用它</summary>
        public int SaveTrackCodeApply(DT_TrackCodeApply model)
        {
            int Id = DbHelper.Save(model, "DT_TrackCodeApply", "Id");
            // Overwrites only a null or empty tracking number. An order that already has one keeps
            // it, and the new number stays only in the apply table.
            DbHelper.Execute("update DT_OrderXXInfo set TrackCode=@p1 where OrderId=@p0 and coalesce(TrackCode,'')=''", model.OrderId, model.TrackCode ?? "");
            return Id;
        }

        /// <summary>订单是否拆分发包(1 拆分)</summary>
        public void UpdateOrderSpare(int OrderId, int IsSpare)
        {
            DbHelper.Execute("update DT_OrderInfo set IsSpare=@p1 where OrderId=@p0", OrderId, IsSpare);
        }

        /// <summary>物流签收表：这个物流服务在时段里发出的有跟踪号的订单，和是否已扫描签收</summary>
        public List<DT_TrackCodeScan> Get_TrackScanList(int PostId, DateTime? SDate, DateTime? EDate)
        {
            // The left join on both OrderId and TrackCode counts a scan as received only if it was
            // for the order's current number. IsSure is 1 when such a scan row exists, otherwise
            // 0.
            return DbHelper.Query<DT_TrackCodeScan>(@"select a.OrderId, a.PlatOrderCode, b.TrackCode, b.Post as PostId, a.PostDate, b.TotalWeight, case when s.Id is null then 0 else 1 end as IsSure, s.SureUserId, s.SureDate
                from DT_OrderInfo a join DT_OrderXXInfo b on b.OrderId=a.OrderId left join DT_TrackCodeScan s on s.OrderId=a.OrderId and s.TrackCode=b.TrackCode
                where b.Post=@p0 and a.PostDate>=@p1 and a.PostDate<@p2 and coalesce(b.TrackCode,'')<>'' order by a.PostDate, a.OrderId",
                PostId, SDate ?? DateTime.MinValue, EDate.HasValue ? EDate.Value.AddDays(1) : DateTime.MaxValue);
        }

        /// <summary>扫描跟踪号签收：用户公司里这个跟踪号的包裹记为已签收；返回这次签收的数(没有这个号或已签收时 0)</summary>
        public int UpdateTrackScanSure(string TrackCode, int UserId)
        {
            // The user's company limits which orders a number can match, so the same code in
            // another company is ignored. The not exists test means a repeat scan inserts no rows.
            // One scan can mark several orders that share the number.
            return DbHelper.Execute(@"insert into DT_TrackCodeScan (OrderId, TrackCode, SureUserId, SureDate) select b.OrderId, b.TrackCode, @p1, now()
                from DT_OrderXXInfo b join DT_OrderInfo a on a.OrderId=b.OrderId where b.TrackCode=@p0 and a.CompanyId=(select CompanyId from JC_UserInfo where UserId=@p1)
                and not exists (select 1 from DT_TrackCodeScan s where s.OrderId=b.OrderId and s.TrackCode=b.TrackCode)", TrackCode ?? "", UserId);
        }

        public int SaveOrderSaleBack(DT_OrderSaleBack model)
        {
            return DbHelper.Save(model, "DT_OrderSaleBack", "Id");
        }

        /// <summary>订单这类售后的最后一条记录</summary>
        public DT_OrderSaleBack GetSaleBackModel(int OrderId, int SaleType)
        {
            // Id desc with limit 1 picks the newest record of that type.
            return DbHelper.First<DT_OrderSaleBack>("select * from DT_OrderSaleBack where OrderId=@p0 and SaleType=@p1 order by Id desc limit 1", OrderId, SaleType);
        }

        public int SaveOrderBlank(DT_OrderBlank model)
        {
            return DbHelper.Save(model, "DT_OrderBlank", "Id");
        }

        public DT_OrderBlank GetOrderBlankModel(int Id)
        {
            return DbHelper.First<DT_OrderBlank>("select * from DT_OrderBlank where Id=@p0", Id);
        }
    }
}
