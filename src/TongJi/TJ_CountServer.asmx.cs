/*
 * Serves order statistics to script callers as an ASMX web service: chart series of order counts
 * or amounts per shop by day, month or quarter, a sales, cost and profit chart for one shop,
 * per-order profit sheets with Excel export, the freight-discount and labor-fee settings, and
 * configurable reports. Most operations call Pages.Login with the session and take CompanyId from
 * Session["CompanyId"]; the only state they share is that session. Data comes from TradeData
 * services such as DD_OrderData and BaseService, and the methods align the returned rows onto
 * category slots in decimal arrays or string DataTables. The report operations splice their
 * filters into SQL text, run it through BaseService.GetReportData, and hand the table to GetReport
 * for HTML rows or GetExcelReport for an Excel export, both shaped by the stored column
 * definitions of a report id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using TradeModel;
using TradeData;
using NetLibrary;
using NetLibrary.Data;
namespace TradeManage.TongJi
{
    /// <summary>
    /// TJ_CountServer 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
     [System.Web.Script.Services.ScriptService]
    public class TJ_CountServer : System.Web.Services.WebService
    {

        /// <summary>
        /// Returns a fixed string; it is the one operation here that neither calls Pages.Login nor
        /// reads the session.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        #region 订单统计
        /// <summary>
        /// 近期订单数量统计
        /// </summary>
        [WebMethod(EnableSession = true)]
        public DT_OrderNum GetDefaultOrderCount(List<TradeModel.DT_OrderCountContent> listshop)
        {
            // Builds the dashboard chart of order counts for the shops in listshop over the last
            // eleven days: categories holds one label per day, and Data holds a JSON array with
            // one { name, data } series per shop, where data[i] is that shop's count on day i.
            // Platform type 1 is passed fixed to the data query. Pages.Login runs first with the
            // session, then CompanyId is read from it; Convert.ToInt32 turns a missing session
            // entry into 0.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            TradeData.DD_OrderData OrderData = new TradeData.DD_OrderData();
            // Shop ids are joined with a trailing comma, e.g. shops 3 and 7 give "3,7,", which
            // Trim(',') turns into "3,7" for the query; a null or empty listshop leaves an empty
            // string.
            string shopids = "";
            if (listshop != null)
            {
                foreach (TradeModel.DT_OrderCountContent shop in listshop)
                {
                    shopids = shopids + shop.Id.ToString() + ",";
                }
            }
            string[] result = null;
            DT_OrderNum order = new DT_OrderNum();
            List<DT_OrderCountData> listdata = new List<DT_OrderCountData>();
            // The window runs from ten days before today through today; span.Days is 10, so
            // dayRange is 11 and both end days get a slot.
            DateTime SDate = DateTime.Today.AddDays(-10);
            DateTime EDate = DateTime.Today;
            TimeSpan span = EDate - SDate;
            int dayRange = span.Days + 1;
            List<DT_CountListFromDay> DayList = new List<DT_CountListFromDay>();
            // The end passed is the midnight that starts tomorrow, so all of today lies before it,
            // the same day-after bound the SQL reports further down pair with a strict less-than.
            DayList = OrderData.GetDefaultCountListFromDay(1, shopids.Trim(','), SDate, EDate.AddDays(1), CompanyId);
            // The categories array has exactly dayRange entries, one per day slot, and every
            // series array below is built with the same length so index i means the same day
            // everywhere.
            result = new string[dayRange];
            if (dayRange > 0)
            {
                for (int i = 0; i < dayRange; i++)
                {
                    // Labels use a month-day display format with Chinese month and day suffixes;
                    // they are display text only, while the row matching below uses the separate
                    // yyyy-MM-dd form of the same day.
                    result[i] = SDate.AddDays(i).ToString("MM月dd日");
                }
            }
            // With a null or empty listshop no series is built, so Data becomes the JSON of an
            // empty list while categories still holds the eleven day labels.
            if (listshop != null && listshop.Count > 0)
            {
                for (int n = 0; n < listshop.Count; n++)
                {
                    decimal[] result1 = new decimal[dayRange];
                    if (dayRange > 0)
                    {
                        for (int i = 0; i < dayRange; i++)
                        {
                            if (DayList != null)
                            {
                                // Each cell scans the whole DayList for a row whose PlatId equals
                                // this shop's Id and whose OrderDate text equals the day in
                                // yyyy-MM-dd; the first match wins. For example shop Id 5 at i = 2
                                // looks for PlatId 5 and the date two days after SDate. OrderDate
                                // must be text in exactly that format for any match, and the work
                                // grows with shops × days × rows.
                                DT_CountListFromDay model = DayList.Find(delegate(DT_CountListFromDay model1)
                                {
                                    if (model1.PlatId.HasValue && model1.PlatId.Value == listshop[n].Id && (model1.OrderDate == SDate.AddDays(i).ToString("yyyy-MM-dd")))
                                    {
                                        return true;
                                    }
                                    return false;
                                }
                                );
                                if (model != null)
                                {
                                    // A matched row must carry Num, because .Value is read on it;
                                    // a day with no matching row, or a null DayList, stays 0.
                                    result1[i] = model.Num.Value;
                                }
                                else
                                {
                                    result1[i] = 0;
                                }
                            }
                            else
                            {
                                result1[i] = 0;
                            }
                        }
                    }
                    // Series are added in listshop order, so a caller can pair each series with
                    // its shop by position; the series name is the shop's Name.
                    DT_OrderCountData data = new DT_OrderCountData();
                    data.name = listshop[n].Name;
                    data.data = result1;
                    listdata.Add(data);
                }
            }
            order.categories = result;
            // Data is returned as a JSON string serialized here, while categories stays a plain
            // string array on DT_OrderNum, so a client has to parse Data before charting it.
            JavaScriptSerializer pser = new JavaScriptSerializer();
            string sHr1 = pser.Serialize(listdata);
            order.Data = sHr1;
            return order;
        }
        /// <summary>
        /// 订单统计
        /// </summary>
        [WebMethod(EnableSession = true)]
        public DT_OrderNum GetOrderNumCount(int PlatType, int CountType, List<TradeModel.DT_OrderCountContent> listshop, int DateType, List<TradeModel.DT_OrderCountDate> DateList, DateTime? SDate, DateTime? EDate)
        {
            // Builds chart and grid data of order counts or order amounts per shop. DateType picks
            // the axis: 1 is a day range from SDate to EDate, 2 is a list of months, 3 a list of
            // quarters. CountType picks the figure: 1 reads Num, 2 reads Price; any other value
            // leaves every query result empty, so all cells are 0. Besides the JSON series in
            // Data, the result carries listItem, one column descriptor per category, and listData,
            // one flat cell per shop and category keyed "Data1", "Data2" and so on.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            TradeData.DD_OrderData OrderData = new TradeData.DD_OrderData();
            string shopids = "";
            if (listshop != null)
            {
                foreach (TradeModel.DT_OrderCountContent shop in listshop)
                {
                    shopids = shopids + shop.Id.ToString() + ",";
                }
            }
            string[] result = null;
            DT_OrderNum order = new DT_OrderNum();
            // resultItem and listOrder1 feed listItem and listData; they are filled only inside
            // the DateType branches, so they stay empty for an unknown DateType.
            List<DT_OrderCountItem> resultItem = new List<DT_OrderCountItem>();
            List<DT_OrderCount1> listOrder1 = new List<DT_OrderCount1>();
            List<DT_OrderCountData> listdata = new List<DT_OrderCountData>();
            // Day mode needs both SDate and EDate, since .Value is read on each.
            if (DateType == 1)
            {
                // span.Days counts whole days between the dates and +1 makes both ends inclusive:
                // equal dates give 1 slot, a 30-day gap gives 31, the largest accepted. Past that
                // the method returns at once with only Error set, carrying no categories, series
                // or lists.
                TimeSpan span = EDate.Value - SDate.Value;
                int dayRange = span.Days + 1;
                if(dayRange>31){
                    order.Error="日期范围不能超过31天";
                    return order;
                }
                List<DT_CountListFromDay> DayList = new List<DT_CountListFromDay>();
                if (CountType == 1)
                {
                    // Counts and amounts come from two separate queries; both get the trimmed shop
                    // list, the platform type and the day after EDate as end bound, plus the
                    // session company.
                    DayList = OrderData.GetCountListFromDay(PlatType, shopids.Trim(','), SDate, EDate.Value.AddDays(1), CompanyId);
                }
                else if (CountType == 2)
                {
                    DayList = OrderData.GetCountPriceFromDay(PlatType, shopids.Trim(','), SDate, EDate.Value.AddDays(1), CompanyId);
                }
                result = new string[dayRange];
                
                if (dayRange > 0)
                {
                    for (int i = 0; i < dayRange; i++)
                    {
                        result[i] = SDate.Value.AddDays(i).ToString("MM月dd日");
                        // Each day also gets a descriptor whose dataname "Data1", "Data2", … is
                        // the same key that DayId carries in listData below, so both must keep the
                        // same i + 1 numbering for a grid to join them.
                        DT_OrderCountItem model = new DT_OrderCountItem();
                        model.name = SDate.Value.AddDays(i).ToString("MM月dd日");
                        model.dataname = "Data" + (i + 1).ToString();
                        resultItem.Add(model);
                    }
                }
                if (listshop != null && listshop.Count > 0)
                {
                    for (int n = 0; n < listshop.Count; n++)
                    {
                        decimal[] result1 = new decimal[dayRange];
                        if (dayRange > 0)
                        {
                            for (int i = 0; i < dayRange; i++)
                            {
                                if (DayList != null)
                                {
                                    // Same matching as in GetDefaultOrderCount: PlatId against the
                                    // shop's Id and OrderDate against the slot's day as
                                    // yyyy-MM-dd, first match wins.
                                    DT_CountListFromDay model = DayList.Find(delegate(DT_CountListFromDay model1)
                                    {
                                        if (model1.PlatId.HasValue && model1.PlatId.Value == listshop[n].Id && (model1.OrderDate == SDate.Value.AddDays(i).ToString("yyyy-MM-dd")))
                                        {
                                            return true;
                                        }
                                        return false;
                                    }
                                    );
                                    if (model!=null)
                                    {
                                        // CountType 1 takes the row's Num and any other value its
                                        // Price; only 1 and 2 ever fill DayList, so in practice
                                        // the else branch is the amount case. The chosen field
                                        // must have a value on a matched row since .Value is read.
                                        if (CountType == 1)
                                        {
                                            result1[i] = model.Num.Value;
                                        }
                                        else
                                        {
                                            result1[i] = model.Price.Value;
                                        }
                                    }
                                    else
                                    {
                                        result1[i] = 0;
                                    }
                                }
                                else
                                {
                                    result1[i] = 0;
                                }
                               // Besides the per-shop array, each cell is also emitted as a flat
                               // record (ShopId, DayId, Data) for grid display, so listData holds
                               // listshop.Count × dayRange records, grouped by shop. Example: 2
                               // shops over 3 days give 6 records, the first three for the first
                               // shop with DayId Data1, Data2, Data3.
                               DT_OrderCount1 model1 = new DT_OrderCount1();
                               model1.ShopId = listshop[n].Id;
                               model1.DayId = "Data" + (i + 1).ToString();
                               model1.Data = result1[i];
                               listOrder1.Add(model1); 
                            }
                        }
                        DT_OrderCountData data = new DT_OrderCountData();
                        data.name = listshop[n].Name;
                        data.data = result1;
                        listdata.Add(data);
                    }
                }
            }
            else if (DateType == 2)
            {
                // Month mode reads DateList.Count before the null test below, so DateList has to
                // be supplied; each entry gives a DateName label for the axis and a numeric
                // DateValue used as the month key.
                int RangeLen = DateList.Count;
                List<DT_CountListFromMonth> MonthList = new List<DT_CountListFromMonth>();
                result = new string[RangeLen];
                string str="";
                if (DateList != null)
                {
                    for (int i = 0; i < DateList.Count; i++)
                    {
                        result[i] = DateList[i].DateName;
                        // DateValue keys are joined like the shop ids, e.g. months 1, 2 and 3 give
                        // "1,2,3" after trimming, so all listed months are fetched by a single
                        // query.
                        str = str + DateList[i].DateValue+",";
                        DT_OrderCountItem model = new DT_OrderCountItem();
                        model.name = DateList[i].DateName;
                        model.dataname = "Data" + (i + 1).ToString();
                        resultItem.Add(model);
                    }
                }
                // As in day mode, only CountType 1 or 2 runs a query; MonthList otherwise stays an
                // empty list and every cell is 0.
                if (CountType == 1)
                {
                    MonthList = OrderData.GetCountListFromMonth(PlatType, shopids.Trim(','), str.Trim(','), CompanyId);
                }
                else if (CountType == 2)
                {
                    MonthList = OrderData.GetCountPriceFromMonth(PlatType, shopids.Trim(','),str.Trim(','), CompanyId);
                }
                  if (listshop != null && listshop.Count > 0)
                {
                    for (int n = 0; n < listshop.Count; n++)
                    {
                        decimal[] result1 = new decimal[RangeLen];
                        if (RangeLen > 0)
                        {
                            
                                for (int i = 0; i < DateList.Count; i++)
                                {
                                    if (MonthList != null)
                                    {
                                        DT_CountListFromMonth model = MonthList.Find(delegate(DT_CountListFromMonth model1)
                                        {
                                            // Month rows match on PlatId against the shop's Id and
                                            // on MonthId against the entry's DateValue; because of
                                            // the short-circuit, MonthId.Value is read only on
                                            // rows whose PlatId already matches, and such rows
                                            // must carry a MonthId.
                                            if (model1.PlatId.HasValue && model1.PlatId.Value == listshop[n].Id && model1.MonthId.Value==DateList[i].DateValue)
                                            {
                                                return true;
                                            }
                                            return false;
                                        }
                                        );
                                        if (model != null)
                                        {
                                            if (CountType == 1)
                                            {
                                                result1[i] = model.Num.Value;
                                            }
                                            else
                                            {
                                                result1[i] = model.Price.Value;
                                            }
                                        }
                                        else
                                        {
                                            result1[i] = 0;
                                        }
                                       
                                    }
                                    else
                                    {
                                        result1[i] = 0;
                                    }
                                    // Flat records use the same Data1, Data2, … keys as the month
                                    // descriptors built above, in DateList order.
                                    DT_OrderCount1 model1 = new DT_OrderCount1();
                                    model1.ShopId = listshop[n].Id;
                                    model1.DayId = "Data" + (i + 1).ToString();
                                    model1.Data =result1[i];
                                    listOrder1.Add(model1); 
                                }
                            
                        }

                        DT_OrderCountData data = new DT_OrderCountData();
                        data.name = listshop[n].Name;
                        data.data = result1;
                        listdata.Add(data);
                    }
                }
            }
            else if (DateType == 3)
            {
                // Quarter mode runs one query per listed quarter rather than one query for all of
                // them.
                int RangeLen = DateList.Count;
                List<DT_CountListFromMonth> QuarterList1 = new List<DT_CountListFromMonth>();
                List<DT_CountListFromMonth> QuarterList2 = new List<DT_CountListFromMonth>();
                List<DT_CountListFromMonth> QuarterList3 = new List<DT_CountListFromMonth>();
                List<DT_CountListFromMonth> QuarterList4 = new List<DT_CountListFromMonth>();
                result = new string[RangeLen];
                if (DateList != null)
                {
                    for (int i = 0; i < DateList.Count; i++)
                    {
                        result[i] = DateList[i].DateName;
                        DT_OrderCountItem model = new DT_OrderCountItem();
                        model.name = DateList[i].DateName;
                        model.dataname = "Data" + (i + 1).ToString();
                        resultItem.Add(model);
                        // A quarter number q maps to the month span 3q−2 through 3q, so quarter 2
                        // gives monthId 4 and monthId1 6, and quarter 4 gives 10 and 12.
                        int monthId = DateList[i].DateValue * 3 - 2;
                        int monthId1 = DateList[i].DateValue * 3;
                        // Results are kept in one list per quarter number; a DateValue outside 1
                        // to 4 gets no query, and a quarter listed twice is queried twice with the
                        // later result kept.
                        if (DateList[i].DateValue == 1)
                        {
                            if (CountType == 1)
                            {
                                QuarterList1 = OrderData.GetCountListFromQuarter(PlatType, shopids.Trim(','), monthId, monthId1, CompanyId);
                            }
                            else if (CountType == 2)
                            {
                                QuarterList1 = OrderData.GetCountPriceFromQuarter(PlatType, shopids.Trim(','), monthId, monthId1, CompanyId);
                            }
                        }
                        else if (DateList[i].DateValue == 2)
                        {
                            if (CountType == 1)
                            {
                                QuarterList2 = OrderData.GetCountListFromQuarter(PlatType, shopids.Trim(','), monthId, monthId1, CompanyId);
                            }
                            else if (CountType == 2)
                            {
                                QuarterList2 = OrderData.GetCountPriceFromQuarter(PlatType, shopids.Trim(','), monthId, monthId1, CompanyId);
                            }
                        }
                        else if (DateList[i].DateValue == 3)
                        {
                            if (CountType == 1)
                            {
                                QuarterList3 = OrderData.GetCountListFromQuarter(PlatType, shopids.Trim(','), monthId, monthId1, CompanyId);
                            }
                            else if (CountType == 2)
                            {
                                QuarterList3 = OrderData.GetCountPriceFromQuarter(PlatType, shopids.Trim(','), monthId, monthId1, CompanyId);
                            }
                        }
                        else if (DateList[i].DateValue == 4)
                        {
                            if (CountType == 1)
                            {
                                QuarterList4 = OrderData.GetCountListFromQuarter(PlatType, shopids.Trim(','), monthId, monthId1, CompanyId);
                            }
                            else if (CountType == 2)
                            {
                                QuarterList4 = OrderData.GetCountPriceFromQuarter(PlatType, shopids.Trim(','), monthId, monthId1, CompanyId);
                            }
                        }
                    }
                }
                if (listshop != null && listshop.Count > 0)
                {
                    for (int n = 0; n < listshop.Count; n++)
                    {
                        decimal[] result1 = new decimal[RangeLen];
                        if (RangeLen > 0)
                        {
                            
                                for (int i = 0; i < DateList.Count; i++)
                                {
                                    // model1 starts as a fresh instance, which stays in place when
                                    // DateValue is outside 1 to 4 or that quarter's list is null;
                                    // its Num and Price are then read only through HasValue, so
                                    // such a cell is written only when the field has a value.
                                    DT_CountListFromMonth model1 = new DT_CountListFromMonth();
                                    
                                    if (DateList[i].DateValue == 1 && QuarterList1 != null)
                                    {
                                        // No date test is needed here because each quarter list
                                        // comes from a query limited to that quarter's months; the
                                        // only key is PlatId against the shop's Id, tested through
                                        // GetValueOrDefault and HasValue. Find returns null when
                                        // nothing matches, which leads to the explicit 0 below.
                                        model1 = QuarterList1.Find(delegate(DT_CountListFromMonth model)
                                        {
                                            if (model.PlatId.GetValueOrDefault() == listshop[n].Id && model.PlatId.HasValue)
                                            {
                                                return true;
                                            }
                                            return false;
                                        }
                                        );
                                    }
                                    else if (DateList[i].DateValue == 2 && QuarterList2 != null)
                                    {
                                        model1 = QuarterList2.Find(delegate(DT_CountListFromMonth model)
                                        {
                                            if (model.PlatId.GetValueOrDefault() == listshop[n].Id && model.PlatId.HasValue)
                                            {
                                                return true;
                                            }
                                            return false;
                                        }
                                        );

                                    }
                                    else if (DateList[i].DateValue == 3 && QuarterList3 != null)
                                    {
                                        model1 = QuarterList3.Find(delegate(DT_CountListFromMonth model)
                                        {
                                            if (model.PlatId.GetValueOrDefault() == listshop[n].Id && model.PlatId.HasValue)
                                            {
                                                return true;
                                            }
                                            return false;
                                        }
                                        );
                                    }
                                    else if (DateList[i].DateValue == 4 && QuarterList4 != null)
                                    {
                                        model1 = QuarterList4.Find(delegate(DT_CountListFromMonth model)
                                        {
                                            if (model.PlatId.GetValueOrDefault() == listshop[n].Id && model.PlatId.HasValue)
                                            {
                                                return true;
                                            }
                                            return false;
                                        }
                                        );
                                    }
                                    if (model1 != null)
                                    {
                                        // The two CountType tests are separate ifs; with a value
                                        // other than 1 or 2 neither runs and the cell keeps the 0
                                        // a new decimal array starts with, as it does when the
                                        // chosen field has no value.
                                        if (CountType == 1)
                                        {
                                            if (model1.Num.HasValue)
                                            {
                                                result1[i] = model1.Num.Value;
                                            }
                                        }
                                        if (CountType == 2)
                                        {
                                            if (model1.Price.HasValue)
                                            {
                                                result1[i] = model1.Price.Value;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        result1[i] = 0;
                                    }
                                    // The record is named model2 here because model1 already holds
                                    // the quarter row; its content follows the same ShopId, DayId,
                                    // Data layout as in the other modes.
                                    DT_OrderCount1 model2 = new DT_OrderCount1();
                                    model2.ShopId = listshop[n].Id;
                                    model2.DayId = "Data" + (i + 1).ToString();
                                    model2.Data = result1[i];
                                    listOrder1.Add(model2);
                                }
                            
                        }
                        DT_OrderCountData data = new DT_OrderCountData();
                        data.name = listshop[n].Name;
                        data.data = result1;
                        listdata.Add(data);
                    }
                }
            }
            // These four fields are set for every DateType; if none of the branches ran,
            // categories is null, Data is the JSON of an empty list and both lists are empty.
            order.categories = result;
            JavaScriptSerializer pser = new JavaScriptSerializer();
            string sHr1 = pser.Serialize(listdata);
            order.Data = sHr1;
            order.listItem = resultItem;
            order.listData = listOrder1;
            return order;
        }
        /// <summary>
        /// 营业额统计
        /// </summary>
        [WebMethod(EnableSession = true)]
        public DT_OrderNum GetOrderPriceCount(int PlatId, int ShopId, int DateType, List<TradeModel.DT_OrderCountDate> DateList, DateTime? SDate, DateTime? EDate)
        {
            // Builds a three-series chart of sales, cost and profit for one platform and one shop
            // on the same day, month or quarter axes as GetOrderNumCount. It reads no CompanyId
            // from the session: the data calls take only PlatId, ShopId and the period. The series
            // keep a fixed order: 销售额 (sales), 成本 (cost), 利润 (profit).
            Pages.Login(Session);
            TradeData.DD_OrderData OrderData = new TradeData.DD_OrderData();
            string[] result = null;
            DT_OrderNum order = new DT_OrderNum();
            List<DT_OrderCountItem> resultItem = new List<DT_OrderCountItem>();
            List<DT_OrderCount1> listOrder1 = new List<DT_OrderCount1>();
            List<DT_OrderCountData> listdata = new List<DT_OrderCountData>();
            if (DateType == 1)
            {
                TimeSpan span = EDate.Value - SDate.Value;
                int dayRange = span.Days + 1;
                // Same 31-slot limit as GetOrderNumCount; past it only Error is set and the method
                // returns at once.
                if (dayRange > 31)
                {
                    order.Error = "日期范围不能超过31天";
                    return order;
                }
                List<DT_CountPrice> DayList = new List<DT_CountPrice>();
                // The day rows are matched below on OrderDate alone, since the query is already
                // restricted to one platform and shop; the end bound is the day after EDate.
                DayList = OrderData.GetDTPriceFromDay(PlatId,ShopId, SDate, EDate.Value.AddDays(1));
                result = new string[dayRange];
                if (dayRange > 0)
                {
                    for (int i = 0; i < dayRange; i++)
                    {
                        result[i] = SDate.Value.AddDays(i).ToString("MM月dd日");
                        DT_OrderCountItem model = new DT_OrderCountItem();
                        model.name = SDate.Value.AddDays(i).ToString("MM月dd日");
                        model.dataname = "Data" + (i + 1).ToString();
                        resultItem.Add(model);
                    }
                }
                // Three parallel arrays, one per series, each indexed by the day slot and sized
                // dayRange.
                decimal[] result1 = new decimal[dayRange];
                decimal[] result2 = new decimal[dayRange];
                decimal[] result3 = new decimal[dayRange]; 
                if (dayRange > 0)
                {
                    for (int i = 0; i < dayRange; i++)
                        {
                            if (DayList != null)
                            {
                                DT_CountPrice model = DayList.Find(delegate(DT_CountPrice model1)
                                {
                                    if (model1.OrderDate == SDate.Value.AddDays(i).ToString("yyyy-MM-dd"))
                                    {
                                        return true;
                                    }
                                    return false;
                                }
                                );
                                if (model != null)
                                {
                                    // Cost is goods fee plus postage fee, and profit is total
                                    // price minus both; e.g. TotalPrice 100, GoodsFee 60 and
                                    // PostFee 15 give sales 100, cost 75 and profit 25. All three
                                    // fields need values on a matched row since .Value is read.
                                    result1[i] = model.TotalPrice.Value;
                                    result2[i] = model.GoodsFee.Value+model.PostFee.Value;
                                    result3[i] = model.TotalPrice.Value - model.GoodsFee.Value - model.PostFee.Value;
                                }
                                else
                                {
                                    result1[i] = 0;
                                    result2[i] = 0;
                                    result3[i] =0;
                                }
                            }
                            else
                            {
                                result1[i] = 0;
                                result2[i] = 0;
                                result3[i] = 0;
                            }
                            // listData gets three flat records per slot, and here ShopId does not
                            // name a shop but the series: 1 for sales, 2 for cost, 3 for profit,
                            // so a grid can lay them out as three rows across the Data1, Data2, …
                            // columns.
                            DT_OrderCount1 model1 = new DT_OrderCount1();
                            model1.ShopId =1;
                            model1.DayId = "Data" + (i + 1).ToString();
                            model1.Data = result1[i];
                            listOrder1.Add(model1);

                            DT_OrderCount1 model2 = new DT_OrderCount1();
                            model2.ShopId =2;
                            model2.DayId = "Data" + (i + 1).ToString();
                            model2.Data = result2[i];
                            listOrder1.Add(model2);

                            DT_OrderCount1 model3 = new DT_OrderCount1();
                            model3.ShopId =3;
                            model3.DayId = "Data" + (i + 1).ToString();
                            model3.Data = result3[i];
                            listOrder1.Add(model3);
                        }
                }
                // The series objects are added in the same sales, cost, profit order as the ShopId
                // codes 1, 2, 3 above, so position in the JSON and the code in listData agree.
                DT_OrderCountData data = new DT_OrderCountData();
                data.name = "销售额";
                data.data = result1;
                listdata.Add(data);
                data = new DT_OrderCountData();
                data.name = "成本";
                data.data = result2;
                listdata.Add(data);
                data = new DT_OrderCountData();
                data.name = "利润";
                data.data = result3;
                listdata.Add(data);
            }
            else if (DateType == 2)
            {
                // As in GetOrderNumCount, DateList must not be null here since Count is read
                // first, and the DateValue keys are joined into one comma list for a single query.
                int RangeLen = DateList.Count;
                List<DT_CountPrice> MonthList = new List<DT_CountPrice>();
                result = new string[RangeLen];
                string str = "";
                if (DateList != null)
                {
                    for (int i = 0; i < DateList.Count; i++)
                    {
                        result[i] = DateList[i].DateName;
                        str = str + DateList[i].DateValue + ",";
                        DT_OrderCountItem model = new DT_OrderCountItem();
                        model.name = DateList[i].DateName;
                        model.dataname = "Data" + (i + 1).ToString();
                        resultItem.Add(model);
                    }
                }
                MonthList = OrderData.GetDTPriceFromMonth(PlatId,ShopId, str.Trim(','));
                decimal[] result1 = new decimal[RangeLen];
                decimal[] result2 = new decimal[RangeLen];
                decimal[] result3 = new decimal[RangeLen];
                if (RangeLen > 0)
                {

                    for (int i = 0; i < DateList.Count; i++)
                    {
                        if (MonthList != null)
                        {
                            DT_CountPrice model = MonthList.Find(delegate(DT_CountPrice model1)
                            {
                                // Monthly rows carry the month number in DayId and are compared
                                // with DateValue; every row scanned before a match must have a
                                // DayId, since .Value is read in the predicate.
                                if (model1.DayId.Value == DateList[i].DateValue)
                                {
                                    return true;
                                }
                                return false;
                            }
                            );
                            if (model != null)
                            {
                               // Same formulas as the day mode: sales is TotalPrice, cost GoodsFee
                               // + PostFee, profit TotalPrice − GoodsFee − PostFee.
                               result1[i] =model.TotalPrice.Value;
                               result2[i] = model.GoodsFee.Value+model.PostFee.Value;
                               result3[i] =model.TotalPrice.Value - model.GoodsFee.Value - model.PostFee.Value;
                            }
                            else
                            {
                                result1[i] = 0;
                                result2[i] = 0;
                                result3[i] = 0;
                            }

                        }
                        else
                        {
                            result1[i] = 0;
                            result2[i] = 0;
                            result3[i] = 0;
                        }
                        DT_OrderCount1 model1 = new DT_OrderCount1();
                        model1.ShopId =1;
                        model1.DayId = "Data" + (i + 1).ToString();
                        model1.Data = result1[i];
                        listOrder1.Add(model1);

                        DT_OrderCount1 model2 = new DT_OrderCount1();
                        model2.ShopId =2;
                        model2.DayId = "Data" + (i + 1).ToString();
                        model2.Data = result2[i];
                        listOrder1.Add(model2);

                        DT_OrderCount1 model3 = new DT_OrderCount1();
                        model3.ShopId =3;
                        model3.DayId = "Data" + (i + 1).ToString();
                        model3.Data = result3[i];
                        listOrder1.Add(model3);
                    }

                }
                DT_OrderCountData data = new DT_OrderCountData();
                data.name = "销售额";
                data.data = result1;
                listdata.Add(data);
                data = new DT_OrderCountData();
                data.name = "成本";
                data.data = result2;
                listdata.Add(data);
                data = new DT_OrderCountData();
                data.name = "利润";
                data.data = result3;
                listdata.Add(data);
            }
            else if (DateType == 3)
            {
                // Quarter mode again queries each listed quarter separately and keeps one result
                // list per quarter number.
                int RangeLen = DateList.Count;
                List<DT_CountPrice> QuarterList1 = new List<DT_CountPrice>();
                List<DT_CountPrice> QuarterList2 = new List<DT_CountPrice>();
                List<DT_CountPrice> QuarterList3 = new List<DT_CountPrice>();
                List<DT_CountPrice> QuarterList4 = new List<DT_CountPrice>();
                result = new string[RangeLen];
                if (DateList != null)
                {
                    for (int i = 0; i < DateList.Count; i++)
                    {
                        result[i] = DateList[i].DateName;
                        DT_OrderCountItem model = new DT_OrderCountItem();
                        model.name = DateList[i].DateName;
                        model.dataname = "Data" + (i + 1).ToString();
                        resultItem.Add(model);
                        // Quarter q spans months 3q−2 to 3q, so quarter 3 is passed as months 7
                        // and 9.
                        int monthId = DateList[i].DateValue * 3 - 2;
                        int monthId1 = DateList[i].DateValue * 3;
                        if (DateList[i].DateValue == 1)
                        {
                            QuarterList1 = OrderData.GetDTPriceFromQuarter(PlatId,ShopId, monthId, monthId1);
                        }
                        else if (DateList[i].DateValue == 2)
                        {

                            QuarterList2 = OrderData.GetDTPriceFromQuarter(PlatId,ShopId, monthId, monthId1);

                        }
                        else if (DateList[i].DateValue == 3)
                        {

                            QuarterList3 = OrderData.GetDTPriceFromQuarter(PlatId,ShopId, monthId, monthId1);

                        }
                        else if (DateList[i].DateValue == 4)
                        {
                            
                            QuarterList4 = OrderData.GetDTPriceFromQuarter(PlatId,ShopId, monthId, monthId1);
                         
                        }
                    }
                }
                decimal[] result1 = new decimal[RangeLen];
                decimal[] result2 = new decimal[RangeLen];
                decimal[] result3 = new decimal[RangeLen];
                if (RangeLen > 0)
                {

                    for (int i = 0; i < DateList.Count; i++)
                    {
                        // model1 starts as a new instance and is replaced only when the quarter
                        // list for this DateValue has at least one row; only element 0 of that
                        // list is read, so any further rows are ignored.
                        DT_CountPrice model1 = new DT_CountPrice();

                        if (DateList[i].DateValue == 1 && QuarterList1 != null && QuarterList1.Count>0)
                        {
                            model1 = QuarterList1[0];
                        }
                        else if (DateList[i].DateValue == 2 && QuarterList2 != null && QuarterList2.Count > 0)
                        {
                            model1 = QuarterList2[0];
                        }
                        else if (DateList[i].DateValue == 3 && QuarterList3 != null && QuarterList3.Count > 0)
                        {
                            model1 = QuarterList3[0];
                        }
                        else if (DateList[i].DateValue == 4 && QuarterList4 != null && QuarterList4.Count > 0)
                        {
                            model1 = QuarterList4[0];
                        }
                        if (model1 != null)
                        {
                            result1[i] = model1.TotalPrice.Value;
                            result2[i] = model1.GoodsFee.Value + model1.PostFee.Value;
                            result3[i] = model1.TotalPrice.Value - model1.GoodsFee.Value - model1.PostFee.Value;
                        }
                        else
                        {
                            result1[i] = 0;
                            result2[i] = 0;
                            result3[i] = 0;
                        }
                        // The series codes 1, 2, 3 are written here through model2, model3 and
                        // model4, since model1 already names the quarter row.
                        DT_OrderCount1 model2 = new DT_OrderCount1();
                        model2.ShopId =1;
                        model2.DayId = "Data" + (i + 1).ToString();
                        model2.Data = result1[i];
                        listOrder1.Add(model2);

                        DT_OrderCount1 model3 = new DT_OrderCount1();
                        model3.ShopId =2;
                        model3.DayId = "Data" + (i + 1).ToString();
                        model3.Data = result2[i];
                        listOrder1.Add(model3);

                        DT_OrderCount1 model4 = new DT_OrderCount1();
                        model4.ShopId =3;
                        model4.DayId = "Data" + (i + 1).ToString();
                        model4.Data = result3[i];
                        listOrder1.Add(model4);
                    }

                }

                DT_OrderCountData data = new DT_OrderCountData();
                data.name = "销售额";
                data.data = result1;
                listdata.Add(data);
                data = new DT_OrderCountData();
                data.name = "成本";
                data.data = result2;
                listdata.Add(data);
                data = new DT_OrderCountData();
                data.name = "利润";
                data.data = result3;
                listdata.Add(data);
            }
            // Common exit as in GetOrderNumCount: with DateType outside 1 to 3 the result has a
            // null categories, empty series JSON and empty lists.
            order.categories = result;
            JavaScriptSerializer pser = new JavaScriptSerializer();
            string sHr1 = pser.Serialize(listdata);
            order.Data = sHr1;
            order.listItem = resultItem;
            order.listData = listOrder1;
            return order;
        }
        /// <summary>
        /// 销售利润统计
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<TJ_SaleMoenyString> GetOrderSaleMoney(string ShopIds, decimal? PersonFee,DateTime? SDate, DateTime? EDate)
        {
            // Builds the per-order profit sheet for the shops in ShopIds from SDate through EDate:
            // one row per sold goods line, a header row above each order that has more than one
            // line, and a closing totals row, all as text in a DataTable that is finally mapped to
            // TJ_SaleMoenyString objects. Line profit is FactMoney minus purchase cost, domestic
            // postage and the labor fee PersonFee, which defaults to 2 when not given.
            Pages.Login(Session);
            TradeData.DD_OrderData OrderData = new TradeData.DD_OrderData();
            if (!PersonFee.HasValue)
            {
                PersonFee = 2;
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Both queries get ShopIds without trailing commas and the day after EDate as end, so
            // EDate is required; list holds the sold lines and list1 the purchase entries, looked
            // up by Id below.
            List<TJ_SaleMoeny> list = OrderData.GetOrderSaleMoney(SDate, EDate.Value.AddDays(1), ShopIds.TrimEnd(','), CompanyId);
            List<HW_GoodsInList> list1 = OrderData.GetBuyMoney(SDate, EDate.Value.AddDays(1), ShopIds.TrimEnd(','), CompanyId);
            // Every column is typed String so that a blank string can mark a field suppressed on
            // detail lines; the totals near the end of the loop test those blanks to decide what
            // to add.
            DataTable dt = new DataTable();
            dt.Columns.Add("PostDate", typeof(String));
            dt.Columns.Add("PlatOrderCode", typeof(String));
            dt.Columns.Add("GoodsCode", typeof(String));
            dt.Columns.Add("GoodsName", typeof(String));
            dt.Columns.Add("CountryName", typeof(String));
            dt.Columns.Add("TypeDesc", typeof(String));
            dt.Columns.Add("TotalPrice", typeof(String));
            dt.Columns.Add("MoneyRate", typeof(String));
            dt.Columns.Add("OffNum", typeof(String));
            dt.Columns.Add("GoodsNum", typeof(String));
            dt.Columns.Add("TrackCode", typeof(String));
            dt.Columns.Add("TotalWeight", typeof(String));
            dt.Columns.Add("PostFee", typeof(String));
            dt.Columns.Add("GoodsFee", typeof(String));
            dt.Columns.Add("PersonMoney", typeof(String));
            dt.Columns.Add("GNPostFee", typeof(String));
            dt.Columns.Add("FactMoney", typeof(String));
            dt.Columns.Add("ErrorInfo", typeof(String));
            dt.Columns.Add("PostName", typeof(String));
            // Running totals for the closing row; each is fed either from a header row or from a
            // line row whose cell is not blank, so an order-level amount is counted once per
            // order.
            decimal price = 0;
            int num = 0;
            decimal weight = 0;
            decimal postfee = 0;
            decimal goodsfee = 0;
            decimal factMoney = 0;
            decimal gnpostfee = 0;
            decimal persontoal = 0;
            if (list != null)
            {
                // platcode holds the previous line's order code and is how the loop tells the
                // first line of an order from a continuation line, so lines of one order must come
                // adjacent in list. If an order's lines were split, the second run would start
                // with another header row.
                string platcode="";
                foreach (TJ_SaleMoeny model in list)
                {
                    decimal GoodsFee = 0;
                    decimal GNPostFee=0;
                    DataRow row = dt.NewRow();
                    if (model.PostDate.HasValue)
                    {
                        row["PostDate"] = model.PostDate.Value.ToString("yyyy/MM/dd");
                    }
                    row["PlatOrderCode"] = model.PlatOrderCode;
                    row["GoodsCode"] = model.GoodsCode;
                    row["GoodsName"] = model.GoodsName;
                    row["CountryName"] = model.CountryName;
                    row["TypeDesc"] = model.TypeDesc;
                    if (model.TotalPrice.HasValue)
                    {
                        row["TotalPrice"] = model.TotalPrice.Value.ToString("0.00");
                    }
                    if (model.OffNum.HasValue)
                    {
                        row["OffNum"] = model.OffNum.ToString();
                    }
                    if (model.MoneyRate.HasValue)
                    {
                        row["MoneyRate"] = model.MoneyRate.Value.ToString("0.00");
                    }
                    if (model.GoodsNum.HasValue)
                    {
                        row["GoodsNum"] = model.GoodsNum.ToString();
                    }
                    row["TrackCode"] = model.TrackCode;
                    if (model.TotalWeight.HasValue)
                    {
                        row["TotalWeight"] = model.TotalWeight.Value.ToString("0");
                    }
                    if (model.PostFee.HasValue)
                    {
                        row["PostFee"] = model.PostFee.Value.ToString("0.00");
                    }
                    row["ErrorInfo"] = model.ErrorInfo;
                    row["PostName"] = model.PostName;
                    List<HW_GoodsInList> m1 = list1;
                    // The purchase entry is found by matching its Id to the sale line's Id; list1
                    // has to be non-null whenever list has rows, since Find is called on it
                    // directly. With no entry, GoodsFee and GNPostFee stay 0.
                    HW_GoodsInList m2 = m1.Find(delegate(HW_GoodsInList n)
                    {
                        return n.Id == model.Id;
                    }
                    );
                    if (m2 != null)
                    {
                        if (m2.Price.HasValue)
                        {
                            // Costs scale with quantity, so GoodsNum needs a value whenever the
                            // entry has a Price or PostPrice; e.g. Price 10 and GoodsNum 2 give
                            // GoodsFee 20, and PostPrice 1.5 gives GNPostFee 3.
                            GoodsFee =m2.Price.Value * model.GoodsNum.Value;
                        }

                    }
                    row["GoodsFee"] = GoodsFee.ToString("0.00");

                    if (m2 != null)
                    {
                        if (m2.PostPrice.HasValue)
                        {
                            GNPostFee =m2.PostPrice.Value * model.GoodsNum.Value;
                        }

                    }
                    row["GNPostFee"] = GNPostFee.ToString("0.00");
                    if (model.FactMoney.HasValue)
                    {
                        // Line profit: FactMoney minus purchase cost, domestic postage and labor
                        // fee, e.g. FactMoney 50, GoodsFee 20, GNPostFee 3 and PersonFee 2 give
                        // 25.00. Lines of multi-line orders overwrite this value below.
                        row["FactMoney"] = (model.FactMoney.Value - GoodsFee - GNPostFee - PersonFee.Value).ToString("0.00");
                    }
                    row["PersonMoney"] = PersonFee.Value.ToString("f1");

                    List<TJ_SaleMoeny> m5 = list;
                    // m4 collects every line of the same order from the whole list, only to learn
                    // whether the order has more than one line; the scan makes the loop quadratic
                    // in the number of lines.
                    List<TJ_SaleMoeny> m4 = m5.FindAll(delegate(TJ_SaleMoeny n)
                    {
                        return n.PlatOrderCode == model.PlatOrderCode;
                    }
                        );
                    // Three cases follow. The first line of a multi-line order adds a header row
                    // carrying the order-level fields and strips them from the line row. A later
                    // line of the same order is stripped the same way without a header. A line of
                    // an order with just one line keeps its full row and its own profit.
                    if(platcode!=model.PlatOrderCode &&m4!=null && m4.Count>1){
                        DataRow row1 = dt.NewRow();
                            if (model.PostDate.HasValue)
                            {
                                row1["PostDate"] = model.PostDate.Value.ToString("yyyy/MM/dd");
                            }
                            row1["PlatOrderCode"] = model.PlatOrderCode;
                            row1["GoodsCode"] = "";
                            row1["GoodsName"] = "";
                            row1["CountryName"] = model.CountryName;
                            row1["TypeDesc"] = "";
                            if (model.TotalPrice.HasValue)
                            {
                                row1["TotalPrice"] = model.TotalPrice.Value.ToString("0.00");
                            }
                            if (model.OffNum.HasValue)
                            {
                                row1["OffNum"] = model.OffNum.ToString();
                            }
                            row1["GoodsNum"] = "";
                            row1["TrackCode"] = model.TrackCode;
                            if (model.TotalWeight.HasValue)
                            {
                                row1["TotalWeight"] = model.TotalWeight.Value.ToString("0");
                            }
                            if (model.MoneyRate.HasValue)
                            {
                                row1["MoneyRate"] = model.MoneyRate.Value.ToString("0.00");
                            }
                            row1["GoodsFee"] = "";
                            if (model.PostFee.HasValue)
                            {
                                row1["PostFee"] = model.PostFee.Value.ToString("0.00");
                            }
                            row1["GNPostFee"] ="";
                        
                            row1["PersonMoney"] =model.PostFee.Value.ToString("f1");
                            if (model.FactMoney.HasValue)
                            {
                                // The header's FactMoney is the order's FactMoney minus its
                                // PostFee; PostFee needs a value whenever this header is built,
                                // since .Value is read without a HasValue test.
                                row1["FactMoney"] = (model.FactMoney.Value - model.PostFee.Value).ToString("0.00");
                            }
                         
                            row1["ErrorInfo"] = model.ErrorInfo;
                            row1["PostName"] = model.PostName;
                            // The header's amounts go straight into the running totals here,
                            // because the header row never passes through the blank tests at the
                            // end of the loop; persontoal gains one PersonFee per multi-line order
                            // and factMoney gains the same FactMoney − PostFee the header shows.
                            persontoal=persontoal+PersonFee.Value;
                            if (model.TotalPrice.HasValue)
                            {
                                price = price + model.TotalPrice.Value;
                            }
                            if (model.TotalWeight.HasValue)
                            {
                                weight = weight + model.TotalWeight.Value;
                            }
                            if (model.PostFee.HasValue)
                            {
                                postfee = postfee + model.PostFee.Value;
                            }
                            if (model.FactMoney.HasValue)
                            {
                                factMoney = factMoney + (model.FactMoney.Value - model.PostFee.Value);
                            }
                            // The header is added before the line row, so it sits directly above
                            // the order's first line in the sheet.
                            dt.Rows.Add(row1);
                          
                            // The first line now keeps only goods-level data; order-level cells
                            // are blanked so the tests below skip them and the order's price,
                            // weight and post fee are not counted a second time.
                            row["PostDate"] = "";
                            row["CountryName"] = "";
                            row["TotalPrice"] = "";
                            row["MoneyRate"] = "";
                            row["OffNum"] = "";
                            row["TrackCode"] = "";
                            row["TotalWeight"] = "";
                            
                            row["PersonMoney"] = "";
                         

                            if (model.FactMoney.HasValue)
                            {
                                // On lines of a multi-line order the profit cell is just the
                                // negative of the line's costs, e.g. GoodsFee 20 and GNPostFee 3
                                // give -23.00; added to the header's amount this yields the
                                // order's profit. Example: header 90 with lines -23 and -15 nets
                                // 52.
                                row["FactMoney"] = (new decimal(0) - GoodsFee - GNPostFee).ToString("0.00");
                            }
                         

                           
                            row["PostFee"] = "";
                            
                            
                            row["ErrorInfo"] = "";
                            row["PostName"] = "";
                        }
                    else if (platcode == model.PlatOrderCode)
                    {
                        // Continuation lines get the same blanking and negative-cost profit as the
                        // first line, but no header row.
                        row["PostDate"] = "";
                        row["CountryName"] = "";
                        row["TotalPrice"] = "";
                        row["OffNum"] = "";
                        row["MoneyRate"] = "";
                        row["TrackCode"] = "";
                        row["TotalWeight"] = "";
                        row["PersonMoney"] = "";

                        if (model.FactMoney.HasValue)
                        {
                            row["FactMoney"] = (new decimal(0) - GoodsFee - GNPostFee).ToString("0.00");
                        }
                        row["PostFee"] = "";
                        row["ErrorInfo"] = "";
                        row["PostName"] = "";
                    }

                    // A column counts toward its total when its cell is not blank; DataRow cells
                    // never set hold DBNull.Value, whose ToString() is "", so absent values are
                    // skipped as well.
                    if (row["TotalPrice"] != null && row["TotalPrice"].ToString() != "")
                    {
                        price = price + model.TotalPrice.Value;
                    }
                    if (row["GoodsNum"] != null && row["GoodsNum"].ToString() != "")
                    {
                        num = num + model.GoodsNum.Value;
                    }
                    if (row["TotalWeight"] != null && row["TotalWeight"].ToString() != "")
                    {
                        weight = weight + model.TotalWeight.Value;
                    }
                    if (row["PostFee"] != null && row["PostFee"].ToString() != "")
                    {
                        postfee = postfee + model.PostFee.Value;
                    }
                    if (row["GoodsFee"] != null && row["GoodsFee"].ToString() != "")
                    {
                        goodsfee = goodsfee + GoodsFee;
                    }
                    // FactMoney is summed from the formatted two-decimal text, so the total adds
                    // the rounded figures exactly as they appear in the rows.
                    if (row["FactMoney"] != null && row["FactMoney"].ToString() != "")
                    {
                        factMoney = factMoney + Convert.ToDecimal(row["FactMoney"]);
                    }
                    if (row["GNPostFee"] != null && row["GNPostFee"].ToString() != "")
                    {
                        gnpostfee = gnpostfee + GNPostFee;
                    }
                    if (row["PersonMoney"] != null && row["PersonMoney"].ToString() != "")
                    {
                        persontoal=persontoal+PersonFee.Value;
                    }
                    dt.Rows.Add(row);
                    // platcode is updated only after the row is added, ready for the next line's
                    // comparison.
                    platcode=model.PlatOrderCode;
                }
            }
            // The totals row labels itself in the TrackCode column with 合计： (total) and leaves
            // goods fields empty; it is added even when list is null, so the result holds at least
            // this one row.
            DataRow row2 = dt.NewRow();
            row2["TrackCode"] = "合计：";
            row2["TotalPrice"] = price.ToString("0.00");
            row2["GoodsNum"] = num.ToString();
            row2["TotalWeight"] = weight.ToString("0");
            row2["PersonMoney"] = persontoal.ToString("0");
            row2["PostFee"] = postfee.ToString("0.00");
            row2["GoodsFee"] = goodsfee.ToString("0.00");
            row2["GNPostFee"] = gnpostfee.ToString("0.00");
            row2["FactMoney"] = factMoney.ToString("0.00");
            dt.Rows.Add(row2);
            // ToList<TJ_SaleMoenyString> is a DataTable extension from the imported libraries that
            // turns the rows, totals row included, into the returned list.
            return dt.ToList<TJ_SaleMoenyString>();
        }
        [WebMethod(EnableSession = true)]
        public string ExcelOrderSaleMoney(string ShopIds, decimal? PersonFee, DateTime? SDate, DateTime? EDate)
        {
            // Builds the same profit sheet as GetOrderSaleMoney with the same header, blanking and
            // total logic, then hands it to MicrosoftExcel.Export instead of returning rows; the
            // returned string is whatever Export gives back.
            Pages.Login(Session);
            TradeData.DD_OrderData OrderData = new TradeData.DD_OrderData();
            if (!PersonFee.HasValue)
            {
                PersonFee = 2;
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<TJ_SaleMoeny> list = OrderData.GetOrderSaleMoney(SDate, EDate.Value.AddDays(1), ShopIds.TrimEnd(','), CompanyId);
            List<HW_GoodsInList> list1 = OrderData.GetBuyMoney(SDate, EDate.Value.AddDays(1), ShopIds.TrimEnd(','), CompanyId);
            DataTable dt = new DataTable();
            dt.Columns.Add("PostDate", typeof(String));
            dt.Columns.Add("PlatOrderCode", typeof(String));
            dt.Columns.Add("GoodsCode", typeof(String));
            dt.Columns.Add("GoodsName", typeof(String));
            dt.Columns.Add("CountryName", typeof(String));
            dt.Columns.Add("TypeDesc", typeof(String));
            dt.Columns.Add("TotalPrice", typeof(String));
            dt.Columns.Add("MoneyRate", typeof(String));
            dt.Columns.Add("OffNum", typeof(String));
            dt.Columns.Add("GoodsNum", typeof(String));
            dt.Columns.Add("TrackCode", typeof(String));
            dt.Columns.Add("TotalWeight", typeof(String));
            dt.Columns.Add("PostFee", typeof(String));
            dt.Columns.Add("GoodsFee", typeof(String));
            dt.Columns.Add("PersonMoney", typeof(String));
            dt.Columns.Add("GNPostFee", typeof(String));
            dt.Columns.Add("FactMoney", typeof(String));
            dt.Columns.Add("ErrorInfo", typeof(String));
            dt.Columns.Add("PostName", typeof(String));
            decimal price = 0;
            int num = 0;
            decimal weight = 0;
            decimal postfee = 0;
            decimal goodsfee = 0;
            decimal factMoney = 0;
            decimal gnpostfee = 0;
            decimal persontoal = 0;
            if (list != null)
            {
                string platcode="";
                foreach (TJ_SaleMoeny model in list)
                {
                    decimal GoodsFee = 0;
                    decimal GNPostFee=0;
                    DataRow row = dt.NewRow();
                    if (model.PostDate.HasValue)
                    {
                        row["PostDate"] = model.PostDate.Value.ToString("yyyy/MM/dd");
                    }
                    row["PlatOrderCode"] = model.PlatOrderCode;
                    row["GoodsCode"] = model.GoodsCode;
                    row["GoodsName"] = model.GoodsName;
                    row["CountryName"] = model.CountryName;
                    row["TypeDesc"] = model.TypeDesc;
                    if (model.TotalPrice.HasValue)
                    {
                        row["TotalPrice"] = model.TotalPrice.Value.ToString("0.00");
                    }
                    if (model.OffNum.HasValue)
                    {
                        row["OffNum"] = model.OffNum.ToString();
                    }
                    if (model.MoneyRate.HasValue)
                    {
                        row["MoneyRate"] = model.MoneyRate.Value.ToString("0.00");
                    }
                    if (model.GoodsNum.HasValue)
                    {
                        row["GoodsNum"] = model.GoodsNum.ToString();
                    }
                    row["TrackCode"] = model.TrackCode;
                    if (model.TotalWeight.HasValue)
                    {
                        row["TotalWeight"] = model.TotalWeight.Value.ToString("0");
                    }
                    if (model.PostFee.HasValue)
                    {
                        row["PostFee"] = model.PostFee.Value.ToString("0.00");
                    }
                    row["ErrorInfo"] = model.ErrorInfo;
                    row["PostName"] = model.PostName;
                    List<HW_GoodsInList> m1 = list1;
                    // As in GetOrderSaleMoney, list1 must be non-null whenever list has rows,
                    // since Find is called on it directly.
                    HW_GoodsInList m2 = m1.Find(delegate(HW_GoodsInList n)
                    {
                        return n.Id == model.Id;
                    }
                    );
                    if (m2 != null)
                    {
                        if (m2.Price.HasValue)
                        {
                            GoodsFee =m2.Price.Value * model.GoodsNum.Value;
                        }

                    }
                    row["GoodsFee"] = GoodsFee.ToString("0.00");

                    if (m2 != null)
                    {
                        if (m2.PostPrice.HasValue)
                        {
                            GNPostFee=m2.PostPrice.Value * model.GoodsNum.Value;
                        }

                    }
                    row["GNPostFee"] = GNPostFee.ToString("0.00");
                    if (model.FactMoney.HasValue)
                    {
                        row["FactMoney"] = (model.FactMoney.Value - GoodsFee - GNPostFee - PersonFee.Value).ToString("0.00");
                    }
                    row["PersonMoney"] =PersonFee.Value.ToString("f1");
                    List<TJ_SaleMoeny> m5 = list;
                    List<TJ_SaleMoeny> m4 = m5.FindAll(delegate(TJ_SaleMoeny n)
                    {
                        return n.PlatOrderCode == model.PlatOrderCode;
                    }
                        );
                    // Same three cases as in GetOrderSaleMoney: header plus stripped first line,
                    // stripped continuation line, or a full row for an order with a single line.
                    if (platcode != model.PlatOrderCode && m4 != null && m4.Count > 1)
                    {
                        DataRow row1 = dt.NewRow();
                        if (model.PostDate.HasValue)
                        {
                            row1["PostDate"] = model.PostDate.Value.ToString("yyyy/MM/dd");
                        }
                        row1["PlatOrderCode"] = model.PlatOrderCode;
                        row1["GoodsCode"] = "";
                        row1["GoodsName"] = "";
                        row1["CountryName"] = model.CountryName;
                        row1["TypeDesc"] = "";
                        if (model.TotalPrice.HasValue)
                        {
                            row1["TotalPrice"] = model.TotalPrice.Value.ToString("0.00");
                        }
                        if (model.OffNum.HasValue)
                        {
                            row1["OffNum"] = model.OffNum.ToString();
                        }
                        row1["GoodsNum"] = "";
                        row1["TrackCode"] = model.TrackCode;
                        if (model.TotalWeight.HasValue)
                        {
                            row1["TotalWeight"] = model.TotalWeight.Value.ToString("0");
                        }
                        if (model.MoneyRate.HasValue)
                        {
                            row1["MoneyRate"] = model.MoneyRate.Value.ToString("0.00");
                        }
                        row1["GoodsFee"] = "";
                        if (model.PostFee.HasValue)
                        {
                            row1["PostFee"] = model.PostFee.Value.ToString("0.00");
                        }
                        row1["GNPostFee"] = "";
                        row1["PersonMoney"] = model.PostFee.Value.ToString("f1");
                        if (model.FactMoney.HasValue)
                        {
                            row1["FactMoney"] = (model.FactMoney.Value - model.PostFee.Value).ToString("0.00");
                        }
                        row1["ErrorInfo"] = model.ErrorInfo;
                        row1["PostName"] = model.PostName;
                        persontoal = persontoal + PersonFee.Value;
                        if (model.TotalPrice.HasValue)
                        {
                            price = price + model.TotalPrice.Value;
                        }
                        if (model.TotalWeight.HasValue)
                        {
                            weight = weight + model.TotalWeight.Value;
                        }
                        if (model.PostFee.HasValue)
                        {
                            postfee = postfee + model.PostFee.Value;
                        }
                        if (model.FactMoney.HasValue)
                        {
                            factMoney = factMoney + (model.FactMoney.Value - model.PostFee.Value);
                        }
                        dt.Rows.Add(row1);
                        row["PostDate"] = "";
                        row["CountryName"] = "";
                        row["TotalPrice"] = "";
                        row["MoneyRate"] = "";
                        row["OffNum"] = "";
                        row["TrackCode"] = "";
                        row["TotalWeight"] = "";
                        row["PersonMoney"] = "";
                        if (model.FactMoney.HasValue)
                        {
                            row["FactMoney"] = (new decimal(0) - GoodsFee - GNPostFee).ToString("0.00");
                        }
                        row["PostFee"] = "";
                        row["ErrorInfo"] = "";
                        row["PostName"] = "";
                    }
                    else if (platcode == model.PlatOrderCode)
                    {
                        row["PostDate"] = "";
                        row["CountryName"] = "";
                        row["TotalPrice"] = "";
                        row["OffNum"] = "";
                        row["MoneyRate"] = "";
                        row["TrackCode"] = "";
                        row["TotalWeight"] = "";
                        row["PersonMoney"] = "";
                        if (model.FactMoney.HasValue)
                        {
                            row["FactMoney"] = (new decimal(0) - GoodsFee - GNPostFee).ToString("0.00");
                        }
                        row["PostFee"] = "";
                        row["ErrorInfo"] = "";
                        row["PostName"] = "";
                    }
                    if (row["TotalPrice"] != null && row["TotalPrice"].ToString() != "")
                    {
                        price = price + model.TotalPrice.Value;
                    }
                    if (row["GoodsNum"] != null && row["GoodsNum"].ToString() != "")
                    {
                        num = num + model.GoodsNum.Value;
                    }
                    if (row["TotalWeight"] != null && row["TotalWeight"].ToString() != "")
                    {
                        weight = weight + model.TotalWeight.Value;
                    }
                    if (row["PostFee"] != null && row["PostFee"].ToString() != "")
                    {
                        postfee = postfee + model.PostFee.Value;
                    }
                    if (row["GoodsFee"] != null && row["GoodsFee"].ToString() != "")
                    {
                        goodsfee = goodsfee + GoodsFee;
                    }
                    if (row["FactMoney"] != null && row["FactMoney"].ToString() != "")
                    {
                        factMoney = factMoney + Convert.ToDecimal(row["FactMoney"]);
                    }
                    if (row["GNPostFee"] != null && row["GNPostFee"].ToString() != "")
                    {
                        gnpostfee =gnpostfee+GNPostFee;
                    }
                    if (row["PersonMoney"] != null && row["PersonMoney"].ToString() != "")
                    {
                        persontoal = persontoal + PersonFee.Value;
                    }
                    dt.Rows.Add(row);
                    platcode = model.PlatOrderCode;
                }
            }
            DataRow row2 = dt.NewRow();
            row2["TrackCode"] = "合计：";
            row2["TotalPrice"] = price.ToString("0.00");
            row2["GoodsNum"] = num.ToString();
            row2["TotalWeight"] = weight.ToString("0");
            row2["PersonMoney"] =persontoal.ToString("0");
            row2["PostFee"] = postfee.ToString("0.00");
            row2["GoodsFee"] = goodsfee.ToString("0.00");
            row2["GNPostFee"] = gnpostfee.ToString("0.00");
            row2["FactMoney"] = factMoney.ToString("0.00");
            dt.Rows.Add(row2);
            // The export columns give every DataTable column a Chinese caption and fix their
            // order, which differs from the table's: OffNum and TrackCode come before quantity,
            // weight and price. All are exported as DbType.String because every cell is already
            // formatted text.
            NetLibrary.ReportPrint.TableColumnCollection cols = new NetLibrary.ReportPrint.TableColumnCollection();
            cols.Add("PostDate", "发货时间", DbType.String, "");
            cols.Add("PlatOrderCode", "订单号", DbType.String, "");
            cols.Add("GoodsCode", "货物编号", DbType.String, "");
            cols.Add("GoodsName", "货物名称", DbType.String, "");
            cols.Add("CountryName", "国家", DbType.String, "");
            cols.Add("TypeDesc", "描述", DbType.String, "");
            cols.Add("OffNum", "运费折扣", DbType.String, "");
            cols.Add("TrackCode", "挂号", DbType.String, "");
            cols.Add("GoodsNum", "数量", DbType.String, "");
            cols.Add("TotalWeight", "重量", DbType.String, "");
            cols.Add("TotalPrice", "总价格", DbType.String, "");
            cols.Add("MoneyRate", "汇率", DbType.String, "");
            cols.Add("PostFee", "实际运费", DbType.String, "");
            cols.Add("GoodsFee", "进货价", DbType.String, "");
            cols.Add("GNPostFee", "国内运费", DbType.String, "");
            cols.Add("PersonMoney", "人工费", DbType.String, "");
            cols.Add("FactMoney", "最终利润", DbType.String, "");
            cols.Add("ErrorInfo", "异常", DbType.String, "");
            cols.Add("PostName", "发货方式", DbType.String, "");
            // Export receives the table with its totals row already added, so the totals appear as
            // the last line of the sheet.
            MicrosoftExcel exl = new MicrosoftExcel();
            return exl.Export(dt, cols);
        }
        /// <summary>
        /// 销售利润统计
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<TJ_SaleMoenyString> GetOrderSaleMoneyNew(string ShopIds, decimal? PersonFee, DateTime? SDate, DateTime? EDate)
        {
            // Same sheet as GetOrderSaleMoney with two differences: purchase costs come from
            // GetBuyMoneyNew, and the header row of a multi-line order charges the labor fee
            // PersonFee once instead of subtracting the post fee. Rows are built only when both
            // lists are non-null; otherwise the result is just a totals row of zeros.
            Pages.Login(Session);
            TradeData.DD_OrderData OrderData = new TradeData.DD_OrderData();
            if (!PersonFee.HasValue)
            {
                PersonFee = 2;
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<TJ_SaleMoeny> list = OrderData.GetOrderSaleMoney(SDate, EDate.Value.AddDays(1), ShopIds.TrimEnd(','), CompanyId);
            List<HW_GoodsInList> list1 = OrderData.GetBuyMoneyNew(SDate, EDate.Value.AddDays(1), ShopIds.TrimEnd(','), CompanyId);
            DataTable dt = new DataTable();
            dt.Columns.Add("PostDate", typeof(String));
            dt.Columns.Add("PlatOrderCode", typeof(String));
            dt.Columns.Add("GoodsCode", typeof(String));
            dt.Columns.Add("GoodsName", typeof(String));
            dt.Columns.Add("CountryName", typeof(String));
            dt.Columns.Add("TypeDesc", typeof(String));
            dt.Columns.Add("TotalPrice", typeof(String));
            dt.Columns.Add("MoneyRate", typeof(String));
            dt.Columns.Add("OffNum", typeof(String));
            dt.Columns.Add("GoodsNum", typeof(String));
            dt.Columns.Add("TrackCode", typeof(String));
            dt.Columns.Add("TotalWeight", typeof(String));
            dt.Columns.Add("PostFee", typeof(String));
            dt.Columns.Add("GoodsFee", typeof(String));
            dt.Columns.Add("PersonMoney", typeof(String));
            dt.Columns.Add("GNPostFee", typeof(String));
            dt.Columns.Add("FactMoney", typeof(String));
            dt.Columns.Add("ErrorInfo", typeof(String));
            dt.Columns.Add("PostName", typeof(String));
            decimal price = 0;
            int num = 0;
            decimal weight = 0;
            decimal postfee = 0;
            decimal goodsfee = 0;
            decimal factMoney = 0;
            decimal gnpostfee = 0;
            decimal persontoal = 0;
            // Both lists are tested here, so the Find on list1 below cannot meet a null list.
            if (list != null && list1 != null)
            {
                string platcode = "";
                foreach (TJ_SaleMoeny model in list)
                {
                    decimal GoodsFee = 0;
                    decimal GNPostFee = 0;
                    DataRow row = dt.NewRow();
                    if (model.PostDate.HasValue)
                    {
                        row["PostDate"] = model.PostDate.Value.ToString("yyyy/MM/dd");
                    }
                    row["PlatOrderCode"] = model.PlatOrderCode;
                    row["GoodsCode"] = model.GoodsCode;
                    row["GoodsName"] = model.GoodsName;
                    row["CountryName"] = model.CountryName;
                    row["TypeDesc"] = model.TypeDesc;
                    if (model.TotalPrice.HasValue)
                    {
                        row["TotalPrice"] = model.TotalPrice.Value.ToString("0.00");
                    }
                    if (model.OffNum.HasValue)
                    {
                        row["OffNum"] = model.OffNum.ToString();
                    }
                    if (model.MoneyRate.HasValue)
                    {
                        row["MoneyRate"] = model.MoneyRate.Value.ToString("0.00");
                    }
                    if (model.GoodsNum.HasValue)
                    {
                        row["GoodsNum"] = model.GoodsNum.ToString();
                    }
                    row["TrackCode"] = model.TrackCode;
                    if (model.TotalWeight.HasValue)
                    {
                        row["TotalWeight"] = model.TotalWeight.Value.ToString("0");
                    }
                    if (model.PostFee.HasValue)
                    {
                        row["PostFee"] = model.PostFee.Value.ToString("0.00");
                    }
                    row["ErrorInfo"] = model.ErrorInfo;
                    row["PostName"] = model.PostName;
                    List<HW_GoodsInList> m1 = list1;
                    HW_GoodsInList m2 = m1.Find(delegate(HW_GoodsInList n)
                    {
                        return n.Id == model.Id;
                    }
                    );
                    if (m2 != null)
                    {
                        if (m2.Price.HasValue)
                        {
                            GoodsFee = m2.Price.Value * model.GoodsNum.Value;
                        }

                    }
                    row["GoodsFee"] = GoodsFee.ToString("0.00");

                    if (m2 != null)
                    {
                        if (m2.PostPrice.HasValue)
                        {
                            GNPostFee = m2.PostPrice.Value * model.GoodsNum.Value;
                        }

                    }
                    row["GNPostFee"] = GNPostFee.ToString("0.00");
                    if (model.FactMoney.HasValue)
                    {
                        row["FactMoney"] = (model.FactMoney.Value - GoodsFee - GNPostFee - PersonFee.Value).ToString("0.00");
                    }
                    row["PersonMoney"] = PersonFee.Value.ToString("f1");
                    List<TJ_SaleMoeny> m5 = list;
                    List<TJ_SaleMoeny> m4 = m5.FindAll(delegate(TJ_SaleMoeny n)
                    {
                        return n.PlatOrderCode == model.PlatOrderCode;
                    }
                        );
                    if (platcode != model.PlatOrderCode && m4 != null && m4.Count > 1)
                    {
                        DataRow row1 = dt.NewRow();
                        if (model.PostDate.HasValue)
                        {
                            row1["PostDate"] = model.PostDate.Value.ToString("yyyy/MM/dd");
                        }
                        row1["PlatOrderCode"] = model.PlatOrderCode;
                        row1["GoodsCode"] = "";
                        row1["GoodsName"] = "";
                        row1["CountryName"] = model.CountryName;
                        row1["TypeDesc"] = "";
                        if (model.TotalPrice.HasValue)
                        {
                            row1["TotalPrice"] = model.TotalPrice.Value.ToString("0.00");
                        }
                        if (model.OffNum.HasValue)
                        {
                            row1["OffNum"] = model.OffNum.ToString();
                        }
                        row1["GoodsNum"] = "";
                        row1["TrackCode"] = model.TrackCode;
                        if (model.TotalWeight.HasValue)
                        {
                            row1["TotalWeight"] = model.TotalWeight.Value.ToString("0");
                        }
                        if (model.MoneyRate.HasValue)
                        {
                            row1["MoneyRate"] = model.MoneyRate.Value.ToString("0.00");
                        }
                        row1["GoodsFee"] = "";
                        if (model.PostFee.HasValue)
                        {
                            row1["PostFee"] = model.PostFee.Value.ToString("0.00");
                        }
                        row1["GNPostFee"] = "";

                        // The header shows PersonFee as its labor fee and subtracts it from
                        // FactMoney, while the detail lines carry only their negative costs, so
                        // the order pays the fee once. Example: FactMoney 100 and PersonFee 2 give
                        // a header of 98; with lines -23 and -15 the order nets 60.
                        row1["PersonMoney"] = PersonFee.Value.ToString("f1");
                        if (model.FactMoney.HasValue)
                        {
                            row1["FactMoney"] = (model.FactMoney.Value - PersonFee.Value).ToString("0.00");
                        }

                        row1["ErrorInfo"] = model.ErrorInfo;
                        row1["PostName"] = model.PostName;
                        persontoal = persontoal + PersonFee.Value;
                        if (model.TotalPrice.HasValue)
                        {
                            price = price + model.TotalPrice.Value;
                        }
                        if (model.TotalWeight.HasValue)
                        {
                            weight = weight + model.TotalWeight.Value;
                        }
                        if (model.PostFee.HasValue)
                        {
                            postfee = postfee + model.PostFee.Value;
                        }
                        if (model.FactMoney.HasValue)
                        {
                            // factMoney takes the same FactMoney − PersonFee that the header
                            // shows, and persontoal above gains the fee once for the order.
                            factMoney = factMoney + (model.FactMoney.Value - PersonFee.Value);
                        }
                        dt.Rows.Add(row1);

                        row["PostDate"] = "";
                        row["CountryName"] = "";
                        row["TotalPrice"] = "";
                        row["MoneyRate"] = "";
                        row["OffNum"] = "";
                        row["TrackCode"] = "";
                        row["TotalWeight"] = "";

                        row["PersonMoney"] = "";


                        if (model.FactMoney.HasValue)
                        {
                            row["FactMoney"] = (new decimal(0) - GoodsFee - GNPostFee).ToString("0.00");
                        }



                        row["PostFee"] = "";


                        row["ErrorInfo"] = "";
                        row["PostName"] = "";
                    }
                    else if (platcode == model.PlatOrderCode)
                    {
                        row["PostDate"] = "";
                        row["CountryName"] = "";
                        row["TotalPrice"] = "";
                        row["OffNum"] = "";
                        row["MoneyRate"] = "";
                        row["TrackCode"] = "";
                        row["TotalWeight"] = "";
                        row["PersonMoney"] = "";

                        if (model.FactMoney.HasValue)
                        {
                            row["FactMoney"] = (new decimal(0) - GoodsFee - GNPostFee).ToString("0.00");
                        }
                        row["PostFee"] = "";
                        row["ErrorInfo"] = "";
                        row["PostName"] = "";
                    }
                    if (row["TotalPrice"] != null && row["TotalPrice"].ToString() != "")
                    {
                        price = price + model.TotalPrice.Value;
                    }
                    if (row["GoodsNum"] != null && row["GoodsNum"].ToString() != "")
                    {
                        num = num + model.GoodsNum.Value;
                    }
                    if (row["TotalWeight"] != null && row["TotalWeight"].ToString() != "")
                    {
                        weight = weight + model.TotalWeight.Value;
                    }
                    if (row["PostFee"] != null && row["PostFee"].ToString() != "")
                    {
                        postfee = postfee + model.PostFee.Value;
                    }
                    if (row["GoodsFee"] != null && row["GoodsFee"].ToString() != "")
                    {
                        goodsfee = goodsfee + GoodsFee;
                    }
                    if (row["FactMoney"] != null && row["FactMoney"].ToString() != "")
                    {
                        factMoney = factMoney + Convert.ToDecimal(row["FactMoney"]);
                    }
                    if (row["GNPostFee"] != null && row["GNPostFee"].ToString() != "")
                    {
                        gnpostfee = gnpostfee + GNPostFee;
                    }
                    if (row["PersonMoney"] != null && row["PersonMoney"].ToString() != "")
                    {
                        persontoal = persontoal + PersonFee.Value;
                    }
                    dt.Rows.Add(row);
                    platcode = model.PlatOrderCode;
                }
            }
            DataRow row2 = dt.NewRow();
            row2["TrackCode"] = "合计：";
            row2["TotalPrice"] = price.ToString("0.00");
            row2["GoodsNum"] = num.ToString();
            row2["TotalWeight"] = weight.ToString("0");
            row2["PersonMoney"] = persontoal.ToString("0");
            row2["PostFee"] = postfee.ToString("0.00");
            row2["GoodsFee"] = goodsfee.ToString("0.00");
            row2["GNPostFee"] = gnpostfee.ToString("0.00");
            row2["FactMoney"] = factMoney.ToString("0.00");
            dt.Rows.Add(row2);
            return dt.ToList<TJ_SaleMoenyString>();
        }
        [WebMethod(EnableSession = true)]
        public string ExcelOrderSaleMoneyNew(string ShopIds, decimal? PersonFee, DateTime? SDate, DateTime? EDate)
        {
            // Excel form of GetOrderSaleMoneyNew: same cost source and once-per-order labor fee on
            // headers, with the captions and column order of ExcelOrderSaleMoney. Only list is
            // tested for null here, so list1 must be non-null whenever list has rows.
            Pages.Login(Session);
            TradeData.DD_OrderData OrderData = new TradeData.DD_OrderData();
            if (!PersonFee.HasValue)
            {
                PersonFee = 2;
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<TJ_SaleMoeny> list = OrderData.GetOrderSaleMoney(SDate, EDate.Value.AddDays(1), ShopIds.TrimEnd(','), CompanyId);
            List<HW_GoodsInList> list1 = OrderData.GetBuyMoneyNew(SDate, EDate.Value.AddDays(1), ShopIds.TrimEnd(','), CompanyId);
            DataTable dt = new DataTable();
            dt.Columns.Add("PostDate", typeof(String));
            dt.Columns.Add("PlatOrderCode", typeof(String));
            dt.Columns.Add("GoodsCode", typeof(String));
            dt.Columns.Add("GoodsName", typeof(String));
            dt.Columns.Add("CountryName", typeof(String));
            dt.Columns.Add("TypeDesc", typeof(String));
            dt.Columns.Add("TotalPrice", typeof(String));
            dt.Columns.Add("MoneyRate", typeof(String));
            dt.Columns.Add("OffNum", typeof(String));
            dt.Columns.Add("GoodsNum", typeof(String));
            dt.Columns.Add("TrackCode", typeof(String));
            dt.Columns.Add("TotalWeight", typeof(String));
            dt.Columns.Add("PostFee", typeof(String));
            dt.Columns.Add("GoodsFee", typeof(String));
            dt.Columns.Add("PersonMoney", typeof(String));
            dt.Columns.Add("GNPostFee", typeof(String));
            dt.Columns.Add("FactMoney", typeof(String));
            dt.Columns.Add("ErrorInfo", typeof(String));
            dt.Columns.Add("PostName", typeof(String));
            decimal price = 0;
            int num = 0;
            decimal weight = 0;
            decimal postfee = 0;
            decimal goodsfee = 0;
            decimal factMoney = 0;
            decimal gnpostfee = 0;
            decimal persontoal = 0;
            if (list != null)
            {
                string platcode = "";
                foreach (TJ_SaleMoeny model in list)
                {
                    decimal GoodsFee = 0;
                    decimal GNPostFee = 0;
                    DataRow row = dt.NewRow();
                    if (model.PostDate.HasValue)
                    {
                        row["PostDate"] = model.PostDate.Value.ToString("yyyy/MM/dd");
                    }
                    row["PlatOrderCode"] = model.PlatOrderCode;
                    row["GoodsCode"] = model.GoodsCode;
                    row["GoodsName"] = model.GoodsName;
                    row["CountryName"] = model.CountryName;
                    row["TypeDesc"] = model.TypeDesc;
                    if (model.TotalPrice.HasValue)
                    {
                        row["TotalPrice"] = model.TotalPrice.Value.ToString("0.00");
                    }
                    if (model.OffNum.HasValue)
                    {
                        row["OffNum"] = model.OffNum.ToString();
                    }
                    if (model.MoneyRate.HasValue)
                    {
                        row["MoneyRate"] = model.MoneyRate.Value.ToString("0.00");
                    }
                    if (model.GoodsNum.HasValue)
                    {
                        row["GoodsNum"] = model.GoodsNum.ToString();
                    }
                    row["TrackCode"] = model.TrackCode;
                    if (model.TotalWeight.HasValue)
                    {
                        row["TotalWeight"] = model.TotalWeight.Value.ToString("0");
                    }
                    if (model.PostFee.HasValue)
                    {
                        row["PostFee"] = model.PostFee.Value.ToString("0.00");
                    }
                    row["ErrorInfo"] = model.ErrorInfo;
                    row["PostName"] = model.PostName;
                    List<HW_GoodsInList> m1 = list1;
                    // Cost lookup by Id as in the other sheets; with no matching purchase entry
                    // the line's GoodsFee and GNPostFee stay 0.
                    HW_GoodsInList m2 = m1.Find(delegate(HW_GoodsInList n)
                    {
                        return n.Id == model.Id;
                    }
                    );
                    if (m2 != null)
                    {
                        if (m2.Price.HasValue)
                        {
                            GoodsFee = m2.Price.Value * model.GoodsNum.Value;
                        }

                    }
                    row["GoodsFee"] = GoodsFee.ToString("0.00");

                    if (m2 != null)
                    {
                        if (m2.PostPrice.HasValue)
                        {
                            GNPostFee = m2.PostPrice.Value * model.GoodsNum.Value;
                        }

                    }
                    row["GNPostFee"] = GNPostFee.ToString("0.00");
                    if (model.FactMoney.HasValue)
                    {
                        row["FactMoney"] = (model.FactMoney.Value - GoodsFee - GNPostFee - PersonFee.Value).ToString("0.00");
                    }
                    row["PersonMoney"] = PersonFee.Value.ToString("f1");
                    List<TJ_SaleMoeny> m5 = list;
                    List<TJ_SaleMoeny> m4 = m5.FindAll(delegate(TJ_SaleMoeny n)
                    {
                        return n.PlatOrderCode == model.PlatOrderCode;
                    }
                        );
                    if (platcode != model.PlatOrderCode && m4 != null && m4.Count > 1)
                    {
                        DataRow row1 = dt.NewRow();
                        if (model.PostDate.HasValue)
                        {
                            row1["PostDate"] = model.PostDate.Value.ToString("yyyy/MM/dd");
                        }
                        row1["PlatOrderCode"] = model.PlatOrderCode;
                        row1["GoodsCode"] = "";
                        row1["GoodsName"] = "";
                        row1["CountryName"] = model.CountryName;
                        row1["TypeDesc"] = "";
                        if (model.TotalPrice.HasValue)
                        {
                            row1["TotalPrice"] = model.TotalPrice.Value.ToString("0.00");
                        }
                        if (model.OffNum.HasValue)
                        {
                            row1["OffNum"] = model.OffNum.ToString();
                        }
                        row1["GoodsNum"] = "";
                        row1["TrackCode"] = model.TrackCode;
                        if (model.TotalWeight.HasValue)
                        {
                            row1["TotalWeight"] = model.TotalWeight.Value.ToString("0");
                        }
                        if (model.MoneyRate.HasValue)
                        {
                            row1["MoneyRate"] = model.MoneyRate.Value.ToString("0.00");
                        }
                        row1["GoodsFee"] = "";
                        if (model.PostFee.HasValue)
                        {
                            row1["PostFee"] = model.PostFee.Value.ToString("0.00");
                        }
                        row1["GNPostFee"] = "";
                        // Header labor fee and profit follow GetOrderSaleMoneyNew: PersonFee is
                        // shown and subtracted once here for the whole order.
                        row1["PersonMoney"] = PersonFee.Value.ToString("f1");
                        if (model.FactMoney.HasValue)
                        {
                            row1["FactMoney"] = (model.FactMoney.Value-PersonFee.Value).ToString("0.00");
                        }
                        row1["ErrorInfo"] = model.ErrorInfo;
                        row1["PostName"] = model.PostName;
                        persontoal = persontoal + PersonFee.Value;
                        if (model.TotalPrice.HasValue)
                        {
                            price = price + model.TotalPrice.Value;
                        }
                        if (model.TotalWeight.HasValue)
                        {
                            weight = weight + model.TotalWeight.Value;
                        }
                        if (model.PostFee.HasValue)
                        {
                            postfee = postfee + model.PostFee.Value;
                        }
                        if (model.FactMoney.HasValue)
                        {
                            factMoney = factMoney + (model.FactMoney.Value - PersonFee.Value);
                        }
                        dt.Rows.Add(row1);
                        row["PostDate"] = "";
                        row["CountryName"] = "";
                        row["TotalPrice"] = "";
                        row["MoneyRate"] = "";
                        row["OffNum"] = "";
                        row["TrackCode"] = "";
                        row["TotalWeight"] = "";
                        row["PersonMoney"] = "";
                        if (model.FactMoney.HasValue)
                        {
                            row["FactMoney"] = (new decimal(0) - GoodsFee - GNPostFee).ToString("0.00");
                        }
                        row["PostFee"] = "";
                        row["ErrorInfo"] = "";
                        row["PostName"] = "";
                    }
                    else if (platcode == model.PlatOrderCode)
                    {
                        row["PostDate"] = "";
                        row["CountryName"] = "";
                        row["TotalPrice"] = "";
                        row["OffNum"] = "";
                        row["MoneyRate"] = "";
                        row["TrackCode"] = "";
                        row["TotalWeight"] = "";
                        row["PersonMoney"] = "";
                        if (model.FactMoney.HasValue)
                        {
                            row["FactMoney"] = (new decimal(0) - GoodsFee - GNPostFee).ToString("0.00");
                        }
                        row["PostFee"] = "";
                        row["ErrorInfo"] = "";
                        row["PostName"] = "";
                    }
                    if (row["TotalPrice"] != null && row["TotalPrice"].ToString() != "")
                    {
                        price = price + model.TotalPrice.Value;
                    }
                    if (row["GoodsNum"] != null && row["GoodsNum"].ToString() != "")
                    {
                        num = num + model.GoodsNum.Value;
                    }
                    if (row["TotalWeight"] != null && row["TotalWeight"].ToString() != "")
                    {
                        weight = weight + model.TotalWeight.Value;
                    }
                    if (row["PostFee"] != null && row["PostFee"].ToString() != "")
                    {
                        postfee = postfee + model.PostFee.Value;
                    }
                    if (row["GoodsFee"] != null && row["GoodsFee"].ToString() != "")
                    {
                        goodsfee = goodsfee + GoodsFee;
                    }
                    if (row["FactMoney"] != null && row["FactMoney"].ToString() != "")
                    {
                        factMoney = factMoney + Convert.ToDecimal(row["FactMoney"]);
                    }
                    if (row["GNPostFee"] != null && row["GNPostFee"].ToString() != "")
                    {
                        gnpostfee = gnpostfee + GNPostFee;
                    }
                    if (row["PersonMoney"] != null && row["PersonMoney"].ToString() != "")
                    {
                        persontoal = persontoal + PersonFee.Value;
                    }
                    dt.Rows.Add(row);
                    platcode = model.PlatOrderCode;
                }
            }
            DataRow row2 = dt.NewRow();
            row2["TrackCode"] = "合计：";
            row2["TotalPrice"] = price.ToString("0.00");
            row2["GoodsNum"] = num.ToString();
            row2["TotalWeight"] = weight.ToString("0");
            row2["PersonMoney"] = persontoal.ToString("0");
            row2["PostFee"] = postfee.ToString("0.00");
            row2["GoodsFee"] = goodsfee.ToString("0.00");
            row2["GNPostFee"] = gnpostfee.ToString("0.00");
            row2["FactMoney"] = factMoney.ToString("0.00");
            dt.Rows.Add(row2);
            // Same caption set and order as ExcelOrderSaleMoney, so both exports produce sheets
            // with identical columns.
            NetLibrary.ReportPrint.TableColumnCollection cols = new NetLibrary.ReportPrint.TableColumnCollection();
            cols.Add("PostDate", "发货时间", DbType.String, "");
            cols.Add("PlatOrderCode", "订单号", DbType.String, "");
            cols.Add("GoodsCode", "货物编号", DbType.String, "");
            cols.Add("GoodsName", "货物名称", DbType.String, "");
            cols.Add("CountryName", "国家", DbType.String, "");
            cols.Add("TypeDesc", "描述", DbType.String, "");
            cols.Add("OffNum", "运费折扣", DbType.String, "");
            cols.Add("TrackCode", "挂号", DbType.String, "");
            cols.Add("GoodsNum", "数量", DbType.String, "");
            cols.Add("TotalWeight", "重量", DbType.String, "");
            cols.Add("TotalPrice", "总价格", DbType.String, "");
            cols.Add("MoneyRate", "汇率", DbType.String, "");
            cols.Add("PostFee", "实际运费", DbType.String, "");
            cols.Add("GoodsFee", "进货价", DbType.String, "");
            cols.Add("GNPostFee", "国内运费", DbType.String, "");
            cols.Add("PersonMoney", "人工费", DbType.String, "");
            cols.Add("FactMoney", "最终利润", DbType.String, "");
            cols.Add("ErrorInfo", "异常", DbType.String, "");
            cols.Add("PostName", "发货方式", DbType.String, "");
            MicrosoftExcel exl = new MicrosoftExcel();
            return exl.Export(dt, cols);
        }
        [WebMethod(EnableSession = true)]
        public List<JC_ExpressPost> GetExpressOff()
        {
            // Returns the session company's express post entries, the records whose OffNum
            // SaveExpressOff writes back.
            Pages.Login(Session);
            TradeData.JC_ExpressCodeService Service = new JC_ExpressCodeService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<JC_ExpressPost> list = Service.GetExpressOff(CompanyId);
            return list;
        }
        [WebMethod(EnableSession = true)]
        public decimal GetPersonFee()
        {
            Pages.Login(Session);
            // Returns the company's stored labor fee, or 2 when the company is not found or has
            // none set; 2 is also the fallback the profit sheets use when PersonFee is not passed.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
           TradeModel.JC_Company Model = JC_CompanyService.GetModel(CompanyId);
           if (Model != null)
           {
               if (Model.PersonFee.HasValue)
               {
                   return Model.PersonFee.Value;
               }
           }
           return 2;
        }
        [WebMethod(EnableSession = true)]
        public void SaveExpressOff(List<JC_ExpressPost> list, decimal? PersonFee)
        {
            // Writes each entry's OffNum back by its ExpressPostID, one update call per entry in
            // list order; both values must be present on each entry since .Value is read. A null
            // list skips this part.
            Pages.Login(Session);
            TradeData.JC_ExpressCodeService Service = new JC_ExpressCodeService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            if (list != null)
            {
                foreach (JC_ExpressPost model in list)
                {
                    Service.UpdateExpressOff(model.ExpressPostID.Value, model.OffNum.Value);
                }
            }
            // A comparison with a null decimal? yields false, so a missing PersonFee is never
            // saved; any value above -1, including 0, replaces the company's fee, while -1 or
            // below leaves it as it is.
            if (PersonFee > -1 && PersonFee.HasValue)
            {
                JC_CompanyService.UpdatePersonFee(CompanyId, PersonFee.Value);
            }
        }
        private static string SqlEscape(string value)
        {
            // Doubles each single quote so the text can sit inside a quoted SQL literal built by
            // concatenation, e.g. it's becomes it''s; null becomes an empty string. The report
            // methods pass their text filters through it, while numeric filters are spliced as
            // integers.
            return value == null ? "" : value.Replace("'", "''");
        }
        /// <summary>
        /// 获取需要统计的表
        /// </summary>
        public string GetReport(DataTable dt,int ReportId)
        {
            // Renders a DataTable as HTML table rows shaped by the column definitions of report
            // ReportId: a header row, one row per data row with a leading sequence number, and a
            // totals row when a column is summed. Only <tr> markup is returned, with no enclosing
            // table. It carries no WebMethod attribute, so it is reached from the GetReportTable
            // methods, not from clients.
            Pages.Login(Session);
            BaseService service = new BaseService();
            JC_Report model1 = BaseService.GetReportModel(ReportId);
            List<JC_RepoartCols> cols = service.GetRepoartColsList(ReportId);
            // An empty string signals a missing report definition or column list; a null or empty
            // table still yields the header row.
            if (model1 == null || cols == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<tr class='HeaderStyle'><th>序号</th>");
            foreach (JC_RepoartCols model2 in cols)
            {
                // Column names and cell values pass through HttpUtility.HtmlEncode, so characters
                // such as < or & show as text rather than markup.
                sb.Append("<th>" + HttpUtility.HtmlEncode(model2.ColName) + "</th>");
            }
            sb.Append("</tr>");
            if (dt != null)
            {
                DataRow lastrow = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The first cell numbers rows from 1, while each data cell's rowtr attribute
                    // holds the 0-based row index and rowindex the 1-based position of its column
                    // in cols, so script can address any cell by row and column.
                    sb.Append("<tr class='DataGridRowStyle'><td>" + (i + 1).ToString() + "</td>");
                    int index = 1;
                    foreach (JC_RepoartCols col in cols)
                    {
                        // A defined column the query did not return still gets an empty cell,
                        // keeping each row aligned with the header.
                        if (!dt.Columns.Contains(col.ColValue))//判断列是否存在
                        {
                            sb.Append("<td rowindex='" + index + "' rowtr='" + i + "'></td>");
                            index++;
                            continue;
                        }
                        //列合计
                        if (col.IsSum == 1 && i == 0)
                        {
                            // Sums are computed once, while rendering the first row, with
                            // DataTable.Compute over the whole column; lastrow is a detached row
                            // from NewRow that only holds them and is not added to dt. int columns
                            // are summed as Int32 and dec as Decimal; other types marked IsSum get
                            // no value. With no data rows nothing is summed and no totals row
                            // appears.
                            if (lastrow == null)
                            {
                                lastrow = dt.NewRow();
                            }
                            if (col.ColType == "int")
                            {
                                lastrow[col.ColValue] = Convert.ToInt32(dt.Compute("sum(" + col.ColValue + ")", ""));
                            }
                            else if (col.ColType == "dec")
                            {
                                lastrow[col.ColValue] = Convert.ToDecimal(dt.Compute("sum(" + col.ColValue + ")", ""));
                            }
                        }
                        // The indexer returns DBNull.Value rather than null for an empty cell, so
                        // this branch is taken for such cells too and text columns render them as
                        // an empty string.
                        if (dt.Rows[i][col.ColValue] != null)
                        {
                            string color = "";
                            // Colour rules: "=" compares the cell's text with SValue exactly; ">"
                            // needs the value strictly between SValue and EValue; ">=" allows both
                            // ends. With SValue 10 and EValue 20, a cell of 20 is coloured under
                            // ">=" but not under ">". The numeric rules need the cell, SValue and
                            // EValue all convertible to decimal.
                            if (col.ContionType == "=" && dt.Rows[i][col.ColValue].ToString() == col.SValue)
                            {
                                color = col.ColColor;
                            }
                            else if (col.ContionType == ">" && Convert.ToDecimal(dt.Rows[i][col.ColValue]) > Convert.ToDecimal(col.SValue) && Convert.ToDecimal(dt.Rows[i][col.ColValue]) < Convert.ToDecimal(col.EValue))
                            {
                                color = col.ColColor;
                            }
                            else if (col.ContionType == ">=" && Convert.ToDecimal(dt.Rows[i][col.ColValue]) >= Convert.ToDecimal(col.SValue) && Convert.ToDecimal(dt.Rows[i][col.ColValue]) <= Convert.ToDecimal(col.EValue))
                            {
                                color = col.ColColor;
                            }
                            if (color != "")
                            {
                                // The colour becomes an inline style attribute; with no colour the
                                // tag gets only an extra space.
                                color = "style='color:" + color + "'";
                            }
                            string value = "";
                            // date1 shows the date only and date2 adds hours and minutes in
                            // 24-hour form; other types use the value's own ToString.
                            if (col.ColType == "date1")
                            {
                                DateTime Time = Convert.ToDateTime(dt.Rows[i][col.ColValue]);
                                value = Time.ToString("yyyy-MM-dd");
                            }
                            else if (col.ColType == "date2")
                            {
                                DateTime Time = Convert.ToDateTime(dt.Rows[i][col.ColValue]);
                                value = Time.ToString("yyyy-MM-dd HH:mm");
                            }
                            else
                            {
                                value = dt.Rows[i][col.ColValue].ToString();
                            }
                            sb.Append("<td " + color + " rowindex='" + index + "' rowtr='" + i + "'>" + HttpUtility.HtmlEncode(value) + "</td>");
                        }
                        else
                        {
                            sb.Append("<td rowindex='" + index + "' rowtr='" + i + "'></td>");
                        }
                        index++;
                    }
                    sb.Append("</tr>");
                }
                // The totals row puts 合计： (total) in the sequence column and, for each summed
                // column, the value held in lastrow; other columns and missing ones get empty
                // cells.
                int n = 0;
                if (lastrow != null)
                {
                    sb.Append("<tr class='DataGridRowStyle'><td>合计：</td>");
                    foreach (JC_RepoartCols col in cols)
                    {
                        if (!dt.Columns.Contains(col.ColValue))//判断列是否存在
                        {
                            sb.Append("<td></td>");
                        }
                        else
                        {
                            if (col.IsSum == 1 && lastrow[col.ColValue] != null)
                            {
                                if (n == 0)
                                {
                                    n = 1;
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(Convert.ToString(lastrow[col.ColValue])) + "</td>");
                                }
                                else
                                {
                                    sb.Append("<td>" + HttpUtility.HtmlEncode(Convert.ToString(lastrow[col.ColValue])) + "</td>");
                                }
                            }
                            else
                            {
                                sb.Append("<td></td>");
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// 店铺日销售统计报表
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetReportTable1(DateTime? InDate, int DeptId, int ShopId, int PlatId, string MoneyCode)
        {
            // Daily shop sales report (report 1) for the day InDate: per shop, the number of
            // orders with State above 0 and below 3 placed that day, their totals in USD and RMB
            // through the database functions MoneyUSDChange and MoneyChange, the average USD order
            // value, and that day's shop ratings. Department, platform and currency filters are
            // optional, MoneyCode "0" meaning all currencies. The session's CompanyId is read
            // here, and Pages.Login is reached only inside GetReport after the query has run.
            BaseService service = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string where = "";
            // Each optional filter adds an "and" clause to where, spliced into the inner query
            // right after the company test; ids are spliced as integers and added only when above
            // 0.
            if (DeptId > 0)
            {
                where = where + "  and b.DeptId=" + DeptId + " ";
            }
            if (PlatId > 0)
            {
                where = where + " and a.PlatId=" + PlatId + " ";
            }
            if (MoneyCode != "0")
            {
                where = where + " and a.MoneyCode='" + SqlEscape(MoneyCode) + "' ";
            }
            // DATEDIFF(day, …) = 0 selects rows on the same calendar day as InDate whatever their
            // time; the shop data join uses the same test and, being a left join, keeps shops with
            // no rating row, their rating cells empty. InDate is required since .Value is read,
            // and rows are ordered by order count ascending.
            string sql = @"select b.ShopName,a.OrderNum,a.USDMoney,a.RMBMoney,AvgPrice=a.USDMoney/a.OrderNum,c.GoodRate,c.ODR,c.DSRGoods,c.DSRService,c.DSRPost from (
select b.ShopId,OrderNum=COUNT(0),USDMoney=SUM(dbo.MoneyUSDChange(TotalPrice,a.MoneyCode,a.CompanyId)),RMBMoney=SUM(dbo.MoneyChange(TotalPrice,a.MoneyCode,a.CompanyId)) from DT_OrderInfo a
inner  join JC_Shop b on a.ShopId=b.ShopId
where  a.State>0 and a.CompanyId=" + CompanyId + where+" and a.State<3  and DATEDIFF(day,OrderDate,'" + InDate.Value.ToString("yyyy-MM-dd") + "')=0 group by b.ShopId)a"+@"
inner join JC_Shop b on a.ShopId=b.ShopId
left join JC_ShopData c on a.ShopId=c.ShopId and DATEDIFF(day,c.InDate,'" + InDate.Value.ToString("yyyy-MM-dd") + "')=0 order by a.OrderNum";
            DataTable dt = service.GetReportData(sql);
            // Report id 1 picks the column definitions GetReport applies; their ColValue names
            // must match the SQL aliases for cells to be filled.
            return GetReport(dt,1);
        }
        /// <summary>
        /// 获取报表列
        /// </summary>
        [WebMethod(EnableSession = true)]
        public  List<JC_RepoartCols> GetReportCols(int ReportId)
        {
            // Returns the column definitions of one report, the same list that GetReport and
            // GetExcelReport read for that id.
            Pages.Login(Session);
            BaseService service = new BaseService();
            List<JC_RepoartCols> list = service.GetRepoartColsList(ReportId);
            return list;
        }
        /// <summary>
        /// 销量统计表
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetReportTable2(DateTime? SDate, DateTime? EDate, int PlatId, string GoodsCode, int ShopId)
        {
            // Sales per goods variant (report 2): for each DetailId, the quantity sold, the number
            // of joined order lines and the order totals over orders with State above 0 and below
            // 3, with goods name, old code and type. OrderNum counts joined order lines, and
            // TotalPrice adds the order's TotalPrice once per such line.
            Pages.Login(Session);   
            BaseService service = new BaseService();
            // CompanyId is taken as text through ToString, so a missing session entry raises an
            // exception here instead of becoming 0 as with Convert.ToInt32 in other methods.
            string CompanyId=Session["CompanyId"].ToString();
            string where = "";
            if (PlatId > 0)
            {
                where = where + "  and d.PlatId=" + PlatId + " ";
            }
            if (ShopId > 0)
            {
                where = where + "  and d.ShopId=" + ShopId + " ";
            }
            // An empty GoodsCode means no goods filter; otherwise the value is matched exactly
            // against GoodsOldCode after SqlEscape.
            if (GoodsCode != "")
            {
                where = where + " and c.GoodsOldCode='" + SqlEscape(GoodsCode) + "' ";
            }
            if (SDate.HasValue)
            {
                where = where + " and d.Orderdate>='" + SDate.Value.ToString("yyyy-MM-dd") + "' ";
            }
            // Date filters are half-open: OrderDate at or after the start day and before the day
            // after EDate, so an end day D admits orders up to the midnight that ends D.
            if (EDate.HasValue)
            {
                where = where + " and d.Orderdate<'" + EDate.Value.AddDays(1).ToString("yyyy-MM-dd") + "' ";
            }
            // Grouping by goods and DetailId happens in the subquery; the outer joins only fetch
            // names and type for display, and no ORDER BY is given.
            string sql = @"
select c.GoodsName,c.GoodsOldCode,b.TypeCode,b.TypeDesc,a.GoodsNum,a.OrderNum,a.TotalPrice from (
select c.GoodsId,a.DetailId, GoodsNum=sum(a.GoodsNum),OrderNum=COUNT(0),TotalPrice=Sum(d.TotalPrice) from DT_OrderGoods a
inner join DT_OrderInfo d on a.OrderId=d.OrderId
inner  join HW_GoodsDetail b on a.DetailId=b.DetailId
inner join HW_GoodsInfo c on b.GoodsId=c.GoodsId
where d.CompanyId="+CompanyId+where+" and d.State>0 and d.State<3 group by c.GoodsId,a.DetailId)a"+@"
inner join HW_GoodsDetail b on a.DetailId=b.DetailId
inner join HW_GoodsInfo c on a.GoodsId=c.GoodsId
";
            DataTable dt = service.GetReportData(sql);
            return GetReport(dt,2);
        }
        /// <summary>
        /// 回头客户统计表
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetReportTable3(DateTime? SDate, DateTime? EDate, int? SNum, int? ENum, int PlatId, int ShopId)
        {
            // Repeat customer report (report 3): groups qualifying orders by receiver mail,
            // customer id and receiver name, skipping null or empty mails, and lists each group's
            // order count and total, most orders first. SNum and ENum bound the count after
            // grouping.
            Pages.Login(Session);   
            BaseService service = new BaseService();
            if (!SNum.HasValue)
            {
                // SNum is defaulted to 0 first, so where1 opens with " where OrderNum>=…" on every
                // call; that puts a WHERE keyword before the "and" added for ENum. With SNum 0
                // every group passes the lower bound.
                SNum = 0;
            }
            string CompanyId=Session["CompanyId"].ToString();
            string where = "";
            string where1 = "";
            if (PlatId > 0)
            {
                where = where + "  and a.PlatId=" + PlatId + " ";
            }
            if (ShopId > 0)
            {
                where = where + "  and a.ShopId=" + ShopId + " ";
            }
            if (SDate.HasValue)
            {
                where = where + " and a.Orderdate>='" + SDate.Value.ToString("yyyy-MM-dd") + "' ";
            }
            if (EDate.HasValue)
            {
                where = where + " and a.Orderdate<'" + EDate.Value.AddDays(1).ToString("yyyy-MM-dd") + "' ";
            }
            if (SNum.HasValue)
            {
                where1 = where1 + " where  OrderNum>=" + SNum + " ";
            }
            if (ENum.HasValue)
            {
                where1 = where1 + " and OrderNum<=" + ENum + " ";
            }
            // where filters the orders before grouping, while where1 applies to the grouped
            // OrderNum in the outer select.
            string sql = @"select * from (
select b.RevMail,b.CustomID,b.RevName,OrderNum=COUNT(0),TotalPrice=SUM(a.TotalPrice) from DT_OrderInfo a
inner join DT_OrderXXInfo b on a.OrderId=b.OrderId
where a.State>0 and a.State<3 and a.CompanyId="+CompanyId+where+" and b.RevMail is not null and b.RevMail<>''"+@"
group by  b.RevMail,b.CustomID,b.RevName)a  " + where1 + @"  order by OrderNum desc
";
            DataTable dt = service.GetReportData(sql);
            return GetReport(dt, 3);
        }
        /// <summary>
        /// 热销统计表
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetReportTable4(DateTime? SDate, DateTime? EDate, string Supplier, string GoodsCode, int PlatId, int ShopId)
        {
            // Best-seller report (report 4): quantity sold and number of order lines per goods
            // variant, with code, name, type, supplier, supplier code, price and stock left,
            // sorted by quantity descending. LeftNum is GoodsNum + GoodsInNum − GoodsPlanNum, e.g.
            // 50 on hand, 20 incoming and 30 planned give 40.
            Pages.Login(Session);   
            BaseService service = new BaseService();
            string CompanyId=Session["CompanyId"].ToString();
            string where = "";
            string where1 = "";
            if (PlatId > 0)
            {
                where = where + "  and b.PlatId=" + PlatId + " ";
            }
            if (ShopId > 0)
            {
                where = where + "  and b.ShopId=" + ShopId + " ";
            }
            if (SDate.HasValue)
            {
                where = where + " and b.Orderdate>='" + SDate.Value.ToString("yyyy-MM-dd") + "' ";
            }
            if (EDate.HasValue)
            {
                where = where + " and b.Orderdate<'" + EDate.Value.AddDays(1).ToString("yyyy-MM-dd") + "' ";
            }
            // where filters orders inside the grouped subquery and where1 filters goods after the
            // join; where1 starts with WHERE from whichever of GoodsCode or Supplier comes first
            // and the second joins with and. Supplier matches anywhere inside SupplierId through
            // LIKE '%…%', and since SqlEscape only doubles quotes, % or _ in it still act as LIKE
            // wildcards.
            if (GoodsCode!="")
            {
                where1 = where1 + " where d.GoodsOldCode='" + SqlEscape(GoodsCode) + "' ";
            }
            if (where1 != "" && Supplier != "")
            {
                where1 = where1 + " and d.SupplierId like '%" + SqlEscape(Supplier) + "%' ";
            }
            else if (where1 == "" && Supplier != "")
            {
                where1 = where1 + " where d.SupplierId like '%" + SqlEscape(Supplier) + "%' ";
            }
            
            
            // a.DetailId>0 drops order lines not tied to a goods variant. GoodsNum in the output
            // comes from the grouped subquery through a.*, while c.GoodsNum inside LeftNum is the
            // variant's stock figure.
            string sql = @"select d.GoodsOldCode,d.GoodsName,c.TypeDesc,a.*,LeftNum=c.GoodsNum+c.GoodsInNum-c.GoodsPlanNum,Supplier=d.SupplierId,d.GoodsSupplyCode,c.Price from (
select  a.DetailId,GoodsNum=SUM(a.GoodsNum),OrderNum=COUNT(0) from DT_OrderGoods a
inner join DT_OrderInfo b on a.OrderId=b.OrderId
where b.State>0 and b.State<3 and b.CompanyId="+CompanyId+where+" and a.DetailId>0"+@"
group by a.DetailId)a
inner join HW_GoodsDetail c on a.DetailId=c.DetailId
inner join HW_GoodsInfo d on c.GoodsId=d.GoodsId "+ where1+" order by a.GoodsNum desc";
            DataTable dt = service.GetReportData(sql);
            return GetReport(dt,4);
        }
        /// <summary>
        /// 回款统计
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetReportTable6(DateTime? SDate, DateTime? EDate, string Reason1, string Reason2, string Reason3, int DeptId, int PlatId, int ShopId)
        {
            // Money-back report (report 6): lists each DT_OrderSaleBack record with BackMoney set,
            // with department, shop and platform order code, filtered by department, platform,
            // shop, back date range and up to three reason codes. No ORDER BY is given, so row
            // order is left to the database.
            Pages.Login(Session);  
            BaseService service = new BaseService();
            string CompanyId=Session["CompanyId"].ToString();
            string where = "";
            if (DeptId > 0)
            {
                where = where + "  and c.DeptId=" + DeptId + " ";
            }
            if (PlatId > 0)
            {
                where = where + "  and b.PlatId=" + PlatId + " ";
            }
            if (ShopId > 0)
            {
                where = where + "  and b.ShopId=" + ShopId + " ";
            }
            if (SDate.HasValue)
            {
                where = where + " and a.BackDate>='" + SDate.Value.ToString("yyyy-MM-dd") + "' ";
            }
            if (EDate.HasValue)
            {
                where = where + " and a.BackDate<'" + EDate.Value.AddDays(1).ToString("yyyy-MM-dd") + "' ";
            }
            // A reason value of "0" means any reason; any other value is matched exactly against
            // its own reason column after SqlEscape.
            if (Reason1 != "0")
            {
                where = where + " and a.BackReason1='" + SqlEscape(Reason1) + "' ";
            } 
            if (Reason2 != "0")
            {
                where = where + " and a.BackReason2='" + SqlEscape(Reason2) + "' ";
            }
            if (Reason3 != "0")
            {
                where = where + " and a.BackReason3='" + SqlEscape(Reason3) + "' ";
            }
            string sql = @"select d.DeptName,c.ShopName,b.PlatOrderCode,a.BackDate,a.InDate,a.BackMoney,a.BackType,a.BackMoneyCode,a.BackReason1,a.BackReason2,a.BackReason3,a.BackRemark,a.ImageIds from DT_OrderSaleBack a
inner join DT_OrderInfo  b on a.OrderId=b.OrderId
inner join JC_Shop c on b.ShopId=c.ShopId
inner join JC_DepartMent d on c.DeptId=d.DeptId
where b.CompanyId="+CompanyId+where+@" and a.BackMoney  is not null
";
            DataTable dt = service.GetReportData(sql);
            return GetReport(dt, 6);
        }
       /// <summary>
        /// 缺货统计
       /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetReportTable8(DateTime? SDate, DateTime? EDate, string Supplier, string GoodsCode, int PlatId, int ShopId)
        {
            // Shortage report (report 8): for orders with State 1, sums ordered quantity per shop
            // and variant where the variant's stock figure GoodsNum + GoodsInNum − GoodsPlanNum is
            // below 0, e.g. 5 on hand, 0 incoming and 8 planned give −3 and qualify. Dates filter
            // on the order's InDate.
            Pages.Login(Session); 
            BaseService service = new BaseService();
            string CompanyId=Session["CompanyId"].ToString();
            string where = "";
            string where1 = "";
            if (PlatId > 0)
            {
                where = where + "  and b.PlatId=" + PlatId + " ";
            }
            if (ShopId > 0)
            {
                where = where + "  and b.ShopId=" + ShopId + " ";
            }
            if (SDate.HasValue)
            {
                where = where + " and b.InDate>='" + SDate.Value.ToString("yyyy-MM-dd") + "' ";
            }
            if (EDate.HasValue)
            {
                where = where + " and b.InDate<'" + EDate.Value.AddDays(1).ToString("yyyy-MM-dd") + "' ";
            }
            // Alias b means DT_OrderInfo in the inner query, where the where clauses go, but
            // HW_GoodsInfo in the outer query, where where1 goes, so GoodsOldCode and SupplierId
            // are read from goods info.
            if (GoodsCode != "")
            {
                where1 = where1 + " where b.GoodsOldCode='" + SqlEscape(GoodsCode) + "' ";
            }
            if (where1 != "" && Supplier != "")
            {
                where1 = where1 + " and b.SupplierId like '%" + SqlEscape(Supplier) + "%' ";
            }
            else if (where1 == "" && Supplier != "")
            {
                where1 = where1 + " where b.SupplierId like '%" + SqlEscape(Supplier) + "%' ";
            }

            // Grouping is per shop and variant; the outer joins add goods name, code, supplier,
            // type and shop name before where1 is applied.
            string sql = @"select d.ShopName,b.GoodsOldCode,b.GoodsName,a.GoodsNum,Supplier=b.SupplierId,c.TypeDesc from (
select  b.ShopId,a.DetailId,GoodsNum=SUM(a.GoodsNum) from DT_OrderGoods a
inner join DT_OrderInfo b on a.OrderId=b.OrderId
inner join HW_GoodsDetail c on a.DetailId=c.DetailId
where b.CompanyId=" + CompanyId + where + " and b.State=1 and c.GoodsNum+c.GoodsInNum-c.GoodsPlanNum<0" + @"  group by b.ShopId,a.DetailId)a
inner  join HW_GoodsDetail c on a.DetailId=c.DetailId
inner join HW_GoodsInfo b on c.GoodsId=b.GoodsId
inner join JC_Shop d on a.ShopId=d.ShopId " + where1;
            DataTable dt = service.GetReportData(sql);
            return GetReport(dt,8);
        }
        /// <summary>
        /// SKU销量统计
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetReportTable10(DateTime? Date1, DateTime? SDate, DateTime? EDate, int PlatId, int ShopId)
        {
            // SKU sales report (report 10): per goods item, order-line count and total on the
            // single day Date1, beside the count, total and daily average over SDate to EDate.
            // where holds the platform, shop and Date1 filters for the day part, and where1 the
            // platform, shop and range filters for the range part.
            Pages.Login(Session); 
            BaseService service = new BaseService();
            string CompanyId=Session["CompanyId"].ToString();
            string where = "";
            string where1 = "";
            if (PlatId > 0)
            {
                where = where + "  and b.PlatId=" + PlatId + " ";
                where1 = "  and b.PlatId=" + PlatId + " ";
            }
            if (ShopId > 0)
            {
                where = where + "  and b.ShopId=" + ShopId + " ";
                where1 = where1 + "  and b.ShopId=" + ShopId + " ";
            }
            if (Date1.HasValue)
            {
                where = where + " and datediff(day,b.OrderDate,'" + Date1.Value.ToString("yyyy-MM-dd") + "')=0 ";
            }
            if (SDate.HasValue)
            {
                where1 = where1 + " and b.OrderDate>='" + SDate.Value.ToString("yyyy-MM-dd") + "' ";
            }
            if (EDate.HasValue)
            {
                where1 = where1 + " and b.OrderDate<'" + EDate.Value.AddDays(1).ToString("yyyy-MM-dd") + "' ";
            }
            // Both range ends are required for the divisor: state1 is the whole days between SDate
            // and EDate, raised to 1 when smaller, so a 7-day gap gives 7 and equal dates give 1.
            // COUNT(0)/7 is integer division in T-SQL, so 20 lines average 2.
            TimeSpan time1 = EDate.Value - SDate.Value;
            int state1 = time1.Days;
            if (state1 < 1)
            {
                state1 = 1;
            }
            // The left join keeps goods sold on Date1 even without orders in the range, and isnull
            // turns their range figures into 0; goods with range sales but none on Date1 are not
            // listed, since the day part drives the join.
            string sql = @"select a.*,AvgOrderNum=isnull(b.AvgOrderNum,0),OrderNum1=isnull(b.OrderNum,0),TotalPrice1=isnull(b.TotalPrice,0) from (
select   d.GoodsId,d.GoodsOldCode,OrderNum=COUNT(0),TotalPrice=SUM(b.TotalPrice) from DT_OrderGoods a
inner join DT_OrderInfo  b on a.OrderId=b.OrderId
inner join HW_GoodsDetail c on a.DetailId=c.DetailId
inner join HW_GoodsInfo d on c.GoodsId=d.GoodsId
where b.CompanyId=" + CompanyId + where + @" and  b.State>0 and b.State<3 and a.DetailId>0 group by d.GoodsId,d.GoodsOldCode
)a 

left join (
select   d.GoodsId,d.GoodsOldCode,OrderNum=COUNT(0),TotalPrice=SUM(b.TotalPrice),AvgOrderNum=COUNT(0)/" + state1 + " from DT_OrderGoods a" + @"
inner join DT_OrderInfo  b on a.OrderId=b.OrderId
inner join HW_GoodsDetail c on a.DetailId=c.DetailId
inner join HW_GoodsInfo d on c.GoodsId=d.GoodsId
where b.CompanyId=" + CompanyId + where1 + @" and b.State>0 and b.State<3 and a.DetailId>0
 group by d.GoodsId,d.GoodsOldCode)b on a.GoodsId=b.GoodsId";
            DataTable dt = service.GetReportData(sql);

            return GetReport(dt,10);
        }
        /// <summary>
        /// Excel 生成店铺日销售统计
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetReportExcel(DateTime? InDate)
        {
            // Excel form of the daily shop sales for InDate, using report 1's definitions through
            // GetExcelReport. Its query differs from GetReportTable1: USDMoney is the plain sum of
            // TotalPrice, RMBMoney converts each TotalPrice as USD, and there are no department,
            // platform or currency filters and no AvgPrice column.
            BaseService service = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string sql = @"select b.ShopName,a.OrderNum,a.USDMoney,a.RMBMoney,c.GoodRate,c.ODR,c.DSRGoods,c.DSRService,c.DSRPost from (
select b.ShopId,OrderNum=COUNT(0),USDMoney=SUM(TotalPrice),RMBMoney=(SUM(dbo.MoneyChange(TotalPrice,'USD',a.CompanyId))) from DT_OrderInfo a
inner  join JC_Shop b on a.ShopId=b.ShopId
where a.State>0 and a.State<3 and a.CompanyId=" + CompanyId + " and DATEDIFF(day,OrderDate,'" + InDate.Value.ToString("yyyy-MM-dd") + "')=0 group by b.ShopId)a" + @"
inner join JC_Shop b on a.ShopId=b.ShopId
left join JC_ShopData c on a.ShopId=c.ShopId and DATEDIFF(day,c.InDate,'" + InDate.Value.ToString("yyyy-MM-dd") + "')=0 order by a.OrderNum";
            DataTable dt = service.GetReportData(sql);
            // Report 1's definitions here apply to a table without AvgPrice, so a summed or
            // exported AvgPrice column would have no data column to read.
            return GetExcelReport(dt,1);
        }
        /// <summary>
        /// 获取需要统计的表
        /// </summary>
        public string GetExcelReport(DataTable dt, int ReportId)
        {
            // Exports a query table to Excel by the column definitions of ReportId: columns with
            // IsExcel 1 become export columns under their ColName caption, and a totals row is
            // appended to dt itself, so the caller's table gains one row. An empty string is
            // returned when the report, its columns or the table is missing.
            Pages.Login(Session);
            BaseService service = new BaseService();
            NetLibrary.ReportPrint.TableColumnCollection cols = new NetLibrary.ReportPrint.TableColumnCollection();
            JC_Report model1 = BaseService.GetReportModel(ReportId);
            List<JC_RepoartCols> cols1 = service.GetRepoartColsList(ReportId);
            if (model1 == null || cols1 == null||dt==null)
            {
                return "";
            }
            DataRow lastrow = null;
            int n = 0;
            // Each summed or labelled column must exist in dt, since Compute and the lastrow
            // indexer use its ColValue without the Contains test GetReport makes; int sums go in
            // as Int32 and dec sums as Decimal.
            foreach (JC_RepoartCols col in cols1)
            {
                if(col.IsExcel==1){
                  cols.Add(col.ColValue, col.ColName, DbType.String, "");
               }
                //列合计
              if (col.IsSum == 1)
              {
                  if (lastrow == null)
                  {
                      lastrow = dt.NewRow();
                  }
                  if (col.ColType == "int")
                  {
                      lastrow[col.ColValue] = Convert.ToInt32(dt.Compute("sum(" + col.ColValue + ")", ""));
                  }
                  else if (col.ColType == "dec")
                  {
                      lastrow[col.ColValue] = Convert.ToDecimal(dt.Compute("sum(" + col.ColValue + ")", ""));
                  }
              }else if(n==0 && col.ColType == "str"){
                   // The first non-summed column of type str, in definition order, receives the
                   // label 合计： (total), and n keeps later str columns from taking it; a summed
                   // column never carries the label.
                   if (lastrow == null)
                   {
                       lastrow = dt.NewRow();
                   }
                   lastrow[col.ColValue] ="合计："; 
                   n = 1;
              }
            }
            // lastrow exists only if at least one column is summed or labelled; without it the
            // export holds just the data rows.
            if (lastrow != null)
            {
                dt.Rows.Add(lastrow);
            }
            MicrosoftExcel exl = new MicrosoftExcel();
            // Columns without IsExcel 1 are left out of the sheet even when dt holds them or they
            // were summed.
            return exl.Export(dt, cols);
            
        }
        /// <summary>
        /// 获取报表列表
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<JC_Report> GetReportList()
        {
            // Returns the report definitions through BaseService; no company id is passed to the
            // call.
            Pages.Login(Session);
            BaseService service = new BaseService();
            return service.GetReportList();
        }
        #endregion
    }
}
