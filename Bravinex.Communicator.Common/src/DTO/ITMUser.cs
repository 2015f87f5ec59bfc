/*
 * User transfer object for ITM users, which adds a helpdesk rights flag to the fields that the
 * User base constructor copies.
 */
using Bravinex.Communicator.Common.DBEntities;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    [DataContract]
    [KnownType(typeof(User))]
    public class ITMUser : User
    {
        public ITMUser()
        {

        }

        [DataMember]
        public Boolean HasHelpeskRights { get; set; }

        public ITMUser(EFUser user, Boolean includeImage = false, Boolean includeOu =false): base(user, includeImage, includeOu)
        {
            // The "as" cast gives null when the entity is a plain EFUser, and HasHelpeskRights
            // then keeps its default of false.
            EFITMUser itmUser = user as EFITMUser;
            if(itmUser != null)
            {
                this.HasHelpeskRights = itmUser.HasHelpeskRights;
            }
        }
    }
}
