/*
 * Web service that answers order-list queries for the company stored in the caller's session. Each
 * query method calls Pages.Login with the session, reads CompanyId from it, and turns its many
 * integer flags and search text into a RefParameterCollection of conditions. The first condition
 * always restricts rows to that company. GetListOrder and GetListOrderForTM pass the conditions to
 * DD_OrderData for one page of DT_Order rows plus a total count, then can attach goods and, in the
 * second method, tracking text. GetListOrderExcel runs the same filtering unpaged and fills a
 * PostInfo column with delivery-method names.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Web.Script.Services;
using System.Xml.Serialization;
using NetLibrary.Data;
using NetLibrary.WinForm;
using TradeModel;
using TradeData;
using TradeModel.Cached;
using System.Drawing.Imaging;
using System.Web.SessionState;
using Newtonsoft.Json;

namespace TradeManage.DingDan
{
    /// <summary>
    /// DD_OrderService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
     [System.Web.Script.Services.ScriptService]
    public partial class DD_OrderService : System.Web.Services.WebService
    {

        /// <summary>
        /// Unlike the order methods below, this reads no session and makes no Pages.Login call.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="PlatType">平台类型</param>
        /// <param name="ShopId">店铺Id</param>
        /// <param name="DateType">时间类型（1-下单时间，2-入单时间，3-打单时间，4-发件时间）</param>
        /// <param name="SDate">开始时间</param>
        /// <param name="EDate">结束时间</param>
        /// <param name="TjType">搜索类型(1-订单号，2-收件姓名，3-收件电话/手机，4-国家，5-邮编，6-地址，7-商品编码，8-商品名称)</param>
        /// <param name="Name">搜索文本</param>
        /// <param name="PrintState">打印状态（0未打印 1已打印）</param>
        /// <param name="MateState">备货状态（0未备货 1已备货）</param>
        /// <param name="MoneyState">付款状态（0未付款 1已付款）</param>
        /// <param name="OutDays">超期标识(0全部 1未超期订单 2预计当天将超期订单 3已超期订单[含今天] 4已超期订单]</param>
        /// <param name="State">订单状态(0-未备货订单，1-已备货待打印订单，2-已打印待发件，3-已发件，6-缺货，9-已取消)</param>
        /// <param name="IsSku">添加SKU数据表标识（1是，0否）</param>
        /// <param name="IsError">是否异常订单(0；1是)</param>
        /// <param name="IsDetail">是否添加商品信息（0-否，1-是）</param>
        /// <param name="HBOrder">是否合并订单(0-否，1-是)</param>
        /// <param name="PageIndex">分页页面</param>
        /// <param name="PageSize">每页显示条数</param>
        /// <returns></returns>
        [WebMethod(EnableSession=true)]
        public JsonModel<List<DT_Order>> GetListOrder(int PlatType,int ShopId,int DateType,DateTime? SDate,DateTime? EDate,int TjType,string Name,int PrintState,int MateState,int MoneyState,int OutDays
            ,int State,int IsSku,int IsError,int IsDetail,int HBOrder,int PageIndex,int PageSize)
        {
            // Pages.Login runs before the session is read, so the CompanyId read next comes after
            // that call. Every method in this class keeps this order.
            Pages.Login(Session);
            DD_OrderData dd_orderData = new DD_OrderData();
            // Convert.ToInt32 on a missing (null) session value yields 0, so without a CompanyId
            // the company filter becomes CompanyId = 0.
            int compid = Convert.ToInt32(Session["CompanyId"]);
            // Conditions are collected in the order they are added and handed to
            // GetListDT_OrderInfo as the filter. Entries that carry an "or" argument join to the
            // entry before them.
            RefParameterCollection list = new RefParameterCollection();
            list.Add("a.CompanyId", "=", compid, DbType.Int32);
            // A PlatType or ShopId of zero or less adds no platform or shop condition.
            if (PlatType > 0)
            {
                list.Add("a.PlatId", "=", PlatType, DbType.Int32);
            }
            if (ShopId > 0)
            {
                list.Add("a.ShopId", "=", ShopId, DbType.Int32);
            }
            // DateType selects which date column SDate and EDate bound: 1 OrderDate, 2 InDate, 3
            // PrintDate, 4 PostDate, 5 OrderOutDate. Any other value adds no date condition.
            // Either bound may be null to leave that side open.
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    list.Add("a.OrderDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    // The end bound is "less than the day after EDate", so a midnight EDate still
                    // matches every time on that day, up to 23:59:59. A start bound of that same
                    // midnight gives a one-day window.
                    list.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    list.Add("a.InDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.InDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    list.Add("a.PrintDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.PrintDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                {
                    list.Add("a.PostDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 5)
            {
                // DateType 5 bounds OrderOutDate, the same column that OutDays limits below, so
                // both conditions can apply at once.
                if (SDate != null)
                {
                    list.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            if (OutDays > 0)
            {
                // OutDays keeps orders whose OrderOutDate is on or before midnight OutDays days
                // from today. With OutDays 1, only orders due by the start of tomorrow remain.
                // Zero or less adds nothing.
                list.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }
            // For MateState, MoneyState and PrintState, any negative value means no filter, while
            // 0 is a real value to match.
            if (MateState > -1)
            {
                list.Add("a.MateState", "=", MateState, DbType.Int32);
            }
            if (MoneyState > -1)
            {
                list.Add("a.MoneyState", "=", MoneyState, DbType.Int32);
            }
            if (PrintState > -1)
            {
                list.Add("a.PrintState", "=", PrintState, DbType.Int32);
            }
            // State 3 and 4 are mapped to a.State values 2 and 3 and add no PostState condition.
            // Other non-negative values filter a.PostState and also require a.State > 0. A
            // negative State only requires a.State > 0. So every branch excludes rows with a.State
            // of 0 or less.
            if (State == 3)
            {
                list.Add("a.State", "=", 2, DbType.Int32);
            }
            else if (State == 4)
            {
                list.Add("a.State", "=", 3, DbType.Int32);
            }
            else if (State > -1)
            {
                list.Add("a.State", ">", 0, DbType.Int32);
                list.Add("a.PostState", "=", State, DbType.Int32);
            }
            else
            {
                list.Add("a.State", ">", 0, DbType.Int32);
            }
            // Only HBOrder 1 adds a filter (IsJoin = 1); any other value leaves joined and
            // unjoined orders together.
            if (HBOrder == 1)
            {
                list.Add("a.IsJoin", "=", 1, DbType.Int32);
            }
            if (IsError == 1)
            {
                // The "(" at the start of the first field and the ")" on the second entry bracket
                // these two tests. The "or" between them keeps the group intact when other
                // conditions are joined around it. Both branches of the group test columns of
                // alias b.
                list.Add("(b.SendAddr", ">", 0, DbType.Int32);
                list.Add("b.IsLeaveWord", "=", 1, "or", ")", DbType.Int32);
            }
            // Name must not be null: this test only rules out the empty string, and Trim would
            // throw on null. A whitespace-only Name passes this test and is trimmed to empty.
            if (Name != "")
            {
                Name = Name.Trim();
                // Searching "123" matches PlatOrderCode "123", OrderCode "123" or PlatOrderCode
                // "C123", all inside one bracketed or-group. OrderCode is written without a table
                // alias.
                if (TjType == 1)
                {
                    list.Add("(a.PlatOrderCode", "=", Name, DbType.String);
                    list.Add("OrderCode", "=", Name, "or", DbType.String);
                    list.Add("a.PlatOrderCode", "=", "C" + Name, "or", ")", DbType.String);
                }
                else if (TjType == 2)
                {
                    // These use the "like" operator with Name as given; any wildcards come from
                    // the caller's text or the data layer.
                    list.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    list.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    // A country search matches any of the three country columns exactly, grouped
                    // with "or" as above.
                    list.Add("(b.RevCountry", "=", Name, DbType.String);
                    list.Add("b.CountryName", "=", Name, "or", DbType.String);
                    list.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    list.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    list.Add("(b.RevAddr", "like", Name, DbType.String);
                    list.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    list.Add("b.RevCity", "like", Name, "or", DbType.String);
                    list.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    // TjType 9 searches both error-text columns in one bracketed group. TjType 7
                    // and 8 add no condition here and are handled through separate arguments
                    // below.
                    list.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    list.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    list.Add("b.TrackCode", "like", Name, DbType.String);
                }
            }
            JsonModel<List<DT_Order>> jsonmodel = new JsonModel<List<DT_Order>>();
            int rowcount = 0;
            // Rows are sorted by orderid descending, so higher ids come first.
            string orderby = "orderid desc";
            string gcode = "";
            string gname = "";
            // Product-code (7) and product-name (8) searches are not list conditions; they go to
            // the data layer as gcode and gname. Both stay empty for other TjType values or an
            // empty Name.
            if (TjType == 7 && Name != "")
            {
                gcode = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                gname = Name;
            }
            // The data layer fills rowcount with the total match count, used by the caller for
            // paging. DataSource holds only the rows for PageIndex and PageSize.
            jsonmodel.DataSource = dd_orderData.GetListDT_OrderInfo(compid, gcode.Trim(), gname.Trim(), IsSku, list, PageIndex, PageSize, orderby, out rowcount);
            jsonmodel.RowCount = rowcount;
            //获取商品信息
            if (IsDetail == 1 && jsonmodel.DataSource != null)
            {
                // Page ids become one comma list: orders 5 and 7 give "5,7,", and Trim(',') turns
                // that into "5,7" for one goods query covering the whole page.
                string orderids = "";
                foreach (DT_Order info in jsonmodel.DataSource)
                {
                    orderids += info.OrderId.ToString() + ",";
                }
                if (orderids!="")
                {
                    // Goods for every order on the page come from this single call and are then
                    // split per order in memory.
                    List<DT_OrderGoods> glist = dd_orderData.GetOrderGoodsList(orderids.Trim(','));
                    if (glist!=null)
                    {
                        foreach (DT_Order info in jsonmodel.DataSource)
                        {
                            // List.FindAll returns an empty list, not null, when nothing matches,
                            // so an order without goods gets an empty GoodsList.
                            List<DT_OrderGoods> goodsInfo = glist.FindAll(n => n.OrderId == info.OrderId);
                            if (goodsInfo!=null)
                            {
                                info.GoodsList = goodsInfo;
                            }
                        }
                    }
                }
            }
           
            return jsonmodel;
        }

        /// <summary>
        /// 获取订单信息（特殊）
        /// </summary>
        /// <param name="DeptId">部门Id(0-表示所有)</param>
        /// <param name="PlatType">平台类型</param>
        /// <param name="ShopId">店铺Id</param>
        /// <param name="DateType">时间类型（1-下单时间，2-入单时间，3-打单时间，4-发件时间）</param>
        /// <param name="SDate">开始时间</param>
        /// <param name="EDate">结束时间</param>
        /// <param name="TjType">搜索类型(1-订单号，2-收件姓名，3-收件电话/手机，4-国家，5-邮编，6-地址，7-商品编码，8-商品名称)</param>
        /// <param name="Name">搜索文本</param>
        /// <param name="PrintState">打印状态（0未打印 1已打印）</param>
        /// <param name="MateState">备货状态（0未备货 1已备货）</param>
        /// <param name="MoneyState">付款状态（0未付款 1已付款）</param>
        /// <param name="OutDays">超期标识(0全部 1未超期订单 2预计当天将超期订单 3已超期订单[含今天] 4已超期订单]</param>
        /// <param name="State">订单状态(0-未备货订单，1-已备货待打印订单，2-已打印待发件，3-已发件，6-缺货，9-已取消)</param>
        /// <param name="IsSku">添加SKU数据表标识（1是，0否）</param>
        /// <param name="IsError">是否异常订单(0；1是)</param>
        /// <param name="IsDetail">是否添加商品信息（0-否，1-是）</param>
        /// <param name="HBOrder">是否合并订单(0-否，1-是)</param>
        /// <param name="IsSD">是否E邮宝订单(0-否，1-是)</param>
        /// <param name="SaleState">销售状态(0-自营小商品，1-精品，2-常规产品)</param>
        /// <param name="WLId">物流方式Id（0-所有）</param>
        /// <param name="PageIndex">分页页面</param>
        /// <param name="PageSize">每页显示条数</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetListOrderForTM(int DeptId, int PlatType, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int TjType, string Name, int PrintState, int MateState, int MoneyState, int OutDays
            , int State, int IsSku, int IsError, int IsDetail, int HBOrder,int IsSD,int SaleState,int WLId, int PageIndex, int PageSize)
        {
            // Same session check and company scope as GetListOrder, with extra department,
            // sale-state, logistics and IsSD filters. It calls GetListDT_OrderInfoForTM instead.
            Pages.Login(Session);
            DD_OrderData dd_orderData = new DD_OrderData();
            int compid = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection list = new RefParameterCollection();
            list.Add("a.CompanyId", "=", compid, DbType.Int32);
            // This condition is always added: isnull maps a null IsSDan to 0, so IsSD 0 also
            // matches rows where the column is null. IsSD must be a value that actually exists for
            // rows to return.
            list.Add("isnull(a.IsSDan,0)", "=", IsSD, DbType.Int32);
            // SaleState 0 or below adds no filter, so 0 cannot be used to select only that sale
            // state.
            if (SaleState>0)
            {
                list.Add("a.SaleState", "=", SaleState, DbType.Int32);
            }
            // WLId filters alias b and DeptId filters alias c. Zero or less skips each, so 0 means
            // all logistics methods or all departments.
            if (WLId > 0)
            {
                list.Add("b.LogisticsId", "=", WLId, DbType.Int32);
            }
            if (DeptId>0)
            {
                list.Add("c.DeptId", "=", DeptId, DbType.Int32);
            }
            if (PlatType > 0)
            {
                list.Add("a.PlatId", "=", PlatType, DbType.Int32);
            }
            if (ShopId > 0)
            {
                list.Add("a.ShopId", "=", ShopId, DbType.Int32);
            }
            // Date, OutDays, state and search handling from here on matches GetListOrder condition
            // for condition.
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    list.Add("a.OrderDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    list.Add("a.InDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.InDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    list.Add("a.PrintDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.PrintDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                {
                    list.Add("a.PostDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 5)
            {
                if (SDate != null)
                {
                    list.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            if (OutDays > 0)
            {
                list.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }
            if (MateState > -1)
            {
                list.Add("a.MateState", "=", MateState, DbType.Int32);
            }
            if (MoneyState > -1)
            {
                list.Add("a.MoneyState", "=", MoneyState, DbType.Int32);
            }
            if (PrintState > -1)
            {
                list.Add("a.PrintState", "=", PrintState, DbType.Int32);
            }
            // Same State mapping as GetListOrder: 3 gives a.State 2, 4 gives a.State 3, other
            // non-negative values filter PostState.
            if (State == 3)
            {
                list.Add("a.State", "=", 2, DbType.Int32);
            }
            else if (State == 4)
            {
                list.Add("a.State", "=", 3, DbType.Int32);
            }
            else if (State > -1)
            {
                list.Add("a.State", ">", 0, DbType.Int32);
                list.Add("a.PostState", "=", State, DbType.Int32);
            }
            else
            {
                list.Add("a.State", ">", 0, DbType.Int32);
            }
            if (HBOrder == 1)
            {
                list.Add("a.IsJoin", "=", 1, DbType.Int32);
            }
            if (IsError == 1)
            {
                list.Add("(b.SendAddr", ">", 0, DbType.Int32);
                list.Add("b.IsLeaveWord", "=", 1, "or", ")", DbType.Int32);
            }
            if (Name != "")
            {
                Name = Name.Trim();
                if (TjType == 1)
                {
                    list.Add("(a.PlatOrderCode", "=", Name, DbType.String);
                    list.Add("OrderCode", "=", Name, "or", DbType.String);
                    list.Add("a.PlatOrderCode", "=", "C" + Name, "or", ")", DbType.String);
                }
                else if (TjType == 2)
                {
                    list.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    list.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    list.Add("(b.RevCountry", "=", Name, DbType.String);
                    list.Add("b.CountryName", "=", Name, "or", DbType.String);
                    list.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    list.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    list.Add("(b.RevAddr", "like", Name, DbType.String);
                    list.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    list.Add("b.RevCity", "like", Name, "or", DbType.String);
                    list.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    list.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    list.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    list.Add("b.TrackCode", "like", Name, DbType.String);
                }
            }
            JsonModel<List<DT_Order>> jsonmodel = new JsonModel<List<DT_Order>>();
            int rowcount = 0;
            string orderby = "orderid desc";
            string gcode = "";
            string gname = "";
            if (TjType == 7 && Name != "")
            {
                gcode = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                gname = Name;
            }
            // Paged like GetListOrder; rowcount receives the total match count.
            jsonmodel.DataSource = dd_orderData.GetListDT_OrderInfoForTM(compid, gcode.Trim(), gname.Trim(), IsSku, list, PageIndex, PageSize, orderby, out rowcount);
            jsonmodel.RowCount = rowcount;
            //获取商品信息
            if (IsDetail == 1 && jsonmodel.DataSource != null)
            {
                // Builds the same comma id list as GetListOrder. It is reused for both the goods
                // query and the tracking query below.
                string orderids = "";
                foreach (DT_Order info in jsonmodel.DataSource)
                {
                    orderids += info.OrderId.ToString() + ",";
                }
                if (orderids != "")
                {
                    //获取订单商品
                    List<DT_OrderGoods> glist = dd_orderData.GetOrderGoodsList(orderids.Trim(','));
                    if (glist != null)
                    {
                        foreach (DT_Order info in jsonmodel.DataSource)
                        {
                            List<DT_OrderGoods> goodsInfo = glist.FindAll(n => n.OrderId == info.OrderId);
                            if (goodsInfo != null)
                            {
                                info.GoodsList = goodsInfo;
                            }
                        }
                    }
                    //获取跟踪号
                    List<DT_TrackCodeApply> tlist = dd_orderData.GetTrackCodeApplyList(orderids.Trim(','));
                    // One query loads all tracking-code applications for the page, and each
                    // order's entries are joined into a single TrackInfo string.
                    if (tlist!=null)
                    {
                        foreach (DT_Order info in jsonmodel.DataSource)
                        {
                            List<DT_TrackCodeApply> trackInfo = tlist.FindAll(n => n.OrderId == info.OrderId);
                            if (trackInfo!=null)
                            {
                                // An order with entries "A" weighing 120 and "B" without a weight
                                // gets "A重量120g;B;". An order with no entries gets an empty
                                // string.
                                string trackcode = "";
                                foreach (DT_TrackCodeApply m in trackInfo)
                                {
                                    if (m.Weight!=null)
                                    {
                                        trackcode+=m.TrackCode+"重量"+m.Weight.ToString()+"g;";
                                    }
                                    else
                                    {
                                        trackcode+=m.TrackCode+";";
                                    }
                                }
                                // TrackInfo is set inside the per-order loop, so every order on
                                // the page gets a value once tlist is non-null.
                                info.TrackInfo = trackcode;
                            }
                        }
                    }
                }
            }
            return jsonmodel;
        }
        /// <summary>
        /// 获取订单信息Excel导出
        /// </summary>
        /// <param name="PlatType">平台类型</param>
        /// <param name="ShopId">店铺Id</param>
        /// <param name="DateType">时间类型（1-下单时间，2-入单时间，3-打单时间，4-发件时间）</param>
        /// <param name="SDate">开始时间</param>
        /// <param name="EDate">结束时间</param>
        /// <param name="TjType">搜索类型(1-订单号，2-收件姓名，3-收件电话/手机，4-国家，5-邮编，6-地址，7-商品编码，8-商品名称)</param>
        /// <param name="Name">搜索文本</param>
        /// <param name="PrintState">打印状态（0未打印 1已打印）</param>
        /// <param name="MateState">备货状态（0未备货 1已备货）</param>
        /// <param name="MoneyState">付款状态（0未付款 1已付款）</param>
        /// <param name="OutDays">超期标识(0全部 1未超期订单 2预计当天将超期订单 3已超期订单[含今天] 4已超期订单]</param>
        /// <param name="State">订单状态(0-未备货订单，1-已备货待打印订单，2-已打印待发件，3-已发件，6-缺货，9-已取消)</param>
        /// <param name="IsSku">添加SKU数据表标识（1是，0否）</param>
        /// <param name="IsError">是否异常订单(0；1是)</param>
        /// <param name="IsDetail">是否添加商品信息（0-否，1-是）</param>
        /// <param name="HBOrder">是否合并订单(0-否，1-是)</param>
        public DataTable GetListOrderExcel(int PlatType, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int TjType, string Name, int PrintState, int MateState, int MoneyState, int OutDays
            , int State, int IsSku, int IsError, int IsDetail, int HBOrder)
        {
            // Has no WebMethod attribute, so ASMX does not publish it as an operation. It applies
            // the GetListOrder filters but returns every matching row as a DataTable, with no
            // paging or count.
            Pages.Login(Session);
            DD_OrderData dd_orderData = new DD_OrderData();
            int compid = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection list = new RefParameterCollection();
            list.Add("a.CompanyId", "=", compid, DbType.Int32);
            if (PlatType > 0)
            {
                list.Add("a.PlatId", "=", PlatType, DbType.Int32);
            }
            if (ShopId > 0)
            {
                list.Add("a.ShopId", "=", ShopId, DbType.Int32);
            }
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    list.Add("a.OrderDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    list.Add("a.InDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.InDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    list.Add("a.PrintDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.PrintDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 4)
            {
                if (SDate != null)
                {
                    list.Add("a.PostDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 5)
            {
                if (SDate != null)
                {
                    list.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime);
                }
                if (EDate != null)
                {
                    list.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            if (OutDays > 0)
            {
                list.Add("a.OrderOutDate", "<=", DateTime.Today.AddDays(OutDays), DbType.DateTime);
            }
            if (MateState > -1)
            {
                list.Add("a.MateState", "=", MateState, DbType.Int32);
            }
            if (MoneyState > -1)
            {
                list.Add("a.MoneyState", "=", MoneyState, DbType.Int32);
            }
            if (PrintState > -1)
            {
                list.Add("a.PrintState", "=", PrintState, DbType.Int32);
            }
            if (State == 3)
            {
                list.Add("a.State", "=", 2, DbType.Int32);
            }
            else if (State == 4)
            {
                list.Add("a.State", "=", 3, DbType.Int32);
            }
            else if (State > -1)
            {
                list.Add("a.State", ">", 0, DbType.Int32);
                list.Add("a.PostState", "=", State, DbType.Int32);
            }
            else
            {
                list.Add("a.State", ">", 0, DbType.Int32);
            }
            if (HBOrder == 1)
            {
                list.Add("a.IsJoin", "=", 1, DbType.Int32);
            }
            // Same bracketed or-group as in the other methods: SendAddr > 0 or IsLeaveWord = 1.
            if (IsError == 1)
            {
                list.Add("(b.SendAddr", ">", 0, DbType.Int32);
                list.Add("b.IsLeaveWord", "=", 1, "or",")", DbType.Int32);
            }
            if (Name != "")
            {
                Name = Name.Trim();
                // Unlike the paged methods, an order-number search here checks only PlatOrderCode
                // and its "C"-prefixed form, not OrderCode.
                if (TjType == 1)
                {
                    list.Add("(a.PlatOrderCode", "=", Name, DbType.String);
                    list.Add("a.PlatOrderCode", "=", "C" + Name, "or", ")", DbType.String);
                }
                else if (TjType == 2)
                {
                    list.Add("b.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    list.Add("b.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    list.Add("(b.RevCountry", "=", Name, DbType.String);
                    list.Add("b.CountryName", "=", Name, "or", DbType.String);
                    list.Add("b.CountryCode", "=", Name, "or", ")", DbType.String);
                }
                else if (TjType == 5)
                {
                    list.Add("b.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    list.Add("(b.RevAddr", "like", Name, DbType.String);
                    list.Add("b.RevProvince", "like", Name, "or", DbType.String);
                    list.Add("b.RevCity", "like", Name, "or", DbType.String);
                    list.Add("b.RevArea", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 9)
                {
                    list.Add("(b.ErrorInfo", "like", Name, DbType.String);
                    list.Add("b.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    list.Add("b.TrackCode", "like", Name, DbType.String);
                }
            }
            JsonModel<List<DT_Order>> jsonmodel = new JsonModel<List<DT_Order>>();
            string orderby = "orderid desc";
            string gcode = "";
            string gname = "";
            // As in the paged methods, product code and product name reach the data layer as
            // separate arguments, not list conditions.
            if (TjType == 7 && Name != "")
            {
                gcode = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                gname = Name;
            }
            // The returned table must have Post and PostInfo columns for the loop below. A null
            // table skips the lookup and is returned as null.
            DataTable tb = dd_orderData.GetExcelDT_OrderInfo(compid, gcode.Trim(), gname.Trim(), IsSku, list, orderby);
            //获取物流
            if (tb != null)
            {
                //物流配送方式
                BaseService dictbll = new BaseService();
                // The company's delivery-method list is loaded once and then searched for each
                // row, instead of being queried again per row.
                List<JC_ExpressDetail> postlist = dictbll.GetExpressPostList(compid, 0);
                JC_ExpressDetail postInfo;
                for (int i = 0; i < tb.Rows.Count; i++)
                {
                    // PostInfo is set to empty when Post is zero or less, when the list is null,
                    // or when no entry has a matching Id. Otherwise it gets the matched entry's
                    // Name.
                    if (tb.Rows[i]["Post"] != null && Convert.ToInt32(tb.Rows[i]["Post"]) > 0 && postlist != null)
                    {
                        // Post 12 looks for the entry with Id 12. Find returns the first match or
                        // null.
                        postInfo = postlist.Find(n => n.Id == Convert.ToInt32(tb.Rows[i]["Post"]));
                        if (postInfo != null)
                        {
                            tb.Rows[i]["PostInfo"] = postInfo.Name;
                        }
                        else
                        {
                            tb.Rows[i]["PostInfo"] = "";
                        }
                    }
                    else
                    {
                        tb.Rows[i]["PostInfo"] = "";
                    }
                }
            }
            // Rows come back in orderid-descending order, with PostInfo filled on each row.
            return tb;
        }
    }
}
