namespace TradeManage.CaiGou
{
    public partial class CG_ChaseErrorList
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
