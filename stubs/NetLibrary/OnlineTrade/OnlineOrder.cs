// Stand-in for the marketplaces' order APIs of the maker's NetLibrary.OnlineTrade (see README):
// their servers can't be reached here, so no order ever comes from them.
using System;
using System.Collections.Generic;

namespace NetLibrary.OnlineTrade
{
    /// <summary>An order as a marketplace hands it over.</summary>
    public class OnlineOrder
    {
        public string OrderCode { get; set; }
        public DateTime? OrderDate { get; set; }
        public decimal? TotalPrice { get; set; }
        public string MoneyCode { get; set; }
        public string BuyerName { get; set; }
        public string RevName { get; set; }
        public string RevCountry { get; set; }
        public string RevAddr { get; set; }
    }

    /// <summary>What the marketplace stand-ins share: a shop's keys and its orders.</summary>
    public abstract class OnlineShopApi
    {
        public string Appkey { get; set; }
        public string DeveKey { get; set; }
        public string AccessToken { get; set; }

        /// <summary>The shop's orders of the period; rtnErr tells why there are none.</summary>
        public List<OnlineOrder> GetOrderList(DateTime? StartDate, DateTime? StopDate, ref string rtnErr)
        {
            if (string.IsNullOrEmpty(AccessToken)) rtnErr = "the shop has no access token";
            return new List<OnlineOrder>();
        }
    }

    public class EbayApi : OnlineShopApi { }

    public class WishApi : OnlineShopApi { }

    public class AmazonApi : OnlineShopApi { }
}
