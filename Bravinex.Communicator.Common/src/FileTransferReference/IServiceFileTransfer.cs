namespace Bravinex.Communicator.Common.FileTransferReference {
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="FileTransferReference.IServiceFileTransfer")]
    public interface IServiceFileTransfer {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFileTransfer/DownloadFile", ReplyAction="http://tempuri.org/IServiceFileTransfer/DownloadFileResponse")]
        RemoteFileInfo DownloadFile(DownloadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceFileTransfer/UploadFile", ReplyAction="http://tempuri.org/IServiceFileTransfer/UploadFileResponse")]
        UploadFileResponse UploadFile(RemoteFileInfo request);
    }
}
