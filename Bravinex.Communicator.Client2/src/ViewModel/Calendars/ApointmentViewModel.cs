using System;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    /// <summary>
    /// An appointment as one entry of a schedule: its model, the time it takes (from the model's
    /// start and end) and the day of the schedule that holds it.
    /// </summary>
    public class ApointmentViewModel : BindableBase
    {
        private DateTimeRange timeRange;

        public ApointmentViewModel(IAppointment model)
        {
            this.Model = model;
            this.timeRange = new DateTimeRange(model.Start, model.End);
        }

        public IAppointment Model { get; }

        public string Title
        {
            get => this.Model.Title;
            set
            {
                this.Model.Title = value;
                this.RaisePropertyChanged();
            }
        }

        public DateTimeRange TimeRange
        {
            get => this.timeRange;
            set => this.SetProperty(ref this.timeRange, value);
        }

        /// <summary>
        /// The day (a DayViewModel) that holds this entry; null until a day takes it.
        /// </summary>
        public object Parent { get; private set; }

        public void SetParent(object parent)
        {
            this.Parent = parent;
        }
    }
}
