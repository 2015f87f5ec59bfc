using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.DAL.Concrete;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Server.Model.Synchronizable
{
    /// <summary>
    /// The user groups: those the sources give are added to the database or renamed there, those
    /// made by hand stay; Items then holds every group of the database.
    /// </summary>
    public class UserGroupContainer : SynchronizableContainer<EFUserGroup>
    {
        public UserGroupContainer(List<DataAcquirer<EFUserGroup>> dataAcquirers) : base(dataAcquirers)
        {
            Synchronize();
        }

        public void Update(List<DataAcquirer<EFUserGroup>> dataAcquirers)
        {
            DataAcquirers = dataAcquirers;
        }

        public override void Synchronize()
        {
            var found = DataAcquirers.Where(a => a.IsActive).SelectMany(a => a.LoadData() ?? new List<EFUserGroup>()).ToList();
            using (var context = MessengerContextFactory.Create())
            {
                foreach (var group in found.GroupBy(g => g.Id).Select(g => g.First()))
                {
                    var existing = context.UserGroups.Find(group.Id);
                    if (existing == null)
                    {
                        group.Source = EntitySource.Synchronization;
                        group.IsEnabled = true;
                        context.UserGroups.Add(group);
                    }
                    else if (!existing.IsEqual(group))
                    {
                        existing.Name = group.Name;
                    }
                }
                context.SaveChanges();
                Items.Clear();
                foreach (var group in context.UserGroups.AsNoTracking().ToList())
                {
                    Items[group.Id.ToString()] = group;
                }
            }
        }
    }
}
