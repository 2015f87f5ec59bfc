using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Bravinex.Tests.Common
{
    public class EntityConversionTests
    {
        static EFLocalUser LocalUser()
        {
            var unit = new EFOrganizationalUnit(Guid.NewGuid(), "Sales");
            return new EFLocalUser
            {
                Name = "jkowalski", DisplayName = "Jan Kowalski", Email = "jan@example.org", Password = "hash",
                Group = CommunicatorGroup.Operator, IsActive = true, ManagerId = "boss",
                AccountImage = new EFImage(new byte[] { 1, 2, 3 }),
                OrganizationalUnit = unit, OrganizationalUnitId = unit.Id,
                UserGroups = new List<EFUserGroup> { new EFUserGroup(Guid.NewGuid(), "Team") },
            };
        }

        [Fact]
        public void UserKeepsItsKindAndTakesTheImageAndUnitOnlyWhenAsked()
        {
            var entity = LocalUser();

            var full = User.Convert(entity, full: true, extendOU: true);
            var plain = User.Convert(entity);

            var local = Assert.IsType<LocalUser>(full);
            Assert.Equal((entity.UserId, "Jan Kowalski", CommunicatorGroup.Operator, true, "boss"), (local.UserId, local.DisplayName, local.Group, local.IsActive, local.ManagerId));
            Assert.Null(local.Password);
            Assert.Equal(new byte[] { 1, 2, 3 }, local.AccountImage);
            Assert.Equal("Sales", local.OrganizationalUnit.Name);
            Assert.Equal("Team", local.Groups.Single().Name);
            Assert.Null(plain.AccountImage);
            Assert.Null(plain.OrganizationalUnit);
            Assert.Equal(entity.OrganizationalUnitId, plain.OrganizationalUnitId);
            Assert.True(Assert.IsType<ITMUser>(User.Convert(new EFITMUser { HasHelpeskRights = true })).HasHelpeskRights);
            Assert.IsType<DomainUser>(User.Convert(new EFDomainUser()));
            Assert.Null(User.Convert(null));
        }

        [Fact]
        public void ConversationCarriesParticipantsReadingsMessagesAndTheLastMessage()
        {
            var author = new EFUser { Name = "a" };
            var other = new EFUser { Name = "b" };
            var conversation = new EFConversation(author, new List<EFUserConversation> { new EFUserConversation { UserRefId = other.UserId, User = other } })
            {
                ConversationId = 7, MessagesCount = 3,
            };
            var ticketId = Guid.NewGuid();
            conversation.Messages.Add(new EFMessage { MessageId = 1, Author_UserId = author.UserId, Text = "first", Date = new DateTime(2026, 1, 1) });
            conversation.Messages.Add(new EFDownloadTicket("report.pdf", ticketId) { MessageId = 3, Author_UserId = other.UserId, Date = new DateTime(2026, 1, 3) });
            conversation.Messages.Add(new EFInvitationMessage(new List<string> { "x", "y" }) { MessageId = 2, Date = new DateTime(2026, 1, 2) });

            var dto = new Conversation(conversation);
            var notice = new Conversation(conversation, null);

            Assert.Equal((7, author.UserId, 3), (dto.ConversationId, dto.AuthorId, dto.MessagesCount));
            Assert.Equal(new[] { other.UserId, author.UserId }, dto.ParticipantsIds);
            Assert.Equal(new[] { other.UserId, author.UserId }, dto.Readings.Select(r => r.UserId));
            Assert.True(dto.UserParticipates(other.UserId));
            Assert.False(dto.UserParticipates("stranger"));
            Assert.Equal(ticketId + ";report.pdf", dto.LastMessage);
            Assert.Equal(("first", author.UserId), (dto.Messages[0].Text, dto.Messages[0].AuthorId));
            var ticket = Assert.IsType<DownloadTicket>(dto.Messages[1]);
            Assert.Equal((ticketId, "report.pdf"), (ticket.DownloadTicketId, ticket.FileName));
            Assert.Equal(new[] { "x", "y" }, Assert.IsType<InvitationMessage>(dto.Messages[2]).InvitedUsersIds);
            Assert.Empty(notice.Messages);
            Assert.Null(notice.LastMessage);
        }

        [Fact]
        public void StatementAndItsSignaturesCarryTheirFields()
        {
            var signer = new EFUser { Name = "s", DisplayName = "Signer" };
            var statement = new EFStatement { StatementId = 4, Content = "Read me", Title = "T", IsImportant = true, Author_UserId = "author" };
            statement.Signatures.Add(new EFStatementSignature { StatementSignatureId = 9, Status = SignatureStatus.Signed, Recieved = new DateTime(2026, 2, 1), Signer = signer });

            var dto = new Statement(statement);
            var signature = new StatementSignature(statement.Signatures.Single());

            Assert.Equal((4, "Read me", "T", true, "author", statement.Created), (dto.StatementId, dto.Content, dto.Title, dto.IsImportant, dto.AuthorId, dto.Created));
            Assert.Empty(dto.Signatures);
            Assert.Equal((9, SignatureStatus.Signed, "Zaakceptowany", "Signer"), (signature.StatementSignatureId, signature.Status, signature.StatusText, signature.Signer.DisplayName));
        }

        [Fact]
        public void WelcomeMessageTakesItsImagesAndAMissingOneStaysNull()
        {
            var entity = new EFWelcomeMessage { MessageId = 5, IsActive = true, Title = "Hi", Text = "Welcome", Author_UserId = "admin" };
            entity.Images.Add(new EFImage(new byte[] { 7 }) { FileName = "a.jpg" });

            var dto = WelcomeMessage.Convert(entity);

            Assert.Equal((5, true, "Hi", "Welcome", "admin"), (dto.MessageId, dto.IsActive, dto.Title, dto.Text, dto.AuthorId));
            Assert.Equal("a.jpg", dto.Images.Single().FileName);
            Assert.Equal(new byte[] { 7 }, dto.Images.Single().Data);
            Assert.Null(WelcomeMessage.Convert(null));
        }

        [Fact]
        public void CalendarAndAppointmentCarryPermissionsAndParticipants()
        {
            var appointment = new EFAppointment
            {
                Id = 3, CalendarId = 2, AuthorId = "me", Subject = "Meeting", Location = "Room 1",
                StartDate = new DateTime(2026, 3, 1, 10, 0, 0), EndDate = new DateTime(2026, 3, 1, 11, 0, 0), CycleId = 8,
            };
            appointment.Participants.Add(new EFAppointmentParticipant("you", InvitationStatus.Accepted) { DiscardStatus = DiscardStatus.Discarded });
            var calendar = new EFCalendar { Id = 2, Name = "Mine", OwnerId = "me" };
            calendar.Permissions.Add(new EFCalendarPermission("you", CalendarPermissionType.Details));
            calendar.Appointments.Add(appointment);
            var cycle = new EFAppointmentCycle { Id = 8, Cycle = "2|1|0|0|1|0", InclusiveStart = new DateTime(2026, 3, 1), ExclusiveEnd = new DateTime(2026, 4, 1) };

            var dto = new CalendarDTO(calendar);
            var appointmentDto = dto.Appointments.Single();
            var cycleDto = new AppointmentCycleDTO(cycle);

            Assert.Equal((2, "Mine", "me"), (dto.Id, dto.Name, dto.OwnerId));
            Assert.Equal(("you", CalendarPermissionType.Details), (dto.Permisssions.Single().UserId, dto.Permisssions.Single().Permission));
            Assert.Equal((3, "me", "Meeting", "Room 1", appointment.StartDate, appointment.EndDate, 8), (appointmentDto.Id, appointmentDto.AuthorId, appointmentDto.Subject, appointmentDto.Location, appointmentDto.StartDate, appointmentDto.EndDate, appointmentDto.CycleId));
            var participant = appointmentDto.Participants.Single();
            Assert.Equal(("you", InvitationStatus.Accepted, DiscardStatus.Discarded), (participant.InvitedUserId, participant.InvitationStatus, participant.DiscardStatus));
            Assert.Equal((8, "2|1|0|0|1|0", cycle.InclusiveStart, cycle.ExclusiveEnd), (cycleDto.Id, cycleDto.Cycle, cycleDto.InclusiveStart, cycleDto.ExclusiveEnd));
        }

        [Fact]
        public void AnAppointmentChangedInTimeOrPlaceAsksItsParticipantsAgain()
        {
            var appointment = new EFAppointment { Subject = "Old", StartDate = new DateTime(2026, 3, 1, 10, 0, 0), EndDate = new DateTime(2026, 3, 1, 11, 0, 0), AuthorId = "me", Id = 3 };
            appointment.Participants.Add(new EFAppointmentParticipant("me", InvitationStatus.Accepted) { DiscardStatus = DiscardStatus.Discarded });
            appointment.Participants.Add(new EFAppointmentParticipant("you", InvitationStatus.Rejected) { DiscardStatus = DiscardStatus.Discarded });
            var renamed = new AppointmentDTO(appointment) { Subject = "New", CalendarId = 4 };
            var moved = new AppointmentDTO(appointment) { StartDate = appointment.StartDate.AddHours(1) };

            Assert.False(appointment.CurucialDataForParticipationChanged(renamed));
            Assert.True(appointment.CurucialDataForParticipationChanged(moved));
            Assert.True(appointment.CurucialDataForParticipationChanged(new AppointmentDTO(appointment) { Location = "Elsewhere" }));

            appointment.AssignFromDTO(renamed);
            appointment.ResetDiscards();
            appointment.ResetInvitationConfirmationsWhere(p => p.InvitedUserId != "me");

            Assert.Equal(("New", 4, 3, "me"), (appointment.Subject, appointment.CalendarId, appointment.Id, appointment.AuthorId));
            Assert.All(appointment.Participants, p => Assert.Equal(DiscardStatus.Default, p.DiscardStatus));
            Assert.Equal(new[] { InvitationStatus.Accepted, InvitationStatus.Default }, appointment.Participants.Select(p => p.InvitationStatus).ToArray());
        }
    }
}
