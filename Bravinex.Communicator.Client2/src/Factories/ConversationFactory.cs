/*
 * Builds one placeholder conversation view model when the class is first used and returns that
 * same shared instance on every GetPlaceholder call. It carries int.MinValue as its id,
 * DateTime.MinValue as its start time, and the PleaseWait application resource as its last
 * message.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace Bravinex.Communicator.Client2.Factories
{
    public class ConversationFactory
    {
        private static ConversationVM placeholder;

        /// <summary>
        /// The static constructor reads Application.Current.Resources. Application.Current must
        /// therefore exist before this type is first touched. If it is null, the lookup throws and
        /// the type fails to initialize.
        /// </summary>
        static ConversationFactory()
        {
            List<User> users = new List<User>();
            users.Add(new User { DisplayName = "Ładuję", Name="czekaj" });

            placeholder = new ConversationVM(new ExtendedConversation
                (
                    new Conversation
                    {
                        ConversationId = int.MinValue,
                        LastMessage = (string)Application.Current.Resources["PleaseWait"],
                        TimeStarted = DateTime.MinValue,
                        ParticipantsIds = users.Select(u => u.UserId).ToList(),
                    }, (UserService)null), null, false, null
            );
        }

        /// <summary>
        /// Callers all share one object, so changes to it show up everywhere it is displayed.
        /// </summary>
        public static ConversationVM GetPlaceholder() 
        {
            return placeholder;
        }

    }
}
