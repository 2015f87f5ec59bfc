/*
 * List-style schedule that collects appointments into one private collection and exposes it
 * through a FilterableList built with the StartDateShort and Start property names.
 */
using Bravinex.Communicator.Client2.ViewModel.Calendars.Controls;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class ListScheduleViewModel : ScheduleViewModel
    {
        public ListScheduleViewModel( IEventAggregator eventAggregator) : base(eventAggregator)
        {
            appointments = new RangeEnabledObservableCollection<BravinexAppointmentViewModel>();
            // Callers bind to Appointments, which wraps the private collection that Reset and
            // AddAppointments change.
            Appointments = new FilterableList<BravinexAppointmentViewModel>(appointments, nameof(BravinexAppointmentViewModel.StartDateShort),
                nameof(BravinexAppointmentViewModel.Start));
        }

        private  RangeEnabledObservableCollection<BravinexAppointmentViewModel> appointments { get; }

        public FilterableList<BravinexAppointmentViewModel> Appointments { get; }

        /// <summary>
        /// Empties the collection so the next AddAppointments starts from nothing.
        /// </summary>
        public void Reset()
        {
            appointments.Clear();
        }

        /// <summary>
        /// Every item must really be a BravinexAppointmentViewModel; Cast throws
        /// InvalidCastException on the first one that is not.
        /// </summary>
        public void AddAppointments(IEnumerable<ApointmentViewModel> appointments)
        {
            this.appointments.InsertRange(appointments.Cast<BravinexAppointmentViewModel>());
        }
    }
}
