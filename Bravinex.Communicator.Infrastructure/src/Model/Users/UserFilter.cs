namespace Bravinex.Communicator.Infrastructure.Model.Users
{
    public class UserFilter
    {
        /// <summary>
        /// The values are the server's DefaultUserListView (0 groups, 1 status, 2 no grouping,
        /// 3 unit tree) and the index of the toggles in the filter bar. The names after Tree are
        /// other names the client uses for the same four values.
        /// </summary>
        public enum Grouping
        {
            GroupName,
            Status,
            None,
            Tree,
            Organisation = GroupName,
            Name = None,
            OU = Tree,
            Both = Tree
        }

        /// <summary>
        /// With no arguments the filter has no text and groups by group name.
        /// </summary>
        public UserFilter(string text = null, Grouping grouping = Grouping.GroupName)
        {
            this.Text = text;
            this.SelectedGrouping = grouping;
        }

        public string Text { get; set; }

        public Grouping SelectedGrouping { get; set; }
    }
}
