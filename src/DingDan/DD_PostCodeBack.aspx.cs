/*
 * Code-behind for a Web Forms page whose Page_Load is empty, so this part adds no load-time
 * behavior.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TradeManage.DingDan
{
    public partial class DD_PostCodeBack : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
