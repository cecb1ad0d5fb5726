namespace TradeManage.CangKu
{
    public partial class PostTrackCompareExcel
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
