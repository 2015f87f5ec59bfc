using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary> 
    /// Parametry akwizycji użytkowników z domeny 
    /// </summary> 
    [DataContract]
    [KnownType(typeof(AcquirerParameters))]
    public class DomainUserAcquirerParameters : AcquirerParameters
    {
         /// <summary> 
        /// Ścieżka do kontenera użytkowników w LDAP
        /// </summary>
        [DataMember]
        [Display(Name = "Ścieżka LDAP")]
        public String UserCountainerPath { get; set; }

        /// <summary> 
        /// Użytkownik z prawami do odczytu z domeny
        /// </summary> 
        [DataMember]
        [Display(Name = "Użytkownik z prawami odczytu z domeny")]
        public String UserName { get; set; }

        /// <summary> 
        /// Hasło do domeny
        /// </summary>
        [DataMember]
        [Display(Name = "Hasło użytkownika")]
        public String Password { get; set; }

        /// <summary>
        /// Nazwa domeny
        /// </summary> 
        [DataMember]
        [Display(Name = "Nazwa domeny np. bravinex")]
        public String DomainName { get; set; }

        /// <summary>
        /// DomainName is not set here and stays null; Id comes from the base constructor.
        /// </summary>
        public DomainUserAcquirerParameters(String domainUserPath, String domainUserName, String domainPassword) 
        {
            this.UserCountainerPath = domainUserPath;
            this.UserName = domainUserName;
            this.Password = domainPassword;
        }

         /// <summary>
         /// Parameterless constructor needed by XmlSerializer; it leaves all four strings null.
         /// </summary>
         public DomainUserAcquirerParameters()
        {

        }
    }
}
