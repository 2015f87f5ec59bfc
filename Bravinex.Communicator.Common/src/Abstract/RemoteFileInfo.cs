/*
 * Streamed message contract: the file id, name and length travel as required headers, which leaves
 * the body holding only the stream.
 */
using System;
using System.IO;
using System.ServiceModel;

namespace Bravinex.Communicator.Common.Abstract
{
    [MessageContract]
    public class RemoteFileInfo : IDisposable
    {
        [MessageHeader(MustUnderstand = true)]
        public Guid FileId;

        [MessageHeader(MustUnderstand=true)]
        public string FileName;
        
        [MessageHeader(MustUnderstand = true)]
        public long Length;
        
        [MessageBodyMember(Order = 1)]
        public Stream FileByteStream;

        /// <summary>
        /// Sets the stream to null after closing it, so a second Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (FileByteStream != null)
            {
                FileByteStream.Close();
                FileByteStream = null;
            }
        }
    }
}
