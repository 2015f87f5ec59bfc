using System;

namespace Bravinex.Communicator.Infrastructure.Model.Abstract
{
    /// <summary>
    /// Start and End are set independently; nothing here requires End to come after Start.
    /// </summary>
    public interface IAppointment
    {
        DateTime End { get; set; }
        DateTime Start { get; set; }
        string Title { get; set; }
        /// <summary>
        /// Determines if appointment is editable. It can be changed for creator.
        /// </summary>
        bool IsEditable { get; }

        /// <summary>
        /// Determines if details of the appointment can be shown to the user
        /// </summary>
        bool AreDetailsViewable { get; }
    }
}
