/*
 * Routes user-detail and history requests to Prism regions and opens a conference window when a
 * conference starts. Detail requests fill "RightRegion" with the user view, and history requests
 * fill "SubRegion" with the conversation list, each keyed by an id parameter. Conference start
 * creates the window from a container-resolved view model, or brings an existing one forward.
 */
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Conferences;
using Bravinex.Communicator.Client2.Views.Conference;
using Bravinex.Communicator.Infrastructure.Events;
using static Bravinex.Communicator.Infrastructure.Events.UserEvents;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Prism.Events;
using Prism.Regions;
using Unity;
using Bravinex.Communicator.Client2.Tools;
using System.Windows;
using System;

namespace Bravinex.Communicator.Client2.Controller
{
    public class RightRegionController
    {

        private IEventAggregator agregator;
        private IUnityContainer container;
        private RegionManager manager;

        /// <summary>
        /// Static so it holds the most recently created conference window; the else branch of
        /// OnConferenceStarted2 reactivates it.
        /// </summary>
        public static ConferenceWindow2 conferenceWindow2 = null;

        public RightRegionController(IUnityContainer container, IEventAggregator agregator, 
                                    RegionManager manager, ConferenceService2 conferenceService2)
        {
            this.container = container;
            this.manager = manager;
            this.agregator = agregator;

            // Subscribed without a thread option, so Prism delivers these on the publishing
            // thread.
            agregator.GetEvent<RequestDetailsEvent>().Subscribe(OnRequestUserDetails);
            agregator.GetEvent<RequestHistoryEvent>().Subscribe(OnRequestHistory);

            conferenceService2.OnStarted += OnConferenceStarted2;
        }

        private void OnRequestHistory(string userId)
        {
            var parameters = new NavigationParameters();
            parameters.Add("id", userId);
            manager.Regions["SubRegion"].RequestNavigate("ConversationListView", parameters);
        }

        /// <summary>
        /// Creates the window inside a dispatcher Invoke, since the start callback may arrive off
        /// the UI thread. Initialize runs after Show, so the room is set up on a visible window.
        /// </summary>
        private async void OnConferenceStarted2(string roomId)
        {

            if (!WindowTools.IsWindowOpen<ConferenceWindow2>())
            {

                Application.Current.Dispatcher.Invoke(() =>
                {
                    var confTest = container.Resolve<ConferenceVM2>();
                    conferenceWindow2 = new ConferenceWindow2();

                    confTest.Window = conferenceWindow2;

                    conferenceWindow2.DataContext = confTest;
                    conferenceWindow2.ShowActivated = true;
                    conferenceWindow2.Show();

                    confTest.Initialize(roomId);
                });

            }
            else
            {
                // A second start while the window is open does not reinitialize it for the new
                // room; it only brings the window forward.
                conferenceWindow2?.ActivateWindow();
            }
        }

        private void OnRequestUserDetails(string id)
        {
            var parameters = new NavigationParameters();
            parameters.Add("id",id);
            // The parameters are turned into a query string appended to the view name, so id "u1"
            // becomes a navigation to "UserView?id=u1".
            manager.Regions["RightRegion"].RequestNavigate("UserView" + parameters.ToString());
        }
    }
}
