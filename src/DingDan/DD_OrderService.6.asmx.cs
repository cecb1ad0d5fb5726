/*
 * Session-enabled web methods for reading and updating orders, shop levels, level settings and
 * parcel print data. Each method first calls Pages.Login with the current Session, then reads
 * CompanyId (and sometimes UserId) from Session and makes a fresh DD_OrderData for its database
 * calls. Methods that take an order id first check that the order belongs to the session's
 * company, either through IsCompanyOrder or by comparing CompanyId on the loaded model, and return
 * null or skip the order when it does not. GetOrderPrintModel is the largest step: it turns each
 * split sub-order into an OrderPrcel label record with carrier, postage zone, sender, receiver and
 * goods lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using TradeData;
using TradeModel;


namespace TradeManage.DingDan
{
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true)]
        public void SaveAddHBOrderForTM(string JoinOrderCode, List<DT_HBOrder> list)
        {
            Pages.Login(Session);
            // Convert.ToInt32 turns a missing session value into 0, so a session without CompanyId
            // matches only orders whose CompanyId is 0.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            DD_OrderData data = new DD_OrderData();

            // A null list is a no-op; entries whose order does not belong to the session's company
            // are skipped silently rather than failing the whole batch.
            if (list != null)
            {
                for (int i = 0; i < list.Count(); i++)
                {
                    if (!IsCompanyOrder(data, list[i].OrderId.Value, CompanyId))
                    {
                        continue;
                    }
                    // Each remaining order is passed to HBOrderForTM one at a time with the same
                    // JoinOrderCode and a fixed third argument of 0.
                    data.HBOrderForTM(list[i].OrderId.Value, JoinOrderCode, 0);
                }
            }
        }

        [WebMethod(EnableSession = true)]
        public List<DT_LevelConfig> GetLevelConfig()
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();

            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);

            // The level configuration is looked up for both the company and the user taken from
            // the session.
            List<DT_LevelConfig> list = data.GetLevelConfig(CompanyId, UserId);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public void UpdateLevelConfig(int UpId, int DownId)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            // Both ids go straight to the data layer; no company check is made here.
            data.UpdateLevelConfig(UpId, DownId);
        }

        [WebMethod(EnableSession = true)]
        public void UpdateShopLevel(List<JC_Shop> list)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();

            if (list != null)
            {
                int Num;
                foreach (JC_Shop model in list)
                {
                    // A shop with no LevelGrade is stored at level 1; ShopId must have a value or
                    // .Value throws.
                    Num = model.LevelGrade.HasValue ? model.LevelGrade.Value : 1;
                    data.UpdateShopLevel(model.ShopId.Value, Num);
                }
            }
        }

        [WebMethod(EnableSession = true)]
        public DT_HisGoods GetHisOrderGoods(DateTime? Sdate, DateTime? Edate)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            // The end date is moved forward one day before it reaches the data layer, so an end of
            // the 10th is passed as the 11th; Edate must have a value, while Sdate may be null.
            DT_HisGoods model = data.GetHisOrderGoods(CompanyId, Sdate, Edate.Value.AddDays(1));

            return model;
        }


        [WebMethod(EnableSession = true)]
        public DT_OrderModel GetOrderModelLook(int OrderId)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            DT_OrderModel model = data.GetOrderModel(OrderId);

            // An order from another company gives null instead of the model, so callers cannot
            // tell it apart from a missing order.
            if (model.CompanyId != CompanyId)
            {
                return null;
            }

            // For split orders (IsSpare 1) the single TrackCode is replaced by a display string
            // built from every split parcel's track code.
            if (model.IsSpare == 1)
            {
                string strTraceCode = "拆分发包：<br/>";
                List<DT_OrderSpare> list = data.GetOrderSpareList(OrderId);
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Codes are written two per line: even positions end with a comma and odd
                        // positions end with a line break. With codes A, B, C the text becomes the
                        // heading, then "A,B<br/>C,"; the Trim below removes the last comma.
                        if (i % 2 == 1)
                        {
                            strTraceCode += list[i].TrackCode.ToString() + "<br/>";
                        }
                        else
                        {
                            strTraceCode += list[i].TrackCode.ToString() + ",";
                        }
                    }
                }
                // Trim(',') strips only commas at the ends, so a trailing "<br/>" after an even
                // number of codes stays in place.
                model.TrackCode = strTraceCode.Trim(',');
            }

            //查询快递方式名称
            if (model.Post > 0 && model.Post.HasValue)
            {
                JC_ExpressService es = new JC_ExpressService();
                JC_Express expressModel = es.GetExpressModel(model.Post.Value);
                if (expressModel != null)
                {
                    model.FactPostInfo = expressModel.Name;
                }
            }

            return model;
        }

        [WebMethod(EnableSession = true)]
        public DT_OrderModel GetOrderModel(int OrderId)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            DT_OrderModel model = data.GetOrderModel(OrderId);

            // Same company check as GetOrderModelLook, but the model is returned without the split
            // track codes or carrier name.
            if (model.CompanyId != CompanyId)
            {
                return null;
            }

            return model;
        }

        [WebMethod(EnableSession = true)]
        public DT_OrderModel GetOrderModelNew(int OrderId)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            DT_OrderModel model = data.GetOrderModel(OrderId);

            if (model.CompanyId != CompanyId)
            {
                return null;
            }

            // Split-order track codes are joined with plain commas, for example A and B give
            // "A,B"; an empty or null split list leaves TrackCode as an empty string.
            if (model.IsSpare == 1)
            {
                string strTraceCode = "";
                List<DT_OrderSpare> list = data.GetOrderSpareList(OrderId);
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        strTraceCode += list[i].TrackCode.ToString() + ",";
                    }
                }
                model.TrackCode = strTraceCode.Trim(',');
            }

            return model;
        }

        [WebMethod(EnableSession = true)]
        public List<DT_OrderMateGoods> GetOrderGoodsListNew(int OrderId)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The order is loaded once for the ownership check and the goods are then read in a
            // separate call.
            if (!IsCompanyOrder(data, OrderId, CompanyId))
            {
                return null;
            }
            List<DT_OrderMateGoods> list = data.GetOrderGoodsListNew(OrderId);
            return list;
        }

        /// <summary>
        /// Shared ownership check: true only when the order exists and its CompanyId equals the
        /// given company id.
        /// </summary>
        private bool IsCompanyOrder(DD_OrderData data, int OrderId, int CompanyId)
        {
            DT_OrderModel order = data.GetOrderModel(OrderId);
            // The null test comes first so a missing order gives false rather than an exception.
            return order != null && order.CompanyId == CompanyId;
        }

        [WebMethod(EnableSession = true)]
        public List<DT_OrderGoods> GetOrderGoodsDetail(int OrderId)
        {
            Pages.Login(Session);
            DD_OrderData data = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            if (!IsCompanyOrder(data, OrderId, CompanyId))
            {
                return null;
            }
            List<DT_OrderGoods> goodsList = data.GetOrderGoodsList(OrderId);
            return goodsList;
        }

        [WebMethod(EnableSession = true)]
        public List<OrderPrcel> GetOrderPrintModel(int OrderId)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            DD_OrderData data = new DD_OrderData();
            BaseService bs = new BaseService();
            // One OrderPrcel is added for each split sub-order that has a sender address; the list
            // may end up empty while the method still returns non-null.
            List<OrderPrcel> listPrcel = new List<OrderPrcel>();

            if (!IsCompanyOrder(data, OrderId, CompanyId))
            {
                return null;
            }

            // GetSpareOrderList gives the sub-orders of OrderId; a null result ends the call with
            // null, which differs from the empty list returned when no parcel qualifies.
            List<DT_OrderModel> list = data.GetSpareOrderList(OrderId);
            if (list == null) { return null; }
            List<DT_OrderPrintGoods> listprp;
            foreach (var item in list)
            {
                // Print goods are fetched for each sub-order before the item null check, so
                // item.Id must already have a value here.
                listprp = data.GetSparePrintGoodsModel(item.Id.Value);
                if (item != null)
                {
                    OrderPrcel prcel = null;
                    OrderPrcelDetail prcelDetail = null;

                    prcel = new OrderPrcel();

                    BaseService service = new BaseService();
                    // The carrier is looked up by the sub-order's Post id within the session
                    // company.
                    JC_Express express = service.GetExpressModel(item.Post.Value, CompanyId);

                    JC_PostAddress postAddressmodel = null;

                    if (express.DefaultAddr != null)
                    {
                        postAddressmodel = bs.GetAddressModel(express.DefaultAddr.Value);
                    }

                    // Without a sender address the sub-order is dropped and produces no parcel.
                    if (postAddressmodel != null)
                    {
                        if (express != null)
                        {
                            if (express.PrintTemplateName != null)
                            {

                                // The print template file name chooses ExpressType: codes 1 to 7
                                // and 9 for the listed names; any other name leaves ExpressType at
                                // the default of OrderPrcel.
                                if (express.PrintTemplateName == "EUB.txt")
                                {
                                    prcel.ExpressType = 1;
                                }

                                else if (express.PrintTemplateName == "宁波小包.txt")
                                {
                                    prcel.ExpressType = 2;
                                }

                                else if (express.PrintTemplateName == "甬沪小包.txt")
                                {
                                    prcel.ExpressType = 3;
                                }

                                else if (express.PrintTemplateName == "上海小包.txt")
                                {
                                    prcel.ExpressType = 4;
                                }

                                else if (express.PrintTemplateName == "上海平邮.txt")
                                {
                                    prcel.ExpressType = 5;
                                }
                                else if (express.PrintTemplateName == "俄邮宝.txt")
                                {
                                    prcel.ExpressType = 6;
                                }
                                else if (express.PrintTemplateName == "顺丰.txt")
                                {
                                    prcel.ExpressType = 7;
                                }
                                else if (express.PrintTemplateName == "宁波平邮.txt")
                                {
                                    prcel.ExpressType = 9;
                                }
                            }

                            prcel.ExpressID = express.ExpressID.Value;
                            prcel.ExpressService = express.Name;



                            // The first and second template names are both added to
                            // ListPrintTemplate when they are non-empty, first template first.
                            if (express.PrintTemplateName != null && express.PrintTemplateName != "")
                            {
                                prcel.ListPrintTemplate.Add(express.PrintTemplateName);
                            }
                            if (express.PrintTemplateName2 != null && express.PrintTemplateName2 != "")
                            {
                                prcel.ListPrintTemplate.Add(express.PrintTemplateName2);
                            }
                        }

                        //分区
                        string strRevZip = item.RevPostCode;
                        #region 邮资查询
                        //邮资查询
                        if (prcel.ExpressType == 1 || prcel.ExpressType == 6)
                        {
                            List<JC_PostCodeRule> postList = service.GetPostCodeRule(item.CountryCode);
                            if (postList != null && postList.Count > 0)
                            {
                                bool zipLenMatch = true;
                                // Settings are read from the first rule row only: PostCodeLen,
                                // when positive, must equal the receiver postcode length or no
                                // zone is set.
                                if (postList[0].PostCodeLen > 0 && postList[0].PostCodeLen != null)
                                {
                                    if (postList[0].PostCodeLen != strRevZip.Length)
                                    {
                                        zipLenMatch = false;
                                    }
                                }

                                // When FirstLen is positive and the postcode is long enough, only
                                // that many leading characters are used. With FirstLen 2 and
                                // postcode "90210" the key is "90".
                                if (zipLenMatch && postList[0].FirstLen > 0 && postList[0].FirstLen != null && strRevZip.Length >= postList[0].FirstLen)
                                {
                                    string firstNum = strRevZip.Substring(0, postList[0].FirstLen.Value);
                                    JC_PostCodeRule model = null;

                                    // A rule set with GDNum on its first row matches the key text
                                    // exactly against GDNum; otherwise the key is parsed as a
                                    // number and matched on SNum to ENum inclusive, so "90" fits a
                                    // rule from 80 to 99. The first matching row gives DYNum as
                                    // AreaSerial.
                                    if (postList[0].GDNum != null && postList[0].GDNum.ToString() != "")
                                    {
                                        model = postList.Find(n => n.GDNum == firstNum);
                                        if (model != null)
                                        {
                                            prcel.AreaSerial = model.DYNum;
                                        }
                                    }
                                    else
                                    {
                                        // Convert.ToInt32 throws if the postcode prefix is not all
                                        // digits.
                                        int Num = Convert.ToInt32(firstNum);
                                        model = postList.Find(n => n.SNum <= Num && n.ENum >= Num);
                                        if (model != null)
                                        {
                                            prcel.AreaSerial = model.DYNum;
                                        }
                                    }
                                }
                                else if (zipLenMatch && postList[0].FirstLen == 0 && postList[0].FirstLen != null)
                                {
                                    string firstNum = strRevZip;
                                    if (postList[0].GDNum != null && postList[0].GDNum.ToString() != "")
                                    {
                                        JC_PostCodeRule model = postList.Find(n => n.GDNum == firstNum);
                                        if (model != null)
                                        {
                                            prcel.AreaSerial = model.DYNum;
                                        }
                                    }
                                    else
                                    {
                                        int Num = Convert.ToInt32(firstNum);
                                        JC_PostCodeRule model = postList.Find(n => n.SNum <= Num && n.ENum >= Num);
                                        if (model != null)
                                        {
                                            prcel.AreaSerial = model.DYNum;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For other carriers the group name for this carrier and country
                            // becomes the zone, and "1" is used when the group name is empty.
                            string strGroupName = service.GetExpressGroup(express.ExpressID.Value,item.CountryCode);
                            if (strGroupName != "")
                            {
                                prcel.AreaSerial = strGroupName;
                            }
                            else
                            {
                                prcel.AreaSerial = "1";
                            }
                            
                        }
                        #endregion
                        prcel.RevCountry = item.RevCountry;
                        prcel.CountryCode = item.CountryCode;
                        prcel.CountryName = item.CountryName;
                        prcel.RevMobile = item.RevMoblie;
                        prcel.RevPerson = item.RevName;

                        // Area, city and province each add a trailing comma only when present, so
                        // empty parts leave no double commas.
                        string strRevArea = "";
                        if (item.RevArea != null && item.RevArea != "")
                        {
                            strRevArea = item.RevArea + ",";
                        }
                        string strRevCity = "";
                        if (item.RevCity != null && item.RevCity != "")
                        {
                            strRevCity = item.RevCity + ",";
                        }
                        string strRevProvince = "";
                        if (item.RevProvince != null && item.RevProvince != "")
                        {
                            strRevProvince = item.RevProvince + ",";
                        }


                        // With address "1 Main St", city "Springfield", no area or province,
                        // postcode "12345" and country "US", the result is "1 Main
                        // St,Springfield,12345,US".
                        prcel.RevAddress = item.RevAddr + "," + strRevArea + strRevCity + strRevProvince + item.RevPostCode + "," + item.RevCountry;

                        prcel.RevPhone = item.RevPhone;
                        prcel.RevZip = item.RevPostCode;

                        //产生邮政编码条码
                        if (prcel.ExpressID == 1 && item.CountryCode.ToUpper() == "US")
                        {
                            prcel.RevZip = item.RevPostCode;
                            prcel.CreateRevZipBarCode();
                        }

                        prcel.ShopName = item.ShopName;
                        // Sender fields come from the carrier's default post address, not from the
                        // order.
                        prcel.SendPerson = postAddressmodel.SendEnglishName;
                        prcel.SendAddress = postAddressmodel.EnglishAddress;
                        prcel.SendPhone = postAddressmodel.Phone;
                        prcel.SendZip = postAddressmodel.PostCode;
                        prcel.BarCode = item.TrackCode;
                        prcel.OrderCode = item.PlatOrderCode;


                        // Totals are only written when goods were found; otherwise the Count
                        // fields keep their defaults.
                        int allGoodsNum = 0;
                        decimal allGoodsWeight = 0;
                        if (listprp != null)
                        {
                            foreach (var gItem in listprp)
                            {
                                prcelDetail = new OrderPrcelDetail();
                                prcelDetail.GoodsCode = gItem.GoodsCode;
                                // A null GoodsNum gives an empty string here and adds nothing to
                                // the total.
                                prcelDetail.GoodsNum = gItem.GoodsNum.ToString();

                                if (gItem.GoodsNum != null)
                                {
                                    allGoodsNum += gItem.GoodsNum.Value;
                                }

                                // Every goods line declares a fixed unit price of 10.0.
                                prcelDetail.GoodsPrice = "10.0";

                                if (gItem.Weight != null)
                                {
                                    // Weight is divided by 1000 for the label, so 250 becomes
                                    // 0.25; a missing weight counts as 0.20 in both the line and
                                    // the total.
                                    prcelDetail.GoodsWeight = (gItem.Weight.Value / 1000).ToString();
                                    allGoodsWeight += (gItem.Weight.Value / 1000);
                                }
                                else
                                {
                                    prcelDetail.GoodsWeight = "0.20";
                                    allGoodsWeight += Convert.ToDecimal(0.20);
                                }



                                // Name and short name have the same format, goods name, type and
                                // SKU in brackets, with the position text in a second bracket when
                                // present.
                                prcelDetail.GoodsName = gItem.GoodsName + "," + gItem.TypeDesc + "[" + gItem.SKU1 + "]";
                                if (gItem.PostionDesc != null && gItem.PostionDesc != "")
                                {
                                    prcelDetail.GoodsName = gItem.GoodsName + "," + gItem.TypeDesc + "[" + gItem.SKU1 + "][" + gItem.PostionDesc + "]";
                                }

                                prcelDetail.GoodsSimpleName = gItem.GoodsName + "," + gItem.TypeDesc + "[" + gItem.SKU1 + "]";
                                if (gItem.PostionDesc != null && gItem.PostionDesc != "")
                                {
                                    prcelDetail.GoodsSimpleName = gItem.GoodsName + "," + gItem.TypeDesc + "[" + gItem.SKU1 + "][" + gItem.PostionDesc + "]";
                                }
                                prcelDetail.GoodsOrigin = "China";
                                prcelDetail.GoodsSku = gItem.SKU1;

                                prcel.ListModel.Add(prcelDetail);
                            }

                            prcel.CountGoodsNum = allGoodsNum.ToString();
                            // Declared total price is the item count times 10, so 3 items give
                            // "30", in line with the fixed unit price.
                            prcel.CountGoodsPrice = (allGoodsNum * 10).ToString();
                            prcel.CountGoodsWeight = allGoodsWeight.ToString();
                        }


                        listPrcel.Add(prcel);
                    }
                }

            }



            return listPrcel;



        }



    }
}
