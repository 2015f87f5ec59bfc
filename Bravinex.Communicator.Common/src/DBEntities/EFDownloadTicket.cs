/*
 * Message subtype that packs a download ticket id and a file name into Text as "id;fileName" and
 * reads them back.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System;
    using System.Linq;

    public class EFDownloadTicket : EFMessage
    {
        public EFDownloadTicket()
        {
        }

        public EFDownloadTicket(string fileName, Guid downloadTicketId)
        {
            Text = string.Format("{0};{1}", downloadTicketId, fileName);
        }

        /// <summary>
        /// Returns Guid.Empty when the part before the first ';' isn't a GUID.
        /// </summary>
        public Guid GetDownloadTicketId()
        {
            Guid downloadTicketId;
            if (!Guid.TryParse(Text.Split(';').FirstOrDefault(), out downloadTicketId))
            {
                return Guid.Empty;
            }
            return downloadTicketId;
        }

        /// <summary>
        /// Returns only the text after the last ';'.
        /// </summary>
        public string GetFileName()
        {
            return Text.Split(';').LastOrDefault();
        }
    }
}
