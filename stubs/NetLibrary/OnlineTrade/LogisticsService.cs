// Stand-in for the maker's NetLibrary.OnlineTrade.logisticsService: an AliExpress online logistics
// service as that marketplace's API names it (see README). Nothing is fetched; the program keeps
// the services in its table JC_OnlineLogistics.
namespace NetLibrary.OnlineTrade
{
    public class logisticsService
    {
        public string logisticsServiceId { get; set; }
        public string logisticsServiceName { get; set; }
    }
}
