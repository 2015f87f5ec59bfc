/*
 * Holds the user list's search text and grouping mode, and broadcasts both through UserFilterEvent
 * whenever either one is set. Listeners always receive the full pair, the current text plus the
 * grouping, in one UserFilter. The grouping is stored as an int that casts to UserFilter.Grouping.
 * Selected0 to Selected3 expose it as four booleans for toggle buttons.
 */
using System.Windows.Input;
using static Bravinex.Communicator.Infrastructure.Events.UserEvents;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class UserFilterVM : BindableBase
    {
        private string text;
        private IEventAggregator events;
        private int selectedGrouping;

        public int SelectedGrouping
        {
            get
            {
                return this.selectedGrouping;
            }
            set
            {
                // Publishes even when the value did not change, since the SetProperty result is
                // not checked.
                this.SetProperty(ref this.selectedGrouping, value, nameof(SelectedGrouping));
                this.events.GetEvent<UserFilterEvent>().Publish(new UserFilter(this.text, (UserFilter.Grouping)value));

                // Selected0 to Selected3 are computed, so all four are raised to update every
                // toggle.
                this.RaisePropertyChanged(nameof(Selected0));
                this.RaisePropertyChanged(nameof(Selected1));
                this.RaisePropertyChanged(nameof(Selected2));
                this.RaisePropertyChanged(nameof(Selected3));
            }
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.SetProperty(ref this.text, value, nameof(Text));
                this.events.GetEvent<UserFilterEvent>().Publish(new UserFilter(value, (UserFilter.Grouping)this.selectedGrouping));
            }
        }

        public ICommand SearchCommand { get; set; }

        public ICommand ResetCommand { get; set; }

        public ICommand SelectGroupingCommand { get; set; }

        public bool Selected0 { get { return this.SelectedGrouping == 0; } }

        public bool Selected1 { get { return this.SelectedGrouping == 1; } }

        public bool Selected2 { get { return this.SelectedGrouping == 2; } }

        public bool Selected3 { get { return this.SelectedGrouping == 3; } }

        public UserFilterVM(IEventAggregator events)
        {
            this.events = events;
            // Starting with empty text means early publications carry an empty string, not null.
            this.text = "";
            this.SelectGroupingCommand = new DelegateCommand<string>(this.SelectGrouping);

            // Clearing Text publishes a new filter with the current grouping.
            this.ResetCommand = new DelegateCommand(() => this.Text = "");
        }

        private void SelectGrouping(string group)
        {
            // A null or unknown name falls back to Organisation, and "Tree" maps to Both.
            var select = UserFilter.Grouping.Organisation;
            if (group == "Name") select = UserFilter.Grouping.Name;
            if (group == "Status") select = UserFilter.Grouping.Status;
            if (group == "Tree") select = UserFilter.Grouping.Both;

            this.SelectedGrouping = (int)select;
            this.events.GetEvent<UserFilterEvent>().Publish(new UserFilter(this.text, select));
        }
    }
}
