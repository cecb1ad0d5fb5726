/*
 * Session-enabled web methods for order handling: they create parcels with an external parcel API,
 * fetch their tracking codes, labels and declared weights, and keep shop activities, tracking
 * codes, after-sale records, scan confirmations and stock-shortage records. The parcel methods
 * share one pattern. They look up the company's express account by CompanyId from the session and
 * the PostId argument, and they require both UserCode and CheckCode. They send JSON through the
 * CustomIO helpers with those two values as credentials, read the JSON reply, and write codes back
 * through DD_OrderData. OnewordCreate stores the new process codes on the DT_Order objects passed
 * in, then hands that same list to OnewordGetTrackCode2, so the tracking lookup must run after
 * creation. The remaining methods mostly stamp records with session values (CompanyId, UserId,
 * Name) and pass them to DD_OrderData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using NetLibrary;
using NetLibrary.Data;
using TradeData;
using TradeManage.Admin;
using TradeModel;

namespace TradeManage.DingDan
{
    /// <summary>
    /// DD_OrderService 的摘要说明
    /// </summary>
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        /// <summary>
        /// Creates one parcel per order on the remote parcels API and stores the returned process
        /// code, plus the tracking number when one comes back. Returns the collected failure text
        /// for all orders, so an empty string means no failure was recorded. It also returns ""
        /// when the list or the express account is missing, and a fixed message when the account
        /// has no credentials.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string OnewordCreate(List<DT_Order> list, string WarehouseCode, string ShippingMethod, int OId, int PostId)
        {
            Pages.Login(Session);
            // Every create request in this method is a POST to this endpoint; the lookup methods
            // below append a process code to the same path.
            string url = "http://api-sbx.oneworldexpress.cn/api/parcels";
            if (list == null)
            {
                return "";
            }
            // Grows across the loop with one failure note per order and becomes the return value.
            string testresmsg = "";
            JC_ExpressService expressservice = new JC_ExpressService();
            int companyid = Convert.ToInt32(Session["CompanyId"]);
            // The express account is keyed by the session's company and the chosen PostId; without
            // it nothing is sent.
            JC_ExpressPost expressmd = expressservice.GetExpressModel(companyid, PostId);
            if (expressmd == null)
            {
                return "";
            }
            // Both values travel with every request as the API account and token, so an empty one
            // stops the method before any call is made.
            if (expressmd.UserCode == null || expressmd.UserCode == "" || expressmd.CheckCode == null || expressmd.CheckCode == "")
            {
                return "该物流需要api的账号和令牌";
            }
            string action = "POST";
            BaseService baseservice = new BaseService();
            // Starts as an empty model so shipper fields can still be filled without a
            // DefaultAddr; the lookup below may replace it with null, which is why the shipper
            // block checks for null.
            JC_PostAddress addrmd = new JC_PostAddress();
            if (expressmd.DefaultAddr != null)
            {
                addrmd = baseservice.GetAddressModel(expressmd.DefaultAddr.Value);
            }
            DD_OrderData data = new DD_OrderData();
            foreach (DT_Order md in list)
            {
                string msg = "";
                // OrderId must have a value here; .Value on a null OrderId throws
                // InvalidOperationException and aborts the whole batch.
                DT_OrderModel printmd = data.GetOrderPrintModel(md.OrderId.Value);
                OneWordInfo oneword = new OneWordInfo();
                // PlatOrderCode is sent as the reference id and also labels this order in every
                // failure note.
                oneword.ReferenceId = printmd.PlatOrderCode;
                ShippingAddress shippingAddress = new ShippingAddress();
                shippingAddress.Province = printmd.RevProvince;
                shippingAddress.City = printmd.RevCity;
                shippingAddress.Company = "";
                shippingAddress.Country = printmd.RevCountry;
                shippingAddress.Contacter = printmd.RevName;
                shippingAddress.Email = printmd.RevMail;
                shippingAddress.CountryCode = printmd.CountryCode;
                shippingAddress.Street1 = printmd.RevAddr;
                shippingAddress.Street2 = "";
                shippingAddress.Street3 = "";
                // Mobile wins over landline: an empty mobile with phone "123" gives Tel "123", and
                // if both are empty Tel stays "".
                string tels = "";
                if (printmd.RevMoblie != null && printmd.RevMoblie != "")
                {
                    tels = printmd.RevMoblie;
                }
                else if (printmd.RevPhone != null && printmd.RevPhone != "")
                {
                    tels = printmd.RevPhone;
                }
                shippingAddress.Tel = tels;
                shippingAddress.Postcode = printmd.RevPostCode;

                oneword.ShippingAddress = shippingAddress;

                List<DT_OrderGoods> goodslist = data.GetOrderGoodsDetailList(md.OrderId.Value);
                // The totals are nullable but stay non-null, because every value added below falls
                // back to a number instead of null.
                decimal? totalweight = 0;
                decimal? totalvalue = 0;
                List<ItemDetails> itemlist = new List<ItemDetails>();
                if (goodslist != null)
                {
                    foreach (DT_OrderGoods g in goodslist)
                    {
                        ItemDetails item = new ItemDetails();
                        item.CaseCode = "0";
                        item.DeclaredNameCn = g.GoodsName;
                        item.DeclaredNameEn = "Goods";
                        MoneyInfo money = new MoneyInfo();
                        money.Code = "USD";
                        // A goods line with no declared price is declared at 5 USD. For example,
                        // prices 12 and null give a total value of 17.
                        if (g.BGPrice != null)
                        {
                            money.Value = g.BGPrice;
                        }
                        else
                        {
                            money.Value = 5;
                        }

                        totalvalue = totalvalue + money.Value;

                        item.DeclaredValue = money;
                        // Every goods line is declared with quantity 1.
                        item.Quantity = 1;

                        // The weight is divided by 1000 only when it is present and under 2000;
                        // otherwise the line counts as 0.5. For example, 350 gives 0.35, while
                        // 2500 or null gives 0.5, so those two lines together total 0.85 in
                        // WeightInKg.
                        decimal? gtotalweight = Convert.ToDecimal(0.5);
                        if (g.Weight!= null && g.Weight < 2000&& g.Weight !=null)
                        {
                            gtotalweight = g.Weight / 1000;
                        }

                        totalweight = totalweight + gtotalweight;

                        item.WeightInKg = gtotalweight;
                        // This overwrites the "0" set at the start of the item, so "" is the
                        // CaseCode actually sent.
                        item.CaseCode = "";
                        item.SalesUrl = "";
                        itemlist.Add(item);

                    }
                }
                oneword.ItemDetails = itemlist;
                oneword.WeightInKg = totalweight;
                MoneyInfo totalMoney = new MoneyInfo();
                totalMoney.Code = "USD";
                totalMoney.Value = totalvalue;
                oneword.TotalValue = totalMoney;
                WeightInfo weight = new WeightInfo();
                weight.Unit = "CM";
                weight.Length = 10;
                weight.Width = 10;
                weight.Height = 1;

                oneword.TotalValue = totalMoney;
                // These request fields are the same for every parcel; only WarehouseCode and
                // ShippingMethod come from the caller.
                oneword.WithBatteryType = "NOBattery";
                oneword.Notes = "";
                oneword.BatchNo = "";
                oneword.WarehouseCode = WarehouseCode;
                oneword.ShippingMethod = ShippingMethod;
                oneword.ItemType = "SPX";
                oneword.DutyPaymentMethod = "DDU";
                oneword.TrackingNumber = "";
                oneword.IsMPS = false;
                oneword.MPSType = "Normal";
                oneword.AutoConfirm = true;
                ShipperInfo shipper = new ShipperInfo();
                // If the default address lookup returned null, the shipper is sent with all of its
                // fields unset.
                if (addrmd != null)
                {
                    shipper.Name = addrmd.SendName;
                    shipper.Address = addrmd.street;
                    shipper.VatNo = "";
                    shipper.ContactInfo = addrmd.Phone;
                }
                oneword.ShipperInfo = shipper;
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                // The request body is the JavaScriptSerializer JSON of the whole request object,
                // encoded as UTF-8 bytes.
                string data1 = jsSerializer.Serialize(oneword);
                byte[] postdata = System.Text.Encoding.UTF8.GetBytes(data1);
                string resmsg = CustomIO.OneWordHttpRequest(url, action, expressmd.UserCode, expressmd.CheckCode, postdata, ref msg);
                // An empty reply string counts as a failed creation for this order, and the loop
                // moves on to the next one.
                if (resmsg == "")
                {
                    testresmsg = testresmsg + printmd.PlatOrderCode + "创建失败";
                    continue;
                }
                else
                {
                    JavaScriptSerializer json = new JavaScriptSerializer();
                    OneWordResult result = json.Deserialize<OneWordResult>(resmsg);
                    // A missing Succeeded flag is treated the same as false; the API's error
                    // message is appended when the reply carries one.
                    if (result.Succeeded == false || result.Succeeded == null)
                    {
                        if (result.Error != null)
                        {
                            testresmsg = testresmsg + printmd.PlatOrderCode + "创建失败，原因" + result.Error.Message + ";";
                        }
                        else
                        {
                            testresmsg = testresmsg + printmd.PlatOrderCode + "创建失败;";
                        }

                        continue;
                    }
                    else
                    {
                        // The create reply may or may not carry a tracking number. With one, both
                        // codes are stored; without one, UpdateOrderPostOneCode2 stores only the
                        // ProcessCode.
                        if (result.Data.TrackingNumber != null && result.Data.TrackingNumber != "")
                        {
                            data.UpdateOrderPostOneCode(md.OrderId.Value,PostId,OId, result.Data.ProcessCode, result.Data.TrackingNumber);
                        }
                        else
                        {
                            data.UpdateOrderPostOneCode2(md.OrderId.Value, PostId, OId, result.Data.ProcessCode);
                        }
                        // Writing the codes back onto the passed-in objects is what lets
                        // OnewordGetTrackCode2 tell which orders were created and which still lack
                        // a tracking number.
                        md.PostOneCode = result.Data.ProcessCode;
                        md.TrackCode = result.Data.TrackingNumber;
                    }
                }

            }
            //是否获取追踪码
            OnewordGetTrackCode2(list, expressmd, PostId);
            return testresmsg;
        }

        /// <summary>
        /// Runs after creation with the caller's express account. For each order that has a process
        /// code but no tracking code, it GETs the parcel and saves the tracking number when the
        /// reply succeeded and carries one. Orders are skipped without any note, and the returned
        /// string stays empty.
        /// </summary>
        public string OnewordGetTrackCode2(List<DT_Order> list, JC_ExpressPost expressmd, int PostId)
        {
            string resmsg = "";
            JC_ExpressService expressservice = new JC_ExpressService();
            int companyid = Convert.ToInt32(Session["CompanyId"]);
            DD_OrderData data = new DD_OrderData();
            foreach (DT_Order md in list)
            {
                // No process code means the order was not created in this batch (or had none
                // passed in), so there is nothing to look up.
                if (md.PostOneCode == null || md.PostOneCode == "")
                {
                    continue;
                }
                // Orders that already received a tracking number at creation need no second
                // request.
                if (md.TrackCode != null && md.TrackCode != "")
                {
                    continue;
                }
                string msg2 = "";
                string url = "http://api-sbx.oneworldexpress.cn/api/parcels/" + md.PostOneCode;
                string codemsg2 = CustomIO.OneWordHttpRequest(url, "Get", expressmd.UserCode, expressmd.CheckCode, null, ref msg2);
                JavaScriptSerializer json2 = new JavaScriptSerializer();
                OneWordTrack result2 = json2.Deserialize<OneWordTrack>(codemsg2);
                // An empty reply skips the order; no note is recorded.
                if (codemsg2 == "")
                {

                    continue;
                }
                else
                {
                    if (result2.Succeeded == true && result2.Data.TrackingNumber != null && result2.Data.TrackingNumber != "")
                    {
                        data.UpdateOrderTrackCode(md.OrderId.Value, result2.Data.TrackingNumber);
                    }
                }
            }
            return resmsg;
        }

        /// <summary>
        /// 获取OneWord追踪码
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string OnewordGetTrackCode(List<DT_Order> list, int PostId)
        {
            // Unlike OnewordGetTrackCode2, this reads the process code fresh from the database for
            // each order and queries every order in the list, even one that already has a tracking
            // code. Failures are collected into the returned text.
            Pages.Login(Session);
            if (list == null)
            {
                return "";
            }
            string resmsg = "";
            JC_ExpressService expressservice = new JC_ExpressService();
            int companyid = Convert.ToInt32(Session["CompanyId"]);
            JC_ExpressPost expressmd = expressservice.GetExpressModel(companyid, PostId);
            if (expressmd == null)
            {
                return "";
            }
            if (expressmd.UserCode == null || expressmd.UserCode == "" || expressmd.CheckCode == null || expressmd.CheckCode == "")
            {
                return "该物流需要api的账号和令牌";
            }
            DD_OrderData data = new DD_OrderData();
            foreach (DT_Order md in list)
            {
                string msg = "";
                // The URL below uses the stored PostOneCode, so it only gives a useful lookup for
                // orders that OnewordCreate already registered.
                DT_OrderModel printmd = data.GetOrderModel(md.OrderId.Value);

                string url = "http://api-sbx.oneworldexpress.cn/api/parcels/" + printmd.PostOneCode;
                string codemsg = CustomIO.OneWordHttpRequest(url, "Get", expressmd.UserCode, expressmd.CheckCode, null, ref msg);
                JavaScriptSerializer json = new JavaScriptSerializer();
                OneWordTrack result = json.Deserialize<OneWordTrack>(codemsg);
                if (codemsg == "")
                {
                    resmsg = resmsg + printmd.PlatOrderCode + "获取失败";
                    continue;
                }
                else
                {
                    // A false or missing Succeeded flag adds a note, with the API's error message
                    // when one is present, and skips the update.
                    if (result.Succeeded == false || result.Succeeded == null)
                    {
                        if (result.Error != null)
                        {
                            resmsg = resmsg + printmd.PlatOrderCode + "获取失败，原因" + result.Error.Message + ";";
                        }
                        else
                        {
                            resmsg = resmsg + printmd.PlatOrderCode + "获取失败;";
                        }
                        
                        continue;
                    }
                    // A successful reply without a tracking number leaves the order unchanged and
                    // adds nothing to the returned text.
                    if (result.Data.TrackingNumber != null && result.Data.TrackingNumber != "")
                    {
                        data.UpdateOrderTrackCode(md.OrderId.Value, result.Data.TrackingNumber);
                    }                   
                }
            }
            return resmsg;
        }

        /// <summary>
        /// 创建面单
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string OnewordGetPdf(List<DT_Order> list, int PostId)
        {
            // Builds a single label request for all listed orders and returns whatever string
            // CustomIO.OneWordPdfHttpRequest gives back. The process codes are gathered before the
            // express account is checked.
            Pages.Login(Session);
            if (list == null)
            {
                return "";
            }
            DD_OrderData data = new DD_OrderData();
            string url = "http://api-sbx.oneworldexpress.cn/api/parcels/labels?processCodes=";
            foreach (DT_Order md in list)
            {
                DT_OrderModel printmd = data.GetOrderModel(md.OrderId.Value);
                // Orders whose stored PostOneCode is null are left out of the label request.
                if (printmd.PostOneCode != null)
                {
                    url = url + printmd.PostOneCode + "|";
                }
            }
            // Drops the trailing separator: codes A1 and B2 build "A1|B2|", which becomes "A1|B2".
            url = url.Trim('|');
            //获取快递公司账号信息
            JC_ExpressService expressservice = new JC_ExpressService();
            int companyid = Convert.ToInt32(Session["CompanyId"]);
            JC_ExpressPost expressmd = expressservice.GetExpressModel(companyid, PostId);
            if (expressmd == null)
            {
                return "";
            }
            if (expressmd.UserCode == null || expressmd.UserCode == "" || expressmd.CheckCode == null || expressmd.CheckCode == "")
            {
                return "该物流需要api的账号和令牌";
            }
            string msg = "";
            string codemsg = CustomIO.OneWordPdfHttpRequest(url, "Get", expressmd.UserCode, expressmd.CheckCode, null, ref msg);
            return codemsg;

        }

        [WebMethod(EnableSession = true)]
        public string OnewordUpdateWeight(List<DT_Order> list, int PostId)
        {
            // Sends each order's stored total weight to the parcel's customerWeight endpoint with
            // PUT, in list order.
            Pages.Login(Session);
            if (list == null)
            {
                return "";
            }
            string resmsg = "";
            DD_OrderData data = new DD_OrderData();
            //获取快递公司账号信息
            JC_ExpressService expressservice = new JC_ExpressService();
            int companyid = Convert.ToInt32(Session["CompanyId"]);
            JC_ExpressPost expressmd = expressservice.GetExpressModel(companyid, PostId);
            if (expressmd == null)
            {
                return "";
            }
            if (expressmd.UserCode == null || expressmd.UserCode == "" || expressmd.CheckCode == null || expressmd.CheckCode == "")
            {
                return "该物流需要api的账号和令牌";
            }
            foreach (DT_Order md in list)
            {
                DT_OrderModel printmd = data.GetOrderModel(md.OrderId.Value);
                string url = "";
                if (printmd.PostOneCode != null)
                {
                    url = "http://api-sbx.oneworldexpress.cn/api/parcels/" + printmd.PostOneCode + "/customerWeight";
                }

                string msg = "";
                ProcessWeight weight = new ProcessWeight();
                weight.ProcessCode = printmd.PostOneCode;
                // TotalWeight is divided by 1000 before it is sent, so 1500 is sent as 1.5.
                weight.WeightInKg = printmd.TotalWeight / 1000;
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                string data1 = jsSerializer.Serialize(weight);
                byte[] postdata = System.Text.Encoding.UTF8.GetBytes(data1);
                string codemsg = CustomIO.OneWordHttpRequest(url, "Put", expressmd.UserCode, expressmd.CheckCode, postdata, ref msg);
                // An empty reply or an unsuccessful result stops the loop. Later orders are not
                // sent, while earlier ones keep their updated remote weight.
                if (codemsg == "")
                {
                    resmsg = "";
                    break;
                }
                else
                {
                    JavaScriptSerializer json = new JavaScriptSerializer();
                    OneWordResult result = json.Deserialize<OneWordResult>(codemsg);
                    if (result.Succeeded == false || result.Succeeded == null)
                    {
                        resmsg = "";
                        break;
                    }
                }
            }
            return resmsg;
        }

        #region 货物出库相关
        /// <summary>
        /// 获取快递公司
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<ShippingMethods> GetShippingMethods()
        {
            // Returns the list from JC_ExpressService.GetShippingMethods unchanged.
            Pages.Login(Session);
            JC_ExpressService service = new JC_ExpressService();
            int companyid = Convert.ToInt32(Session["CompanyId"]);
            List<ShippingMethods> list = service.GetShippingMethods();
            return list;
        }

        /// <summary>
        /// 保存活动
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int SaveShopActive(DT_ShopActive Model)
        {
            Pages.Login(Session);
            DD_OrderData service = new DD_OrderData();
            int companyid = Convert.ToInt32(Session["CompanyId"]);
            // A null or zero Id marks a new activity, which gets the current time and the session
            // user's name. An existing activity keeps the InDate and InName it was sent with.
            if (Model.Id == null || Model.Id.Value == 0)
            {
                Model.InDate = DateTime.Now;
                Model.InName = Session["Name"].ToString();
            }
            // GoodsCode must resolve to a goods id within the session's company. A result of 0
            // returns 0 without saving; otherwise the id returned by SaveShopActive is passed
            // back.
            int goodsid = HuoWuData.GetGoodsId(companyid, Model.GoodsCode);
            if (goodsid == 0)
            {
                return 0;
            }
            Model.GoodsId = goodsid;
            int resId = service.SaveShopActive(Model);
            return resId;
        }

        /// <summary>
        /// 删除活动
        /// </summary>
        /// <param name="Id"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteShopActive(int Id)
        {
            Pages.Login(Session);
            DD_OrderData service = new DD_OrderData();
            // Deletes by Id alone, with no company filter in this method.
            service.DeleteShopActive(Id);
        }

        /// <summary>
        /// 获取活动列表
        /// </summary>
        /// <param name="ShopId"></param>
        /// <param name="GoodsCode"></param>
        /// <param name="SDate"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_ShopActive>> GetListDT_ShopActive(int ShopId,
            string GoodsCode, DateTime? SDate, int PageIndex, int PageSize)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            RefParameterCollection cols = new RefParameterCollection();
            // A ShopId of 0 or below adds no shop filter, so activities of all shops are listed.
            if (ShopId > 0)
            {
                cols.Add("ShopId", "=", ShopId, System.Data.DbType.Int32);
            }

            // The same GoodsCode text is added as a like-filter on both GoodsCode and ActiveName;
            // the "(" on the first column and the "or", ")" arguments on the second join the two
            // into one bracketed alternative.
            cols.Add("(GoodsCode", "like", GoodsCode, System.Data.DbType.String);
            cols.Add("ActiveName", "like", GoodsCode, "or",")", System.Data.DbType.String);

            if (SDate != null)
            {
                // With SDate given, only activities starting on or after that moment are returned.
                cols.Add("StartDate", ">=", SDate, System.Data.DbType.DateTime);
            }

            JsonModel<List<DT_ShopActive>> JsonResult = new JsonModel<List<DT_ShopActive>>();
            int RowCount = 0;
            // Newest ids come first; RowCount is filled by ref so the caller gets the total for
            // paging alongside the one requested page.
            string OrderBy = "Id desc";

            JsonResult.DataSource = data.GetListDT_ShopActive(cols, PageIndex, PageSize,
                OrderBy, ref RowCount);
            JsonResult.RowCount = RowCount;
            return JsonResult;
        }

        /// <summary>
        /// 获取 订单追踪码列表
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<DT_TrackCodeApply> GetOrderTrackCodeList(int OrderId)
        {
            Pages.Login(Session);
            DD_OrderData service = new DD_OrderData();
            int companyid = Convert.ToInt32(Session["CompanyId"]);
            // Returns the tracking-code records held for the given order, as
            // DD_OrderData.GetOrderTrackCode returns them.
            List<DT_TrackCodeApply> list = service.GetOrderTrackCode(OrderId);
            return list;
        }

        /// <summary>
        /// 保存追踪码
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string SaveTrackCode(int OrderId,int TrackType, string OrderCode, int IsSpare, 
            int PostId,string trackcode)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            // A count above zero means this order already holds this tracking code, so nothing is
            // saved and the duplicate message is returned.
            if (data.IsOrderTrackCode(OrderId, trackcode) > 0)
            {
                return "该跟踪码已经存在";
            }
            int companyid = Convert.ToInt32(Session["CompanyId"]);
            string name = Convert.ToString(Session["Name"]);
            DT_TrackCodeApply md = new DT_TrackCodeApply();
            md.InName = name;
            md.TrackType = TrackType;
            md.OrderId = OrderId;
            md.TrackCode = trackcode;
            md.PostId = PostId;
            // New tracking-code records start in State 1, stamped with the current time and the
            // session user's name.
            md.State = 1;
            md.GetDate = DateTime.Now;
            md.OrderCode = OrderCode;
            data.SaveTrackCodeApply(md);
            // An IsSpare of -1 leaves the order's spare flag alone; any value of 0 or more is
            // written through UpdateOrderSpare.
            if (IsSpare > -1)
            {
                data.UpdateOrderSpare(OrderId, IsSpare);
            }
            return "成功";
        }
        
        /// <summary>
        /// 保存售后记录
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string SaveOrderSaleBack(DT_OrderSaleBack Model)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            int companyid = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string name = Convert.ToString(Session["Name"]);
            // Every save is stamped with the current time and session user, whether or not the
            // record is new.
            Model.InDate = DateTime.Now;
            Model.InName = name;
            Model.InUserId = UserId;
            string imgids = "";
            if (Model.imglist != null)
            {
                // The attached image resource ids are joined by commas: ids 3 and 7 give "3,7,"
                // and then "3,7". With no images, ImageIds keeps the value it was sent with.
                foreach (JC_Resource res in Model.imglist)
                {
                    imgids = imgids + res.id + ",";
                }
            }


            if (imgids != "")
            {
                Model.ImageIds = imgids.Trim(',');
            }
            data.SaveOrderSaleBack(Model);
            return "成功";
        }

        /// <summary>
        /// 获取订单售后退款的信息
        /// </summary>
        /// <param name="OrderId"></param>
        /// <param name="SaleType"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public DT_OrderSaleBack GetSaleBackModel(int OrderId, int SaleType)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            // The comma-separated ImageIds are expanded back into resource models for the client;
            // a missing record is returned as null.
            DT_OrderSaleBack md = data.GetSaleBackModel(OrderId, SaleType);
            if (md != null)
            {
                BaseService baseservice = new BaseService();
                if (md.ImageIds != null && md.ImageIds != "")
                {
                    List<JC_Resource> list = baseservice.GetListJC_Resource(md.ImageIds.Trim(','));
                    md.imglist = list;
                }

            }
            return md;
        }

        /// <summary>
        /// 获取 物流签收表
        /// </summary>
        /// <param name="SDate"></param>
        /// <param name="EDate"></param>
        /// <param name="PostId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<DT_TrackCodeScan> Get_TrackScanList(DateTime? SDate,DateTime? EDate,int PostId)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
          
            // The data layer takes PostId first, then the date range; either date may be null.
            List<DT_TrackCodeScan> list = data.Get_TrackScanList(PostId, SDate, EDate);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public int UpdateTrackScanSure(string TrackCode)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            int UserId = Convert.ToInt32(Session["UserId"]);
            // Marks the scan record for this tracking code as confirmed by the session user and
            // returns the data layer's result as is.
            int res= data.UpdateTrackScanSure(TrackCode, UserId);
           
            return res;
        }

        /// <summary>
        /// 保存缺货登记
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string SaveOrderBlank(DT_OrderBlank model)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            // An Id of 0 marks a new shortage record, which gets the current time, the session
            // user's name and State 1. Existing records are saved as received.
            if (model.Id == 0)
            {
                model.InDate = DateTime.Now;
                model.InName = Session["Name"].ToString();
                model.State = 1;
            }
            
            data.SaveOrderBlank(model);
            return "成功";
            
        }   

        /// <summary>
        /// 获取缺货登记
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public DT_OrderBlank GetOrderBlankModel(int Id)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            // Returns the record for the given Id as loaded by DD_OrderData.
            DT_OrderBlank Model = data.GetOrderBlankModel(Id);
            return Model;
        }
      
        #endregion
    }


}
