using Aqua.Dynamic;
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using Remote.Linq;
using Remote.Linq.Expressions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;
using FileTransfer = Bravinex.Communicator.Common.FileTransferReference;
using static Bravinex.Tests.Server.SessionTests;

namespace Bravinex.Tests.Server
{
    /// <summary>
    /// Calendars, remote queries, file transfer and the updater, as the clients use them.
    /// </summary>
    [Collection("Server")]
    public class ServicesTests
    {
        private readonly ServerFixture server;

        public ServicesTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void ARecurringAppointmentInvitesItsParticipantsToEachOccurrence()
        {
            AddUser(server, "calendar-anna");
            var piotrId = AddUser(server, "calendar-piotr");
            var anna = server.Login("calendar-anna", "calendar-anna-pw");
            var piotrPushes = new CallbackRecorder();
            var piotr = server.Login("calendar-piotr", "calendar-piotr-pw", piotrPushes);
            var calendar = Assert.Single(anna.GetMyCalendars());
            var monday = new DateTime(2027, 1, 4, 9, 0, 0);
            var weekly = new AppointmentCycleDTO
            {
                Cycle = $"{(int)RecurenceGeneratorType.Weekly}|1|{(int)Dates.Recurring.Day.Monday}|0|1|0",
                InclusiveStart = monday.Date, ExclusiveEnd = monday.Date.AddDays(21),
                EventStartDate = monday, EventEndDate = monday.AddHours(1),
            };

            var created = anna.CreateAppointment(new AppointmentDTO { CalendarId = calendar.Id, Subject = "Odprawa", StartDate = monday, EndDate = monday.AddHours(1), Cycle = weekly }, new List<string> { piotrId });

            Assert.Equal(new[] { monday, monday.AddDays(7), monday.AddDays(14) }, created.Select(a => a.StartDate).OrderBy(d => d));
            Assert.All(created, a => Assert.Equal(created[0].CycleId, a.CycleId));
            piotrPushes.WaitFor(nameof(IUserCallback.OnAppointmentChanged), a => ((AppointmentDTO)a[0]).Subject == "Odprawa" && (CRUDChangeType)a[1] == CRUDChangeType.Create);
            var invited = piotr.GetAppointments(new CalendarFilterDTO { From = monday.Date, To = monday.Date.AddDays(30) });
            Assert.Equal(3, invited.Count);
            piotr.UpdateAppointmentInvitationStatus(invited[0].Id, InvitationStatus.Accepted);
            var accepted = anna.GetAppointmentsFromCalendar(calendar.Id, new CalendarFilterDTO { From = monday.Date, To = monday.Date.AddDays(30) }).Single(a => a.Id == invited[0].Id);
            Assert.Equal(InvitationStatus.Accepted, accepted.Participants.Single(p => p.InvitedUserId == piotrId).InvitationStatus);

            anna.RemoveAppointment(invited[0].Id, removeWholeSeries: true);
            piotrPushes.WaitFor(nameof(IUserCallback.OnAppointmentChanged), a => (CRUDChangeType)a[1] == CRUDChangeType.Delete);
            Assert.Empty(piotr.GetAppointments(new CalendarFilterDTO { From = monday.Date, To = monday.Date.AddDays(30) }));
        }

        [Fact]
        public void ARemoteQueryIsAnsweredByTheServersDatabase()
        {
            var id = AddUser(server, "queried-user");
            Func<Expression, IEnumerable<DynamicObject>> provider = expression => server.Admin().ExecuteQuery(expression);

            var found = provider.Create<EFUser>().Where(u => u.Name == "queried-user").ToList();

            Assert.Equal(id, Assert.Single(found).UserId);
            Assert.True(provider.Create<EFUser>().Count() > 1);
        }

        [Fact]
        public void AFileSentToAConversationIsDownloadedByTheOtherParticipant()
        {
            AddUser(server, "file-anna");
            var piotrId = AddUser(server, "file-piotr");
            var anna = server.Login("file-anna", "file-anna-pw");
            var piotrPushes = new CallbackRecorder();
            server.Login("file-piotr", "file-piotr-pw", piotrPushes);
            var conversation = anna.StartConversation(new List<string> { piotrId });
            var content = new byte[300000];
            new Random(1).NextBytes(content);
            var ticket = Guid.NewGuid();

            var upload = new TcpClientFileTransfer<FileTransfer.IServiceFileTransfer>(new Uri(server.ServerSettings.FullServiceDownloadAddress));
            upload.Open().UploadFile(new FileTransfer.RemoteFileInfo(ticket, "raport.bin", content.Length, new MemoryStream(content)));
            upload.Close();
            anna.SendDownloadTicket(conversation.ConversationId, "raport.bin", ticket);

            var pushed = (DownloadTicket)piotrPushes.WaitFor(nameof(IUserCallback.OnMsgRecieved), a => a[1] is DownloadTicket)[1];
            var download = new TcpClientFileTransfer<FileTransfer.IServiceFileTransfer>(new Uri(server.ServerSettings.FullServiceDownloadAddress));
            var file = download.Open().DownloadFile(new FileTransfer.DownloadRequest(pushed.DownloadTicketId));
            var received = new MemoryStream();
            file.FileByteStream.CopyTo(received);
            download.Close();

            Assert.Equal("raport.bin", file.FileName);
            Assert.Equal(content, received.ToArray());
        }

        [Fact]
        public void TheUpdaterGivesItsConfigAndTheUploadedInstaller()
        {
            var admin = server.Admin();
            var package = new byte[] { 1, 2, 3, 4, 5 };
            admin.UploadClientPackage("client.msi", package);
            var clientSettings = admin.GetClientSettings();
            clientSettings.AutoUpdate = true;
            clientSettings.AutoUpdateFileName = "client.msi";
            admin.UpdateSettings(clientSettings);

            using (var web = new WebClient())
            {
                var updater = "http://localhost:" + server.ServerSettings.UpdaterPort + "/";
                Assert.Contains("<ServicePort>" + server.ServerSettings.MainPort + "</ServicePort>", web.DownloadString(updater + "GetConfig"));
                Assert.Equal(package, web.DownloadData(updater + "DownloadInstaller"));
            }
        }
    }
}
