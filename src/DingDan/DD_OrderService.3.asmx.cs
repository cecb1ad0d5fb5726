/*
 * Three session-based web methods of DD_OrderService read orders for the company stored in the
 * session. Each one builds its own RefParameterCollection of column conditions from its arguments,
 * then passes it to DD_OrderData. GetListOrderWeightGoods returns one page of orders with the
 * express channel name filled in and, on request, the goods lines of each order.
 * GetListExcelOrderWeightGoods applies the same filters to an unpaged table and turns it into an
 * Excel export string. GetListOrderMate serves scan matching: it adds fixed post-state and state
 * filters and orders rows by the company's level configuration. No state is kept between calls
 * beyond the ASP.NET session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using NetLibrary;
using NetLibrary.Data;
using NetLibrary.ReportPrint;
using TradeData;
using TradeModel;
using System.Runtime.Serialization.Json;


namespace TradeManage.DingDan
{
    /// <summary>
    /// DD_OrderService 的摘要说明
    /// </summary>
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        
        #region 加载订单包含指定商品的订单
        /// <summary>
        /// Returns one page of orders plus the total row count. Filtering is driven by integer
        /// switches: a value of 0 or below for PlatType, ShopId, PostId and OutDays drops that
        /// filter. DateType picks which date column SDate and EDate limit, and TjType picks how
        /// Name is matched. MateState and State are always applied as equality tests.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetListOrderWeightGoods(int PlatType, int State, int MateState, int IsDetail, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int OutDays, int TjType, string Name, int PostId, int PageIndex, int PageSize)
        {
            // Runs before the session is read, so CompanyId is only taken once Pages.Login has
            // handled the session.
            Pages.Login(Session);
            DD_OrderData od = new DD_OrderData();
            // Convert.ToInt32 on a missing session entry yields 0, so the company filter then
            // compares against 0 rather than failing here.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection Ht = new RefParameterCollection();
            // The company condition is added first and unconditionally, so every query in this
            // method is limited to the caller's company.
            Ht.Add("a.CompanyId", "=", CompanyId, DbType.Int32);
            if (PlatType > 0)
            {
                Ht.Add("a.PlatId", "=", PlatType, DbType.Int32);
            }
            if (ShopId > 0)
            {
                Ht.Add("a.ShopId", "=", ShopId, DbType.Int32);
            }
            // DateType 1 to 5 chooses the column that receives the range: OrderDate, InDate,
            // PrintDate, PostDate or OrderOutDate. Any other value adds no date condition, and
            // either end of the range may be left null to leave that side open.
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    Ht.Add("a.OrderDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    // The end date is shifted one day and compared with "<", so the whole end day
                    // is included. An EDate of day D at midnight becomes "< D+1 at midnight",
                    // which keeps every time on D.
                    Ht.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    Ht.Add("a.InDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.InDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    Ht.Add("a.PrintDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.PrintDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                {
                    Ht.Add("a.PostDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 5)
            {
                if (SDate != null)
                {
                    Ht.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            // OutDays adds an upper bound of today plus OutDays days on OrderOutDate. OutDays 3
            // keeps orders whose out date is at or before midnight three days ahead. This can
            // stack with a DateType 5 range on the same column.
            if (OutDays > 0)
            {
                Ht.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }
            // These two filters are always added, so a caller must pass the exact MateState and
            // State values wanted; there is no "any" value in this method.
            Ht.Add("a.MateState", "=", MateState, DbType.Int32);
            Ht.Add("a.State", "=", State, DbType.Int32);
            if (PostId > 0)
            {
                Ht.Add("b.Post", "=", PostId, DbType.Int32);
            }
            // TjType decides which column or columns Name is tested against. Types 7 and 8 add
            // nothing here, because they are handed to the data layer separately below. Any other
            // unlisted type ignores Name.
            if (Name != "")
            {
                if (TjType == 1)
                {
                    Ht.Add("a.PlatOrderCode", "=", Name, DbType.String);
                }
                else if (TjType == 2)
                {
                    Ht.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    Ht.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    // A leading "(" in the first field name and a trailing ")" argument on the
                    // last entry wrap these conditions in parentheses. The middle entries are
                    // joined with "or", so Name may match any one of the three country columns
                    // while the group is still ANDed with the other filters.
                    Ht.Add("(b.RevCountry", "=", Name, DbType.String);
                    Ht.Add("b.CountryName", "=", Name, "or", DbType.String);
                    Ht.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    Ht.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    Ht.Add("(b.RevAddr", "like", Name, DbType.String);
                    Ht.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    Ht.Add("b.RevCity", "like", Name, "or", DbType.String);
                    Ht.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    Ht.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    Ht.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    Ht.Add("b.TrackCode", "like", Name, DbType.String);
                }

            }
            JsonModel<List<DT_Order>> jmod = new JsonModel<List<DT_Order>>();
            int RecordCount = 0;
            string strOrder = "orderid desc";
            string Code = "";
            string ShopCode = "";
            // Types 7 and 8 do not become column conditions; Name is passed to the data call as
            // Code or ShopCode instead. For every other type both stay empty strings.
            if (TjType == 7)
            {
                if (Name != "")
                {
                    Code = Name;
                }
            }
            else if (TjType == 8)
            {
                if (Name != "")
                {
                    ShopCode = Name;
                }
            }
            // The data layer fills RecordCount through the out parameter with the total number of
            // matches, which becomes RowCount. DataSource holds only the requested page, ordered
            // by "orderid desc".
            jmod.DataSource = od.GetListDT_OrderSendInfo(CompanyId, Code, ShopCode, 0, Ht, PageIndex, PageSize, strOrder, out RecordCount);
            jmod.RowCount = RecordCount;
            if (jmod.DataSource != null)
            {
                BaseService dt = new BaseService();
                // The company's express channel list is loaded once per call and searched in
                // memory for each order, rather than queried per row.
                List<JC_ExpressDetail> DeList = dt.GetExpressPostList(CompanyId, 0);
                foreach (DT_Order model in jmod.DataSource)
                {
                    // PostInfo gets the channel name when Post is set, positive, and found by
                    // ExpressID. A null or zero Post, a missing list, or an unknown id all leave
                    // PostInfo as an empty string, never null.
                    if (model.Post != null && model.Post > 0 && DeList != null)
                    {
                        JC_ExpressDetail Demod = DeList.Find(n => n.ExpressID == model.Post);
                        if (Demod != null)
                        {
                            model.PostInfo = Demod.Name;
                        }
                        else
                        {
                            model.PostInfo = "";
                        }
                    }
                    else
                    {
                        model.PostInfo = "";
                    }
                }
            }
            // With IsDetail 1, goods lines for the whole page are fetched in a single query and
            // then shared out to the orders in memory.
            if (IsDetail == 1)
            {
                if (jmod.DataSource != null)
                {
                    string oids = "";
                    foreach (DT_Order model in jmod.DataSource)
                    {
                        oids += model.OrderId.ToString() + ",";
                    }
                    if (oids != "")
                    {
                        // The id list carries a trailing comma, so it is trimmed first. Orders 5
                        // and 7 build "5,7," and are sent as "5,7".
                        List<DT_OrderGoods> GList = od.GetOrderGoodsList(oids.Trim(','));
                        if (GList != null)
                        {
                            foreach (DT_Order model in jmod.DataSource)
                            {
                                // FindAll returns an empty list, not null, when nothing matches.
                                // As a result, every order on the page receives a GoodsList, which
                                // is empty for an order with no lines.
                                List<DT_OrderGoods> glist = GList.FindAll(n => n.OrderId == model.OrderId);
                                if (glist != null)
                                {
                                    model.GoodsList = glist;
                                }
                            }
                        }
                    }
                }
            }
            return jmod;
        }
        #endregion

        #region 加载订单包含指定商品的订单导出Excel
        /// <summary>
        /// Builds the same set of conditions as GetListOrderWeightGoods from the same switches, but
        /// without paging. It returns the export of every matching row as a string. IsDetail is
        /// accepted but not read.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetListExcelOrderWeightGoods(int PlatType, int State, int MateState, int IsDetail, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int OutDays, int TjType, string Name, int PostId)
        {
            Pages.Login(Session);
            DD_OrderData od = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection Ht = new RefParameterCollection();
            Ht.Add("a.CompanyId", "=", CompanyId, DbType.Int32);
            if (PlatType > 0)
            {
                Ht.Add("a.PlatId", "=", PlatType, DbType.Int32);
            }
            if (ShopId > 0)
            {
                Ht.Add("a.ShopId", "=", ShopId, DbType.Int32);
            }
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    Ht.Add("a.OrderDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    Ht.Add("a.InDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.InDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    Ht.Add("a.PrintDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.PrintDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                {
                    Ht.Add("a.PostDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 5)
            {
                if (SDate != null)
                {
                    Ht.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            if (OutDays > 0)
            {
                Ht.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }
            Ht.Add("a.MateState", "=", MateState, DbType.Int32);
            Ht.Add("a.State", "=", State, DbType.Int32);
            if (PostId > 0)
            {
                Ht.Add("b.Post", "=", PostId, DbType.Int32);
            }
            if (Name != "")
            {
                if (TjType == 1)
                {
                    Ht.Add("a.PlatOrderCode", "=", Name, DbType.String);
                }
                else if (TjType == 2)
                {
                    Ht.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    Ht.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    Ht.Add("(b.RevCountry", "=", Name, DbType.String);
                    Ht.Add("b.CountryName", "=", Name, "or", DbType.String);
                    Ht.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    Ht.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    Ht.Add("(b.RevAddr", "like", Name, DbType.String);
                    Ht.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    Ht.Add("b.RevCity", "like", Name, "or", DbType.String);
                    Ht.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    Ht.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    Ht.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    Ht.Add("b.TrackCode", "like", Name, DbType.String);
                }

            }
            JsonModel<List<DT_Order>> jmod = new JsonModel<List<DT_Order>>();
            string strOrder = "orderid desc";
            string Code = "";
            string ShopCode = "";
            if (TjType == 7)
            {
                if (Name != "")
                {
                    Code = Name;
                }
            }
            else if (TjType == 8)
            {
                if (Name != "")
                {
                    ShopCode = Name;
                }
            }
            // Unlike the paged list, this call takes no page arguments and returns a DataTable.
            // The table is passed straight to the Excel writer with no express name lookup done in
            // this method.
            DataTable dt = od.GetExcelDT_OrderInfo(CompanyId, Code, ShopCode, 0, Ht, strOrder);
            // Each entry maps a DataTable column to its Chinese header text and a type. Only these
            // seven columns are listed for the export, in this order.
            TableColumnCollection Colist = new TableColumnCollection();
            Colist.Add("PlatOrderCode", "订单号", DbType.String);
            Colist.Add("ShopName", "店铺", DbType.String);
            Colist.Add("OrderDate", "订单日期", DbType.String);
            Colist.Add("PostInfo", "物流渠道", DbType.String);
            Colist.Add("TrackCode", "跟踪码", DbType.String);
            // "f2" is a fixed-point format string, so fee and weight appear with two decimals; for
            // example, 12.5 is written as 12.50.
            Colist.Add("PostFee", "运费", DbType.String,"f2");
            Colist.Add("TotalWeight", "重量(克)", DbType.String,"f2"); 
            MicrosoftExcel excel = new MicrosoftExcel();
            // The method returns whatever string MicrosoftExcel.Export produces for the table and
            // column list.
            return excel.Export(dt, Colist);
        }
        #endregion

        #region 扫描匹配时获取订单信息
        /// <summary>
        /// Returns a page of orders for scan matching. Unlike the other two methods, State is fixed
        /// at 1 and PostState must be 0 or 3. MateState -1 means no match-state filter, and HBOrder
        /// and IsError switch on extra conditions. Rows are sorted by the company's level
        /// configuration, and the channel name is written to LocalPost.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetListOrderMate(int PlatType, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int TjType, string Name, int MateState, int IsSku, int IsError, int PostId, int IsDetail, int HBOrder, int OutDays, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            DD_OrderData od = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection Ht = new RefParameterCollection();
            Ht.Add("a.CompanyId", "=", CompanyId, DbType.Int32);
            if (PlatType > 0)
            {
                Ht.Add("a.PlatId", "=", PlatType, DbType.Int32);
            }
            if (ShopId > 0)
            {
                Ht.Add("a.ShopId", "=", ShopId, DbType.Int32);
            }
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    Ht.Add("a.OrderDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    Ht.Add("a.InDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.InDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    Ht.Add("a.PrintDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.PrintDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                {
                    Ht.Add("a.PostDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 5)
            {
                if (SDate != null)
                {
                    Ht.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    Ht.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            if (OutDays > 0)
            {
                Ht.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }            
            // The value "0,3" goes in as a single string with the "in" operator, so the post state
            // list is fixed here rather than supplied by the caller.
            Ht.Add("a.PostState", "in", "0,3", DbType.String);
            if (PostId > 0)
            {
                Ht.Add("b.Post", "=", PostId, DbType.Int32);
            }
            // A MateState of -1 (or lower) leaves match state unfiltered; 0 and up filter on that
            // exact value.
            if (MateState > -1)
            {
                Ht.Add("a.MateState", "=", MateState, DbType.Int32);
            }
            // Only orders with State 1 are considered for matching, whatever the caller passes.
            Ht.Add("a.State", "=", 1, DbType.Int32);
            // HBOrder 1 limits the page to orders whose IsJoin flag is 1; any other value adds
            // nothing.
            if (HBOrder == 1)
            {
                Ht.Add("a.IsJoin", "=", 1, DbType.Int32);
            }
            // IsError 1 keeps orders where SendAddr is above 0 or IsLeaveWord is 1. The two tests
            // are grouped with parentheses so the "or" does not loosen the other filters.
            if (IsError == 1)
            {
                Ht.Add("(b.SendAddr", ">", 0, DbType.Int32);
                Ht.Add("b.IsLeaveWord", "=", 1, "or", ")", DbType.Int32);
            }
            if (Name != "")
            {
                if (TjType == 1)
                {
                    Ht.Add("a.PlatOrderCode", "=", Name, DbType.String);
                }
                else if (TjType == 2)
                {
                    Ht.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    Ht.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    Ht.Add("(b.RevCountry", "=", Name, DbType.String);
                    Ht.Add("b.CountryName", "=", Name, "or", DbType.String);
                    Ht.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    Ht.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    Ht.Add("(b.RevAddr", "like", Name, DbType.String);
                    Ht.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    Ht.Add("b.RevCity", "like", Name, "or", DbType.String);
                    Ht.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    Ht.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    Ht.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    Ht.Add("b.TrackCode", "like", Name, DbType.String);
                }

            }
            JsonModel<List<DT_Order>> jmod = new JsonModel<List<DT_Order>>();
            int RecordCount = 0;
            // The level configuration supplies the sort order. If it comes back null, the default
            // "orderid desc" is kept.
            List<DT_LevelConfig> DList = od.GetLevelConfig(CompanyId, 0);
            string strOrder = "orderid desc";
            if (DList != null)
            {
                strOrder = "";
                // Sort keys are appended in configuration order, and SortType values outside 1 to
                // 4 add nothing. For example, entries with SortType 2 then 1 build
                // "a.OrderDate,a.OrderLevel desc,". An empty list leaves the string empty.
                foreach (DT_LevelConfig model in DList)
                {
                    if (model.SortType == 1 && model.SortType != null)
                    {
                        strOrder += "a.OrderLevel desc,";
                    }
                    else if (model.SortType == 2 && model.SortType != null)
                    {
                        strOrder += "a.OrderDate,";
                    }
                    else if (model.SortType == 3 && model.SortType != null)
                    {
                        strOrder += "c.LevelGrade desc,";
                    }
                    else if (model.SortType == 4 && model.SortType != null)
                    {
                        strOrder += "a.RMBPrice desc,";
                    }
                }
            }
            // Removes the trailing comma left by the loop, so the example becomes
            // "a.OrderDate,a.OrderLevel desc".
            strOrder = strOrder.Trim(',');
            string Code = "";
            string ShopCode = "";
            if (TjType == 7)
            {
                if (Name != "")
                {
                    Code = Name;
                }
            }
            else if (TjType == 8)
            {
                if (Name != "")
                {
                    ShopCode = Name;
                }
            }
            // No CompanyId argument is passed here; the company limit reaches the data layer only
            // through the conditions in Ht. IsSku is passed through unchanged.
            jmod.DataSource = od.GetListDT_OrderInfoMate(Code, ShopCode, IsSku, Ht, PageIndex, PageSize, strOrder, out RecordCount);
            jmod.RowCount = RecordCount;
            if (jmod.DataSource != null)
            {
                BaseService dt = new BaseService();
                List<JC_ExpressDetail> DeList = dt.GetExpressPostList(CompanyId, 0);
                foreach (DT_Order model in jmod.DataSource)
                {
                    // Same channel lookup as in the paged list. Here the name goes to LocalPost,
                    // with an empty string when Post is null, zero, or not found.
                    if (model.Post != null && model.Post > 0 && DeList != null)
                    {
                        JC_ExpressDetail Demod = DeList.Find(n => n.ExpressID == model.Post);
                        if (Demod != null)
                        {
                            model.LocalPost = Demod.Name;
                        }
                        else
                        {
                            model.LocalPost = "";
                        }
                    }
                    else
                    {
                        model.LocalPost = "";
                    }
                }
            }
            // Goods lines are attached exactly as in GetListOrderWeightGoods: one query for the
            // page's ids, then FindAll per order.
            if (IsDetail == 1)
            {
                if (jmod.DataSource != null)
                {
                    string oids = "";
                    foreach (DT_Order model in jmod.DataSource)
                    {
                        oids += model.OrderId.ToString() + ",";
                    }
                    if (oids != "")
                    {
                        List<DT_OrderGoods> GList = od.GetOrderGoodsList(oids.Trim(','));
                        if (GList != null)
                        {
                            foreach (DT_Order model in jmod.DataSource)
                            {
                                List<DT_OrderGoods> glist = GList.FindAll(n => n.OrderId == model.OrderId);
                                if (glist != null)
                                {
                                    model.GoodsList = glist;
                                }
                            }
                        }
                    }
                }
            }
            return jmod;
        }
        #endregion
    }
}
