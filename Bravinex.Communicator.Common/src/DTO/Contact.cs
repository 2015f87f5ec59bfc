/*
 * Serializable copy of one contact entry, built from an EFContact entity or filled field by field
 * through the empty constructor.
 */
using Bravinex.Communicator.Common.DBEntities;
using System;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    [DataContract ]
    public class Contact
    {
        public Contact()
        {

        }

        /// <summary>
        /// MyContact_UserId is copied into MyContactId as a string user id; a null contact throws
        /// NullReferenceException.
        /// </summary>
        public Contact(EFContact contact)
        {
            this.ContactId = contact.ContactId;
            this.CustomGroup = contact.CustomGroup;
            this.MyContactId = contact.MyContact_UserId;
        }

        [DataMember]
        public int ContactId { get; set; }

        [DataMember]
        public String MyContactId { get; set; }

        [DataMember]
        public String CustomGroup { get; set; }
    }
}
