using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Bravinex.Communicator.Common.SharedModel;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    /// <summary>
    /// An appointment status with its name in the current language.
    /// </summary>
    public class AppointmentStatusVM
    {
        public AppointmentStatusVM(AppointmentStatus status, string name)
        {
            Status = status;
            Name = name;
        }

        public AppointmentStatus Status { get; }

        public string Name { get; }
    }

    /// <summary>
    /// The statuses an appointment can have, for a list to choose from (the value is Status, the
    /// text Name).
    /// </summary>
    public class AppointmentStatusesVM
    {
        public AppointmentStatusesVM()
        {
            Statuses = new List<AppointmentStatusVM>
            {
                new AppointmentStatusVM(AppointmentStatus.Default, Application.Current.Resources["AppointmentStatusDefault"] as string),
                new AppointmentStatusVM(AppointmentStatus.Canceled, Application.Current.Resources["AppointmentStatusCanceled"] as string)
            };
        }

        public List<AppointmentStatusVM> Statuses { get; }

        public AppointmentStatusVM GetByStatus(AppointmentStatus status)
        {
            return Statuses.FirstOrDefault(s => s.Status == status);
        }
    }
}
