using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Bravinex.Communicator.Common.DTO
{
    [DataContract]
    [KnownType(typeof(AcquirerParameters))]
    public class ITMUserAcquirerParameters : AcquirerParameters
    {
        public ITMUserAcquirerParameters()
        {

        }

        /// <summary>
        /// The base constructor runs first, so Id already holds a new Guid, and IsActive and
        /// GeneratePasswordIfEmpty start as false.
        /// </summary>
        public ITMUserAcquirerParameters(String server, String database, String login, String password)
         {
            

            this.Server = server;
            this.Database = database;
            this.Login = login;
            this.Password = password;

        }


        /// <summary> 
        /// Adres serwera z bazą
        /// </summary> 
        [DataMember]
        [Display(Name = "Adres instancji bazy danych z ITM")]
        public String Server { get; set; }

        /// <summary> 
        /// Nazwa bazy
        /// </summary> 
        [DataMember]
        [Display(Name = "Nazwa bazy danych")]
        public String Database { get; set; }

        /// <summary> 
        /// Login do bazy danych z prawami do odczytu
        /// </summary> 
        [DataMember]
        [Display(Name = "Użytkownik z prawami odczytu z bazy danych")]
        public String Login { get; set; }

        /// <summary> 
        /// Hasło użytkownika do bazy danych
        /// </summary> 
        [DataMember]
        [Display(Name = "Hasło użytkownika")]
        public String Password { get; set; }


        /// <summary> 
        /// Czy tworzyć hasła użytkowników bez haseł i wysyłać powiadomienie z danymi logowania na email
        /// </summary> 
        [DataMember]
        [Display(Name = "Wygeneruj hasła dla użytkowników bez haseł i powiadom emailem")]
        public Boolean GeneratePasswordIfEmpty { get; set; }

        /// <summary>
        /// Joins the four fields without a trailing semicolon, e.g. Server "srv1", Database "itm",
        /// Login "reader", Password "x" gives "Server=srv1;Database=itm;User Id=reader;Password=x".
        /// </summary>
        public string ToConnectionString()
        {
            return "Server=" + this.Server + ";" +
                    "Database=" + this.Database + ";" +
                    "User Id=" + this.Login + ";" +
                    "Password=" + this.Password + "";
        }
    }
}
