// Stand-in for the maker's NetLibrary.OnlineTrade.AlibabaApi: the marketplace's servers can't be
// reached here, so it answers from its inputs, without network I/O (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using NetLibrary.LogisticsProvider;

namespace NetLibrary.OnlineTrade
{
    public class AlibabaApi : OnlineShopApi
    {
        public string Code { get; set; }
        public string GroupName { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AccessTokenUpdateTime { get; set; }
        public DateTime? RefreshTokenSaveTime { get; set; }

        /// <summary>Trades the authorization code for the two tokens; Mess tells why it could not.</summary>
        public void GetAllToken(ref string Mess)
        {
            if (string.IsNullOrEmpty(Appkey) || string.IsNullOrEmpty(DeveKey) || string.IsNullOrEmpty(Code))
            {
                Mess = "missing appkey, secret or code";
                return;
            }
            AccessToken = "access-" + Appkey + "-" + Code;
            RefreshToken = "refresh-" + Appkey + "-" + Code;
            AccessTokenUpdateTime = RefreshTokenSaveTime = DateTime.Now;
        }
    
        /// <summary>Answers a buyer's message on an order; rtnErr tells why it could not.</summary>
        public void BackLeaveWord(string OrderCode, string CustomId, string Content, string MsgType, ref string rtnErr)
        {
            if (NoToken(ref rtnErr)) return;
            if (string.IsNullOrEmpty(Content)) rtnErr = "empty message";
        }

        /// <summary>Reads the messages of an order; none can be fetched here.</summary>
        public string GetMsgData(string OrderCode, ref string rtnErr)
        {
            NoToken(ref rtnErr);
            return "[]";
        }
    
        /// <summary>The page where a seller grants this application access to its shop.</summary>
        public string GetAuthUrl()
        {
            return "https://auth.example/authorize?client_id=" + Appkey + "&site=aliexpress&redirect_uri=urn:ietf:wg:oauth:2.0:oob";
        }

        /// <summary>The same page for the seller's second site.</summary>
        public string GetAuthUrl2()
        {
            return "https://auth.example/authorize?client_id=" + Appkey + "&site=china&redirect_uri=urn:ietf:wg:oauth:2.0:oob";
        }

        /// <summary>The marketplace's logistics services; here those the program names (CPAM, EMS_ZX_ZX_US, SF).</summary>
        public List<Alibaba_Express> GetListExpress(ref string rtnErr)
        {
            return new List<Alibaba_Express>
            {
                new Alibaba_Express { displayName = "China Post Registered Air Mail", serviceName = "CPAM", logisticsCompany = "CPAM" },
                new Alibaba_Express { displayName = "ePacket", serviceName = "EMS_ZX_ZX_US", logisticsCompany = "EMS_ZX_ZX_US" },
                new Alibaba_Express { displayName = "SF eParcel", serviceName = "SF", logisticsCompany = "SF" }
            };
        }

        /// <summary>Declares an order sent with its tracking number; false with rtnErr telling why not.</summary>
        public bool SubmitTrack(string OrderCode, string TrackCode, string ServiceName, string WebSite, ref string rtnErr)
        {
            return Shipped(OrderCode, TrackCode, ref rtnErr);
        }

        /// <summary>Marks a buyer's message read; rtnErr tells why it could not.</summary>
        public void UpdateWordState(string typeId, ref string rtnErr)
        {
            NoToken(ref rtnErr);
        }

        /// <summary>The online logistics services an order can take.</summary>
        public List<logisticsService> getOnlineLogistics(string OrderCode, ref string rtnErr)
        {
            if (NoToken(ref rtnErr)) return null;
            return new List<logisticsService>
            {
                new logisticsService { logisticsServiceId = "CAINIAO_STANDARD", logisticsServiceName = "AliExpress Standard Shipping" },
                new logisticsService { logisticsServiceId = "CAINIAO_ECONOMY", logisticsServiceName = "AliExpress Saver Shipping" }
            };
        }

        /// <summary>Creates the online logistics order of a trade order (goods from the domestic courier's number to the service's warehouse); null with rtnErr when not.</summary>
        public warehouseService createWarehouseOrder(string tradeOrderId, string tradeOrderFrom, string warehouseCarrierService, string domesticLogisticsCompanyId,
            string domesticLogisticsCompany, string domesticTrackingNo, string declareProductDTOs, string addressDTOs, ref string rtnErr)
        {
            if (NoToken(ref rtnErr)) return null;
            if (string.IsNullOrEmpty(tradeOrderId) || string.IsNullOrEmpty(warehouseCarrierService)) rtnErr = "missing order or logistics service";
            else return new warehouseService { errorCode = "1" };
            return null;
        }

        /// <summary>The international tracking number of an order's online logistics ("LP" + order number).</summary>
        public List<logisticsOrder> getOnlineLogisticsInfo(string OrderCode, ref string rtnErr)
        {
            if (NoToken(ref rtnErr)) return null;
            return new List<logisticsOrder> { new logisticsOrder { internationallogisticsId = "LP" + OrderCode } };
        }

        /// <summary>The labels of the parcels (a JSON list of Logistics) as a PDF file; returns its path from the web root, "" when none.</summary>
        public string GetPrintInfo(string logisticsList, ref string rtnErr)
        {
            List<string> codes = new JavaScriptSerializer().Deserialize<List<Logistics>>(logisticsList).Select(l => l.internationalLogisticsId).Where(c => !string.IsNullOrEmpty(c)).ToList();
            if (NoToken(ref rtnErr)) return "";
            if (codes.Count == 0) rtnErr = "no tracking numbers";
            else return Express.Label.Write("AliExpress", codes);
            return "";
        }
    }

    /// <summary>A logistics service as the marketplace lists it.</summary>
    public class Alibaba_Express
    {
        public string displayName { get; set; }
        public string serviceName { get; set; }
        public string logisticsCompany { get; set; }
    }
}
