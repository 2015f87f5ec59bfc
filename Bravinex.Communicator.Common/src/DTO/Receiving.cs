/*
 * Per-user message counters, built from an EFReceiving entity through the static Convert method.
 */
using Bravinex.Communicator.Common.DBEntities;
using System;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    [DataContract ]
    public class Receiving
    {
        [DataMember]
        public String UserId { get; set; }

        [DataMember]
        public Int32 ReadedMessages { get; set; }

        [DataMember]
        public Int32 ReceivedMessages { get; set; }

        /// <summary>
        /// Reader_UserId becomes UserId and both counts are copied as they are; a null reading
        /// throws NullReferenceException.
        /// </summary>
        public static Receiving Convert(EFReceiving reading)
        {
            return new Receiving()
            {
                ReadedMessages = reading.ReadedMessages,
                ReceivedMessages = reading.ReceivedMessages,
                UserId = reading.Reader_UserId
            };
        }

    }
}
