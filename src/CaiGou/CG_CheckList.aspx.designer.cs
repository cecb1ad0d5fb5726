namespace TradeManage.CaiGou
{
    public partial class CG_CheckList
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
