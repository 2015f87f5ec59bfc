namespace Bravinex.Communicator.Common.FileTransferReference {
    
    /// <summary>
    /// The empty reply to an upload.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UploadFileResponse {
        
        public UploadFileResponse() {
        }
    }
}
