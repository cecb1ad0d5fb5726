// UpdateOrderPost and GetOrderPostCode as DD_OrderService.8.asmx.cs calls them, until issue 11 brings their
// own piece DD_OrderService.9.asmx.cs into the build: delete this file then. Here a courier without an
// API gets its tracking number from the company's imported numbers; couriers with an API (a CheckCode)
// and split parcels come with that piece.
using TradeData;
using TradeModel;

namespace TradeManage.DingDan
{
    public partial class DD_OrderService
    {
        /// <summary>订单改用物流服务 PostId：订单要有国家代码，服务要发得到这个国家；9 是手工物流，不改</summary>
        public string UpdateOrderPost(JC_ExpressPost md, int OrderId, int PostId, int CompanyId, out string TrackCode)
        {
            TrackCode = "";
            DT_OrderModel model = new DD_OrderData().GetOrderModel(OrderId);
            if (md != null && PostId == 9)
            {
                return "";
            }
            if (string.IsNullOrEmpty(model.CountryCode))
            {
                return model.PlatOrderCode + "的订单国家代码没对应;";
            }
            if (new BaseService().IsExpress(CompanyId, PostId, model.RevCountry, model.CountryCode) <= 0)
            {
                return model.PlatOrderCode + "的订单国家不支持该物流发送;";
            }
            new DD_OrderData().UpdateTrackPost(PostId, OrderId);
            return "";
        }

        /// <summary>给订单取跟踪号：取到时记在订单上、返回空，否则记下并返回原因</summary>
        public string GetOrderPostCode(JC_ExpressPost md, string PlatCode, int OrderId, int PostId, int CompanyId, int? IsSpare, out string TrackCode)
        {
            TrackCode = "";
            if (md == null)
            {
                return "";
            }
            DD_OrderData data = new DD_OrderData();
            string code = string.IsNullOrEmpty(md.CheckCode) && IsSpare != 1 ? new JC_ExpressService().GetInnerExpressCode(CompanyId, PostId) : "";
            if (code != "")
            {
                data.UpdateTrackCode(code, PostId, OrderId, "");
                TrackCode = code;
                return "";
            }
            data.UpdateTrackCodeError(OrderId, PostId, "未获取到跟踪码");
            return PlatCode + "的订单未获取到跟踪码";
        }
    }
}
