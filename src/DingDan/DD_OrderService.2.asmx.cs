/*
 * Web service methods that page through a company's orders for list screens, returning each page
 * in a JsonModel together with a total row count. Each method checks the login on the session,
 * reads CompanyId from the session, and builds a RefParameterCollection of column/operator/value
 * filters from integer switch arguments: platform, shop, a date column chosen by DateType, status
 * combinations, and a free-text search whose target column is chosen by TjType. The filters, the
 * fixed sort "orderid desc" and the paging arguments go to a DD_OrderData query method. When
 * IsDetail is 1, a second query fetches the goods lines for every order on the page in one call
 * and attaches them to their orders. The three methods differ in their status filters and in which
 * data method they call.
 */
using NetLibrary.Data;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Web.Security;
using System.Web.Script.Serialization;
using NetLibrary.Security;
using System.Web.Services;
using Newtonsoft.Json;
using TradeData;
using TradeModel;

namespace TradeManage.DingDan
{
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        /// <summary>
        /// 获取订单列表
        /// </summary>
        /// <param name="PlatType"></param>
        /// <param name="ShopId"></param>
        /// <param name="DateType"></param>
        /// <param name="SDate"></param>
        /// <param name="EDate"></param>
        /// <param name="TjType"></param>
        /// <param name="Name"></param>
        /// <param name="State"></param>
        /// <param name="IsDetail"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(true)]
        public JsonModel<List<DT_Order>> GetListStateOrder(int PlatType, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int TjType, string Name, int State, int IsDetail, int PageIndex, int PageSize)
        {
            // The login check runs before anything reads the session, so CompanyId is read only
            // after it returns.
            Pages.Login(Session);
            DD_OrderData OD = new DD_OrderData();
            // Convert.ToInt32 yields 0 if the session holds no CompanyId. The company filter on
            // the next lines is added unconditionally, so every result is restricted to this
            // value.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection wheres = new RefParameterCollection();
            wheres.Add("a.CompanyId", "=", CompanyId, DbType.Int32);
            // A PlatType of zero or less means no platform filter. ShopId follows the same
            // convention on the next line.
            if (PlatType > 0) { wheres.Add("a.PlatId", "=", PlatType, DbType.Int32); }
            if (ShopId > 0) { wheres.Add("a.ShopId", "=", ShopId, DbType.Int32); }
            // DateType picks which date column SDate and EDate bound: 1 OrderDate, 2 InDate, 3
            // PrintDate, 4 PostDate, 5 OrderOutDate. Any other value applies no date filter.
            // Either bound may be null, leaving that side of the range open.
            if (DateType == 1)
            {
                if (SDate != null) { wheres.Add("a.OrderDate", ">=", SDate, DbType.DateTime); }
                // The end bound is exclusive at the start of the following day, so the whole EDate
                // day is included. With a midnight EDate of day D the condition is OrderDate < D+1
                // 00:00, which still keeps an order placed at 23:59 on D. The same pattern repeats
                // for each date column below.
                if (EDate != null) { wheres.Add("a.OrderDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 2)
            {
                if (SDate != null) { wheres.Add("a.InDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.InDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 3)
            {
                if (SDate != null) { wheres.Add("a.PrintDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.PrintDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 4)
            {
                if (SDate != null) { wheres.Add("a.PostDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.PostDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 5)
            {
                if (SDate != null) { wheres.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.OrderOutDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }


            // State picks a fixed pair of status filters: 1 gives PostState=1 with State=2, 2
            // gives PrintState=1 with State=1, and 3 gives State=1 with MateState=2. Any other
            // value adds no status filter.
            if (State == 1)
            {
                wheres.Add("a.PostState", "=", 1, DbType.Int32);
                wheres.Add("a.State", "=", 2, DbType.Int32);
            }
            else if (State == 2)
            {
                wheres.Add("a.PrintState", "=", 1, DbType.Int32);
                wheres.Add("a.State", "=", 1, DbType.Int32);
            }
            else if (State == 3)
            {
                wheres.Add("a.State", "=", 1, DbType.Int32);
                wheres.Add("a.MateState", "=", 2, DbType.Int32);
            }

            // The free-text search applies only when Name is non-empty. TjType decides the column
            // and whether the match is exact ("=") or "like". TjType 7 and 8 add no condition
            // here; they are handled further down through separate arguments.
            if (Name != "")
            {
                Name = Name.Trim();
                if (TjType == 1)
                {
                    // TjType 1 is an exact match on the platform order code.
                    wheres.Add("a.PlatOrderCode", "=", Name, DbType.String);
                }
                else if (TjType == 2)
                {
                    wheres.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    wheres.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    // The leading "(" in the first column name and the ")" on the last entry
                    // bracket these three conditions, which the later entries join with "or". The
                    // value must therefore equal RevCountry, CountryName or CountryCode, while the
                    // other filters still apply.
                    wheres.Add("(b.RevCountry", "=", Name, DbType.String);
                    wheres.Add("b.CountryName", "=", Name, "or", DbType.String);
                    wheres.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    wheres.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    // This is the same bracketed "or" group as the country search, over address,
                    // province, city and area, each compared with "like".
                    wheres.Add("(b.RevAddr", "like", Name, DbType.String);
                    wheres.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    wheres.Add("b.RevCity", "like", Name, "or", DbType.String);
                    wheres.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    // TjType 9 searches both error text columns in one bracketed "or" group.
                    wheres.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    wheres.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    wheres.Add("b.TrackCode", "like", Name, DbType.String);
                }
            }

            JsonModel<List<DT_Order>> jm = new JsonModel<List<DT_Order>>();
            int total = 0;
            // This fixed sort, descending order id, is passed to the data layer.
            string orderfiled = "orderid desc";
            string GoodsBarCode = "";
            string GoodsId = "";
            // TjType 7 (barcode) and 8 (goods id) are not where-clause entries; each travels as
            // its own string argument. Both strings stay empty for every other TjType.
            if (TjType == 7 && Name != "")
            {
                GoodsBarCode = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                GoodsId = Name;
            }
            // ErrorType is passed as 0 here. The out parameter total receives the overall number
            // of matching rows, which becomes RowCount while DataSource holds only the requested
            // page.
            jm.DataSource = OD.GetListDT_OrderInfo(CompanyId, GoodsBarCode.Trim(), GoodsId.Trim(), 0, wheres, PageIndex, PageSize, orderfiled, out total);
            jm.RowCount = total;
            // Detail loading is opt-in because it costs a second query. Without it, GoodsList is
            // left as the data method returned it.
            if (IsDetail == 1)
            {
                if (jm.DataSource != null)
                {
                    // Ids becomes a comma list of the page's order ids. For example, orders 12, 15
                    // and 20 give "12,15,20,", and Trim(',') drops the trailing comma to
                    // "12,15,20". An empty page leaves Ids empty and skips the goods query.
                    string Ids = "";
                    foreach (DT_Order o in jm.DataSource)
                    {
                        Ids += o.OrderId.ToString() + ",";
                    }
                    if (Ids != "")
                    {
                        // One query covers the whole page instead of one per order; the rows are
                        // then split by OrderId.
                        List<DT_OrderGoods> List_OG = OD.GetOrderGoodsList(Ids.Trim(','));
                        if (List_OG != null)
                        {
                            foreach (DT_Order o in jm.DataSource)
                            {
                                // FindAll returns a list even when nothing matches, so an order
                                // with no goods lines gets an empty GoodsList.
                                List<DT_OrderGoods> LOG = List_OG.FindAll(n => n.OrderId == o.OrderId);
                                if (LOG != null)
                                {
                                    o.GoodsList = LOG;
                                }
                            }
                        }
                    }
                }
            }
            return jm;
        }


        /// <summary>
        /// 获取问题订单
        /// </summary>
        /// <param name="PlatType"></param>
        /// <param name="ShopId"></param>
        /// <param name="DateType"></param>
        /// <param name="SDate"></param>
        /// <param name="EDate"></param>
        /// <param name="TjType"></param>
        /// <param name="Name"></param>
        /// <param name="PrintState">打印状态</param>
        /// <param name="MateState">匹配状态</param>
        /// <param name="OutDays">出货倒计天数</param>
        /// <param name="State">订单状态</param>
        /// <param name="IsError">是否问题订单</param>
        /// <param name="IsDetail">是否取订单明细</param>
        /// <param name="HBOrder">是否合并</param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(true)]
        public JsonModel<List<DT_Order>> GetErrorListOrder(int PlatType, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int TjType, string Name, int PrintState, int MateState, int OutDays, int State, int IsError, int IsDetail, int HBOrder, int PageIndex, int PageSize)
        {
            // Session, company, platform, shop and date handling match GetListStateOrder.
            Pages.Login(Session);
            DD_OrderData OD = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection wheres = new RefParameterCollection();

            wheres.Add("a.CompanyId", "=", CompanyId, DbType.Int32);
            if (PlatType > 0) { wheres.Add("a.PlatId", "=", PlatType, DbType.Int32); }
            if (ShopId > 0) { wheres.Add("a.ShopId", "=", ShopId, DbType.Int32); }
            if (DateType == 1)
            {
                if (SDate != null) { wheres.Add("a.OrderDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.OrderDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 2)
            {
                if (SDate != null) { wheres.Add("a.InDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.InDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 3)
            {
                if (SDate != null) { wheres.Add("a.PrintDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.PrintDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 4)
            {
                if (SDate != null) { wheres.Add("a.PostDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.PostDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 5)
            {
                if (SDate != null) { wheres.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.OrderOutDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            // OutDays keeps only orders whose OrderOutDate is at or before today's midnight plus
            // OutDays, which includes dates already past. For example, OutDays=3 keeps out dates
            // up to midnight three days ahead. This stacks with a DateType 5 range on the same
            // column.
            if (OutDays > 0)
            {
                wheres.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }
            // Every order this method returns has State=1, on top of any IsError filter below.
            wheres.Add("a.State", "=", 1, DbType.Int32);


            // IsError 1 adds no where entry; it sets ErrorType to 1, which goes to the data method
            // as its own argument. The other handled values (2, 3, 5, 6) each add one column
            // condition together with PostState=2. Any other value adds nothing and leaves
            // ErrorType at 0.
            int ErrorType = 0;
            if (IsError == 1)
            {
                //问题订单（原未订单）
                ErrorType = 1;
            }
            else if (IsError == 2)
            {
                wheres.Add("b.IsLeaveWord", "=", 1, DbType.Int32);
                wheres.Add("a.PostState", "=", 2, DbType.Int32);
            }
            else if (IsError == 3)
            {
                //有返回地址
                wheres.Add("b.SendAddr", ">", 0, DbType.Int32);
                wheres.Add("a.PostState", "=", 2, DbType.Int32);
            }
            else if (IsError == 5)
            {
                //爆仓件
                wheres.Add("a.MoneyState", "=", 0, DbType.Int32);
                wheres.Add("a.PostState", "=", 2, DbType.Int32);

            }
            else if (IsError == 6)
            {
                //爆仓件
                wheres.Add("a.MoneyState", "=", 0, DbType.Int32);
                wheres.Add("a.PostState", "=", 2, DbType.Int32);
            }


            // HBOrder=1 limits the list to orders with IsJoin=1; other values do not filter on
            // IsJoin.
            if (HBOrder == 1)
            {
                wheres.Add("a.IsJoin", "=", 1, DbType.Int32);
            }

            //高级搜索
            if (Name != "")
            {
                Name = Name.Trim();
                // The TjType-to-column mapping here is identical to GetListStateOrder's, including
                // the bracketed "or" groups for 4, 6 and 9.
                if (TjType == 1)
                {
                    wheres.Add("a.PlatOrderCode", "=", Name, DbType.String);
                }
                else if (TjType == 2)
                {
                    wheres.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    wheres.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    wheres.Add("(b.RevCountry", "=", Name, DbType.String);
                    wheres.Add("b.CountryName", "=", Name, "or", DbType.String);
                    wheres.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    wheres.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    wheres.Add("(b.RevAddr", "like", Name, DbType.String);
                    wheres.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    wheres.Add("b.RevCity", "like", Name, "or", DbType.String);
                    wheres.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    wheres.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    wheres.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    wheres.Add("b.TrackCode", "like", Name, DbType.String);
                }
            }

            JsonModel<List<DT_Order>> jm = new JsonModel<List<DT_Order>>();
            int total = 0;
            string orderfiled = "orderid desc";
            string GoodsBarCode = "";
            string GoodsId = "";

            // As in GetListStateOrder, barcode and goods id searches bypass the where collection
            // and stay empty unless TjType is 7 or 8.
            if (TjType == 7 && Name != "")
            {
                GoodsBarCode = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                GoodsId = Name;
            }

            // This differs from GetListStateOrder by calling GetListDT_OrderErrorInfo and passing
            // the ErrorType chosen from IsError rather than 0.
            jm.DataSource = OD.GetListDT_OrderErrorInfo(CompanyId,GoodsBarCode.Trim(), GoodsId.Trim(), ErrorType, wheres, PageIndex, PageSize, orderfiled, out total);
            jm.RowCount = total;
            // Goods lines are attached exactly as in GetListStateOrder: one batched query by order
            // id, then split per order.
            if (IsDetail == 1)
            {
                if (jm.DataSource != null)
                {
                    string Ids = "";
                    foreach (DT_Order o in jm.DataSource)
                    {
                        Ids += o.OrderId.ToString() + ",";
                    }
                    if (Ids != "")
                    {
                        List<DT_OrderGoods> List_OG = OD.GetOrderGoodsList(Ids.Trim(','));
                        if (List_OG != null)
                        {
                            foreach (DT_Order o in jm.DataSource)
                            {
                                List<DT_OrderGoods> LOG = List_OG.FindAll(n => n.OrderId == o.OrderId);
                                if (LOG != null)
                                {
                                    o.GoodsList = LOG;
                                }
                            }
                        }
                    }
                }
            }
            // The result carries the page in DataSource and the overall count in RowCount.
            return jm;
        }

        /// <summary>
        /// 获取问题订单，添加部门搜索
        /// </summary>
        /// <param name="DeptId"></param>
        /// <param name="PlatType"></param>
        /// <param name="ShopId"></param>
        /// <param name="DateType"></param>
        /// <param name="SDate"></param>
        /// <param name="EDate"></param>
        /// <param name="TjType"></param>
        /// <param name="Name"></param>
        /// <param name="PrintState">打印状态</param>
        /// <param name="MateState">匹配状态</param>
        /// <param name="OutDays">出货倒计天数</param>
        /// <param name="State">订单状态</param>
        /// <param name="IsError">是否问题订单</param>
        /// <param name="IsDetail">是否取订单明细</param>
        /// <param name="HBOrder">是否合并</param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetErrorListOrderForTM(int DeptId , int PlatType, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int TjType, string Name, int PrintState, int MateState, int OutDays, int State, int IsError, int IsDetail, int HBOrder, int PageIndex, int PageSize)
        {
            // This method follows GetErrorListOrder but adds a DeptId filter and a separate flag
            // for IsError 6.
            Pages.Login(Session);
            DD_OrderData OD = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection wheres = new RefParameterCollection();

            // The DeptId condition is on alias "c", which the other two methods never filter. A
            // DeptId of 0 or less applies no DeptId filter.
            if (DeptId > 0) { wheres.Add("c.DeptId", "=", DeptId, DbType.Int32); }

            wheres.Add("a.CompanyId", "=", CompanyId, DbType.Int32);
            if (PlatType > 0) { wheres.Add("a.PlatId", "=", PlatType, DbType.Int32); }
            if (ShopId > 0) { wheres.Add("a.ShopId", "=", ShopId, DbType.Int32); }
            if (DateType == 1)
            {
                if (SDate != null) { wheres.Add("a.OrderDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.OrderDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 2)
            {
                if (SDate != null) { wheres.Add("a.InDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.InDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 3)
            {
                if (SDate != null) { wheres.Add("a.PrintDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.PrintDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 4)
            {
                if (SDate != null) { wheres.Add("a.PostDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.PostDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            else if (DateType == 5)
            {
                if (SDate != null) { wheres.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime); }
                if (EDate != null) { wheres.Add("a.OrderOutDate", "<", ((DateTime)EDate).AddDays(1), DbType.DateTime); }
            }
            // This is the same OutDays cutoff as GetErrorListOrder, counted from today's midnight.
            if (OutDays > 0)
            {
                wheres.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }
            // State=1 is always required here, as in GetErrorListOrder.
            wheres.Add("a.State", "=", 1, DbType.Int32);

            int ErrorType = 0;
            // isErrorForTM becomes 1 only when IsError is 6. For that value this method adds no
            // where entries, unlike GetErrorListOrder; the flag is passed as its own argument
            // instead.
            int isErrorForTM = 0; //是否包含异常件
            if (IsError == 1)
            {
                //问题订单（原未订单）
                ErrorType = 1;
            }
            else if (IsError == 2)
            {
                wheres.Add("b.IsLeaveWord", "=", 1, DbType.Int32);
                wheres.Add("a.PostState", "=", 2, DbType.Int32);
            }
            else if (IsError == 3)
            {
                //有返回地址
                wheres.Add("b.SendAddr", ">", 0, DbType.Int32);
                wheres.Add("a.PostState", "=", 2, DbType.Int32);
            }
            else if (IsError == 5)
            {
                //爆仓件
                wheres.Add("a.MoneyState", "=", 0, DbType.Int32);
                wheres.Add("a.PostState", "=", 2, DbType.Int32);

            }
            else if (IsError == 6)
            {
                //异常件
                isErrorForTM = 1;
            }

            // HBOrder=1 again limits results to orders with IsJoin=1.
            if (HBOrder == 1)
            {
                wheres.Add("a.IsJoin", "=", 1, DbType.Int32);
            }

            //高级搜索
            if (Name != "")
            {
                // From here the search handling is the same TjType mapping used by the other two
                // methods.
                Name = Name.Trim();
                if (TjType == 1)
                {
                    wheres.Add("a.PlatOrderCode", "=", Name, DbType.String);
                }
                else if (TjType == 2)
                {
                    wheres.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    wheres.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    wheres.Add("(b.RevCountry", "=", Name, DbType.String);
                    wheres.Add("b.CountryName", "=", Name, "or", DbType.String);
                    wheres.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    wheres.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    wheres.Add("(b.RevAddr", "like", Name, DbType.String);
                    wheres.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    wheres.Add("b.RevCity", "like", Name, "or", DbType.String);
                    wheres.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    wheres.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    wheres.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    wheres.Add("b.TrackCode", "like", Name, DbType.String);
                }
            }

            JsonModel<List<DT_Order>> jm = new JsonModel<List<DT_Order>>();
            int total = 0;
            string orderfiled = "orderid desc";
            string GoodsBarCode = "";
            string GoodsId = "";

            // Barcode and goods id searches are routed as separate arguments, as in the other
            // methods.
            if (TjType == 7 && Name != "")
            {
                GoodsBarCode = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                GoodsId = Name;
            }

            // The ForTM data method receives isErrorForTM right after CompanyId, ahead of the
            // barcode and goods id, along with the ErrorType chosen above.
            jm.DataSource = OD.GetListDT_OrderErrorInfoForTM(CompanyId, isErrorForTM, GoodsBarCode.Trim(), GoodsId.Trim(), ErrorType, wheres, PageIndex, PageSize, orderfiled, out total);
            jm.RowCount = total;
            // When IsDetail is 1, goods lines are loaded in one batched query over the page's
            // order ids and distributed by OrderId.
            if (IsDetail == 1)
            {
                if (jm.DataSource != null)
                {
                    string Ids = "";
                    foreach (DT_Order o in jm.DataSource)
                    {
                        Ids += o.OrderId.ToString() + ",";
                    }
                    if (Ids != "")
                    {
                        List<DT_OrderGoods> List_OG = OD.GetOrderGoodsList(Ids.Trim(','));
                        if (List_OG != null)
                        {
                            foreach (DT_Order o in jm.DataSource)
                            {
                                List<DT_OrderGoods> LOG = List_OG.FindAll(n => n.OrderId == o.OrderId);
                                if (LOG != null)
                                {
                                    o.GoodsList = LOG;
                                }
                            }
                        }
                    }
                }
            }
            // If the data method returned no list, DataSource stays null and the detail step was
            // skipped; RowCount still holds total.
            return jm;
        }
    }
}
