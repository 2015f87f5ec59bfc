namespace Bravinex.Communicator.Common.FileTransferReference {
    
    /// <summary>
    /// The client side's download request; it matches the service's message contract, with the
    /// file id in the body.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class DownloadRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid FileId;
        
        public DownloadRequest() {
        }
        
        public DownloadRequest(System.Guid FileId) {
            this.FileId = FileId;
        }
    }
}
