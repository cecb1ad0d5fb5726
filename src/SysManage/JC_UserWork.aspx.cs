/*
 * Code-behind for the JC_UserWork page; Page_Load has an empty body, so nothing runs on the server
 * at load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Newtonsoft.Json;
using TradeModel;
using NetLibrary.Data;
using NetLibrary;
namespace TradeManage.SysManage
{
    public partial class JC_UserWork : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
