using System;
using System.IO;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// Where the server keeps its data: the folder Data beside the server's binaries, with the
    /// logs, the client packages and the mail templates under it. Each folder is created when it
    /// is first asked for.
    /// </summary>
    public static class ServerData
    {
        public static string GetPath()
        {
            return Folder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
        }

        public static string LogPath()
        {
            return Folder(Path.Combine(GetPath(), "Logs"));
        }

        public static string GetClientPackagesDir()
        {
            return Folder(Path.Combine(GetPath(), "ClientPackages"));
        }

        /// <summary>
        /// The mail sent to a new user with the account's login and password.
        /// </summary>
        public static string ServerDefaultMailTeamplatesPath()
        {
            return Path.Combine(Folder(Path.Combine(GetPath(), "MailTemplates")), "NewUser.html");
        }

        /// <summary>
        /// The mail sent to a user whose account was changed.
        /// </summary>
        public static string ServerEditMailTeamplatesPath()
        {
            return Path.Combine(Folder(Path.Combine(GetPath(), "MailTemplates")), "EditUser.html");
        }

        private static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
