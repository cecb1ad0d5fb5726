namespace TradeManage.CaiGou
{
    public partial class CG_ChaseTableForTM
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
