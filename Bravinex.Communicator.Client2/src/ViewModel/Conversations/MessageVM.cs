/*
 * Wraps a Message for display in a conversation. Text and Status are copied from the model at
 * construction and then kept here, while Id, Time, Date and IsMine read the model directly; Date
 * and IsMine also write to it. When a UserService is given and the message has an author id,
 * UserFactory creates the author's view model, and IsMine is set by comparing the author with the
 * signed-in user. Dispose releases the author view model and drops the model reference.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Infrastructure.Service;
using Unity;
using System;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Files;


namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public class MessageVM : BindableBase, IDisposable, ISelectable
    {
        Message model;
        string timeShort;

        public int Id => model.MessageId;

        string text;
        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        public string Time => model.Time;

        /// <summary>
        /// Formatted with the current culture's long date pattern.
        /// </summary>
        public string DateShort => Date.ToString("D");

        public string TimeShort
        {
            get { return timeShort; }
            // Raises a change notification on every assignment, even for an equal value.
            set { timeShort = value; RaisePropertyChanged(); }
        }

        public DateTime Date
        {
            get => model.Date;
            set
            {
                model.Date = value;
                OnPropertyChanged();
            }
        }

        public bool IsMine
        {
            get => model.IsMine;
            set
            {
                model.IsMine = value;
                OnPropertyChanged(() => IsMine);
            }
        }

        bool isVisible = true;
        public bool IsVisible
        {
            get => isVisible;
            set => SetProperty(ref isVisible, value);
        }

        bool isReaded;
        public bool IsReaded
        {
            get => isReaded;
            set => SetProperty(ref isReaded, value);
        }

        bool notStatcked;
        public bool NotStacked
        {
            get => notStatcked;
            set => SetProperty(ref notStatcked, value);
        }

        UserVM author;
        public UserVM Author
        {
            get => author;
            set => SetProperty(ref author, value);
        }

        MessageStackType stackType;
        public MessageStackType StackType
        {
            get => stackType;
            set => SetProperty(ref stackType, value);
        }

        bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        bool justAdded;
        public bool JustAdded
        {
            get => justAdded;
            set => SetProperty(ref justAdded, value);
        }

        MessageStatus status;
        public MessageStatus Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }

        /// <summary>
        /// Starts empty; nothing in this class fills it.
        /// </summary>
        public ObservableCollection<UserVM> Readings { get; set; } = new ObservableCollection<UserVM>();

        public MessageVM(Message model, UserService service = null)
        {
            this.model = model;
            text = model?.Text;
            status = model.Status;
            TimeShort = model.TimeShort;

            if (service != null && model.AuthorId != null)
            {
                // Assigned to the field, so no change notification is raised during construction.
                author = UserFactory.Instance.Create(service.GetUser(model.AuthorId));
                // The comparison is by user id, so a message by the signed-in user is marked as
                // its own; without a service, IsMine keeps the model's value.
                IsMine = service.GetMyself().UserId == author.Id;
            }                
        }

        /// <summary>
        /// Checks the model's runtime type, so subclasses of TextMessage also count.
        /// </summary>
        public bool IsTextMessage() => model is TextMessage;

        public void Dispose()
        {
            author?.Dispose();
            model = null;
        }
    }
}
