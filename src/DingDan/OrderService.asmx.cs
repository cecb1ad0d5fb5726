/*
 * Web service methods that list online-logistics orders page by page, run goods matching on chosen
 * or filtered orders, and allocate stock batches to every lockable order of the session's company.
 * Each method calls Pages.Login, reads CompanyId from Session, and passes filters and a sort
 * string to DD_OrderData, which runs the queries and saves the results. The listing and matching
 * methods build a RefParameterCollection of column conditions. All three methods build the sort
 * string from the company's level configuration. Stock allocation holds a company sync lock of
 * type 2 for the whole run and releases it on both the normal and the exception path.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Services;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Data.SqlClient;
using NetLibrary;
using NetLibrary.Data;
using NetLibrary.Text;
using NetLibrary.Cache;
using NetLibrary.Security;

using TradeModel;
using TradeData;
using System.Web.Services.Protocols;



namespace TradeManage.DingDan
{
    /// <summary>
    /// OrderService 的摘要说明
    /// </summary>
    public partial class DD_OrderService : System.Web.Services.WebService
    {

        /// <summary>
        /// 分页取在线物流订单
        /// </summary>
        /// <param name="PlatType">平台编号</param>
        /// <param name="TrackState">物流状态</param>
        /// <param name="MateState">配货状态</param>
        /// <param name="ShopId">店铺编号</param>
        /// <param name="DateType">时间选择</param>
        /// <param name="SDate">开始时间</param>
        /// <param name="EDate">结束时间</param>
        /// <param name="OutDays">逾期天数</param>
        /// <param name="TjType">条件类型</param>
        /// <param name="Name">条件</param>
        /// <param name="IsSku">sku查询</param>
        /// <param name="IsError">错误地址</param>
        /// <param name="PageIndex">当前页码</param>
        /// <param name="PageSize">返回记录数</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetListOrderOnlineExpress(int SortId, int PlatType, int TrackState, int MateState, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int OutDays, int TjType, string Name, int ExpressState, int IsSku, int IsError,int IsDetail, int HBOrder, string PostId,int Addr, int PageIndex, int PageSize)
        {
            // Called first, before any Session value is read, as in every method of this class.
            Pages.Login(Session);
            DD_OrderData od = new DD_OrderData();  
          
            // Every filter below is added on top of this company condition, so results never cross
            // companies.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection SPCollection = new RefParameterCollection();
            // The "a." prefix is the order table and the "b." prefix is a joined table, as the
            // column names show. The conditions are added in sequence and the data layer receives
            // them as one collection.
            SPCollection.Add("a.CompanyId", "=", CompanyId, DbType.Int32);
            if (MateState > -1)
            {
                SPCollection.Add("a.MateState", "=", MateState, DbType.Int32);
            }
            // The track state is not added as a column condition; it is passed to the query call
            // as its own argument.
            int _TrackState = TrackState;
            // The platform is fixed to 1 here, whatever the caller sends.
            SPCollection.Add("a.PlatId", "=", 1, DbType.Int32);
            if (ShopId > 0)
            {
                SPCollection.Add("a.ShopId", "=", ShopId, DbType.Int32);
            }
            // DateType picks the date column the range applies to: 1 order date, 2 in date, 3
            // print date, 4 post date, 5 order out date. Any other value adds no date range.
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    SPCollection.Add("a.OrderDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    // The end bound is exclusive and moved to the next day, so the whole end day
                    // is included. An EDate at midnight of a day becomes "< midnight of the
                    // following day".
                    SPCollection.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    SPCollection.Add("a.InDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    SPCollection.Add("a.InDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    SPCollection.Add("a.PrintDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    SPCollection.Add("a.PrintDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                {
                    SPCollection.Add("a.PostDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    SPCollection.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 5)
            {
                if (SDate != null)
                {
                    SPCollection.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    SPCollection.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            // Keeps orders whose out date is on or before today plus OutDays. For example, OutDays
            // 3 also matches orders already past their out date.
            if (OutDays > 0)
            {
                SPCollection.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }
            // ExpressState 0 maps to Post code 0 and 1 maps to Post code 9. Any other value leaves
            // the post state unfiltered.
            if (ExpressState == 0)
            {
                SPCollection.Add("b.Post", "=", 0, DbType.Int32);
            }
            if (ExpressState == 1)
            {
                SPCollection.Add("b.Post", "=", 9, DbType.Int32);
            }
            
            // The string "0" means any logistics service. Any other value must equal the order's
            // online post id exactly.
            if (PostId != "0")
            {
                SPCollection.Add("b.OnlinePostId", "=", PostId, DbType.String);
            }
            
            // Only orders with State 1 are ever listed.
            SPCollection.Add("a.State", "=", 1, DbType.Int32);
            if (HBOrder == 1)
            {
                SPCollection.Add("a.IsJoin", "=", 1, DbType.Int32);
            }
            // The opening parenthesis in the first column name, plus the "or" and ")" arguments on
            // the next call, make the two tests one bracketed OR group: sending address above 0 or
            // a buyer message present.
            if (IsError == 1)
            {
                SPCollection.Add("(b.SendAddr", ">", 0, DbType.Int32);
                SPCollection.Add("b.IsLeaveWord", "=", 1, "or", ")", DbType.Int32);                           
            }
            // An empty Name skips every text filter. TjType picks the column. Values 7 and 8 are
            // not handled here; they become SKU and goods-name arguments further down.
            if (Name != "")
            {
                if (TjType == 1)
                {
                    SPCollection.Add("a.PlatOrderCode", "=", Name, DbType.String);
                }
                else if (TjType == 2)
                {
                    SPCollection.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    SPCollection.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    // Country text is matched against three columns in one OR group, so a country
                    // name or a code both match.
                    SPCollection.Add("(b.RevCountry", "=", Name, DbType.String);
                    SPCollection.Add("b.CountryName", "=", Name, "or", DbType.String);
                    SPCollection.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    SPCollection.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    // An address search matches any of four address parts through a single
                    // bracketed OR group.
                    SPCollection.Add("(b.RevAddr", "like", Name, DbType.String);
                    SPCollection.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    SPCollection.Add("b.RevCity", "like", Name, "or", DbType.String);
                    SPCollection.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    SPCollection.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    SPCollection.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType==10)
                {
                    SPCollection.Add("b.TrackCode", "like", Name, DbType.String);
                }
            }

            
            // -1 means any sending address. Any other value requires an exact SendAddr match.
            if (Addr > -1)
            {
                SPCollection.Add("b.SendAddr", "=", Addr, DbType.Int32);
            }


            JsonModel<List<DT_Order>> rm = new JsonModel<List<DT_Order>>();
            int count = 0;
            // The level configuration rows decide the order sort. Each row adds one sort key in
            // the order the rows are returned.
            List<DT_LevelConfig> lc = od.GetLevelConfig(CompanyId, 0);

            //订单排序
            string SortColumn = "shopId,orderid desc";
            if (lc != null)
            {
                SortColumn = "";
                foreach (DT_LevelConfig lcmd in lc)
                {
                    // SortType 1 adds order level descending, 2 adds order date ascending, 3 adds
                    // grade descending, and 4 adds RMB price descending. Other types add nothing.
                    if (lcmd.SortType == 1 && lcmd.SortType != null)
                    {
                        SortColumn += "a.OrderLevel desc,";
                    }
                    else if (lcmd.SortType == 2 && lcmd.SortType != null)
                    {
                        SortColumn += "a.OrderDate,";
                    }
                    else if (lcmd.SortType == 3 && lcmd.SortType != null)
                    {
                        SortColumn += "c.LevelGrade desc,";
                    }
                    else if (lcmd.SortType == 4 && lcmd.SortType != null)
                    {
                        SortColumn += "a.RMBPrice desc,";
                    }

                }
            }
            // Drops the trailing comma left by the loop. For example, types 1 then 2 give
            // "a.OrderLevel desc,a.OrderDate".
            SortColumn = SortColumn.Trim(',');

            string Sku = "";
            string GoodsName = "";
            // SKU and goods-name searches are passed as separate arguments and are not column
            // conditions, so the data layer can search the order goods for them.
            if (TjType == 7 && Name != "")
            {
                Sku = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                GoodsName = Name;
            }
            // The count is filled by reference with the total number of matching rows, not just
            // this page, so the client can page through the results.
            rm.DataSource = od.GetOnlineDT_OrderInfoExpress(SortId, _TrackState, Sku, GoodsName, IsSku, SPCollection, PageIndex, PageSize, SortColumn, ref count);
            rm.RowCount = count;


            //获取物流名称
            if (rm.DataSource != null)
            {
                // The logistics service list is loaded once and then looked up for each order on
                // the page, not queried again per order.
                BaseService gService = new BaseService();
                List<NetLibrary.OnlineTrade.logisticsService> goList = gService.GetOnlineLogisticsList();

                foreach (DT_Order gmd in rm.DataSource)
                {
                    // LocalPost is always set, to the service name or to an empty string, so no
                    // order on the page keeps a stale value.
                    if (gmd.OnlinePostId != null && gmd.OnlinePostId != "" && goList != null)
                    {
                        NetLibrary.OnlineTrade.logisticsService md = goList.Find(n => n.logisticsServiceId == gmd.OnlinePostId);
                        if (md != null)
                        {
                            gmd.LocalPost = md.logisticsServiceName;
                        }
                        else
                        {
                            gmd.LocalPost = "";
                        }
                    }
                    else
                    {
                        gmd.LocalPost = "";
                    }
                }

            }

            //取订单商品
            if (IsDetail == 1 && rm.DataSource != null)
            {
                // The order ids of the page are joined into one comma list, so all goods are
                // fetched with a single call rather than one call per order.
                string OrderIdStr = "";
                foreach (DT_Order omd in rm.DataSource)
                {
                    OrderIdStr += omd.OrderId.ToString() + ",";
                }
                if (OrderIdStr != "")
                {
                    // The trailing comma is trimmed before the call. For example, orders 7 and 9
                    // give "7,9".
                    List<DT_OrderGoods> glist = od.GetOrderGoodsList(OrderIdStr.Trim(','));
                    if (glist != null)
                    {
                        foreach (DT_Order ddmd in rm.DataSource)
                        {
                            // The goods are shared out to their orders in memory by OrderId. An
                            // order with no goods gets an empty list.
                            List<DT_OrderGoods> mlist = glist.FindAll(n => n.OrderId == ddmd.OrderId);
                            if (mlist != null)
                            {
                                ddmd.GoodsList = mlist;
                            }
                        }
                    }
                }
            }

            return rm;
        }


        /// <summary>
        /// 订单整体匹配
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void MateOrderGoods(List<DT_Order> list)
        {
            // Runs goods matching for each order the client sent, one data call per order.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            DD_OrderData od = new DD_OrderData();
            if (list != null)
            {
                foreach (DT_Order h in list)
                {


                    // OrderId and MateState must both be set on each item. A null in either makes
                    // .Value throw, and the orders after it in the list are not matched.
                    od.MateGoods(CompanyId, h.OrderId.Value, h.MateState.Value);
                }
            }
        }


        /// <summary>
        /// 全部订单匹配
        /// </summary>
        /// <param name="PlatType"></param>
        /// <param name="ShopId"></param>
        /// <param name="SDate"></param>
        /// <param name="EDate"></param>
        /// <param name="SDate1"></param>
        /// <param name="EDate1"></param>
        /// <param name="TjType"></param>
        /// <param name="Name"></param>
        /// <param name="MateState"></param>
        /// <param name="IsSku"></param>
        /// <param name="IsError"></param>
        /// <param name="HBOrder"></param>
        [WebMethod(EnableSession = true)]
        public void AllMateOrderGoods(int PlatType, int ShopId, DateTime? SDate, DateTime? EDate, DateTime? SDate1, DateTime? EDate1, int TjType, string Name, int MateState, int IsSku, int IsError,int HBOrder)
        {
            // Matches goods for every order that fits the filters, not only the current page. The
            // filters follow the listing method, but this method takes its own date pairs and
            // TjType numbering.
            Pages.Login(Session);
            DD_OrderData od = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection SPCollection = new RefParameterCollection();
            SPCollection.Add("a.CompanyId", "=", CompanyId, DbType.Int32);

            // Here a platform filter is applied only when PlatType is above 0.
            if (PlatType > 0)
            {
                SPCollection.Add("a.PlatId", "=", PlatType, DbType.Int32);
            }
            if (ShopId > 0)
            {
                SPCollection.Add("a.ShopId", "=", ShopId, DbType.Int32);
            }
            // SDate and EDate bound the order date, and SDate1 and EDate1 bound the in date. Each
            // end bound is moved to the next day so the whole day counts.
            if (SDate != null)
            {
                SPCollection.Add("a.OrderDate", ">=", SDate, DbType.DateTime);
            }
            if (EDate != null)
            {
                SPCollection.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }
            if (SDate1 != null)
            {
                SPCollection.Add("a.InDate", ">=", SDate1, DbType.DateTime);
            }
            if (EDate1 != null)
            {
                SPCollection.Add("a.InDate", "<", EDate1.Value.AddDays(1), DbType.DateTime);
            }
            // MateState 0 or 1 matches exactly, and -1 means both 0 and 1. The value 2 returns at
            // once and matches nothing. Any other value adds no match-state filter.
            if (MateState > -1 && MateState < 2)
            {
                SPCollection.Add("a.MateState", "=", MateState, DbType.Int32);
            }
            else if (MateState == -1)
            {
                SPCollection.Add("a.MateState", ">=", 0, DbType.Int32);
                SPCollection.Add("a.MateState", "<", 2, DbType.Int32);

            }
            else if (MateState == 2)
            {
                return;
            }

            SPCollection.Add("a.State", "=", 1, DbType.Int32);
            
            if (HBOrder == 1)
            {
                SPCollection.Add("a.IsJoin", "=", 1, DbType.Int32);
            }

            if (IsError == 1)
            {
                SPCollection.Add("(b.SendAddr", ">", 0, DbType.Int32);
                SPCollection.Add("b.IsLeaveWord", "=", 1, "or", ")", DbType.Int32);
            }
            if (Name != "")
            {
                // Here TjType 1 is a "like" search on the platform order code, and 2 searches the
                // receiver name.
                if (TjType == 1)
                {
                    SPCollection.Add("a.PlatOrderCode", "like", Name, DbType.String);
                }
                else if (TjType == 2)
                {

                    SPCollection.Add("b.RevName", "like", Name, DbType.String);
                }
            }
            SPCollection.Add("a.OrderDate", ">=", 0, DbType.Int32);

            List<DT_Order> list = new List<DT_Order>();
          
            //获取订单的配货顺序
            string SortColumn = "orderid desc";
            List<DT_LevelConfig> lc = od.GetLevelConfig(CompanyId, 0);
            if (lc != null)
            {
                SortColumn = "";
                foreach (DT_LevelConfig lcmd in lc)
                {
                    if (lcmd.SortType == 1 && lcmd.SortType != null)
                    {
                        SortColumn += "a.OrderLevel desc,";
                    }
                    else if (lcmd.SortType == 2 && lcmd.SortType != null)
                    {
                        SortColumn += "a.OrderDate,";
                    }
                    else if (lcmd.SortType == 3 && lcmd.SortType != null)
                    {
                        SortColumn += "c.LevelGrade desc,";
                    }
                    else if (lcmd.SortType == 4 && lcmd.SortType != null)
                    {
                        SortColumn += "a.RMBPrice desc,";
                    }

                }
            }
            SortColumn = SortColumn.Trim(',');

            string Sku = "";
            string GoodsName = "";
            // In this method TjType 3 and 4 carry the SKU and goods-name searches.
            if (TjType == 3 && Name != "")
            {
                Sku = Name;
            }
            else if (TjType == 4 && Name != "")
            {
                GoodsName = Name;
            }
            // The whole filtered set comes back unpaged, and orders are matched one by one in the
            // sort order built above.
            list = od.GetAllListDT_OrderInfo(CompanyId, Sku, GoodsName, IsSku, SPCollection, SortColumn);

            if (list != null)
            {
                foreach (DT_Order h in list)
                {
                    od.MateGoods(CompanyId, h.OrderId.Value, h.MateState.Value);
                }
            }
        }

        /// <summary>
        /// 全部订单配货匹配
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string AllOrderGoodsLock(int IsError)
        {
            // Gives goods to all lockable orders from their available stock batches and saves the
            // locked quantities and average costs for each fully covered order.
            Pages.Login(Session);

            DD_OrderData od = new DD_OrderData();

            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);

            // Sync lock type 2 keeps stock allocation to one run per company at a time. When it is
            // refused, the method returns a message that another user is allocating stock, and
            // nothing is read or written.
            bool islock = BaseService.SyncLock(CompanyId, 2, UserId, DateTime.Now);
            if (islock == false)
            {
                return "当前有其他人正在操作库存分配，为保证库存数据准确您暂时无法尝试此操作";
            }

            try
            {
                //订单排序
                string SortColumn = "orderid desc";

                List<DT_LevelConfig> lc = od.GetLevelConfig(CompanyId, 0);
                if (lc != null)
                {
                    SortColumn = "";
                    foreach (DT_LevelConfig lcmd in lc)
                    {
                        if (lcmd.SortType == 1 && lcmd.SortType != null)
                        {
                            SortColumn += "a.OrderLevel desc,";
                        }
                        else if (lcmd.SortType == 2 && lcmd.SortType != null)
                        {
                            SortColumn += "a.OrderDate,";
                        }
                        else if (lcmd.SortType == 3 && lcmd.SortType != null)
                        {
                            // The grade column sits under alias d in this query, not c.
                            SortColumn += "d.LevelGrade desc,";
                        }
                        else if (lcmd.SortType == 4 && lcmd.SortType != null)
                        {
                            SortColumn += "a.RMBPrice desc,";
                        }
                    }
                    // Order id is appended as the last sort key, so orders with equal values on
                    // the configured keys keep a fixed order.
                    SortColumn += "a.Orderid";
                }
                SortColumn = SortColumn.Trim(',');


                // All candidate orders and all their goods come back in two calls. Goods are then
                // picked for each order in memory by OrderId.
                List<DT_Order> olist = od.GetLockOrderList(CompanyId, IsError, SortColumn);
                List<DT_OrderGoods> glist = od.GetLockOrderGoods(CompanyId, IsError);
                if (olist != null)
                {
                    foreach (DT_Order ordermd in olist)
                    {
                        //是否可以配货
                        bool islock1 = false;
                        //是否是FBA发货
                        int IsFba = 0;
                        // A null FBA flag counts as 0, a non-FBA order.
                        if (ordermd.IsFba != null)
                        {
                            IsFba = ordermd.IsFba.Value;
                        }
                        //订单的发货店铺编号
                        string shopstr1 = "," + ordermd.ShopId.ToString() + ",";

                        //收货国家，用于检查FBA库存的可用国家
                        string countrystr = "";
                        if (ordermd.RevCountry != null)
                        {
                            // When the order has no country, countrystr stays empty. Any string
                            // contains the empty string, so such an order passes the country
                            // check.
                            countrystr = "," + ordermd.RevCountry.ToLower() + ",";
                        }



                        List<DT_OrderGoods> gorderlist = new List<DT_OrderGoods>();//改变匹配订单商品集合
                        List<DT_OrderGoodsOutList> olglist = new List<DT_OrderGoodsOutList>();//匹配订单商品出库记录集合
                        // Each goods line below must be fully covered. One short line clears the
                        // goods collected so far and ends the loop, which leaves islock1 false so
                        // the order is skipped and the next one is tried.
                        List<DT_OrderGoods> glist1 = glist.FindAll(n => n.OrderId == ordermd.OrderId);
                        if (glist1 != null)
                        {
                            //匹配商品
                            foreach (DT_OrderGoods goodsmd in glist1)
                            {
                                islock1 = false;
                                List<DT_OrderGoodsOutList> tmplist = new List<DT_OrderGoodsOutList>();

                                // Only the goods row id is carried in the save list; the locked
                                // quantities travel in the out-list records.
                                DT_OrderGoods ogmd = new DT_OrderGoods();
                                ogmd.Id = goodsmd.Id;

                                //找出可以使用的库存批号
                                List<HW_GoodsLockInList> whingoodslist = od.GetMateOrderGoodsInList(ordermd.OrderId.Value, goodsmd.DetailId.Value);

                                int StoreId = 0;
                                int scount = 0;
                                // jcount is the quantity still needed and scount the quantity
                                // covered so far.
                                int jcount = goodsmd.GoodsNum.Value; //可以配货库存
                                if (whingoodslist != null)
                                {
                                    foreach (HW_GoodsLockInList linmd in whingoodslist)
                                    {
                                        // When the batch's store differs from the previous
                                        // batch's, the partial allocation is thrown away and
                                        // counting restarts. A goods line is therefore covered
                                        // only by consecutive batches of one store. The reset also
                                        // happens when the new batch is later skipped by the
                                        // checks below.
                                        if (StoreId > 0)
                                        {
                                            if (StoreId != linmd.StoreId.Value)
                                            {
                                                scount = 0;
                                                jcount = goodsmd.GoodsNum.Value;
                                                tmplist.Clear();
                                            }
                                        }
                                        StoreId = linmd.StoreId.Value;

                                        //检查库存的平台权限
                                        if (IsFba == 1)
                                        {
                                            if (linmd.StoreType != 2)
                                            {
                                                continue;
                                            }
                                        }
                                        // Non-FBA orders may use a type 2 batch only when its
                                        // UseShop list contains the order's shop and its
                                        // UseCountry list contains the order's country. Other
                                        // store types are not restricted.
                                        if (IsFba == 0)
                                        {
                                            //查看权限
                                            if (linmd.StoreType == 2)
                                            {
                                                string shopstr2 = "," + linmd.UseShop + ",";
                                                string shopcountry = "," + linmd.UseCountry.ToLower() + ",";
                                                if (!(shopstr2.Contains(shopstr1)) || !(shopcountry.Contains(countrystr)))
                                                {
                                                    continue;
                                                }
                                            }
                                        }


                                        DT_OrderGoodsOutList odmd = new DT_OrderGoodsOutList();
                                        odmd.OrderGoodsId = goodsmd.Id;
                                        odmd.OrderId = ordermd.OrderId.Value;
                                        // Each batch gives the smaller of what it holds and what
                                        // is still needed. For example, a need of 5 from batches
                                        // of 3 and 4 locks 3 and then 2.
                                        if (jcount > linmd.GoodsNum.Value)
                                        {
                                            odmd.LockNum = linmd.GoodsNum.Value;
                                        }
                                        else
                                        {
                                            odmd.LockNum = jcount;
                                        }
                                        odmd.Price = linmd.Price;
                                        odmd.PostPrice = linmd.PostPrice;

                                        odmd.InId = linmd.InId;


                                        tmplist.Add(odmd);

                                        // Continuing that example: after the first batch scount is
                                        // 3 and jcount is 2, and after the second scount is 5 and
                                        // jcount is 0, so the loop stops.
                                        if (jcount > linmd.GoodsNum.Value)
                                        {
                                            scount = scount + linmd.GoodsNum.Value;
                                            jcount = jcount - linmd.GoodsNum.Value;
                                        }
                                        else
                                        {
                                            scount = scount + jcount;
                                            jcount = 0;
                                        }

                                        if (scount >= goodsmd.GoodsNum.Value)
                                        {
                                            islock1 = true;
                                            break;
                                        }
                                    }
                                    //库存不足
                                    if (scount < goodsmd.GoodsNum.Value)
                                    {
                                        islock1 = false;
                                        tmplist.Clear();
                                        gorderlist.Clear();
                                        break;
                                    }
                                    else
                                    {
                                        // The batches for this line are moved into the order-wide
                                        // out list only after the whole line is covered.
                                        islock1 = true;
                                        if (tmplist != null)
                                        {
                                            foreach (DT_OrderGoodsOutList alist in tmplist)
                                            {
                                                olglist.Add(alist);
                                            }
                                        }
                                        gorderlist.Add(ogmd);
                                    }
                                }
                                else
                                {
                                    // When no batch list comes back, the order is left
                                    // unallocated.
                                    islock1 = false;
                                    break;
                                }
                            }

                            //商品完全匹配
                            if (islock1)
                            {
                                decimal MatePrice;
                                decimal MatePostPrice;
                                MatePrice = 0;
                                MatePostPrice = 0;
                                if (olglist != null)
                                {
                                    int stonum = 0;
                                    // The costs are averaged over all locked units, weighted by
                                    // quantity. For example, 3 units at 10 and 2 at 15 give (30 +
                                    // 30) / 5 = 12. A null price adds nothing, but its units still
                                    // count in the divisor.
                                    foreach (DT_OrderGoodsOutList olg in olglist)
                                    {
                                        stonum = stonum + olg.LockNum.Value;
                                        if (olg.Price != null)
                                        {
                                            MatePrice = MatePrice + olg.Price.Value * olg.LockNum.Value;
                                        }
                                        if (olg.PostPrice != null)
                                        {
                                            MatePostPrice = MatePostPrice + olg.PostPrice.Value * olg.LockNum.Value;
                                        }
                                    }
                                    MatePrice = MatePrice / stonum;
                                    MatePostPrice = MatePostPrice / stonum;
                                }
                                //保存
                                od.UpdateOrderGoodsLock(ordermd.OrderId.Value, MatePrice, MatePostPrice, gorderlist, olglist);


                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The lock is released before the exception message is returned, so a failed run
                // does not block later runs.
                BaseService.UnSyncLock(CompanyId, 2, DateTime.Now);

                return ex.Message;
            }

            // Released on the normal path too, and then a message is returned saying the
            // allocation is complete.
            BaseService.UnSyncLock(CompanyId, 2, DateTime.Now);

            return "分配完成";

        }
    }
}
