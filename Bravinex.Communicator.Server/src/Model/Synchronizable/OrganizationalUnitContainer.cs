using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.DAL.Concrete;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Server.Model.Synchronizable
{
    /// <summary>
    /// The organisational units: those the sources give are added to the database or updated there
    /// (name and parent), those made by hand stay; Items then holds every unit of the database.
    /// </summary>
    public class OrganizationalUnitContainer : SynchronizableContainer<EFOrganizationalUnit>
    {
        public OrganizationalUnitContainer(List<DataAcquirer<EFOrganizationalUnit>> dataAcquirers) : base(dataAcquirers)
        {
            Synchronize();
        }

        public void Update(List<DataAcquirer<EFOrganizationalUnit>> dataAcquirers)
        {
            DataAcquirers = dataAcquirers;
        }

        public override void Synchronize()
        {
            var found = DataAcquirers.Where(a => a.IsActive).SelectMany(a => a.LoadData() ?? new List<EFOrganizationalUnit>()).ToList();
            using (var context = MessengerContextFactory.Create())
            {
                // Parents first, so a unit's parent is stored before the unit points at it.
                foreach (var unit in found.GroupBy(u => u.Id).Select(u => u.First()).OrderBy(u => u.ParentId.HasValue))
                {
                    var existing = context.OrganizationalUnits.Find(unit.Id);
                    if (existing == null)
                    {
                        unit.Source = EntitySource.Synchronization;
                        unit.IsEnabled = true;
                        context.OrganizationalUnits.Add(unit);
                    }
                    else if (!existing.IsCustom && !existing.IsEqual(unit))
                    {
                        existing.Name = unit.Name;
                        existing.ParentId = unit.ParentId;
                    }
                }
                context.SaveChanges();
                Items.Clear();
                foreach (var unit in context.OrganizationalUnits.AsNoTracking().ToList())
                {
                    Items[unit.Id.ToString()] = unit;
                }
            }
        }
    }
}
