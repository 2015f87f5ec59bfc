using System.Collections.Generic;
using Bravinex.AssetInventoryDataAccess.Database;
using Bravinex.AssetInventoryDataAccess.DTO_Objects;
using Bravinex.AssetInventoryWS.Configuration;

namespace Bravinex.AssetInventoryWS
{
    /// <summary>
    /// The asset inventory service over the repository of 001. The host creates one per call, so
    /// each reads the database connection from the settings file.
    /// </summary>
    public class AssetInventoryService : IAssetInventoryService
    {
        private readonly AssetInventoryRepository repository;

        public AssetInventoryService()
        {
            repository = new AssetInventoryRepository(new ServerSettingsBuilder().ReadFile().ConnectionString);
        }

        public ResourceDTO TryGetResourceDTOByInventoryNo(string inventoryNo)
        {
            return repository.TryGetResourceDTOByInventoryNo(inventoryNo);
        }

        public List<ResourceDTO> TryGetInventoryResourceDTOList()
        {
            return repository.TryGetInventoryResourceDTOList();
        }

        public List<ResourceTypeDTO> TryGetInventoryResourceTypeDTOList()
        {
            return repository.TryGetInventoryResourceTypeDTOList();
        }

        public List<LocalizationUnitDTO> TryGetLocalizationUnitDTOList()
        {
            return repository.TryGetLocalizationUnitDTOList();
        }

        public List<WorkerDTO> TryGetWorkerDTOList()
        {
            return repository.TryGetWorkerDTOList();
        }

        public List<PhysicalInventoryTeamDefinitionDTO> TryGetTeamDefinitionDTOList()
        {
            return repository.TryGetTeamDefinitionDTOList();
        }

        public List<PhysicalInventoryTypeDTO> TryGetPhysicalInventoryTypeDTOList()
        {
            return repository.TryGetPhysicalInventoryTypeDTOList();
        }

        public bool AddInventorySheets(List<PhysicalInventorySheetHeaderDTO> sheets)
        {
            return repository.AddInventorySheets(sheets);
        }
    }
}
