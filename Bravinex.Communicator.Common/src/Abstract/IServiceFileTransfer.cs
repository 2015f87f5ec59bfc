using System.ServiceModel;
using Bravinex.Communicator.Common.DTO;

namespace Bravinex.Communicator.Common.Abstract
{
    /// <summary>
    /// Streaming contract for files, kept separate from the session-based messenger service.
    /// </summary>
    [ServiceContract]
    public interface IServiceFileTransfer
    {
        #region Members

        /// <summary>
        /// Requests to download a file from the service, identified by its file id.
        /// The return value contains the file information and the file stream.
        /// </summary>
        [OperationContract]
        RemoteFileInfo DownloadFile(DownloadRequest request);

        /// <summary>
        /// Uploads a file to the service. Requires a long integer
        /// specifying the total length of the stream. Also requires the file name.
        /// The stream can be used to pass in the bytes of the file to be uploaded.
        /// </summary>
        [OperationContract]
        void UploadFile(RemoteFileInfo request);

        #endregion
    }
}
