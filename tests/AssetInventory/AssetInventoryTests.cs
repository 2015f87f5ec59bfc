using Bravinex.AssetInventoryDataAccess.Database;
using Bravinex.AssetInventoryDataAccess.DTO_Objects;
using Bravinex.Tests.Server;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Bravinex.Tests.AssetInventory
{
    /// <summary>
    /// The service's operations over HTTP, as a stocktaking client calls them.
    /// </summary>
    [Collection("Asset inventory")]
    public class ServiceTests
    {
        private readonly AssetInventoryFixture service;

        public ServiceTests(AssetInventoryFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void AResourceIsFoundByItsInventoryNumber()
        {
            var found = service.Call<ResourceDTO>("TryGetResourceDTOByInventoryNo?inventoryNo=PS-001");
            Assert.Equal(("Komputer Jana", "Stacja robocza", "Pokój 101", "Jan Kowalski", 3500.5),
                (found.Name, found.ResourceType.Name, found.LocalizationUnit.Name, found.AssignedWorkers, found.PurchaseGrossValue));

            var missing = service.Call<ResourceDTO>("TryGetResourceDTOByInventoryNo?inventoryNo=XX-999");
            Assert.Equal((0, null), (missing.ID, missing.InventoryNo));
        }

        [Fact]
        public void TheListsHoldWhatAStocktakingNeeds()
        {
            Assert.Equal(new[] { "PS-001", "PS-002" }, service.Call<List<ResourceDTO>>("TryGetInventoryResourceDTOList").Select(r => r.InventoryNo).OrderBy(n => n));
            Assert.Equal(new[] { "Stacja robocza" }, service.Call<List<ResourceTypeDTO>>("TryGetInventoryResourceTypeDTOList").Select(t => t.Name));
            Assert.Equal(new[] { "Firma", "Pokój 101", "Pokój 102" }, service.Call<List<LocalizationUnitDTO>>("TryGetLocalizationUnitDTOList").Select(u => u.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Anna Nowak", "Jan Kowalski" }, service.Call<List<WorkerDTO>>("TryGetWorkerDTOList").Select(w => w.Name).OrderBy(n => n));
            var team = service.Call<List<PhysicalInventoryTeamDefinitionDTO>>("TryGetTeamDefinitionDTOList").Single(t => t.Name == "Zespół A");
            Assert.Equal(new[] { "Jan Kowalski" }, team.Workers.Select(w => w.Name));
            Assert.Contains("Roczna", service.Call<List<PhysicalInventoryTypeDTO>>("TryGetPhysicalInventoryTypeDTOList").Select(t => t.Name));
        }

        [Fact]
        public void SheetsSentAreStoredWithTheirLines()
        {
            var sheet = new PhysicalInventorySheetHeaderDTO
            {
                SheetName = @"INW\101\7", InventoryStart = "2024-05-06 08:00", InventoryEnd = "2024-05-06 09:00", LocalizationUnitID = 2, TeamDefinitionID = 1, WorkerID = 1,
                SheetItems = new List<PhysicalInventorySheetItemDTO>
                {
                    new PhysicalInventorySheetItemDTO { ResourceID = 3, ResourceInventoryNo = "PS-001", ResourceName = "Komputer Jana", ResourceTypeID = 2, ResourceLocalizationUnitID = 2 },
                    new PhysicalInventorySheetItemDTO { ResourceName = "Krzesło" },
                },
            };
            Assert.True(service.Call<bool>("AddInventorySheets", new List<PhysicalInventorySheetHeaderDTO> { sheet }));

            var repository = service.Repository;
            var id = repository.GetAllSheetHeaders().Single(h => h.SheetName == sheet.SheetName).PhysicalInventorySheetHeader_id;
            var header = repository.GetSheetHeader(id);
            Assert.Equal((7, "Pokój 101", "Jan Kowalski"), (header.Number, header.GRUPY.GRUPA_NAZWA, header.Resource.Name));
            var items = repository.GetSheetItemsGroupedByInventoryNoKey(header);
            Assert.Equal("Komputer Jana", items["PS"].Single().Resource.Name);
            Assert.Equal("Krzesło", items["IL"].Single().ResourceName);
            Assert.Contains(repository.GetSheetHeadersByInventory(header.PhysicalInventoryID), h => h.PhysicalInventorySheetHeader_id == id);
        }
    }

    /// <summary>
    /// The repository's other calls (stocktakings, teams, sign-in, reports) on the service's
    /// database.
    /// </summary>
    [Collection("Asset inventory")]
    public class RepositoryTests
    {
        private readonly AssetInventoryFixture fixture;
        private readonly AssetInventoryRepository repository;

        public RepositoryTests(AssetInventoryFixture fixture)
        {
            this.fixture = fixture;
            repository = fixture.Repository;
        }

        private int OpenInventory(int typeID)
        {
            repository.OpenNewInventory(typeID);
            return repository.GetAllInventories().Single(i => i.InventoryEnd == null).PhysicalInventory_id;
        }

        [Fact]
        public void AnOpenedStocktakingCountsTheResourcesUntilClosed()
        {
            repository.AddInventoryType(new PhysicalInventoryType { Name = "Doraźna" });
            var inventory = OpenInventory(repository.GetAllInventoryTypes().Single(t => t.Name == "Doraźna").PhysicalInventoryType_id);

            Assert.Equal("Doraźna", repository.GetAllInventories().Single(i => i.PhysicalInventory_id == inventory).PhysicalInventoryType.Name);
            var counted = @"SELECT string_agg(""InventoryNo"", ',' ORDER BY ""InventoryNo"") FROM ast.""Resource"" WHERE ""PhysicalInventory_id"" = @p0";
            Assert.Equal("PS-001,PS-002", ServerFixture.Scalar(fixture.Database, counted, inventory));

            repository.CloseLastOpenInventory();
            Assert.DoesNotContain(repository.GetAllInventories(), i => i.InventoryEnd == null);
        }

        [Fact]
        public void TeamsTakeAndLoseWorkers()
        {
            repository.AddTeamDefinition(new PhysicalInventoryTeamDefinition { Name = "Zespół B" });
            var team = repository.GetAllTeamDefinitions().Single(t => t.Name == "Zespół B").PhysicalInventoryTeamDefinition_id;
            var workers = repository.GetAllWorkers();
            foreach (var worker in workers)
            {
                repository.AssignWorkerToTeam(team, worker.Resource_id);
            }
            repository.DeleteWorkerFromTeam(team, workers.Single(w => w.Name == "Jan Kowalski").Resource_id);

            Assert.Equal(new[] { "Anna Nowak" }, repository.GetTeamDefinition(team).Resources.Select(r => r.Name));
        }

        [Fact]
        public void AWorkerSignsInWithTheRightPasswordOnly()
        {
            Assert.Equal("Jan Kowalski", repository.GetWorker("jkowalski", "Haslo1").Name);
            Assert.Null(repository.GetWorker("jkowalski", "Haslo2"));
            Assert.Equal("itm-admin", repository.GetAdminPassFromITMConfiguration());
        }

        [Fact]
        public void ReportsShowWhatTheSheetsMissed()
        {
            var inventory = OpenInventory(1);
            repository.AddInventorySheets(new List<PhysicalInventorySheetHeaderDTO>
            {
                new PhysicalInventorySheetHeaderDTO
                {
                    SheetName = @"INW\101\1", LocalizationUnitID = 2, WorkerID = 2,
                    SheetItems = new List<PhysicalInventorySheetItemDTO> { new PhysicalInventorySheetItemDTO { ResourceID = 3, ResourceInventoryNo = "PS-001" } },
                },
            });

            Assert.Equal(new[] { ("PS-001", 1, @"INW\101\1"), ("PS-002", 0, null) },
                repository.GetPhysicalInventoryLacksReport(inventory, null, null, null).Select(r => (r.ResourceInventoryNo, r.Inventoried, r.Comment)));
            Assert.Equal(new[] { "PS-002" }, repository.GetPhysicalInventoryLacksReport(inventory, null, null, 0).Select(r => r.ResourceInventoryNo));
            Assert.Equal(new[] { "Pokój 102" }, repository.GetPhysicalInventoryRoomsNotInventoriedReport(inventory));
        }
    }
}
