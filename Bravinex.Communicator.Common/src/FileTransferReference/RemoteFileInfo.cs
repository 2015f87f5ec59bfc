namespace Bravinex.Communicator.Common.FileTransferReference {
    
    /// <summary>
    /// The client side's streamed file message; it matches the service's message contract, with
    /// the metadata in headers and the stream as the body.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoteFileInfo", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class RemoteFileInfo {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/", MustUnderstand=true)]
        public System.Guid FileId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/", MustUnderstand=true)]
        public string FileName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/", MustUnderstand=true)]
        public long Length;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.IO.Stream FileByteStream;
        
        public RemoteFileInfo() {
        }
        
        public RemoteFileInfo(System.Guid FileId, string FileName, long Length, System.IO.Stream FileByteStream) {
            this.FileId = FileId;
            this.FileName = FileName;
            this.Length = Length;
            this.FileByteStream = FileByteStream;
        }
    }
}
