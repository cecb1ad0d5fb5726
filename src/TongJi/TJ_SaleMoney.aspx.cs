/*
 * Page class in the TongJi namespace whose Page_Load has no body, so no server-side logic runs
 * when this page is requested.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using Newtonsoft.Json;
using NetLibrary.Log;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;


namespace TradeManage.TongJi
{
    public class TJ_SaleMoney : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

    }
}
