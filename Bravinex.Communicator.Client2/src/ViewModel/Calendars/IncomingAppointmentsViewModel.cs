/*
 * Shows a list of incoming appointments and lets the user discard them one at a time or all
 * together. Each discard records the status through the calendar service, removes the item from
 * the backing collection, and closes the hosting window once that collection is empty. Commands
 * that act on a single item are enabled only while an appointment is selected, and the selection
 * setter re-queries them whenever the selection changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using Bravinex.Communicator.Client2.Views.Calendars;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class IncomingAppointmentsViewModel : BindableBase
    {
        #region Properties
        public FilterableList<BravinexAppointmentViewModel> Appointments { get; }
        public DelegateCommand<string> DelayCommand { get; }
        public DelegateCommand DiscardAllCommand { get; }
        public DelegateCommand DiscardCommand { get; }
        public bool IsSelected { get { return selectedAppointment != null; } }

        public BravinexAppointmentViewModel SelectedAppointment
        {
            get { return selectedAppointment; }
            set
            {
                // SetProperty returns true only when the value actually changes, so the commands
                // and IsSelected are refreshed only then.
                if (SetProperty(ref selectedAppointment, value))
                {
                    DiscardCommand.RaiseCanExecuteChanged();
                    DelayCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }
        #endregion

        #region Variables 
        ObservableCollection<BravinexAppointmentViewModel> appointments;
        BravinexAppointmentViewModel selectedAppointment;
        CalendarService service;
        #endregion

        #region Constructor
        public IncomingAppointmentsViewModel()
        {

        }

        public IncomingAppointmentsViewModel(IEnumerable<Appointment> appointments, IEventAggregator eventAggregator, CalendarService service)
        {
            this.service = service;

            DiscardCommand = new DelegateCommand(Discard, () => SelectedAppointment != null);
            DiscardAllCommand = new DelegateCommand(DiscardAll, () => appointments.Any());
            DelayCommand = new DelegateCommand<string>(Delay, d => SelectedAppointment != null);


            var viewModels = appointments.ToList().ConvertAll(a => new BravinexAppointmentViewModel(a, eventAggregator));

            this.appointments = new ObservableCollection<BravinexAppointmentViewModel>(viewModels);
            // The list is built over this.appointments, the same collection that later removals
            // act on; Start and StartDateShort are passed as property names.
            Appointments = new FilterableList<BravinexAppointmentViewModel>(this.appointments, "StartDateShort", "Start", false, false, null, false, null);
            // The first appointment is preselected so Discard and Delay are enabled as soon as the
            // view opens. With no appointments the selection stays null.
            SelectedAppointment = this.appointments.FirstOrDefault();
        }
        #endregion

        #region Private methods
        void Delay(string delay)
        {

        }

        void Discard()
        {
            // The status is sent using the selected appointment's model id before the item leaves
            // the collection.
            UpdateSelectedStatus(DiscardStatus.Discarded);
            RemoveSelectedAndCloseIfEmpty();
        }

        void DiscardAll()
        {
            // Each pass selects the current first item and discards it, so the count drops by one
            // per pass and the loop ends when the collection is empty. The service is called once
            // per appointment.
            while (appointments.Count > 0)
            {
                SelectedAppointment = appointments.FirstOrDefault();
                Discard();
            }
        }
        void RemoveSelectedAndCloseIfEmpty()
        {
            appointments.Remove(SelectedAppointment);
            if (appointments.Count == 0)
                Application.Current.Windows.OfType<IncomingAppointmentsWindow>().First().Close();
        }
        void UpdateSelectedStatus(DiscardStatus status)
        {
            service.UpdateDiscardStatus(SelectedAppointment.Model.Id, status);
        }
        #endregion
    }
}
