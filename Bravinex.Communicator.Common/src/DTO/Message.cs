using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// A conversation message as clients see it. The derived kinds are known types, so a contract
    /// typed as Message can carry any of them.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TextMessage))]
    [KnownType(typeof(SystemMessage))]
    [KnownType(typeof(DownloadTicket))]
    [KnownType(typeof(InvitationMessage))]
    [KnownType(typeof(ConversationEndedMessage))]
    public class Message : INotifyPropertyChanged
    {
        public Message()
        {
        }

        /// <summary>
        /// Copies the entity's fields; the author is carried by its id only.
        /// </summary>
        public Message(EFMessage message)
        {
            MessageId = message.MessageId;
            AuthorId = message.Author_UserId ?? message.Author?.UserId;
            Date = message.Date;
            Status = message.Status;
            Text = message.Text;
        }

        /// <summary>
        /// Builds the DTO kind that matches the entity kind: download tickets and invitations keep
        /// their own data, every other message becomes a plain Message.
        /// </summary>
        public static Message FromEntity(EFMessage message)
        {
            switch (message)
            {
                case null:
                    return null;
                case EFDownloadTicket ticket:
                    return new DownloadTicket(ticket);
                case EFInvitationMessage invitation:
                    return new InvitationMessage(invitation);
                default:
                    return new Message(message);
            }
        }

        [DataMember]
        public int MessageId { get; set; }

        [DataMember]
        public string AuthorId { get; set; }

        /// <summary>
        /// UTC, as the server stamps it.
        /// </summary>
        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public MessageStatus Status { get; set; }

        [DataMember]
        public string Text { get; set; }

        /// <summary>
        /// Set on the client for its own messages; not sent.
        /// </summary>
        public bool IsMine { get; set; }

        /// <summary>
        /// Short date and time text the client fills for display; not sent.
        /// </summary>
        public string TimeShort { get; set; }

        /// <summary>
        /// Date converted to local time and formatted as 24-hour time, without the date part.
        /// </summary>
        public string Time
        {
            get
            {
                return TimeZone.CurrentTimeZone.ToLocalTime(Date).ToString("HH:mm:ss");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
