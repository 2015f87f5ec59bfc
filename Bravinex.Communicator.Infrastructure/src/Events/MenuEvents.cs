/*
 * Prism events for showing or hiding the menu and selecting its category.
 */
using Prism.Events;

namespace Bravinex.Communicator.Infrastructure.Events
{
    public class MenuEvents
    {
        /// <summary>
        /// Values: Contacts 0, Recents 1, History 2, Calendar 4, Statements 5; 3 is unassigned.
        /// </summary>
        public enum MenuId
        {
            Contacts,
            Recents,
            History,
            Statements = 5,
            Calendar = 4,
            Nothing = -1
        }

        public class MenuToggled : PubSubEvent<bool>
        {
        }

        public class UpdateSelectedCategory : PubSubEvent<MenuId>
        {
        }
    }
}
