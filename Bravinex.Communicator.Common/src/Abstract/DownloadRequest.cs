/*
 * Message contract carrying only the Guid of a file to download.
 */
using System;
using System.ServiceModel;

namespace Bravinex.Communicator.Common.Abstract
{
    [MessageContract]
    public class DownloadRequest
    {
        [MessageBodyMember]
        public Guid FileId;
    }
}
