/*
 * Attaches a hierarchy level to a user for grouped display, and looks up that level's localized
 * heading from a fixed table.
 */
using System.Collections.Generic;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class HierarchicalUserVM: ISelectable
    {
        public HierarchicalUserVM(UserVM user, UserLevel level)
        {
            User = user;
            Level = level;
            // GetFor throws KeyNotFoundException for any level outside the three mapped ones.
            GroupName = HierarhyLevel.GetFor(level).Description;
        }
        public UserVM User { get; set; }
        public UserLevel Level { get; set; }

        public string GroupName { get; set; }
        public string UserName => User.DisplayName;

        public bool IsSelected { get; set; }
    }

    public class HierarhyLevel
    {
        private static Dictionary<UserLevel, HierarhyLevel> levels;

        /// <summary>
        /// Runs once, on first use of the class, and reads the Subordinates, SameManager and
        /// Manager resources, so it needs a running WPF Application that defines those keys; the
        /// descriptions are never reloaded afterwards.
        /// </summary>
        static HierarhyLevel()
        {
            levels = new Dictionary<UserLevel, HierarhyLevel>
            {
                { UserLevel.Subordinate, new HierarhyLevel{ Level = UserLevel.Subordinate, Description = (string)System.Windows.Application.Current.Resources["Subordinates"] }},                                                          
                { UserLevel.SameManager, new HierarhyLevel{ Level = UserLevel.SameManager, Description = (string)System.Windows.Application.Current.Resources["SameManager"] } },                                                          
                { UserLevel.Manager, new HierarhyLevel{ Level = UserLevel.Manager, Description = (string)System.Windows.Application.Current.Resources["Manager"] } },                                                          
            };
        }

        public static HierarhyLevel GetFor(UserLevel level) => levels[level];

        public UserLevel Level { get; set; }
        public string Description { get; set; }

    }
}
