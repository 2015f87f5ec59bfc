/*
 * Payload types and Prism events for incoming notifications: messages, typing, statements,
 * download tickets, membership and conference changes, status updates, voice and video data,
 * appointment changes and session end. The small structs pair a conversation or user id with the
 * received value so one PubSubEvent argument carries both. Being value types, each subscriber gets
 * its own copy of the struct, though reference members such as Message or the payload array stay
 * shared.
 */
using Bravinex.Communicator.Common;
using Prism.Events;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;

namespace Bravinex.Communicator.Infrastructure.Events
{
    /// <summary>
    /// Intent represents an intention or an attempt to perform an action.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Intent<T>
    {
        /// <summary>
        /// Stores name and value unchanged; there is no check for a null or empty name.
        /// </summary>
        public Intent(string name, T value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public T Value { get; }
    }

    /// <summary>
    /// Private setters make the struct read-only after construction; default(ConversationMessage)
    /// has ConversationId 0 and a null Message.
    /// </summary>
    public struct ConversationMessage
    {
        public ConversationMessage(int conversationId, Message message)
        {
            ConversationId = conversationId;
            Message = message;
        }

        public int ConversationId { get; private set; }

        public Message Message { get; private set; }
    }

    public struct ConversationUser
    {
        public ConversationUser(int conversationId, string userId)
        {
            ConversationId = conversationId;
            UserId = userId;
        }

        public int ConversationId { get; private set; }
        public string UserId { get; private set; }
    }

    public struct UserTyping
    {
        public UserTyping(int conversationId, string userId)
        {
            ConversationId = conversationId;
            UserId = userId;
        }

        public int ConversationId { get; private set; }
        public string UserId { get; private set; }
    }

    public struct UserStatus
    {
        public UserStatus(string userId, Status status)
        {
            UserId = userId;
            Status = status;
        }

        public string UserId { get; private set; }
        public Status Status { get; private set; }
    }

    public struct UserText
    {
        public UserText(string userId, string text)
        {
            UserId = userId;
            Text = text;
        }

        public string UserId { get; private set; }
        public string Text { get; private set; }
    }

    public struct ConversationPayload
    {
        public ConversationPayload(int conversationId, string authorId, byte[] payload)
        {
            ConversationId = conversationId;
            AuthorId = authorId;
            Payload = payload;
        }

        public int ConversationId { get; private set; }
        public string AuthorId { get; private set; }
        /// <summary>
        /// Unlike the other members, Payload has a public setter, but since this is a struct,
        /// assigning it changes only the local copy, not what other subscribers received.
        /// </summary>
        public byte[] Payload { get; set; }
    }

    /// <summary>
    /// Both properties are publicly settable; ChangeType tells subscribers which kind of CRUD
    /// change the appointment went through.
    /// </summary>
    public struct AppointmentChangedPayload
    {
        public AppointmentChangedPayload(AppointmentDTO appointment, CRUDChangeType changeType)
        {
            Appointment = appointment;
            ChangeType = changeType;
        }

        public AppointmentDTO Appointment { get; set; }
        public CRUDChangeType ChangeType { get; set; }
    }

    public class ConversationStartedEvent : PubSubEvent<Conversation>
    {
    }

    public class MsgRecievedEvent : PubSubEvent<ConversationMessage>
    {
    }


    public class UserTypingEvent : PubSubEvent<UserTyping>
    {
    }

    public class StatementRecievedEvent : PubSubEvent<Statement>
    {
    }

    public class TicketRecievedEvent : PubSubEvent<DownloadTicket>
    {
    }

    public class JoinedConversationEvent : PubSubEvent<ConversationUser>
    {
    }

    public class LeftConversationEvent : PubSubEvent<ConversationUser>
    {
    }

    public class ConferenceStartedEvent : PubSubEvent<ConversationUser>
    {
    }

    /// <summary>
    /// Carries only a string, not a ConversationUser like the other conference events.
    /// </summary>
    public class ConferenceEndedEvent : PubSubEvent<string>
    {
    }

    public class JoinedConferenceEvent : PubSubEvent<ConversationUser>
    {
    }

    public class LeftConferenceEvent : PubSubEvent<ConversationUser>
    {
    }

    public class StatusChangedEvent : PubSubEvent<UserStatus>
    {
    }

    public class StatusTextChangedEvent : PubSubEvent<UserText>
    {
    }

    /// <summary>
    /// Voice and video share ConversationPayload; the raw bytes are passed on uninterpreted.
    /// </summary>
    public class VoiceRecievedEvent : PubSubEvent<ConversationPayload>
    {
    }

    public class VideoRecievedEvent : PubSubEvent<ConversationPayload>
    {
    }

    /// <summary>
    /// The object payload carries no type, so subscribers cannot rely on any particular value.
    /// </summary>
    public class SessionTerminatedEvent : PubSubEvent<object>
    {
    }

    public class AppointmentChangedEvent : PubSubEvent<AppointmentChangedPayload>
    {
    }
}
