/*
 * Turns a Prism NavigationContext into one typed parameter object through a single static call.
 * For readonly, refreshOnly and startConference only the key's presence counts, so any non-null
 * value, even false, sets the flag. The conversation value is read with a safe cast, so a value of
 * another type gives null. ConversationId and UsersIds stay null unless their keys are present.
 */
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;
using Bravinex.Communicator.Client2.ViewModel.Messages;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public class ActiveConversationParameters
    {
        public ExtendedConversation Conversation { get; set; }

        public bool IsReadOnly { get; private set; }

        public bool RefreshOnly { get; private set; }

        public bool StartConference { get; private set; }

        public int? ConversationId { get; private set; }

        public List<string> UsersIds { get; private set; }

        public static ActiveConversationParameters FromNavigation(NavigationContext navigationContext)
        {
            var parameters = new ActiveConversationParameters();

            parameters.Conversation = navigationContext.Parameters["conversation"] as ExtendedConversation;
            parameters.IsReadOnly = navigationContext.Parameters["readonly"] != null;
            parameters.RefreshOnly = navigationContext.Parameters["refreshOnly"] != null;
            parameters.StartConference = navigationContext.Parameters["startConference"] != null;

            if (navigationContext.Parameters["id"] != null)
            {
                // The value is parsed from its string form, so 42 or "42" both give 42, while a
                // non-numeric value throws FormatException.
                parameters.ConversationId = int.Parse(navigationContext.Parameters["id"].ToString());
            }

            if (navigationContext.Parameters["userIds"] != null)
            {
                // This is a hard cast, so a userIds value of another type throws
                // InvalidCastException instead of yielding null.
                parameters.UsersIds = (List<string>)navigationContext.Parameters["userIds"];
            }

            return parameters;
        }
    }
}
