/*
 * Turns a batch of selected orders into parcel print records and later marks those orders as
 * printed. GetOrderPrint loads each order and branches: an order flagged as split into spares
 * yields one OrderPrcel per spare, each with that spare's track code and goods, while any other
 * order yields a single OrderPrcel. Each record resolves the express configuration for the
 * session's company and maps its print template name to an ExpressType code. It then derives the
 * area serial either from country postcode rules (types 1 and 6) or from the express fee group,
 * and fills receiver, sender and goods lines with totals. GetOrderDonePrint is the separate second
 * call that flags each order as printed.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using TradeModel;
using TradeData;
using TradeManage.DingDan;

namespace TradeManage.DingDan
{
    /// <summary>
    /// DD_OrderService 的摘要说明
    /// </summary>
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        /// <summary>
        /// Builds the print records for the posted orders, in input order, and returns them without
        /// saving anything, except that an ExpressType 10 order with a long platform code may get a
        /// new order code written back. Orders that fail a guard add no record, so the result can
        /// be shorter than the input. An empty input list gives an empty result. Each element must
        /// carry OrderId and ExpressID values, because both are read through .Value and throw
        /// InvalidOperationException when null.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<OrderPrcel> GetOrderPrint(List<DT_OrderPrint> list)
        {
            // Runs before any session value is read, so the company id below comes from the
            // session Pages.Login has just handled.
            Pages.Login(Session);
            // Convert.ToInt32 on a missing session entry (null) returns 0. The company id only
            // scopes the express lookup and the generated order code further down.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            DD_OrderData dingdanData = new DD_OrderData();
            BaseService baseData = new BaseService();
            // Collects the records from both branches. A spare order can add several entries and a
            // plain order at most one.
            List<OrderPrcel> printMenu = new List<OrderPrcel>();
            foreach (DT_OrderPrint order in list)
            {
                // Loads the order header that supplies receiver data, country, post code and order
                // codes for every record built from this order.
                DT_OrderModel dindanModel = dingdanData.GetOrderPrintModel(order.OrderId.Value);
                // An order counts as split into spares only when IsSpare equals 1. Any other
                // value, null included, takes the single-parcel branch below.
                if (dindanModel.IsSpare == 1 && dindanModel.IsSpare != null)
                {
                    // Both lists are fetched once per order and shared by every spare in the loop.
                    // The goods list is split per spare further down by matching SpareId.
                    List<DT_OrderSpare> ListSpare = dingdanData.GetOrderSpareList(order.OrderId.Value);
                    List<DT_OrderPrintGoods> list2 = dingdanData.GetPrintSpareGoodsModel(order.OrderId.Value);
                    if (ListSpare != null)
                    {
                        // Each non-null spare becomes its own parcel record, so a two-spare order
                        // prints two labels with the same receiver but different track codes and
                        // goods.
                        foreach (DT_OrderSpare spmd in ListSpare)
                        {
                            if (spmd != null)
                            {
                                OrderPrcel opl = null;
                                OrderPrcelDetail opd = null;
                                opl = new OrderPrcel();
                                BaseService BaseData = new BaseService();
                                // The express is looked up by the order's ExpressID within the
                                // session company, and it decides the template, the ExpressType
                                // and the sender address.
                                JC_Express expressModel = BaseData.GetExpressModel(order.ExpressID.Value, CompanyId);
                                JC_PostAddress aModle = null;
                                // The sender address comes from the express's default address.
                                // With no default address, aModle stays null and the guard below
                                // drops this spare.
                                if (expressModel.DefaultAddr != null)
                                {
                                    aModle = baseData.GetAddressModel(expressModel.DefaultAddr.Value);
                                }

                                // Without a sender address no record is built or added for this
                                // spare, and the loop moves on to the next one.
                                if (aModle != null)
                                {
                                    if (expressModel != null)
                                    {
                                        if (expressModel.PrintTemplateName != null)
                                        {
                                            // Exact, case-sensitive comparison of the template
                                            // file name against fifteen known names, giving codes
                                            // 1 to 15. A name not in the list, or a null name,
                                            // leaves ExpressType at whatever OrderPrcel starts
                                            // with. The code decides the area-serial path below.
                                            if (expressModel.PrintTemplateName == "EUB.txt")
                                            {
                                                opl.ExpressType = 1;
                                            }
                                            else if (expressModel.PrintTemplateName == "宁波小包.txt")
                                            {
                                                opl.ExpressType = 2;
                                            }
                                            else if (expressModel.PrintTemplateName == "甬沪小包.txt")
                                            {
                                                opl.ExpressType = 3;
                                            }
                                            else if (expressModel.PrintTemplateName == "上海小包.txt")
                                            {
                                                opl.ExpressType = 4;
                                            }
                                            else if (expressModel.PrintTemplateName == "上海平邮.txt")
                                            {
                                                opl.ExpressType = 5;
                                            }
                                            else if (expressModel.PrintTemplateName == "俄邮宝.txt")
                                            {
                                                opl.ExpressType = 6;
                                            }
                                            else if (expressModel.PrintTemplateName == "顺丰.txt")
                                            {
                                                opl.ExpressType = 7;
                                            }
                                            else if (expressModel.PrintTemplateName == "比利时邮政.txt")
                                            {
                                                opl.ExpressType = 8;
                                            }
                                            else if (expressModel.PrintTemplateName == "宁波平邮.txt")
                                            {
                                                opl.ExpressType = 9;
                                            }
                                            else if (expressModel.PrintTemplateName == "南京小包.txt")
                                            {
                                                opl.ExpressType = 10;
                                            }
                                            else if (expressModel.PrintTemplateName == "燕文上海平邮.txt")
                                            {
                                                opl.ExpressType = 11;
                                            }
                                            else if (expressModel.PrintTemplateName == "燕邮宝.txt")
                                            {
                                                opl.ExpressType = 12;
                                            }
                                            else if (expressModel.PrintTemplateName == "燕文北京平邮.txt")
                                            {
                                                opl.ExpressType = 13;
                                            }
                                            else if (expressModel.PrintTemplateName == "杭州小包.txt")
                                            {
                                                opl.ExpressType = 14;
                                            }
                                            else if (expressModel.PrintTemplateName == "杭州平邮.txt")
                                            {
                                                opl.ExpressType = 15;
                                            }

                                        }
                                        // ExpressID is copied here, and the US zip barcode check
                                        // further down compares it with 1.
                                        opl.ExpressID = order.ExpressID.Value;
                                        opl.ExpressService = expressModel.Name;
                                        // Up to two templates are added, primary first and then
                                        // secondary. Null or empty names are skipped, so the list
                                        // can hold zero, one or two entries.
                                        if (expressModel.PrintTemplateName != null && expressModel.PrintTemplateName != "")
                                        {
                                            opl.ListPrintTemplate.Add(expressModel.PrintTemplateName);
                                        }
                                        if (expressModel.PrintTemplateName2 != null && expressModel.PrintTemplateName2 != "")
                                        {
                                            opl.ListPrintTemplate.Add(expressModel.PrintTemplateName2);
                                        }
                                    }
                                    string revPostCode = dindanModel.RevPostCode;
                                    // Types 1 and 6 take the area serial from the destination
                                    // country's postcode rules. Every other type takes it from the
                                    // express fee group.
                                    if (opl.ExpressType == 1 || opl.ExpressType == 6)
                                    {
                                        // The rules come per country code, and the first rule
                                        // carries the settings for the whole list: expected
                                        // postcode length, prefix length and whether matching is
                                        // exact (GDNum) or by numeric range.
                                        List<JC_PostCodeRule> Rulelist = BaseData.GetPostCodeRule(dindanModel.CountryCode);
                                        if (Rulelist != null && Rulelist.Count > 0)
                                        {
                                            // When the first rule fixes a postcode length and the
                                            // receiver's code differs, no rule is applied and
                                            // AreaSerial is left unset. This also happens when
                                            // FirstLen is positive but longer than the code.
                                            if (Rulelist[0].PostCodeLen != null && Rulelist[0].PostCodeLen > 0 && Rulelist[0].PostCodeLen != revPostCode.Length)
                                            {
                                            }
                                            else if (Rulelist[0].FirstLen != null && Rulelist[0].FirstLen > 0 && revPostCode.Length >= Rulelist[0].FirstLen)
                                            {
                                                // Takes the first FirstLen characters as the key.
                                                // With FirstLen 3 and post code "10115", firstNum is
                                                // "101".
                                                string firstNum = revPostCode.Substring(0, (int)Rulelist[0].FirstLen);
                                                // A non-empty GDNum on the first rule switches the
                                                // whole list to exact text matching on GDNum.
                                                // Otherwise matching uses the SNum–ENum numeric
                                                // ranges.
                                                if (Rulelist[0].GDNum != null && Rulelist[0].GDNum.ToString() != "")
                                                {
                                                    // List.Find returns the first rule whose GDNum
                                                    // equals the prefix. Its DYNum becomes the area
                                                    // serial, and with no match AreaSerial stays unset.
                                                    var model = Rulelist.Find(n => n.GDNum == firstNum);
                                                    if (model != null)
                                                    {
                                                        opl.AreaSerial = model.DYNum;
                                                    }

                                                }
                                                else
                                                {
                                                    // Range match: with prefix "101" and a rule where
                                                    // SNum 100 and ENum 199, Num 101 falls inside, so
                                                    // that rule's DYNum is used. Convert.ToInt32 needs
                                                    // the prefix to be digit text to produce a number.
                                                    int Num = Convert.ToInt32(firstNum);
                                                    var model = Rulelist.Find(n => (n.SNum <= Num) && (n.ENum >= Num));
                                                    if (model != null)
                                                    {
                                                        opl.AreaSerial = model.DYNum;
                                                    }
                                                }
                                            }
                                            else if (Rulelist[0].FirstLen == 0)
                                            {
                                                // A FirstLen of 0 means the whole post code is the
                                                // key, matched the same two ways as the prefix
                                                // above.
                                                string firstNum = revPostCode;
                                                if (Rulelist[0].GDNum != null && Rulelist[0].GDNum.ToString() != "")
                                                {
                                                    var model = Rulelist.Find(n => n.GDNum == firstNum);
                                                    if (model != null)
                                                    {
                                                        opl.AreaSerial = model.DYNum;
                                                    }
                                                }
                                                else
                                                {
                                                    int Num = Convert.ToInt32(firstNum);
                                                    var model = Rulelist.Find(n => (n.SNum <= Num) && (n.ENum >= Num));
                                                    if (model != null)
                                                    {
                                                        opl.AreaSerial = model.DYNum;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Other express types take the area serial from the fee
                                        // detail for this express and country, which supplies two
                                        // group values.
                                        JC_PostFeeDetail aModel2 = BaseData.GetExpressGroupNew(order.ExpressID.Value, dindanModel.CountryCode);
                                        if (aModel2 != null && aModel2.Groups != null && aModel2.Groups != "")
                                        {
                                            opl.AreaSerial = aModel2.Groups;
                                        }
                                        else
                                        {
                                            // With no fee detail or an empty group, the area
                                            // serial falls back to "1" so the label always carries
                                            // a value.
                                            opl.AreaSerial = "1";
                                        }
                                        if (aModel2 != null && aModel2.Groups2 != null && aModel2.Groups2 != "")
                                        {
                                            opl.AreaSerial2 = aModel2.Groups2;
                                        }
                                        else
                                        {
                                            // The second group has no fallback number and is set
                                            // to an empty string when missing.
                                            opl.AreaSerial2 = "";
                                        }
                                    }

                                    opl.RevCountry = dindanModel.RevCountry;
                                    opl.CountryCode = dindanModel.CountryCode;
                                    opl.CountryName = dindanModel.CountryName;
                                    // A null mobile is replaced with an empty string for spare
                                    // parcels. The single-parcel branch copies it unchanged.
                                    if (dindanModel.RevMoblie != null)
                                    {
                                        opl.RevMobile = dindanModel.RevMoblie;
                                    }
                                    else
                                    {
                                        opl.RevMobile = "";
                                    }
                                    opl.RevPerson = dindanModel.RevName;
                                    // Area, city and province each get a trailing comma only when
                                    // present, so missing parts add no empty fields to the joined
                                    // address.
                                    string strArea = "";
                                    if (dindanModel.RevArea != null && dindanModel.RevArea != "")
                                    {
                                        strArea = dindanModel.RevArea + ",";
                                    }
                                    string strCity = "";
                                    if (dindanModel.RevCity != null && dindanModel.RevCity != "")
                                    {
                                        strCity = dindanModel.RevCity + ",";
                                    }
                                    string strProvince = "";
                                    if (dindanModel.RevProvince != null && dindanModel.RevProvince != "")
                                    {
                                        strProvince = dindanModel.RevProvince + ",";
                                    }
                                    // Joins street, optional parts, post code and country. Street
                                    // "12 Main St", city "Austin", province "TX", zip "78701",
                                    // country "United States" gives "12 Main
                                    // St,Austin,TX,78701,United States".
                                    opl.RevAddress = dindanModel.RevAddr + "," + strArea + strCity + strProvince + dindanModel.RevPostCode + "," + dindanModel.RevCountry;
                                    if (dindanModel.RevPhone != null)
                                    {
                                        opl.RevPhone = dindanModel.RevPhone;
                                    }
                                    else
                                    {
                                        opl.RevPhone = "";
                                    }
                                    opl.RevZip = dindanModel.RevPostCode;
                                    // Only express id 1 sent to country code US, compared
                                    // case-insensitively through ToUpper, gets the zip barcode.
                                    // RevZip is set first because CreateRevZipBarCode is called
                                    // after it.
                                    if (opl.ExpressID == 1 && dindanModel.CountryCode.ToUpper() == "US")
                                    {
                                        opl.RevZip = dindanModel.RevPostCode;
                                        opl.CreateRevZipBarCode();
                                    }
                                    opl.ShopName = dindanModel.ShopName;
                                    // Sender name, address, phone and zip come from the express's
                                    // default address, not from the order.
                                    opl.SendPerson = aModle.SendEnglishName;
                                    opl.SendAddress = aModle.EnglishAddress;
                                    opl.SendPhone = aModle.Phone;
                                    opl.SendZip = aModle.PostCode;
                                    // Each spare carries its own track code, which becomes this
                                    // record's barcode instead of the order's track code.
                                    opl.BarCode = spmd.TrackCode;
                                    // Spare records always use the platform order code. The
                                    // ExpressType 10 substitution applies only in the
                                    // single-parcel branch.
                                    opl.OrderCode = dindanModel.PlatOrderCode;
                                    // Running totals for this spare's goods. They are written to
                                    // the record only when the goods list is non-null.
                                    int countnum = 0;
                                    decimal sumweight = 0;
                                    if (list2 != null)
                                    {
                                        // Keeps only goods whose SpareId matches this spare, so
                                        // each goods line lands on exactly one spare's record.
                                        var ListModel2 = list2.FindAll(n => n.SpareId == spmd.Id);
                                        foreach (DT_OrderPrintGoods item2 in ListModel2)
                                        {
                                            opd = new OrderPrcelDetail();
                                            opd.GoodsCode = item2.GoodsCode;
                                            // A null GoodsNum prints as an empty string, since
                                            // Nullable ToString returns "" without a value, and it
                                            // adds nothing to the count.
                                            opd.GoodsNum = item2.GoodsNum.ToString();
                                            if (item2.GoodsNum.HasValue)
                                            {
                                                countnum += item2.GoodsNum.Value;
                                            }
                                            // Each line is declared at a fixed unit price of
                                            // "10.0", and the total price below follows the same
                                            // rate.
                                            opd.GoodsPrice = "10.0";
                                            if (item2.Weight.HasValue)
                                            {
                                                // The stored weight is divided by 1000 both for the
                                                // line text and for the running weight total.
                                                opd.GoodsWeight = (item2.Weight.Value / 1000).ToString();
                                                sumweight += item2.Weight.Value / 1000;
                                            }
                                            else
                                            {
                                                // A line with no weight is printed as "0.20" and
                                                // adds 0.2 to the total. Two lines, one weighing
                                                // nothing recorded, add 0.2 plus the other's value.
                                                opd.GoodsWeight = "0.20";
                                                sumweight += Convert.ToDecimal(0.2);
                                            }
                                            // Name format is "name,type[SKU]", with "[position]"
                                            // appended when a position description exists. The
                                            // simple name follows the same rule, so both fields
                                            // carry the same text.
                                            opd.GoodsName = item2.GoodsName + "," + item2.TypeDesc + "[" + item2.SKU1 + "]";
                                            if (item2.PostionDesc != null && item2.PostionDesc != "")
                                            {
                                                opd.GoodsName = item2.GoodsName + "," + item2.TypeDesc + "[" + item2.SKU1 + "][" + item2.PostionDesc + "]";
                                            }
                                            opd.GoodsSimpleName = item2.GoodsName + "," + item2.TypeDesc + "[" + item2.SKU1 + "]";
                                            if (item2.PostionDesc != null && item2.PostionDesc != "")
                                            {
                                                opd.GoodsSimpleName = item2.GoodsName + "," + item2.TypeDesc + "[" + item2.SKU1 + "][" + item2.PostionDesc + "]";
                                            }
                                            // Every line declares China as origin and carries SKU1
                                            // as its SKU.
                                            opd.GoodsOrigin = "China";
                                            opd.GoodsSku = item2.SKU1;
                                            opl.ListModel.Add(opd);
                                        }

                                        // Totals follow from the lines: three items in total give
                                        // CountGoodsNum "3" and CountGoodsPrice "30" (count times
                                        // 10), and the weight is the decimal sum built above.
                                        opl.CountGoodsNum = countnum.ToString();

                                        opl.CountGoodsPrice = (countnum * 10).ToString();

                                        opl.CountGoodsWeight = sumweight.ToString();

                                    }

                                    // The record is added even when the goods list is null, in
                                    // which case it has no goods lines and no totals set.
                                    printMenu.Add(opl);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Single-parcel path: all printable goods of the order are fetched, with no
                    // split by spare.
                    List<DT_OrderPrintGoods> list2 = dingdanData.GetPrintGoodsModel(order.OrderId.Value);
                    // The whole record depends on the order header, so a null header adds nothing
                    // for this order.
                    if (dindanModel != null)
                    {
                        OrderPrcel opl = null;
                        OrderPrcelDetail opd = null;

                        opl = new OrderPrcel();
                        BaseService BaseData = new BaseService();
                        // Same express lookup and sender-address guard as the spare branch. The
                        // order is skipped when no default address resolves.
                        JC_Express expressModel = BaseData.GetExpressModel(order.ExpressID.Value, CompanyId);
                        JC_PostAddress aModle = null;
                        if (expressModel.DefaultAddr != null)
                        {
                            aModle = baseData.GetAddressModel(expressModel.DefaultAddr.Value);
                        }
                        if (aModle != null)
                        {
                            if (expressModel != null)
                            {
                                if (expressModel.PrintTemplateName != null)
                                {
                                    // Same fifteen-name template mapping as the spare branch, and
                                    // a mismatch again leaves ExpressType at its starting value.
                                    if (expressModel.PrintTemplateName == "EUB.txt")
                                    {
                                        opl.ExpressType = 1;
                                    }
                                    else if (expressModel.PrintTemplateName == "宁波小包.txt")
                                    {
                                        opl.ExpressType = 2;
                                    }
                                    else if (expressModel.PrintTemplateName == "甬沪小包.txt")
                                    {
                                        opl.ExpressType = 3;
                                    }
                                    else if (expressModel.PrintTemplateName == "上海小包.txt")
                                    {
                                        opl.ExpressType = 4;
                                    }
                                    else if (expressModel.PrintTemplateName == "上海平邮.txt")
                                    {
                                        opl.ExpressType = 5;
                                    }
                                    else if (expressModel.PrintTemplateName == "俄邮宝.txt")
                                    {
                                        opl.ExpressType = 6;
                                    }
                                    else if (expressModel.PrintTemplateName == "顺丰.txt")
                                    {
                                        opl.ExpressType = 7;
                                    }
                                    else if (expressModel.PrintTemplateName == "比利时邮政.txt")
                                    {
                                        opl.ExpressType = 8;
                                    }
                                    else if (expressModel.PrintTemplateName == "宁波平邮.txt")
                                    {
                                        opl.ExpressType = 9;
                                    }
                                    else if (expressModel.PrintTemplateName == "南京小包.txt")
                                    {
                                        opl.ExpressType = 10;
                                    }
                                    else if (expressModel.PrintTemplateName == "燕文上海平邮.txt")
                                    {
                                        opl.ExpressType = 11;
                                    }
                                    else if (expressModel.PrintTemplateName == "燕邮宝.txt")
                                    {
                                        opl.ExpressType = 12;
                                    }
                                    else if (expressModel.PrintTemplateName == "燕文北京平邮.txt")
                                    {
                                        opl.ExpressType = 13;
                                    }
                                    else if (expressModel.PrintTemplateName == "杭州小包.txt")
                                    {
                                        opl.ExpressType = 14;
                                    }
                                    else if (expressModel.PrintTemplateName == "杭州平邮.txt")
                                    {
                                        opl.ExpressType = 15;
                                    }
                                }
                                // Identity and template list are filled exactly as for spares.
                                // Primary template first, secondary second, and empty names are
                                // skipped.
                                opl.ExpressID = order.ExpressID.Value;
                                opl.ExpressService = expressModel.Name;
                                if (expressModel.PrintTemplateName != null && expressModel.PrintTemplateName != "")
                                {
                                    opl.ListPrintTemplate.Add(expressModel.PrintTemplateName);
                                }
                                if (expressModel.PrintTemplateName2 != null && expressModel.PrintTemplateName2 != "")
                                {
                                    opl.ListPrintTemplate.Add(expressModel.PrintTemplateName2);
                                }
                            }
                            string revPostCode = dindanModel.RevPostCode;
                            // Same postcode-rule logic for types 1 and 6, with one difference in
                            // the prefix range match below.
                            if (opl.ExpressType == 1 || opl.ExpressType == 6)
                            {
                                List<JC_PostCodeRule> Rulelist = BaseData.GetPostCodeRule(dindanModel.CountryCode);
                                if (Rulelist != null && Rulelist.Count > 0)
                                {
                                    if (Rulelist[0].PostCodeLen != null && Rulelist[0].PostCodeLen > 0 && Rulelist[0].PostCodeLen != revPostCode.Length)
                                    {
                                    }
                                    else if (Rulelist[0].FirstLen != null && Rulelist[0].FirstLen > 0 && revPostCode.Length >= Rulelist[0].FirstLen)
                                    {
                                        // Prefix of FirstLen characters. With FirstLen 2 and code
                                        // "75008", the key is "75".
                                        string firstNum = revPostCode.Substring(0, (int)Rulelist[0].FirstLen);
                                        if (Rulelist[0].GDNum != null && Rulelist[0].GDNum.ToString() != "")
                                        {
                                            var model = Rulelist.Find(n => n.GDNum == firstNum);
                                            if (model != null)
                                            {
                                                opl.AreaSerial = model.DYNum;
                                            }

                                        }
                                        else
                                        {
                                            // Here TryParse is used: a non-numeric prefix leaves
                                            // Num at 0 and the lookup then matches only a rule
                                            // whose range contains 0. The whole-code case further
                                            // down still uses Convert.ToInt32.
                                            int Num = 0;
                                            int.TryParse(firstNum, out Num);

                                            var model = Rulelist.Find(n => (n.SNum <= Num) && (n.ENum >= Num));
                                            if (model != null)
                                            {
                                                opl.AreaSerial = model.DYNum;
                                            }
                                        }
                                    }
                                    else if (Rulelist[0].FirstLen == 0)
                                    {
                                        // FirstLen 0 means the entire post code is the key for
                                        // exact or range matching.
                                        string firstNum = revPostCode;
                                        if (Rulelist[0].GDNum != null && Rulelist[0].GDNum.ToString() != "")
                                        {
                                            var model = Rulelist.Find(n => n.GDNum == firstNum);
                                            if (model != null)
                                            {
                                                opl.AreaSerial = model.DYNum;
                                            }
                                        }
                                        else
                                        {
                                            int Num = Convert.ToInt32(firstNum);
                                            var model = Rulelist.Find(n => (n.SNum <= Num) && (n.ENum >= Num));
                                            if (model != null)
                                            {
                                                opl.AreaSerial = model.DYNum;
                                            }
                                        }

                                    }
                                }
                            }
                            else
                            {
                                // Non-postcode types use the fee-detail groups, with the same "1"
                                // and empty-string fallbacks as spares.
                                JC_PostFeeDetail aModel2 = BaseData.GetExpressGroupNew(order.ExpressID.Value, dindanModel.CountryCode);
                                if (aModel2 != null && aModel2.Groups != null && aModel2.Groups != "")
                                {
                                    opl.AreaSerial = aModel2.Groups;
                                }
                                else
                                {
                                    opl.AreaSerial = "1";
                                }
                                if (aModel2 != null && aModel2.Groups2 != null && aModel2.Groups2 != "")
                                {
                                    opl.AreaSerial2 = aModel2.Groups2;
                                }
                                else
                                {
                                    opl.AreaSerial2 = "";
                                }
                            }
                            opl.RevCountry = dindanModel.RevCountry;
                            opl.CountryCode = dindanModel.CountryCode;
                            opl.CountryName = dindanModel.CountryName;
                            // Mobile and phone are copied as they are here, so a null value stays
                            // null on the record.
                            opl.RevMobile = dindanModel.RevMoblie;
                            opl.RevPerson = dindanModel.RevName;
                            string strArea = "";
                            if (dindanModel.RevArea != null && dindanModel.RevArea != "")
                            {
                                strArea = dindanModel.RevArea + ",";
                            }
                            string strCity = "";
                            if (dindanModel.RevCity != null && dindanModel.RevCity != "")
                            {
                                strCity = dindanModel.RevCity + ",";
                            }
                            string strProvince = "";
                            if (dindanModel.RevProvince != null && dindanModel.RevProvince != "")
                            {
                                strProvince = dindanModel.RevProvince + ",";
                            }
                            // Same comma-joined address as spare records: street, optional area,
                            // city and province, then post code and country.
                            opl.RevAddress = dindanModel.RevAddr + "," + strArea + strCity + strProvince + dindanModel.RevPostCode + "," + dindanModel.RevCountry;
                            opl.RevPhone = dindanModel.RevPhone;
                            opl.RevZip = dindanModel.RevPostCode;
                            // Same rule: express id 1 to a US destination also gets a zip barcode
                            // built from RevZip.
                            if (opl.ExpressID == 1 && dindanModel.CountryCode.ToUpper() == "US")
                            {
                                opl.RevZip = dindanModel.RevPostCode;
                                opl.CreateRevZipBarCode();
                            }
                            opl.ShopName = dindanModel.ShopName;
                            // Sender details again come from the express's default address.
                            opl.SendPerson = aModle.SendEnglishName;
                            opl.SendAddress = aModle.EnglishAddress;
                            opl.SendPhone = aModle.Phone;
                            opl.SendZip = aModle.PostCode;

                            // A single parcel uses the order's own track code as its barcode.
                            opl.BarCode = dindanModel.TrackCode;
                            //小k API 需要使用其他订单号
                            if (opl.ExpressType == 10 && dindanModel.PlatOrderCode.Length > 18)
                            {
                                // For ExpressType 10 with a platform code longer than 18
                                // characters, the internal order code is used when it is shorter
                                // than 18.
                                if (dindanModel.OrderCode.Length < 18)
                                {
                                    opl.OrderCode = dindanModel.OrderCode;
                                }
                                else
                                {
                                    // Otherwise a new code is built from company id, the ten-digit
                                    // MMddHHmmss timestamp and a Random.Next(100, 999) value (100
                                    // to 998). Company 7 gives 1 + 10 + 3 = 14 characters.
                                    Random ran = new Random();
                                    int RandKey = ran.Next(100, 999);
                                    String strcode = CompanyId.ToString() + DateTime.Now.ToString("MMddHHmmss") + RandKey.ToString();
                                    opl.OrderCode = strcode;
                                    // The generated code is written back against the order id, so
                                    // the stored order holds the same value as the printed label.
                                    dingdanData.UpdateOrderCode(order.OrderId.Value, strcode);
                                }
                            }
                            else
                            {
                                // Every other case prints the platform order code unchanged.
                                opl.OrderCode = dindanModel.PlatOrderCode;
                            }

                            // Goods totals for the single parcel are built the same way as for
                            // spares, but from every goods line of the order.
                            int countnum = 0;
                            decimal sumweight = 0;

                            if (list2 != null)
                            {
                                foreach (DT_OrderPrintGoods item2 in list2)
                                {
                                    opd = new OrderPrcelDetail();
                                    opd.GoodsCode = item2.GoodsCode;
                                    // As with spares, a null count prints empty and is left out of
                                    // the item total.
                                    opd.GoodsNum = item2.GoodsNum.ToString();
                                    if (item2.GoodsNum.HasValue)
                                    {
                                        countnum += item2.GoodsNum.Value;
                                    }
                                    opd.GoodsPrice = "10.0";
                                    if (item2.Weight.HasValue)
                                    {
                                        // Weight divided by 1000, with "0.20" and 0.2 used when no
                                        // weight is stored.
                                        opd.GoodsWeight = (item2.Weight.Value / 1000).ToString();
                                        sumweight += item2.Weight.Value / 1000;
                                    }
                                    else
                                    {
                                        opd.GoodsWeight = "0.20";
                                        sumweight += Convert.ToDecimal(0.2);
                                    }
                                    opd.GoodsName = item2.GoodsName + "," + item2.TypeDesc + "[" + item2.SKU1 + "]";
                                    if (item2.PostionDesc != null && item2.PostionDesc != "")
                                    {
                                        opd.GoodsName = item2.GoodsName + "," + item2.TypeDesc + "[" + item2.SKU1 + "][" + item2.PostionDesc + "]";
                                    }
                                    opd.GoodsSimpleName = item2.GoodsName + "," + item2.TypeDesc + "[" + item2.SKU1 + "]";
                                    if (item2.PostionDesc != null && item2.PostionDesc != "")
                                    {
                                        opd.GoodsSimpleName = item2.GoodsName + "," + item2.TypeDesc + "[" + item2.SKU1 + "][" + item2.PostionDesc + "]";
                                    }
                                    opd.GoodsOrigin = "China";
                                    opd.GoodsSku = item2.SKU1;
                                    opl.ListModel.Add(opd);
                                }

                                // Count, price at 10 per item, and summed weight are set only when
                                // the goods list exists. Five items give a total price of "50".
                                opl.CountGoodsNum = countnum.ToString();

                                opl.CountGoodsPrice = (countnum * 10).ToString();

                                opl.CountGoodsWeight = sumweight.ToString();
                            }

                            // One record per plain order that passed the header and sender-address
                            // guards.
                            printMenu.Add(opl);
                        }
                    }
                }
            }

            // Records come back in the order the orders were processed, with spare records grouped
            // under their order.
            return printMenu;
        }

        /// <summary>
        /// 打印完成状态
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void GetOrderDonePrint(List<DT_OrderPrint> list)
        {
            // Login runs first here too, before the session is used.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            DD_OrderData dingdanData = new DD_OrderData();

            // Every posted order is marked separately, with no check for duplicates or prior
            // state, so a repeated id is simply updated again.
            foreach (DT_OrderPrint item in list)
            {
                // OrderId must have a value, because .Value throws on null and stops the remaining
                // updates. Earlier updates in the loop stay applied.
                dingdanData.UpdateOrderPrint(item.OrderId.Value);
            }
        }
    }
}
