using Bravinex.Communicator.Common.DBEntities;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// An image attached to a statement or a welcome message.
    /// </summary>
    [DataContract]
    public class DBImage
    {
        public DBImage()
        {
        }

        public DBImage(EFImage image)
        {
            FileName = image.FileName;
            Data = image.Data;
        }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public byte[] Data { get; set; }
    }
}
