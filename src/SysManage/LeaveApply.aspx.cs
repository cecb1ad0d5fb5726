/*
 * Code-behind for the leave application page; Page_Load is empty, and the protected fields only
 * give server code typed access to the head and labels.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TradeData;
using TradeModel;
using NetLibrary.Data;
using Newtonsoft.Json;

namespace TradeManage.SysManage
{
    public partial class LeaveApply : System.Web.UI.Page
    {
        /// <summary>
        /// ASP.NET assigns each of these fields the server control whose ID matches the field name.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.Label Label3;
        protected System.Web.UI.WebControls.Label Label6;
        protected System.Web.UI.WebControls.Label Label5;
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
