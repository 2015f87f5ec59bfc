using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using static Bravinex.Communicator.Infrastructure.Events.UserEvents;

namespace Bravinex.Communicator.Infrastructure.Service
{
    /// <summary>
    /// The users of the communicator as the client holds them (ExtendedUser), with the signed-in
    /// user among them, the organisational units as a list and as a tree, and the favourites. All
    /// of it is read from the server when the connection is made (Initialize); afterwards the
    /// users' statuses and status texts follow the server's pushes, and after a lost connection is
    /// restored the statuses are read again.
    /// </summary>
    public class UserService : IService
    {
        private readonly ServiceClient client;
        private readonly IEventAggregator aggregator;

        private readonly ObservableCollection<ExtendedUser> users = new ObservableCollection<ExtendedUser>();
        private Dictionary<string, ExtendedUser> usersById = new Dictionary<string, ExtendedUser>();

        /// <summary>
        /// Users asked for by id that are not in the list (the server leaves deleted users out of
        /// it, but their messages and conversations remain), read from the server once each; null
        /// when the server does not know the id either.
        /// </summary>
        private readonly Dictionary<string, ExtendedUser> otherUsers = new Dictionary<string, ExtendedUser>();

        /// <summary>
        /// The custom group the server keeps for each favourite contact, sent back unchanged when
        /// the favourites are saved.
        /// </summary>
        private Dictionary<string, string> favoriteGroups = new Dictionary<string, string>();

        private List<UserGroup> groups;
        private ExtendedUser myself;

        public UserService(ServiceClient client, IEventAggregator aggregator)
        {
            this.client = client;
            this.aggregator = aggregator;

            this.OUs = new List<ExtendedOU>();
            this.OUTree = new List<ExtendedOU>();

            // Status pushes sent while the connection was down are lost, so the statuses are read
            // again once it is back.
            client.OnConnectionRestoreEnded += this.OnConnectionRestoreEnded;
        }

        /// <summary>
        /// Raised with the ids of users whose data changed other than through a status push (the
        /// statuses read after a reconnection), so lists can place them again.
        /// </summary>
        public event Action<IEnumerable<string>> UsersChanged;

        /// <summary>
        /// Raised with the user's id when SetFavoriteAsync changes the user's favourite flag.
        /// </summary>
        public event Action<string> UserIsFavoriteChanged;

        /// <summary>
        /// The signed-in user's id; null before Initialize.
        /// </summary>
        public string MyId
        {
            get { return this.myself?.UserId; }
        }

        /// <summary>
        /// The server's active organisational units, ordered by name, each with its child units.
        /// </summary>
        public List<ExtendedOU> OUs { get; private set; }

        /// <summary>
        /// The units at the top of the tree: those without a parent, or whose parent is not active.
        /// </summary>
        public List<ExtendedOU> OUTree { get; private set; }

        public void Initialize()
        {
            var me = this.client.Call(s => s.GetMySelf());
            var units = this.client.Call(s => s.GetActiveOUs());
            this.groups = this.client.Call(s => s.GetActiveGroups());
            var all = this.client.Call(s => s.GetUsers());
            var statuses = this.client.Call(s => s.GetUserStatuses());
            var favorites = this.client.Call(s => s.GetFavoriteContacts());

            this.OUs = units.ConvertAll(ou => new ExtendedOU(ou));
            this.OUTree = new List<ExtendedOU>();
            foreach (var ou in this.OUs)
            {
                var parent = ou.ParentId.HasValue ? this.OUs.FirstOrDefault(p => p.Id == ou.ParentId) : null;
                if (parent != null)
                {
                    parent.Childs.Add(ou);
                }
                else
                {
                    this.OUTree.Add(ou);
                }
            }

            var converted = all.ConvertAll(u => ExtendedUser.Convert(u, this.OUs, this.groups));
            foreach (var user in converted)
            {
                if (statuses.TryGetValue(user.UserId, out Status status))
                {
                    user.Status = status;
                }
            }

            this.favoriteGroups = favorites.ToDictionary(c => c.MyContactId, c => c.CustomGroup);
            foreach (var user in converted)
            {
                user.IsFavorite = this.favoriteGroups.ContainsKey(user.UserId);
            }

            this.usersById = converted.ToDictionary(u => u.UserId);
            this.users.Clear();
            converted.ForEach(this.users.Add);
            lock (this.otherUsers)
            {
                this.otherUsers.Clear();
            }

            this.myself = this.usersById.TryGetValue(me.UserId, out ExtendedUser found) ? found : ExtendedUser.Convert(me, this.OUs, this.groups);

            this.aggregator.GetEvent<StatusChangedEvent>().Subscribe(this.OnStatusChanged);
            this.aggregator.GetEvent<StatusTextChangedEvent>().Subscribe(this.OnStatusTextChanged);
        }

        public void Dispose()
        {
            this.aggregator.GetEvent<StatusChangedEvent>().Unsubscribe(this.OnStatusChanged);
            this.aggregator.GetEvent<StatusTextChangedEvent>().Unsubscribe(this.OnStatusTextChanged);
        }

        public ExtendedUser GetMyself()
        {
            return this.myself;
        }

        /// <summary>
        /// The list of all users (deleted ones excluded), the same collection on every call.
        /// </summary>
        public ObservableCollection<ExtendedUser> GetUsers()
        {
            return this.users;
        }

        public IEnumerable<string> GetUsersIds()
        {
            return this.users.Select(u => u.UserId).ToList();
        }

        /// <summary>
        /// The user with the id: from the list, or else read from the server once (a deleted
        /// user). Null for a null id and for an id the server does not know.
        /// </summary>
        public ExtendedUser GetUser(string userId)
        {
            if (userId == null)
            {
                return null;
            }

            if (this.usersById.TryGetValue(userId, out ExtendedUser user))
            {
                return user;
            }

            lock (this.otherUsers)
            {
                if (this.otherUsers.TryGetValue(userId, out user))
                {
                    return user;
                }
            }

            // The server is called outside the lock, so pushes looking users up do not wait for
            // it.
            var dto = this.client.Call(s => s.GetUser(userId, false));
            user = dto == null ? null : ExtendedUser.Convert(dto, this.OUs, this.groups);

            lock (this.otherUsers)
            {
                // When another thread read the same user meanwhile, its instance is kept.
                if (this.otherUsers.TryGetValue(userId, out ExtendedUser first))
                {
                    return first;
                }

                this.otherUsers[userId] = user;
                return user;
            }
        }

        /// <summary>
        /// The users with the ids, in the order of the ids; ids of unknown users are left out.
        /// </summary>
        public List<ExtendedUser> GetUsersByIds(IEnumerable<string> userIds)
        {
            return userIds.Select(this.GetUser).Where(u => u != null).ToList();
        }

        /// <summary>
        /// The users placed directly in the unit; for null, the users in none of the active units.
        /// </summary>
        public List<ExtendedUser> GetUsersByOU(Guid? ouId)
        {
            return this.users.Where(u => u.OrganizationalUnit?.Id == ouId).ToList();
        }

        /// <summary>
        /// All units below the unit, at any depth.
        /// </summary>
        public List<ExtendedOU> GetOUChilds(Guid? ouId)
        {
            var result = new List<ExtendedOU>();
            var ou = this.OUs.FirstOrDefault(o => o.Id == ouId);
            if (ou != null)
            {
                foreach (var child in ou.Childs)
                {
                    result.Add(child);
                    result.AddRange(this.GetOUChilds(child.Id));
                }
            }

            return result;
        }

        /// <summary>
        /// The users in the relation to the user that level names: the user's manager, the others
        /// with the same manager, or the user's subordinates. Null for an unknown user and for the
        /// levels Lower, Same and Higher, which name no such relation.
        /// </summary>
        public List<ExtendedUser> GetUsersOnLevel(string userId, UserLevel level)
        {
            var user = this.GetUser(userId);
            if (user == null)
            {
                return null;
            }

            switch (level)
            {
                case UserLevel.Manager:
                    return this.users.Where(u => !string.IsNullOrEmpty(user.ManagerId) && u.UserId == user.ManagerId).ToList();
                case UserLevel.SameManager:
                    return this.users.Where(u => !string.IsNullOrEmpty(user.ManagerId) && u.ManagerId == user.ManagerId && u.UserId != user.UserId).ToList();
                case UserLevel.Subordinate:
                    return this.users.Where(u => u.ManagerId == user.UserId).ToList();
                default:
                    return null;
            }
        }

        public List<ExtendedUser> GetUsersWithStatus(Status status)
        {
            return this.users.Where(u => u.Status == status).ToList();
        }

        /// <summary>
        /// The users under a group heading of the contact list: a unit name or a full unit path
        /// ("Company/IT"); for null, the users in no unit.
        /// </summary>
        public List<ExtendedUser> GetGroup(string groupName)
        {
            if (groupName == null)
            {
                return this.users.Where(u => u.OuStack == null).ToList();
            }

            return this.users.Where(u => u.GroupName == groupName || u.GroupNameFull == groupName).ToList();
        }

        public List<ExtendedUser> GetFavorites()
        {
            return this.users.Where(u => u.IsFavorite).ToList();
        }

        /// <summary>
        /// Sets the user's favourite flag at once, then sends the whole favourites list to the
        /// server.
        /// </summary>
        public Task SetFavoriteAsync(ExtendedUser user, bool isFavorite)
        {
            user.IsFavorite = isFavorite;
            user.RaisePropertyChanged(nameof(User.IsFavorite));
            this.UserIsFavoriteChanged?.Invoke(user.UserId);

            var favorites = this.users.Where(u => u.IsFavorite).ToDictionary(u => u.UserId,
                u => this.favoriteGroups.TryGetValue(u.UserId, out string group) ? group : null);
            return this.client.CallAsync(s => s.UpdateFavoriteContacts(favorites));
        }

        /// <summary>
        /// True when the server changed the password; a wrong current password comes back as the
        /// server's fault.
        /// </summary>
        public Task<bool> ChangePasswordAsync(ChangePassword changePassword)
        {
            return this.client.CallAsync(s => s.ChangeMyPassword(changePassword));
        }

        /// <summary>
        /// Stores the signed-in user's image on the server (null removes it); the caller updates
        /// the user's Image and AccountImage when this returns true.
        /// </summary>
        public Task<bool> ChangeAccountImageAsync(byte[] image)
        {
            return this.client.CallAsync(s => s.ChangeMyAccountImage(image));
        }

        /// <summary>
        /// Asks for the user's details view (RightRegionController opens it).
        /// </summary>
        public void RequestDetails(ExtendedUser user)
        {
            this.aggregator.GetEvent<RequestDetailsEvent>().Publish(user.UserId);
        }

        /// <summary>
        /// Asks for the list of conversations with the user (RightRegionController opens it).
        /// </summary>
        public void RequestHistory(ExtendedUser user)
        {
            this.aggregator.GetEvent<RequestHistoryEvent>().Publish(user.UserId);
        }

        private void OnStatusChanged(UserStatus userStatus)
        {
            var user = this.GetKnownUser(userStatus.UserId);
            if (user != null)
            {
                user.Status = userStatus.Status;
                user.RaisePropertyChanged(nameof(User.Status));
            }
        }

        private void OnStatusTextChanged(UserText userText)
        {
            this.GetKnownUser(userText.UserId)?.UpdateStatusText(userText.Text);
        }

        private async void OnConnectionRestoreEnded(ServiceClient.ConnectionRestoreResult restoreResult)
        {
            if (restoreResult != ServiceClient.ConnectionRestoreResult.Success)
            {
                return;
            }

            var statuses = await this.client.CallAsync(s => s.GetUserStatuses());
            if (statuses == null)
            {
                return;
            }

            var changed = new List<string>();
            foreach (var user in this.users)
            {
                if (statuses.TryGetValue(user.UserId, out Status status) && user.Status != status)
                {
                    user.Status = status;
                    user.RaisePropertyChanged(nameof(User.Status));
                    changed.Add(user.UserId);
                }
            }

            if (changed.Any())
            {
                this.UsersChanged?.Invoke(changed);
            }
        }

        /// <summary>
        /// A user in the list, or one already read for GetUser; pushes never make a server call.
        /// </summary>
        private ExtendedUser GetKnownUser(string userId)
        {
            if (userId == null)
            {
                return null;
            }

            if (this.usersById.TryGetValue(userId, out ExtendedUser user))
            {
                return user;
            }

            lock (this.otherUsers)
            {
                return this.otherUsers.TryGetValue(userId, out user) ? user : null;
            }
        }
    }
}
