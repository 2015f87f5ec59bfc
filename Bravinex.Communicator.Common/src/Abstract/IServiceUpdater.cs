/*
 * Update contract reachable by HTTP GET: one operation fetches the update configuration and a
 * separate one streams the installer bytes.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using Bravinex.Communicator.Common.DTO.Updater;

namespace Bravinex.Communicator.Common.Abstract
{

    [ServiceContract]
    public interface IServiceUpdater
    {
        [OperationContract]
        [WebGet]
        UpdaterConfig GetConfig();

        [OperationContract]
        [WebGet]
        Stream DownloadInstaller();
    }
}
