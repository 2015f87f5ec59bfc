/*
 * Presents a set of users as a single group participant, named by joining their display names with
 * ", ". For three users the label texts read "<GroupConversation resource> (3)".
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class GroupVM : ParticipantVM
    {
        public ObservableCollection<ExtendedUser> Users { get; set; } 
        public GroupVM(List<ExtendedUser> users)
        {
            Users = new ObservableCollection<ExtendedUser>(users);
        }

        public override string DisplayName
        {
            get { return string.Join(", ", Users.Select(u => u.DisplayName)); }
        }

        public string BottomText => $"{(string)Application.Current.Resources["GroupConversation"]} ({Users.Count})";

        public string GroupText => $"{(string)Application.Current.Resources["GroupConversation"]} ({Users.Count})";
    }
    
}
