/*
 * Shows the local user's conversations as a paged, virtualized list and opens the selected one in
 * the right region. Navigating here builds a PagedConversationProvider over the remote repository,
 * loads the default filter and shows the filter view in the sub-menu region. Each
 * ConversationFilterEvent updates the provider on a background task and replaces Items with a new
 * collection. The provider turns conversations into ConversationVMs through Converter, which uses
 * SearchText to choose the message shown.
 */
using AlphaChiTech.Virtualization;
using Bravinex.Communicator.Client2.Providers;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.Tools;
using static Bravinex.Communicator.Infrastructure.Events.ConversationEvents;
using static Bravinex.Communicator.Infrastructure.Events.MenuEvents;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.MVVM.Converters;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
	public class ConversationListVM : BindableBase, INavigationAware
	{
		private ConversationService service;
		private ServiceClient client;
		private PagedConversationProvider provider;
		private IRegion region;
		private UserService userService;
		private ConversationRepository convRepo;
		private IEventAggregator events;
		private IRegionManager regionManager;

		public FilterableList<ConversationVM> Filterable { get; set; }

		public VirtualizingObservableCollection<ConversationVM> Items { get; set; }

		public ConversationListVM(IRegionManager rManager, ServiceClient client, IEventAggregator events, ConversationService service, UserService userService, ConversationRepository convRepo)
		{
			this.service = service;
			this.client = client;
			this.events = events;
			this.userService = userService;
			this.convRepo = convRepo;
			regionManager = rManager;
			// The region is looked up once, so "RightRegion" must already be registered when this
			// view model is constructed.
			region = rManager.Regions["RightRegion"];

			this.events.GetEvent<ConversationFilterEvent>().Subscribe(OnFilterChanged);
		}

		#region Busy

		private bool isBusy;
		public bool IsBusy
		{
			get
			{
				return isBusy;
			}
			set
			{
				SetProperty(ref isBusy, value);
			}
		}
		#endregion Busy

		#region Selected

		private ConversationVM selectedItem;

		public ConversationVM SelectedItem
		{
			get { return selectedItem; }
			set
			{
				// SetProperty returns true only on a real change, so setting null clears the
				// selection without navigating and setting the same item again does nothing.
				if (SetProperty(ref selectedItem, value) && value != null)
				{
					Selected(value);
				}
			}
		}

		private async void OnFilterChanged(ConversationFilter filter)
		{
			IsBusy = true;
			// SearchText is set before the provider is updated, so the text that Converter reads
			// matches the new filter.
			SearchText = filter?.Text;
			SelectedItem = null;
			Items = await Task.Run(() =>
			{
				// The owner id is written into the filter object that was passed in, which is the
				// same instance the filter view publishes.
				filter.OwnerId = userService.MyId;

				provider.Update(filter);
				// TextToInlines.CurrentFilter is set through the UI dispatcher because this code
				// runs on a pool thread.
				Application.Current.Dispatcher.Invoke(() =>
				{
					TextToInlines.CurrentFilter = filter.Text;
				});
				// A new collection and pagination manager are built on each filter change rather
				// than refreshing the old ones.
				return new VirtualizingObservableCollection<ConversationVM>(
					new PaginationManager<ConversationVM>(provider, null, null, 10, 100)
				);
			});
			// Items is assigned without SetProperty, so its change is raised here on the UI thread
			// together with clearing IsBusy.
			Application.Current.Dispatcher.Invoke(() =>
			{
				RaisePropertyChanged("Items");
				IsBusy = false;
			});
		}

		private void Selected(ConversationVM vm)
		{
			// Any exception from the status update or the navigation is caught and dropped,
			// leaving the current view in place.
			try
			{
				// A view model whose Id is int.MinValue is not opened.
				if (vm != null && vm.Id != int.MinValue)
				{
					var conv = vm.GetModel();
					// The model returned by the repository, not the one taken from the list item,
					// is passed as "conversation".
					conv = convRepo.UpdateStatuses(conv);

					var parm = new NavigationParameters();
					parm.Add("conversation", conv);
					parm.Add("readonly", true);
					region.RequestNavigate("ActiveConversationView", parm);
				}
			}
			catch
			{
			}
		}

		#endregion Selected

		#region ConvManager

		private string searchText;

		public string SearchText
		{
			get { return searchText; }
			set
			{
				SetProperty(ref searchText, value);
			}
		}

		/// <summary>
		/// With a non-empty SearchText, the first message containing it (ignoring case) replaces
		/// LastMessage and LastInteractionTime on the conversation object itself. For example, with
		/// "invoice" and messages "Hi" and "Invoice sent", the item shows "Invoice sent" and that
		/// message's date.
		/// </summary>
		public ConversationVM Converter(ExtendedConversation conversation)
		{
			if (!string.IsNullOrEmpty(SearchText))
			{
				var fileMessage = conversation.Messages.FirstOrDefault(m => m.Text.Contains(SearchText, StringComparison.OrdinalIgnoreCase));
				if (fileMessage != null)
				{
					conversation.LastMessage = fileMessage.Text;
					conversation.LastInteractionTime = fileMessage.Date;
				}
			}

			return new ConversationVM(conversation, userService);
		}

		#endregion ConvManager

		#region INavigationAware

		public async void OnNavigatedTo(NavigationContext navigationContext)
		{
			var subMenuRegion = regionManager.Regions["SubMenuRegion"];
			var id = navigationContext.Parameters["id"]?.ToString();

			// Publishes MenuId.History through UpdateSelectedCategory each time this list is
			// navigated to.
			events.GetEvent<UpdateSelectedCategory>().Publish(MenuId.History);

			SelectedItem = null;

			IsBusy = true;

			await Task.Run(() =>
			{
				// The provider must exist before OnFilterChanged runs, because that method updates
				// it.
				provider = new PagedConversationProvider(client.RemoteRepository, new ObservableCollection<ExtendedConversation>(), Converter);
				// OnFilterChanged is async void, so the awaited task can finish before the load
				// does; that method clears IsBusy itself when it completes.
				OnFilterChanged(service.GetDefaultFilter());
			});

			if (id != null)
			{
				var parm = new NavigationParameters();
				// The id is passed on to the filter view, which turns it into a participant name
				// and publishes the filter again.
				parm.Add("id", id);
				subMenuRegion.RequestNavigate("ConversationFilterView", parm);
			}
			else
			{
				subMenuRegion.RequestNavigate("ConversationFilterView");
			}

			IsBusy = false;
		}

		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Returning true lets Prism reuse this instance for later navigations.
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
			// The search highlight is held in a static, so it is cleared on leaving, along with
			// the search text.
			TextToInlines.CurrentFilter = null;
			SearchText = null;
			PrismHelper.ClearIfOutOfContext(regionManager.Regions["SubMenuRegion"], "ConversationListView", navigationContext);
		}

		#endregion INavigationAware
	}
}
