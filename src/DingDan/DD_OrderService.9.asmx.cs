/*
 * Web service endpoints for order handling: each one checks the session first, then calls
 * DD_OrderData and, for the goods-allocation actions, writes a log entry for the session user. The
 * allocation methods pass their arguments almost directly to the data layer. The shipping methods
 * choose which logistics channel an order uses and obtain its tracking code. ChangeOrderPost
 * checks the channel's default sender address, then UpdateOrderPost checks the destination country
 * and stores the new channel. GetOrderTrackCodeModel loads the channel for the session company and
 * hands it to GetOrderPostCode, which takes an inner code, collects codes for spare rows, or
 * builds a carrier request, then writes the code or the error back to the order.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Web.Services.Description;
using System.ComponentModel;
using NetLibrary.Express;
using Newtonsoft.Json;
using System.Web.Configuration;

using TradeModel;
using TradeData;



namespace TradeManage.DingDan
{
    /// <summary>
    /// OrderService 的摘要说明
    /// </summary>
    public partial class DD_OrderService : System.Web.Services.WebService
    {

        //强制取消分配
        [WebMethod(EnableSession = true)]
        public void UpdateOrderNoBuy(int OrderId)
        {
            // Login runs before the session is read, so UserId comes from the checked session;
            // Convert.ToInt32 turns a missing entry into 0.
            Pages.Login(Session);
            DD_OrderData dmDD_Order = new DD_OrderData();
            int UserId = Convert.ToInt32(Session["UserId"]);
            // Cancels the goods allocation for the whole order; the log entry is written only if
            // this call returns without throwing.
            dmDD_Order.UpdateOrderNoBuy(OrderId);
            Pages.SaveLog(UserId, "订单日志", "取消货物分配", OrderId);
        }
        //强制匹配订单
        [WebMethod(EnableSession = true)]
        public void UpdateOrderBuy(int OrderId)
        {
            Pages.Login(Session);
            DD_OrderData dmDD_Order = new DD_OrderData();
            int UserId = Convert.ToInt32(Session["UserId"]);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Unlike UpdateOrderNoBuy, re-allocation also receives the session company, so the
            // same OrderId is matched again within that company's data.
            dmDD_Order.UpdateOrderBuyForTM(OrderId, CompanyId);
            Pages.SaveLog(UserId, "订单日志", "重新货物分配", OrderId);
        }

        //修改配货记录
        [WebMethod(EnableSession = true)]
        public void UpdateOrderGoodsSKU(int OrderId, int Id, decimal? GoodsPrice, int GoodsNum, int DetailId, string GoodsSKU, string GoodsName)
        {
            Pages.Login(Session);
            DD_OrderData dmDD_Order = new DD_OrderData();
            int UserId = Convert.ToInt32(Session["UserId"]);
            // CompanyId is read but not passed on; the update is keyed by the allocation row Id
            // together with OrderId and DetailId.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            // GoodsPrice is nullable and is passed through unchanged, so the data layer decides
            // what a null price means for the record.
            dmDD_Order.UpdateOrderGoodsSKU(Id, OrderId, GoodsPrice, GoodsNum, DetailId, GoodsSKU, GoodsName);
            // The log text starts with the SKU so the order log shows which allocation line
            // changed.
            Pages.SaveLog(UserId, "订单日志", GoodsSKU + "修改分配", OrderId);
        }
        //删除配货记录
        [WebMethod(EnableSession = true)]
        public void DeleteOrderGoodsSKU(int OrderId, int Id, string GoodsSKU, string GoodsName)
        {
            Pages.Login(Session);
            DD_OrderData dmDD_Order = new DD_OrderData();
            int UserId = Convert.ToInt32(Session["UserId"]);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Only the allocation row Id selects what is deleted; OrderId, GoodsSKU and GoodsName
            // are used only for the log entry.
            dmDD_Order.DeleteOrderGoodsSKU(Id);
            // Example: GoodsName "Mug" and GoodsSKU "M01" give a log text that starts "Mug[M01]"
            // and is followed by the deletion note.
            Pages.SaveLog(UserId, "订单日志", GoodsName + "[" + GoodsSKU + "]货物被删除", OrderId);
        }


        //获取订单跟踪码
        [WebMethod(EnableSession = true)]
        public DT_TrackCode GetOrderTrackCodeModel(DT_Order model)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // error and TrackCode start empty, so a null model returns a result with no error and
            // no code.
            string error = "";
            JC_ExpressService dmBase = new JC_ExpressService();
            DT_TrackCode md = new DT_TrackCode();
            string TrackCode = "";

            if (model != null)
            {
                DD_OrderData dmOrder = new DD_OrderData();
                // The channel is looked up with the session company and the order's Post value,
                // not with any company id sent by the client.
                JC_ExpressPost o_express = dmBase.GetExpressModel(CompanyId, model.Post.Value);

                // GetOrderPostCode returns an empty string on success and an error text otherwise;
                // it sets TrackCode only when a code was obtained.
                error = GetOrderPostCode(o_express, model.PlatOrderCode, model.OrderId.Value, model.Post.Value,
                    CompanyId, model.IsSpare, out TrackCode);
            }
            md.Error = error;
            // Spare-row codes are joined with trailing commas, so "A1,B2," is returned as "A1,B2";
            // a single code without commas passes through unchanged.
            md.TrackCode = TrackCode.Trim(',');
            return md;
        }



        //修改物流渠道
        [WebMethod(EnableSession = true)]
        public string ChangeOrderPost(int OrderId, int PostId)
        {
            Pages.Login(Session);
            DT_TrackCode md = new DT_TrackCode();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            JC_ExpressService dmBase = new JC_ExpressService();
            // The lookup is scoped to the session company; a null result is handled the same way
            // as a channel with no sender address.
            JC_ExpressPost o_express = dmBase.GetExpressModel(CompanyId, PostId);
            // DefaultAddr counts as set only when it has a value other than 0; otherwise the call
            // stops with a message asking for a sender address to be configured first.
            if (o_express==null||(!o_express.DefaultAddr.HasValue || o_express.DefaultAddr.Value==0))
            {
                return "该物流渠道没有设置过发货地址，请先到系统管理下面的物流快递处设置发货地址";
            }

            string message = "";
            // The out value is dropped because UpdateOrderPost always leaves it empty; the
            // returned string is empty on success or holds the validation error.
            string Error = UpdateOrderPost(o_express, OrderId, PostId, CompanyId, out message);
            return Error;
        }

     

        /// <summary>
        /// Moves an order to channel PostId after checking that it has a country code and that
        /// IsExpress accepts the channel for that country; returns "" on success or an error that
        /// starts with the platform order code.
        /// </summary>
        public string UpdateOrderPost(JC_ExpressPost md,int OrderId, int PostId,int CompanyId, out string TrackCode)
        {
            DD_OrderData dmOrder = new DD_OrderData();
            JC_PostAddress o_postAddress = new JC_PostAddress();
            JC_ExpressService dmBase = new JC_ExpressService();
            BaseService dmService = new BaseService();


            // The order is loaded before any check, because its PlatOrderCode starts every error
            // message below.
            DT_OrderModel model = dmOrder.GetOrderModel(OrderId);
            TrackCode = "";
            List<DT_OrderGoods> o_Goods = dmOrder.GetOrderGoodsDetailList(OrderId);

            if (md != null)
            {   //手工物流
                // When a channel model is given and PostId is 9, the method reports success
                // without checking the country or storing the channel.
                if (PostId == 9)
                {
                    return "";
                }
            }
            string Error = "";
            BaseService ser = new BaseService();
            // Null and empty country codes are both rejected before IsExpress is called.
            if (model.CountryCode == null || model.CountryCode == "")
            {
                Error = model.PlatOrderCode + "的订单国家代码没对应;";
                return Error;
            }
            else
            {
                // IsExpress receives both the country name and the country code; a result of 0 or
                // below means the channel does not serve that country.
                int Express = ser.IsExpress(CompanyId, PostId, model.RevCountry,model.CountryCode);
                if (Express <= 0)
                {
                    Error = model.PlatOrderCode + "的订单国家不支持该物流发送;";
                    return Error;
                }
            }
            // Both checks have passed at this point, so Error is still empty and the channel
            // change is stored.
            if (Error == "")
            {
                dmOrder.UpdateTrackPost(PostId, OrderId);
            }
            return Error;



        }

        /// <summary>
        /// Obtains a tracking code for one order on channel md and records the outcome on the
        /// order. It returns "" on success, with the code in TrackCode, or PlatCode followed by the
        /// error text. A null channel or PostType 4 returns early and nothing is recorded.
        /// </summary>
        public string GetOrderPostCode(JC_ExpressPost md, string PlatCode, int OrderId, int PostId, int CompanyId, int? IsSpare, out string TrackCode)
        {
            DD_OrderData dmOrder = new DD_OrderData();
            JC_PostAddress o_postAddress = new JC_PostAddress();
            JC_ExpressService dmBase = new JC_ExpressService();
            BaseService dmService = new BaseService();
            TrackCode = "";


            // PostType 4 channels get no code here and nothing is written; the caller sees success
            // with an empty TrackCode.
            if (md != null && md.PostType == 4)
            {
                return "";
            }
            string Error = "";
            string Result = "";
            BaseService dmPacket = new BaseService();
            // With no channel there is nothing to request, so the order is left unchanged.
            if (md == null)
            {
                return "";
            }
            if (md!=null)
            {
                // Without a CheckCode no carrier API is called, so the code comes either from the
                // spare rows or from GetInnerExpressCode for the company and channel.
                if (md.CheckCode == null || md.CheckCode=="")
                {
                    // IsSpare equal to 1 selects the spare-row path; null or any other value takes
                    // the inner-code path.
                    if (IsSpare == 1)
                    {
                        var temp = dmOrder.GetSpareOrderListNew(OrderId);
                        if (temp != null)
                        {
                            foreach (var item in temp)
                            {
                                string Track = "";
                                // GetOrderPostCodeNew is called once per spare row with the same
                                // order arguments, and each non-empty code is stored on that row
                                // by its Id.
                                GetOrderPostCodeNew(md, PlatCode, OrderId, PostId, CompanyId, out Track);
                                if (Track != "")
                                {
                                    dmOrder.UpdateSpareOrderTrackCode(item.Id.Value, Track);
                                    // Codes build up as "code,", so two rows give "A1,B2,";
                                    // GetOrderTrackCodeModel trims the trailing comma.
                                    Result += Track + ",";
                                }
                            }
                        }
                    }
                    else
                    {
                        Result = dmBase.GetInnerExpressCode(CompanyId, PostId);
                    }

                }
                else
                {

                    // Exceptions from the data loads or a carrier call are caught and their
                    // message is appended to Error, so the method then records a failure instead
                    // of throwing.
                    try
                    {
                        // Every carrier branch below needs this model; if it is null, no carrier
                        // request is made.
                        DT_OrderModel model = dmOrder.GetOrderModel(OrderId);
                        if (IsSpare == 1)
                        {
                            // Spare rows get their own codes here, before the carrier branch runs
                            // for the order itself.
                            var temp = dmOrder.GetSpareOrderListNew(OrderId);
                            if (temp != null )
                            {
                                foreach (var item in temp)
                                {
                                    string Track = "";
                                    GetOrderPostCodeNew(md, PlatCode, OrderId, PostId, CompanyId, out Track);
                                    if (Track != "")
                                    {
                                        dmOrder.UpdateSpareOrderTrackCode(item.Id.Value, Track);
                                        Result += Track + ",";
                                    }
                                }
                            }
                        }
                        // Each carrier branch needs at least one goods line, and the first line is
                        // read directly in the PostType 1 branch.
                        List<DT_OrderGoods> goods = dmOrder.GetOrderGoodsDetailList(OrderId);
                        if (md != null && model != null)
                        {
                            //易邮宝
                            if (md.PostType == 1)
                            {
                                if (md.CheckCode != null && md.CheckCode != "" && goods != null && goods.Count > 0)
                                {

                                    if (o_postAddress == null)
                                    {
                                        Error = "发货地址没选择;";
                                        return Error;
                                    }

                                    EubApi eub = new EubApi();
                                    Eub_Order o_order = new Eub_Order();
                                    o_order.Orderid = model.PlatOrderCode;
                                    if (md.operationtype != null)
                                    {
                                        // operationtype defaults to 0 and clcttype defaults to 1
                                        // when the channel leaves them unset.
                                        o_order.operationtype = md.operationtype.Value;
                                    }
                                    else
                                    {
                                        o_order.operationtype = 0;
                                    }
                                    o_order.customercode = md.customercode;
                                    o_order.vipcode = md.vipcode;
                                    if (md.clcttype != null)
                                    {
                                        o_order.clcttype = md.clcttype.Value; //  0 纸质运单   1 电子运单
                                    }
                                    else
                                    {
                                        o_order.clcttype = 1;
                                    }
                                    o_order.pod = false;
                                    o_order.untread = "Returned";

                                    //计算体积重
                                    if (goods != null && goods.Count > 0 && goods[0].Solid != null)
                                    {
                                        // Volume weight is the first line's Solid divided by 6000
                                        // and converted to an integer: Solid 30000 gives 5, and
                                        // 15000 gives 2.5, which Convert.ToInt32 rounds to the
                                        // even value 2.
                                        o_order.volweight = Convert.ToInt32(goods[0].Solid / 6000);
                                    }
                                    else
                                    {
                                        o_order.volweight = 0;
                                    }
                                    o_order.startdate = DateTime.Now;
                                    // The request window runs from now to 15 days ahead.
                                    o_order.enddate = DateTime.Now.AddDays(15);
                                    o_order.sku1 = goods[0].GoodsSKU;
                                    o_order.printcode = "03";
                                    // The platform order code is sent as both the order id and the
                                    // barcode.
                                    o_order.barcode = model.PlatOrderCode;


                                    //发件人
                                    Eub_Person p_send = new Eub_Person();

                                    p_send.company = o_postAddress.CompanyEnglishName;
                                    p_send.email = o_postAddress.Email;
                                    p_send.name = o_postAddress.SendEnglishName;
                                    p_send.phone = o_postAddress.Phone;
                                    p_send.province = o_postAddress.province;
                                    p_send.city = o_postAddress.city;
                                    p_send.country = "CN";
                                    p_send.county = o_postAddress.county;
                                    p_send.street = o_postAddress.EnglishAddress;
                                    p_send.postcode = o_postAddress.PostCode;
                                    o_order.sender = p_send;

                                    //收件人
                                    Eub_Person p_receiver = new Eub_Person();
                                    p_receiver.name = model.RevName;
                                    p_receiver.phone = model.RevPhone;
                                    // A null or empty province is sent as a single space rather
                                    // than an empty value.
                                    if (model.RevProvince == null || model.RevProvince == "")
                                    {
                                        p_receiver.province = " ";
                                    }
                                    else
                                    {
                                        p_receiver.province = model.RevProvince;
                                    }
                                    p_receiver.county = model.RevArea;
                                    p_receiver.city = model.RevCity;
                                    p_receiver.country = model.CountryCode;
                                    p_receiver.street = model.RevAddr;
                                    p_receiver.postcode = model.RevPostCode;

                                    o_order.receiver = p_receiver;

                                    //寄件人
                                    Eub_Person p_collector = new Eub_Person();

                                    p_collector.company = o_postAddress.CompanyName;
                                    p_collector.email = o_postAddress.Email;
                                    p_collector.name = o_postAddress.SendName;
                                    p_collector.phone = o_postAddress.Phone;
                                    p_collector.province = o_postAddress.province;
                                    p_collector.country = "CN";
                                    p_collector.city = o_postAddress.city;
                                    p_collector.county = o_postAddress.county;
                                    p_collector.street = o_postAddress.Address;
                                    p_collector.postcode = o_postAddress.PostCode;
                                    o_order.collect = p_collector;

                                    //产品
                                    List<Eub_Goods> p_Goods = new List<Eub_Goods>();
                                    if (goods != null)
                                    {
                                        foreach (DT_OrderGoods item in goods)
                                        {
                                            Eub_Goods p_goods = new Eub_Goods();
                                            p_goods.cnname = item.GoodsName;
                                            // The English name falls back to the Chinese name when
                                            // it is missing.
                                            if (item.GoodsEnglisgName == null || item.GoodsEnglisgName == "")
                                            {
                                                p_goods.enname = item.GoodsName;
                                            }
                                            else
                                            {
                                                p_goods.enname = item.GoodsEnglisgName;
                                            }
                                            p_goods.count = item.GoodsNum.Value;
                                            p_goods.unit = "件";
                                            // Every goods line is declared with a fixed value of
                                            // 10 and a fixed weight of 0.2, whatever the order's
                                            // price or weight.
                                            p_goods.delcarevalue = Convert.ToDecimal(10);
                                            p_goods.weight = Convert.ToDecimal(0.2);
                                            p_goods.origin = "CN";
                                            p_goods.description = "";
                                            p_Goods.Add(p_goods);
                                        }
                                    }
                                    o_order.ListGoods = p_Goods;

                                    // SendGoods returns the tracking code and fills Error by
                                    // reference when the request fails.
                                    Result = eub.SendGoods(o_order, md.CheckCode, ref Error);

                                }

                            }
                            else if (md.PostType == 2 && goods != null && goods.Count > 0)
                            {   //比邮宝

                                if (md.CheckCode != null && md.CheckCode != "" && goods != null && goods.Count > 0)
                                {

                                    if (o_postAddress == null)
                                    {
                                        Error = "发货地址没选择;";
                                        return Error;
                                    }

                                    BelgiumApi bel = new BelgiumApi();

                                    Belgium_Order o_order = new Belgium_Order();
                                    // ContractId is fixed at 1 for every request.
                                    o_order.ContractId = 1;//大客户合作伙伴标识
                                    o_order.RecipientZipCode = model.RevPostCode;//收件人邮编
                                    o_order.RecipientName = model.RevName;//收件人姓名
                                    o_order.RecipientStreet = model.RevAddr;//收件人地址
                                    o_order.OrderNumber = model.PlatOrderCode;//客户系统内订单编号，具有唯一性
                                    o_order.RecipientCity = model.RevCity;//城市
                                    o_order.RecipientState = model.RevProvince;//州（洲 ）
                                    o_order.RecipientCountry = model.CountryCode;//国家简码
                                    o_order.PhoneNumber = model.RevPhone;//收件人电话
                                    o_order.Email = model.RevMail;
                                    o_order.SenderName = o_postAddress.SendEnglishName;//发件人姓名；
                                    o_order.SenderAddress = o_postAddress.EnglishAddress;//发件人地址
                                    //来自订单的商品清单
                                    List<Belgium_Goods> goodsArr = new List<Belgium_Goods>();
                                    foreach (DT_OrderGoods item in goods)
                                    {
                                        Belgium_Goods good = new Belgium_Goods();
                                        good.Sku = item.GoodsSKU;
                                        good.ChineseContentDescription = item.GoodsName;
                                        good.ItemContent = item.GoodsEnglisgName;
                                        good.ItemCount = item.GoodsNum.Value;
                                        if (item.GoodsPrice != null)
                                        {
                                            if (item.GoodsNum != null)
                                            {
                                                // The line value is price times quantity, converted
                                                // to an integer: 12.5 × 3 = 37.5 becomes 38. When
                                                // the price is null, Value is not set.
                                                good.Value = Convert.ToInt32(item.GoodsPrice.Value * item.GoodsNum.Value);
                                            }

                                        }
                                        // The currency comes from each goods line, not from the
                                        // order.
                                        good.Currency = item.MoneyCode;
                                        if (item.Weight != null)
                                        {
                                            // The weight is converted to an integer, so a
                                            // fractional weight is rounded; a null weight leaves
                                            // it unset.
                                            good.Weight = Convert.ToInt32(item.Weight.Value);
                                        }
                                        goodsArr.Add(good);
                                    }
                                    o_order.ListGoods = goodsArr;

                                    // The order is submitted with the channel's CheckCode; Result
                                    // holds the returned code or stays empty on failure.
                                    Result = bel.SendGoods(o_order, md.CheckCode, ref Error);
                                }

                            }
                            else if (md.PostType == 3 && md.CheckCode != null && md.CheckCode != "" && goods != null && goods.Count > 0)
                            {   //顺丰

                                if (md.CheckCode != null && md.CheckCode != "" && goods != null && goods.Count > 0)
                                {
                                    if (o_postAddress == null)
                                    {
                                        Error = "发货地址没选择;";
                                        return Error;

                                    }

                                    sfApi sf = new sfApi();

                                    sf_Order o_order = new sf_Order();
                                    if (md.operationtype != null)
                                    {
                                        // express_type is the channel's operationtype as text, and
                                        // defaults to "1".
                                        o_order.express_type = md.operationtype.Value.ToString();//快件产品类别
                                    }
                                    else
                                    {
                                        o_order.express_type = "1";
                                    }

                                    o_order.d_tel = model.RevPhone;//联系电话
                                    // The recipient name is used as both the company and the
                                    // contact.
                                    o_order.d_company = model.RevName;
                                    o_order.d_contact = model.RevName;
                                    o_order.d_address = model.RevAddr;
                                    o_order.orderid = model.PlatOrderCode;
                                    o_order.d_county = model.RevArea;
                                    o_order.d_city = model.RevCity;
                                    o_order.d_post_code = model.RevPostCode;
                                    o_order.d_deliverycode = model.CountryCode;

                                    o_order.d_province = model.RevProvince;//region_id_1
                                    o_order.d_country = model.RevCountry;

                                    //货物总量(kg)
                                    o_order.cargo_total_weight = Convert.ToDecimal(0.0052);

                                    o_order.j_tel = o_postAddress.Phone;//联系电话
                                    o_order.j_company = o_postAddress.CompanyEnglishName;
                                    o_order.j_province = o_postAddress.province;//region_id_1
                                    o_order.j_city = o_postAddress.city;//region_id_2
                                    o_order.j_county = o_postAddress.county;//region_id_3
                                    o_order.j_contact = o_postAddress.SendEnglishName;
                                    o_order.j_address = o_postAddress.EnglishAddress;//发送者地址
                                    o_order.j_post_code = o_postAddress.PostCode;
                                    // The declared value and its currency come from the order
                                    // totals, while each goods line below uses fixed amounts.
                                    o_order.declared_value = model.TotalPrice;//订单金额非必须
                                    o_order.declared_value_currency = model.MoneyCode;//订单金额的币种
                                    o_order.parcel_quantity = 1;//包裹数量默认为1
                                    // With pay method 1, custid must hold a valid monthly account,
                                    // and it is taken from the channel's customercode.
                                    o_order.pay_method = 1;
                                                            // 1：寄付月结【必须上传月结账号 custid 且有效】
                                                            //2：到付
                                    o_order.custid = md.customercode;//月结帐号

                                    //包裹长度（cm）cargo_length
                                    //包裹宽度（cm）cargo_width
                                    //包裹高度（cm）cargo_height
                                    o_order.cargo_length = Convert.ToDecimal(60);
                                    o_order.cargo_width = Convert.ToDecimal(60);
                                    // Every parcel is sent with fixed 60 cm dimensions and the
                                    // fixed total weight set above.
                                    o_order.cargo_height = Convert.ToDecimal(60);
                                    //商品清单
                                    List<sf_Goods> goodsArr = new List<sf_Goods>();

                                    foreach (DT_OrderGoods item in goods)
                                    {
                                        sf_Goods good = new sf_Goods();
                                        good.name = item.GoodsSKU;
                                        good.count = item.GoodsNum.Value;
                                        good.unit = "piece";
                                        if (item.Weight != null)
                                        {
                                            good.weight = Convert.ToDecimal(item.Weight.Value);
                                        }
                                        else
                                        {
                                            // A line with no weight is sent with weight 100.
                                            good.weight = Convert.ToDecimal(100);

                                        }
                                        // Each line is declared at a fixed amount of 10 USD, with
                                        // origin China.
                                        good.amount = Convert.ToDecimal(10);
                                        good.currency = "USD";
                                        good.source_area = "China";
                                        goodsArr.Add(good);
                                    }
                                    o_order.ListGoods = goodsArr;

                                    sf.UserCode = md.UserCode;
                                    // The credentials are set on the sfApi instance rather than
                                    // passed to SendGoods, so they must be set before the call.
                                    sf.CheckCode = md.CheckCode;

                                    Result = sf.SendGoods(o_order, ref Error);

                                }
                            }

                        }



                    }
                    catch (Exception ex)
                    {
                        Error += ex.Message;
                    }
                }
            }               
            // Any non-empty Result, including codes gathered only from spare rows, is stored
            // together with whatever Error has collected.
            if (Result != null && Result != "")
            {
                dmOrder.UpdateTrackCode(Result, PostId, OrderId, Error);

            }
            else if (md.PostType != 4)
            {
                // The missing-code message is appended after any earlier error text, and
                // UpdateTrackCodeError records it against the order and channel.
                Error += "未获取到跟踪码";
                dmOrder.UpdateTrackCodeError(OrderId, PostId, Error);
            }

            if ((Result != null && Result != ""))
            {
                // On success the code goes out through TrackCode and an empty string signals no
                // error.
                TrackCode = Result;
                return "";
            }
            else
            {
                // Example: PlatCode "P100" with no code obtained gives "P100的订单未获取到跟踪码", with any
                // caught exception message placed before the final phrase.
                return PlatCode + "的订单" + Error;
            }




        }


       

    }
}
