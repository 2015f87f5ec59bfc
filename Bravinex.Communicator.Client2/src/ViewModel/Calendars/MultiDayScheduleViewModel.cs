/*
 * Lays out a range of days as time-of-day columns and places each appointment in the column of its
 * start date. Overlapping appointments are spread across sub-columns. Reset rebuilds the days,
 * headers and time list for a new range, and rewires every day's AppointmentDateTimeChanged so
 * this view model re-raises it. It also chooses a slide animation by comparing the new range start
 * with the previous one. The view sets the animation and centring actions.
 */
using Bravinex.Communicator.Client2.ViewModel.Calendars.Controls;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class MultiDayScheduleViewModel : ScheduleViewModel
    {
        #region Properties
        public Action AnimateLeft { get; internal set; }
        public Action AnimateRight { get; internal set; }
        public Action CenterCalendar { get; set; }

        public List<DayScheduleViewModel> Days { get; private set; }
        public DayHeadersViewModel Headers { get; private set; }
        public DateTime Time { get; private set; }
        public TimeSpanListVM TimeList { get; private set; }
        #endregion

        #region Events
        public event EventHandler<DateChangedEventsArgs> AppointmentDateTimeChanged;
        #endregion

        #region Constructor
        public MultiDayScheduleViewModel(IEventAggregator eventAggregator, TimeSpan workingHoursStart, TimeSpan workingHoursEnd) : base(eventAggregator)
        {
            this.workingHoursStart = workingHoursStart;
            this.workingHoursEnd = workingHoursEnd;
            Time = DateTime.UtcNow;
        }
        #endregion

        #region Public methods
        public void AddAppointments(IEnumerable<ApointmentViewModel> appointments)
        {
            // Each appointment is wrapped in a week-calendar view model and keyed by the day
            // containing TimeRange.From; appointments outside the range are skipped.
            var buckets = new Dictionary<DayScheduleViewModel, List<ApointmentOnWeekCalendarViewModel>>();

            foreach (var a in appointments)
            {
                var day = GetDay(a.TimeRange.From);
                if (day != null)
                {
                    if (!buckets.ContainsKey(day))
                        buckets[day] = new List<ApointmentOnWeekCalendarViewModel>();

                    buckets[day].Add(Wrap(a));
                }
            }

            foreach (var bucket in buckets)
            {
                // The arranger returns the items to show and how many side-by-side columns the day
                // needs. The column count is set before the items are replaced.
                var newApointments = AppointmentArranger.FixChildOverlaping(bucket.Value, out int colloums);
                bucket.Key.ColumnCount = colloums;
                bucket.Key.ReplaceAllApointments(newApointments);
            }
        }

        /// <summary>
        /// Centring is queued on the UI thread at background priority so it runs after pending
        /// layout work. The flag is set only when the queued action runs, so it stays false until
        /// then.
        /// </summary>
        public void Center()
        {
            if (!centeredViewFirstTime)
            {
                ThreadContext.RunOnUIThread(() =>
                {
                    CenterCalendar?.Invoke();
                    centeredViewFirstTime = true;
                }, DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Needs Days from Reset; each day re-arranges its own overlapping items.
        /// </summary>
        public void FixChildOverlaping()
        {
            foreach (var day in Days)
                day.FixChildOverlaping();
        }

        public void Reset(DateTimeRange range)
        {
            var now = DateTime.Now;

            var days = range.EnumerateDays().Select(d => new DayScheduleViewModel(eventAggregator, d, TimeSpan.FromHours(8), TimeSpan.FromHours(16))).ToList();

            // Handlers are detached from the outgoing days, so days that are replaced no longer
            // forward moves to this view model's listeners.
            if (Days?.Any() ?? false)
                foreach (var d in Days)
                {
                    d.AppointmentDateTimeChanged -= Day_AppointmentDateTimeChanged;
                }

            Days = new List<DayScheduleViewModel>(days);
            Headers = new DayHeadersViewModel(range, true);
            // A fresh time list is built on each Reset, with the working hours given to the
            // constructor marked on it.
            TimeList = TimeSpanListVM.WithWorkingHours(workingHoursStart, workingHoursEnd);

            // The current-time line and today's header are shown only when today falls inside the
            // range.
            if (range.IsInRange(now.Date))
            {
                TimeList.SetTime(now.TimeOfDay);
                Headers.SelecteDate(now);
            }

            foreach (var d in Days)
            {
                d.AppointmentDateTimeChanged += Day_AppointmentDateTimeChanged;
            }

            RaisePropertyChanged(nameof(Days));
            RaisePropertyChanged(nameof(TimeList));
            RaisePropertyChanged(nameof(Headers));

            // A later start slides with AnimateLeft and an earlier one with AnimateRight. Both are
            // invoked without a null check, so the view must assign them before Reset is called
            // with a different start date. Time then records the new start for the next
            // comparison.
            if (range.From.Date > Time.Date)
            {
                AnimateLeft();
            }
            else if (range.From.Date < Time.Date)
            {
                AnimateRight();
            }
            Time = range.From;
        }
        #endregion

        #region Private methods
        void Day_AppointmentDateTimeChanged(object sender, DateChangedEventsArgs e)
        {
            // The event is re-raised with this view model as sender, passing the day's event
            // arguments unchanged.
            AppointmentDateTimeChanged?.Invoke(this, e);
        }

        DayScheduleViewModel GetDay(DateTime date)
        {
            var day = Days.FirstOrDefault(d => d.Date.Date == date.Date);

            return day;
        }

        ApointmentOnWeekCalendarViewModel Wrap(ApointmentViewModel appointment)
        {
            var wrap = new ApointmentOnWeekCalendarViewModel(appointment.Model, appointment);

            return wrap;
        }
        #endregion

        #region Variables
        TimeSpan workingHoursEnd;
        TimeSpan workingHoursStart;
        bool centeredViewFirstTime;
        #endregion
    }
}
