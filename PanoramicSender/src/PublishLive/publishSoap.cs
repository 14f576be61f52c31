namespace PanoramicSender.PublishLive {
    using System.CodeDom.Compiler;

    using System.Xml.Serialization;

    
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.publisher.example/VSPS/", ConfigurationName="PublishLive.publishSoap")]
    public interface publishSoap {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.publisher.example/VSPS/Ping", ReplyAction="*")]
        void Ping();
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.publisher.example/VSPS/UploadBinaryFile", ReplyAction="*")]
        UploadBinaryFileResponse UploadBinaryFile(UploadBinaryFileRequest request);
    }
}
