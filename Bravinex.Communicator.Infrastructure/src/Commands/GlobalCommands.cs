/*
 * Holds process-wide Prism composite commands that let separate views and modules share one entry
 * point: each part registers its own command on a field, and invoking the composite runs every
 * registered child.
 */
using Prism.Commands;

namespace Bravinex.Communicator.Infrastructure.Commands
{
    public static class GlobalCommands
    {
        /// <summary>
        /// Prism's CompositeCommand reports CanExecute true only when its registered children can
        /// execute, so one disabled child disables the shared command for every bound control.
        /// </summary>
        public static CompositeCommand SaveSettingsCompositeCommand = new CompositeCommand();
        public static CompositeCommand ResetSettingsCompositeCommand = new CompositeCommand();
        public static CompositeCommand CloseSettingsCompositeCommand = new CompositeCommand();
        public static CompositeCommand StartConversationCommand = new CompositeCommand();
        public static CompositeCommand OpenEmailClientCommand = new CompositeCommand();
        public static CompositeCommand OpenGroupEmailClientCommand = new CompositeCommand();
        public static CompositeCommand StartGroupConversationCommand = new CompositeCommand();
        public static CompositeCommand StartConferenceCommand = new CompositeCommand();
        public static CompositeCommand AddParticipantsCommand = new CompositeCommand();
        public static CompositeCommand StartWatchingUserCommand = new CompositeCommand();
        public static CompositeCommand StopWatchingUserCommand = new CompositeCommand();
        public static CompositeCommand CreateHelpdeskProblemEvent = new CompositeCommand();
    }
}
