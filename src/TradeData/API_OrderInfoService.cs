/*
 * Pulls orders from online shop APIs into the staging table API_OrderInfo, then lets a company
 * turn staged rows into DT_OrderInfo orders. Each per-platform entry point passes a platform
 * number and a client factory to the shared Import loop. That loop reads each shop's credentials,
 * fetches its orders and inserts only those not yet staged for that shop. GetList returns staged
 * ids still at IsAdd=0, and OrderAddForTM copies one such row and flags it IsAdd=1, so a staged
 * order becomes an order once. SyncLock and UnSyncLock keep one flag row per company and LockType,
 * so the lock has one holder until UnSyncLock clears it.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using NetLibrary.OnlineTrade;
using TradeModel;

namespace TradeData
{
    /// <summary>从平台接口导入订单</summary>
    public partial class API_OrderInfoService
    {
        public static string ImportAlibab(DateTime? StartDate, DateTime? StopDate, List<int> ListModel)
        {
            // The number is stored as PlatType on each staged row. The factory builds a fresh
            // client per shop, so one shop's credentials never carry over to the next.
            return Import(1, StartDate, StopDate, ListModel, () => new AlibabaApi());
        }

        public static string ImportAmazon(DateTime? StartDate, DateTime? StopDate, List<int> ListModel)
        {
            return Import(2, StartDate, StopDate, ListModel, () => new AmazonApi());
        }

        public static string ImportEbay(DateTime? StartDate, DateTime? StopDate, List<int> ListModel)
        {
            return Import(3, StartDate, StopDate, ListModel, () => new EbayApi());
        }

        public static string ImportEbayForTM(DateTime? StartDate, DateTime? StopDate, List<int> ListModel)
        {
            // Gives the same result as ImportEbay and only forwards its arguments.
            return ImportEbay(StartDate, StopDate, ListModel);
        }

        public static string ImportWish(List<int> ListModel)
        {
            // Wish has no date range, so GetOrderList receives null for both bounds.
            return Import(4, null, null, ListModel, () => new WishApi());
        }

        /// <summary>取各店铺(ListModel 是店铺 id)的订单存进 API_OrderInfo，已有的跳过；返回各店铺的错误</summary>
        static string Import(int PlatType, DateTime? StartDate, DateTime? StopDate, List<int> ListModel, Func<OnlineShopApi> create)
        {
            string ex = "";
            // A null shop list is treated as empty, which returns an empty string without touching
            // the database.
            foreach (int ShopId in ListModel ?? new List<int>())
            {
                JC_Shop shop = JC_ShopService.GetModel(ShopId);
                // Ids with no shop row are skipped and add nothing to the error text.
                if (shop == null) continue;
                OnlineShopApi api = create();
                api.Appkey = shop.Appkey;
                api.DeveKey = shop.DeveKey;
                api.AccessToken = shop.AccessToken;
                string err = "";
                // err is passed by ref, and any orders the call returns are inserted before err is
                // checked below.
                foreach (OnlineOrder o in api.GetOrderList(StartDate, StopDate, ref err))
                {
                    // The not-exists guard keys on ShopId plus PlatOrderCode, so re-importing an
                    // overlapping date range adds no duplicates. New rows start at IsAdd=0,
                    // meaning not yet turned into orders.
                    DbHelper.Execute(@"insert into API_OrderInfo (CompanyId, ShopId, PlatType, PlatOrderCode, OrderDate, TotalPrice, MoneyCode, BuyerName, RevName, RevCountry, RevAddr, IsAdd)
                        select @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, 0 where not exists (select 1 from API_OrderInfo where ShopId=@p1 and PlatOrderCode=@p3)",
                        shop.CompanyId, ShopId, PlatType, o.OrderCode, o.OrderDate, o.TotalPrice, o.MoneyCode, o.BuyerName, o.RevName, o.RevCountry, o.RevAddr);
                }
                // Errors build up as "ShopName：message;" for each failing shop, so two failing
                // shops A and B give "A：x;B：y;". An empty result means no shop reported an error.
                if (err != "") ex += shop.ShopName + "：" + err + ";";
            }
            return ex;
        }

        /// <summary>公司还没转成订单的接口订单 id</summary>
        public static List<int> GetList(int CompanyID)
        {
            // Only the Id column is selected and read through Id.Value, which yields a plain list
            // of staged ids in insert order.
            return DbHelper.Query<API_OrderInfo>("select Id from API_OrderInfo where CompanyId=@p0 and IsAdd=0 order by Id", CompanyID).ConvertAll(o => o.Id.Value);
        }
    }

    public partial class BaseService
    {
        /// <summary>给公司加一把某类操作(LockType)的锁；别人正锁着时返回 false</summary>
        public static bool SyncLock(int CompanyId, int LockType, int UserId, DateTime LockDate)
        {
            // The first call inserts the lock row. On a conflict with an existing (CompanyId,
            // LockType) row, the update runs only when IsLock=0, so a lock that is already held
            // affects zero rows and returns false. on conflict needs a unique constraint over
            // those two columns.
            return DbHelper.Execute(@"insert into JC_SyncLock (CompanyId, LockType, UserId, LockDate, IsLock) values (@p0, @p1, @p2, @p3, 1)
                on conflict (CompanyId, LockType) do update set UserId=excluded.UserId, LockDate=excluded.LockDate, IsLock=1 where JC_SyncLock.IsLock=0", CompanyId, LockType, UserId, LockDate) == 1;
        }

        public static void UnSyncLock(int CompanyId, int LockType, DateTime UnLockDate)
        {
            // Clears the flag whichever user took the lock. UnLockDate is recorded, while UserId
            // and LockDate keep the last holder's values.
            DbHelper.Execute("update JC_SyncLock set IsLock=0, UnLockDate=@p2 where CompanyId=@p0 and LockType=@p1", CompanyId, LockType, UnLockDate);
        }

        /// <summary>把一条接口订单转成公司的订单</summary>
        public static void OrderAdd(int CompanyID, int Id)
        {
            // Records InUserId as 0.
            OrderAddForTM(CompanyID, Id, 0);
        }

        public static void OrderAddForTM(int CompanyID, int Id, int UserId)
        {
            // Both statements run in one Execute. The insert copies only while IsAdd=0 and the row
            // belongs to CompanyID, then the update flags it, so calling twice for the same Id
            // creates one order. With another company's id, both statements match nothing.
            DbHelper.Execute(@"insert into DT_OrderInfo (CompanyId, ShopId, PlatOrderCode, OrderDate, TotalPrice, MoneyCode, InUserId, InDate)
                select CompanyId, ShopId, PlatOrderCode, OrderDate, TotalPrice, MoneyCode, @p2, now() from API_OrderInfo where Id=@p1 and CompanyId=@p0 and IsAdd=0;
                update API_OrderInfo set IsAdd=1 where Id=@p1 and CompanyId=@p0", CompanyID, Id, UserId);
        }
    }
}
