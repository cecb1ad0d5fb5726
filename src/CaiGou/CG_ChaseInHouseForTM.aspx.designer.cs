namespace TradeManage.CaiGou
{
    public partial class CG_ChaseInHouseForTM
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
