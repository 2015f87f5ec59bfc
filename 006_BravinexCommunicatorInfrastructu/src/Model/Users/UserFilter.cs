namespace Bravinex.Communicator.Infrastructure.Model.Users
{
    public class UserFilter
    {
        public enum Grouping
        {
            GroupName,
            Status,
            None,
            Tree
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
