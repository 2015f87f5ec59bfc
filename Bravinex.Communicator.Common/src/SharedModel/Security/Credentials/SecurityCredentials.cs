/*
 * Declares the abstract credential base, whose only member is a display name that subclasses set,
 * and a username-and-password subtype.
 */
namespace Bravinex.Communicator.Common.SharedModel.Security.Credentials
{
    using System.ServiceModel.Security;

    public abstract class SecurityCredentials
    {
        public string SecurityCredentialsName { get; protected set; }
    }

    public class UserNamePasswdCredentials : SecurityCredentials
    {
        /// <summary>
        /// Keeps both values as passed, with no validation; null or empty strings are stored
        /// unchanged.
        /// </summary>
        public UserNamePasswdCredentials(string userName, string password)
        {
            this.UserName = userName;
            this.Password = password;
            SecurityCredentialsName = "Nazwa użytkownika i hasło";
        }

        public string UserName { get; set; }

        public string Password { get; set; }


    }
}
