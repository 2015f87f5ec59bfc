/*
 * Reads organizational units, user groups and users through a RemoteRepository built over the
 * client's messenger, applying optional filters and paging before loading results. Each method
 * creates its own repository and keeps the query as an IQueryable, so filters, counts, ordering
 * and Skip/Take are composed before ToList runs them. When a PagingInfo is passed, its totals are
 * written before the query is cut to one page, so callers read the counts from the object they
 * handed in. Unit lists are either nested into view-model trees by matching ParentId to Id, or
 * walked upward into an ancestor chain.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Shared.Models;
using Bravinex.Communicator.Management.Models;
using Remote.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Bravinex.Communicator.Management.Services
{
    public class UserService
    {
        /// <summary>
        /// Set once by the constructor; every method reads its messenger to build a fresh
        /// repository.
        /// </summary>
        private MessengerClient client = null;
        public UserService(MessengerClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Returns root units, each holding its filtered descendants as nested Childs. A unit is
        /// nested under its parent only when both are in the fetched list, so paging or filtering
        /// can cut branches.
        /// </summary>
        public List<ViewModels.OUVM> GetOUs(ViewModels.OUFilterVM filter, PagingInfo paging = null)
        {
            List<ViewModels.OUVM> rlist = new List<ViewModels.OUVM>();
            RemoteRepository repo = new RemoteRepository(this.client.messenger);

            IQueryable<EFOrganizationalUnit> r = repo.OUs;

            if (filter != null)
            {
                if (!string.IsNullOrWhiteSpace(filter.Name))
                {
                    r = r.Where(g => g.Name.Contains(filter.Name));
                }
                if (filter.IsCustom != null)
                {
                    r = r.Where(g => g.IsCustom == filter.IsCustom.Value);
                }
                if (filter.IsEnabled != null)
                {
                    r = r.Where(g => g.IsEnabled == filter.IsEnabled.Value);
                }
                if(filter.ParentId != null)
                    r = r.Where(g => g.ParentId == filter.ParentId.Value);
            }


            // Pages are 1-based: CurrentPage 3 with ItemsPerPage 10 skips 20 rows and takes 10.
            // TotalItemsUnlimited counts every unit and ignores the filter, while TotalItems
            // counts only filtered rows; both are read before Skip/Take.
            if(paging != null)
            {
                paging.TotalItemsUnlimited = repo.OUs.Count();
                paging.TotalItems = r.Count();
                r = r.OrderBy(u => u.Name).Skip((paging.CurrentPage - 1) * paging.ItemsPerPage).Take(paging.ItemsPerPage);
            }

            List<EFOrganizationalUnit> l = r.ToList();

            // Roots are picked by the Parent navigation being null, while BuildTree links children
            // by ParentId.
            foreach (EFOrganizationalUnit ou in l.Where(el => el.Parent == null).ToList())
            {
                ViewModels.OUVM vm = new ViewModels.OUVM(ou);
                BuildTree(vm, l).ForEach(c => vm.Childs.Add(c));
                rlist.Add(vm);
            }
            return rlist;
        }

        /// <summary>
        /// Depth-first: finds the direct children of root in pool, builds each child's own subtree
        /// first, then returns the children so the caller attaches them. pool is only read, never
        /// queried again.
        /// </summary>
        private List<ViewModels.OUVM> BuildTree(ViewModels.OUVM root, List<EFOrganizationalUnit> pool)
        {
            List<ViewModels.OUVM> childs = pool.Where(el => el.ParentId != null && el.ParentId == root.Unit.Id).ToList().Select(b => new ViewModels.OUVM(b)).ToList();
            foreach(var child in childs)
            {
                BuildTree(child, pool).ForEach(c => child.Childs.Add(c));
            }

            return childs;
        }

        /// <summary>
        /// Same filter and paging pattern as the unit list, but returns the flat page wrapped with
        /// paging, which may be null.
        /// </summary>
        public PagedList<EFUserGroup> GetGroups(ViewModels.GroupFilterVM filter, PagingInfo paging = null)
        {

            RemoteRepository repo = new RemoteRepository(this.client.messenger);

            IQueryable<EFUserGroup> r = repo.UserGroups;

            if (filter != null)
            {
                if (!string.IsNullOrWhiteSpace(filter.Name))
                {
                    r = r.Where(g => g.Name.Contains(filter.Name));
                }
                if (filter.IsCustom != null)
                {
                    r = r.Where(g => g.IsCustom == filter.IsCustom.Value);
                }
                if (filter.IsEnabled != null)
                {
                    r = r.Where(g => g.IsEnabled == filter.IsEnabled.Value);
                }
            }

            if (paging != null)
            {
                paging.TotalItemsUnlimited = repo.UserGroups.Count();
                paging.TotalItems = r.Count();
                r = r.OrderBy(u => u.Name).Skip((paging.CurrentPage - 1) * paging.ItemsPerPage).Take(paging.ItemsPerPage);
            }

            return new PagedList<EFUserGroup>(r.ToList(), paging);
        }

        /// <summary>
        /// Returns the chain from the topmost ancestor down to the unit with parentId. Example: C's
        /// parent is B, B's parent is A, and A has no parent; the loop collects C, B, A and the
        /// reverse gives A, B, C. A null id returns null, while an id that is not found returns an
        /// empty list.
        /// </summary>
        public List<EFOrganizationalUnit> GetOUStack(Guid? parentId, List<EFOrganizationalUnit> pool = null)
        {
            if (parentId == null)
                return null;

            List<EFOrganizationalUnit> r = new List<EFOrganizationalUnit>();

            EFOrganizationalUnit ou = null;

            RemoteRepository repo = null;

            // With a pool, the lookups run in memory and no repository is created; otherwise each
            // step issues its own query.
            if (pool == null)
                repo = new RemoteRepository(this.client.messenger);

            Guid? lastId = parentId;

            do
            {
                if (pool == null)
                    ou = repo.OUs.FirstOrDefault(o => o.Id == lastId);
                else
                    ou = pool.FirstOrDefault(o => o.Id == lastId);

                // Cleared first so the loop stops when a lookup finds nothing.
                lastId = null;

                if (ou != null)
                {
                    r.Add(ou);
                    lastId = ou.ParentId;
                }

            }
            while (ou != null && lastId != null);

            r.Reverse();

            return r;
        }

        /// <summary>
        /// Users whose ManagerId equals id, with their unit loaded, in short form (full: false)
        /// with the unit attached.
        /// </summary>
        public List<Common.DTO.User> GetManagedBy(string id)
        {
            RemoteRepository repo = new RemoteRepository(this.client.messenger);
            var users = repo.Users.Include(u => u.OrganizationalUnit).Where(u => u.ManagerId == id).ToList();

            return users.ConvertAll(u => Common.DTO.User.Convert(u, full: false, extendOU: true));
        }

        public List<EFOrganizationalUnit> GetOUs()
        {
            RemoteRepository repo = new RemoteRepository(this.client.messenger);
            return repo.OUs.ToList();
        }

        /// <summary>
        /// Loads one page or all matching users as full DTOs with image, groups, unit and the
        /// unit's parent included.
        /// </summary>
        public Paged<List<Common.DTO.User>> GetUsers(ViewModels.UserFilterVM filter, PagingInfo paging = null)
        {

            RemoteRepository repo = new RemoteRepository(this.client.messenger);

            IQueryable<EFUser> query = repo.Users
                .Include(u => u.AccountImage)
                    .Include(u => u.UserGroups)
                    .Include(u => u.OrganizationalUnit)
                .Include(u => u.OrganizationalUnit.Parent);

            Common.SharedModel.CommunicatorGroup? group = null;

            // Maps the filter's group name to an enum member by ToString; a name that matches no
            // member leaves group null, so no group condition is applied.
            if(filter != null && !string.IsNullOrWhiteSpace(filter.SelectedManagementGroup))
            {
                group = ((global::Bravinex.Communicator.Common.SharedModel.CommunicatorGroup[])Enum.GetValues(typeof(Common.SharedModel.CommunicatorGroup)))
                    .Cast<Common.SharedModel.CommunicatorGroup?>().FirstOrDefault(g => g.ToString() == filter.SelectedManagementGroup);
            }

            if (filter!=null)
            { 

                if (!string.IsNullOrWhiteSpace(filter.DisplayName))
                {
                    query = query.Where(u => u.DisplayName.Contains(filter.DisplayName));
                }

                if (!string.IsNullOrWhiteSpace(filter.Name))
                {
                    query = query.Where(u => u.Name.Contains(filter.Name));
                }

                // Applied whenever a filter exists: ShowDeleted false keeps only users that are
                // not deleted, and true keeps only deleted ones.
                query = query.Where(u => u.IsDeleted == filter.ShowDeleted);

                   if (filter.IsActive.HasValue)
                    query = query.Where(u => u.IsActive == filter.IsActive);

                if (filter.GroupId.HasValue)
                {
                    query = query.Where(u => u.UserGroups.Any(g => g.Id == filter.GroupId));
                }

                if (filter.OuId.HasValue)
                {
                    query = query.Where(u => u.OrganizationalUnitId == filter.OuId);
                }

                // AdGroup must parse as a Guid, or the Guid constructor throws FormatException;
                // users in that unit or any unit below it are kept.
                if(!string.IsNullOrWhiteSpace(filter.AdGroup))
                {
                     Guid newGuid = new Guid(filter.AdGroup);
                    List<Guid> ouList = GetOUAndChilds(newGuid);

                    query = query.Where(u=> u.OrganizationalUnit != null && ouList.Contains(u.OrganizationalUnit.Id));
                }

                if (group != null)
                {
                    query = query.Where(u => u.Group == group.Value);
                }

                // The source types the list offers are the user classes of the sources.
                if (filter.SelectedSourceType == "Local")
                    query = query.Where(u => u is EFLocalUser);
                else if (filter.SelectedSourceType == "Domain")
                    query = query.Where(u => u is EFDomainUser);
                else if (filter.SelectedSourceType == "ITM")
                    query = query.Where(u => u is EFITMUser);
                else if (filter.SelectedSourceType == "Lotus")
                    query = query.Where(u => u is EFLotusUser);

            }

            // Users are ordered by DisplayName before paging; TotalItemsUnlimited counts all
            // users, deleted ones included.
            if (paging != null)
            {
                paging.TotalItemsUnlimited = repo.Users.Count();
                paging.TotalItems = query.Count();
                query = query.OrderBy(u => u.DisplayName).Skip((paging.CurrentPage - 1) * paging.ItemsPerPage).Take(paging.ItemsPerPage);
            }

            return new Paged<List<Common.DTO.User>>(query.ToList().ConvertAll(u => Common.DTO.User.Convert(u, full: true, extendOU: true)), paging);
        }

        /// <summary>
        /// Returns every descendant id depth-first, followed by the given id itself. The local
        /// iterator is lazy; ToList drives it, and it runs one query per unit it visits.
        /// </summary>
        List<Guid> GetOUAndChilds(Guid adOuId)
        {
            RemoteRepository repo = new RemoteRepository(this.client.messenger);

            return 
                    DescendantOuIds(adOuId).Concat(new Guid[] { adOuId}).ToList()
                    ;


            IEnumerable<Guid> DescendantOuIds(Guid parentOuId)
            {
                var ous = repo.OUs.Where(ou => ou.ParentId == parentOuId).ToList();
                foreach(var ou in ous)
                {
                    yield return ou.Id;
                    foreach (var o in DescendantOuIds(ou.Id))
                        yield return o;
                }
                yield break;
            }
        }


        /// <summary>
        /// Calls GetUsers without paging, so every matching user is loaded before the UserId values
        /// are taken.
        /// </summary>
        public List<string> GetUserIds(ViewModels.UserFilterVM userFilter)
        {
            Paged<List<Common.DTO.User>> list = GetUsers(userFilter);
            if (list != null)
            {
                return list.item.Select(u => u.UserId).ToList();
            }
            return null;
        }

        /// <summary>
        /// id must be a Guid string, or FormatException is thrown; returns null when no group has
        /// that id.
        /// </summary>
        public EFUserGroup GetGroup(string id)
        {
            RemoteRepository repo = new RemoteRepository(this.client.messenger);

            Guid guid = new Guid(id);
            return repo.UserGroups.FirstOrDefault(q => q.Id == guid);

        }

        /// <summary>
        /// Returns null when no unit has the id.
        /// </summary>
        public EFOrganizationalUnit GetOU(Guid id)
        {
            RemoteRepository repo = new RemoteRepository(this.client.messenger);

            return repo.OUs.FirstOrDefault(q => q.Id == id);

        }

        /// <summary>
        /// Units with IsCustom set, unpaged.
        /// </summary>
        public List<EFOrganizationalUnit> GetLocalOUs()
        {

            RemoteRepository repo = new RemoteRepository(this.client.messenger);

            return repo.OUs.Where(ou => ou.IsCustom == true).ToList();

        }

        /// <summary>
        /// Users that are active and not deleted, in short form with unit and groups loaded.
        /// </summary>
        public List<Common.DTO.User> GetActiveUsers()
        {
            RemoteRepository repo = new RemoteRepository(this.client.messenger);

            return repo.Users
                    .Include(u => u.OrganizationalUnit)
                    .Include(u => u.UserGroups)
                    .Where(u => u.IsActive && !u.IsDeleted).ToList().ConvertAll(u => Common.DTO.User.Convert(u, full: false, extendOU: true));
        }
    }
}
