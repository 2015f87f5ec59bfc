/*
 * Wraps one Servers string, its only serialized member, set through the constructor or the
 * property.
 */
namespace Bravinex.Communicator.Common.DTO
{
    using System.Runtime.Serialization;

    [DataContract]
    public class AlternativeAuthenticators
    {
        public AlternativeAuthenticators()
        { }

        public AlternativeAuthenticators(string servers)
        {
            Servers = servers;
        }

        [DataMember]
        public string Servers { get; set; }
    }
}
