using System;
using System.IO;
using System.ServiceModel;
using System.ServiceProcess;
using System.ComponentModel;
using System.Diagnostics;

using Bravinex.AssetInventoryWS;
using Bravinex.AssetInventoryWS.Configuration;

namespace Bravinex.AssetInventoryWinSvcHost
{
    /// <summary>
    /// This class represents Asset Inventory Windows Service
    /// </summary>
    class AssetInventoryWinService : ServiceBase
    {
        /// <summary>
        /// Reference to the service host.
        /// </summary>
        private ServiceHost host;
        
        private IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetInventoryWinService"/> class.
        /// </summary>
        public AssetInventoryWinService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
        /// </summary>
        /// <param name="args">Data passed by the start command.</param>
        protected override void OnStart(string[] args)
        {
            // Services start in the system directory, so switch to the executable's folder to make
            // relative paths resolve beside the service binary.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));
            ServerSettings Server = new ServerSettingsBuilder().ReadFile();

            var serverInfo = string.Format("{0}:{1}", 
                                           Server.Service.ServerAddress,
                                           Server.Service.ServerPort);
            var servicePath = "AssetInventoryService.svc";
            
            var serviceUrl = string.Format("http://{0}/{1}", serverInfo, servicePath);
            host = new ServiceHost(typeof(AssetInventoryService), new Uri(serviceUrl));

            var binding = new WebHttpBinding();
            // The largest size the binding accepts.
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.Namespace = serviceUrl;

            // An empty address makes the endpoint listen at the base URL itself.
            var endpoint = host.AddServiceEndpoint(typeof(IAssetInventoryService), binding, "");
            endpoint.EndpointBehaviors.Add(new System.ServiceModel.Description.WebHttpBehavior());

            var metadataBehavior = new System.ServiceModel.Description.ServiceMetadataBehavior
            {
                HttpGetEnabled = true,
                HttpGetUrl = new Uri(endpoint.ListenUri.AbsoluteUri)
            };

            host.Description.Behaviors.Add(metadataBehavior);
            // Relative to the base address, so metadata exchange is served at the service URL plus
            // "/mex".
            host.AddServiceEndpoint("IMetadataExchange", System.ServiceModel.Description.MetadataExchangeBindings.CreateMexHttpBinding(), "mex");
            // An exception here propagates out of OnStart, so the service fails to start.
            host.Open();
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
        /// </summary>
        protected override void OnStop()
        {
            // Clearing the field makes a repeated stop do nothing.
            if (host != null) {host.Close(); host = null;}
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "AssetInventoryWinService";
        }        
    }
}
