/*
 * Code-behind for the leave view page; Page_Load is empty, and the protected fields expose the
 * head and labels to server code.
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
    public partial class LeaveLook : System.Web.UI.Page
    {
        /// <summary>
        /// ASP.NET wires each field to the server control whose ID matches its name.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.WebControls.Label Label3;
        protected System.Web.UI.WebControls.Label Label4;
        protected System.Web.UI.WebControls.Label Label5;
        protected System.Web.UI.WebControls.Label Label8;
        protected System.Web.UI.WebControls.Label Label7;
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
