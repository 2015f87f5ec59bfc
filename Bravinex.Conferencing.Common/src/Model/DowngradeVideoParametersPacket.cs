using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// From the server: the receiver sends too fast and should lower its quality. From a client:
    /// the stream of DestinationId should reach it in lower quality.
    /// </summary>
    [ProtoContract]
    public class DowngradeVideoParametersPacket : DataPacket
    {
        public DowngradeVideoParametersPacket() { }

        public DowngradeVideoParametersPacket(string destinationId)
        {
            DestinationId = destinationId;
        }

        [ProtoMember(1)]
        public string DestinationId { get; set; }
    }
}
