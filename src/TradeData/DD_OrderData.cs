/*
 * Marks every buyer message of one order as replied by setting BackState to 1 on all DT_Leaveword
 * rows with that orderId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    public partial class DD_OrderData
    {
        /// <summary>订单的买家留言记为已回复</summary>
        public void UpdateLeavewordBackState(string OrderCode)
        {
            DbHelper.Execute("update DT_Leaveword set BackState=1 where orderId=@p0", OrderCode);
        }
    }
}
