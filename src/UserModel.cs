/*
 * A plain holder of seven auto-properties for a user and company, marked Serializable so that
 * runtime serialization can persist or copy instances.
 */
using System;
using System.Web;
using NetLibrary.Data;
using TradeModel;

namespace TradeManage
{
    [Serializable]
    public class UserModel
    {
        public int CompanyID { get; set; }
        public string Name { get; set; }
        public int UserID { get; set; }
        public string UserType { get; set; }
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public string CompanyName { get; set; }
    }
}
