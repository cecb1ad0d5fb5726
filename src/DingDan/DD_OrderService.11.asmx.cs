/*
 * Exposes session-bound web methods for one company's orders. They export shipping lists for a
 * post channel to Excel, push tracking codes back to AliExpress (through AlibabaApi), Wish and
 * eBay, save spare orders with their detail lines, and batch-update order states. Nearly every
 * method calls Pages.Login(Session) first and then reads CompanyId and, where it logs, UserId from
 * the session. The export method reads CompanyId without that call. Database work goes through
 * DD_OrderData and BaseService, and the marketplace calls take their credentials from the JC_Shop
 * record of each order's shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using TradeModel;
using TradeData;
using NetLibrary;
using NetLibrary.ReportPrint;
using NetLibrary.OnlineTrade;
namespace TradeManage.DingDan
{
    public partial class DD_OrderService : System.Web.Services.WebService
    {

        /// <summary>
        /// Builds an Excel export of one post channel's orders for a date range and returns
        /// whatever MicrosoftExcel.Export or ExportTwo return. If GetPostExcelTempDetail has
        /// template rows for PostId, the template decides the columns. Otherwise a fixed layout is
        /// picked by PostId. Two-sheet exports use a second column collection for the second sheet.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string ExcelPostDataNew(DateTime? SDate, DateTime? EDate, int PostId)
        {
            DD_OrderData orderData =new DD_OrderData();
            // Convert.ToInt32 turns a missing session value (null) into 0, so with no session the
            // data queries run with CompanyId 0.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // An open end date becomes the request time. SDate gets no default, and every query
            // below reads SDate.Value.
            if (EDate == null)
            {
                EDate = DateTime.Now;
            }
            System.Collections.Generic.List<TradeModel.DT_PostExcelTempDetail> tempDetailList
                = orderData.GetPostExcelTempDetail(PostId);
            // Template path: it needs at least one template row. A null or empty template falls
            // through to the fixed layouts by PostId.
            if (tempDetailList != null && tempDetailList.Count > 0)
            {
                // One DataTable feeds both sheets on this path. The template only picks which of
                // its columns, plus added constant columns, appear on each sheet.
                DataTable dt = orderData.GetPostDataOrderNew(CompanyId, PostId, SDate.Value, EDate.Value);
                TableColumnCollection tableColumns = new TableColumnCollection();
                TableColumnCollection tableColumnDetails = new TableColumnCollection();
                // Each template row is routed by PageNo. Page 1 goes to tableColumns (first sheet)
                // and page 2 to tableColumnDetails (second sheet). A ColValue of "0" marks a
                // constant column; any other ColValue names an existing column of dt. Rows whose
                // PageNo is null or neither 1 nor 2 add no column. The IndexNo check still runs
                // for them.
                foreach (var tempDetail in tempDetailList)
                {
                    // IndexNo is added only once, even if several template rows ask for it, and is
                    // numbered from 1 in row order. A table of 3 rows gets 1, 2, 3. The int values
                    // are stored into a string column.
                    if (tempDetail.ColValue == "IndexNo" && dt.Columns.Contains("IndexNo") == false)
                    {
                        dt.Columns.Add("IndexNo", typeof(string));
                        for (int k = 0; k < dt.Rows.Count; k++)
                        {
                            dt.Rows[k]["IndexNo"] = k + 1;
                        }
                    }
                    // Page-1 data column: the header text ColName is shown over dt's existing
                    // column ColValue.
                    if (tempDetail.PageNo != null && tempDetail.PageNo == 1 &&
                        tempDetail.ColValue != "0")
                    {
                        tableColumns.Add(tempDetail.ColValue,
                            tempDetail.ColName, System.Data.DbType.String, "");
                    }
                    else
                    {
                        // Page-1 constant column: a new column is named by the template row's Id
                        // and every row gets the same ColData. If the same Id appears twice,
                        // DataColumnCollection.Add throws DuplicateNameException.
                        if (tempDetail.PageNo != null && tempDetail.PageNo == 1 &&
                            tempDetail.ColValue == "0")
                        {
                            // Using the Id as the column name keeps two constant columns apart
                            // even when their ColName headers match.
                            dt.Columns.Add(tempDetail.Id.ToString(), typeof(string));
                            foreach (System.Data.DataRow row in dt.Rows)
                            {
                                row[tempDetail.Id.ToString()] = tempDetail.ColData;
                            }
                            tableColumns.Add(tempDetail.Id.ToString(),
                               tempDetail.ColName, System.Data.DbType.String, "");
                        }
                        else
                        {
                            // Page-2 rows mirror the page-1 handling but go into the second
                            // sheet's column collection.
                            if (tempDetail.PageNo != null && tempDetail.PageNo == 2
                                && tempDetail.ColValue != "0")
                            {
                                tableColumnDetails.Add(tempDetail.ColValue,
                                   tempDetail.ColName, System.Data.DbType.String, "");
                            }
                            else if (tempDetail.PageNo != null && tempDetail.PageNo == 2 &&
                              tempDetail.ColValue == "0")
                            {
                                // Page-2 constant column, filled the same way as the page-1 one.
                                // The added column exists on dt for both sheets but is only listed
                                // for the second.
                                dt.Columns.Add(tempDetail.Id.ToString(), typeof(string));
                                foreach (System.Data.DataRow row in dt.Rows)
                                {
                                    row[tempDetail.Id.ToString()] = tempDetail.ColData;
                                }
                                tableColumnDetails.Add(tempDetail.Id.ToString(),
                                  tempDetail.ColName, System.Data.DbType.String, "");
                            }
                        }
                    }
                }
                {
                    MicrosoftExcel excel = new MicrosoftExcel();
                    // With no page-2 columns the result is a single sheet. Otherwise ExportTwo
                    // gets the same dt twice, so both sheets list the same rows with different
                    // column sets.
                    if (tableColumnDetails.Count == 0)
                    {
                        return excel.Export(dt, tableColumns);
                    }
                    else
                    {
                        return excel.ExportTwo(dt, dt, tableColumns, tableColumnDetails);
                    }
                }
            }
            else
            {
                {
                    // Fixed layouts by PostId, checked in this order: 4, then 2–3, then 71/72,
                    // then 73, then 74. Any other PostId gets the generic single-sheet layout at
                    // the end.
                    if (PostId == 4)
                    {
                        // PostId 4 reads GetNJPostDataOrder and exports a short single-sheet list.
                        // The second argument of each Add is the Chinese header shown in Excel.
                        DataTable dt = orderData.GetNJPostDataOrder(CompanyId, PostId,
                            SDate.Value, EDate.Value);
                        TableColumnCollection tableColumns = new TableColumnCollection();
                        tableColumns.Add("TrackCode", "运单号", System.Data.DbType.String, "");
                        tableColumns.Add("TotalWeight", "重量", System.Data.DbType.String, "");
                        tableColumns.Add("RevName", "收件人", System.Data.DbType.String, "");
                        tableColumns.Add("RevCity", "收件城市", System.Data.DbType.String, "");
                        tableColumns.Add("CountryName", "收件国家", System.Data.DbType.String, "");
                        tableColumns.Add("RevAddr", "收件地址", System.Data.DbType.String, "");
                        tableColumns.Add("RevPostCode", "收件邮编", System.Data.DbType.String, "");
                        tableColumns.Add("RevPhone", "收件电话", System.Data.DbType.String, "");
                        tableColumns.Add("GoodsName", "物品描述", System.Data.DbType.String, "");
                        MicrosoftExcel excel = new MicrosoftExcel();
                        return excel.Export(dt, tableColumns);
                    }
                    else
                    {
                        // PostId 2 or 3 reads a DataSet. Table 0 feeds the first sheet of
                        // order-level rows and table 1 the second sheet of goods lines. Both
                        // sheets begin with TrackCode, so each goods line can be matched back to
                        // its order row.
                        if (PostId >= 2 && PostId < 4)
                        {
                            DataSet ds = orderData.GetPostDataOrderXB(CompanyId, PostId,
                                SDate.Value, EDate.Value);
                            TableColumnCollection tableColumns = new TableColumnCollection();

                            tableColumns.Add("TrackCode", "条形码", System.Data.DbType.String, "");
                            tableColumns.Add("CountryName", "寄达国家（中文）", System.Data.DbType.String, "");
                            tableColumns.Add("RevCountry", "寄达国家（英文）", System.Data.DbType.String, "");
                            tableColumns.Add("RevProvince", "州名", System.Data.DbType.String, "");
                            tableColumns.Add("RevCity", "城市名", System.Data.DbType.String, "");
                            tableColumns.Add("RevAddr", "收件人详细地址", System.Data.DbType.String, "");
                            tableColumns.Add("RevName", "收件人姓名", System.Data.DbType.String, "");
                            tableColumns.Add("RevPhone", "收件人电话", System.Data.DbType.String, "");
                            tableColumns.Add("SendName", "寄件人姓名", System.Data.DbType.String, "");
                            tableColumns.Add("Phone", "寄件人电话", System.Data.DbType.String, "");
                            tableColumns.Add("EnglishAddress", "寄件人详细地址（英文）", System.Data.DbType.String, "");
                            tableColumns.Add("GoodsType", "内件类型代码", System.Data.DbType.String, "");
                            tableColumns.Add("RevPostCode", "邮编", System.Data.DbType.String, "");

                            TableColumnCollection tableColumnDetails = new TableColumnCollection();
                            tableColumnDetails.Add("TrackCode", "运单码", System.Data.DbType.String, "");
                            tableColumnDetails.Add("GoodsName", "货物中文名称", System.Data.DbType.String, "");
                            // The field name GoodsEnglisgName is spelled as given and must match
                            // the column name that GetPostDataOrderXB returns.
                            tableColumnDetails.Add("GoodsEnglisgName", "货物英文名称", System.Data.DbType.String, "");
                            tableColumnDetails.Add("GoodsNum", "数量", System.Data.DbType.String, "");
                            tableColumnDetails.Add("Weight", "单件重量", System.Data.DbType.String, "");
                            tableColumnDetails.Add("Price", "单价", System.Data.DbType.String, "");
                            tableColumnDetails.Add("CN", "原产地", System.Data.DbType.String, "");
                            MicrosoftExcel excel = new MicrosoftExcel();
                            return excel.ExportTwo(ds.Tables[0], ds.Tables[1], tableColumns, tableColumnDetails);
                        }
                        else
                        {
                            // PostIds 71 and 72 share GetNJPostDataOrder with PostId 4 but export
                            // a wider single sheet.
                            if (PostId == 71 || PostId == 72)
                            {
                                DataTable dt = orderData.GetNJPostDataOrder(CompanyId, PostId,
                                    SDate.Value, EDate.Value);

                                TableColumnCollection tableColumns = new TableColumnCollection();
                                tableColumns.Add("postname", "快递类别", System.Data.DbType.String, "");
                                tableColumns.Add("CompanyName", "客户名称", System.Data.DbType.String, "");
                                tableColumns.Add("OrderCode", "内部单号", System.Data.DbType.String, "");
                                tableColumns.Add("TrackCode", "转运号码", System.Data.DbType.String, "");
                                tableColumns.Add("CountryName", "目的地", System.Data.DbType.String, "");
                                tableColumns.Add("RevName", "收件人", System.Data.DbType.String, "");
                                tableColumns.Add("RevCompany", "收件单位", System.Data.DbType.String, "");
                                tableColumns.Add("RevAddr", "收件地址", System.Data.DbType.String, "");
                                tableColumns.Add("RevPostCode", "收件邮编", System.Data.DbType.String, "");
                                tableColumns.Add("RevCity", "收件城市", System.Data.DbType.String, "");
                                tableColumns.Add("RevProvince", "收件州省", System.Data.DbType.String, "");
                                tableColumns.Add("RevPhone", "收件电话", System.Data.DbType.String, "");
                                tableColumns.Add("RevCountry", "收件国家", System.Data.DbType.String, "");
                                tableColumns.Add("GoodsName", "物品描述", System.Data.DbType.String, "");
                                tableColumns.Add("sl", "货物数量", System.Data.DbType.String, "");
                                tableColumns.Add("price", "声明价值", System.Data.DbType.String, "");
                                tableColumns.Add("bz", "备注", System.Data.DbType.String, "");
                                tableColumns.Add("ckh", "参考号", System.Data.DbType.String, "");
                                // PostDate is the only column on this path given a format string
                                // ("yyyy/MM/dd HH:mm") as the fourth argument. All other columns
                                // pass an empty one.
                                tableColumns.Add("PostDate", "批次", System.Data.DbType.String, "yyyy/MM/dd HH:mm");
                                tableColumns.Add("bgh", "报关单号", System.Data.DbType.String, "");
                                tableColumns.Add("TotalWeight", "重量", System.Data.DbType.String, "");
                                MicrosoftExcel excel = new MicrosoftExcel();
                                return excel.Export(dt, tableColumns);
                            }
                            else
                            {
                                // PostId 73 has the same two-sheet shape as 2–3 but reads
                                // GetPostDataOrderHZXB and shows fewer first-sheet columns,
                                // without the sender fields.
                                if (PostId == 73)
                                {
                                    DataSet ds = orderData.GetPostDataOrderHZXB(CompanyId, PostId,
                                        SDate.Value, EDate.Value);

                                    TableColumnCollection tableColumns = new TableColumnCollection();

                                    tableColumns.Add("TrackCode", "运单号", System.Data.DbType.String, "");
                                    tableColumns.Add("CountryName", "寄达国家（中文）", System.Data.DbType.String, "");
                                    tableColumns.Add("RevCountry", "寄达国家（英文）", System.Data.DbType.String, "");
                                    tableColumns.Add("RevProvince", "州名", System.Data.DbType.String, "");
                                    tableColumns.Add("RevCity", "城市名", System.Data.DbType.String, "");
                                    tableColumns.Add("RevAddr", "收件人详细地址", System.Data.DbType.String, "");
                                    tableColumns.Add("RevName", "收件人姓名", System.Data.DbType.String, "");
                                    tableColumns.Add("RevPhone", "收件人电话", System.Data.DbType.String, "");
                                    tableColumns.Add("RevPostCode", "邮编", System.Data.DbType.String, "");

                                    TableColumnCollection tableColumnDetails = new TableColumnCollection();
                                    tableColumnDetails.Add("TrackCode", "运单码", System.Data.DbType.String, "");
                                    tableColumnDetails.Add("GoodsName", "货物中文名称", System.Data.DbType.String, "");
                                    tableColumnDetails.Add("GoodsEnglisgName", "货物英文名称", System.Data.DbType.String, "");
                                    tableColumnDetails.Add("GoodsNum", "数量", System.Data.DbType.String, "");
                                    tableColumnDetails.Add("Weight", "重量", System.Data.DbType.String, "");
                                    tableColumnDetails.Add("Price", "申报金额", System.Data.DbType.String, "");
                                    tableColumnDetails.Add("CN", "原产地", System.Data.DbType.String, "");
                                    MicrosoftExcel excel = new MicrosoftExcel();
                                    return excel.ExportTwo(ds.Tables[0], ds.Tables[1], tableColumns, tableColumnDetails);
                                }
                                else
                                {
                                    // PostId 74 reads GetHZPostDataOrder and renumbers IndexNo
                                    // from 1. That assignment needs the returned table to already
                                    // have an IndexNo column, because setting a missing column
                                    // throws ArgumentException.
                                    if (PostId == 74)
                                    {
                                        DataTable dt = orderData.GetHZPostDataOrder(CompanyId, PostId,
                                            SDate.Value, EDate.Value);
                                        // A null table skips the numbering and is still passed on
                                        // to Export.
                                        if (dt != null)
                                        {
                                            for (int k = 0; k < dt.Rows.Count; k++)
                                            {
                                                dt.Rows[k]["IndexNo"] = k + 1;
                                            }
                                        }
                                        TableColumnCollection tableColumns = new TableColumnCollection();
                                        // Columns are exported in the order they are added here,
                                        // so IndexNo comes first.
                                        tableColumns.Add("IndexNo", "序号", System.Data.DbType.String, "");
                                        tableColumns.Add("TrackCode", "运单号", System.Data.DbType.String, "");
                                        tableColumns.Add("RevCountry", "国家（英文）", System.Data.DbType.String, "");
                                        tableColumns.Add("RevCity", "城市", System.Data.DbType.String, "");
                                        tableColumns.Add("postname", "运货方式", System.Data.DbType.String, "");
                                        tableColumns.Add("TrackCode", "运单码", System.Data.DbType.String, "");
                                        tableColumns.Add("CountryName", "国家（中文）", System.Data.DbType.String, "");
                                        MicrosoftExcel excel = new MicrosoftExcel();
                                        return excel.Export(dt, tableColumns);
                                    }
                                    else
                                    {
                                        // Every PostId not matched above ends here:
                                        // GetPostDataOrder with the generic single-sheet layout,
                                        // including sender fields and goods description.
                                        DataTable dt = orderData.GetPostDataOrder(CompanyId, PostId,
                                            SDate.Value, EDate.Value);
                                        TableColumnCollection tableColumns = new TableColumnCollection();

                                        tableColumns.Add("TrackCode", "条形码", System.Data.DbType.String, "");
                                        tableColumns.Add("CountryName", "寄达国家（中文）", System.Data.DbType.String, "");
                                        tableColumns.Add("RevCountry", "寄达国家（英文）", System.Data.DbType.String, "");
                                        tableColumns.Add("RevProvince", "州名", System.Data.DbType.String, "");
                                        tableColumns.Add("RevCity", "城市名", System.Data.DbType.String, "");
                                        tableColumns.Add("RevAddr", "收件人详细地址", System.Data.DbType.String, "");
                                        tableColumns.Add("RevName", "收件人姓名", System.Data.DbType.String, "");
                                        tableColumns.Add("RevPhone", "收件人电话", System.Data.DbType.String, "");
                                        tableColumns.Add("EnglishAddress", "寄件人详细地址（英文）", System.Data.DbType.String, "");
                                        tableColumns.Add("SendName", "寄件人姓名", System.Data.DbType.String, "");
                                        tableColumns.Add("Phone", "寄件人电话", System.Data.DbType.String, "");
                                        tableColumns.Add("GoodsType", "内件类型代码", System.Data.DbType.String, "");
                                        tableColumns.Add("TotalWeight", "重量", System.Data.DbType.String, "");
                                        tableColumns.Add("RevPostCode", "邮编", System.Data.DbType.String, "");
                                        tableColumns.Add("GoodsName", "货物描述", System.Data.DbType.String, "");

                                        MicrosoftExcel excel = new MicrosoftExcel();
                                        return excel.Export(dt, tableColumns);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Points each listed order at the same address AddrId. A null list does nothing. Each
        /// entry needs OrderId set, because OrderId.Value throws on null.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void SaveOrderPostAddr(System.Collections.Generic.List<TradeModel.DT_Order> list, int AddrId)
        {
            TradeManage.Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            if (list != null)
            {
                DD_OrderData orderData = new DD_OrderData();
                foreach (var entity in list)
                {
                    orderData.UpdateOrderAddr(entity.OrderId.Value, AddrId);
                }
            }
        }

        /// <summary>
        /// Loads AliExpress logistics services through AlibabaApi and stores each as a JC_Express
        /// row using BaseService.SaveExpress. displayName maps to Name, serviceName to EName and
        /// logisticsCompany to Remark. Remark is the field that Alibaba_TrackBack later sends as
        /// the service name.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void GetAlibaba_Express()
        {
            TradeManage.Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            NetLibrary.OnlineTrade.AlibabaApi api = new NetLibrary.OnlineTrade.AlibabaApi();
            var shop = TradeData.JC_ShopService.GetListShop(1);//shop.Type 1 速卖通
            // The credentials come from the first shop that GetListShop(1) returns. If there is no
            // such shop, indexing [0] throws ArgumentOutOfRangeException.
            TradeModel.JC_Shop jc_shop = shop[0];

            // The keys, both tokens and their save/update times are copied from the shop record,
            // so the API calls run as that shop.
            api.Appkey = jc_shop.Appkey;
            api.DeveKey = jc_shop.DeveKey;
            api.RefreshToken = jc_shop.RefreshToken;
            api.AccessToken = jc_shop.AccessToken;
            api.GroupName = jc_shop.ShopName;
            api.RefreshTokenSaveTime = jc_shop.RefreshTokenSaveTime;
            api.AccessTokenUpdateTime = jc_shop.AccessTokenUpdateTime;

            string error = "";
            List<Alibaba_Express> exList = new List<Alibaba_Express>();
            // GetListExpress reports problems through the ref error string. That string is not
            // read afterwards, and Count is read directly from the returned list.
            exList = api.GetListExpress(ref error);
            if (exList.Count > 0)
            {
                BaseService baseData = new BaseService();
                foreach (var data in exList)
                {
                    TradeModel.JC_Express model = new TradeModel.JC_Express();
                    model.Name = data.displayName;
                    model.EName = data.serviceName;
                    model.Remark = data.logisticsCompany;
                    baseData.SaveExpress(model);
                }
            }
        }


        /// <summary>
        /// Sends tracking codes to AliExpress for each listed order, marks the order as tracked and
        /// writes a log entry. It returns the error text from the SubmitTrack calls. Because the
        /// same variable is passed each time, it holds whatever the calls last left in it, and it
        /// is empty if nothing was submitted.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string Alibaba_TrackBack(System.Collections.Generic.List<TradeModel.DT_TrackBack> list)
        {
            TradeManage.Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);

            // One api object is reused for the whole list. Its credentials are reset from the
            // current shop before every item is handled.
            NetLibrary.OnlineTrade.AlibabaApi api = new NetLibrary.OnlineTrade.AlibabaApi();

            BaseService baseData = new BaseService();
            DD_OrderData orderData = new DD_OrderData();
            string error = "";
            if (list != null)
            {
                int shopId = 0;
                TradeModel.JC_Shop shopEntity = null;
                foreach (var data in list)
                {
                    // Shop records are cached between items: GetModel runs only when ShopId
                    // changes from the previous item, so a list sorted by shop needs fewer
                    // lookups. shopId starts at 0, so a first item with ShopId 0 leaves shopEntity
                    // null and is skipped.
                    if (shopId != data.ShopId.Value)
                    {
                        shopEntity = TradeData.JC_ShopService.GetModel(data.ShopId.Value);
                    }
                    shopId = data.ShopId.Value;
                    // An item whose shop is not found sends nothing and is not marked as tracked.
                    if (shopEntity != null)
                    {
                        api.Appkey = shopEntity.Appkey;
                        api.DeveKey = shopEntity.DeveKey;
                        api.RefreshToken = shopEntity.RefreshToken;
                        api.AccessToken = shopEntity.AccessToken;
                        api.GroupName = shopEntity.ShopName;
                        api.RefreshTokenSaveTime = shopEntity.RefreshTokenSaveTime;
                        api.AccessTokenUpdateTime = shopEntity.AccessTokenUpdateTime;
                        // "CMAP" is kept as the service name when the express lookup gives nothing
                        // usable.
                        string servicename = "CMAP";
                        // Items with Post null or 0 are skipped entirely. Post 9 takes the service
                        // name from GetOnlineServiceName for the order. Any other Post uses the
                        // Remark of that express for the company.
                        if (data.Post != null && data.Post != 0)
                        {
                            if (data.Post == 9)
                            {
                                servicename = baseData.GetOnlineServiceName(data.OrderId.Value);
                            }
                            else
                            {
                                TradeModel.JC_Express expressModel = baseData.GetExpressModel(data.Post.Value, CompanyId);
                                if (expressModel != null && expressModel.Remark != null)
                                {
                                    servicename = expressModel.Remark;
                                }
                            }
                            // Only items with a non-empty TrackCode are submitted.
                            if (data.TrackCode != null && data.TrackCode != "")
                            {
                                // For a joined order (IsJoin 1), SubmitTrack, UpdateOrderTrack and
                                // SaveLog run once for each entry that GetHBOrderList returns.
                                // Every pass uses this item's PlatOrderCode and TrackCode. For
                                // example, 3 entries give 3 submissions and 3 log rows, and an
                                // empty or null list gives none.
                                if (data.IsJoin != null && data.IsJoin == 1)
                                {
                                    List<TradeModel.DT_HBOrder> HBlist = orderData.GetHBOrderList(data.OrderId.Value);
                                    if (HBlist != null)
                                    {
                                        for (int i = 0; i < HBlist.Count; i++)
                                        {
                                            bool isDo = api.SubmitTrack(data.PlatOrderCode, data.TrackCode, servicename, "", ref error);
                                            // The order is marked as tracked whatever SubmitTrack
                                            // returned. The boolean result is recorded only as the
                                            // last part of the log text.
                                            orderData.UpdateOrderTrack(data.OrderId.Value);
                                            Pages.SaveLog(UserId, "速卖通声明发货", "订单号：" + data.PlatOrderCode + "跟踪码：" + data.TrackCode + "serviceName:" + servicename + ";" + isDo, data.OrderId.Value);
                                        }
                                    }
                                }
                                else
                                {
                                    // Non-joined orders are submitted once, with the same
                                    // mark-and-log steps.
                                    bool isDo = api.SubmitTrack(data.PlatOrderCode, data.TrackCode, servicename, "", ref error);
                                    orderData.UpdateOrderTrack(data.OrderId.Value);
                                    Pages.SaveLog(UserId, "速卖通声明发货", "订单号：" + data.PlatOrderCode + "跟踪码：" + data.TrackCode + "serviceName:" + servicename + ";" + isDo, data.OrderId.Value);
                                }
                            }
                        }
                    }
                }
            }
            return error;
        }

        /// <summary>
        /// Sends tracking codes to Wish for each listed order, using the same shop caching and
        /// joined-order loop as Alibaba_TrackBack. It returns nothing, and only the shop's
        /// AccessToken is passed to the API.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void wish_TrackBack(System.Collections.Generic.List<TradeModel.DT_TrackBack> list)
        {
            TradeManage.Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            NetLibrary.OnlineTrade.WishApi api = new WishApi();
            BaseService baseData = new BaseService();
            DD_OrderData orderData = new DD_OrderData();
            if (list != null)
            {
                int shopId = 0;
                TradeModel.JC_Shop shopEntity = null;
                foreach (var data in list)
                {
                    // GetModel is called again only when ShopId changes from the previous item.
                    // The ShopId-0 case behaves as in Alibaba_TrackBack.
                    if (shopId != data.ShopId.Value)
                    {
                        shopEntity = TradeData.JC_ShopService.GetModel(data.ShopId.Value);
                    }
                    shopId = data.ShopId.Value;

                    if (shopEntity != null)
                    {
                        string accessToken = shopEntity.AccessToken;
                        // "ChinaAirPost" is the default carrier name.
                        string servicename = "ChinaAirPost";
                        // Post null, 0 or 9 skips the item. Otherwise the company's express Remark
                        // is mapped: "EMS_ZX_ZX_US" becomes "EPacket", "SF" becomes "SFExpress",
                        // and any other Remark keeps the default.
                        if (data.Post != null && data.Post != 0 && data.Post!=9)
                        {
                            TradeModel.JC_Express expressModel = baseData.GetExpressModel(data.Post.Value, CompanyId);
                            if (expressModel != null && expressModel.Remark != null)
                            {
                                switch (expressModel.Remark)
                                {
                                    case "EMS_ZX_ZX_US":
                                        servicename = "EPacket";
                                        break;
                                    case "SF":
                                        servicename = "SFExpress";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // The Post != 0 test repeats the enclosing check, so here only an
                            // empty or null TrackCode stops the upload.
                            if (data.TrackCode != null && data.TrackCode != "" && data.Post != 0)
                            {
                                // Joined orders upload once per GetHBOrderList entry, each time
                                // with this item's own PlatOrderCode and TrackCode. Each pass
                                // marks the order and logs the boolean result.
                                if (data.IsJoin != null && data.IsJoin == 1)
                                {
                                    List<TradeModel.DT_HBOrder> HBlist = orderData.GetHBOrderList(data.OrderId.Value);
                                    if (HBlist != null)
                                    {
                                        for (int i = 0; i < HBlist.Count; i++)
                                        {
                                            bool isDo = api.UpTrackTOWish(accessToken, data.PlatOrderCode, servicename, "", data.TrackCode);
                                            orderData.UpdateOrderTrack(data.OrderId.Value);

                                            Pages.SaveLog(UserId, "速卖通声明发货", "订单号：" + data.PlatOrderCode + "跟踪码：" + data.TrackCode + "serviceName:" + servicename + ";" + isDo.ToString(), data.OrderId.Value);
                                        }
                                    }
                                }
                                else
                                {
                                    // Single-order upload: the order is marked as tracked whatever
                                    // UpTrackTOWish returned, and the result is logged.
                                    bool isDo = api.UpTrackTOWish(accessToken, data.PlatOrderCode, servicename, "", data.TrackCode);
                                    orderData.UpdateOrderTrack(data.OrderId.Value);

                                    Pages.SaveLog(UserId, "速卖通声明发货", "订单号：" + data.PlatOrderCode + "跟踪码：" + data.TrackCode + "serviceName:" + servicename + ";" + isDo.ToString(), data.OrderId.Value);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Completes eBay sales with tracking codes for each listed order, using the same shop
        /// caching, skip rules and joined-order loop as the Wish method. Here the API result is a
        /// string that is written into the log.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void ebay_TrackBack(System.Collections.Generic.List<TradeModel.DT_TrackBack> list)
        {
            TradeManage.Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            NetLibrary.OnlineTrade.EbayApi api = new EbayApi();
            BaseService baseData = new BaseService();
            DD_OrderData orderData = new DD_OrderData();
            if (list != null)
            {
                int shopId = 0;
                TradeModel.JC_Shop shopEntity = null;
                foreach (var data in list)
                {
                    if (shopId != data.ShopId.Value)
                    {
                        shopEntity = TradeData.JC_ShopService.GetModel(data.ShopId.Value);
                    }
                    shopId = data.ShopId.Value;

                    if (shopEntity != null)
                    {
                        api.Appkey = shopEntity.Appkey;
                        api.DeveKey = shopEntity.DeveKey;
                        // CertKey is filled from the shop's RefreshToken field, and the
                        // AccessToken goes to CompleteSale as a separate argument.
                        api.CertKey = shopEntity.RefreshToken;
                        string accessToken = shopEntity.AccessToken;
                        // "China Post" is the default carrier. A Remark of "CPAM" gives the same
                        // value, "BPost" gives "BPost", and any other Remark keeps the default.
                        // Post null, 0 or 9 skips the item.
                        string servicename = "China Post";
                        if (data.Post != null && data.Post != 0 && data.Post !=9)
                        {
                            TradeModel.JC_Express expressModel = baseData.GetExpressModel(data.Post.Value, CompanyId);
                            if (expressModel != null && expressModel.Remark != null)
                            {
                                switch (expressModel.Remark)
                                {
                                    case "CPAM":
                                        servicename = "China Post";
                                        break;
                                    case "BPost":
                                        servicename = "BPost";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            if (data.TrackCode != null && data.TrackCode != "" && data.Post != 0)
                            {
                                if (data.IsJoin != null && data.IsJoin == 1)
                                {
                                    List<TradeModel.DT_HBOrder> HBlist = orderData.GetHBOrderList(data.OrderId.Value);
                                    if (HBlist != null)
                                    {
                                        for (int i = 0; i < HBlist.Count; i++)
                                        {
                                            // The current server time is passed as the DateTime?
                                            // argument on every call, including each pass of the
                                            // joined-order loop.
                                            string isDo = api.CompleteSale(accessToken, data.PlatOrderCode, servicename, data.TrackCode, (DateTime?)DateTime.Now);
                                            orderData.UpdateOrderTrack(data.OrderId.Value);


                                            Pages.SaveLog(UserId, "eaby声明发货", "订单号：" + data.PlatOrderCode + "跟踪码：" + data.TrackCode + "serviceName:" + servicename + ";" + isDo, data.OrderId.Value);
                                        }
                                    }
                                }
                                else
                                {
                                    // The order is marked as tracked whatever CompleteSale
                                    // returned. Its string result ends the log text.
                                    string isDo = api.CompleteSale(accessToken, data.PlatOrderCode, servicename, data.TrackCode, (DateTime?)DateTime.Now);
                                    orderData.UpdateOrderTrack(data.OrderId.Value);
                                    Pages.SaveLog(UserId, "eaby声明发货", "订单号：" + data.PlatOrderCode + "跟踪码：" + data.TrackCode + "serviceName:" + servicename + ";" + isDo.ToString(), data.OrderId.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        //取消备货单
        [WebMethod(EnableSession = true)]
        public void CancelOrderSpare(int OrderId)
        {
            // Requires a session login, then passes the order id on to the data layer.
            TradeManage.Pages.Login(Session);

            DD_OrderData orderData = new DD_OrderData();
            orderData.CancelOrderSpare(OrderId);
        }
        //保存备货单
        [WebMethod(EnableSession = true)]
        public void SaveSpare(int OrderId, List<DT_OrderSpare> list1, List<DT_OrderSpareDetail> list2)
        {
            TradeManage.Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            DD_OrderData orderData = new DD_OrderData();
            // Only list1[0] updates the order. Post.Value throws if that first spare has no Post,
            // before anything is saved.
            if (list1 != null && list1.Count > 0)
            {
                orderData.UpdateOrderSpare(OrderId, list1[0].TrackCode, list1[0].Post.Value);
            }

            {
                if (list1 != null)
                {
                    foreach (var entity in list1)
                    {
                        // An OrderCode longer than 21 characters is replaced by CompanyId, then
                        // the time as MMddHHmm, then a random 100–998 (Next's upper bound is
                        // exclusive). For example, company 12 on 5 March at 14:07 gives
                        // "12"+"03051407"+"537" = "1203051407537". A null OrderCode throws here.
                        if (entity.OrderCode.Length > 21)
                        {
                            Random ran = new Random();
                            string id = CompanyId.ToString()+ DateTime.Now.ToString("MMddHHmm") + ran.Next(100, 999).ToString();
                            entity.OrderCode = id;
                        }
                        // SaveOrderSpare returns the id that the matching detail rows are linked
                        // to, so each spare must be saved before its details.
                        int spareId = orderData.SaveOrderSpare(entity);
                        //detail
                        if (list2 != null)
                        {
                            foreach (var dentity in list2)
                            {
                                // Details are matched by BGIndex. For spares with BGIndex 1 and 2
                                // and details 1, 1, 2, the first two details get the first spare's
                                // id. A detail matching no spare is never saved. One matching
                                // several spares is saved once per match, and SpareId is set again
                                // each time.
                                if (dentity.BGIndex == entity.BGIndex)
                                {
                                    dentity.SpareId = spareId;
                                    orderData.SaveOrderSpareDetail(dentity);
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Updates the post state of each listed order. A null list does nothing, and every entry
        /// needs OrderId set.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void UpdatePostState(System.Collections.Generic.List<TradeModel.DT_Order> list)
        {
            Pages.Login(Session);
            if (list != null)
            {
                DD_OrderData orderData = new DD_OrderData();
                foreach (var entity in list)
                {
                    orderData.UpdatePostState(entity.OrderId.Value);
                }
            }
        }
        /// <summary>
        /// Applies the same MateState to every listed order through UpdateSendState.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void UpdateSendState(System.Collections.Generic.List<TradeModel.DT_Order> list, int MateState)
        {
            Pages.Login(Session);
            if (list != null)
            {
                DD_OrderData orderData = new DD_OrderData();
                foreach (var entity in list)
                {
                    orderData.UpdateSendState(entity.OrderId.Value, MateState);
                }
            }
        }
        /// <summary>
        /// Runs UpdateSendDoneState for each listed order. Like the other batch updates, it does
        /// nothing for a null list and needs OrderId on every entry.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void UpdateSendDoneState(System.Collections.Generic.List<TradeModel.DT_Order> list)
        {
            Pages.Login(Session);
            if (list != null)
            {
                DD_OrderData orderData = new DD_OrderData();
                foreach (var entity in list)
                {
                    orderData.UpdateSendDoneState(entity.OrderId.Value);
                }
            }
        }
    }
}
