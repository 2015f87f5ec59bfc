/*
 * Works out who the current web user is and what they may do, and signs users in against the
 * communicator service. CurrentUser reads the name and role from the request's principal.
 * UserAuthorization registers a service client under the user name, asks the service for that
 * user's group and maps the group to a UserRole. UserIsConnectedWithService then checks only that
 * this client is still registered. The role name strings are what the IsInRole checks compare
 * against, so they must match the roles placed on the principal.
 */
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.IO;
using Bravinex.Communicator.Management.Helpers;

namespace Bravinex.Communicator.Management.Models
{
    public class GlobalAuth
    {
        public static class CurrentUser
        {
            public static string Name
            {
                get
                {
                    // Any failure while reading the name, such as a null context or identity, is
                    // swallowed and yields an empty string.
                    String name = "";
                    try
                    {
                        name = HttpContext.Current.User.Identity.Name;
                    }
                    catch { }
                    return name;
                }
            }

            public static UserRole Role
            {
                get
                {
                    // Roles are tested from the most privileged down, so a user in both
                    // GlobalAdministrator and Operators gets GlobalAdministrator. With no context
                    // or no listed role, the result is NotAuthorized.
                    if (HttpContext.Current != null)
                    {
                        if (HttpContext.Current.User.IsInRole(UserRoleNames.GlobalAdministrator))
                        {
                            return UserRole.GlobalAdministrator;
                        }
                        if (HttpContext.Current.User.IsInRole(UserRoleNames.Administrators))
                        {
                            return UserRole.Administrators;
                        }
                        if (HttpContext.Current.User.IsInRole(UserRoleNames.Operators))
                        {
                            return UserRole.Operators;
                        }
                        if (HttpContext.Current.User.IsInRole(UserRoleNames.Technical))
                        {
                            return UserRole.Technical;
                        }
                    }

                    return UserRole.NotAuthorized;
                }
            }

            public static string RoleFriendlyName
            {
                get
                {
                    // Recomputes Role on each read and returns its Polish display label.
                    switch (Role)
                    {
                        case UserRole.GlobalAdministrator:
                            return "Administrator bezpieczeństwa";
                        case UserRole.Administrators:
                            return "Administrator";

                        case UserRole.Operators:
                            return "Operator";

                        case UserRole.Technical:
                            return "Użytkownik Techniczny";

                        default:
                            return "brak autoryzacji";
                    }
                }
            }
        }

        public enum UserRole
        {
            Administrators,
            Operators,
            NotAuthorized,
            Technical,
            GlobalAdministrator
        }

        public static class UserRoleNames
        {
            public const string GlobalAdministrator = "GlobalAdministrator";
            public const string Administrators = "Administrators";
            public const string Operators = "Operators";
            public const string Technical = "Technical";
        }

        public static UserRole UserAuthorization(string UserName, string UserPassword)
        {
            try
            {
                // Null or empty credentials end here, before any client is created.
                if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(UserPassword))
                {
                    return UserRole.NotAuthorized;
                }
                // The client is registered under the user name before the lookup, which finds it
                // by that same name.
                CommunicatorConnection.AddClient(UserName, UserPassword);
                MessengerClient client = CommunicatorConnection.ClientForUser(UserName);
                if (client != null)
                {
                    var user = client.messenger.GetMySelf();
                    // The service group decides the role. Technical is never returned here; only
                    // the GlobalAdmin, Admin and Operator groups keep the client registered.
                    if (user.Group == CommunicatorGroup.GlobalAdmin)
                    {
                        return UserRole.GlobalAdministrator;
                    }
                    else if (user.Group == CommunicatorGroup.Admin)
                    {
                        return UserRole.Administrators;
                    }
                    else if (user.Group == CommunicatorGroup.Operator)
                    {
                        return UserRole.Operators;
                    }
                }
                // Any other group, or a missing client, falls through to removal, so no client
                // stays registered for a user who gets NotAuthorized.
                CommunicatorConnection.RemoveClient(UserName);
            }
            catch (Exception e)
            {
                // The exception text is appended to test.txt in the DataDirectory folder. The
                // client is then removed and the exception is passed on to the caller.
                using (StreamWriter sw = File.AppendText(Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), @"test.txt")))
                {
                    sw.WriteLine(e.ToString());
                }
                CommunicatorConnection.RemoveClient(UserName);
                throw e;
            }
            return UserRole.NotAuthorized;
        }

        public static bool UserIsConnectedWithService(string userName)
        {
            try
            {
                // A failure in the lookup is reported as not connected.
                return CommunicatorConnection.HasClient(userName);
            }
            catch { }
            return false;
        }
    }
}
