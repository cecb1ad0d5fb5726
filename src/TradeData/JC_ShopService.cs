using System;
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    public partial class JC_ShopService
    {
        public static JC_Shop GetModel(int ShopId)
        {
            return DbHelper.First<JC_Shop>("select * from JC_Shop where ShopId=@p0", ShopId);
        }
    }
}
