using Bravinex.Communicator.Common.DBEntities;
using System;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// A file offered in a conversation: the id under which the file transfer service keeps it
    /// and its name, both read from the ticket entity's Text.
    /// </summary>
    [DataContract]
    public class DownloadTicket : Message
    {
        public DownloadTicket()
        {
        }

        public DownloadTicket(EFDownloadTicket ticket) : base(ticket)
        {
            DownloadTicketId = ticket.GetDownloadTicketId();
            FileName = ticket.GetFileName();
        }

        [DataMember]
        public Guid DownloadTicketId { get; set; }

        [DataMember]
        public string FileName { get; set; }
    }
}
