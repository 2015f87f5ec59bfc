/*
 * Carries an acquirer validation outcome over a data contract: the users found, a ValidationResult
 * and an error message.
 */
namespace Bravinex.Communicator.Common.DTO
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Bravinex.Communicator.Common.DBEntities;

    /// <summary>
    /// Lists extra types the serializer must accept in this object graph, such as FoundUsers items
    /// whose runtime type differs from EFUser.
    /// </summary>
    [DataContract]
    [KnownType(typeof(EFUser))]
    [KnownType(typeof(EFDomainUser))]
    [KnownType(typeof(EFLocalUser))]
    [KnownType(typeof(EFITMUser))]
    [KnownType(typeof(EFImage))]
    public class AcquirerValidationResult
    {
        [DataMember]
        public virtual ICollection<EFUser> FoundUsers { get; set; }

        [DataMember]
        public ValidationResult Result { get; set; }

        [DataMember]
        public string ErrorMsg { get; set; }
    }
}
