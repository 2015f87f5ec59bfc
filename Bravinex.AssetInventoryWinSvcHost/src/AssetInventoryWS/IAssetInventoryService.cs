using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using Bravinex.AssetInventoryDataAccess.DTO_Objects;

namespace Bravinex.AssetInventoryWS
{
    /// <summary>
    /// The asset inventory's REST operations, in JSON: GET operations take their values from the
    /// query string (e.g. TryGetResourceDTOByInventoryNo?inventoryNo=PS-001), and AddInventorySheets
    /// takes the sheets as the body of a POST.
    /// </summary>
    [ServiceContract]
    public interface IAssetInventoryService
    {
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ResourceDTO TryGetResourceDTOByInventoryNo(string inventoryNo);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        List<ResourceDTO> TryGetInventoryResourceDTOList();

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        List<ResourceTypeDTO> TryGetInventoryResourceTypeDTOList();

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        List<LocalizationUnitDTO> TryGetLocalizationUnitDTOList();

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        List<WorkerDTO> TryGetWorkerDTOList();

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        List<PhysicalInventoryTeamDefinitionDTO> TryGetTeamDefinitionDTOList();

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        List<PhysicalInventoryTypeDTO> TryGetPhysicalInventoryTypeDTOList();

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool AddInventorySheets(List<PhysicalInventorySheetHeaderDTO> sheets);
    }
}
