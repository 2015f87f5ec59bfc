/*
 * Acquirer parameters for local users, which add no fields and differ from the base only by
 * starting active.
 */
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    [DataContract]
    [KnownType(typeof(AcquirerParameters))]
    public class LocalUserAcquirerParameters : AcquirerParameters
    {
        /// <summary> 
        /// Tworzy aktywny akwizytor 
        /// </summary> 
        public LocalUserAcquirerParameters()
        {
            // The base leaves IsActive false, so only this type is enabled by default.
            this.IsActive = true;
        }

    }
}
