/*
 * Code-behind for a Web Forms page whose Page_Load handler is declared with an empty body.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TradeManage.CaiGou
{
    public partial class CG_ChaseInHouseAdd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
