/*
 * Lays out a month grid of day cells, places appointment view models into them by start date, and
 * moves appointments between days by drag and drop. Reset rebuilds the grid for a new month and
 * picks a scroll animation by comparing the new date with the one shown before. A drop does not
 * change the appointment itself. It moves the view model between day cells and raises
 * AppointmentDateChanged with the proposed new start, so a listener can persist it.
 */
using Bravinex.Communicator.Client2.ViewModel.Calendars.Controls;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using GongSolutions.Wpf.DragDrop;

using Xceed.Wpf.Toolkit;

using Bravinex.Communicator.Infrastructure.Model.Calendars;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class MonthlyScheduleViewModel : ScheduleViewModel, IDropTarget
    {
        #region Properties
        public DateTime Date { get; private set; }
        public DayHeadersViewModel Headers { get; protected set; }
        public string MonthName { get { return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Date.Month); } }
        public bool IsCurrent { get { return Date.Month == DateTime.Now.Month && Date.Year == DateTime.Now.Year; } }

        public List<DayViewModel<ApointmentViewModel>> Days { get; set; }
        #endregion

        #region Actions
        public Action AnimateTop { get; internal set; }
        public Action AnimateBottom { get; internal set; }
        #endregion

        #region Events
        public event EventHandler<DateChangedEventsArgs> AppointmentDateChanged;


        #endregion

        #region Constructor
        public MonthlyScheduleViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // Starts at the current UTC time, so the first Reset compares against today's date to
            // choose an animation.
            Date = DateTime.UtcNow;
        }
        #endregion

        #region Public methods
        public void Reset(DateTime date)
        {
            Days = null;
            Headers = null;

            var now = DateTime.Now;
            // The span can include days from neighbouring months; the month check below builds
            // those cells disabled.
            var range = CalendarHelper.GetMonthSpan(date);
            Headers = DayHeadersViewModel.ForWeek(date);
            var days = range.EnumerateDays().Select(d =>
            {
                var enabled = d.Month == date.Month;
                var today = d.Date == now.Date;
                return new DayViewModel<ApointmentViewModel>(d, eventAggregator, enabled, today);
            }).ToList();
            Days = new List<DayViewModel<ApointmentViewModel>>(days);
            // The weekday header is highlighted only when the grid shows the current month and
            // year.
            if (now.Year == date.Year && now.Month == date.Month)
            {
                Headers.SelecteDay(now.DayOfWeek);
            }

            RaisePropertyChanged(nameof(Headers));
            RaisePropertyChanged(nameof(Days));

            // Example: moving from a March date to an April date gives a later date, so
            // AnimateBottom runs. Going back to February runs AnimateTop, and the same date runs
            // neither. Date is updated only after this comparison.
            if (date.Date > Date.Date)
            {
                AnimateBottom?.Invoke();
            }
            else if (date.Date < Date.Date)
            {
                AnimateTop?.Invoke();
            }
            Date = date;
        }

        public void AddAppointments(IEnumerable<ApointmentViewModel> appointments)
        {
            // Appointments are grouped by the day of TimeRange.From; those starting outside the
            // grid are skipped.
            var buckets = new Dictionary<DayViewModel<ApointmentViewModel>, List<ApointmentViewModel>>();

            foreach (var a in appointments)
            {
                var day = GetDay(a.TimeRange.From);
                if (day != null)
                {
                    if (!buckets.ContainsKey(day))
                        buckets[day] = new List<ApointmentViewModel>();

                    buckets[day].Add(a);
                }
            }

            foreach (var bucket in buckets)
            {
                // Only days that received at least one appointment are replaced; days with nothing
                // in the input keep their current items.
                bucket.Key.ReplaceAllApointments(bucket.Value);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Days must have been built by Reset first; until then it is null and this lookup throws.
        /// </summary>
        DayViewModel<ApointmentViewModel> GetDay(DateTime date)
        {
            var day = Days.FirstOrDefault(d => d.Date.Date == date.Date);

            return day;
        }

        #endregion

        #region Implementation of IDropTarget
        public void DragOver(IDropInfo dropInfo)
        {
            ApointmentViewModel sourceItem = dropInfo.Data as ApointmentViewModel;
            // Only editable appointments can be dropped onto a day; anything else shows no drop
            // effect.
            if (sourceItem != null && sourceItem.Model.IsEditable)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Move;
            }
            else
            {
                dropInfo.Effects = DragDropEffects.None;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            ApointmentViewModel sourceItem = dropInfo.Data as ApointmentViewModel;

            if (sourceItem != null && sourceItem.Model.IsEditable)
            {
                var sourceDay = sourceItem.Parent as DayViewModel<ApointmentViewModel>;
                // The drop target's visual must be an ItemsControl whose DataContext is a day
                // cell; the cast throws otherwise.
                var targetDay = ((ItemsControl)dropInfo.VisualTarget).DataContext as DayViewModel<ApointmentViewModel>;

                // Dropping onto the day the item already belongs to does nothing.
                if (sourceDay != targetDay)
                {
                    sourceDay.RemoveAppointment(sourceItem);
                    targetDay.AddAppointment(sourceItem);

                    // The new start keeps the original time of day on the target date. For
                    // example, a 14:30 appointment dropped on the 12th gives the 12th at 14:30.
                    var date = targetDay.Date.AddMinutes(sourceItem.Model.Start.TimeOfDay.TotalMinutes);
                    AppointmentDateChanged?.Invoke(this, new DateChangedEventsArgs(sourceItem.Model, date));
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// Carries the appointment being moved and the start time it should move to; both the monthly
    /// and the multi-day schedules raise it.
    /// </summary>
    public class DateChangedEventsArgs : EventArgs
    {
        #region Properties
        public IAppointment Appointment { get; }
        public DateTime NewDate { get; }
        #endregion

        #region Constructor
        public DateChangedEventsArgs(IAppointment appointment, DateTime newDate)
        {
            Appointment = appointment;
            NewDate = newDate;
        }
        #endregion
    }
}
