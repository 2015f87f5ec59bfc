/*
 * Base settings shared by every user acquirer: an id, an active flag, the source instance name and
 * whether to show the source as a root unit. The domain, local and ITM parameter classes extend
 * it, and the serializer attributes below let them travel where this base type is declared.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// XmlInclude serves XmlSerializer and KnownType serves DataContractSerializer, so each
    /// subclass needs both attributes, or a subclass sent as AcquirerParameters fails to serialize.
    /// </summary>
    [DataContract]
    [XmlInclude(typeof(LocalUserAcquirerParameters))]
    [KnownType(typeof(LocalUserAcquirerParameters))]
    [XmlInclude(typeof(DomainUserAcquirerParameters))]
    [KnownType(typeof(DomainUserAcquirerParameters))]
    [XmlInclude(typeof(ITMUserAcquirerParameters))]
    [KnownType(typeof(ITMUserAcquirerParameters))]
    public class AcquirerParameters
    {

        Guid id;

        /// <summary> 
        /// Id akwizytora
        /// </summary> 
        [DataMember]
        [Display(Name = "Id")]
        public Guid Id
        {
            get
            {
                return id;
            }
            set { id = value; }
        }

        /// <summary> 
        /// Czy uruchamiać akwizytor
        /// </summary> 
        [DataMember]
        [Display(Name = "Czy aktywny?")]
        public Boolean IsActive { get; set; }

        /// <summary> 
        /// Nazwa instancji z ktorej pobieramy
        /// </summary> 
        [DataMember]
        [Display(Name = "Nazwa instancji")]
        public String InstanceName { get; set; }

        /// <summary> 
        /// Czy pokazywać jako jednostkę nadrzędną
        /// </summary> 
        [DataMember]
        [Display(Name = "Pokazuj jako jednostka nadrzędna")]
        public Boolean ShowAsRootOrganizationalUnit { get; set; }


        /// <summary> 
        /// Tworzy nowy parametr
        /// </summary> 
        public AcquirerParameters()
        {
            // Each new instance gets a fresh Id. XmlSerializer calls this constructor and then
            // overwrites Id with the stored value, while DataContractSerializer skips constructors
            // and takes Id only from the data.
            this.Id = Guid.NewGuid();
        }
    }
}
