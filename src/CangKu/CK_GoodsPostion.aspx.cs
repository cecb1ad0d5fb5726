/*
 * Code-behind for a Web Forms page whose Page_Load handler performs no server-side work.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TradeManage.CangKu
{
    public partial class CK_GoodsPostion : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
