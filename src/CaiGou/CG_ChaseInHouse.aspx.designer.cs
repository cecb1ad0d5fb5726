namespace TradeManage.CaiGou
{
    public partial class CG_ChaseInHouse
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
