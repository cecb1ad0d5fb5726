// Stand-in for the maker's NetLibrary.Express courier APIs (China Post EUB, Belgium post, SF, Wish's
// post, YanWen) and
// its courier type list GoodsFlowComtype (see README). The couriers' servers can't be reached here:
// SendGoods answers from its input, a tracking number made from the order's number, without network I/O.
using System;
using System.Collections.Generic;

namespace NetLibrary.Express
{
    /// <summary>Courier types as JC_ExpressPost.PostType and the courier Excel exports compare them.</summary>
    public enum GoodsFlowComtype
    {
        zhongyou = 1,
        belgium = 2,
        sfapi = 3,
        /// <summary>electronic waybills handled elsewhere: no number is asked for</summary>
        dzmd = 4,
        yt = 71,
        fby = 72,
        hzxb = 73,
        hzyd = 74
    }

    static class Waybill
    {
        /// <summary>The tracking number prefix + order + suffix, or "" with Error telling why there is none.</summary>
        public static string Number(string CheckCode, string OrderCode, int Goods, string Prefix, string Suffix, ref string Error)
        {
            if (string.IsNullOrEmpty(CheckCode)) Error += "missing API key;";
            else if (string.IsNullOrEmpty(OrderCode)) Error += "missing order number;";
            else if (Goods == 0) Error += "no goods;";
            else return Prefix + OrderCode + Suffix;
            return "";
        }
    }

    public class Eub_Person
    {
        public string company { get; set; }
        public string email { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string county { get; set; }
        public string street { get; set; }
        public string postcode { get; set; }
    }

    public class Eub_Goods
    {
        public string cnname { get; set; }
        public string enname { get; set; }
        public int count { get; set; }
        public string unit { get; set; }
        public decimal delcarevalue { get; set; }
        public decimal weight { get; set; }
        public string origin { get; set; }
        public string description { get; set; }
    }

    public class Eub_Order
    {
        public string Orderid { get; set; }
        public int operationtype { get; set; }
        public string customercode { get; set; }
        public string vipcode { get; set; }
        public int clcttype { get; set; }
        public bool pod { get; set; }
        public string untread { get; set; }
        public int volweight { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }
        public string sku1 { get; set; }
        public string printcode { get; set; }
        public string barcode { get; set; }
        public Eub_Person sender { get; set; }
        public Eub_Person receiver { get; set; }
        public Eub_Person collect { get; set; }
        public List<Eub_Goods> ListGoods { get; set; }
    }

    /// <summary>China Post's EUB (ePacket) orders.</summary>
    public class EubApi
    {
        public string SendGoods(Eub_Order order, string CheckCode, ref string Error)
        {
            return Waybill.Number(CheckCode, order.Orderid, order.ListGoods == null ? 0 : order.ListGoods.Count, "LK", "CN", ref Error);
        }
    }

    public class Belgium_Goods
    {
        public string Sku { get; set; }
        public string ChineseContentDescription { get; set; }
        public string ItemContent { get; set; }
        public int ItemCount { get; set; }
        public int Value { get; set; }
        public string Currency { get; set; }
        public int Weight { get; set; }
    }

    public class Belgium_Order
    {
        public int ContractId { get; set; }
        public string OrderNumber { get; set; }
        public string RecipientName { get; set; }
        public string RecipientStreet { get; set; }
        public string RecipientCity { get; set; }
        public string RecipientState { get; set; }
        public string RecipientZipCode { get; set; }
        public string RecipientCountry { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string SenderName { get; set; }
        public string SenderAddress { get; set; }
        public List<Belgium_Goods> ListGoods { get; set; }
    }

    /// <summary>Belgium post's parcels.</summary>
    public class BelgiumApi
    {
        public string SendGoods(Belgium_Order order, string CheckCode, ref string Error)
        {
            return Waybill.Number(CheckCode, order.OrderNumber, order.ListGoods == null ? 0 : order.ListGoods.Count, "LV", "BE", ref Error);
        }
    }

    public class sf_Goods
    {
        public string name { get; set; }
        public string ename { get; set; }
        public int count { get; set; }
        public string unit { get; set; }
        public decimal? weight { get; set; }
        public decimal amount { get; set; }
        public string currency { get; set; }
        public string source_area { get; set; }
    }

    public class sf_Order
    {
        public string orderid { get; set; }
        public string express_type { get; set; }
        public string d_company { get; set; }
        public string d_contact { get; set; }
        public string d_tel { get; set; }
        public string d_address { get; set; }
        public string d_county { get; set; }
        public string d_city { get; set; }
        public string d_province { get; set; }
        public string d_country { get; set; }
        public string d_post_code { get; set; }
        public string d_deliverycode { get; set; }
        public string j_company { get; set; }
        public string j_contact { get; set; }
        public string j_tel { get; set; }
        public string j_address { get; set; }
        public string j_county { get; set; }
        public string j_city { get; set; }
        public string j_province { get; set; }
        public string j_post_code { get; set; }
        public decimal cargo_total_weight { get; set; }
        public decimal? declared_value { get; set; }
        public string declared_value_currency { get; set; }
        public int parcel_quantity { get; set; }
        public int pay_method { get; set; }
        public string custid { get; set; }
        public decimal cargo_length { get; set; }
        public decimal cargo_width { get; set; }
        public decimal cargo_height { get; set; }
        public List<sf_Goods> ListGoods { get; set; }
    }

    /// <summary>SF Express's international orders.</summary>
    public class sfApi
    {
        public string UserCode { get; set; }
        public string CheckCode { get; set; }

        public string SendGoods(sf_Order order, ref string Error)
        {
            return Waybill.Number(CheckCode, order.orderid, order.ListGoods == null ? 0 : order.ListGoods.Count, "SF", "", ref Error);
        }

        /// <summary>The same for its US and European services.</summary>
        public string SendOU(sf_Order order, ref string Error)
        {
            return SendGoods(order, ref Error);
        }
    }

    /// <summary>Wish's post (WishYou): the parcel is this object's fields; api_key is the account's key.</summary>
    public class WishYouApi
    {
        public string api_key { get; set; }
        public int bid { get; set; }
        public int zx_type { get; set; }
        public string guid { get; set; }
        public int otype { get; set; }
        public string from { get; set; }
        public string sender_addres { get; set; }
        public string sender_city { get; set; }
        public string sender_province { get; set; }
        public string sender_phone { get; set; }
        public string CustomName { get; set; }
        public string to_local { get; set; }
        public string recipient_addres { get; set; }
        public string recipient_addres_local { get; set; }
        public string recipient_country_short { get; set; }
        public string recipient_country_local { get; set; }
        public string recipient_province { get; set; }
        public string recipient_province_local { get; set; }
        public string recipient_city { get; set; }
        public string recipient_city_local { get; set; }
        public string recipient_postcode { get; set; }
        public string recipient_phone { get; set; }
        public string content { get; set; }
        public int type_no { get; set; }
        public string weight { get; set; }
        public int num { get; set; }
        public string price { get; set; }
        public string from_country { get; set; }
        public string user_desc { get; set; }
        public string trande_no { get; set; }
        public string trade_amount { get; set; }

        /// <summary>The tracking number ("WI" + order number), or "失败:" and why.</summary>
        public string SendGood(WishYouApi api)
        {
            string error = "";
            string number = Waybill.Number(api.api_key, api.trande_no, api.num, "WI", "", ref error);
            return number != "" ? number : "失败:" + error;
        }
    }

    public class YW_Order
    {
        public string Channel { get; set; }
        public string d_address { get; set; }
        public string d_City { get; set; }
        public string d_contact { get; set; }
        public string d_country { get; set; }
        public string d_email { get; set; }
        public string d_mobile { get; set; }
        public string d_postcode { get; set; }
        public string d_State { get; set; }
        public string d_tel { get; set; }
        public int GoodsNum { get; set; }
        public decimal delcarevalue { get; set; }
        public string cnname { get; set; }
        public string enname { get; set; }
        public decimal weight { get; set; }
    }

    /// <summary>YanWen's parcels.</summary>
    public class YanWenApi
    {
        public string UserCode { get; set; }
        public string CheckCode { get; set; }

        /// <summary>The tracking number, made from the channel and the receiver ("YW" + digits + "CN"), or "失败:" and why.</summary>
        public string GetTrackCode(YW_Order order)
        {
            string error = "";
            int hash = 17;
            foreach (char c in order.Channel + order.d_contact + order.d_address + order.d_postcode) hash = unchecked(hash * 31 + c);
            string number = Waybill.Number(CheckCode, ((uint)hash).ToString("D10"), order.GoodsNum, "YW", "CN", ref error);
            return number != "" ? number : "失败:" + error;
        }
    }
}
