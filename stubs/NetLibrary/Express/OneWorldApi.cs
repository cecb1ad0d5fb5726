// Stand-in for the OneWorld courier API (oneworldexpress.cn) as the program reaches it: through
// CustomIO.OneWordHttpRequest and NetLibrary.Express.OneWorldAPI, with the request and answer
// classes it names (see README). Nothing goes over the network: a parcel's process code is made
// from its ReferenceId ("OW" + ReferenceId), its tracking number from the process code ("TN" + code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Script.Serialization;

namespace NetLibrary.Express
{
    /// <summary>OneWorld's answers, made from the request: {"Succeeded", "Data", "Error": {"Code", "Message"}}.</summary>
    static class OneWorldServer
    {
        public static string Answer(string url, string method, string body)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            Dictionary<string, object> req = string.IsNullOrEmpty(body) ? new Dictionary<string, object>() : json.Deserialize<Dictionary<string, object>>(body);
            string path = url.Split('?')[0].TrimEnd('/');
            string last = path.Substring(path.LastIndexOf('/') + 1);
            object data = null;
            string error = null;
            if (last == "whoami") data = new { };
            else if (last == "customerWeight") error = Convert.ToDecimal(Value(req, "WeightInKg") ?? "0", CultureInfo.InvariantCulture) > 0 ? null : "WeightInKg must be more than 0";
            else if (last == "parcels" && method.ToUpper() == "POST")
            {
                if (string.IsNullOrEmpty(Value(req, "ReferenceId")) || string.IsNullOrEmpty(Value(req, "ShippingMethod"))) error = "ReferenceId and ShippingMethod are required";
                else data = new { ProcessCode = "OW" + Value(req, "ReferenceId"), TrackingNumber = "" };
            }
            else if (last != "parcels" && path.EndsWith("/parcels/" + last)) data = new { ProcessCode = last, TrackingNumber = "TN" + last };
            else error = "parcel not found";
            return json.Serialize(new { Succeeded = error == null, Data = data, Error = error == null ? null : new { Code = "400", Message = error } });
        }

        static string Value(Dictionary<string, object> req, string key)
        {
            object v;
            return req.TryGetValue(key, out v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
        }
    }

    /// <summary>OneWorld's API with the program's own account.</summary>
    public class OneWorldAPI
    {
        public string sendData(string data, string url) { return OneWorldServer.Answer(url, "POST", data); }

        /// <summary>Reads a parcel (GET).</summary>
        public string sendpost(string url) { return OneWorldServer.Answer(url, "GET", null); }

        public string PutData(string data, string url) { return OneWorldServer.Answer(url, "PUT", data); }
    }

    public class ONEBody
    {
        public string ReferenceId { get; set; }
        public double WeightInKg { get; set; }
        public string WithBatteryType { get; set; }
        public string Notes { get; set; }
        public string BatchNo { get; set; }
        public string WarehouseCode { get; set; }
        public string ShippingMethod { get; set; }
        public string ItemType { get; set; }
        public string DutyPaymentMethod { get; set; }
        public string TrackingNumber { get; set; }
        public bool IsMPS { get; set; }
        public bool CheckRepeat { get; set; }
        public bool AutoConfirm { get; set; }
        public ShippingAddressClass ShippingAddress { get; set; }
        public List<ItemDetailsClass> ItemDetails { get; set; } = new List<ItemDetailsClass>();
        public TotalValueClass TotalValue { get; set; }
        public TotalVolumeClass TotalVolume { get; set; }
        public List<CasesClass> Cases { get; set; } = new List<CasesClass>();
    }

    public class ShippingAddressClass
    {
        public string Company { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string Street3 { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string Postcode { get; set; }
        public string Contacter { get; set; }
        public string Tel { get; set; }
        public string Email { get; set; }
    }

    public class ItemDetailsClass
    {
        public string GoodsId { get; set; }
        public string GoodsTitle { get; set; }
        public string DeclaredNameEn { get; set; }
        public string DeclaredNameCn { get; set; }
        public double WeightInKg { get; set; }
        public int Quantity { get; set; }
        public string HSCode { get; set; }
        public string CaseCode { get; set; }
        public DeclaredValueClass DeclaredValue { get; set; }
    }

    public class DeclaredValueClass
    {
        public string Code { get; set; }
        public double Value { get; set; }
    }

    public class TotalValueClass : DeclaredValueClass { }

    public class VolumeClass
    {
        public double Height { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public string Unit { get; set; }
    }

    public class TotalVolumeClass : VolumeClass { }

    public class CasesClass
    {
        public string Code { get; set; }
        public double WeightInKg { get; set; }
        public VolumeClass Volume { get; set; }
    }

    /// <summary>A parcel's weight as the customer gives it.</summary>
    public class ChangeClass
    {
        public string ProcessCode { get; set; }
        public string WeightInKg { get; set; }
    }
}

namespace NetLibrary
{
    /// <summary>A parcel for OneWorld (POST api/parcels).</summary>
    public class OneWordInfo
    {
        public string ReferenceId { get; set; }
        public ShippingAddress ShippingAddress { get; set; }
        public List<ItemDetails> ItemDetails { get; set; }
        public decimal? WeightInKg { get; set; }
        public MoneyInfo TotalValue { get; set; }
        public string WithBatteryType { get; set; }
        public string Notes { get; set; }
        public string BatchNo { get; set; }
        public string WarehouseCode { get; set; }
        public string ShippingMethod { get; set; }
        public string ItemType { get; set; }
        public string DutyPaymentMethod { get; set; }
        public string TrackingNumber { get; set; }
        public bool IsMPS { get; set; }
        public string MPSType { get; set; }
        public bool AutoConfirm { get; set; }
        public ShipperInfo ShipperInfo { get; set; }
    }

    public class ShippingAddress : Express.ShippingAddressClass { }

    public class ItemDetails
    {
        public string CaseCode { get; set; }
        public string DeclaredNameCn { get; set; }
        public string DeclaredNameEn { get; set; }
        public MoneyInfo DeclaredValue { get; set; }
        public int Quantity { get; set; }
        public decimal? WeightInKg { get; set; }
        public string SalesUrl { get; set; }
    }

    public class MoneyInfo
    {
        public string Code { get; set; }
        public decimal? Value { get; set; }
    }

    public class WeightInfo
    {
        public string Unit { get; set; }
        public int Length { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class ShipperInfo
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string VatNo { get; set; }
        public string ContactInfo { get; set; }
    }

    public class ProcessWeight
    {
        public string ProcessCode { get; set; }
        public decimal? WeightInKg { get; set; }
    }

    /// <summary>OneWorld's answer without data (api/whoami).</summary>
    public class OneWordResultInfo
    {
        public bool? Succeeded { get; set; }
        public OneWordError Error { get; set; }
    }

    /// <summary>OneWorld's answer about a parcel.</summary>
    public class OneWordResult : OneWordResultInfo
    {
        public OneWordParcel Data { get; set; }
    }

    public class OneWordTrack : OneWordResult { }

    public class OneWordError
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }

    public class OneWordParcel
    {
        public string ProcessCode { get; set; }
        public string TrackingNumber { get; set; }
    }
}
