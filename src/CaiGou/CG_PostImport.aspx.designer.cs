namespace TradeManage.CaiGou
{
    public partial class CG_PostImport
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
