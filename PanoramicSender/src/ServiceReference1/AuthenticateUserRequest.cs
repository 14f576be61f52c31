namespace PanoramicSender.ServiceReference1 {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AuthenticateUser", WrapperNamespace="https://www.publisher.example/", IsWrapped=true)]
    public class AuthenticateUserRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="https://www.publisher.example/")]
        public PanoramicSender.ServiceReference1.AuthenticateHeader AuthenticateHeader;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://www.publisher.example/", Order=0)]
        public string xmlUser;
        
        public AuthenticateUserRequest() {
        }
        
        public AuthenticateUserRequest(PanoramicSender.ServiceReference1.AuthenticateHeader AuthenticateHeader, string xmlUser) {
            this.AuthenticateHeader = AuthenticateHeader;
            this.xmlUser = xmlUser;
        }
    }
}
