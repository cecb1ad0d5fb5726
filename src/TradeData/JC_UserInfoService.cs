using System;
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    public partial class JC_UserInfoService
    {
        public List<JC_UserInfo> GetUserInfoList(RefParameterCollection where)
        {
            return DbHelper.Query<JC_UserInfo>("select * from JC_UserInfo where {where} order by UserId", where);
        }
    }
}
