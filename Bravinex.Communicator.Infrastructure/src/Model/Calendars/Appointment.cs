/*
 * Wraps an AppointmentDTO so that the scheduling properties read and write straight through to it,
 * and adds calendar-aware queries on top. Ownership and editability come from the Calendar
 * attached through SetCalendar, so IsMine, IsEditable, IsFromForeignCalendar and
 * IsInvitationStatus need that call first. Participant lookups search the DTO's participant list
 * by invited user id and take the first match. MoveTo and ClearDetails change the DTO in place, so
 * any other holder of the same DTO sees the change.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Bravinex.Communicator.Infrastructure.Model.Calendars
{
    public class Appointment : IAppointment
    {
        public Appointment(string title)
        {
            // Starts today at a random offset of 0 to 999 minutes after midnight and lasts 30 to
            // 239 minutes, since Random.Next excludes its upper bound; for example, offsets 600
            // and 45 give 10:00 to 10:45.
            Data = new AppointmentDTO { Subject = title, StartDate = DateTime.Today.AddMinutes(r.Next(0, 1000)) };
            Data.EndDate = Start.AddMinutes(r.Next(30, 240));
        }

        public Appointment()
        {
            Data = new AppointmentDTO();
            AreDetailsViewable = true;
        }

        public Appointment(AppointmentDTO dto, bool detailsViewable = true)
        {
            Data = dto;
            AreDetailsViewable = detailsViewable;
        }

        public string AuthorId { get => Data.AuthorId; set => Data.AuthorId = value; }
        public Calendar Calendar { get; private set; }
        public AppointmentCycle Cycle { get; set; }
        public int CalendarId { get => Data.CalendarId; set => Data.CalendarId = value; }
        public int? CycleId { get => Data.CycleId; set => Data.CycleId = value; }
        public AppointmentDTO Data { get; }
        public string Description { get => Data.Description; set => Data.Description = value; }
        public DateTime End { get => Data.EndDate; set => Data.EndDate = value; }
        public int Id { get => Data.Id; set => Data.Id = value; }
        public string Location { get => Data.Location; set => Data.Location = value; }
        public List<AppointmentParticipantDTO> Participants { get => Data.Participants; }
        public IEnumerable<string> ParticipantsIds => Participants.Select(p => p.InvitedUserId);
        public DateTime Start { get => Data.StartDate; set => Data.StartDate = value; }
        public AppointmentStatus Status { get => Data.Status; set => Data.Status = value; }

        public string Title { get => Data.Subject; set => Data.Subject = value; }

        public bool IsEditable => Calendar.IsMine;
        public bool IsMine => Calendar.IsMine;
        public bool AreDetailsViewable { get; set; }

        private static Random r = new Random();

        /// <summary>
        /// Goes through the parameterless constructor, so the result has details viewable and no
        /// calendar attached.
        /// </summary>
        public static Appointment InTimePeriod(DateTimeRange range)
        {
            return new Appointment { Start = range.From, End = range.To };
        }

        public bool IsFromForeignCalendar()
        {
            var foreign = Calendar.OwnerId != AuthorId;
            var filter = Title.Contains("SAP");
            return foreign;
        }

        public void MoveTo(DateTime date)
        {
            // The duration is truncated to whole minutes, so 10:00 to 11:30:40 moved to 14:00 ends
            // at 15:30.
            var length = (int)(End - Start).TotalMinutes;
            Start = date;
            End = Start.AddMinutes(length);
        }

        public void ClearDetails()
        {
            Data.Description = "";
            Data.Location = "";
            // Subject becomes the application resource text "Free" for the Default status and
            // "Occupied" otherwise, which needs a running WPF Application with those resources.
            Data.Subject = Data.Status == AppointmentStatus.Default ? (string)Application.Current.Resources["Free"] : (string)Application.Current.Resources["Occupied"];
        }

        public Appointment OnCalendar(int calendarId)
        {
            CalendarId = calendarId;
            return this;
        }

        public InvitationStatus? GetInvitationStatus(string userId)
        {
            return Participants.FirstOrDefault(a => a.InvitedUserId == userId)?.InvitationStatus;
        }

        public bool IsAcceptedByAllParticipants()
        {
            // True for an empty participant list, because All holds when there is nothing to
            // check.
            return Participants.All(p => p.InvitationStatus == InvitationStatus.Accepted);
        }

        public bool IsInvitationStatus(InvitationStatus status)
        {
            // Checks the calendar owner's own participant entry; an owner who is not a participant
            // yields null, so this is false for every status.
            return GetInvitationStatus(Calendar.OwnerId) == status;
        }

        public DiscardStatus? GetDiscardStatus(string userId)
        {
            return Participants.FirstOrDefault(a => a.InvitedUserId == userId)?.DiscardStatus;
        }

        public void SetCalendar(Calendar calendar)
        {
            Calendar = calendar;
        }

        public AppointmentParticipantDTO GetParticipant(string id)
        {
            return Participants.FirstOrDefault(p => p.InvitedUserId == id);
        }
    }
}
