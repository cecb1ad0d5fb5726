// Stand-in for the marketplaces' order APIs of the maker's NetLibrary.OnlineTrade (see README):
// their servers can't be reached here, so no order ever comes from them, and declaring an order
// sent answers from its inputs.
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
            NoToken(ref rtnErr);
            return new List<OnlineOrder>();
        }

        /// <summary>Whether the shop has no access token, which rtnErr then tells.</summary>
        protected bool NoToken(ref string rtnErr)
        {
            if (!string.IsNullOrEmpty(AccessToken)) return false;
            rtnErr = "the shop has no access token";
            return true;
        }

        /// <summary>Whether the marketplace would take an order as sent: the shop needs a token, the order a number and a tracking number.</summary>
        protected bool Shipped(string OrderCode, string TrackCode, ref string rtnErr)
        {
            if (string.IsNullOrEmpty(AccessToken)) rtnErr += "the shop has no access token;";
            else if (string.IsNullOrEmpty(OrderCode) || string.IsNullOrEmpty(TrackCode)) rtnErr += "missing order or tracking number;";
            else return true;
            return false;
        }
    }

    public class EbayApi : OnlineShopApi
    {
        public string CertKey { get; set; }

        /// <summary>Marks an order shipped with its tracking number: "Success" or "Failure: why".</summary>
        public string CompleteSale(string Token, string OrderCode, string Carrier, string TrackCode, DateTime? ShippedTime)
        {
            string error = "";
            AccessToken = Token;
            return Shipped(OrderCode, TrackCode, ref error) ? "Success" : "Failure: " + error;
        }
    }

    public class WishApi : OnlineShopApi
    {
        /// <summary>Marks an order shipped with its tracking number.</summary>
        public bool UpTrackTOWish(string Token, string OrderCode, string Provider, string Country, string TrackCode)
        {
            string error = "";
            AccessToken = Token;
            return Shipped(OrderCode, TrackCode, ref error);
        }
    }

    public class AmazonApi : OnlineShopApi { }
}
