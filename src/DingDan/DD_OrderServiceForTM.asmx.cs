/*
 * Exposes session-backed web methods that obtain carrier tracking numbers for orders and run
 * follow-up calls against one carrier's parcel API. GetOrderTrackCodeModel reads the company from
 * the session, loads the order's shipping-channel settings and hands them to GetOrderPostCode.
 * That method picks a carrier branch from the channel's PostType, Name or LogisticsName, builds
 * the request from the stored order and its goods, and collects a tracking string. A usable string
 * is saved as an apply record, and a missing one is saved as an error against the order.
 * OnewordCreate, OnewordGetTrackCode2, OnewordGetPdf and OnewordUpdateWeight call the parcel
 * endpoints directly, linking each submitted parcel to a process code that later label and weight
 * calls use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using NetLibrary;
using TradeModel;
using TradeData;
using NetLibrary.Express;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace TradeManage.DingDan
{
    /// <summary>
    /// 订单服务
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class DD_OrderServiceForTM : System.Web.Services.WebService
    {

        /// <summary>
        /// Takes no input and returns a fixed greeting without touching the session.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// 获取订单运单号
        /// </summary>
        /// <param name="model">订单</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public DT_TrackCode GetOrderTrackCodeModel(DT_Order model)
        {
            // Runs the shared login step before any session value is read; the same session is
            // read again for Name when GetOrderPostCode saves a successful record.
            Pages.Login(Session);

            // Convert.ToInt32 turns a missing session value (null) into 0, so the channel lookup
            // then runs for company 0 instead of throwing.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string resultInfo = "";
            JC_ExpressService serBLL = new JC_ExpressService();
            DT_TrackCode dt = new DT_TrackCode();
            string trackCode = "";
            // A null order skips every lookup, and the reply then carries an empty Error and an
            // empty TrackCode.
            if (model != null)
            {
                DD_OrderData orderBLL = new DD_OrderData();
                //获取物流渠道信息
                JC_ExpressPost ExpressModel = serBLL.GetExpressModel(CompanyId, (int)model.Post);
                resultInfo = GetOrderPostCode(ExpressModel, model.PlatOrderCode, (int)model.OrderId, (int)model.Post, CompanyId, model.IsSpare, out trackCode);
            }


            // Error holds GetOrderPostCode's return value: empty on success or when nothing was
            // attempted, otherwise the platform order code joined with the collected messages.
            dt.Error = resultInfo;
            // Only leading and trailing commas are stripped, so an inner comma between the
            // tracking number and a second code is kept; for example, "LX1,P9" stays unchanged.
            dt.TrackCode = trackCode.Trim(new char[] { ',' });
            return dt;
        }



        /// <summary>
        /// 获取订单运单号
        /// </summary>
        /// <param name="OrderId">订单id</param>
        /// <param name="PostId">运单id</param>
        /// <returns></returns>
        public string GetOrderPostCode(JC_ExpressPost md, string PlatCode, int OrderId, int PostId, int CompanyId,int? IsSpare, out string TrackCode)
        {
            // Works in three stages. It first returns early when there is nothing to request, then
            // gets a tracking string from an internal generator or one carrier branch, and finally
            // records the outcome. It returns an empty string on success, with the string in
            // TrackCode, or a message naming PlatCode otherwise.
            DD_OrderData orderBLL = new DD_OrderData();
            // iModel starts as a newly constructed address object; the WishYouApi branch replaces
            // it with the company's stored send address, and the other branches read it as it is.
            JC_PostAddress iModel = new JC_PostAddress();
            JC_ExpressService serBLL = new JC_ExpressService();
            BaseService baseBLL = new BaseService();
            // TrackCode is cleared first so that every early return leaves it empty.
            TrackCode = "";
            // Channels with PostType 4 return an empty string with no tracking number, no error
            // record and no message.
            if (md != null && md.PostType == 4)
            {
                return "";
            }
            // resultInfo gathers messages from every stage, including API messages passed back by
            // ref and exception text, and becomes the failure message at the end.
            string resultInfo = "";
            string orderCode = "";
            string mailno = "";
            BaseService bs = new TradeData.BaseService();
            // A null channel also returns an empty message, so the caller reports neither an error
            // nor a tracking number.
            if (md == null)
            {
                return "";
            }
            // Without a CheckCode no carrier API is called: the number comes from the service's
            // internal generator for this company and channel, and the whole carrier block is
            // skipped.
            if (md.CheckCode == null || md.CheckCode == "")
            {
                mailno = serBLL.GetInnerExpressCode(CompanyId,PostId);
            }
            else
            {
                #region
                try
                {
                    // The order and its goods lines are loaded by id; any exception while reading
                    // them or building a request is caught below and appended to resultInfo rather
                    // than thrown.
                    DT_OrderModel odm = orderBLL.GetOrderModel(OrderId);
                    List<DT_OrderGoods> odGoodsList = orderBLL.GetOrderGoodsDetailList(OrderId);
                    orderCode = odm.OrderCode;
                    // Branches are tested in order and the first match wins: PostType 1, then Name
                    // BPost, LogisticsName SF Express, Name DeYou, a Name containing Wish,
                    // LogisticsName OneWorld, then the YanWenApi names. A channel that matches
                    // none of them leaves mailno empty.
                    if (md != null && odm != null)
                    {
                        #region E邮宝
                        // PostType 1 builds an Eub_Order for EubApi; without a CheckCode or at
                        // least one goods line nothing is sent and mailno stays empty.
                        if (md.PostType == 1)
                        {
                            if (md.CheckCode != null && md.CheckCode != "" && odGoodsList != null && odGoodsList.Count > 0)
                            {
                                if (iModel == null)
                                {
                                    resultInfo = "发货地址没选择;";
                                    return resultInfo;
                                }
                                EubApi api = new EubApi();
                                Eub_Order order = new Eub_Order();
                                order.Orderid = odm.PlatOrderCode; //平台单号
                                // A null operationtype falls back to 0, and a null clcttype falls
                                // back to 1.
                                if (md.operationtype != null)
                                    order.operationtype = (int)md.operationtype;
                                else
                                    order.operationtype = 0;
                                order.customercode = md.customercode;
                                order.vipcode = md.vipcode; //客户编码
                                if (md.clcttype != null)
                                    order.clcttype = (int)md.clcttype;
                                else
                                    order.clcttype = 1;
                                order.pod = false;  //是否签回签收
                                order.untread = "Returned";
                                // The first goods line's Solid is divided by 6000 and rounded to
                                // an int by Convert.ToInt32, so a Solid of 12000 gives 2 and a
                                // missing Solid gives 0.
                                if (odGoodsList != null && odGoodsList.Count > 0 && odGoodsList[0].Solid != null)
                                {
                                    order.volweight = Convert.ToInt32((odGoodsList[0].Solid / 6000));  //邮政要重量数字
                                }
                                else
                                {
                                    order.volweight = 0; //邮政要重量数字
                                }

                                // The pickup window runs from the current server time to 15 days
                                // later.
                                order.startdate = DateTime.Now;
                                order.enddate = DateTime.Now.AddDays(15);
                                // Only the first goods line supplies the SKU; the guard at the top
                                // of this branch ensures that the list has at least one entry.
                                order.sku1 = odGoodsList[0].GoodsSKU;
                                order.printcode = "03";
                                order.barcode = odm.PlatOrderCode;
                                // The sender block uses the English-named fields of iModel
                                // (CompanyEnglishName, SendEnglishName, EnglishAddress), while the
                                // collect block below uses CompanyName, SendName and Address; both
                                // fix the country to CN.
                                Eub_Person seder = new Eub_Person();
                                seder.company = iModel.CompanyEnglishName;
                                seder.email = iModel.Email;
                                seder.name = iModel.SendEnglishName;
                                seder.phone = iModel.Phone;
                                seder.province = iModel.province;
                                seder.city = iModel.city;
                                seder.country = "CN";
                                seder.county = iModel.county;
                                seder.street = iModel.EnglishAddress;
                                seder.postcode = iModel.PostCode;
                                order.sender = seder;

                                Eub_Person receiver = new Eub_Person();
                                receiver.name = odm.RevName;
                                receiver.phone = odm.RevPhone;

                                // A blank receiver province returns its message at once, without
                                // the PlatCode prefix the normal exit adds and without writing an
                                // error record.
                                if (odm.RevProvince != null && odm.RevProvince != "")
                                {
                                    receiver.province = odm.RevProvince;
                                }
                                else
                                {
                                    resultInfo = "收件省不能为空;";
                                    return resultInfo;
                                }
                                string revpostCode = "";
                                // The postcode is cut to its first five characters and parsed as
                                // an integer, so "12345-6789" is sent as "12345"; a null or
                                // shorter code, or non-digits, throws and returns the postcode
                                // message instead.
                                try
                                {
                                    int poestCode1 = Convert.ToInt32(odm.RevPostCode.Substring(0, 5).Trim());
                                    revpostCode = poestCode1.ToString();
                                }
                                catch
                                {
                                    resultInfo = "收件邮编不正确;";
                                    return resultInfo;
                                }

                                // Only the province is required; city, county, country code and
                                // street are copied from the order without checks.
                                receiver.county = odm.RevArea;
                                receiver.city = odm.RevCity;
                                receiver.country = odm.CountryCode;
                                receiver.street = odm.RevAddr;
                                receiver.postcode = revpostCode;
                                order.receiver = receiver;

                                Eub_Person collect = new Eub_Person();
                                collect.company = iModel.CompanyName;
                                collect.email = iModel.Email;
                                collect.name = iModel.SendName;
                                collect.phone = iModel.Phone;
                                collect.province = iModel.province;
                                collect.country = "CN";
                                collect.city = iModel.city;
                                collect.county = iModel.county;
                                collect.street = iModel.Address;
                                collect.postcode = iModel.PostCode;
                                order.collect = collect;
                                List<Eub_Goods> glist = new List<Eub_Goods>();
                                if (odGoodsList != null)
                                {
                                    // Each goods line becomes one Eub_Goods with a fixed declared
                                    // value of 10 and a weight of 0.2; the English name falls back
                                    // to GoodsName when GoodsEnglisgName is blank.
                                    foreach (DT_OrderGoods gmd in odGoodsList)
                                    {
                                        Eub_Goods good = new Eub_Goods();
                                        good.cnname = gmd.GoodsName;
                                        if (gmd.GoodsEnglisgName == null || gmd.GoodsEnglisgName == "")
                                        {
                                            good.enname = gmd.GoodsName;
                                        }
                                        else
                                        {
                                            good.enname = gmd.GoodsEnglisgName;
                                        }
                                        // A null GoodsNum makes this cast throw, which ends in the
                                        // outer catch with the exception text in resultInfo.
                                        good.count = (int)gmd.GoodsNum;
                                        good.unit = "件";
                                        good.delcarevalue = 10;
                                        good.weight = Convert.ToDecimal(0.2);
                                        good.origin = "CN";
                                        good.description = "";
                                        glist.Add(good);

                                    }
                                }
                                order.ListGoods = glist;

                                // resultInfo is passed by ref so the API call can add its own
                                // messages; the returned string becomes mailno.
                                mailno = api.SendGoods(order, md.CheckCode, ref resultInfo);
                            }
                        }
                        #endregion

                        else if (md.Name == "BPost") //挂号小包
                        {
                            // This branch sends nothing to a carrier: once the CheckCode and goods
                            // checks pass, it takes a number from GetGZExpressCodeBP, which the
                            // DeYou branch below also calls without those checks.
                            if (md.CheckCode != null && md.CheckCode != "" && odGoodsList != null && odGoodsList.Count > 0)
                            {
                                if (iModel == null)
                                {
                                    resultInfo = "发货地址没选择;";
                                    return resultInfo;
                                }
                                if (mailno == null || mailno == "")
                                {
                                    mailno = serBLL.GetGZExpressCodeBP(CompanyId, PostId);
                                }
                            }
                        }
                        else if (md.LogisticsName == "SF Express")
                        {
                            #region 顺丰
                            // The sfApi branch maps Name to express_type: the first two names use
                            // operationtype or "9", and the next two use "A9" and "A2". Any other
                            // name under this LogisticsName leaves express_type unset and calls
                            // neither send method, so mailno stays empty.
                            if (md.CheckCode != null && md.CheckCode != "" && odGoodsList != null && odGoodsList.Count > 0)
                            {
                                if (iModel == null)
                                {
                                    resultInfo = "发货地址没选择;";
                                    return resultInfo;
                                }
                                NetLibrary.Express.sfApi api = new NetLibrary.Express.sfApi();
                                NetLibrary.Express.sf_Order order = new NetLibrary.Express.sf_Order();

                                if (md.Name == "顺丰E宝挂号" || md.Name == "顺丰E宝平邮")
                                {
                                    if (md.operationtype != null)
                                    {
                                        order.express_type = md.operationtype.ToString();
                                    }
                                    else
                                    {
                                        order.express_type = "9";
                                    }
                                }
                                else if (md.Name == "顺丰美国")
                                {
                                    order.express_type = "A9";
                                }
                                else if (md.Name == "顺丰欧洲")
                                {
                                    order.express_type = "A2";
                                }
                                // Receiver fields come straight from the order, with RevName used
                                // for both the company and the contact.
                                order.d_tel = odm.RevPhone;
                                order.d_company = odm.RevName;   //收件单位名
                                order.d_contact = odm.RevName;  //收件人名称
                                order.d_address = odm.RevAddr;
                                order.orderid = odm.OrderCode;
                                order.d_county = odm.RevArea;
                                order.d_city = odm.RevCity;
                                order.d_post_code = odm.RevPostCode;
                                order.d_deliverycode = odm.CountryCode;
                                order.d_province = odm.RevProvince;
                                order.d_country = odm.RevCountry;
                                // TotalWeight is divided by 1000, so a stored 1500 is sent as 1.5.
                                order.cargo_total_weight = Convert.ToDecimal(odm.TotalWeight) / 1000;
                                // Sender fields come from iModel's phone, English company name,
                                // English contact name and English address.
                                order.j_tel = iModel.Phone;
                                order.j_company = iModel.CompanyEnglishName;   //发件单位名
                                order.j_province = iModel.province;   //发件省
                                order.j_city = iModel.city;  //发件市
                                order.j_county = iModel.county;
                                order.j_contact = iModel.SendEnglishName;     //发件人姓名
                                order.j_address = iModel.EnglishAddress;
                                order.j_post_code = iModel.PostCode;
                                order.declared_value = odm.TotalPrice;
                                order.declared_value_currency = odm.MoneyCode;
                                order.parcel_quantity = 1;
                                order.pay_method = 1;
                                order.custid = md.customercode;
                                // Parcel dimensions are fixed at 60 on each side and the quantity
                                // at one, whatever the goods.
                                order.cargo_length = 60;
                                order.cargo_width = 60;
                                order.cargo_height = 60;
                                List<NetLibrary.Express.sf_Goods> glist = new List<NetLibrary.Express.sf_Goods>();
                                if (odGoodsList != null)
                                {
                                    // Each line gets its English name or "dress", its Weight or
                                    // 100, and its GoodsPrice or 10; every line uses USD and China
                                    // as the source area.
                                    foreach (DT_OrderGoods gmd in odGoodsList)
                                    {
                                        NetLibrary.Express.sf_Goods good = new NetLibrary.Express.sf_Goods();
                                        if (gmd.GoodsEnglisgName != null && gmd.GoodsEnglisgName != "")
                                        {
                                            good.ename = gmd.GoodsEnglisgName;
                                        }
                                        else
                                        {
                                            good.ename = "dress";
                                        }
                                        good.name = gmd.GoodsName;
                                        good.count = (int)gmd.GoodsNum;
                                        good.unit = "piece";
                                        if (gmd.Weight != null)
                                        {
                                            good.weight = gmd.Weight;
                                        }
                                        else
                                        {
                                            good.weight = 100;
                                        }
                                        good.amount = gmd.GoodsPrice == null ? 10 : (decimal)gmd.GoodsPrice;
                                        good.currency = "USD";
                                        good.source_area = "China";
                                        glist.Add(good);
                                    }
                                }
                                order.ListGoods = glist;
                                // Credentials are set on the api object just before sending;
                                // SendGoods handles the first two names and SendOU the other two,
                                // each taking resultInfo by ref for messages.
                                api.UserCode = md.UserCode;
                                api.CheckCode = md.CheckCode;
                                if (md.Name == "顺丰E宝挂号" || md.Name == "顺丰E宝平邮")
                                {
                                    mailno = api.SendGoods(order, ref resultInfo);
                                }
                                if (md.Name == "顺丰美国" || md.Name == "顺丰欧洲")
                                {
                                    mailno = api.SendOU(order, ref resultInfo);
                                }
                            }
                            #endregion

                        }
                        else if (md.Name == "DeYou")
                        {
                            mailno = serBLL.GetGZExpressCodeBP(CompanyId, PostId);
                        }
                        else if (md.Name.Contains("Wish"))
                        {
                            #region wish业务
                            // The WishYouApi branch uses UserCode as the API key and the order id
                            // as guid. otype is set to 1 or 0 from the two exact names, so any
                            // other name containing Wish keeps the api object's default.
                            if (md.CheckCode != null && md.CheckCode != "" && odGoodsList != null && odGoodsList.Count > 0)
                            {
                                WishYouApi api = new WishYouApi();
                                api.api_key = md.UserCode;
                                api.bid = 0;
                                api.zx_type = 6;//1：Small Packet(XP)   4：Registered Mail(RM)   5：PWAS Small Packet (PXP)   6：Small Packet（SMT）
                                api.guid = odm.OrderId.ToString();
                                if (md.Name == "Wish挂号")
                                {
                                    api.otype = 1;
                                }
                                if (md.Name == "Wish平邮")
                                {
                                    api.otype = 0;
                                }
                                // The company's send address is loaded here and replaces the
                                // iModel constructed at the top, so the sender fields below come
                                // from stored data.
                                iModel = serBLL.GetSendAddress(CompanyId);
                                api.from = iModel.SendName;
                                api.sender_addres = iModel.SendEnglishName;
                                api.sender_city = iModel.city;
                                api.sender_province = iModel.province;
                                api.sender_phone = iModel.Phone;
                                api.CustomName = odm.RevName;
                                api.to_local = odm.RevName;
                                api.recipient_addres = odm.RevAddr;          // 收件人地址
                                api.recipient_addres_local = odm.RevAddr;
                                api.recipient_country_short = odm.CountryCode;
                                api.recipient_country_local = odm.RevCountry;
                                api.recipient_province = odm.RevProvince;
                                api.recipient_province_local = odm.RevProvince;
                                api.recipient_city = odm.RevCity;
                                api.recipient_city_local = odm.RevCity;
                                api.recipient_postcode = odm.RevPostCode;
                                // The mobile number is used only when it is longer than five
                                // characters; otherwise RevPhone is sent, so a five-character
                                // "12345" falls back to the phone.
                                string mobleTel = "";
                                if (odm.RevMoblie != null && odm.RevMoblie.Length > 5)
                                {
                                    mobleTel = odm.RevMoblie;
                                }
                                if (mobleTel == "")
                                {
                                    mobleTel = odm.RevPhone;
                                }
                                api.recipient_phone = mobleTel;
                                string goodsName = "";
                                int num = 0;
                                // Weight and price are the order totals, not sums over the lines;
                                // each cast throws if its total is null, which ends in the outer
                                // catch.
                                decimal weight = (decimal)odm.TotalWeight;
                                decimal price = (decimal)odm.TotalPrice;
                                if (odGoodsList != null)
                                {
                                    // Names are joined with a trailing semicolon and quantities
                                    // summed; for example, lines "Hat" x2 and "" x1 give content
                                    // "Hat;dress;" and num 3.
                                    foreach (DT_OrderGoods m in odGoodsList)
                                    {
                                        if (m.GoodsEnglisgName != "")
                                        {
                                            goodsName = goodsName + m.GoodsEnglisgName + ";";
                                        }
                                        else
                                        {
                                            goodsName += "dress" + ";";
                                        }
                                        num = num + (int)m.GoodsNum;
                                    }
                                }

                                api.content = goodsName;
                                api.type_no = 1;  //配货中心
                                api.weight = weight.ToString();  //重量
                                api.num = num;     //件数
                                api.price = price.ToString();      //物品价格
                                api.from_country = "China";   //始发国家
                                api.user_desc = odm.OrderCode;
                                api.trande_no = odm.OrderCode;
                                api.trade_amount = price.ToString();

                                // SendGood receives the configured api object itself, and its
                                // return value is used as the tracking string.
                                mailno = api.SendGood(api);
                            }
                            #endregion
                        }
                        else if (md.LogisticsName == "OneWorld")
                        {
                            // OnewordCreate returns "tracking,process" on success; its texts for a
                            // bad country and for exceptions contain the failure marker tested
                            // below, so they are not saved as numbers.
                            mailno = OnewordCreate(md, odm, odGoodsList);
                        }
                        else if (md.Name.Contains("燕文") || md.Name == "燕邮宝平邮")
                        {
                            // The YanWenApi branch sends Name as the channel, rewriting three
                            // names to other channel labels. It describes the parcel using only
                            // the first goods line's names, a declared value of 10, a weight of
                            // 100, and GoodsNum or 1 as the count.
                            if (md.CheckCode != null && md.CheckCode != "" && odGoodsList != null && odGoodsList.Count > 0)
                            {
                                NetLibrary.Express.YanWenApi api = new NetLibrary.Express.YanWenApi();
                                api.CheckCode = md.CheckCode;
                                api.UserCode = md.UserCode;
                                NetLibrary.Express.YW_Order order = new NetLibrary.Express.YW_Order();
                                order.Channel = md.Name;
                                if (md.Name == "燕文上海平邮")
                                {
                                    order.Channel = "中邮上海平邮小包";  //中邮上海平邮小包
                                }
                                if (md.Name == "燕文北京平邮")
                                {
                                    order.Channel = "中邮北京平邮小包"; //中邮北京平邮小包
                                }
                                if (md.Name == "燕文上海小包")
                                {
                                    order.Channel = "中邮上海挂号小包"; //中邮上海挂号小包
                                }
                                order.d_address = odm.RevAddr;
                                order.d_City = odm.RevCity;
                                order.d_contact = odm.RevName;
                                order.d_country = odm.CountryName;
                                order.d_email = odm.RevMail;
                                order.d_mobile = odm.RevMoblie;
                                order.d_postcode = odm.RevPostCode;
                                order.d_State = odm.RevProvince;
                                order.d_tel = odm.RevPhone;
                                order.GoodsNum = odm.GoodsNum == null ? 1 : (int)odm.GoodsNum;//订单数量
                                order.delcarevalue = 10;//货值USD
                                order.cnname = odGoodsList.First().GoodsName;
                                order.enname = odGoodsList.First().GoodsEnglisgName;
                                order.weight = 100; //重量

                                mailno = api.GetTrackCode(order);
                            }

                        }
                    }

                }
                catch (Exception ex)
                {
                    // The exception text is appended and processing goes on with whatever mailno
                    // held, so the outcome below still decides between saving a number and
                    // recording an error.
                    resultInfo += ex.Message;
                }
                #endregion
            }

            // Success means a non-empty string without the marker "失败". A comma splits it into
            // TrackCode and TrackCode2, so "LX1,P9" stores LX1 and P9, while "LX1" stores only
            // TrackCode.
            if (mailno != null && mailno != "" && !mailno.Contains("失败"))
            {
                //运单号申请记录
                DT_TrackCodeApply model = new DT_TrackCodeApply();
                string[] TrackCodeList = mailno.Split(',');
                if (TrackCodeList.Length > 1)
                {
                    model.TrackCode = TrackCodeList[0].ToString();
                    model.TrackCode2 = TrackCodeList[1].ToString();
                }
                else
                {
                    model.TrackCode = TrackCodeList[0].ToString();
                }

                model.GetDate = DateTime.Now;
                // Session["Name"] must be set, because ToString on a missing value throws here;
                // orderCode was filled only in the carrier stage and stays empty after the
                // internal-generator path.
                model.InName = Session["Name"].ToString();
                model.OrderCode = orderCode;
                model.OrderId = OrderId;
                model.PostId = PostId;
                model.State = 1;
                model.TrackType = 1;
                model.UpdateTime = DateTime.Now;
                orderBLL.SaveTrackCodeApply(model);
            }
            else
            {
                // On failure the collected messages plus a not-found note are written against this
                // order and channel through UpdateTrackCodeError.
                if (md.PostType != 4)
                {
                    resultInfo+= "未获取到跟踪码";
                    orderBLL.UpdateTrackCodeError(OrderId, PostId, resultInfo);
                }
            }

            // The same success test decides the return value: TrackCode receives the full string,
            // commas included, and an empty message is returned. Otherwise the message joins
            // PlatCode, the collected text and whatever mailno held, such as a carrier's failure
            // reply.
            if (mailno != null && mailno != "" && !mailno.Contains("失败"))
                TrackCode = mailno;
            else
            {
                return PlatCode + "的订单" + resultInfo + " " + mailno;
            }
            return "";
        }
        /// <summary>
        /// 验证账号
        /// </summary>
        /// <param name="Code"></param>
        /// <param name="Pwd"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string OnewordSQ(string Code, string Pwd)
        {
            // Checks a Code/Pwd pair against the parcel API's identity endpoint. Any message left
            // in resultInfo by the request returns the plain failure text, and a reply with
            // Succeeded true returns success; otherwise Error.Message is appended to the failure
            // text when present.
            Pages.Login(Session);
            string url = "http://api.oneworldexpress.cn/api/whoami";
            string resultInfo = "";
            // Code and Pwd are passed to the GET helper, and any problem it reports lands in
            // resultInfo, which is checked before the body is parsed.
            string respHtml = CustomIO.OneWordHttpRequest(url, "Get", Code, Pwd, null, ref resultInfo);
            if (!string.IsNullOrEmpty(resultInfo))
            {
                return "验证失败";
            }
            // JavaScriptSerializer maps the JSON reply onto OneWordResultInfo; a body that is not
            // valid JSON throws out of the web method, since there is no try block.
            JavaScriptSerializer strjson = new JavaScriptSerializer();
            OneWordResultInfo d = strjson.Deserialize<OneWordResultInfo>(respHtml);
            if (d != null && d.Succeeded == true)
            {
                return "成功";
            }
            else
            {
                if (d != null && d.Error != null) { return "验证失败;" + d.Error.Message; }
                return "验证失败;";
            }
        }


        /// <summary>
        ///  对应processcode 为空没产生处理号的订单调用此方法处理批量处理号
        /// </summary>
        /// <param name="md"></param>
        /// <param name="ordermodel"></param>
        /// <param name="goodlist"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string OnewordCreate(JC_ExpressPost md, DT_OrderModel ordermodel, List<DT_OrderGoods> goodlist)
        {

            // Builds one parcel body from the order and goods, posts it, and resolves a tracking
            // number. It returns "tracking,process" on success, the carrier's message on a
            // rejection, a failure text on any exception, or an empty string when nothing
            // resolved.
            try
            {
                NetLibrary.Express.OneWorldAPI api = new NetLibrary.Express.OneWorldAPI();
                // shippingMethod defaults to customercode. With Name OneWorld, the codes for DE,
                // ES and UK override it, and for CZ or IL the two Name values pick one of two
                // codes; for example, DE with Name OneWorld sends "19EURDPDDE".
                string shippingMethod = md.customercode;//订购物流方式
                string country = ordermodel.CountryCode;
                if (country == "DE" && md.Name == "OneWorld") shippingMethod = "19EURDPDDE";
                if (country == "ES" && md.Name == "OneWorld") shippingMethod = "CORREOS";
                if (country == "UK" && md.Name == "OneWorld") shippingMethod = "3HPA";
                if (country == "CZ" || country == "IL") //东欧OneWorld
                {
                    if (md.Name == "东欧小包") shippingMethod = "REGPOSTHUNINT";//订购物流方式
                    if (md.Name == "东欧平邮") shippingMethod = "REGHUNUTRINT";//订购物流方式
                }
                string DutyPaymentMethod = md.vipcode;//渠道类型
                // An empty method or country returns a text containing the failure marker, so
                // GetOrderPostCode treats it as no tracking number.
                if (shippingMethod == "" || country == "") return "失败:国家不正确";

                // RevAddr is split on commas into Street1, Street2 and a space-joined Street3. For
                // example, "1 Main St,Apt 2,Blk C,North" gives Street3 " Blk C North " because
                // Street3 starts from a single space. A null RevAddr throws here and the catch
                // returns the failure text.
                string[] raddr = ordermodel.RevAddr.Split(',');
                string Street1 = " ", Street2 = " ", Street3 = " ", City = " ", Province = " ", postCode = "";
                postCode = ordermodel.RevPostCode;
                Province = ordermodel.RevProvince;
                City = ordermodel.RevCity;
                Street1 = raddr[0];
                if (raddr.Length > 1) Street2 = raddr[1];
                if (raddr.Length > 2)
                {
                    for (int i = 2; i < raddr.Length; i++)
                    {
                        Street3 = Street3 + raddr[i] + " ";
                    }
                }

                NetLibrary.Express.ONEBody oneBody = new NetLibrary.Express.ONEBody();
                oneBody.ReferenceId = ordermodel.OrderCode;

                // The body weight is fixed at 0.6, while the case added below carries the summed
                // item weights instead.
                oneBody.WeightInKg = 0.6;//总重变更
                oneBody.WithBatteryType = "NOBattery";

                oneBody.Notes = "";
                oneBody.BatchNo = "";
                oneBody.WarehouseCode = "SH";
                oneBody.ShippingMethod = shippingMethod;
                oneBody.ItemType = "SPX";
                oneBody.DutyPaymentMethod = DutyPaymentMethod;
                oneBody.TrackingNumber = "";
                // These flags and codes are the same for every parcel; each item refers to case
                // code Box001, which matches the single case added below.
                oneBody.IsMPS = true;
                oneBody.CheckRepeat = false;
                oneBody.AutoConfirm = true;

                #region 地址块
                NetLibrary.Express.ShippingAddressClass shippingAddress = new NetLibrary.Express.ShippingAddressClass();
                shippingAddress.Company = ordermodel.RevName;
                shippingAddress.Street1 = Street1;
                shippingAddress.Street2 = Street2;
                shippingAddress.Street3 = Street3;
                shippingAddress.City = City;
                shippingAddress.Province = Province;
                shippingAddress.Country = ordermodel.RevCountry;
                shippingAddress.CountryCode = country;
                shippingAddress.Postcode = postCode;
                shippingAddress.Contacter = ordermodel.RevName;
                // Tel uses RevMoblie unless it is null or empty, in which case RevPhone is sent.
                shippingAddress.Tel = ordermodel.RevMoblie == null ? ordermodel.RevPhone : (ordermodel.RevMoblie == "" ? ordermodel.RevPhone : ordermodel.RevMoblie);
                shippingAddress.Email = ordermodel.RevMail;

                oneBody.ShippingAddress = shippingAddress;

                #endregion
                // TotalWeight sums the rounded item weights from the loop and becomes the weight
                // of the single case.
                double TotalWeight = 0;
                #region ItemDetails块
                foreach (DT_OrderGoods good in goodlist)
                {
                    NetLibrary.Express.ItemDetailsClass itemDetails = new NetLibrary.Express.ItemDetailsClass();
                    itemDetails.GoodsId = good.GoodsCode;
                    itemDetails.GoodsTitle = good.GoodsName;
                    itemDetails.DeclaredNameEn = good.GoodsEnglisgName;
                    itemDetails.DeclaredNameCn = good.GoodsName;
                    // Weight plus 0.01 per unit, times the quantity, divided by 1000 and rounded
                    // to three places, with 0.9 per unit when Weight is 0. Weight 200 with 3 units
                    // gives 0.6, and Weight 0 with 2 units gives 0.002. A null Weight or GoodsNum
                    // throws on .Value and the catch returns the failure text.
                    itemDetails.WeightInKg = Math.Round((good.Weight == 0 ? 0.9 : (float)good.Weight.Value + 0.01) * (float)good.GoodsNum.Value / 1000, 3);//总重变更
                    TotalWeight += itemDetails.WeightInKg;
                    itemDetails.Quantity = good.GoodsNum.Value;
                    itemDetails.HSCode = "";//海关编码
                    itemDetails.CaseCode = "Box001";
                    NetLibrary.Express.DeclaredValueClass DeclaredValue = new NetLibrary.Express.DeclaredValueClass();
                    DeclaredValue.Code = "USD";
                    // Each line's declared value is its quantity share of the order total, rounded
                    // to two places; for example, TotalPrice 30 over GoodsNum 3, for a line of 2,
                    // gives 20.
                    DeclaredValue.Value = Math.Round((double)(((float)(float)ordermodel.TotalPrice.Value / ordermodel.GoodsNum.Value) * good.GoodsNum.Value), 2);//申报价值
                    itemDetails.DeclaredValue = DeclaredValue;
                    oneBody.ItemDetails.Add(itemDetails);
                }
                #endregion
                #region TotalValue块
                NetLibrary.Express.TotalValueClass TotalValue = new NetLibrary.Express.TotalValueClass();
                TotalValue.Code = "USD";
                // The total value is the order's TotalPrice unchanged; the total volume and the
                // case volume below are fixed at 1 m on each side.
                TotalValue.Value = Convert.ToDouble(ordermodel.TotalPrice.Value);//总价值量
                oneBody.TotalValue = TotalValue;
                #endregion
                #region TotalVolume块
                NetLibrary.Express.TotalVolumeClass totalVolume = new NetLibrary.Express.TotalVolumeClass();
                totalVolume.Height = 1;
                totalVolume.Length = 1;
                totalVolume.Width = 1;
                totalVolume.Unit = "m";
                oneBody.TotalVolume = totalVolume;
                #endregion
                #region cases块
                NetLibrary.Express.CasesClass cases = new NetLibrary.Express.CasesClass();
                cases.Code = "Box001";
                cases.WeightInKg = TotalWeight;
                NetLibrary.Express.VolumeClass Volume = new NetLibrary.Express.VolumeClass();
                Volume.Height = 1;
                Volume.Length = 1;
                Volume.Width = 1;
                Volume.Unit = "m";
                cases.Volume = Volume;
                oneBody.Cases.Add(cases);

                #endregion
                #region 上传块
                // The body is serialized with Json.NET and posted, and Succeeded is read through
                // its string form, so a rejection is detected as the text "False".
                string obj = Newtonsoft.Json.JsonConvert.SerializeObject(oneBody);
                string url = "http://api.oneworldexpress.cn/api/parcels";
                string result = api.sendData(obj, url);
                JObject jo = (JObject)JsonConvert.DeserializeObject(result);
                string s = jo["Succeeded"].ToString();
                string ProCode = "";
                string trackcode = "";
                // A rejection saying the parcel already exists is still used: the process code is
                // the part of the error message after the first full-width comma, with its prefix
                // text removed. Any other rejection returns the carrier's message unchanged.
                if (s == "False")//提交不成功
                {
                    if (result.Contains("己经存在"))
                    {
                        string[] sl = jo["Error"]["Message"].ToString().Split('，');
                        ProCode = sl[1].Replace("对应处理号为", "").Trim();
                    }
                    else
                    {
                        return jo["Error"]["Message"].ToString();
                    }
                }
                // For a new parcel, the reply's Data block supplies the process code and the
                // tracking number, which may be empty.
                if (!result.Contains("己经存在"))//不存在 可能返回处理号或运单号
                {
                    ProCode = jo["Data"]["ProcessCode"].ToString();
                    trackcode = jo["Data"]["TrackingNumber"].ToString();
                }
                // When there is a process code but no number, the method waits one second and
                // queries the parcel once. If the number is still empty, the process code is used
                // as the tracking number, giving for example "P9,P9".
                if (trackcode == "" && ProCode != "")
                {
                    System.Threading.Thread.Sleep(1000);
                    result = api.sendpost("http://api.oneworldexpress.cn/api/parcels/" + ProCode);
                    jo = (JObject)JsonConvert.DeserializeObject(result);
                    s = jo["Succeeded"].ToString();
                    if (s == "False")
                    {
                        jo["Error"]["Message"].ToString();
                    }
                    if (ProCode == "")
                    {
                        ProCode = jo["Data"]["ProcessCode"].ToString();
                    }
                    trackcode = jo["Data"]["TrackingNumber"].ToString();
                    if (trackcode == "")
                    {
                        trackcode = ProCode;
                    }
                }
                // An empty number at this point falls through to an empty return, which
                // GetOrderPostCode treats as failure.
                if (trackcode != "")
                {
                    return trackcode + "," + ProCode;
                }
                #endregion

            }
            catch
            {
                // Any exception, including a reply missing an expected JSON field, since the
                // JObject indexer then yields null before ToString, returns this failure text.
                return "申请失败！";
            }

            return "";

        }
        /// <summary>
        /// 通过处理号获取已经生成的运单号
        /// </summary>
        /// <param name="ProcessCode"></param>
        /// <returns></returns>
        public string OnewordGetTrackCode2(string ProcessCode)
        {
            // Queries one parcel by process code and returns its tracking number, or the process
            // code when the number is empty; the error message is returned only when both are
            // empty. It reads Data even after a failed reply and has no try block, so a reply
            // without Data throws to the caller.
            NetLibrary.Express.OneWorldAPI api = new NetLibrary.Express.OneWorldAPI();
            string result = api.sendpost("http://api.oneworldexpress.cn/api/parcels/" + ProcessCode);
            JObject jo = (JObject)JsonConvert.DeserializeObject(result);
            string tracknumber = "";
            string error = "";
            string s = jo["Succeeded"].ToString();
            if (s == "False")
            {
                error = jo["Error"]["Message"].ToString();
            }
            if (ProcessCode == "")
            {
                ProcessCode = jo["Data"]["ProcessCode"].ToString();
            }
            tracknumber = jo["Data"]["TrackingNumber"].ToString();
            if (tracknumber == "")
            {
                tracknumber = ProcessCode;
            }
            if (tracknumber != "")
            {
                return tracknumber;
            }
            return error;
        }
        /// <summary>
        /// 获取流程到pdf
        /// </summary>
        /// <param name="list">订单列表</param>
        /// <param name="PostId">物流渠道ID</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string OnewordGetPdf(List<DT_Order> list, int PostId)
        {
            // Joins each order's stored PostOneCode into a pipe-separated processCodes value,
            // skipping null codes, and returns the raw label response; codes P1 and P2 give
            // "processCodes=P1|P2".
            Pages.Login(Session);
            if (list == null) return "";
            DD_OrderData orderBLL = new DD_OrderData();
            string par = "http://api-sbx.oneworldexpress.cn/api/parcels/labels?processCodes=";
            foreach (DT_Order order in list)
            {
                // A missing order makes model null, and reading PostOneCode then throws out of the
                // web method.
                DT_OrderModel model = orderBLL.GetOrderModel((int)order.OrderId);
                if (model.PostOneCode != null)
                {
                    par = par + model.PostOneCode + "|";
                }
            }
            // Trim removes the trailing pipe; with no codes the value is empty, but the request is
            // still sent if the credentials below are present.
            par = par.Trim(new char[] { '|' });

            #region 获取用户和令牌
            JC_ExpressService serBLL = new JC_ExpressService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            JC_ExpressPost po = serBLL.GetExpressModel(CompanyId, PostId);
            // A missing channel returns an empty string, and a channel lacking either UserCode or
            // CheckCode returns a message instead of calling the endpoint.
            if (po == null) return "";
            if (po.UserCode == null || po.UserCode == "" || po.CheckCode == null || po.CheckCode == "")
            {
                return "该物流需要api的账号和令牌";
            }
            #endregion
            string resultInfo = "";
            string respHtml = CustomIO.OneWordPdfHttpRequest(par, "Get", po.UserCode, po.CheckCode, null, ref resultInfo);
            return respHtml;
        }
        /// <summary>
        /// 修改重量
        /// </summary>
        /// <param name="ProcessCode">运输处理号</param>
        /// <param name="weight">单位G</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string OnewordUpdateWeight(string ProcessCode, double weight)
        {
            // Converts grams to kilograms, rounded to three places and sent as a string, so 1250
            // becomes "1.25"; the raw PUT reply for this process code is returned unchanged.
            NetLibrary.Express.OneWorldAPI api = new NetLibrary.Express.OneWorldAPI();
            NetLibrary.Express.ChangeClass oneBody = new NetLibrary.Express.ChangeClass();
            oneBody.ProcessCode = ProcessCode;
            oneBody.WeightInKg = Math.Round(weight / 1000,3).ToString();
            string data = Newtonsoft.Json.JsonConvert.SerializeObject(oneBody);
            string result = api.PutData(data, "http://api.oneworldexpress.cn/api/parcels/" + ProcessCode + "/customerWeight");
            return result;
        }
        [WebMethod(EnableSession = true)]
        public List<ShippingMethods> GetShippingMethods()
        {
            // Runs the shared login step, then returns the shipping-method list from
            // JC_ExpressService unchanged.
            Pages.Login(Session);
            JC_ExpressService serBLL = new JC_ExpressService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<ShippingMethods> li = serBLL.GetShippingMethods();
            return li;
        }
    }


}
