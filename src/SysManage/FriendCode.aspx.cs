/*
 * Code-behind for the FriendCode page; Page_Load is empty, so loading triggers no server work.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Newtonsoft.Json;
using TradeModel;
namespace TradeManage.SysManage
{
    public partial class FriendCode : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
