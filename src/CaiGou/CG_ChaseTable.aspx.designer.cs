namespace TradeManage.CaiGou
{
    public partial class CG_ChaseTable
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
