namespace TradeManage.ServiceReference1 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.OutServiceSoap")]
    public interface OutServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/HelloWorld", ReplyAction="*")]
        HelloWorldResponse HelloWorld(HelloWorldRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetTrack", ReplyAction="*")]
        GetTrackResponse GetTrack(GetTrackRequest request);
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="HelloWorld", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class HelloWorldRequest {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="HelloWorldResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class HelloWorldResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string HelloWorldResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTrack", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetTrackRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string TrackCode;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTrackResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetTrackResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string GetTrackResult;
    }
}
