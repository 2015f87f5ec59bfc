namespace Bravinex.Communicator.Common.FileTransferReference {
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceFileTransferClient : System.ServiceModel.ClientBase<Bravinex.Communicator.Common.FileTransferReference.IServiceFileTransfer>, Bravinex.Communicator.Common.FileTransferReference.IServiceFileTransfer {
        
        public ServiceFileTransferClient() {
        }
        
        public ServiceFileTransferClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ServiceFileTransferClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceFileTransferClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public ServiceFileTransferClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Bravinex.Communicator.Common.FileTransferReference.RemoteFileInfo Bravinex.Communicator.Common.FileTransferReference.IServiceFileTransfer.DownloadFile(Bravinex.Communicator.Common.FileTransferReference.DownloadRequest request) {
            return base.Channel.DownloadFile(request);
        }
        
        public string DownloadFile(ref System.Guid FileId, out long Length, out System.IO.Stream FileByteStream) {
            Bravinex.Communicator.Common.FileTransferReference.DownloadRequest inValue = new Bravinex.Communicator.Common.FileTransferReference.DownloadRequest();
            inValue.FileId = FileId;
            Bravinex.Communicator.Common.FileTransferReference.RemoteFileInfo retVal = ((Bravinex.Communicator.Common.FileTransferReference.IServiceFileTransfer)(this)).DownloadFile(inValue);
            FileId = retVal.FileId;
            Length = retVal.Length;
            FileByteStream = retVal.FileByteStream;
            return retVal.FileName;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Bravinex.Communicator.Common.FileTransferReference.UploadFileResponse Bravinex.Communicator.Common.FileTransferReference.IServiceFileTransfer.UploadFile(Bravinex.Communicator.Common.FileTransferReference.RemoteFileInfo request) {
            return base.Channel.UploadFile(request);
        }
        
        public void UploadFile(System.Guid FileId, string FileName, long Length, System.IO.Stream FileByteStream) {
            Bravinex.Communicator.Common.FileTransferReference.RemoteFileInfo inValue = new Bravinex.Communicator.Common.FileTransferReference.RemoteFileInfo();
            inValue.FileId = FileId;
            inValue.FileName = FileName;
            inValue.Length = Length;
            inValue.FileByteStream = FileByteStream;
            ((Bravinex.Communicator.Common.FileTransferReference.IServiceFileTransfer)(this)).UploadFile(inValue);
        }
    }
}
