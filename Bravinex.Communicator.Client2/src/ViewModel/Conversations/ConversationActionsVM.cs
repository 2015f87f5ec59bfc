/*
 * Backs a view that shows one conversation, its participant, whether that conversation has started
 * and whether the local user has helpdesk rights. Current is set along two paths. A SelectedEvent
 * from the event aggregator uses the repository's copy of the conversation if there is one, and
 * the event payload otherwise. Navigation with a "participants" list of user ids builds a new
 * conversation authored by the local user. KeepAlive returning true keeps this instance in its
 * region between navigations.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO;
using static Bravinex.Communicator.Infrastructure.Events.ConversationEvents;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Client2.Factories;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using MaterialDesignThemes.Wpf;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
	public class ConversationActionsVM : BindableBase, IRegionMemberLifetime, INavigationAware
	{
		private ConversationVM current;
		private HelpdeskService helpdeskService;
		private ParticipantVM participant;
		private UserService userService;
		private ConversationRepository conversationRepository;

		public ConversationActionsVM(IEventAggregator aggregator, UserService userService, ConversationRepository conversationRepository, HelpdeskService helpdeskService)
		{
			this.userService = userService;
			this.conversationRepository = conversationRepository;
			this.helpdeskService = helpdeskService;
			// Read once here; the private setter is not used anywhere else in this class, so later
			// changes to the user's rights are not picked up.
			HasHelpdeskRights = userService.GetMyself().HelpdeskRights;

			aggregator.GetEvent<SelectedEvent>().Subscribe(OnConversationChanged);
		}

		public ConversationVM Current
		{
			get { return current; }
			set
			{
				SetProperty(ref current, value);
				// HasStarted is computed from Current and has no backing field, so it must be
				// raised by hand here or bindings keep its old value.
				RaisePropertyChanged("HasStarted");
			}
		}

		/// <summary>
		/// A null Current, or a LastInteractionTime equal to default(DateTime), yields false; any
		/// later time yields true.
		/// </summary>
		public bool HasStarted => (Current?.LastInteractionTime ?? default(DateTime)) > default(DateTime);

		public bool HasHelpdeskRights { get; private set; }

		public bool KeepAlive
		{
			get { return true; }
		}

		public ParticipantVM Participant
		{
			get { return participant; }
			set { SetProperty(ref participant, value); }
		}

		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			// Navigation without a List<string> under "participants" leaves Current and
			// Participant as they were.
			if (navigationContext.Parameters["participants"] is List<string> ids)
			{
				var users = userService.GetUsersByIds(ids);
				Participant = ParticipantFactory.Instance.Create(users.ToList());

				var conv = new Conversation()
				{
					AuthorId = userService.MyId,
					ParticipantsIds = new List<string>()
				};
				// ParticipantsIds is filled with the UserId of each user the service returns, not
				// copied from the ids parameter.
				var users1 = userService.GetUsersByIds(ids);
				users1?.ToList()?.ForEach(p => conv.ParticipantsIds.Add(p.UserId));

				var model = new ExtendedConversation(conv, userService);
				Current = new ConversationVM(model, userService);
			}
		}

		private void OnConversationChanged(ExtendedConversation conversation)
		{
			if (conversation != null)
			{
				// The repository copy is preferred; the event payload is wrapped only when the
				// repository has none.
				var conv = conversationRepository.GetConversation(conversation.ConversationId);
				if (conv != null)
				{
					Current = new ConversationVM(conv, userService);
				}
				else
				{
					Current = new ConversationVM(conversation, userService);
				}
				Participant = Current.Participant;
			}
			else
			{
				// Participant is not cleared here and keeps the last conversation's value.
				Current = null;
			}
		}
	}
}
