/*
 * Edits a single ConversationFilter and publishes it through ConversationFilterEvent so that
 * subscribers can reload their conversations. Each property reads and writes the filter directly.
 * Only Text publishes on every change, while the dates and participants wait for FilterCommand.
 * Reset swaps in a fresh filter, and navigating here with an "id" fills Participants with that
 * user's display name and publishes.
 */
using static Bravinex.Communicator.Infrastructure.Events.ConversationEvents;
using static Bravinex.Communicator.Infrastructure.Events.MenuEvents;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Windows.Input;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
	public class ConversationFilterVM : BindableBase, INavigationAware
	{
		private IEventAggregator events;
		private ConversationFilter filter;
		private UserService service;

		public DateTime? DateFrom
		{
			get { return filter.DateFrom; }
			set
			{
				filter.DateFrom = value;
				OnPropertyChanged("DateFrom");
			}
		}

		public DateTime? DateTo
		{
			get { return filter.DateTo; }
			set
			{
				filter.DateTo = value;
				OnPropertyChanged("DateTo");
			}
		}

		public string Participants
		{
			get { return filter.Participants; }
			set
			{
				filter.Participants = value;
				OnPropertyChanged("Participants");
			}
		}

		public string Text
		{
			get { return filter.Text; }
			set
			{
				filter.Text = value;
				OnPropertyChanged("Text");
				// Publishes on every change of Text, so text search applies without the filter
				// command.
				Filter();
			}
		}

		public ICommand FilterCommand
		{
			// A new RelayCommand is built on each read of the property.
			get { return new RelayCommand(Filter); }
		}

		private void Filter()
		{
			// The field itself is published, so subscribers receive the same object this view
			// model keeps editing until Reset replaces it.
			events.GetEvent<ConversationFilterEvent>().Publish(filter);
		}

		public ICommand ResetCommand
		{
			get { return new RelayCommand(Reset); }
		}

		private void Reset()
		{
			// The properties read straight from the field, so all four names must be raised after
			// replacing it or the bound controls show the old values.
			filter = new ConversationFilter(null);
			OnPropertyChanged("DateFrom");
			OnPropertyChanged("DateTo");
			OnPropertyChanged("Participants");
			OnPropertyChanged("Text");
			Filter();
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			if (navigationContext.Parameters["id"] != null)
			{
				var id = navigationContext.Parameters["id"].ToString();
				// An unknown id sets Participants to null, and the filter is still published.
				Participants = service.GetUser(id)?.DisplayName;
				Filter();
			}
		}

		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Returning false makes Prism create a new instance for each navigation instead of
			// reusing this one.
			return false;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		public ConversationFilterVM(IEventAggregator events, UserService service)
		{
			this.events = events;
			this.service = service;
			filter = new ConversationFilter(null);
		}
	}
}
