using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.SharedModel.Security.Credentials;
using Bravinex.Communicator.Common.Tools;
using MailServer;
using Npgsql;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

// The collections run one after another: the servers they start load the machine, which the
// conference tests' timings do not bear.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bravinex.Tests.Server
{
    /// <summary>
    /// The server (008) started as the README starts it, from a copy of its build output whose
    /// settings name the loopback ports and databases of tests/App.config; ITManager's stand-in
    /// database and the mail server stand-in beside it.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public ServerFixture() : this("Server")
        {
        }

        /// <summary>
        /// A server whose ports and databases are the settings of tests/App.config that begin with
        /// the given name.
        /// </summary>
        protected ServerFixture(string name)
        {
            var testOutput = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            Root = testOutput.Parent.Parent.Parent.Parent.FullName;
            Configuration = testOutput.Parent.Name;
            var serverOutput = Path.Combine(Root, "Bravinex.Communicator.Server", "bin", Configuration, "net48");
            Folder = Path.Combine(Path.GetTempPath(), "bravinex-server-" + Guid.NewGuid().ToString("N"));
            Copy(serverOutput, Folder);

            ServerPostgre = ConnectionString(name + "Postgre");
            ServerSqlCe = ConnectionString(name + "SqlCe");
            ITManager = ConnectionString(name + "ITManager");
            foreach (var database in new[] { ServerPostgre, ServerSqlCe, ITManager })
            {
                Recreate(database);
            }
            Execute(ITManager, File.ReadAllText(Path.Combine(Root, "stubs", "ITManagerDatabase", "itmanager.sql")));

            var settingsFile = new XMLSerializer<Settings>(Path.Combine(Folder, "Data", "settings.xml"));
            var settings = settingsFile.Load();
            settings.ServerSettings.ServerHost = "127.0.0.1";
            settings.ServerSettings.MainPort = Port(name + "MainPort");
            settings.ServerSettings.DownloadPort = Port(name + "DownloadPort");
            settings.ServerSettings.UpdaterPort = Port(name + "UpdaterPort");
            settings.ServerSettings.ConferencingPort = Port(name + "ConferencingPort");
            settingsFile.Save(settings);
            ServerSettings = settings.ServerSettings;

            var configFile = Path.Combine(Folder, "Bravinex.Communicator.Server.exe.config");
            var config = XDocument.Load(configFile);
            var connections = config.Root.Element("connectionStrings").Elements("add").ToList();
            connections.Single(c => (string)c.Attribute("name") == "DataContextPostgre").SetAttributeValue("connectionString", ServerPostgre);
            connections.Single(c => (string)c.Attribute("name") == "DataContext").SetAttributeValue("connectionString", ServerSqlCe);
            config.Save(configFile);
            File.WriteAllText(Path.Combine(Folder, "Data", "directory.xml"), Directory);

            SmtpPort = Port(name + "SmtpPort");
            Mail = new SmtpStandIn(SmtpPort);
            Start();
        }

        /// <summary>
        /// The directory stand-in's users: two in group Sales, one disabled, and the account this
        /// machine runs the tests as, who signs in by Windows login.
        /// </summary>
        public static string Directory => $@"<directory domain='firma.local'>
  <group name='Sales' />
  <user sam='jkowalski' displayName='Jan Kowalski' email='jkowalski@firma.local' password='Haslo1'><memberOf>Sales</memberOf></user>
  <user sam='anowak' displayName='Anna Nowak' password='Haslo2'><memberOf>Sales</memberOf></user>
  <user sam='pwolny' displayName='Piotr Wolny' enabled='false' />
  <user sam='{Environment.UserName}' displayName='Windows User' />
</directory>";

        public string Root { get; }
        /// <summary>The build configuration the tests were built in (Debug, Release).</summary>
        public string Configuration { get; }
        public string Folder { get; }
        public string ServerPostgre { get; }
        public string ServerSqlCe { get; }
        public string ITManager { get; }
        public ServerSettings ServerSettings { get; }
        public SmtpStandIn Mail { get; }
        public int SmtpPort { get; }
        private string LockFile => Path.Combine(Folder, "server.lock");

        /// <summary>
        /// The tests' settings (tests/App.config), read from the file: under the test host, Mono's
        /// ConfigurationManager stops answering part way through a run.
        /// </summary>
        private static readonly XElement Settings = XElement.Load(typeof(ServerFixture).Assembly.Location + ".config");

        public static int Port(string key) => int.Parse(Setting("appSettings", "key", key, "value"));

        public static string ConnectionString(string name) => Setting("connectionStrings", "name", name, "connectionString");

        private static string Setting(string section, string keyAttribute, string key, string valueAttribute) =>
            (string)Settings.Element(section).Elements("add").Single(e => (string)e.Attribute(keyAttribute) == key).Attribute(valueAttribute);

        /// <summary>
        /// A client of the messenger as 006's ServiceClient opens one; Login is left to the caller.
        /// </summary>
        public (TcpClient<IServiceMessenger> Client, IServiceMessenger Service) Open(string userName, string password, CallbackRecorder callback = null, bool windowsLogin = false)
        {
            var address = ServerSettings.FullServiceAddress + (windowsLogin ? "/CallbackServiceWin" : "/CallbackService");
            var client = new TcpClient<IServiceMessenger>(new ConnectionParameters(address, callback ?? new CallbackRecorder(), null), new UserNamePasswdCredentials(userName, password));
            return (client, client.Open(windowsLogin));
        }

        /// <summary>A logged in session of the given user.</summary>
        public IServiceMessenger Login(string userName, string password, CallbackRecorder callback = null)
        {
            var service = Open(userName, password, callback).Service;
            service.Login("1.0");
            return service;
        }

        public IServiceMessenger Admin() => Login("admin", "admin");

        public static void Execute(string connectionString, string sql, params object[] values)
        {
            using (var connection = new NpgsqlConnection(connectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }
                command.ExecuteNonQuery();
            }
        }

        public static object Scalar(string connectionString, string sql, params object[] values)
        {
            using (var connection = new NpgsqlConnection(connectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }
                return command.ExecuteScalar();
            }
        }

        public static void WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < timeout, "Timed out");
                Thread.Sleep(100);
            }
        }

        /// <summary>The server stopped and started again: a new process on the same data.</summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        public virtual void Dispose()
        {
            Stop();
            Mail.Dispose();
        }

        private void Start()
        {
            Run("mono-service", "-l:" + LockFile + " Bravinex.Communicator.Server.exe");
            WaitUntil(() => CanConnect(ServerSettings.MainPort) && CanConnect(ServerSettings.ConferencingPort), TimeSpan.FromSeconds(60));
        }

        private void Stop()
        {
            if (File.Exists(LockFile))
            {
                var pid = File.ReadAllText(LockFile).Trim();
                Run("kill", "-TERM " + pid).WaitForExit();
                WaitUntil(() => !System.IO.Directory.Exists("/proc/" + pid), TimeSpan.FromSeconds(30));
                // A lock file left behind would stop the next start.
                File.Delete(LockFile);
            }
        }

        private Process Run(string program, string arguments)
        {
            return Process.Start(new ProcessStartInfo(program, arguments) { WorkingDirectory = Folder, UseShellExecute = false });
        }

        protected static bool CanConnect(int port)
        {
            try
            {
                using (new System.Net.Sockets.TcpClient("127.0.0.1", port))
                {
                    return true;
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }

        private static void Recreate(string connectionString)
        {
            var builder = new NpgsqlConnectionStringBuilder(connectionString);
            var database = builder.Database;
            builder.Database = "postgres";
            Execute(builder.ConnectionString, $"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)");
            Execute(builder.ConnectionString, $"CREATE DATABASE \"{database}\"");
        }

        protected static void Copy(string from, string to)
        {
            System.IO.Directory.CreateDirectory(to);
            foreach (var file in System.IO.Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (var folder in System.IO.Directory.GetDirectories(from))
            {
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// A server of its own for the data migration, which replaces the whole database.
    /// </summary>
    public class MigrationServerFixture : ServerFixture
    {
        public MigrationServerFixture() : base("MigrationServer")
        {
        }
    }

    [CollectionDefinition("Migration server")]
    public class MigrationServerCollection : ICollectionFixture<MigrationServerFixture>
    {
    }
}
