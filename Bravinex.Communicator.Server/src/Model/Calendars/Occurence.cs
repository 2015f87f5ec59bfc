using System;

namespace Bravinex.Communicator.Server.Model.Calendars
{
    /// <summary>
    /// One day on which a recurring appointment takes place.
    /// </summary>
    public class Occurence
    {
        public Occurence(DateTime date, int index)
        {
            Date = date;
            Index = index;
        }

        /// <summary>
        /// The day, at midnight; the appointment adds its own time of day.
        /// </summary>
        public DateTime Date { get; }

        /// <summary>
        /// Position in the whole series, 0 for its first day. Changing it does not change the
        /// numbers the generator gives the occurences after it.
        /// </summary>
        public int Index { get; set; }
    }
}
