using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using NetLibrary.OnlineTrade;
using TradeData;
using TradeModel;
using NetLibrary;
using System.Data.SqlClient;

namespace TradeManage.DingDan
{
    /// <summary>
    /// DD_OrderService 的摘要说明
    /// </summary>
    public partial class DD_OrderService : System.Web.Services.WebService
    {
    }
}
