// Namespaces that order pieces import and take nothing from yet.
namespace TradeModel.Cached { public static class CachedNamespace { } }
namespace TradeManage.ExpressPost { public static class ExpressPostNamespace { } }
namespace TradeModel.Stocks { public static class StocksNamespace { } }
namespace TradeManage.Admin { public static class AdminNamespace { } }
