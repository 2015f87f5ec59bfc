using Bravinex.Communicator.Management.Models;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace Bravinex.Communicator.Management
{
    public class Program
    {
        /// <summary>
        /// Serves the console at the address "server.urls" of App_Data/hosting.json names, from
        /// the folder of its binaries (the views are compiled into them).
        /// </summary>
        public static void Main(string[] args)
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", ManagementData.GetDataPath());
            var hosting = JObject.Parse(File.ReadAllText(ManagementData.GetSettingsPath()));
            new WebHostBuilder()
                .UseKestrel()
                .UseContentRoot(AppDomain.CurrentDomain.BaseDirectory)
                .UseUrls(hosting["server.urls"].ToString())
                .UseStartup<Startup>()
                .Build()
                .Run();
        }
    }
}
