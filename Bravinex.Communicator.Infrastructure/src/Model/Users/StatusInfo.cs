/*
 * Builds four status entries (online, offline, away, busy) once, on first use of the type, pairing
 * each status with a display name and description from the running WPF application's resources.
 * The list and the dictionary hold the same instances, so a property change made through one shows
 * through the other.
 */
using System.Collections.Generic;
using System.Windows;
using Bravinex.Communicator.Common.SharedModel;

namespace Bravinex.Communicator.Infrastructure.Model.Users
{
    public class StatusInfo
    {
        private static List<StatusInfo> infons;
        public Status Value { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public static Dictionary<Status, StatusInfo> Statuses
        {
            get; private set;
        }

        /// <summary>
        /// Needs Application.Current when the type is first touched, and a resource that is not a
        /// string makes a cast throw, which surfaces as a TypeInitializationException.
        /// </summary>
        static StatusInfo()
        {
            var available = new StatusInfo() { Value = Status.Online, Name = (string)System.Windows.Application.Current.Resources["Available"], Description = (string)System.Windows.Application.Current.Resources["AvailableDesc"] };
            var offline = new StatusInfo() { Value = Status.Offline, Name = (string)System.Windows.Application.Current.Resources["Offline"], Description = (string)System.Windows.Application.Current.Resources["OfflineDesc"] };
            var away = new StatusInfo() { Value = Status.Away, Name = (string)System.Windows.Application.Current.Resources["Away"], Description = (string)System.Windows.Application.Current.Resources["AwayDesc"] };
            var busy = new StatusInfo() { Value = Status.Busy, Name = (string)System.Windows.Application.Current.Resources["Busy"], Description = (string)System.Windows.Application.Current.Resources["BusyDesc"] };
            infons = new List<StatusInfo>()
            {
                available, offline, away, busy
            };

            Statuses = new Dictionary<Status, StatusInfo>()
            {
                { Status.Online, available },
                { Status.Offline, offline },
                { Status.Away, away },
                { Status.Busy, busy }
            };
        }

        /// <summary>
        /// Returns the shared list itself, in the order available, offline, away, busy, so any
        /// caller's edit affects all callers.
        /// </summary>
        public static List<StatusInfo> AvalibleStatuses()
        {
            return infons;
        }
    }
}
