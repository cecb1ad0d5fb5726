/*
 * Code-behind for the index page, derived from Pages rather than Page; Page_Load is empty, and
 * HidUserName gives server code a hidden input.
 */
using System;


using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TradeModel;
using TradeData;
using NetLibrary.Data;
namespace TradeManage
{
    public partial class Index : Pages
    {
        protected System.Web.UI.HtmlControls.HtmlInputHidden HidUserName;
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
