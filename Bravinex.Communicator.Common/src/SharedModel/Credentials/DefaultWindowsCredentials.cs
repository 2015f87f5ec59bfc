/*
 * Defines two SecurityCredentials subtypes that set a display name, and for SSO also store a
 * username and a domain.
 */
namespace Bravinex.Communicator.Common.SharedModel.Credentials
{
    using System.ServiceModel.Security;

    using Security.Credentials;

    public class DefaultWindowsCredentials : SecurityCredentials
    {
        /// <summary>
        /// Protected, so only derived classes can construct it.
        /// </summary>
        protected DefaultWindowsCredentials() : base()
        {
            SecurityCredentialsName = "Windows credentials";
        }
    }

    public class DomainSSOSecurityCredentials : SecurityCredentials
    {
        /// <summary>
        /// Stores both values as given, without checks.
        /// </summary>
        public DomainSSOSecurityCredentials(string username, string domainName)
        {
            this.Username = username;
            this.DomainName = domainName;
            this.SecurityCredentialsName = "Poświadczenia SSO";
        }

        public string Username { get; set; }

        public string DomainName { get; set; }
    }
}
