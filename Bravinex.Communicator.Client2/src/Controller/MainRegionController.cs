/*
 * Subscribes to the login event and, when it is published, saves the settings and then navigates
 * the main region to the main view. The subscription is made once in the constructor, so one
 * instance handles every later login.
 */
using System;
using Bravinex.Communicator.Infrastructure.Events;
using static Bravinex.Communicator.Infrastructure.Events.ConversationEvents;
using static Bravinex.Communicator.Infrastructure.Events.UserEvents;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Events;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.Controller
{
    public class MainRegionController
    {

        private IEventAggregator agregator;
        private RegionManager manager;
        private SettingsService settingsService;

        public MainRegionController(IEventAggregator agregator, RegionManager manager, SettingsService settingsService, ServiceClient clieny)
        {
            this.manager = manager;
            this.agregator = agregator;
            this.settingsService = settingsService;
            // UIThread delivery lets the handler touch WPF regions whichever thread publishes the
            // login.
            agregator.GetEvent<LoggedInEvent>().Subscribe(OnUserLoggedIn, ThreadOption.UIThread);
        }

        /// <summary>
        /// The success flag is not read; each publication saves settings before switching
        /// "MainRegion" to "MainView".
        /// </summary>
        private void OnUserLoggedIn(bool success)
        {
            settingsService.Save();
            manager.RequestNavigate("MainRegion", "MainView");
        }
    }
}
