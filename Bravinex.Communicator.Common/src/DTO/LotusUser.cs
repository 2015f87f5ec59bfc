/*
 * Lotus user transfer object that adds no data and fills every field through the User constructor
 * from an EFUser.
 */
using Bravinex.Communicator.Common.DBEntities;
using System;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    [DataContract ]
    public class LotusUser : User
    {
        public LotusUser(EFUser user, Boolean includeImage = false, Boolean includeOu =false): base(user, includeImage, includeOu)
        {
            
        }

    }
}
