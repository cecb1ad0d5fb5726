/*
 * Page code-behind deriving from Pages rather than directly from System.Web.UI.Page; its Page_Load
 * is empty.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TradeManage.DingDan
{
    public partial class DD_ScanOrder : Pages
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
