// Stand-in for the maker's NetLibrary.LogisticsProvider: AliExpress online logistics orders as that
// marketplace's API names their parts (see README). Only data; AlibabaApi answers with them.
namespace NetLibrary.LogisticsProvider
{
    public class senderClass
    {
        public string name { get; set; }
        public string country { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string streetAddress { get; set; }
        public string postcode { get; set; }
        public string phone { get; set; }
        public string mobile { get; set; }
        public string fax { get; set; }
    }

    public class receiverClass : senderClass { }

    public class addressDTOs
    {
        public senderClass sender { get; set; }
        public receiverClass receiver { get; set; }
    }

    /// <summary>A declared product of an online logistics order (weight in kg).</summary>
    public class declareProductDTOs
    {
        public int productId { get; set; }
        public string categoryCnDesc { get; set; }
        public string categoryEnDesc { get; set; }
        public string hsCode { get; set; }
        public int productNum { get; set; }
        public decimal productDeclareAmount { get; set; }
        public decimal productWeight { get; set; }
        public int isContainsBattery { get; set; }
    }

    /// <summary>The answer to creating an online logistics order: errorCode "1" when it was created.</summary>
    public class warehouseService
    {
        public string errorCode { get; set; }
    }

    /// <summary>An online logistics order with its international tracking number.</summary>
    public class logisticsOrder
    {
        public string internationallogisticsId { get; set; }
    }

    /// <summary>A parcel whose label is asked for.</summary>
    public class Logistics
    {
        public string internationalLogisticsId { get; set; }
    }
}
