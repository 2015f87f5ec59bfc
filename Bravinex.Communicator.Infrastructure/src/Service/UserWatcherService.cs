using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Events;
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Bravinex.Communicator.Infrastructure.Service
{
    /// <summary>
    /// The users the signed-in user watches (UserDetailsVM's watch commands): every status change
    /// the server pushes for one of them is passed on through StatusChanged, which
    /// NotificationController shows as a pop-up. The watched users are kept for the session only.
    /// </summary>
    public class UserWatcherService : IService
    {
        private readonly IEventAggregator aggregator;
        private readonly HashSet<string> subjects = new HashSet<string>();

        public UserWatcherService(IEventAggregator aggregator)
        {
            this.aggregator = aggregator;
        }

        /// <summary>
        /// Raised on the UI thread, since its handler builds the pop-up's view.
        /// </summary>
        public event Action<string, Status> StatusChanged;

        public void Initialize()
        {
            this.aggregator.GetEvent<StatusChangedEvent>().Subscribe(this.OnStatusChanged, ThreadOption.UIThread);
        }

        public void Dispose()
        {
            this.aggregator.GetEvent<StatusChangedEvent>().Unsubscribe(this.OnStatusChanged);
        }

        public void AddSubject(string userId)
        {
            lock (this.subjects)
            {
                this.subjects.Add(userId);
            }
        }

        public void RemoveSubject(string userId)
        {
            lock (this.subjects)
            {
                this.subjects.Remove(userId);
            }
        }

        public bool HasSubject(string userId)
        {
            lock (this.subjects)
            {
                return this.subjects.Contains(userId);
            }
        }

        private void OnStatusChanged(UserStatus userStatus)
        {
            if (this.HasSubject(userStatus.UserId))
            {
                this.StatusChanged?.Invoke(userStatus.UserId, userStatus.Status);
            }
        }
    }
}
