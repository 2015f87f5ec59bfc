using Bravinex.AssetInventoryDataAccess.Database;
using Bravinex.Tests.Server;
using Npgsql;
using System;
using System.Data.Entity.Core.EntityClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Xml.Linq;
using Xunit;

namespace Bravinex.Tests.AssetInventory
{
    /// <summary>
    /// The asset inventory service (002) started as the README starts it, from a copy of its build
    /// output whose settings file names the loopback port and the database of tests/App.config; the
    /// database is made from ITManager's stand-in script and holds two workers, three workstations
    /// (one deleted), three rooms of a company and a team.
    /// </summary>
    public class AssetInventoryFixture : IDisposable
    {
        private const string Data = @"
INSERT INTO ast.""ResourceType"" (""ResourceTypeName"", ""ExcludedFromInventory"", ""Deleted"") VALUES
    ('Pracownik', true, false), ('Stacja robocza', false, false), ('Licencja', false, true);
INSERT INTO dbo.""GRUPY"" (""GRUPA_NAZWA"", ""PARENT_ID"", ""TYP"", ""ROOT"") VALUES
    ('Firma', NULL, NULL, 'T'), ('Pokój 101', 1, 2, NULL), ('Pokój 102', 1, 2, NULL), ('Dział IT', 1, 1, NULL);
INSERT INTO ast.""Resource"" (""ResourceType_id"", ""OU_id"", ""LocUnit_id"", ""Name"", ""UserLogin"", ""UserPassword"", ""InventoryNo"", ""PurchaseGrossValue"", ""Deleted"") VALUES
    (1, 4, NULL, 'Jan Kowalski', 'jkowalski', 'Haslo1', NULL, NULL, false),
    (1, 4, NULL, 'Anna Nowak', 'anowak', 'Haslo2', NULL, NULL, false),
    (2, 4, 2, 'Komputer Jana', NULL, NULL, 'PS-001', 3500.5, false),
    (2, 4, 3, 'Komputer Anny', NULL, NULL, 'PS-002', NULL, false),
    (2, 4, 3, 'Stary komputer', NULL, NULL, 'PS-003', NULL, true);
INSERT INTO ast.""ResourceRelation"" (""RelationType_id"", ""Resource1_id"", ""Resource2_id"") VALUES (1, 3, 1);
INSERT INTO ast.""PhysicalInventoryType"" (""Name"") VALUES ('Roczna');
INSERT INTO ast.""PhysicalInventoryTeamDefinition"" (""Name"") VALUES ('Zespół A');
INSERT INTO ast.""PhysicalInventoryTeamMember"" VALUES (1, 1);
INSERT INTO dbo.""KONFIGURACJA"" VALUES ('itm-admin');";

        public AssetInventoryFixture()
        {
            var testOutput = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            var root = testOutput.Parent.Parent.Parent.Parent.FullName;
            Folder = Path.Combine(Path.GetTempPath(), "bravinex-assetinventory-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            foreach (var file in Directory.GetFiles(Path.Combine(root, "Bravinex.AssetInventoryWinSvcHost", "bin", testOutput.Parent.Name, "net48")))
            {
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            }

            Database = ServerFixture.ConnectionString("AssetInventory");
            var builder = new NpgsqlConnectionStringBuilder(Database);
            var database = builder.Database;
            builder.Database = "postgres";
            ServerFixture.Execute(builder.ConnectionString, $"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)");
            ServerFixture.Execute(builder.ConnectionString, $"CREATE DATABASE \"{database}\"");
            ServerFixture.Execute(Database, File.ReadAllText(Path.Combine(root, "stubs", "ITManagerDatabase", "itmanager.sql")) + Data);

            var settingsFile = Path.Combine(Folder, "ServerSettings.xml");
            var settings = XDocument.Load(settingsFile);
            settings.Root.Element("Service").SetElementValue("ServerAddress", "127.0.0.1");
            settings.Root.Element("Service").SetElementValue("ServerPort", Port);
            var connection = new EntityConnectionStringBuilder(settings.Root.Element("ConnectionString").Value) { ProviderConnectionString = Database };
            settings.Root.SetElementValue("ConnectionString", connection.ConnectionString);
            settings.Save(settingsFile);
            Repository = new AssetInventoryRepository(connection.ConnectionString);

            Process.Start(new ProcessStartInfo("mono-service", "-l:" + LockFile + " Bravinex.AssetInventoryWinSvcHost.exe") { WorkingDirectory = Folder, UseShellExecute = false });
            ServerFixture.WaitUntil(Listening, TimeSpan.FromSeconds(60));
        }

        public string Folder { get; }
        public string Database { get; }
        public AssetInventoryRepository Repository { get; }
        public static int Port => ServerFixture.Port("AssetInventoryPort");
        private string LockFile => Path.Combine(Folder, "service.lock");

        /// <summary>
        /// Calls an operation of the service over HTTP: a GET (the operation may end in a query
        /// string), or a POST of the body in JSON; its JSON answer as T.
        /// </summary>
        public T Call<T>(string operation, object body = null)
        {
            var address = $"http://127.0.0.1:{Port}/AssetInventoryService.svc/{operation}";
            using (var client = new WebClient())
            {
                byte[] answer;
                if (body == null)
                {
                    answer = client.DownloadData(address);
                }
                else
                {
                    var json = new MemoryStream();
                    new DataContractJsonSerializer(body.GetType()).WriteObject(json, body);
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    answer = client.UploadData(address, json.ToArray());
                }
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(new MemoryStream(answer));
            }
        }

        private static bool Listening()
        {
            try
            {
                using (new TcpClient("127.0.0.1", Port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (File.Exists(LockFile))
            {
                var pid = File.ReadAllText(LockFile).Trim();
                Process.Start("kill", "-TERM " + pid).WaitForExit();
                ServerFixture.WaitUntil(() => !Directory.Exists("/proc/" + pid), TimeSpan.FromSeconds(30));
            }
        }
    }

    [CollectionDefinition("Asset inventory")]
    public class AssetInventoryCollection : ICollectionFixture<AssetInventoryFixture>
    {
    }
}
