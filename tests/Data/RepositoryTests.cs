using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.DAL.Concrete;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Xunit;

namespace Bravinex.Tests.Data
{
    [Collection("Database")]
    public class RepositoryTests
    {
        static string Name(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void UsersAreAddedFoundDeletedAndRestored()
        {
            var unit = new EFOrganizationalUnit(Guid.NewGuid(), "Unit");
            var group = new EFUserGroup(Guid.NewGuid(), "Group");
            using (var context = MessengerContextFactory.Create())
            {
                context.OrganizationalUnits.Add(unit);
                context.SaveChanges();
            }
            var user = DatabaseFixture.AddUser(Name("user"), new EFITMUser { HasHelpeskRights = true, OrganizationalUnitId = unit.Id, AccountImage = new EFImage(new byte[] { 5 }) });
            using (var context = MessengerContextFactory.Create())
            {
                context.Users.Find(user.UserId).UserGroups.Add(group);
                context.SaveChanges();
            }

            using (var users = new EFUserRepository())
            {
                var found = Assert.IsType<EFITMUser>(users.GetByIdWithImage(user.UserId));
                Assert.True(found.HasHelpeskRights);
                Assert.Equal(new byte[] { 5 }, found.AccountImage.Data);
                Assert.Equal(user.UserId, users.GetByOu(unit.Id).Single().UserId);
                Assert.Equal(user.UserId, users.GetByGroup(group.Id).Single().UserId);
                Assert.Null(users.GetById("nobody"));
                users.Remove(found);
            }
            using (var users = new EFUserRepository())
            {
                Assert.True(users.GetById(user.UserId).IsDeleted);
                Assert.DoesNotContain(users.GetActive(), u => u.UserId == user.UserId);
                users.Restore(users.GetById(user.UserId));
            }
            using (var users = new EFUserRepository())
                Assert.Contains(users.GetActive(), u => u.UserId == user.UserId);
        }

        [Fact]
        public void ConversationKeepsItsParticipantsMessagesAndReadings()
        {
            var author = DatabaseFixture.AddUser(Name("author"));
            var other = DatabaseFixture.AddUser(Name("other"));
            var conversation = new EFConversation(author, new List<EFUserConversation> { new EFUserConversation { UserRefId = other.UserId, User = other } });
            using (var conversations = new EFConversationRepository())
                conversations.Add(conversation);

            using (var conversations = new EFConversationRepository())
            {
                var ids = new List<string> { other.UserId, author.UserId };
                Assert.Equal(conversation.ConversationId, conversations.GetActiveConversationWithParticipants(ids));
                Assert.Equal(ids.OrderBy(i => i), conversations.GetActiveConversationByParticipants(ids).ParticipantsIds.OrderBy(i => i));
                conversations.AddMessage(conversation.ConversationId, new EFMessage { Author = author, Text = "hello" });
                Assert.ThrowsAny<Exception>(() => conversations.AddMessage(-1, new EFMessage { Author = author, Text = "lost" }));
                conversations.UpdateLastMessage(conversation.ConversationId, "hello");
                conversations.MarkMessageReceived(conversation.ConversationId, other.UserId, 1);
                conversations.MarkMessageReaded(conversation.ConversationId, author.UserId, 1);
                conversations.MarkParticipantActive(conversation.ConversationId, other.UserId, true);
            }

            using (var conversations = new EFConversationRepository())
            {
                Assert.Equal("hello", conversations.GetMessagesForConversation(conversation.ConversationId).Single().Text);
                Assert.Equal(1, conversations.GetMessageCount(conversation.ConversationId));
                var last = conversations.GetLastConversations(other.UserId).Single();
                Assert.Equal(new[] { author.UserId, other.UserId }.OrderBy(i => i), last.ParticipantsIds.OrderBy(i => i));
                Assert.Equal((1, 0), last.Readings.Where(r => r.Reader_UserId == other.UserId).Select(r => (r.ReceivedMessages, r.ReadedMessages)).Single());
                Assert.Equal((1, 1), last.Readings.Where(r => r.Reader_UserId == author.UserId).Select(r => (r.ReceivedMessages, r.ReadedMessages)).Single());
                Assert.True(conversations.context.EFUserConversation.Single(p => p.ConversationRefId == conversation.ConversationId && p.UserRefId == other.UserId).IsActive);
                Assert.Contains(conversations.GetActiveConversationByParicipant(other.UserId), c => c.ConversationId == conversation.ConversationId);
                conversations.RemoveConversationReading(conversation.ConversationId, other.UserId);
                conversations.LeaveConversation(conversation.ConversationId, other.UserId);
            }

            using (var conversations = new EFConversationRepository())
            {
                Assert.Equal(new[] { author.UserId }, conversations.GetActiveConversationById(conversation.ConversationId).Readings.Select(r => r.Reader_UserId));
                Assert.False(conversations.context.EFUserConversation.Single(p => p.ConversationRefId == conversation.ConversationId && p.UserRefId == other.UserId).IsActive);
                conversations.AddMessage(conversation.ConversationId, new EFMessage { Author = author, Text = "again" });
            }

            // A conversation is removed with all its messages.
            using (var conversations = new EFConversationRepository())
                conversations.Remove(conversations.context.Conversations.Include(c => c.Messages).Include(c => c.Readings).Single(c => c.ConversationId == conversation.ConversationId));
            using (var conversations = new EFConversationRepository())
                Assert.False(conversations.context.Messages.Any(m => m.Author.UserId == author.UserId));
        }

        [Fact]
        public void StatementsReachTheirSignersUntilHiddenOrExpired()
        {
            var author = DatabaseFixture.AddUser(Name("author"));
            var signer = DatabaseFixture.AddUser(Name("signer"));
            EFStatement Statement(string content, DateTime? expiration)
            {
                var statement = new EFStatement { Content = content, Author = author, Expiration = expiration };
                statement.Images.Add(new EFImage(new byte[] { 9 }));
                statement.Signatures.Add(new EFStatementSignature { Signer = signer });
                using (var statements = new EFStatementRepository())
                    statements.Add(statement);
                return statement;
            }
            var current = Statement("current", null);
            var expired = Statement("expired", DateTime.Now.AddDays(-2));
            var hidden = Statement("hidden", null);
            using (var statements = new EFStatementRepository())
            {
                var signature = statements.GetStatementSignatures(hidden.StatementId).Single();
                signature.Status = SignatureStatus.Hide;
                statements.UpdateSignature(signature);
            }

            using (var statements = new EFStatementRepository())
            {
                Assert.Equal(new[] { "current", "expired" }, statements.ForUser(signer.UserId).Select(s => s.Content).OrderBy(c => c));
                Assert.Equal(new[] { "current" }, statements.ForUserNotExpired(signer.UserId, out var signatures).Select(s => s.Content));
                Assert.Equal(new byte[] { 9 }, statements.GetById(current.StatementId).Images.Single().Data);
                Assert.Equal(signer.UserId, statements.GetById(current.StatementId).Signatures.Single().Signer.UserId);
                Assert.Equal(new[] { "current", "hidden" }, statements.LastMonthStatementsForUser(signer.UserId).Select(s => s.Content).OrderBy(c => c));
            }
        }

        [Fact]
        public void WelcomeMessagesKeepTheirImagesAndOnlyActiveOnesAreListedAsSuch()
        {
            var author = DatabaseFixture.AddUser(Name("author"));
            var active = new EFWelcomeMessage { Title = Name("active"), IsActive = true, Author = author };
            active.Images.Add(new EFImage(new byte[] { 4 }) { FileName = "a.jpg" });
            var inactive = new EFWelcomeMessage { Title = Name("inactive"), Author = author };
            inactive.Images.Add(new EFImage(new byte[] { 6 }));
            inactive.Images.Add(new EFImage(new byte[] { 7 }));
            using (var messages = new EFWelcomeMessageRepository())
            {
                messages.Add(active);
                messages.Add(inactive);
            }

            using (var messages = new EFWelcomeMessageRepository())
            {
                Assert.Equal("a.jpg", messages.GetById(active.MessageId).Images.Single().FileName);
                Assert.Contains(messages.GetAll(true), m => m.MessageId == active.MessageId);
                Assert.DoesNotContain(messages.GetAll(true), m => m.MessageId == inactive.MessageId);
                Assert.Contains(messages.GetAll(false), m => m.MessageId == inactive.MessageId);
                messages.Remove(messages.GetById(active.MessageId));
            }
            using (var messages = new EFWelcomeMessageRepository())
                Assert.Null(messages.GetById(active.MessageId));

            // Every picture goes with its message.
            var pictures = inactive.Images.Select(i => i.ImageId).ToList();
            using (var messages = new EFWelcomeMessageRepository())
                messages.Remove(messages.GetById(inactive.MessageId));
            using (var context = MessengerContextFactory.Create())
                Assert.False(context.Images.Any(i => pictures.Contains(i.ImageId)));
        }

        [Fact]
        public void CalendarsShowAppointmentsOfTheirOwnerAndOfThoseInvited()
        {
            var owner = DatabaseFixture.AddUser(Name("owner"));
            var guest = DatabaseFixture.AddUser(Name("guest"));
            var calendar = new EFCalendar(owner.UserId, "Work") { Permissions = new List<EFCalendarPermission> { new EFCalendarPermission(guest.UserId, CalendarPermissionType.Details) }, Appointments = new List<EFAppointment>() };
            using (var calendars = new EFCalendarRepository())
            {
                calendars.Add(calendar);
                calendars.SaveChanges();
            }
            var cycle = new EFAppointmentCycle { CalendarId = calendar.Id, AuthorId = owner.UserId, Cycle = "0|1|0|0|1|0", InclusiveStart = new DateTime(2026, 5, 1), ExclusiveEnd = new DateTime(2026, 6, 1) };
            using (var cycles = new EFAppointmentCycleRepository())
            {
                cycles.Add(cycle);
                cycles.SaveChanges();
            }
            var appointment = new EFAppointment { CalendarId = calendar.Id, AuthorId = owner.UserId, CycleId = cycle.Id, Subject = "Review", StartDate = new DateTime(2026, 5, 10, 9, 0, 0), EndDate = new DateTime(2026, 5, 10, 10, 0, 0) };
            appointment.Participants.Add(new EFAppointmentParticipant(guest.UserId, InvitationStatus.Default));
            using (var appointments = new EFAppointmentRepository())
            {
                appointments.Add(appointment);
                appointments.SaveChanges();
            }

            var may = new CalendarFilterDTO(new DateTime(2026, 5, 1), new DateTime(2026, 5, 31));
            using (var appointments = new EFAppointmentRepository())
            using (var calendars = new EFCalendarRepository())
            {
                Assert.Equal("Review", appointments.WhereParticipant(guest.UserId, may).Single().Subject);
                Assert.Equal("Review", appointments.FromCalendar(calendar.Id, owner.UserId, may).Single().Subject);
                Assert.Empty(appointments.WhereParticipant(guest.UserId, new CalendarFilterDTO(new DateTime(2026, 6, 1), new DateTime(2026, 6, 30))));
                Assert.Equal(appointment.Id, appointments.GetByCycleId(cycle.Id).Single().Id);
                Assert.Equal(new[] { calendar.Id }, calendars.GetAllByOwnerId(guest.UserId).Select(c => c.Id));
                var owned = calendars.GetByOwnerId(owner.UserId);
                Assert.Equal(CalendarPermissionType.Details, owned.Permissions.Single().Permission);
                calendars.RemovePermission(owned.Permissions.Single());
                calendars.SaveChanges();
            }
            using (var calendars = new EFCalendarRepository())
                Assert.Empty(calendars.GetAllByOwnerId(guest.UserId));
        }

        [Fact]
        public void FavouriteContactsAreReplacedForTheirOwner()
        {
            var owner = DatabaseFixture.AddUser(Name("owner"));
            var first = DatabaseFixture.AddUser(Name("first"));
            var second = DatabaseFixture.AddUser(Name("second"));
            using (var favorites = new EFFavoriteContactsRepository())
                favorites.Add(new EFFavoriteContacts { Owner = owner });
            using (var favorites = new EFFavoriteContactsRepository())
                favorites.UpdateContactForUser(owner.UserId, new List<EFContact> { new EFContact { MyContact = first } });
            using (var favorites = new EFFavoriteContactsRepository())
                favorites.UpdateContactForUser(owner.UserId, new List<EFContact> { new EFContact { MyContact = second, CustomGroup = "Team" } });

            using (var favorites = new EFFavoriteContactsRepository())
            {
                var contact = favorites.GetContactsByOwner(owner.UserId).Single();
                Assert.Equal((second.UserId, "Team"), (contact.MyContact_UserId, contact.CustomGroup));
            }
        }

        [Fact]
        public void ConfigIsFoundByItsName()
        {
            var name = Name("setting");
            using (var config = new EFConfigRepository())
                config.Add(new EFConfig(name, "1"));
            using (var config = new EFConfigRepository())
            {
                var entry = config.GetByName(name);
                entry.Value = "2";
                config.Update(entry);
            }
            using (var config = new EFConfigRepository())
            {
                Assert.Equal("2", config.GetByName(name).Value);
                Assert.Null(config.GetByName("missing"));
            }
        }
    }
}
