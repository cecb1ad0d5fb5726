/*
 * Holds one order fetched from a sales platform's interface: shop, platform and order code, order
 * date, total with its currency code, buyer, and recipient name, country and address.
 */
using System;

namespace TradeModel
{
    /// <summary>从平台接口取来、还没转成订单的订单</summary>
    [Serializable]
    public class API_OrderInfo
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public int? ShopId { get; set; }
        public int? PlatType { get; set; }
        public string PlatOrderCode { get; set; }
        public DateTime? OrderDate { get; set; }
        public decimal? TotalPrice { get; set; }
        public string MoneyCode { get; set; }
        public string BuyerName { get; set; }
        public string RevName { get; set; }
        public string RevCountry { get; set; }
        public string RevAddr { get; set; }
        public int? IsAdd { get; set; }
    }
}
