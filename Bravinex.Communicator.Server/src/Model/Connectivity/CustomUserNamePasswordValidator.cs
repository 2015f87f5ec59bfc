using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Server.Model.Setting;
using Bravinex.Communicator.Server.Service;
using Bravinex.Communicator.Server.Service.ITManager;
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.ServiceModel;

namespace Bravinex.Communicator.Server.Model.Connectivity
{
    /// <summary>
    /// Decides whose call it is from the user name and password it carries: a local user by the
    /// messenger's own password, a domain user by the domain, an ITManager user by ITManager, and
    /// anyone by a token of the remote authentication service. Refusals are faults with the codes
    /// the clients tell apart.
    /// </summary>
    public class CustomUserNamePasswordValidator
    {
        private const string AlternativeServersRequest = "[GimmeAlternativeAuthenticatorsAddress]";
        private static UserManager userManager;
        private static SettingsManager settingsManager;

        public CustomUserNamePasswordValidator(UserManager users, SettingsManager settings)
        {
            userManager = users;
            settingsManager = settings;
        }

        /// <summary>
        /// Older clients are asked to update when they log in.
        /// </summary>
        public static Version MinSupportedClientVersion { get; } = new Version(1, 0);

        /// <summary>
        /// The user the credentials belong to; throws a fault when they are refused.
        /// </summary>
        public EFUser Authenticate(string userName, string password)
        {
            if (userName == AlternativeServersRequest && string.IsNullOrEmpty(password))
            {
                throw new FaultException(settingsManager.Settings.ServerSettings.AuthenticationServersAddresses ?? "", new FaultCode("AlternativeServers"));
            }

            EFUser user;
            if (TokenValidator.IsToken(password))
            {
                user = userManager.GetUserById(new TokenValidator().TryGetUser(password));
            }
            else
            {
                user = userManager.GetUserByName(userName);
                if (user == null || !PasswordMatches(user, password))
                {
                    throw new FaultException("Nieprawidłowa nazwa użytkownika lub hasło.", new FaultCode("Autoryzacja"));
                }
            }
            return Active(user);
        }

        /// <summary>
        /// The user of a Windows account ("DOMAIN\name" or "name"), signed in by Windows.
        /// </summary>
        public EFUser AuthenticateWindowsUser(string accountName)
        {
            return Active(userManager.GetUserByName(accountName?.Split('\\').Last()));
        }

        /// <summary>
        /// Only users of a Windows domain log in with their Windows account.
        /// </summary>
        public static void ValidateWindowsUser(string userName)
        {
            if (!(userManager.GetUserByName(userName) is EFDomainUser))
            {
                throw new FaultException("Konto nie jest kontem domenowym.", new FaultCode("AccountNotActive"));
            }
        }

        private static EFUser Active(EFUser user)
        {
            if (user == null || !user.IsActive || user.IsDeleted)
            {
                throw new FaultException("Konto jest nieaktywne.", new FaultCode("AccountNotActive"));
            }
            return user;
        }

        private static bool PasswordMatches(EFUser user, string password)
        {
            var sources = settingsManager.Settings.DataSourcesSettings.AcquirersParameters;
            switch (user)
            {
                case EFLocalUser local:
                    return !string.IsNullOrEmpty(password) && local.Password == password;
                case EFDomainUser domain:
                    var domainSource = sources.OfType<DomainUserAcquirerParameters>().FirstOrDefault(p => p.Id.ToString() == user.SourceId);
                    using (var context = new PrincipalContext(ContextType.Domain, domainSource?.DomainName))
                    {
                        return context.ValidateCredentials(user.Name, password);
                    }
                case EFITMUser itm:
                    var itmSource = sources.OfType<ITMUserAcquirerParameters>().FirstOrDefault(p => p.Id.ToString() == user.SourceId);
                    using (var downloader = new ITMDataDownloader(itmSource?.ToConnectionString()))
                    {
                        return downloader.HasUserWithPassword(user.Name, password);
                    }
                default:
                    return false;
            }
        }
    }
}
