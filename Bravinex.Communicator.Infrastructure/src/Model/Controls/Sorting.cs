namespace Bravinex.Communicator.Infrastructure.Model.Controls
{
    /// <summary>
    /// One sort key of a FilterableList: the property of the items to sort by, and the direction.
    /// </summary>
    public class Sorting
    {
        public Sorting(string propertyName, bool descending = false)
        {
            this.PropertyName = propertyName;
            this.Descending = descending;
        }

        public string PropertyName { get; private set; }

        public bool Descending { get; private set; }
    }
}
