/*
 * Code-behind for the notice view page; the class has only an empty Page_Load, so none of the
 * imported namespaces are used at load.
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
using NetLibrary;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Data.OleDb;
using System.Web.Services.Protocols;




using System.Security.Cryptography;

namespace TradeManage.SysManage
{
    public partial class NoticeLook : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        { 

        }

    }
}
