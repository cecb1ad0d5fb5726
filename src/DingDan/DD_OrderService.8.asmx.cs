/*
 * Provides session-bound web methods for the order screens: building packing-slip print data,
 * checking scanned parcel weights against computed goods weight, calculating postage, editing
 * order addresses and details, and switching orders to another shipping channel and requesting
 * tracking codes. Every method first calls Pages.Login with the current session, and most read
 * CompanyId from the session to scope their lookups. In the scan-and-weigh flow, ScanOrderPost or
 * ScanOrderPostNew loads the order, calls GetPostFeeDetailNew for the fee, checks the measured
 * weight against the order's goods weight, and only then calls UpdateOrderGoods or
 * UpdateOrderGoodsNew to store weight and fee. The bulk channel methods loop over the submitted
 * orders, call UpdateOrderPost and/or GetOrderPostCode for each, and join the non-empty messages
 * into one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using TradeData;
using TradeModel;

namespace TradeManage.DingDan
{
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        /// <summary>
        /// Builds one print record per requested order, in request order. Each entry's OrderId must
        /// be set, because .Value is read without a check. If the order header lookup returns null,
        /// that order is skipped silently, so the result can be shorter than the input list. Goods
        /// lines are fetched before the null check but are used only when the header exists.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<OrderPrcel> GetOrderJHDPrint(List<DT_OrderPrint> list)
        {
            Pages.Login(this.Session);
            int company = Convert.ToInt32(Session["CompanyId"]);
            DD_OrderData bll = new DD_OrderData();
            BaseService bll_base = new BaseService();

            List<OrderPrcel> prList = new List<OrderPrcel>();

            foreach (var item in list)
            {
                DT_OrderModel m = bll.GetOrderPrintModel(item.OrderId.Value);
                List<DT_OrderPrintGoods> l = bll.GetPrintGoodsModel(item.OrderId.Value);

                if (m != null)
                {
                    OrderPrcel pr = null;
                    OrderPrcelDetail prDetail = null;

                    pr = new OrderPrcel();
                    bll_base = new BaseService();

                    pr.OrderCode = m.PlatOrderCode;
                    if (m.OrderDate != null)
                        pr.OrderDate = m.OrderDate.Value.ToString("yyyy-MM-dd HH:mm");
                    if (m.TrackCode != null)
                    {
                        pr.BarCode = m.TrackCode;
                    }
                    else
                    {
                        // An empty string replaces a null tracking code, so the print record
                        // always carries a string for the barcode.
                        pr.BarCode = "";
                    }
                    pr.RevCountry = m.CountryName;
                    pr.RevPerson = m.RevName;
                    // RevAddr and RevArea are joined with no separator, and city and province are
                    // each preceded by a single space. C# string concatenation treats null parts
                    // as empty.
                    pr.RevAddress = m.RevAddr + m.RevArea + " " + m.RevCity + " " + m.RevProvince;
                    pr.RevPhone = m.RevPhone;
                    pr.RevZip = m.RevPostCode;
                    pr.ShopName = m.ShopName;
                    if (l != null)
                    {
                        foreach (var gd in l)
                        {
                            prDetail = new OrderPrcelDetail();
                            prDetail.GoodsCode = gd.GoodsCode;
                            // GoodsNum is nullable here (elsewhere .Value is read from it), so a
                            // missing quantity becomes an empty string rather than "0".
                            prDetail.GoodsNum = gd.GoodsNum.ToString();
                            prDetail.GoodsName = gd.GoodsName;
                            prDetail.TypeDesc = gd.TypeDesc;
                            prDetail.PostionDesc = gd.PostionDesc;
                            prDetail.GoodsSku = gd.SKU1;
                            pr.ListModel.Add(prDetail);
                        }
                    }
                    prList.Add(pr);
                }
            }
            return prList;
        }


        /// <summary>
        /// 扫描订单条码绑定追踪码
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public DT_OrderModel GetScanOrderModel(string OrderCode)
        {
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            int company = Convert.ToInt32(Session["CompanyId"]);
            // Looks up the order by the scanned code within the session's company. The code is
            // passed as given, not trimmed, and the result may be null.
            DT_OrderModel model = bll_ship.GetScanOrderModel(company, OrderCode);
            return model;
        }

        /// <summary>
        /// 扫描订单条码绑定追踪码
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public DT_OrderModel ScanOrderPost(string OrderCode, decimal Weight)
        {
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            int company = Convert.ToInt32(Session["CompanyId"]);
            // A null OrderCode throws on Trim. A blank or whitespace-only code returns null
            // without any lookup.
            if (OrderCode.Trim() == "")
                return null;

            DT_OrderModel model = bll_ship.GetScanOrderModel(company, OrderCode.Trim());
            if (model != null)
            {
                // Weights are in grams, as the error messages show. A parcel over 2000 g is
                // rejected only when the channel's weight from GetExpressWeight is 2000 or more.
                // For example, Weight 2500 with channel weight 2000 stops here, while channel
                // weight 0 lets the scan continue.
                if (Weight > 2000)
                {
                    int weight = JC_ExpressService.GetExpressWeight(model.Post.Value);
                    if (weight >= 2000)
                    {
                        model.PostError = "超出重量限制";
                        return model;
                    }
                }

                // PostFee is set on the model before any later check, so the caller sees the fee
                // even when a weight error is returned.
                decimal postFee = GetPostFeeDetailNew(model.Post.Value, Weight, model.CountryCode);
                model.PostFee = postFee;
                // A fee of 0 means no rule produced a positive fee. In that case the weight check
                // and the save are both skipped, and the model is returned with its PostState
                // unchanged.
                if (postFee > 0)
                {
                    // WeightRate is the tolerance percentage; a null value throws on .Value.
                    int weightRate = model.WeightRate.Value;
                    decimal weightGoods = 0;  //订单计算的货物重量总和
                    List<DT_OrderPrintGoods> list = null;
                    // Spare orders read their goods by the model's Id. Normal orders read them by
                    // OrderId.
                    if (model.IsSpare == 1 && model.IsSpare != null)
                    {
                        list = bll_ship.GetSpareWeightGoodsModel(model.Id.Value);
                    }
                    else
                    {
                        list = bll_ship.GetWeightGoodsModel(model.OrderId.Value);
                    }
                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            if (item.GoodsNum != null && item.Weight != null)
                            {
                                // Only lines with both quantity and unit weight contribute. For
                                // example, 3 × 120 g plus 1 × 50 g gives weightGoods = 410.
                                weightGoods += item.GoodsNum.Value * item.Weight.Value;
                            }
                        }
                    }
                    //根据订单对应的重量比较，范围误差控制——超出订单重量的5%范围，不能提交保存和发货
                    if (Weight > weightGoods * (1 + Convert.ToDecimal(weightRate * 1.0) / 100))
                    {
                        // With weightGoods 410 and weightRate 5, the upper bound is 410 × 1.05 =
                        // 430.5, so a measured 431 lands here and nothing is saved. If weightGoods
                        // is 0, any positive weight exceeds the bound and is rejected.
                        model.PostError = "根据订单计算重量为" + weightGoods + "g,称重重量超过订单重量的" + weightRate + "%；请确定货物是否正确再发货";
                        return model;
                    }
                    else if (Weight < weightGoods * (1 - Convert.ToDecimal(weightRate * 1.0) / 100))
                    {
                        // The lower bound for the same example is 410 × 0.95 = 389.5, so a
                        // measured 389 lands here.
                        model.PostError = "根据订单计算重量为" + weightGoods + "g,重量验证低于实际重量的" + weightRate + "%；请确定货物是否正确再发货";
                        return model;
                    }
                    else
                    {
                        //保存订单费用
                        UpdateOrderGoods(model.OrderId.Value, model.IsSpare.Value, model.PostState.Value, model.Id.Value,model.State.Value,Weight, postFee);
                        // UpdateOrderGoods receives the PostState read from the database, which
                        // decides first save versus re-save. PostState is set to 1 afterwards on
                        // the returned object only.
                        model.PostState = 1;
                    }
                }
            }
            return model;
        }
        /// <summary>
        /// 扫描订单条码绑定追踪码——新版
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public DT_OrderModel ScanOrderPostNew(string OrderCode, decimal Weight)
        {
            // Follows the same flow as ScanOrderPost, with two differences: it adds a per-country
            // check that runs after the fee is computed, and it saves through UpdateOrderGoodsNew.
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            int company = Convert.ToInt32(Session["CompanyId"]);
            if (OrderCode.Trim() == "")
                return null;
            // Unlike GetScanOrderModel, the scanned code is trimmed before the lookup.
            DT_OrderModel model = bll_ship.GetScanOrderModel(company, OrderCode.Trim());
            if (model != null)
            {
                //超出2KG的需要单次报关，不能提交保存和发货
                if (Weight > 2000)
                {
                    int weight = JC_ExpressService.GetExpressWeight(model.Post.Value);
                    if (weight >= 2000)
                    {
                        model.PostError = "超出重量限制";
                        return model;
                    }
                }

                //计算邮费
                decimal postFee = GetPostFeeDetailNew(model.Post.Value, Weight, model.CountryCode);
                model.PostFee = postFee;
                // When IsCountryFP reports a positive count for the destination country, the
                // method returns at once with the marker text "发票" in PostError and the fee
                // already set. No weight check or save happens.
                if (bll_ship.IsCountryFP(model.CountryCode)>0)
                {
                    model.PostError = "发票";
                    return model;
                }

                //如果没有邮费操作,不能直接出库只能提交显示邮费
                if (postFee > 0)
                {
                    int weightRate = model.WeightRate.Value;
                    decimal weightGoods = 0;  //订单计算的货物重量总和
                    List<DT_OrderPrintGoods> list = null;
                    if (model.IsSpare == 1 && model.IsSpare != null)
                    {
                        // Spare orders are keyed by the model's Id, normal orders by OrderId, as
                        // in ScanOrderPost.
                        list = bll_ship.GetSpareWeightGoodsModel(model.Id.Value);
                    }
                    else
                    {
                        list = bll_ship.GetWeightGoodsModel(model.OrderId.Value);
                    }
                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            if (item.GoodsNum != null && item.Weight != null)
                            {
                                // Goods weight accumulates as quantity × unit weight, and lines
                                // missing either value add nothing.
                                weightGoods += item.GoodsNum.Value * item.Weight.Value;
                            }
                        }
                    }
                    //根据订单对应的重量比较，范围误差控制——超出订单重量的5%范围，不能提交保存和发货
                    if (Weight > weightGoods * (1 + Convert.ToDecimal(weightRate * 1.0) / 100))
                    {
                        // The tolerance bounds are weightGoods × (1 ± weightRate/100), the same as
                        // in ScanOrderPost. A weight outside them returns before anything is
                        // stored.
                        model.PostError = "根据订单计算重量为" + weightGoods + "g,称重重量超过订单重量的" + weightRate + "%；请确定货物是否正确再发货";
                        return model;
                    }
                    else if (Weight < weightGoods * (1 - Convert.ToDecimal(weightRate * 1.0) / 100))
                    {
                        model.PostError = "根据订单计算重量为" + weightGoods + "g,重量验证低于实际重量的" + weightRate + "%；请确定货物是否正确再发货";
                        return model;
                    }
                    else
                    {
                        //保存订单费用
                        UpdateOrderGoodsNew(model.OrderId.Value, model.IsSpare.Value, model.PostState.Value, model.Id.Value, model.State.Value, Weight, postFee);
                        // The save uses the stored PostState, so a first scan and a repeat scan
                        // take different branches in UpdateOrderGoodsNew.
                        model.PostState = 1;
                    }
                }
            }
            return model;
        }

        [WebMethod(EnableSession = true)]
        public JC_PostFee GetPostFeeDesc(int PostId)
        {
            Pages.Login(this.Session);
            BaseService bll_ship = new BaseService();
            int company = Convert.ToInt32(Session["CompanyId"]);
            // Returns the fee header for the given channel within the session's company, or
            // whatever the data layer yields when none exists.
            JC_PostFee model = bll_ship.GetPostFeeModel(company, PostId);
            return model;
        }

        [WebMethod(EnableSession = true)]
        public string GetPostFeeDetailList(int PostId, int Weight, string Country)
        {
            Pages.Login(this.Session);
            BaseService bll_ship = new BaseService();
            int company = Convert.ToInt32(Session["CompanyId"]);
            // Rules are read per company, channel and country. Their list order drives both
            // calculation modes below.
            List<JC_PostFeeDetail> list = bll_ship.GetPostFeeDetailList(company, PostId, Country);

            decimal postfee = 0;
            if (list != null && Weight > 0)
            {
                // The first rule's FeeType chooses the mode. FeeType 1 means a single matching
                // rule priced per kilogram; any other value means walking the rules as tiers.
                if (list != null && list.Count > 0 && list[0].FeeType == 1)
                {

                    // Takes the first rule in list order whose EWeight covers the weight. If no
                    // rule does, it falls back to a rule with EWeight 0.
                    JC_PostFeeDetail model = list.Where(n => n.EWeight >= Weight).FirstOrDefault();
                    if (model == null)
                    {
                        model = list.Where(n => n.EWeight == 0).FirstOrDefault();
                    }
                    if (model != null && model.FeeRate != null)
                    {
                        // Weight is an int, so Weight / 1000 floors to whole kilograms before the
                        // multiplication. For example, 1500 g at FeeRate 20 gives 1 × 20 = 20, and
                        // anything under 1000 g gives 0, which later returns "".
                        postfee = Weight / 1000 * model.FeeRate.Value;
                    }
                }
                else
                {
                    // Rules with WeightType 1 add their fixed FeePrice and use up their EWeight.
                    // Later rules add floor(remaining/1000) × FeePrice on whatever weight remains,
                    // then subtract their own EWeight. For example, 2500 g with tiers (type 1,
                    // price 10, EWeight 500), (price 3, EWeight 1000), (price 2) gives 10 + 2×3 +
                    // 1×2 = 18.
                    foreach (var item in list)
                    {
                        if (item.WeightType == 1 && item.FeePrice != null)
                        {
                            postfee += item.FeePrice.Value;
                            Weight -= item.EWeight.Value;
                        }
                        else if (Weight > 0 && item.FeePrice != null)
                        {
                            //计算方法：1001除以1000向下取整为1，1*2.5=2.5
                            postfee += (Weight / 1000) * item.FeePrice.Value;
                            Weight -= item.EWeight.Value;
                        }
                        else if (Weight <= 0)
                        {
                            // The walk stops at the first non-fixed rule reached after the
                            // remaining weight has dropped to zero or below. A fixed-price rule
                            // reached after that point is still added by the first branch.
                            break;
                        }
                    }
                }
            }
            // A positive fee is returned as text using decimal.ToString. A zero or negative result
            // becomes an empty string.
            if (postfee > 0)
                return postfee.ToString();
            return "";
        }

        /// <summary>
        /// 完成称重后对订单对应商品进行更新
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void UpdateOrderGoods(int OrderId, int IsSpare, int PostState, int Id, int State, decimal Weight, decimal PostFee)
        {
            // This method is called directly from ScanOrderPost, so Login runs a second time on
            // the same session.
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            int company = Convert.ToInt32(Session["CompanyId"]);
            // The branches are not exclusive. A spare order updates its spare record, and State 1
            // then also runs UpdateDelSpareOrderGoods whatever IsSpare is. IsSpare values other
            // than 0 or 1 reach only the State branch.
            if (IsSpare == 1)
            {
                bll_ship.UpdateOrderSparePost(Id, OrderId, Weight, PostFee);
            }
            if (State == 1)
            {
                bll_ship.UpdateDelSpareOrderGoods(OrderId);
            }
            if (IsSpare == 0)
            {
                if (PostState == 0)
                {
                    // On a first save (PostState 0), goods weight and fee are written first and
                    // UpdateDelOrderGoods runs right after. PostState values other than 0 or 1
                    // change nothing.
                    bll_ship.UpdateOrderGoods(OrderId, Weight, PostFee);
                    bll_ship.UpdateDelOrderGoods(OrderId);
                }
                else if (PostState == 1)
                {
                    // On a re-save (PostState 1), only the weight and fee update runs;
                    // UpdateDelOrderGoods is not repeated.
                    bll_ship.UpdateOrderGoodsAgin(OrderId, Weight, PostFee);
                }
            }
        }
        /// <summary>
        /// 完成称重后对订单对应商品进行更新—新
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void UpdateOrderGoodsNew(int OrderId, int IsSpare, int PostState, int Id, int State,decimal Weight, decimal PostFee)
        {
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            int company = Convert.ToInt32(Session["CompanyId"]);
            // Has the same branch layout as UpdateOrderGoods. The State 1 branch calls
            // UpdateDelSpareOrderGoodsNew, and a first save calls only UpdateOrderGoodsNew, with
            // no separate UpdateDelOrderGoods step.
            if (IsSpare == 1)
            {
                bll_ship.UpdateOrderSparePost(Id,OrderId, Weight, PostFee);
            }
            if (State == 1)
            {
                bll_ship.UpdateDelSpareOrderGoodsNew(OrderId);
            }
            if (IsSpare == 0)
            {
                //如果是第一次打印直接更新订单信息
                if (PostState == 0)
                { 
                   //保存订单配货商品
                    bll_ship.UpdateOrderGoodsNew(OrderId, Weight, PostFee);
                }
                else if (PostState == 1)
                {
                    //如果已经保存过了，再更新一下就可以了——默认后面的都和第一次一样没变化
                    bll_ship.UpdateOrderGoodsAgin(OrderId, Weight, PostFee);
                }
            }
        }



        /// <summary>
        /// Returns the fee as a decimal for ScanOrderPost and ScanOrderPostNew. Unlike
        /// GetPostFeeDetailList, the weight is decimal and is never divided by 1000.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public decimal GetPostFeeDetailNew(int PostId, decimal Weight, string Country)
        {
            Pages.Login(this.Session);
            BaseService bll_ship = new BaseService();
            int company = Convert.ToInt32(Session["CompanyId"]);
            List<JC_PostFeeDetail> list = bll_ship.GetPostFeeDetailList(company, PostId, Country);

            decimal postfee = 0;
            if (list != null && Weight > 0)
            {
                if (list != null && list.Count > 0 && list[0].FeeType == 1)
                {
                    //查找符合重量的运费规则
                    JC_PostFeeDetail model = list.Find(n => n.EWeight >= Weight);
                    //如果没找到规则，用最后一个其他
                    if (model == null)
                    {
                        model = list.Find(n => n.EWeight == 0);
                    }
                    decimal fee = 0; //基础运费
                    decimal updown = 1; //运费汇率
                    // A rule priced in a currency other than CNY, with a non-empty code, is
                    // converted by the company's MRate. If no rate is found, the multiplier stays
                    // 1.
                    if (model != null && model.MoneyCode != null && model.MoneyCode != "" && model.MoneyCode != "CNY")
                    {
                        JC_Money m = bll_ship.GetMoneyModel(company, model.MoneyCode);
                        if (m != null && m.MRate != null)
                        {
                            updown = m.MRate.Value;
                        }
                    }
                    if (model != null && model.FeePrice != null)
                    {
                        // The fixed part is FeePrice × rate. A rule with no FeePrice contributes 0
                        // here.
                        fee = model.FeePrice.Value * updown;//基础收费
                    }
                    if (model != null && model.FeeRate != null)//计算每公斤的邮费
                    {
                        // For example, Weight 500, FeeRate 0.1, FeePrice 8 and MRate 6.5 give 500
                        // × 0.1 × 6.5 + 8 × 6.5 = 325 + 52 = 377. Without a FeeRate, only the
                        // fixed part is charged.
                        postfee = Weight * model.FeeRate.Value * updown + fee;
                    }
                    else
                    {
                        postfee = fee;
                    }
                }
                else
                {
                    // The tier walk matches GetPostFeeDetailList, except that the remaining weight
                    // is multiplied by FeePrice with no flooring and no currency conversion. For
                    // example, 800 remaining at price 0.02 adds 16.
                    foreach (var item in list)
                    {
                        if (item.WeightType == 1 && item.FeePrice != null)
                        {
                            postfee += item.FeePrice.Value;
                            Weight -= item.EWeight.Value;
                        }
                        else if (Weight > 0 && item.FeePrice != null)
                        {
                            postfee += Weight * item.FeePrice.Value;
                            Weight -= item.EWeight.Value;
                        }
                        else if (Weight <= 0)
                        {
                            break;
                        }
                    }
                }
            }
            // Zero or negative totals are returned as 0, so callers treat any non-positive fee as
            // "no fee".
            if (postfee > 0)
                return postfee;
            return 0;
        }



        [WebMethod(EnableSession = true)]
        public HW_GoodsSKUModel GetGoodsModelFromSku(string SKU)
        {
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            int company = Convert.ToInt32(Session["CompanyId"]);
            // The SKU is trimmed before the lookup, and a null SKU throws. The result is a single
            // model scoped to the session's company.
            HW_GoodsSKUModel model = bll_ship.GetGoodsModelFromSku(company, SKU.Trim());

            return model;
        }

        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSKUModel> GetGoodsModelFromSku1(string SKU)
        {
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            int company = Convert.ToInt32(Session["CompanyId"]);
            // Uses the same trimmed, company-scoped lookup, but the data layer returns a list of
            // matches.
            List<HW_GoodsSKUModel> model = bll_ship.GetGoodsModelFromSku1(company, SKU.Trim());

            return model;
        }
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSKUModel> GetGoodsModelFromType(int Type, string SKU)
        {
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            int company = Convert.ToInt32(Session["CompanyId"]);
            // Narrows the SKU lookup by the given Type within the session's company.
            List<HW_GoodsSKUModel> model = bll_ship.GetGoodsModelFromType(company, Type, SKU.Trim());

            return model;
        }



        #region 修改订单地址
        #region 修改订单地址 ==> public string UpdateOrderAddr(TradeModel.DT_OrderModel Model)
        /// <summary>
        /// 修改订单地址
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string UpdateOrderAddr(TradeModel.DT_OrderModel Model)
        {
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            BaseService bll_base = new BaseService();
            // The country is resolved from the free-text RevCountry. Its code and name are then
            // copied onto the order.
            TradeModel.DT_Country country = bll_base.GetCountryCode(Model.RevCountry);
            string error = "";
            //国家判断
            if (country == null || country.Code == null || country.Code == "")
            {
                error = "购买国家对应不到，请确定国家全称或者简称填写是否正确";
            }
            else
            {
                // The postcode is trimmed before its length is counted, so surrounding spaces do
                // not change the result. For US and RS destinations, RevPostCode must be non-null,
                // because its Length is read.
                if (Model.RevPostCode != null)
                {
                    Model.RevPostCode = Model.RevPostCode.Trim();
                }
                // For example, "123456" for US or "12345" for RS produces the matching length
                // message.
                if (country.Code == "US" && Model.RevPostCode.Length != 5)
                {
                    error = "美国邮编必须是5位";
                }
                else if (country.Code == "RS" && Model.RevPostCode.Length != 6)
                {
                    error = "俄罗斯邮编必须是6位";
                }
            }
            // Only a null country stops here. An empty country code or a wrong postcode length
            // still lets the address be saved and logged, and the message is returned alongside.
            if (country == null)
                return error;
            Model.CountryCode = country.Code;
            Model.CountryName = country.CountryName;

            int company = Convert.ToInt32(Session["CompanyId"]);
            int userId = Convert.ToInt32(Session["UserId"]);
            bll_ship.UpdateOrderAddr(Model);
            // The log entry is attached to OrderId.Value, so the model must carry an OrderId.
            Pages.SaveLog(userId, "订单日志", "修改收件人地址信息", Model.OrderId.Value);
            return error;
        }
        #endregion

        #endregion
        #region 修改订单基本信息
        [WebMethod(EnableSession = true)]
        public string UpdateOrderInfo(DT_OrderModel Model, List<DT_OrderMateGoods> GoodsList, List<DT_OrderMateGoods> DelGoodsList)
        {
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            BaseService bll_base = new BaseService();
            // Validates the country as in UpdateOrderAddr, but the postcode is not trimmed, so its
            // length includes any spaces.
            TradeModel.DT_Country country = bll_base.GetCountryCode(Model.RevCountry);
            string error = "";
            //国家判断
            if (country == null || country.Code == null || country.Code == "")
            {
                error = "购买国家对应不到，请确定国家全称或者简称填写是否正确";
            }
            else if (country.Code == "US" && Model.RevPostCode.Length != 5)
            {
                error = "美国邮编必须是5位";
            }
            else if (country.Code == "RS" && Model.RevPostCode.Length != 6)
            {
                error = "俄罗斯邮编必须是6位";
            }
            if (error == "")
            {
                // When IfCF is 1, CopyOrder creates a new order. The model and every goods line
                // are repointed to its id, so all edits apply to the copy. DelGoodsList entries
                // are not repointed.
                if (Model.IfCF == 1 && Model.OrderId > 0)
                {
                    int oid = bll_ship.CopyOrder(Model.OrderId.Value);
                    Model.OrderId = oid;
                    if (GoodsList != null)
                    {
                        foreach (var item in GoodsList)
                        {
                            item.OrderId = oid;
                        }
                    }
                }
                Model.CountryCode = country.Code;
                Model.CountryName = country.CountryName;
                // The stock step follows the main update. NoBuy 1 marks the order via
                // UpdateOrderNoBuy, NoBuy 0 re-links stock with the company id, and other values
                // do neither.
                bll_ship.UpdateOrderInfo(Model, GoodsList, DelGoodsList);
                int company = Convert.ToInt32(Session["CompanyId"]);
                if (Model.NoBuy == 1)
                {
                    bll_ship.UpdateOrderNoBuy(Model.OrderId.Value);//标记负库存
                }
                else if (Model.NoBuy == 0)
                {
                    bll_ship.UpdateOrderBuy(Model.OrderId.Value, company);//更新库存订单商品对应关系
                }
            }
            int userId = Convert.ToInt32(Session["UserId"]);//保存修改订单日志
            // This log write runs even when validation failed. GoodsList and DelGoodsList must
            // both be non-null, because Count is read on each.
            Pages.SaveLog(userId, "修改订单", Model.OrderId.ToString() + "货物对象数：" + GoodsList.Count.ToString() + "删除货物对象数：" + DelGoodsList.Count.ToString(), Model.OrderId.Value);
            return error;
        }

        /// <summary>
        /// 修改订单基本信息
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string UpdateOrderInfoNew(DT_OrderModel Model, List<DT_OrderMateGoods> GoodsList, List<DT_OrderMateGoods> DelGoodsList)
        {
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            BaseService bll_base = new BaseService();
            TradeModel.DT_Country country = bll_base.GetCountryCode(Model.RevCountry);
            string error = "";
            //国家判断
            if (country == null || country.Code == null || country.Code == "")
            {
                error = "购买国家对应不到，请确定国家全称或者简称填写是否正确";
            }
            else
            {
                // Trimming happens before the US and RS length checks, as in UpdateOrderAddr.
                if (Model.RevPostCode != null)
                {
                    Model.RevPostCode = Model.RevPostCode.Trim();
                }
                if (country.Code == "US" && Model.RevPostCode.Length != 5)
                {
                    error = "美国邮编必须是5位";
                }
                else if (country.Code == "RS" && Model.RevPostCode.Length != 6)
                {
                    error = "俄罗斯邮编必须是6位";
                }
            }
            //跟踪码判断,遍历所有跟踪码的库
            if (Model.TrackCode.Trim() != "")
            {
                Model.TrackCode = Model.TrackCode.Trim();
                // IsTrackCode is given this order's id along with the code. A positive count
                // overwrites any earlier country or postcode message, so only the last error is
                // returned. TrackCode must be non-null, because Trim is called on it.
                if (bll_ship.IsTrackCode(Model.OrderId.Value,Model.TrackCode) > 0)
                {
                    error = "该跟踪码已经被别的订单使用";
                }
            }
            if (error == "")
            {
                // As in UpdateOrderInfo, IfCF 1 redirects the model and goods lines to a freshly
                // copied order before saving.
                if (Model.IfCF == 1 && Model.OrderId > 0)
                {
                    int oid = bll_ship.CopyOrder(Model.OrderId.Value);
                    Model.OrderId = oid;
                    if (GoodsList != null)
                    {
                        foreach (var item in GoodsList)
                        {
                            item.OrderId = oid;
                        }
                    }
                }
                Model.CountryCode = country.Code;
                Model.CountryName = country.CountryName;
                bll_ship.UpdateOrderInfoNew(Model, GoodsList, DelGoodsList);
                int company = Convert.ToInt32(Session["CompanyId"]);
                if (Model.NoBuy == 1)
                {
                    bll_ship.UpdateOrderNoBuy(Model.OrderId.Value);//标记负库存
                }
                else if (Model.NoBuy == 0)
                {
                    bll_ship.UpdateOrderBuy(Model.OrderId.Value, company);//更新库存订单商品对应关系
                }
                int userId = Convert.ToInt32(Session["UserId"]);//保存修改订单日志
                // Here the log is written only after a successful update, and both goods lists
                // must still be non-null.
                Pages.SaveLog(userId, "修改订单", Model.OrderId.ToString() + "货物对象数：" + GoodsList.Count.ToString() + "删除货物对象数：" + DelGoodsList.Count.ToString(), Model.OrderId.Value);
            }
            return error;
        }
        #endregion

        [WebMethod(EnableSession = true)]
        public string SaveOrderPost(List<DT_Order> list, int PostId)
        {
            Pages.Login(this.Session);
            int company = Convert.ToInt32(Session["CompanyId"]);
            string error = "";
            JC_ExpressService bll_p = new JC_ExpressService();
            TradeModel.JC_ExpressPost m = bll_p.GetExpressModel(company, PostId);
            // The target channel must have a non-zero DefaultAddr. Otherwise a fixed message is
            // returned and no order is touched.
            if (m != null && m.DefaultAddr != null && m.DefaultAddr != 0)
            {
                if (list != null)
                {
                    DD_OrderData bll_ship = new DD_OrderData();
                    foreach (var item in list)
                    {
                        // Orders already on the target channel are skipped. Each other order goes
                        // through UpdateOrderPost, and the out message is discarded.
                        if (item.Post != PostId)
                        {
                            string message1 = "";
                            string mm = UpdateOrderPost(m, item.OrderId.Value, PostId, company, out message1);
                            if (mm != "")
                            {
                                // Each non-empty result is followed by ";". For example, failures
                                // "A" and "B" return "A;B;", and full success returns "".
                                error = error + mm + ";";
                            }
                        }
                    }
                }
            }
            else
            {
                return "该物流渠道没有设置过发货地址，请先到系统管理下面的物流快递处设置发货地址";
            }
            return error;
        }

        [WebMethod(EnableSession = true)]
        public string GetOrderTrackCode(List<DT_Order> list)
        {
            Pages.Login(this.Session);
            int company = Convert.ToInt32(Session["CompanyId"]);
            string error = "";
            JC_ExpressService bll_p = new JC_ExpressService();
            if (list != null)
            {
                DD_OrderData bll_ship = new DD_OrderData();
                foreach (var item in list)
                {
                    // Each order is processed with its own current channel, looked up per order.
                    // Post must be set, and no DefaultAddr check is made here.
                    TradeModel.JC_ExpressPost m = bll_p.GetExpressModel(company, item.Post.Value);
                    String message1 = "";
                    // PlatOrderCode and IsSpare are passed through so GetOrderPostCode can request
                    // the code. Non-empty results are joined with ";" as in SaveOrderPost.
                    string mm = GetOrderPostCode(m, item.PlatOrderCode, item.OrderId.Value, item.Post.Value, company, item.IsSpare, out message1);
                    if (mm != "")
                    {
                        error = error + mm + ";";
                    }
                }
            }
            return error;
        }

        /// <summary>
        /// 保存和获取跟踪码
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string SaveOrderPostAndGetTrackCode(List<DT_Order> list, int PostId)
        {
            Pages.Login(this.Session);
            int company = Convert.ToInt32(Session["CompanyId"]);
            string error = "";
            JC_ExpressService bll_p = new JC_ExpressService();
            // Applies the same DefaultAddr precondition as SaveOrderPost, but also requests a
            // tracking code for every moved order.
            TradeModel.JC_ExpressPost m = bll_p.GetExpressModel(company, PostId);
            if (m != null && m.DefaultAddr != null && m.DefaultAddr != 0)
            {
                if (list != null)
                {
                    DD_OrderData bll_ship = new DD_OrderData();
                    foreach (var item in list)
                    {
                        if (item.Post != PostId)
                        {
                            string message1 = "";
                            string mm = UpdateOrderPost(m, item.OrderId.Value, PostId, company, out message1);
                            if (mm != "")
                            {
                                error = error + mm + ";";
                            }
                            string message2 = "";
                            // A tracking code is requested with the new PostId even when
                            // UpdateOrderPost returned an error. Orders already on the channel get
                            // neither step.
                            string gg = GetOrderPostCode(m, item.PlatOrderCode, item.OrderId.Value, PostId, company, item.IsSpare, out message2);
                            if (gg != "")
                            {
                                error = error + gg + ";";
                            }
                        }
                    }
                }
            }
            else
            {
                return "该物流渠道没有设置过发货地址，请先到系统管理下面的物流快递处设置发货地址";
            }
            return error;
        }

        #region 修改订单基本信息
        [WebMethod(EnableSession = true)]
        public string UpdateOrderBase(TradeModel.DT_OrderModel Model)
        {
            Pages.Login(this.Session);
            DD_OrderData bll_ship = new DD_OrderData();
            int userId = Convert.ToInt32(Session["UserId"]);
            // Saves the submitted fields with no validation, writes a log entry keyed by
            // OrderId.Value, and always returns an empty string.
            bll_ship.UpdateOrderBaseInfo(Model);

            Pages.SaveLog(userId, "订单日志", "修改订单基本信息", Model.OrderId.Value);
            return "";
        }
        #endregion
    }
}
