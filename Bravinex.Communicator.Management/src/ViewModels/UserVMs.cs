using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Management.ViewModels
{
    /// <summary>
    /// A user's details: the manager, the users they manage and the units from the top down to theirs.
    /// </summary>
    public class UserVM
    {
        public User User { get; set; }
        public User Manager { get; set; }
        public List<User> ManagedUsers { get; set; }
        public List<EFOrganizationalUnit> OrganizationalUnits { get; set; }
    }

    public class LocalUserFormVM
    {
        public LocalUser UserVM { get; set; } = new LocalUser { IsActive = true };
        public SelectList AvalibleManagers { get; set; }
        public SelectList AvalibleOUs { get; set; }
    }

    public class UserEditAvatarVM
    {
        public string UserId { get; set; }
        public string DisplayName { get; set; }
        public byte[] AccountImage { get; set; }
        public IFormFile AvatarImage { get; set; }
    }

    public class UserGroupFormVM
    {
        public EFUserGroup Group { get; set; }
        public string[] SelectedUsers { get; set; }
        public List<User> AvalibleUsers { get; set; }
    }

    public class OUFormVM
    {
        public EFOrganizationalUnit OU { get; set; }
        public SelectList AvalibleOUs { get; set; }
        public List<User> AvalibleUsers { get; set; }
        public string[] SelectedUsers { get; set; }
    }

    /// <summary>
    /// A unit with the units beneath it.
    /// </summary>
    public class OUVM
    {
        public OUVM(EFOrganizationalUnit unit)
        {
            Unit = unit;
        }

        public EFOrganizationalUnit Unit { get; set; }
        public List<OUVM> Childs { get; } = new List<OUVM>();

        /// <summary>
        /// Orders the units beneath by name, at every level.
        /// </summary>
        public void RecursiveOrder()
        {
            var ordered = Childs.OrderBy(c => c.Unit.Name).ToList();
            Childs.Clear();
            Childs.AddRange(ordered);
            Childs.ForEach(c => c.RecursiveOrder());
        }
    }
}
