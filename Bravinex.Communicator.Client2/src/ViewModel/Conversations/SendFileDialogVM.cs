/*
 * Holds the file messages listed in the send-file dialog.
 */
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Client2.ViewModel.Messages;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;


namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public class SendFileDialogVM:BindableBase
    {
        public ObservableCollection<SendFileMessageVM> Messages { get; set; }

        public SendFileDialogVM(IEnumerable<SendFileMessage> messages)
        {            
            // MessageFactory turns each message into a view model once, at construction, because
            // ToList runs the query right away. Cast throws if the factory returns anything other
            // than a SendFileMessageVM. An empty input gives an empty list.
            var msgs = messages.Select(MessageFactory.Instance.Create).Cast<SendFileMessageVM>().ToList();
            Messages = new ObservableCollection<SendFileMessageVM>(msgs);
        }
    }
}
