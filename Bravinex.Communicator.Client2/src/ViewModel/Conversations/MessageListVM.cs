/*
 * Holds a conversation's message view models and keeps the on-screen list scrolled to its end.
 * Initialize builds a fresh ObservableMessages, wraps it for filtering and announces both. The add
 * methods append to the current collection and post a scroll request. The ListBox used for
 * scrolling arrives through ControlLoadedCommand and is kept in a static property, so every
 * instance shares the one most recently loaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Messages;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Prism.Commands;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public class MessageListVM : BindableBase
    {
        public ObservableMessages Messages { get; set; }
        public FilterableList<MessageVM> Filterable { get; set; }

        public DelegateCommand<ListBox> ControlLoadedCommand { get; set; }
        public static ListBox MsgListbox { get; internal set; }

        /// <summary>
        /// After this, the add and remove methods do nothing, since they reach Messages through
        /// null-conditional calls.
        /// </summary>
        public void OnUnloaded()
        {
            this.Messages.Clear();
            this.Messages = null;
        }

        public MessageListVM()
        {
            ControlLoadedCommand = new DelegateCommand<ListBox>(OnControlLoaded);
        }

        private void OnControlLoaded(ListBox obj)
        {
            if (obj != null)
            {
                MsgListbox = obj;
            }
        }

        /// <summary>
        /// Messages go through AddMessage one at a time, so each one gets its stacking and time
        /// label; a null list gives an empty collection.
        /// </summary>
        public void Initialize(List<Message> messages)
        {
            ObservableMessages msgs = new ObservableMessages();

            if (messages != null)
            {
                foreach (var msg in messages)
                {
                    msgs.AddMessage(MessageFactory.Instance.Create(msg));
                }
            }

            Messages = msgs;

            Filterable = new FilterableList<MessageVM>(this.Messages);

            RaisePropertyChanged("Messages");
            RaisePropertyChanged("Filterable");

            this.ScroolView();
        }

        /// <summary>
        /// Adds in bulk without marking JustAdded and without scrolling.
        /// </summary>
        public void AddMessages(List<Message> messages)
        {
            this.Messages?.AddMessages(messages?.ConvertAll(msg => MessageFactory.Instance.Create(msg)));
        }

        public void AddMessage(Message message)
        {
            MessageVM messageVM = MessageFactory.Instance.Create(message);
            messageVM.JustAdded = true;

            this.Messages?.AddMessage(messageVM);

            this.ScroolView();
        }

        /// <summary>
        /// Uses the collection's plain Add, so unlike the Message overload, no stacking or time
        /// label is computed for this item.
        /// </summary>
        public void AddMessage(MessageVM vm)
        {
            vm.JustAdded = true;

            this.Messages?.Add(vm);
            this.ScroolView();
        }

        public void RemoveMessage(MessageVM vm)
        {
            this.Messages?.Remove(vm);
        }

        private void ScroolView()
        {
            // Runs on the UI thread at Background priority, after pending layout, and scrolls the
            // ListBox's last item into view. It does nothing if no ListBox has loaded or the list
            // is empty.
            ThreadContext.RunOnUIThread(() =>
            {
                if (MsgListbox == null) return;

                var n = MsgListbox.Items.Count;
                if (n == 0) return;

                var item = MsgListbox.Items[n - 1];
                if (item != null)
                    MsgListbox.ScrollIntoView(item);
            }, DispatcherPriority.Background);
        }
    }

    public class SearchableMessageListVM : MessageListVM
    {
        private int searchText;


        public SearchableMessageListVM(Infrastructure.Service.UserService service)
        {
        }

        public int SearchText
        {
            get { return this.searchText; }
            set { SetProperty(ref this.searchText, value); }
        }
    }

    public class MessageListVM_DT : MessageListVM
    {
        /// <summary>
        /// Loads a message list from an XML file, registering the user and message types the
        /// serializer needs, and passes it to Initialize, which replaces the collection set just
        /// above.
        /// </summary>
        public MessageListVM_DT()
        {
            this.Messages = new ObservableMessages();

            var msgs = new Common.Tools.XMLSerializer<List<Message>>(@"C:\msgs.xml",
                typeof(User), typeof(LocalUser), typeof(DomainUser), typeof(Message))
                .Load();

            Initialize(msgs);
        }
    }
}
