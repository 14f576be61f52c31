namespace PanoramicSender.ServiceReference1 {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://www.publisher.example/", ConfigurationName="ServiceReference1.AuthenticateSoap")]
    public interface AuthenticateSoap {
        
        /// <remarks/>
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="https://www.publisher.example/ValidateToken", ReplyAction="*")]
        ValidateTokenResponse ValidateToken(ValidateTokenRequest request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="https://www.publisher.example/AuthenticateUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AuthenticateUserResponse AuthenticateUser(AuthenticateUserRequest request);
    }
}
