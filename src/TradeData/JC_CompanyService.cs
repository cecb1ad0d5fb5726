using System;
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    public partial class JC_CompanyService
    {
        public static int Save(JC_Company model)
        {
            return DbHelper.Save(model, "JC_Company", "CompanyID");
        }
    }
}
