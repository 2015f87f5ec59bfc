using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Bravinex.Communicator.Client2.Tools;
using Bravinex.Communicator.Infrastructure.Model.Abstract;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    /// <summary>
    /// An appointment placed in a day column of the week (or day) schedule. Rectangle is its place
    /// in the column's grid: Y and Height in half-hour rows (row 0 starts at midnight, 48 rows make
    /// the day), X and Width in columns, which AppointmentArranger gives to appointments that
    /// overlap.
    /// </summary>
    public class ApointmentOnWeekCalendarViewModel : ApointmentViewModel
    {
        private const int RowsPerDay = 48;
        private const double MinutesPerRow = 30;

        private Rect rectangle;

        /// <summary>
        /// appointment is the entry shown (e.g. a BravinexAppointmentViewModel with the author and
        /// the commands); the view shows it through Appointment.
        /// </summary>
        public ApointmentOnWeekCalendarViewModel(IAppointment model, ApointmentViewModel appointment) : base(model)
        {
            this.Appointment = appointment;
            this.TimeRange = appointment.TimeRange;

            var dayStart = this.TimeRange.From.Date;
            var firstRow = (int)Math.Floor((this.TimeRange.From - dayStart).TotalMinutes / MinutesPerRow);
            var endRow = (int)Math.Ceiling((this.TimeRange.To - dayStart).TotalMinutes / MinutesPerRow);
            firstRow = Math.Max(0, Math.Min(firstRow, RowsPerDay - 1));
            endRow = Math.Max(firstRow + 1, Math.Min(endRow, RowsPerDay));
            this.rectangle = new Rect(0, firstRow, 1, endRow - firstRow);
        }

        public ApointmentViewModel Appointment { get; }

        public Rect Rectangle
        {
            get => this.rectangle;
            set => this.SetProperty(ref this.rectangle, value);
        }

        public void MoveToX(int x)
        {
            this.Rectangle = this.Rectangle.MoveToX(x);
        }

        public void MoveToY(int y)
        {
            this.Rectangle = this.Rectangle.MoveToY(y);
        }

        public void SetWidth(int width)
        {
            this.Rectangle = this.Rectangle.SetWidth(width);
        }

        public void AddToWidth(int amount)
        {
            this.Rectangle = this.Rectangle.AddToWidth(amount);
        }

        public bool IsOverlaping(ApointmentOnWeekCalendarViewModel other)
        {
            return this.Rectangle.IsOverlaping(other.Rectangle);
        }

        /// <summary>
        /// Whether it overlaps any of them (the list must not hold this one itself).
        /// </summary>
        public bool IsOverlaping(IEnumerable<ApointmentOnWeekCalendarViewModel> others)
        {
            return others.Any(this.IsOverlaping);
        }

        /// <summary>
        /// A copy with the same model, entry, time and rectangle, but no parent day.
        /// </summary>
        public ApointmentOnWeekCalendarViewModel Clone()
        {
            return new ApointmentOnWeekCalendarViewModel(this.Model, this.Appointment)
            {
                TimeRange = this.TimeRange,
                Rectangle = this.Rectangle
            };
        }
    }
}
