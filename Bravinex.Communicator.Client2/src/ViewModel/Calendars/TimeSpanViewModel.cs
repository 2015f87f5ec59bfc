/*
 * Models the time axis of a day view as 48 half-hour slots grouped by hour for display. The list
 * marks which slots fall within working hours and which hour holds the current time. It also
 * exposes CurrentTime for positioning the time line. Each slot raises its own change
 * notifications, so views bound to the slots refresh when SetWorkingHours or SetTime changes them.
 */
using Bravinex.Communicator.Client2.ViewModel.Calendars.Controls;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;

using Xceed.Wpf.Toolkit;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class TimeSpanListVM : BindableBase
    {
        #region Properties
        public ICollectionView Spans { get { return source.View; } }

        public double CurrentTime
        {
            get { return currentTime; }
            set
            {
                SetProperty(ref currentTime, value);
            }
        }
        public TimeSpanVM SelectedSpan
        {
            get { return selectedSpan; }
            set { SetProperty(ref selectedSpan, value); }
        }

        public bool TimeLineVisible
        {
            get { return timeLineVisible; }
            set { SetProperty(ref timeLineVisible, value); }
        }
        #endregion

        #region Variables
        double currentTime;
        List<TimeSpanVM> spans;
        TimeSpanVM selectedSpan;
        CollectionViewSource source = new CollectionViewSource();
        TimeSpan workingHoursFrom;
        TimeSpan workingHoursTo;
        bool timeLineVisible;
        #endregion

        #region Constructor
        public TimeSpanListVM()
        {
            // Slots start at 0, 30, 60 and so on up to 1410 minutes, covering 00:00 through 23:30.
            spans = Enumerable.Range(0, 48).Select(i => CreateSpanVM(i * 30)).ToList();

            source.Source = spans;
            // Grouping by HourShort puts the two slots of each hour, such as 14:00 and 14:30,
            // under one "14:00" header.
            source.GroupDescriptions.Add(new PropertyGroupDescription("HourShort"));

            RaisePropertyChanged(nameof(Spans));

            // The view's current item starts at the last slot, 23:30.
            source.View.MoveCurrentToLast();
        }
        #endregion

        public static TimeSpanListVM WithWorkingHours(TimeSpan from, TimeSpan to)
        {
            var list = new TimeSpanListVM();
            list.SetWorkingHours(from, to);
            return list;
        }

        #region Public methods
        public void SetWorkingHours(TimeSpan from, TimeSpan to)
        {
            workingHoursFrom = from;
            workingHoursTo = to;

            foreach (var span in spans)
            {
                // The range includes from and excludes to, so 08:00 to 16:00 marks the 16 slots
                // from 08:00 to 15:30. Earlier marks are never cleared, so a second call adds to
                // the first.
                if (span.Time >= from && span.Time < to)
                {
                    span.IsWorkingTime = true;
                }
            }
        }

        public void SetTime(TimeSpan time)
        {
            Select(time);
            // TimeLineVisible follows the sign of the CurrentTime that Select has just computed.
            TimeLineVisible = CurrentTime >= 0;
        }
        #endregion

        #region Private methods
        void Select(TimeSpan time)
        {
            // CurrentTime is TotalHours times 48; for 10:30 that gives 10.5 * 48 = 504.
            CurrentTime = (time.TotalHours * 24) * 2;

            foreach (var span in spans)
            {
                // Both half-hour slots of the current hour are selected and all others are
                // cleared. At 10:45, for example, the 10:00 and 10:30 slots are selected.
                span.IsSelected = span.Hour == time.Hours;
            }
        }

        TimeSpanVM CreateSpanVM(int minutes)
        {
            var span = new TimeSpanVM(TimeSpan.FromMinutes(minutes));

            return span;
        }
        #endregion
    }

    public class TimeSpanVM : BindableBase
    {
        #region Properties
        public bool IsSelected { get { return isSelected; } set { SetProperty(ref isSelected, value); } }
        public bool IsWorkingTime { get { return isWorkingTime; } set { SetProperty(ref isWorkingTime, value); } }
        public string ShortTime
        {
            // "hh\\:mm" is a TimeSpan custom format with an escaped colon, so 90 minutes gives
            // "01:30".
            get { return Time.ToString("hh\\:mm"); }
        }
        public int Hour
        {
            get { return Time.Hours; }
        }
        public string HourShort
        {
            // Drops the minutes, so the 14:30 slot gives "14:00".
            get { return TimeSpan.FromHours(Hour).ToString("hh\\:mm"); }
        }
        public TimeSpan Time { get; private set; } 
        #endregion

        #region Variables
        private bool isSelected;
        private bool isWorkingTime;
        #endregion

        public TimeSpanVM(TimeSpan time)
        {
            Time = time;
        }
    }
}
