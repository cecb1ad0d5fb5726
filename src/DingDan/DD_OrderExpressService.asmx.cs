/*
 * Two session-enabled web methods each return one page of orders as a JSON model with a total row
 * count: one for order matching, one for express dispatch. Each builds a RefParameterCollection of
 * filters from the request, always scoped to the session's company and to orders with State 1,
 * picks a sort order, and hands the filters to DD_OrderData for the paged query. Goods-name and
 * SKU searches are not added as filters but are passed to the query separately. After the query,
 * each order gets its courier name from the company's express list and, when asked, its goods
 * lines from one batched lookup keyed by the page's order ids.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Data;
using TradeData;
using TradeModel;
using NetLibrary.Data;
using System.Web.Script.Serialization;
using NetLibrary.Net;
using TradeManage.ExpressPost;
using System.Data.SqlClient;

namespace TradeManage.DingDan
{
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        #region 订单匹配
        /// <summary>
        /// 根据条件分页获取匹配订单信息列表
        /// </summary>
        /// <param name="PlatType">平台</param>
        /// <param name="ShopId">店铺</param>
        /// <param name="DateType">日期类型| 1：下单 2：入库 3：打印 4：发货 5:出库</param>
        /// <param name="SDate">开始时间</param>
        /// <param name="EDate">结束时间</param>
        /// <param name="TjType">条件| 1：订单号 2：收件人姓名 3：联系方式 4：国家 5：邮编 6：收件地址 7：商品名 8：SKU 9:异常信息 10运单号</param>
        /// <param name="Name">条件内容</param>
        /// <param name="MateState">匹配状态</param>
        /// <param name="IsSku">括号条件是否SKU</param>
        /// <param name="IsError">是否异常 默认0：否 1：是</param>
        /// <param name="PostId">物流状态</param>
        /// <param name="IsDetail">是否查询订单商品明细</param>
        /// <param name="HBOrder">合并订单</param>
        /// <param name="PageIndex">页码</param>
        /// <param name="PageSize">每页记录数</param>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetListOrderMateForTM(int PlatType, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int TjType, string Name,
            int MateState, int IsSku, int IsError, int PostId, int IsDetail, int HBOrder, int OutDays, int PageIndex, int PageSize)
        {
            Pages.Login(Session);

            DD_OrderData orderData = new DD_OrderData();

            // Every filter set starts with the session's company id, so results are limited to
            // that company; a missing session value converts to 0.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection pc = new RefParameterCollection();
            pc.Add("a.CompanyId", "=", CompanyId, DbType.Int32);

            // PlatType and ShopId of 0 or less mean no platform or shop filter.
            if (PlatType > 0)
                pc.Add("a.PlatId", "=", PlatType, DbType.Int32);

            if (ShopId > 0)
                pc.Add("a.ShopId", "=", ShopId, DbType.Int32);

            // DateType picks which date column the SDate/EDate range applies to; any other
            // DateType, or a null date, adds no bound. The end bound is exclusive at the next
            // midnight so the whole end day is kept: an EDate on the 10th becomes < the 11th,
            // which still includes 18:30 on the 10th.
            if (DateType == 1)
            {
                if (SDate != null)
                    pc.Add("a.OrderDate", ">=", SDate, DbType.DateTime);

                if (EDate != null)
                    pc.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                    pc.Add("a.InDate", ">=", SDate, DbType.DateTime);

                if (EDate != null)
                    pc.Add("a.InDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                    pc.Add("a.PrintDate", ">=", SDate, DbType.DateTime);

                if (EDate != null)
                    pc.Add("a.PrintDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                    pc.Add("a.PostDate", ">=", SDate, DbType.DateTime);

                if (EDate != null)
                    pc.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }
            else if (DateType == 5)
            {
                if (SDate != null)
                    pc.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime);

                if (EDate != null)
                    pc.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }

            // OutDays adds only an upper bound of today plus OutDays on OrderOutDate: OutDays 3
            // keeps orders whose out date is at most three days from today, past ones included. It
            // stacks with a DateType 5 range on the same column.
            if (OutDays > 0)
            {
                pc.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }
            // Only orders whose PostState is 0 or 3 are listed; both values are passed as one
            // comma-separated string for the in condition.
            pc.Add("a.PostState", "in", "0,3", DbType.String);

            if (PostId > 0)
                pc.Add("b.Post", "=", PostId, DbType.Int32);

            // -1 means any match state; 0 is a real filter value, which is why the test is > -1
            // rather than > 0.
            if (MateState > -1)
                pc.Add("a.MateState", "=", MateState, DbType.Int32);

            pc.Add("a.State", "=", 1, DbType.Int32);

            if (HBOrder == 1)
            {
                pc.Add("a.IsJoin", "=", 1, DbType.Int32);
            }
            // The opening parenthesis on the first field and the closing one passed with the
            // second make the pair one grouped OR condition, so an order is kept when SendAddr > 0
            // or IsLeaveWord = 1, and that group is ANDed with the other filters.
            if (IsError == 1)
            {
                pc.Add("(b.SendAddr", ">", 0, DbType.Int32);
                pc.Add("b.IsLeaveWord", "=", 1, "or", ")", DbType.Int32);
            }

            // TjType picks the searched column or columns. Types 2, 3, 6, 9 and 10 use like; 1, 4
            // and 5 need an exact match. Types 7 and 8 add nothing here and are handled before the
            // query.
            if (Name != "")
            {
                if (TjType == 1)
                {
                    pc.Add("a.PlatOrderCode", "=", Name, DbType.String);
                }
                else if (TjType == 2)
                {
                    pc.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    pc.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    // A country search matches any of the three country fields, grouped into one
                    // OR clause in the same way as the error filter.
                    pc.Add("(b.RevCountry", "=", Name, DbType.String);
                    pc.Add("b.CountryName", "=", Name, "or", DbType.String);
                    pc.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    pc.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    // An address search matches any of the four address fields in one OR group.
                    pc.Add("(b.RevAddr", "like", Name, DbType.String);
                    pc.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    pc.Add("b.RevCity", "like", Name, "or", DbType.String);
                    pc.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    pc.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    pc.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    pc.Add("b.TrackCode", "like", Name, DbType.String);
                }
            }

            JsonModel<List<DT_Order>> jm = new JsonModel<List<DT_Order>>();
            int totalCount = 0;

            #region 排序
            // Matching always sorts by OrderLevel descending, then by OrderDate ascending; unlike
            // the dispatch list, it does not read the company's level configuration.
            string sort = "a.OrderLevel desc,a.OrderDate";

            sort = sort.Trim(',');

            #endregion

            string strGoods = "";
            string strSku = "";
            // Goods-name (7) and SKU (8) searches go to the query as separate arguments, with
            // IsSku alongside, instead of as filters; at most one of the two strings is non-empty.
            if (TjType == 7 && Name != "")
                strGoods = Name;
            else if (TjType == 8 && Name != "")
            {
                strSku = Name;
            }
            // totalCount receives the number of matching rows across all pages and becomes
            // RowCount for paging, while DataSource holds only the requested page.
            jm.DataSource = orderData.GetListDT_OrderInfoMate(strGoods, strSku, IsSku, pc, PageIndex, PageSize, sort, out totalCount);
            jm.RowCount = totalCount;

            #region 快递名称
            // One express list is fetched per call and searched in memory for each order.
            // LocalPost is set on every returned order: the courier's Name when Post is positive
            // and matches an ExpressID, otherwise an empty string.
            if (jm.DataSource != null)
            {
                BaseService bs = new BaseService();

                List<JC_ExpressDetail> exList = bs.GetExpressPostList(CompanyId, 0);

                foreach (var list in jm.DataSource)
                {
                    JC_ExpressDetail ex = null;
                    if (list.Post != null && list.Post > 0 && exList != null)
                    {
                        ex = exList.Find(n => n.ExpressID == list.Post);

                        if(ex!=null)
                        list.LocalPost = ex.Name;
                        else
                            list.LocalPost = "";
                    }
                    else
                    {
                        list.LocalPost="";
                    }
                }
            }
            #endregion

            #region 订单明细
            // Goods lines are loaded in one query for the whole page. The order ids are joined
            // with commas, so ids 5, 9 and 12 give "5,9,12" once the trailing comma is trimmed,
            // and the result is split back per order. FindAll returns an empty list rather than
            // null, so an order without goods gets an empty GoodsList.
            if (IsDetail == 1 && jm.DataSource != null)
            {
                string ids = "";

                foreach (var m in jm.DataSource)
                {
                    ids += m.OrderId.ToString() + ",";
                }

                if (ids != "")
                {
                    List<DT_OrderGoods> goodsList = orderData.GetOrderGoodsList(ids.Trim(','));

                    if (goodsList != null)
                    {
                        foreach (var list in jm.DataSource)
                        {
                            List<DT_OrderGoods> gs = goodsList.FindAll(n => n.OrderId == list.OrderId);

                            if (gs != null)
                            {
                                list.GoodsList = gs;
                            }
                        }
                    }
                }
            }
            #endregion

            return jm;
        }
        #endregion

        #region 快递发货
        /// <summary>
        /// 打印发货
        /// </summary>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetListOrderExpress(int SortId, int PlatType, int TrackState, int MateState, int ShopId, int DateType, DateTime? SDate, DateTime? EDate,
            int OutDays, int TjType, string Name, int ExpressState, int IsSku, int IsError, int IsDetail, int HBOrder, int PostId, string PostInfo, int Addr, int PageIndex, int PageSize)
        {
            Pages.Login(Session);

            DD_OrderData orderData = new DD_OrderData();

            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection pc = new RefParameterCollection();
            pc.Add("a.CompanyId", "=", CompanyId, DbType.Int32);

            // MateState -1 means any match state, as in the matching list.
            if (MateState > -1)
                pc.Add("a.MateState", "=", MateState, DbType.Int32);

            // TrackState is not added to the filters; it is passed to the query as a separate
            // argument together with SortId.
            int TrackStatevalue = TrackState;

            if (PlatType > 0)
                pc.Add("a.PlatId", "=", PlatType, DbType.Int32);

            if (ShopId > 0)
                pc.Add("a.ShopId", "=", ShopId, DbType.Int32);

            // These are the same date-range rules as in the matching list: the end bound is the
            // day after EDate, exclusive.
            if (DateType == 1)
            {
                if (SDate != null)
                    pc.Add("a.OrderDate", ">=", SDate, DbType.DateTime);

                if (EDate != null)
                    pc.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                    pc.Add("a.InDate", ">=", SDate, DbType.DateTime);

                if (EDate != null)
                    pc.Add("a.InDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                    pc.Add("a.PrintDate", ">=", SDate, DbType.DateTime);

                if (EDate != null)
                    pc.Add("a.PrintDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                    pc.Add("a.PostDate", ">=", SDate, DbType.DateTime);

                if (EDate != null)
                    pc.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }
            else if (DateType == 5)
            {
                if (SDate != null)
                    pc.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime);

                if (EDate != null)
                    pc.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }

            if (OutDays > 0)
            {
                pc.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }

            // ExpressState 0 keeps only orders without a courier (Post = 0) and, unless PostInfo
            // is the -全部- choice, only that exact PostInfo. ExpressState 1 keeps only orders with
            // a courier, and any other value leaves Post open. PostId > 0 adds an exact-courier
            // condition on top of whichever case applies.
            if (ExpressState == 0)
            {
                pc.Add("b.Post", "=", 0, DbType.Int32);
                if (PostInfo != "-全部-")
                    pc.Add("b.PostInfo", "=", PostInfo, DbType.String);
            }
            else if (ExpressState == 1)
            {
                pc.Add("b.Post", ">", 0, DbType.Int32);
            }
            if (PostId > 0)
                pc.Add("b.Post", "=", PostId, DbType.Int32);

            // Unlike the matching list, there is no PostState filter here; only State 1 is fixed.
            pc.Add("a.State", "=", 1, DbType.Int32);

            if (HBOrder == 1)
            {
                pc.Add("a.IsJoin", "=", 1, DbType.Int32);
            }

            if (IsError == 1)
            {
                pc.Add("(b.SendAddr", ">", 0, DbType.Int32);
                pc.Add("b.IsLeaveWord", "=", 1, "or", ")", DbType.Int32);
            }

            if (Name != "")
            {
                if (TjType == 1)
                {
                    pc.Add("a.PlatOrderCode", "=", Name, DbType.String);
                }
                else if (TjType == 2)
                {
                    pc.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    pc.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    pc.Add("(b.RevCountry", "=", Name, DbType.String);
                    pc.Add("b.CountryName", "=", Name, "or", DbType.String);
                    pc.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    pc.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    pc.Add("(b.RevAddr", "like", Name, DbType.String);
                    pc.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    pc.Add("b.RevCity", "like", Name, "or", DbType.String);
                    pc.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    pc.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    pc.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    pc.Add("b.TrackCode", "like", Name, DbType.String);
                }
            }
            // Addr -1 means any send address; 0 and above filter SendAddr exactly, ANDed with the
            // IsError group when both are set.
            if (Addr > -1)
            {
                pc.Add("b.SendAddr", "=", Addr, DbType.Int32);
            }
            JsonModel<List<DT_Order>> jm = new JsonModel<List<DT_Order>>();
            int totalCount = 0;

            #region 排序
            //根据配置的排序方式对订单进行排序
            List<DT_LevelConfig> levelList = orderData.GetLevelConfig(CompanyId, 0);
            // The company's level configuration decides the sort. Each entry appends one key in
            // list order, so SortType 1 then 2 gives "a.OrderLevel desc,a.OrderDate" after the
            // trailing comma is trimmed. With no configuration the sort stays orderid desc, while
            // a list with no recognised SortType leaves an empty sort string.
            string sort = "orderid desc";
            if (levelList != null)
            {
                sort = "";

                foreach (var m in levelList)
                {
                    if (m.SortType == 1)
                    {
                        sort += "a.OrderLevel desc,";
                    }
                    else if (m.SortType == 2)
                    {
                        sort += "a.OrderDate,";
                    }
                    else if (m.SortType == 3)
                    {
                        // This key uses alias c, which none of the filters here refer to.
                        sort += "c.LevelGrade desc,";
                    }
                    else if (m.SortType == 4)
                    {
                        sort += "a.RMBPrice desc,";
                    }
                }
            }
            sort = sort.Trim(',');

            #endregion

            string strGoods = "";
            string strSku = "";
            if (TjType == 7 && Name != "")
                strGoods = Name;
            else if (TjType == 8 && Name != "")
            {
                strSku = Name;
            }

            jm.DataSource = orderData.GetListDT_OrderInfoExpress(SortId, TrackStatevalue, strGoods, strSku, IsSku, pc, PageIndex, PageSize, sort, out totalCount);
            jm.RowCount = totalCount;

            #region 快递名称
            if (jm.DataSource != null)
            {
                BaseService bs = new BaseService();

                List<JC_ExpressDetail> exList = bs.GetExpressPostList(CompanyId, 0);

                foreach (var list in jm.DataSource)
                {
                    // A split-shipped order has its TrackCode replaced by a label plus each part's
                    // tracking code, two per line. Codes at even positions end with a comma and
                    // those at odd positions with <br/>, so parts A, B and C end as "A,B<br/>C"
                    // after the last comma is trimmed. A part with a null code is skipped but
                    // still counts for the position. Each split order costs one extra spare-list
                    // lookup.
                    if (list.IsSpare == 1)
                    {
                        string sTemp = "拆分发包：<br/>";
                        List<DT_OrderSpare> sl = orderData.GetOrderSpareList(list.OrderId.Value);
                        if (sl != null)
                        {
                            for (int i = 0; i < sl.Count; i++)
                            {
                                if (i % 2 == 1 && sl[i].TrackCode != null)
                                {
                                    sTemp += sl[i].TrackCode + "<br/>";
                                }
                                else if (sl[i].TrackCode != null)
                                {
                                    sTemp += sl[i].TrackCode + ",";
                                }
                            }
                        }
                        // Trim removes only a trailing comma, so a trailing <br/> left after an
                        // even count of codes stays.
                        list.TrackCode = sTemp.Trim(',');
                    }

                    // The courier name lookup works as in the matching list: an empty string when
                    // Post is null, not positive, or not found in the express list.
                    JC_ExpressDetail ex = null;
                    if (list.Post != null && list.Post > 0 && exList != null)
                    {
                        ex = exList.Find(n => n.ExpressID == list.Post);

                        if(ex!=null)
                        list.LocalPost = ex.Name;
                        else
                            list.LocalPost = "";
                    }
                    else
                    {
                        list.LocalPost = "";
                    }
                }
            }
            #endregion

            #region 订单明细
            // This is the same batched goods lookup as in the matching list, one query for the
            // page's comma-joined order ids.
            if (IsDetail == 1 && jm.DataSource != null)
            {
                string ids = "";

                foreach (var m in jm.DataSource)
                {
                    ids += m.OrderId.ToString() + ",";
                }

                if (ids != "")
                {
                    List<DT_OrderGoods> goodsList = orderData.GetOrderGoodsList(ids.Trim(','));

                    if (goodsList != null)
                    {
                        foreach (var list in jm.DataSource)
                        {
                            var gs = goodsList.FindAll(n => n.OrderId == list.OrderId);

                            if (gs != null)
                            {
                                list.GoodsList = gs;
                            }
                        }
                    }
                }
            }
            #endregion

            return jm;
        }
        #endregion
    }
}
