/*
 * Drives a calendar page: it loads one calendar's appointments for the range the date control
 * shows and fills the matching schedule view model (year, month, week, day or list). Navigation
 * supplies the calendar id. After that, navigation, date changes, view switches and service change
 * notifications all go through Display, which picks a Display* method by the date control's
 * resolution. Each Display* method fetches through GetAppointments on a pool thread, then builds
 * view models and resets its schedule on the UI thread at background priority. Drag moves in the
 * schedules are saved back to the service, and picking a date in a schedule switches to the day
 * view.
 */
namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    using Common.SharedModel;
    using Common.Tools;
    using Controls;
    using Infrastructure;
    using Infrastructure.Events;
    using static Infrastructure.Events.CalendarEvents;
    using Infrastructure.MVVM;
    using Infrastructure.Model.Abstract;
    using Infrastructure.Model.Calendars;
    using Infrastructure.Service;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Regions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Tools;
    using Users;
    using System.Windows;

    public class CalendarPageViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Assigned on navigation and null until then; CreateAppointmentCommand treats a null
        /// calendar as not allowed to create.
        /// </summary>
        private CalendarViewModel calendar;
        private IEventAggregator eventAggregator;
        private bool isBusy;
        private CalendarService service;
        private UserService userService;
        private int viewIndex;

        /// <summary>
        /// Builds no services and no calendar, and fills the month and week schedules with randomly
        /// placed entries titled "Test appointment"; the week view here spans 8:00 to 16:00.
        /// </summary>
        public CalendarPageViewModel()
        {
            DateControl = new DateControlViewModel();
            DateControl.DateChanged += DateControl_DateChanged;

            Random rng = new Random();

            MonthSchedule = new MonthlyScheduleViewModel(null);
            WeekSchedule = new MultiDayScheduleViewModel(null, TimeSpan.FromHours(8), TimeSpan.FromHours(16));
            MonthSchedule.Reset(DateControl.DateTime);
            WeekSchedule.Reset(CalendarHelper.GetWeekSpan(DateControl.DateTime));

            var appointments = Enumerable.Range(1, 50)
                .Select(i =>
                {
                    // Start is now plus 0 to 29 days plus 30 to 359 ms, and the end adds another
                    // 30 to 359 ms, so each entry lasts well under a second.
                    var start = DateTime.Now.AddDays(rng.Next(0, 30)).AddMilliseconds(rng.Next(30, 360));
                    return new ApointmentViewModel(new Infrastructure.Model.Calendars.Appointment("Test appointment"))
                    {
                        TimeRange = new DateTimeRange(start, start.AddMilliseconds(rng.Next(30, 360)))
                    };
                }).ToList();

            var weekAppointments = Enumerable.Range(1, 50).Select(i =>
            {
                var appointment = new Infrastructure.Model.Calendars.Appointment("Test appointment");
                appointment.Start = DateTime.Now.AddDays(rng.Next(0, 30)).AddMilliseconds(rng.Next(30, 360));
                appointment.End = appointment.Start.AddMilliseconds(rng.Next(30, 360));
                return appointment;
            }).ToList().ConvertAll(a => new BravinexAppointmentViewModel(a, null));

            foreach (var day in MonthSchedule.Days)
            {
                for (int i = 0; i < rng.Next(0, 4); i++)
                {
                    var viewModel = new ApointmentViewModel(new Infrastructure.Model.Calendars.Appointment("Test appointment"));
                    day.AddAppointment(viewModel);
                }
            }

            MonthSchedule.AddAppointments(appointments);
            WeekSchedule.AddAppointments(weekAppointments);
        }

        /// <summary>
        /// Working hours from the client settings bound the visible hours of the week and day
        /// schedules, and the AppointmentChanged subscription makes every change the service
        /// reports redraw the current view.
        /// </summary>
        public CalendarPageViewModel(CalendarService service, UserService userService, SettingsService settings, IEventAggregator eventAggregator)
        {
            this.service = service;
            this.userService = userService;
            this.eventAggregator = eventAggregator;
            this.service.AppointmentChanged += Service_AppointmentChanged;
            TimeSpan startTime = settings.Client.CalendarWorkingHoursStart;
            TimeSpan endTime = settings.Client.CalendarWorkingHoursEnd;

            DateControl = new DateControlViewModel();
            MonthSchedule = new MonthlyScheduleViewModel(eventAggregator);
            WeekSchedule = new MultiDayScheduleViewModel(eventAggregator, startTime, endTime);
            DaySchedule = new MultiDayScheduleViewModel(eventAggregator, startTime, endTime);
            ListSchedule = new ListScheduleViewModel(eventAggregator);
            YearSchedule = new YearScheduleViewModel(eventAggregator);

            // Requests creation of a one-hour slot starting at the date control's DateTime, for
            // example 14:00 to 15:00; allowed only for a loaded calendar the user owns.
            CreateAppointmentCommand = new DelegateCommand(() => eventAggregator.GetEvent<UserRequestedCreateEvent>().Publish(new DateTimeRange(DateControl.DateTime, DateControl.DateTime.AddHours(1))),
                () => Calendar?.IsMine ?? false);

            DateControl.DateChanged += DateControl_DateChanged;
            // The month schedule raises AppointmentDateChanged while the multi-day ones raise
            // AppointmentDateTimeChanged; all three share the one handler that saves the move.
            MonthSchedule.AppointmentDateChanged += Schedule_AppointmentDateTimeChanged;
            WeekSchedule.AppointmentDateTimeChanged += Schedule_AppointmentDateTimeChanged;
            DaySchedule.AppointmentDateTimeChanged += Schedule_AppointmentDateTimeChanged;

            // Picking a date in the month, week, day or year schedule jumps to the day view; the
            // list schedule is not wired here.
            MonthSchedule.DateSelected += Schedule_DateSelected;
            WeekSchedule.DateSelected += Schedule_DateSelected;
            DaySchedule.DateSelected += Schedule_DateSelected;
            YearSchedule.DateSelected += Schedule_DateSelected;

            // The page starts at index 0 with resolution None, which Display renders as the list.
            viewIndex = 0;
            DateControl.SetResolution(DateControlViewModel.CalendarResolution.None);
        }

        public CalendarViewModel Calendar
        {
            get => this.calendar;
            set => this.SetProperty(ref this.calendar, value);
        }

        public DelegateCommand CreateAppointmentCommand { get; }
        public DateControlViewModel DateControl { get; set; }

        public bool IsBusy
        {
            get => this.isBusy;
            set => this.SetProperty(ref this.isBusy, value);
        }

        public int ViewIndex
        {
            get => this.viewIndex;
            set
            {
                // The index is cast straight to CalendarResolution, so the order of views must
                // match that enum; -1 is stored but neither changes the resolution nor redraws.
                if (this.SetProperty(ref this.viewIndex, value) && value != -1)
                {
                    this.DateControl.SetResolution((DateControlViewModel.CalendarResolution)value);
                    this.Display().ConfigureAwait(false);
                }
            }
        }

        public ListScheduleViewModel ListSchedule { get; set; }
        public MonthlyScheduleViewModel MonthSchedule { get; set; }
        public MultiDayScheduleViewModel WeekSchedule { get; set; }
        public MultiDayScheduleViewModel DaySchedule { get; set; }
        public YearScheduleViewModel YearSchedule { get; set; }

        /// <summary>
        /// Wraps each appointment and sets avatar, invitation, acceptance and colour from the
        /// loaded Calendar and its owner, so Calendar must be set; the display methods call it on
        /// the UI thread.
        /// </summary>
        public List<BravinexAppointmentViewModel> CreateViewModels(IEnumerable<Appointment> appointments)
        {
            return appointments.ToList().ConvertAll(appointment =>
                                                    {
                                                        var app = new BravinexAppointmentViewModel(appointment, this.eventAggregator);
                                                        // Avatars mark entries by others on the user's own
                                                        // calendar, or entries that come from a foreign
                                                        // calendar when viewing someone else's calendar.
                                                        app.AvatarVisibility = (this.Calendar.IsMine && !app.IsMine)
                                                            || (!this.Calendar.IsMine && app.IsFromForeignCalendar);
                                                        // A missing invitation status for the owner is shown
                                                        // as Default.
                                                        app.InvitationStatus = appointment.GetInvitationStatus(this.Calendar.Owner.Id) ?? InvitationStatus.Default;
                                                        // Accept and decline are offered only for entries
                                                        // from another calendar whose invitation to the
                                                        // owner is still Default (not answered).
                                                        app.AcceptanceVisibility = appointment.CalendarId != this.Calendar.Id && (appointment.GetInvitationStatus(this.Calendar.Owner.Id) == InvitationStatus.Default);
                                                        SetAppointmentColorByAuthor(app, app.Author);
                                                        return app;    
                                                    }
                                                   );
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation to the page, so
        /// OnNavigatedTo reloads state each time.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // calendarId must be present as a numeric string; Int32.Parse throws if it is missing
            // or not a number.
            var calendarId = Int32.Parse((string)navigationContext.Parameters["calendarId"]);
            this.Calendar = new CalendarViewModel(this.service.GetCalendar(calendarId), this.eventAggregator);
            ((DelegateCommandBase)this.CreateAppointmentCommand).RaiseCanExecuteChanged();
            await this.Display().ConfigureAwait(false);
        }

        private async void DateControl_DateChanged(object sender, DateTime date)
        {
            await this.Display().ConfigureAwait(false);
        }

        private Task Display()
        {
            // Any resolution not listed, None included, falls through to the list view.
            switch (this.DateControl.Resolution)
            {
                case DateControlViewModel.CalendarResolution.Year:
                    return this.DisplayYear(this.DateControl.Date);
                case DateControlViewModel.CalendarResolution.Month:
                    return this.DisplayMonth(this.DateControl.Date);
                case DateControlViewModel.CalendarResolution.Week:
                    return this.DisplayWeek(this.DateControl.Date);
                case DateControlViewModel.CalendarResolution.Day:
                    return this.DisplayDay(this.DateControl.Date);
                default:
                    return this.DisplayList();
            }
        }

        private async Task DisplayDay(DateTime date)
        {
            // Covers the given date up to the same moment one day later.
            var range = new DateTimeRange(date, date.AddDays(1));
            var appointments = await this.GetAppointments(range).ConfigureAwait(false);
            await ViewModelBase.RunOnUIThreadAsync(() =>
                                                   {
                                                       var viewModels = this.CreateViewModels(appointments);
                                                       this.DaySchedule.Reset(range);
                                                       this.DaySchedule.AddAppointments(viewModels);
                                                   },
                                                   DispatcherPriority.Background
                                                  );
            // Runs after the UI work has finished, so it acts on the schedule that was just reset.
            this.DaySchedule.Center();
        }

        private async Task DisplayList()
        {
            // now is captured once so the fetch range and the filter agree: the range runs from 24
            // hours before to 30 days after, and the filter keeps only entries that end after now.
            var now = DateTime.Now;
            var range = new DateTimeRange(now.AddDays(-1), now.AddDays(30));
            var appointments = await this.GetAppointments(range).ConfigureAwait(false);
            await ViewModelBase.RunOnUIThreadAsync(() =>
                                                   {
                                                       var viewModels = this.CreateViewModels(appointments.Where(a => a.End > now || now < a.End));                                                                      
                                                       this.ListSchedule.Reset();
                                                       this.ListSchedule.AddAppointments(viewModels);
                                                   },
                                                   DispatcherPriority.Background
                                                  );
        }

        private async Task DisplayMonth(DateTime time)
        {
            var range = CalendarHelper.GetMonthSpan(time);
            var appointments = await this.GetAppointments(range).ConfigureAwait(false);
            await ViewModelBase.RunOnUIThreadAsync(() =>
                                                   {
                                                       // Ordered by start so the month schedule receives
                                                       // its entries in date order.
                                                       var viewModels = this.CreateViewModels(appointments.OrderBy(a => a.Start));
                                                       this.MonthSchedule.Reset(time);
                                                       this.MonthSchedule.AddAppointments(viewModels);
                                                   },
                                                   DispatcherPriority.Background
                                                  );
        }

        private async Task DisplayWeek(DateTime date)
        {
            var range = CalendarHelper.GetWeekSpan(date);
            var appointments = await this.GetAppointments(range).ConfigureAwait(false);
            await ViewModelBase.RunOnUIThreadAsync(() =>
                                                   {
                                                       var viewModels = this.CreateViewModels(appointments);
                                                       this.WeekSchedule.Reset(range);
                                                       this.WeekSchedule.AddAppointments(viewModels);
                                                   },
                                                   DispatcherPriority.Background
                                                  );
            this.WeekSchedule.Center();
        }

        private Task DisplayYear(DateTime date)
        {
            // The year view fetches no appointments; it only resets the year schedule to the date.
            return ViewModelBase.RunOnUIThreadAsync(() => this.YearSchedule.Reset(date), DispatcherPriority.Background).Task;
        }

        private async Task<IEnumerable<Appointment>> GetAppointments(DateTimeRange range)
        {
            // Own calendars use GetAppointments and other calendars use GetForeignAppointments
            // with the calendar id; either call runs on a pool thread.
            var downloadTask = Task.Run(() => this.Calendar.IsMine ? this.service.GetAppointments(range)
                                                                       : this.service.GetForeignAppointments(this.Calendar.Id, range));
            // IsBusy is raised only if the download is still running after 200 ms, so loads that
            // finish sooner never show the indicator.
            await Task.WhenAny(downloadTask, Task.Delay(200));
            if (!downloadTask.IsCompleted)
            {
                this.IsBusy = true;
            }

            try
            {
                return await downloadTask.ConfigureAwait(false);
            }
            catch
            {
                // A failed download shows an empty range instead of escaping into the async void
                // handlers that call this.
                return Enumerable.Empty<Appointment>();
            }
            finally
            {
                // Also reached when the download throws, so the indicator is always cleared.
                this.IsBusy = false;
            }
        }

        private void Schedule_AppointmentDateTimeChanged(object sender, DateChangedEventsArgs e)
        {
            // The schedules hand back the model object, which is moved to the new date and then
            // saved.
            var appointment = (Appointment)e.Appointment;
            appointment.MoveTo(e.NewDate);
            // Only the time moved: null leaves the participants as they are.
            this.service.UpdateAppointment(appointment, null);
        }

        private void Schedule_DateSelected(object sender, DateTime e)
        {
            var resolution = DateControlViewModel.CalendarResolution.Day;
            this.DateControl.SetResolution(resolution);
            this.DateControl.DateTime = e;
            // Writes the field instead of ViewIndex so the setter's SetResolution and Display do
            // not run again, then announces the change by hand.
            this.viewIndex = (int)resolution;
            this.RaisePropertyChanged(nameof(this.ViewIndex));
        }

        private async void Service_AppointmentChanged(object sender, Appointment e)
        {
            // Redraws whatever view is current for every change the service reports.
            await this.Display();
        }

        private void SetAppointmentColorByAuthor(BravinexAppointmentViewModel app, UserVM author)
        {
            // Entries by other authors take the author's accent colour passed through
            // ChangeColorBrightness with 0.5; the user's own entries keep their default colour.
            if (this.userService.MyId != author.Id)
            {
                var color = author.AccentColor.Color;
                var brush = new SolidColorBrush(color.ChangeColorBrightness(0.5f));
                // A frozen brush cannot change and may be used from any thread.
                brush.Freeze();
                app.AccentColor = brush;
            }
        }
    }
}
