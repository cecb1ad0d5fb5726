/*
 * Builds carrier shipping requests for orders, handles order deletion, cancellation and
 * restoration, saves new orders, and lists and exports shipped-order data for the web service. All
 * the web methods here first call Pages.Login, except ExcelPostData. They then read the company
 * and user IDs from the session and pass them to DD_OrderData, which does all database work.
 * GetOrderPostCodeNew is a plain helper rather than a web method. It picks one of three carrier
 * APIs from the channel's PostType, or falls back to an internal code, and reports the result
 * through its return string and an out tracking code. ExcelPostData chooses columns and a data
 * query per channel and returns what MicrosoftExcel.Export or ExportTwo produces.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using NetLibrary;
using NetLibrary.Data;
using System.Web.Script.Serialization;
using TradeData;
using TradeModel;
using NetLibrary.Express;
using SendState = TradeModel.SendState;
using NetLibrary.ReportPrint;

namespace TradeManage.DingDan
{
    /// <summary>
    /// DD_OrderService 的摘要说明
    /// </summary>
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        /// <summary>
        /// 获取订单物流跟踪码
        /// </summary>
        /// <param name="md">物流渠道配置</param>
        /// <param name="PlatCode">平台订单id</param>
        /// <param name="OrderId">订单id</param>
        /// <param name="PostId">物流渠道</param>
        /// <param name="CompanyId">公司id</param>
        /// <param name="TrackCode">物流跟踪码</param>
        /// <returns></returns>
        public string GetOrderPostCodeNew(JC_ExpressPost md, string PlatCode, int OrderId, int PostId, int CompanyId, out string TrackCode)
        {
            // The method gets a tracking code in one of two ways. If the channel has neither
            // CheckCode nor UserCode, it asks JC_ExpressService for an internal code. Otherwise it
            // loads the order and its goods, maps them into the request type of the carrier chosen
            // by md.PostType, and calls that API. The result is an empty string on success with
            // TrackCode set. On failure it is the platform order code followed by the collected
            // error text.
            DD_OrderData OrderDate = new DD_OrderData();
            JC_PostAddress Jp = new JC_PostAddress();

            // JCService is used only for the internal-code path, when the channel has no API
            // credentials.
            JC_ExpressService JCService = new JC_ExpressService();
            BaseService data = new BaseService();

            // An out parameter must be assigned before any return, so TrackCode starts empty. Both
            // early returns below leave it empty.
            TrackCode = "";
            //判断是否是电子面单组合模式
            if (md != null)
            {
                // Electronic-waybill channels return an empty string with an empty TrackCode,
                // which looks the same as a success that yielded no code.
                if (md.PostType == (int)GoodsFlowComtype.dzmd)
                {
                    return "";
                }
            }

            // errorinfo is passed by ref into each carrier's SendGoods, and exception messages are
            // appended to it, so it can hold text from both sources.
            string errorinfo = ""; //错误信息
            string code = "";

            //1、获取一些多的信息

            BaseService Service = new BaseService();

            // With no channel configuration there is nothing to request. The method returns an
            // empty string, and TrackCode stays empty.
            if (md == null)
            {
                return "";
            }
            //物流渠道
            if ((md.CheckCode == null || md.CheckCode == "") && (md.UserCode == null || md.UserCode == ""))
            {
                // Neither credential is set, so no carrier API is called and the code comes from
                // the internal pool for this company and channel.
                code = JCService.GetInnerExpressCode(CompanyId, PostId);

            }
            else
            {

                // One try covers loading the order and all three carrier branches. Any exception,
                // such as a null GoodsNum, ends the request, and its message goes into errorinfo.
                try
                {
                    //订单信息
                    DT_OrderModel OrderModel = OrderDate.GetOrderModel(OrderId);
                    //货物明细信息
                    List<DT_OrderGoods> GoodsList = OrderDate.GetOrderGoodsDetailList(OrderId);

                    //邮政速邮宝
                    //中邮E速宝
                    if (md != null)
                    {
                        if (OrderModel != null)
                        {
                            // A branch runs only when the order exists. If PostType matches none
                            // of the three carriers, code stays empty and the caller gets the
                            // order code with empty error text.
                            if (md.PostType == (int)GoodsFlowComtype.zhongyou)
                            {
                                // A request is built only when CheckCode is set and the order has
                                // at least one goods line. Otherwise code stays empty.
                                if (md.CheckCode != null && md.CheckCode != "" && GoodsList != null && GoodsList.Count > 0)
                                {
                                    if (Jp == null)
                                    {
                                        errorinfo = "发货地址没选择;";
                                        return errorinfo;
                                    }
                                    EubApi order = new EubApi();
                                    Eub_Order neworder = new Eub_Order();

                                    neworder.Orderid = OrderModel.PlatOrderCode;
                                    if (md.operationtype != null)
                                    {
                                        neworder.operationtype = (int)md.operationtype.Value;
                                    }
                                    else
                                    {
                                        neworder.operationtype = 0; //业务类型    0普通   9保价
                                    }

                                    neworder.customercode = md.customercode;
                                    neworder.vipcode = md.vipcode;

                                    if (md.clcttype != null)
                                    {
                                        neworder.clcttype = (int)md.clcttype.Value;
                                    }
                                    else
                                    {
                                        neworder.clcttype = 1; //快件类型
                                    }

                                    neworder.pod = false;    //是否签署单
                                    neworder.untread = "Returned"; //快件无法投递处理方式  Originaldestroyed(原件销毁)      Returned(按照地址退回） 

                                    // The volume weight comes only from the first goods line. For
                                    // example, a Solid of 12000 gives 12000 / 6000 = 2. A null
                                    // Solid, or an empty list, sends 0.
                                    if (GoodsList != null && GoodsList.Count > 0)
                                        if (GoodsList[0].Solid != null)
                                        {
                                            neworder.volweight = Convert.ToInt32(GoodsList[0].Solid / 6000);  //体积重量
                                        }
                                        else
                                        {
                                            neworder.volweight = 0; //体积重量
                                        }
                                    else
                                    {
                                        neworder.volweight = 0; //体积重量
                                    }

                                    // The pickup window opens at the moment of the call and closes
                                    // 15 days later.
                                    neworder.startdate = System.DateTime.Now;   //揽件开始时间
                                    neworder.enddate = System.DateTime.Now.AddDays(15);     //揽件结束时间

                                    // Only the first goods line's SKU is sent as the item field,
                                    // whatever the number of lines.
                                    neworder.sku1 = GoodsList[0].GoodsSKU;  //物品1

                                    neworder.printcode = "03"; //打印模板编码
                                    // The platform order code serves as both the order ID and the
                                    // mail barcode for this request.
                                    neworder.barcode = OrderModel.PlatOrderCode;  //邮件条码

                                    // The sender block uses the English variants of the shipping
                                    // address's company, name and street. The collector block
                                    // below uses the non-English variants.
                                    Eub_Person sender = new Eub_Person();
                                    sender.company = Jp.CompanyEnglishName;
                                    sender.email = Jp.Email;
                                    sender.name = Jp.SendEnglishName;
                                    sender.phone = Jp.Phone;
                                    sender.province = Jp.province;
                                    sender.city = Jp.city;
                                    sender.country = "CN";
                                    sender.county = Jp.county;
                                    sender.street = Jp.EnglishAddress;
                                    sender.postcode = Jp.PostCode;

                                    neworder.sender = sender;  //发件人

                                    Eub_Person receiver = new Eub_Person();
                                    receiver.name = OrderModel.RevName;
                                    receiver.phone = OrderModel.RevPhone;
                                    // A missing province is sent as a single space rather than an
                                    // empty value.
                                    if (OrderModel.RevProvince == null || OrderModel.RevProvince == "")
                                    {
                                        receiver.province = " ";
                                    }
                                    else
                                    { receiver.province = OrderModel.RevProvince; }

                                    receiver.county = OrderModel.RevArea;
                                    receiver.city = OrderModel.RevCity;
                                    receiver.country = OrderModel.CountryCode;
                                    receiver.street = OrderModel.RevAddr;
                                    receiver.postcode = OrderModel.RevPostCode;
                                    neworder.receiver = receiver;  //收件人


                                    // The collector shares phone, email, region and postcode with
                                    // the sender but takes CompanyName, SendName and Address
                                    // instead of the English fields.
                                    Eub_Person collect = new Eub_Person();
                                    collect.company = Jp.CompanyName;
                                    collect.email = Jp.Email;
                                    collect.name = Jp.SendName;
                                    collect.phone = Jp.Phone;
                                    collect.province = Jp.province;
                                    collect.country = "CN";
                                    collect.city = Jp.city;
                                    collect.county = Jp.county;
                                    collect.street = Jp.Address;
                                    collect.postcode = Jp.PostCode;
                                    neworder.collect = collect; //揽件人

                                    // Each goods line becomes one entry, so the request carries as
                                    // many entries as the order has lines.
                                    List<Eub_Goods> ListGoods = new List<Eub_Goods>();
                                    if (GoodsList != null)
                                        foreach (var item in GoodsList)
                                        {
                                            Eub_Goods eubgoods = new Eub_Goods();
                                            eubgoods.cnname = item.GoodsName;

                                            // When the English name is empty, the goods name is
                                            // sent in its place, so enname is never left blank for
                                            // a line that has a name.
                                            if (item.GoodsEnglisgName == null || item.GoodsEnglisgName == "")
                                            {
                                                eubgoods.enname = item.GoodsName;
                                            }
                                            else
                                            {
                                                eubgoods.enname = item.GoodsEnglisgName;
                                            }

                                            // GoodsNum.Value throws on a null quantity. The outer
                                            // catch then records the message, and no code is
                                            // returned.
                                            eubgoods.count = item.GoodsNum.Value;
                                            eubgoods.unit = "件";
                                            // Every line is declared at a fixed value of 10 with
                                            // the unit "件", whatever its real price.
                                            eubgoods.delcarevalue = 10;
                                            // The stored weight is divided by 1000 before sending.
                                            // A line with no weight is sent as 0.2.
                                            if (item.Weight != null)
                                            {
                                                eubgoods.weight = item.Weight.Value / 1000;//单位是千克
                                            }
                                            else
                                            {
                                                eubgoods.weight = Convert.ToDecimal(0.2);
                                            }

                                            eubgoods.origin = "CN";
                                            eubgoods.description = "";


                                            ListGoods.Add(eubgoods);
                                        }

                                    neworder.ListGoods = ListGoods;

                                    // This carrier takes CheckCode as an argument. The returned
                                    // code becomes TrackCode below when it is not empty.
                                    code = order.SendGoods(neworder, md.CheckCode, ref errorinfo);

                                }
                            }
                            else if (md.PostType == (int)GoodsFlowComtype.belgium)
                            {
                                if (md.CheckCode != null && md.CheckCode != "" && GoodsList != null && GoodsList.Count > 0)
                                {
                                    if (Jp == null)
                                    {
                                        errorinfo = "发货地址没选择;";
                                        return errorinfo;
                                    }
                                    // Like the postal branch, this one needs CheckCode and at
                                    // least one goods line. Otherwise code stays empty.
                                    BelgiumApi order = new BelgiumApi();
                                    Belgium_Order neworder = new Belgium_Order();
                                    //注意:ContractId=2时:必须指定1个Sku,ContractId=1或即速赢时是可选项
                                    neworder.ContractId = 1;

                                    // Recipient fields map straight from the order. The sender
                                    // gets only the English name and English street from the
                                    // shipping address.
                                    neworder.RecipientZipCode = OrderModel.RevPostCode;
                                    neworder.RecipientName = OrderModel.RevName;
                                    neworder.RecipientStreet = OrderModel.RevAddr;
                                    neworder.OrderNumber = OrderModel.PlatOrderCode;
                                    neworder.RecipientCity = OrderModel.RevCity;
                                    neworder.RecipientState = OrderModel.RevProvince;
                                    neworder.RecipientCountry = OrderModel.CountryCode;
                                    neworder.PhoneNumber = OrderModel.RevPhone;
                                    neworder.Email = OrderModel.RevMail;
                                    neworder.SenderName = Jp.SendEnglishName;
                                    neworder.SenderAddress = Jp.EnglishAddress;
                                    List<Belgium_Goods> ListGoods = new List<Belgium_Goods>();
                                    if (GoodsList != null)
                                        foreach (var item in GoodsList)
                                        {
                                            Belgium_Goods belgiumgoods = new Belgium_Goods();
                                            belgiumgoods.Sku = item.GoodsSKU;
                                            belgiumgoods.ChineseContentDescription = item.GoodsName;
                                            // ItemContent takes the English name as it is, with no
                                            // fallback to the goods name, unlike the postal
                                            // branch.
                                            belgiumgoods.ItemContent = item.GoodsEnglisgName;
                                            belgiumgoods.ItemCount = item.GoodsNum.Value;

                                            // The declared value is price times quantity converted
                                            // to an integer. For example, 2.4 × 3 = 7.2 is sent as
                                            // 7. If price or quantity is null, Value is not set
                                            // here.
                                            if (item.GoodsPrice != null && item.GoodsNum != null)
                                            {
                                                belgiumgoods.Value = Convert.ToInt32(item.GoodsPrice.Value * item.GoodsNum.Value);
                                            }

                                            belgiumgoods.Currency = item.MoneyCode;
                                            // A null weight leaves Weight unset, and the stored
                                            // weight is otherwise passed through as an integer
                                            // with no division.
                                            if (item.Weight != null)
                                            {
                                                //重量按克传入
                                                belgiumgoods.Weight = Convert.ToInt32(item.Weight.Value);
                                            }
                                            ListGoods.Add(belgiumgoods);
                                        }

                                    neworder.ListGoods = ListGoods;

                                    code = order.SendGoods(neworder, md.CheckCode, ref errorinfo);

                                }

                            }
                            else if (md.PostType == (int)GoodsFlowComtype.sfapi)//顺丰
                            {
                                if (md.CheckCode != null && md.CheckCode != "" && GoodsList != null && GoodsList.Count > 0)
                                {
                                    if (Jp == null)
                                    {
                                        errorinfo = "发货地址没选择;";
                                        return errorinfo;
                                    }
                                    // For this carrier the credentials travel on the API object,
                                    // not as a SendGoods argument.
                                    sfApi order = new sfApi();
                                    sf_Order neworder = new sf_Order();


                                    // The service type is the numeric operationtype as text when
                                    // one is configured. Otherwise it is the channel's transpotid
                                    // string.
                                    if (md.operationtype != null)
                                    {
                                        neworder.express_type = md.operationtype.Value.ToString();
                                    }
                                    else
                                    {
                                        neworder.express_type = md.transpotid;
                                    }
                                    // The receiver name fills both the company and the contact
                                    // fields.
                                    neworder.d_tel = OrderModel.RevPhone; //
                                    neworder.d_company = OrderModel.RevName;
                                    neworder.d_contact = OrderModel.RevName;
                                    neworder.d_address = OrderModel.RevAddr; //收件人地址
                                    neworder.orderid = OrderModel.PlatOrderCode; //
                                    neworder.d_county = OrderModel.RevArea;
                                    neworder.d_city = OrderModel.RevCity;
                                    neworder.d_post_code = OrderModel.RevPostCode;   //收件人邮编
                                    // The order's CountryCode goes into d_deliverycode, and the
                                    // free-text RevCountry goes into d_country.
                                    neworder.d_deliverycode = OrderModel.CountryCode;
                                    neworder.d_province = OrderModel.RevProvince;
                                    neworder.d_country = OrderModel.RevCountry;
                                    // Total weight, parcel count and the 60×60×60 dimensions are
                                    // fixed values. They do not come from the goods lines.
                                    neworder.cargo_total_weight = Convert.ToDecimal(0.0052);    //物品总重量
                                    neworder.j_tel = Jp.Phone;    //发货人电话
                                    neworder.j_company = Jp.CompanyEnglishName;   //发件企业
                                    neworder.j_province = Jp.province;    //发件人省份
                                    neworder.j_city = Jp.city; //发件人城市
                                    neworder.j_county = Jp.county;    //发件人县区
                                    neworder.j_contact = Jp.SendEnglishName;//寄件人姓名
                                    neworder.j_address = Jp.EnglishAddress; //寄件人详细地址
                                    neworder.j_post_code = Jp.PostCode;    //寄件人邮政编码
                                    // Declared value and currency come from the order totals, not
                                    // from summing the lines.
                                    neworder.declared_value = OrderModel.TotalPrice;    //货物总价值		
                                    neworder.declared_value_currency = OrderModel.MoneyCode; //币别代码							
                                    neworder.parcel_quantity = 1;   //包裹数							
                                    neworder.pay_method = 1;    //付款方式

                                    //20170406修改默认
                                    neworder.custid = md.UserCode;
                                    neworder.cargo_length = 60;
                                    neworder.cargo_width = 60;
                                    neworder.cargo_height = 60;

                                    List<sf_Goods> ListGoods = new List<sf_Goods>();
                                    if (GoodsList != null)
                                        foreach (var item in GoodsList)
                                        {
                                            // Each line is named by its SKU and priced at a fixed
                                            // 10 in USD.
                                            sf_Goods sfgoods = new sf_Goods();
                                            sfgoods.name = item.GoodsSKU; //物品名称
                                            sfgoods.count = item.GoodsNum.Value; //数量
                                            sfgoods.unit = "piece";
                                            // The stored weight is passed unchanged, unlike the
                                            // postal branch's division by 1000. A null weight
                                            // becomes 100.
                                            if (item.Weight != null)
                                            {
                                                sfgoods.weight = item.Weight.Value;//单位是千克
                                            }
                                            else
                                            {
                                                sfgoods.weight = 100;
                                            }
                                            sfgoods.amount = 10;//单价,公斤
                                            sfgoods.currency = "USD";//货币：美金
                                            sfgoods.source_area = "China";//原产地
                                            ListGoods.Add(sfgoods);
                                        }

                                    neworder.ListGoods = ListGoods;
                                    // UserCode and CheckCode must be set on the API object before
                                    // SendGoods, which receives only the order and the error
                                    // reference.
                                    order.UserCode = md.UserCode;
                                    order.CheckCode = md.CheckCode;
                                    code = order.SendGoods(neworder, ref errorinfo);

                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The exception message is appended, not assigned, so any text already set by
                    // a carrier call is kept.
                    errorinfo += ex.Message;
                }
            }

            // Any non-empty code counts as success, even if errorinfo also holds text.
            if (code != null && code != "")
            {
                TrackCode = code;
                return "";
            }
            else
            {
                // The failure text prefixes the error with the platform code. For example,
                // PlatCode "A1" with no error text gives "A1的订单", so callers should test for an
                // empty result, not for specific text.
                return PlatCode + "的订单" + errorinfo;
            }
        }




        /// <summary>
        /// 逻辑删除订单
        /// </summary>
        /// <param name="OrderId"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteOrder(int OrderId)
        {
            // The order is marked deleted first, and then its goods are updated.
            Pages.Login(Session);
            DD_OrderData OrderData = new DD_OrderData();

            //当前用户ID
            int UserId;
            // Convert.ToInt32 of a missing session value yields 0, so without a stored UserId the
            // delete is recorded against user 0.
            UserId = Convert.ToInt32(Session["UserId"]);
            OrderData.DeleteOrder(OrderId, UserId);
            OrderData.UpdateDelOrderGoods(OrderId);

        }

        /// <summary>
        /// 删除取消订单
        /// </summary>
        /// <param name="OrderId"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteCancelOrder(int OrderId)
        {
            // The order is deleted and its goods updated, and then a log entry is written with the
            // order ID in both the text and the reference field.
            Pages.Login(Session);
            DD_OrderData OrderData = new DD_OrderData();

            //当前用户ID
            int UserId;
            UserId = Convert.ToInt32(Session["UserId"]);

            OrderData.DeleteCancelOrder(OrderId, UserId);
            OrderData.UpdateCancelOrderGoods(OrderId);

            Pages.SaveLog(UserId, "取消订单", OrderId.ToString() + "取消订单", OrderId);
        }

        /// <summary>
        /// 批量删除取消订单
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void DeleteCancelOrderForTM(List<DT_Order> list)
        {
            // This is the batch form of DeleteCancelOrder. An empty or null list does nothing.
            Pages.Login(Session);
            DD_OrderData OrderData = new DD_OrderData();

            //当前用户ID
            int UserId;
            UserId = Convert.ToInt32(Session["UserId"]);
            if (list != null && list.Count != 0)
            {
                foreach (var item in list)
                {
                    // OrderId.Value throws for an item without an ID. Items already handled in the
                    // loop stay processed, because nothing is rolled back.
                    OrderData.DeleteCancelOrder(item.OrderId.Value, UserId);
                    OrderData.UpdateCancelOrderGoods(item.OrderId.Value);

                    Pages.SaveLog(UserId, "订单日志", "取消订单", item.OrderId.Value);
                }
            }


        }

        /// <summary>
        /// 恢复取消订单
        /// </summary>
        /// <param name="OrderId"></param>
        [WebMethod(EnableSession = true)]
        public void CancelBackOrder(int OrderId)
        {
            // The cancellation is reversed by CancelBackOrder, then UpdateBuyOrderGoods resets the
            // goods, and a log entry follows.
            Pages.Login(Session);
            DD_OrderData OrderData = new DD_OrderData();

            //当前用户ID
            int UserId;
            UserId = Convert.ToInt32(Session["UserId"]);

            OrderData.CancelBackOrder(OrderId, UserId);
            OrderData.UpdateBuyOrderGoods(OrderId);

            Pages.SaveLog(UserId, "恢复订单", OrderId.ToString() + "恢复订单", OrderId);
        }


        /// <summary>
        /// 批量恢复订单
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void CancelBackOrderForTM(List<DT_Order> list)
        {
            // This is the batch form of CancelBackOrder. It follows the same per-item order and
            // the same behavior on a null ID or an empty list.
            Pages.Login(Session);
            DD_OrderData OrderData = new DD_OrderData();

            //当前用户ID
            int UserId;
            UserId = Convert.ToInt32(Session["UserId"]);
            if (list != null && list.Count != 0)
            {
                foreach (var item in list)
                {
                    OrderData.CancelBackOrder(item.OrderId.Value, UserId);
                    OrderData.UpdateBuyOrderGoods(item.OrderId.Value);

                    Pages.SaveLog(UserId, "订单日志", "恢复订单", item.OrderId.Value);
                }
            }


        }

        /// <summary>
        /// 查看物品组合明细
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<DT_MateGoodsDetail> GetMateGoodsDetail(int Id)
        {
            // The stored goods-combination lines for the given ID are returned as DD_OrderData
            // gives them.
            Pages.Login(Session);
            DD_OrderData OrderData = new DD_OrderData();

            List<DT_MateGoodsDetail> Model = OrderData.GetMateGoodsDetail(Id);
            return Model;
        }
        /// <summary>
        /// 保存新订单
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string SaveOrder(DT_SaveOrderInfo Model, List<DT_OrderGoods> GoodsList)
        {
            // Checks run in a fixed order: duplicate order code for this company, tracking code in
            // use, country lookup, then postcode length. The first check that fails returns its
            // message, and nothing is saved. An empty return means the order was stored.
            Pages.Login(Session);
            DD_OrderData OrderData = new DD_OrderData();
            //当前公司ID
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            //当前用户ID
            int UserId;
            UserId = Convert.ToInt32(Session["UserId"]);

            if (OrderData.IsOrderCode(CompanyId, Model.PlatOrderCode) > 0)
            {
                return "该订单号已经存在";
            }

            // TrackCode must not be null, because Trim is called on it. An all-blank code skips
            // the uniqueness check and is saved unchanged.
            if (Model.TrackCode.Trim() != "")
            {
                Model.TrackCode = Model.TrackCode.Trim();
                if (OrderData.IsTrackCode(0, Model.TrackCode) > 0)
                {
                    return "该物流跟踪码已经被别的订单占用";
                }

            }

            //2015-12-14根据国家名称  或者缩写  确定国家编码


            BaseService Service = new BaseService();

            // The free-text country name or abbreviation is resolved to a country record. Its Code
            // and CountryName replace what the order carries.
            DT_Country model = Service.GetCountryCode(Model.RevCountry);
            string errorinfo = "";

            // For example, a US order with postcode "12345-6789" (length 10) fails the 5-character
            // rule, and an RS order needs exactly 6 characters. RevPostCode must not be null for
            // these two codes.
            if (model == null || model.Code == null || model.Code == "")
            {
                errorinfo = "购买国家对应不到，请确定国家全称或者简称填写是否正确";
            }
            else if (model.Code == "US" && Model.RevPostCode.Length != 5)
            {
                errorinfo = "美国邮编必须是5位";
            }
            else if (model.Code == "RS" && Model.RevPostCode.Length != 6)
            {
                errorinfo = "俄罗斯邮编必须是5位";
            }

            if (errorinfo != "")
            {
                return errorinfo;
            }
            //------------------------------

            Model.State = 1;
            //关联OrderDate中订单日期和现在的时分.
            if (Model.OrderDate != null)
            {
                // Only the date part of the supplied OrderDate is kept, and it is joined with the
                // current clock time. A day given at 00:00 is stored at the time of saving.
                Model.OrderDate = Convert.ToDateTime(Model.OrderDate.Value.ToString("yyyy-MM-dd") + ' ' + System.DateTime.Now.ToString("HH:mm:ss"));
            }

            // A new order starts with mate, print and post states at 0 and order state at 1, and
            // the current user and company are stamped on it.
            Model.MateState = 0;
            Model.PrintState = 0;
            Model.PostState = 0;

            Model.InUserId = UserId;
            Model.OrderState = 1;
            Model.CompanyId = CompanyId;
            Model.InDate = DateTime.Now;
            // The saved country code and name come from the lookup. The text the user typed is not
            // stored in these fields.
            Model.CountryCode = model.Code;
            Model.CountryName = model.CountryName;



            int OrderId;
            if (errorinfo == "")
            {
                // The log entry reads GoodsList.Count, so GoodsList must not be null even though
                // it is passed to SaveOrder first.
                OrderId = OrderData.SaveOrder(Model, GoodsList);
                Pages.SaveLog(UserId, "新增订单", OrderId.ToString() + "新增订单;货物对象数量：" + GoodsList.Count, OrderId);
            }
            return errorinfo;
        }



        /// <summary>
        /// 获取理货批次列表数据
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Order>> GetListOrderPostInfo(DateTime? SDate, DateTime? EDate, int PostId, int PageIndex, int PageSize)
        {
            // The method returns one page of this company's orders, optionally bounded by post
            // date and channel, together with the total row count.
            Pages.Login(Session);
            DD_OrderData MateData = new DD_OrderData();

            //当前公司Id
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);


            RefParameterCollection refCollection = new RefParameterCollection();
            // Column names carry the query's table aliases. "a" is the order table and "b"
            // provides Post, so the filters only work with the query that DD_OrderData builds.
            refCollection.Add("a.CompanyId", "=", CompanyId, System.Data.DbType.Int32);


            if (SDate != null)
            {
                refCollection.Add("a.PostDate", ">=", SDate, System.Data.DbType.DateTime);
            }

            if (EDate != null)
            {
                refCollection.Add("a.PostDate", "<=", EDate, System.Data.DbType.DateTime);
            }


            if (PostId > 0)
            {
                refCollection.Add("b.Post", "=", PostId, System.Data.DbType.Int32);
            }
            // Only orders with State 2 and PostState 1 are listed, whatever other filters are
            // given.
            refCollection.Add("a.State", "=", 2, System.Data.DbType.Int32);
            //已装箱状态
            refCollection.Add("a.PostState", "=", 1, System.Data.DbType.Int32);
            JsonModel<List<DT_Order>> Json = new JsonModel<List<DT_Order>>();
            int RowCount = 0;

            //获取等级对应的货币符号.
            //等级费用设置
            var sign = MateData.GetLevelConfig(CompanyId, 0);

            string orderby = "orderid desc";
            // Results are sorted by descending order ID. RowCount is filled by reference for
            // paging.
            Json.DataSource = MateData.GetListDT_OrderInfoMate("", "", 0, refCollection, PageIndex, PageSize, orderby, ref RowCount);
            Json.RowCount = RowCount;
            return Json;


        }

        /// <summary>
        /// 导出物流渠道数据
        /// </summary>
        /// <param name="SDate"></param>
        /// <param name="EDate"></param>
        /// <param name="PostId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string ExcelPostData(DateTime? SDate, DateTime? EDate, int PostId)
        {
            // The method exports the company's orders for one channel in a date range. The channel
            // ID picks both the data query and the column headers.
            DD_OrderData MateData = new DD_OrderData();

            //当前公司ID
            int CompanyId;
            CompanyId = Convert.ToInt32(Session["CompanyId"]);

            // A missing end date defaults to now. SDate has no default, and SDate.Value throws
            // when it is null.
            if (EDate == null)
            {
                EDate = DateTime.Now;
            }

            DataSet sublus;
            DataTable dt;

            //中邮E速宝
            if (PostId == (int)GoodsFlowComtype.dzmd)
            {
                // This branch exports one sheet of tracking code, weight, receiver and goods name.
                dt = MateData.GetNJPostDataOrder(CompanyId, PostId, SDate.Value, EDate.Value);

                TableColumnCollection cols = new TableColumnCollection();

                cols.Add("TrackCode", "运单号");
                cols.Add("TotalWeight", "重量");
                cols.Add("RevName", "收件人");
                cols.Add("RevCity", "收件城市");
                cols.Add("CountryName", "收件国家");
                cols.Add("RevAddr", "收件地址");
                cols.Add("RevPostCode", "收件邮编");
                cols.Add("RevPhone", "收件电话");
                cols.Add("GoodsName", "物品描述");

                MicrosoftExcel ExcelHelp = new MicrosoftExcel();
                return ExcelHelp.Export(dt, cols);
            }
            //比利时
            else if (PostId >= ((int)GoodsFlowComtype.belgium) && PostId < ((int)GoodsFlowComtype.dzmd))
            {
                // Every ID from belgium up to but not including dzmd lands here. The range test
                // comes before the yt, fby, hzxb and hzyd tests, so any of those whose value falls
                // in that range takes this path. The query returns a DataSet whose first table
                // holds one row per parcel and whose second holds goods details keyed by
                // TrackCode.
                sublus = MateData.GetPostDataOrderXB(CompanyId, PostId, SDate.Value, EDate.Value);

                TableColumnCollection cols = new TableColumnCollection();

                cols.Add("TrackCode", "条形码");
                cols.Add("CountryName", "寄达国家（中文）");
                cols.Add("RevCountry", "寄达国家（英文）");
                cols.Add("RevProvince", "州名");
                cols.Add("RevCity", "城市名");
                cols.Add("RevAddr", "收件人详细地址");
                cols.Add("RevName", "收件人姓名");
                cols.Add("RevPhone", "收件人电话");
                cols.Add("SendName", "寄件人姓名");
                cols.Add("Phone", "寄件人电话");
                cols.Add("EnglishAddress", "寄件人详细地址（英文）");
                cols.Add("GoodsType", "内件类型代码");
                cols.Add("RevPostCode", "邮编");

                TableColumnCollection detailcols = new TableColumnCollection();

                detailcols.Add("TrackCode", "运单码");
                detailcols.Add("GoodsName", "货物中文名称");
                detailcols.Add("GoodsEnglisgName", "货物英文名称");
                detailcols.Add("GoodsNum", "数量");
                detailcols.Add("Weight", "单件重量");
                detailcols.Add("Price", "单价");
                detailcols.Add("CN", "原产地");

                MicrosoftExcel ExcelHelp = new MicrosoftExcel();
                return ExcelHelp.ExportTwo(sublus.Tables[0], sublus.Tables[1], cols, detailcols);
            }
            else if (PostId == (int)GoodsFlowComtype.yt || PostId == (int)GoodsFlowComtype.fby)
            {
                // yt and fby share the single-sheet query used for dzmd but export a much wider
                // column set.
                dt = MateData.GetNJPostDataOrder(CompanyId, PostId, SDate.Value, EDate.Value);
                TableColumnCollection cols = new TableColumnCollection();
                cols.Add("postname", "快递类别");
                cols.Add("CompanyName", "客户名称");
                cols.Add("PlatOrderCode", "内部单号");
                cols.Add("TrackCode", "转运号码");
                cols.Add("CountryName", "目的地");
                cols.Add("RevName", "收件人");
                cols.Add("RevCompany", "收件单位");
                cols.Add("RevAddr", "收件地址");
                cols.Add("RevPostCode", "收件邮编");
                cols.Add("RevCity", "收件城市");
                cols.Add("RevProvince", "收件州省");
                cols.Add("RevPhone", "收件电话");
                cols.Add("RevCountry", "收件国家");
                cols.Add("GoodsName", "物品描述");
                cols.Add("sl", "货物数量");
                cols.Add("price", "声明价值");
                cols.Add("bz", "备注");
                cols.Add("ckh", "参考号");
                // PostDate is written as text in the form year/month/day hour:minute.
                cols.Add("PostDate", "批次", DbType.String, "yyyy/MM/dd HH:mm");
                cols.Add("bgh", "报关单号");
                cols.Add("TotalWeight", "重量");

                MicrosoftExcel ExcelHelp = new MicrosoftExcel();
                return ExcelHelp.Export(dt, cols);
            }
            //荷兰小包
            else if (PostId == (int)GoodsFlowComtype.hzxb)
            {
                // Like the range branch, this one exports parcels and goods details as two sheets,
                // without the sender columns.
                sublus = MateData.GetPostDataOrderHZXB(CompanyId, PostId, SDate.Value, EDate.Value);

                TableColumnCollection cols = new TableColumnCollection();

                cols.Add("TrackCode", "运单号");
                cols.Add("CountryName", "寄达国家（中文）");
                cols.Add("RevCountry", "寄达国家（英文）");
                cols.Add("RevProvince", "州名");
                cols.Add("RevCity", "城市名");
                cols.Add("RevAddr", "收件人详细地址");
                cols.Add("RevName", "收件人姓名");
                cols.Add("RevPhone", "收件人电话");
                cols.Add("RevPostCode", "邮编");

                TableColumnCollection detailcols = new TableColumnCollection();

                detailcols.Add("TrackCode", "运单码");
                detailcols.Add("GoodsName", "货物中文名称");
                detailcols.Add("GoodsEnglisgName", "货物英文名称");
                detailcols.Add("GoodsNum", "数量");
                detailcols.Add("Weight", "重量");
                detailcols.Add("Price", "申报金额");
                detailcols.Add("CN", "原产地");

                MicrosoftExcel ExcelHelp = new MicrosoftExcel();
                return ExcelHelp.ExportTwo(sublus.Tables[0], sublus.Tables[1], cols, detailcols);
            }
            else if (PostId == (int)GoodsFlowComtype.hzyd)
            {
                // IndexNo is filled in place with 1 to n in row order, so the export numbers rows
                // from 1. The query's table must already contain an IndexNo column.
                dt = MateData.GetHZPostDataOrder(CompanyId, PostId, SDate.Value, EDate.Value);
                if (dt != null)
                {
                    for (int kk = 0; kk < dt.Rows.Count; kk++)
                    {
                        dt.Rows[kk]["IndexNo"] = kk + 1;
                    }
                }

                //国家	城市	运货方式	远单码	跟踪号	
                TableColumnCollection cols = new TableColumnCollection();
                cols.Add("IndexNo", "序号");
                cols.Add("TrackCode", "运单号");
                cols.Add("RevCountry", "国家（英文）");
                cols.Add("RevCity", "城市");
                cols.Add("postname", "运货方式");
                // TrackCode is mapped twice, so the same value appears under two different
                // headers.
                cols.Add("TrackCode", "运单码");
                cols.Add("CountryName", "国家（中文）");


                MicrosoftExcel ExcelHelp = new MicrosoftExcel();
                return ExcelHelp.Export(dt, cols);
            }
            else
            {
                // Any channel not matched above gets the general single-sheet export, which
                // includes sender, weight and goods columns.
                dt = MateData.GetPostDataOrder(CompanyId, PostId, SDate.Value, EDate.Value);

                TableColumnCollection cols = new TableColumnCollection();


                cols.Add("TrackCode", "条形码");
                cols.Add("CountryName", "寄达国家（中文）");
                cols.Add("RevCountry", "寄达国家（英文）");
                cols.Add("RevProvince", "州名");
                cols.Add("RevCity", "城市名");
                cols.Add("RevAddr", "收件人详细地址");
                cols.Add("RevName", "收件人姓名");
                cols.Add("RevPhone", "收件人电话");
                cols.Add("EnglishAddress", "寄件人详细地址（英文）");
                cols.Add("SendName", "寄件人姓名");
                cols.Add("Phone", "寄件人电话");
                cols.Add("GoodsType", "内件类型代码");
                cols.Add("TotalWeight", "重量");
                cols.Add("RevPostCode", "邮编");
                cols.Add("GoodsName", "货物描述");

                MicrosoftExcel ExcelHelp = new MicrosoftExcel();
                return ExcelHelp.Export(dt, cols);
            }

        }
    }
}
