/*
 * Holds the input for a new helpdesk problem: a category, a topic and a user, with an optional
 * message list and user list. Each of the three selection setters re-runs Validate, which sets
 * IsValid only when the topic has non-whitespace text and both a category and a user are chosen.
 * The constructors chain, each building on the simpler one, and the first category is preselected.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.ITManagerHelpdesk;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Bravinex.Communicator.Client2.ViewModel.Controls
{
    public class CreateHelpdeskProblemVM : BindableBase
    {
        private bool isValid;

        public ObservableCollection<ITMHelpdeskCategory> Categories { get; private set; }
        /// <summary>
        /// Null unless one of the constructors that take messages is used.
        /// </summary>
        public ObservableCollection<Message> Msgs { get; private set; }

        public CreateHelpdeskProblemVM(List<ITMHelpdeskCategory> categories)
        {
            Categories = new ObservableCollection<ITMHelpdeskCategory>(categories);
            SelectedCategory = Categories.FirstOrDefault();
        }
        public CreateHelpdeskProblemVM(List<ITMHelpdeskCategory> categories, List<Message> msgs) : this(categories)
        {
            Msgs = new ObservableCollection<Message>(msgs);
        }
        public CreateHelpdeskProblemVM(List<ITMHelpdeskCategory> categories, List<Message> msgs, List<ExtendedUser> users, string selectedUserId) : this(categories, msgs)
        {
            Users = new ObservableCollection<ExtendedUser>(users);
            // A user is preselected only if one has the given id; otherwise SelectedUser stays
            // null and IsValid stays false.
            SelectedUser = users.FirstOrDefault(u => u.UserId == selectedUserId);
        }

        private ITMHelpdeskCategory selectedCategory;
        private string topic;
        private ExtendedUser selectedUser;

        /// <summary>
        /// Null when either of the two shorter constructors is used, so then no user can be
        /// preselected.
        /// </summary>
        public ObservableCollection<ExtendedUser> Users { get; set; }

        public bool IsValid
        {
            get { return isValid; }
            set { SetProperty(ref isValid, value); }
        }

        public ITMHelpdeskCategory SelectedCategory
        {
            get { return selectedCategory; }
            set
            {
                SetProperty(ref selectedCategory, value);
                // Validate runs even when SetProperty reports no change, so IsValid is always
                // recomputed from all three fields.
                Validate();
            }
        }

        public string Topic
        {
            get { return topic; }
            set
            {
                SetProperty(ref topic, value);
                Validate();
            }
        }

        public ExtendedUser SelectedUser
        {
            get { return selectedUser; }
            set
            {
                SetProperty(ref selectedUser, value);                
                Validate();
            }
        }

        public void Validate()
        {
            bool ok = true;

            // Whitespace counts as empty, so a topic of "   " makes the form invalid.
            if (string.IsNullOrWhiteSpace(topic))
                ok = false;

            if (selectedCategory == null)
                ok = false;

            if (selectedUser == null)
                ok = false;

            IsValid = ok;
        }
    }
}
