/*
 * Three session-bound web methods each turn a list screen's filter arguments into conditions on a
 * RefParameterCollection, scoped to the CompanyId held in the session, and pass them to a paged
 * query on DD_OrderData that fills DataSource and returns the total count through RCount. Each one
 * calls Pages.Login(Session) before it reads the session, and once a page of DT_Order rows comes
 * back it looks up each order's Post in the company's express list from BaseService to fill
 * PostInfo. The print list and the send-goods list can also attach each order's goods with one
 * batched query, and the print list rebuilds the tracking text of split-package orders. Free-text
 * search goes through TjType: most values add column conditions, while 7 and 8 are passed to the
 * data layer as separate ExpCode and GoodsCode arguments.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using NetLibrary.Data;
using TradeData;
using TradeModel;

namespace TradeManage.DingDan
{
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        /// <summary>
        /// 获取要打印的订单
        /// </summary>
        /// <param name="PlatType">平台标识</param>
        /// <param name="IsWeight">是否称重</param>
        /// <param name="ShopId">店铺标识</param>
        /// <param name="DateType">时间类型（1订单时间2导入日期3最后打印日期4运单上传时间）</param>
        /// <param name="SDate">起始日期</param>
        /// <param name="EDate">结束日期</param>
        /// <param name="TjType">查询条件</param>
        /// <param name="Name">查询值</param>
        /// <param name="PrintState">打印状态（-1不限）</param>
        /// <param name="State">审核状态</param>
        /// <param name="IsSku">是否带SKU</param>
        /// <param name="IsError">是否含有错误订单</param>
        /// <param name="IsDetail">是否包含订单商品</param>
        /// <param name="HBOrder">是否含有合并订单</param>
        /// <param name="PostId">物流方式</param>
        /// <param name="IsAddr">是否改地址订单</param>
        /// <param name="PageIndex">当前页码</param>
        /// <param name="PageSize">每页大小</param>
        /// <returns>要打印的订单列表和数量</returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetListOrderPrint(int PlatType, int IsWeight, int ShopId, int DateType, DateTime? SDate,
            DateTime? EDate, int OutDays, int TjType, string Name, int PrintState, int State, int IsSku, int IsError, int IsDetail, int HBOrder, int PostId, int IsAddr, int PageIndex, int PageSize)
        {
            // Called first, before Session["CompanyId"] is read; every condition and lookup below
            // depends on that company id.
            Pages.Login(Session);

            DD_OrderData dal = new DD_OrderData();
            // Convert.ToInt32 turns a missing (null) session value into 0, so the company
            // condition then compares against 0 instead of throwing.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            RefParameterCollection rpc = new RefParameterCollection();
            // The company filter is added unconditionally and first. The print list also fixes two
            // status conditions of its own: MateState 2 here and PostState below 2 further down.
            // Only the other filters depend on the arguments.
            rpc.Add("a.CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            rpc.Add("a.MateState", "=", 2, System.Data.DbType.Int32);      //订单未配货
            // A PlatType or ShopId of 0 or below means no filter on platform or shop.
            if (PlatType > 0)
            {
                rpc.Add("a.PlatId", "=", PlatType, System.Data.DbType.Int32);
            }
            if (ShopId > 0)
            {
                rpc.Add("a.ShopId", "=", ShopId, System.Data.DbType.Int32);
            }
            // DateType chooses which date column SDate and EDate bound. Values other than 1 to 5
            // add no date condition, and either bound may be null to leave that side open.
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    rpc.Add("a.OrderDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    // The end bound is exclusive and one day past EDate, so the whole EDate day is
                    // included. For example, EDate at midnight of day D gives OrderDate < midnight
                    // of D+1. If EDate carries a time of day, the cut-off moves with it.
                    rpc.Add("a.OrderDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    rpc.Add("a.InDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.InDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    rpc.Add("a.PrintDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.PrintDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                {
                    rpc.Add("a.PostDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.PostDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 5)
            {
                // DateType 5 bounds OrderOutDate, the same column the OutDays filter below also
                // limits, so both upper bounds can apply together and the tighter one decides.
                if (SDate != null)
                {
                    rpc.Add("a.OrderOutDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            if (OutDays > 0)
            {
                // OutDays adds an upper bound measured from today's midnight, whatever DateType
                // is. With OutDays 3, an order passes only if its OrderOutDate is at or before
                // midnight three days from today.
                rpc.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), System.Data.DbType.DateTime);
            }

            // A PrintState of -1 (or any negative value) leaves the print state open; 0 or above
            // must match exactly.
            if (PrintState > -1)
            {
                rpc.Add("a.PrintState", "=", PrintState, System.Data.DbType.Int32);
            }
            rpc.Add("a.PostState", "<", 2, System.Data.DbType.Int32);     //订单未发货
            // The same PrintState test also decides the State range. A specific print state allows
            // only State 1, while an open print state allows State 1 or 2 (above 0 and below 3).
            if (PrintState > -1)
            {
                rpc.Add("a.State", "=", 1, System.Data.DbType.Int32);
            }
            else
            {
                rpc.Add("a.State", ">", 0, System.Data.DbType.Int32);
                rpc.Add("a.State", "<", 3, System.Data.DbType.Int32);
            }
            // Rows whose b.Post is 0 or below are excluded in every case; a PostId above 0 then
            // narrows the result to one method.
            rpc.Add("b.Post", ">", 0, System.Data.DbType.Int32);      //物流方式已选择
            if (PostId > 0)
            {
                rpc.Add("b.Post", "=", PostId, System.Data.DbType.Int32);
            }
            if (HBOrder == 1)                                   //查找含有合并的订单
            {
                rpc.Add("a.IsJoin", "=", 1, System.Data.DbType.Int32);
            }
            if (IsError == 1)
            {
                // The "(" at the start of the column name and the ")" argument on the next call
                // bracket the two tests, and "or" joins them. IsError 1 therefore keeps orders
                // with SendAddr above 0 or IsLeaveWord equal to 1.
                rpc.Add("(b.SendAddr", ">", 0, System.Data.DbType.Int32);
                rpc.Add("b.IsLeaveWord", "=", 1, "or", ")", System.Data.DbType.Int32);
            }
            if (IsAddr > -1)
            {
                // An IsAddr of 0 or above requires SendAddr to equal it. This is added separately
                // from the IsError group, so both can apply in the same query.
                rpc.Add("b.SendAddr", "=", IsAddr, System.Data.DbType.Int32);
            }
            // Only a non-empty Name starts a text search. TjType then picks the columns; values
            // not listed here, including 7 and 8, add no column condition.
            if (Name != "")
            {
                // The print list trims Name here, so both the column conditions and the
                // ExpCode/GoodsCode arguments below use the trimmed text. The other two methods
                // pass Name untrimmed.
                Name = Name.Trim();
                if (TjType == 1)
                {
                    rpc.Add("a.PlatOrderCode", "=", Name, System.Data.DbType.String);
                }
                else if (TjType == 2)
                {
                    // TjType 2, 3, 6, 9 and 10 compare with "like", while 1, 4 and 5 compare with
                    // "=".
                    rpc.Add("b.RevName", "like", Name, System.Data.DbType.String);
                }
                else if (TjType == 3)
                {
                    rpc.Add("b.RevPhone", "like", Name, System.Data.DbType.String);
                }
                else if (TjType == 4)
                {
                    // TjType 4 checks the text against any of three country columns. They are
                    // grouped by the leading "(" and the closing ")" argument and joined with
                    // "or".
                    rpc.Add("(b.RevCountry", "=", Name, System.Data.DbType.String);
                    rpc.Add("b.CountryName", "=", Name, "or", System.Data.DbType.String);
                    rpc.Add("b.CountryCode", "=", Name, "or", ")", System.Data.DbType.String);
                }
                else if (TjType == 5)
                {
                    rpc.Add("b.RevPostCode", "=", Name, System.Data.DbType.String);
                }
                else if (TjType == 6)
                {
                    // TjType 6 searches four address columns as one bracketed "or" group, so a
                    // match in any of them is enough.
                    rpc.Add("(b.RevAddr", "like", Name, System.Data.DbType.String);
                    rpc.Add("b.RevProvince", "like", Name, "or", System.Data.DbType.String);
                    rpc.Add("b.RevCity", "like", Name, "or", System.Data.DbType.String);
                    rpc.Add("b.RevArea", "like", Name, "or", ")", System.Data.DbType.String);
                }
                else if (TjType == 9)
                {
                    // TjType 9 matches the text against either the order error column or the post
                    // error column.
                    rpc.Add("(b.ErrorInfo", "like", Name, System.Data.DbType.String);
                    rpc.Add("b.PostError", "like", Name, "or", ")", System.Data.DbType.String);
                }
                else if (TjType == 10)
                {
                    rpc.Add("b.TrackCode", "like", Name, System.Data.DbType.String);
                }
            }
            // An IsWeight of 2 becomes an IsSpare = 1 filter and is reset to 0 before the
            // data-layer call. Any other IsWeight value is passed on unchanged.
            if (IsWeight == 2)
            {
                rpc.Add("a.IsSpare", "=", 1, System.Data.DbType.Int32);
                IsWeight = 0;
            }
            JsonModel<List<DT_Order>> rtn = new JsonModel<List<DT_Order>>();
            int RCount = 0;
            // Rows are sorted by descending order id. PrintState 0 is the exception and sorts
            // ascending.
            string ss = "orderid desc";
            if (PrintState == 0)
            {
                ss = "orderid";
            }
            string ExpCode = "", GoodsCode = "";
            // TjType 7 and 8 add no column condition. The search text goes to the data layer as
            // ExpCode or GoodsCode instead, and at most one of the two is non-empty.
            if (TjType == 7 && Name != "")
            {
                ExpCode = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                GoodsCode = Name;
            }
            // RCount is passed by ref and carries back the total number of matches for paging,
            // apart from the page of rows in DataSource.
            rtn.DataSource = dal.GetListDT_PrintOrderInfo(CompanyId, ExpCode.Trim(), IsWeight, GoodsCode, IsSku, rpc, PageIndex, PageSize, ss, ref RCount);
            rtn.RowCount = RCount;

            if (rtn.DataSource != null)
            {
                // The express list is fetched once per call and reused for every order on the
                // page.
                BaseService bss = new BaseService();
                List<JC_ExpressDetail> ExpPostList = bss.GetExpressPostList(CompanyId, 0);
                foreach (DT_Order odr in rtn.DataSource)
                {
                    // For split orders (IsSpare 1), TrackCode is replaced with text built from
                    // their DT_OrderSpare rows. This costs one extra data-layer call per split
                    // order.
                    if (odr.IsSpare == 1)
                    {
                        string txt = "拆分发包：<br/>";
                        List<DT_OrderSpare> DeList = dal.GetOrderSpareList((int)odr.OrderId);
                        if (DeList != null)
                        {
                            for (int i = 0; i < DeList.Count; i++)
                            {
                                // Codes are laid out two per line: an even index is followed by a
                                // comma and an odd index by <br/>. For codes A, B, C the text gets
                                // A,B<br/>C, and the trailing comma is trimmed below. A null
                                // TrackCode is skipped but still uses its index, so the pairing
                                // follows list positions rather than printed codes.
                                if (i % 2 == 1 && DeList[i].TrackCode != null)
                                {
                                    txt += DeList[i].TrackCode.ToString() + "<br/>";
                                }
                                else if (DeList[i].TrackCode != null)
                                {
                                    txt += DeList[i].TrackCode.ToString() + ",";
                                }
                            }
                        }
                        // Trim(',') strips commas only at the ends, which removes the comma left
                        // after an even-index last code. The text starts with the fixed header, so
                        // nothing at the front is lost. With no spare rows, TrackCode becomes just
                        // that header.
                        odr.TrackCode = txt.Trim(',');
                    }
                    if (odr.Post > 0 && ExpPostList != null)
                    {
                        // An order matches an express entry when ExpressID equals Post. On a
                        // match, the print list also copies the print template name.
                        JC_ExpressDetail eds = ExpPostList.Find(n => n.ExpressID == odr.Post);
                        if (eds != null)
                        {
                            odr.PostInfo = eds.Name;
                            odr.PrintTemplateName = eds.PrintTemplateName;
                        }
                        else
                        {
                            // With no match, PostInfo is cleared but PrintTemplateName keeps
                            // whatever the query returned.
                            odr.PostInfo = "";
                        }
                    }
                    else
                    {
                        odr.PostInfo = "";
                    }
                }
            }

            // Goods are attached only when IsDetail is 1, with one query for the whole page
            // instead of one per order.
            if (IsDetail == 1 && rtn.DataSource != null)
            {
                string str = "";
                foreach (DT_Order trd in rtn.DataSource)
                {
                    // This builds a comma list of the page's order ids. For example, ids 5, 7 and
                    // 9 give "5,7,9,", which the Trim below sends as "5,7,9". An empty page leaves
                    // str empty and skips the query.
                    str += trd.OrderId.ToString() + ",";
                }
                if (str != "")
                {
                    List<DT_OrderGoods> DtList = dal.GetOrderGoodsList(str.Trim(','));
                    if (DtList != null)
                    {
                        foreach (DT_Order odr in rtn.DataSource)
                        {
                            // FindAll returns an empty list when an order has no goods, so each
                            // order on the page gets a GoodsList, possibly empty.
                            List<DT_OrderGoods> tg = DtList.FindAll(n => n.OrderId == odr.OrderId);
                            if (tg != null)
                            {
                                odr.GoodsList = tg;
                            }
                        }
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// 获取待上传物流的运单号订单列表
        /// </summary>
        /// <param name="BackState">反馈状态</param>
        /// <param name="PostState">发货状态</param>
        /// <param name="PlatType">平台标识</param>
        /// <param name="ShopId">店铺标识</param>
        /// <param name="DateType">时间类型（1订单时间2导入日期3最后打印日期4运单上传时间）</param>
        /// <param name="SDate">起始日期</param>
        /// <param name="EDate">结束日期</param>
        /// <param name="TjType">查询条件</param>
        /// <param name="Name">查询值</param>
        /// <param name="PostId">物流方式</param>
        /// <param name="PageIndex">当前页码</param>
        /// <param name="PageSize">每页大小</param>
        /// <returns>订单列表和数量</returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetListOrderBackCode(int BackState, int PostState, int PlatType, int ShopId, int DateType,
            DateTime? SDate, DateTime? EDate, int OutDays, int TjType, string Name, int PostId, int PageIndex, int PageSize)
        {
            Pages.Login(Session);

            DD_OrderData dal = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            // Unlike the print list, this tracking-upload list has no MateState condition and
            // takes PostState exactly as the caller gives it.
            RefParameterCollection rpc = new RefParameterCollection();
            rpc.Add("a.CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            if (PlatType > 0)
            {
                rpc.Add("a.PlatId", "=", PlatType, System.Data.DbType.Int32);
            }
            if (ShopId > 0)
            {
                rpc.Add("a.ShopId", "=", ShopId, System.Data.DbType.Int32);
            }
            // A BackState of -1 (or any negative value) leaves the feedback state open; 0 or above
            // must equal b.TrackState.
            if (BackState > -1)
            {
                rpc.Add("b.TrackState", "=", BackState, System.Data.DbType.Int32);
            }
            // Uses the same date-column choice and one-day-past exclusive end bound as the print
            // list.
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    rpc.Add("a.OrderDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.OrderDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    rpc.Add("a.InDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.InDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    rpc.Add("a.PrintDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.PrintDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                {
                    rpc.Add("a.PostDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.PostDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 5)
            {
                if (SDate != null)
                {
                    rpc.Add("a.OrderOutDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            // Same OutDays bound as the print list, counted from today's midnight.
            if (OutDays > 0)
            {
                rpc.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), System.Data.DbType.DateTime);
            }

            // PostState has no "any" value here: every call filters on it exactly, including 0.
            rpc.Add("a.PostState", "=", PostState, System.Data.DbType.Int32);    //发货状态
            // State only has to be above 0. Unlike the other two methods, there is no exact value
            // or upper limit here.
            rpc.Add("a.State", ">", 0, System.Data.DbType.Int32);
            rpc.Add("b.Post", ">", 0, System.Data.DbType.Int32);      //物流方式已选择
            if (PostId > 0)
            {
                rpc.Add("b.Post", "=", PostId, System.Data.DbType.Int32);
            }
            // Name is used untrimmed here, so leading or trailing spaces become part of the match.
            if (Name != "")
            {
                if (TjType == 1)
                {
                    rpc.Add("a.PlatOrderCode", "=", Name, System.Data.DbType.String);
                }
                else if (TjType == 2)
                {
                    rpc.Add("b.RevName", "like", Name, System.Data.DbType.String);
                }
                else if (TjType == 3)
                {
                    rpc.Add("b.RevPhone", "like", Name, System.Data.DbType.String);
                }
                else if (TjType == 4)
                {
                    rpc.Add("(b.RevCountry", "=", Name, System.Data.DbType.String);
                    rpc.Add("b.CountryName", "=", Name, "or", System.Data.DbType.String);
                    rpc.Add("b.CountryCode", "=", Name, "or", ")", System.Data.DbType.String);
                }
                else if (TjType == 5)
                {
                    rpc.Add("b.RevPostCode", "=", Name, System.Data.DbType.String);
                }
                else if (TjType == 6)
                {
                    rpc.Add("(b.RevAddr", "like", Name, System.Data.DbType.String);
                    rpc.Add("b.RevProvince", "like", Name, "or", System.Data.DbType.String);
                    rpc.Add("b.RevCity", "like", Name, "or", System.Data.DbType.String);
                    rpc.Add("b.RevArea", "like", Name, "or", ")", System.Data.DbType.String);
                }
                else if (TjType == 9)
                {
                    rpc.Add("(b.ErrorInfo", "like", Name, System.Data.DbType.String);
                    rpc.Add("b.PostError", "like", Name, "or", ")", System.Data.DbType.String);
                }
                else if (TjType == 10)
                {
                    rpc.Add("b.TrackCode", "like", Name, System.Data.DbType.String);
                }
            }
            JsonModel<List<DT_Order>> rtn = new JsonModel<List<DT_Order>>();
            int RCount = 0;
            // The sort order here is always descending order id, whatever the filters are.
            string ss = "orderid desc";
            string ExpCode = "", GoodsCode = "";
            if (TjType == 7 && Name != "")
            {
                ExpCode = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                GoodsCode = Name;
            }
            // ExpCode and GoodsCode go through untrimmed, and RCount comes back by ref with the
            // total count for paging.
            rtn.DataSource = dal.GetListDT_OrderTrackInfo(CompanyId, ExpCode, GoodsCode, 0, rpc, PageIndex, PageSize, ss, ref RCount);
            rtn.RowCount = RCount;

            if (rtn.DataSource != null)
            {
                BaseService bss = new BaseService();
                List<JC_ExpressDetail> ExpPostList = bss.GetExpressPostList(CompanyId, 0);
                // Only PostInfo is filled here; no print template name is looked up.
                foreach (DT_Order odr in rtn.DataSource)
                {
                    if (odr.Post > 0 && ExpPostList != null)
                    {
                        JC_ExpressDetail eds = ExpPostList.Find(n => n.ExpressID == odr.Post);
                        if (eds != null)
                        {
                            odr.PostInfo = eds.Name;
                        }
                        else
                        {
                            odr.PostInfo = "";
                        }
                    }
                    else
                    {
                        odr.PostInfo = "";
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// 获取发货点击确认发货订单列表
        /// </summary>
        /// <param name="PlatType">平台标识</param>
        /// <param name="MateState">配货状态</param>
        /// <param name="IsDetail">是否包含商品信息</param>
        /// <param name="ShopId">店铺标识</param>
        /// <param name="DateType">时间类型（1订单时间2导入日期3最后打印日期4运单上传时间）</param>
        /// <param name="SDate">起始日期</param>
        /// <param name="EDate">结束日期</param>
        /// <param name="TjType">查询条件</param>
        /// <param name="Name">查询值</param>
        /// <param name="PostId">物流方式</param>
        /// <param name="PageIndex">当前页码</param>
        /// <param name="PageSize">每页大小</param>
        /// <returns>订单列表和数量</returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetListOrderSendGoods(int PlatType, int MateState, int IsDetail, int ShopId, int DateType,
            DateTime? SDate, DateTime? EDate, int OutDays, int TjType, string Name, int PostId, int PageIndex, int PageSize)
        {
            Pages.Login(Session);

            DD_OrderData dal = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            // The send-goods list filters on the caller's MateState and a fixed pair of PostState
            // values, and it requires State 1.
            RefParameterCollection rpc = new RefParameterCollection();
            rpc.Add("a.CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            if (PlatType > 0)
            {
                rpc.Add("a.PlatId", "=", PlatType, System.Data.DbType.Int32);
            }
            if (ShopId > 0)
            {
                rpc.Add("a.ShopId", "=", ShopId, System.Data.DbType.Int32);
            }
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    rpc.Add("a.OrderDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.OrderDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    rpc.Add("a.InDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.InDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    rpc.Add("a.PrintDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.PrintDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                {
                    rpc.Add("a.PostDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.PostDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            else if (DateType == 5)
            {
                if (SDate != null)
                {
                    rpc.Add("a.OrderOutDate", ">=", SDate, System.Data.DbType.DateTime);
                }
                if (EDate != null)
                {
                    rpc.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);
                }
            }
            if (OutDays > 0)
            {
                rpc.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), System.Data.DbType.DateTime);
            }

            // MateState is matched exactly as given; there is no "any" value for it.
            rpc.Add("a.MateState", "=", MateState, System.Data.DbType.Int32);   //配货状态
            // The "in" operator takes the list "0,3" as a single string value, so orders with
            // PostState 0 or 3 pass, hence DbType.String.
            rpc.Add("a.PostState", "in", "0,3", System.Data.DbType.String);
            rpc.Add("a.State", "=", 1, System.Data.DbType.Int32);      //已审核订单
            // Unlike the other two methods, no b.Post > 0 condition is added. Orders without a
            // chosen post method can therefore appear unless PostId is above 0.
            if (PostId > 0)
            {
                rpc.Add("b.Post", "=", PostId, System.Data.DbType.Int32);
            }
            // The same TjType column mapping as the other methods, using the untrimmed Name.
            if (Name != "")
            {
                if (TjType == 1)
                {
                    rpc.Add("a.PlatOrderCode", "=", Name, System.Data.DbType.String);
                }
                else if (TjType == 2)
                {
                    rpc.Add("b.RevName", "like", Name, System.Data.DbType.String);
                }
                else if (TjType == 3)
                {
                    rpc.Add("b.RevPhone", "like", Name, System.Data.DbType.String);
                }
                else if (TjType == 4)
                {
                    rpc.Add("(b.RevCountry", "=", Name, System.Data.DbType.String);
                    rpc.Add("b.CountryName", "=", Name, "or", System.Data.DbType.String);
                    rpc.Add("b.CountryCode", "=", Name, "or", ")", System.Data.DbType.String);
                }
                else if (TjType == 5)
                {
                    rpc.Add("b.RevPostCode", "=", Name, System.Data.DbType.String);
                }
                else if (TjType == 6)
                {
                    rpc.Add("(b.RevAddr", "like", Name, System.Data.DbType.String);
                    rpc.Add("b.RevProvince", "like", Name, "or", System.Data.DbType.String);
                    rpc.Add("b.RevCity", "like", Name, "or", System.Data.DbType.String);
                    rpc.Add("b.RevArea", "like", Name, "or", ")", System.Data.DbType.String);
                }
                else if (TjType == 9)
                {
                    rpc.Add("(b.ErrorInfo", "like", Name, System.Data.DbType.String);
                    rpc.Add("b.PostError", "like", Name, "or", ")", System.Data.DbType.String);
                }
                else if (TjType == 10)
                {
                    rpc.Add("b.TrackCode", "like", Name, System.Data.DbType.String);
                }
            }
            JsonModel<List<DT_Order>> rtn = new JsonModel<List<DT_Order>>();
            int RCount = 0;
            string ss = "orderid desc";
            string ExpCode = "", GoodsCode = "";
            if (TjType == 7 && Name != "")
            {
                ExpCode = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                GoodsCode = Name;
            }
            // Returns one page of rows in descending order id, with the total count coming back
            // through RCount.
            rtn.DataSource = dal.GetListDT_OrderSendInfo(CompanyId, ExpCode, GoodsCode, 0, rpc, PageIndex, PageSize, ss, ref RCount);
            rtn.RowCount = RCount;

            if (rtn.DataSource != null)
            {
                BaseService bss = new BaseService();
                List<JC_ExpressDetail> ExpPostList = bss.GetExpressPostList(CompanyId, 0);
                // As in the tracking list, only PostInfo is filled and unmatched orders get an
                // empty string.
                foreach (DT_Order odr in rtn.DataSource)
                {
                    if (odr.Post > 0 && ExpPostList != null)
                    {
                        JC_ExpressDetail eds = ExpPostList.Find(n => n.ExpressID == odr.Post);
                        if (eds != null)
                        {
                            odr.PostInfo = eds.Name;
                        }
                        else
                        {
                            odr.PostInfo = "";
                        }
                    }
                    else
                    {
                        odr.PostInfo = "";
                    }
                }
            }

            // Same batched goods attachment as the print list: one GetOrderGoodsList call for all
            // order ids on the page, then each order's goods are picked out with FindAll.
            if (IsDetail == 1 && rtn.DataSource != null)
            {
                string str = "";
                foreach (DT_Order trd in rtn.DataSource)
                {
                    str += trd.OrderId.ToString() + ",";
                }
                if (str != "")
                {
                    List<DT_OrderGoods> DtList = dal.GetOrderGoodsList(str.Trim(','));
                    if (DtList != null)
                    {
                        foreach (DT_Order odr in rtn.DataSource)
                        {
                            List<DT_OrderGoods> tg = DtList.FindAll(n => n.OrderId == odr.OrderId);
                            if (tg != null)
                            {
                                odr.GoodsList = tg;
                            }
                        }
                    }
                }
            }
            return rtn;
        }
    }
}
