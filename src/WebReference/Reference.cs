namespace TradeManage.WebReference {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void GetTrackCompletedEventHandler(object sender, GetTrackCompletedEventArgs e);
}
