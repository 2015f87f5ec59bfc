/*
 * Keeps the counts of unanswered invitations and upcoming appointments current by polling
 * CalendarService every ten seconds and raising an event whenever a count changes. Between polls,
 * each discard or invitation response from the service decrements the matching count at once, and
 * the next poll overwrites it with a freshly computed value. Initialize starts the polling loop
 * and Dispose cancels it through a shared token source.
 */
using Bravinex.Communicator.Common.Tools;

using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Bravinex.Communicator.Infrastructure.Service
{
    /// <summary>
    /// Hlídá aktuální stav událostí klienta a nahlašuje počet připmínek a záznamů připravených k akci
    /// </summary>
    public class CalendarWatcher : IService, IInitializable
    {
        /// <summary>
        /// Milliseconds, so one poll every 10 seconds.
        /// </summary>
        private const int updateInterval = 10000;

        private CalendarService service;

        private CancellationTokenSource tokenSource;

        private int invitationCount;

        private int upcomingCount;

        public event EventHandler<int> InvitationCountChanged;

        public event EventHandler<int> UpcomingCountChanged;

        public int InvitationCount
        {
            get
            {
                return invitationCount;
            }

            set
            {
                // Setting the same value raises nothing, so a poll that confirms a count already
                // decremented locally stays silent.
                if (invitationCount != value)
                {
                    invitationCount = value;
                    this.InvitationCountChanged?.Invoke(this, value);
                }
            }
        }

        public int UpcomingCount
        {
            get
            {
                return upcomingCount;
            }

            set
            {
                if (upcomingCount != value)
                {
                    upcomingCount = value;
                    this.UpcomingCountChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// Skládací okno k načítání změn v kalendáři
        /// </summary>
        private DateTimeRange adjacentMonths => new DateTimeRange(DateTime.Now.AddMonths(-1), DateTime.Now.AddMonths(1));

        public CalendarWatcher(CalendarService service)
        {
            this.service = service;

            this.service.AppointmentDiscarded += Service_AppointmentDiscarded;
            this.service.InvitationResponded += Service_InvitationResponded;
        }

        public void Dispose()
        {
            tokenSource.Cancel();
        }

        public void Initialize()
        {
            tokenSource = new CancellationTokenSource();
            // Not awaited: the first UpdateCounts runs synchronously inside Initialize, and the
            // loop continues after Initialize returns.
            UpdateCountsContinousAsync(tokenSource.Token);
        }

        private void Service_AppointmentDiscarded(object sender, Appointment e)
        {
            // Decrements on every discard, whether or not that appointment was among those
            // counted; the next poll corrects the count.
            this.UpcomingCount--;
        }

        private void Service_InvitationResponded(object sender, Appointment e)
        {
            this.InvitationCount--;
        }

        private async Task UpdateCountsContinousAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                UpdateCounts();

                // Passing the token ends the wait early when Dispose cancels.
                await Task.Delay(updateInterval, token);
            }
        }

        private void UpdateCounts()
        {
            // adjacentMonths is rebuilt on each poll, so the window moves with the current time.
            this.InvitationCount = this.service.GetAppointmentsWithUnansweredInvitations(adjacentMonths).Count();
            this.UpcomingCount = this.service.GetUpcomingAppointments().Count();
        }
    }
}
