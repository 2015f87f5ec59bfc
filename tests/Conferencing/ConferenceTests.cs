using Bravinex.Conferencing.Client;
using Bravinex.Conferencing.Client.Tools.Audio;
using Bravinex.Conferencing.Client.Tools.Videos;
using Bravinex.Conferencing.Common.Abstract;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using Bravinex.Conferencing.Server;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using VP8Codec;
using Xunit;

namespace Bravinex.Tests.Conferencing
{
    /// <summary>
    /// One conference server for the class, started as the messenger's server starts it, and
    /// clients joined as the messenger's client joins them, all over loopback.
    /// </summary>
    public sealed class ConferenceServerFixture : IDisposable, ILogger
    {
        public ConferenceServerFixture()
        {
            Port = Bravinex.Tests.Server.ServerFixture.Port("ConferencingPort");
            Server = new ConferenceServer(new ConnectionParameters("127.0.0.1", Port), this);
            Task.Factory.StartNew(Server.Start, TaskCreationOptions.LongRunning).Wait();
        }

        public int Port { get; }
        public ConferenceServer Server { get; }
        public ConcurrentQueue<string> Errors { get; } = new ConcurrentQueue<string>();

        public void LogInfo(string message) { }
        public void LogError(string message) => Errors.Enqueue(message);

        public void Dispose() => Server.Dispose();
    }

    [CollectionDefinition("Conference server")]
    public class ConferenceServerCollection : ICollectionFixture<ConferenceServerFixture>
    {
    }

    [Collection("Conference server")]
    public class ConferenceTests
    {
        private readonly ConferenceServerFixture fixture;

        public ConferenceTests(ConferenceServerFixture fixture)
        {
            this.fixture = fixture;
        }

        ConferenceClient Connect(string userId, ICapturer camera = null)
        {
            var tcp = new TcpClient();
            tcp.Connect("127.0.0.1", fixture.Port);
            var myself = new MyselfParticipant(new ProtoClient<DataPacket>(tcp), userId);
            return new ConferenceClient(myself, camera, new AudioDevice(0));
        }

        ConferenceClient Join(string userId, string roomId, ICapturer camera = null)
        {
            var client = Connect(userId, camera);
            Assert.True(client.JoinRoom(roomId).Result);
            return client;
        }

        static void Eventually(Func<bool> condition, string what)
        {
            var until = DateTime.UtcNow.AddSeconds(15);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < until, what);
                Thread.Sleep(50);
            }
        }

        static string Room() => new Random().Next(1000, 100000).ToString();

        [Fact]
        public void TwoClientsInARoomLearnOfEachOther()
        {
            var room = Room();
            using (var first = Join("first-" + room, room))
            using (var second = Join("second-" + room, room))
            {
                Assert.Equal(new[] { "first-" + room }, second.Conference.Select(p => p.Id));
                Eventually(() => first.Conference.Any(p => p.Id == "second-" + room), "the first learns of the second");
            }
        }

        [Fact]
        public void VideoAndSoundOfOneReachTheOther()
        {
            var room = Room();
            using (var sender = Join("sender-" + room, room, new VideoDevice(0, 640, 480)))
            using (var receiver = Join("receiver-" + room, room))
            {
                sender.StartVideo(new LayerDefinitions());
                sender.StartAudio();

                Eventually(() => receiver.Conference.Any(p => p.Id == "sender-" + room && p.CurrentFrame != null), "a frame arrives");
                var remote = receiver.Conference.Single(p => p.Id == "sender-" + room);
                Assert.Equal((160, 120), (remote.CurrentFrame.Width, remote.CurrentFrame.Height));
                Eventually(() => remote.CurrentPeak > 0, "sound arrives");
            }
        }

        [Fact]
        public void AConferenceGoesOnPastTenSeconds()
        {
            var room = Room();
            using (var sender = Join("sender-" + room, room, new VideoDevice(0, 640, 480)))
            using (var receiver = Join("receiver-" + room, room))
            {
                var disconnected = 0;
                sender.Disconnected += (s, e) => disconnected++;
                receiver.Disconnected += (s, e) => disconnected++;
                sender.StartVideo(new LayerDefinitions());

                // The sender receives only the server's pings and probes, which must keep its
                // connection alive past the 10 s limit as the frames keep the receiver's.
                Thread.Sleep(10500);
                var remote = receiver.Conference.Single(p => p.Id == "sender-" + room);
                var seen = remote.CurrentFrameId;
                Eventually(() => remote.CurrentFrameId > seen, "frames still arrive");
                Assert.Equal(0, disconnected);
                Assert.True(sender.IsRunning && receiver.IsRunning);
            }
        }

        [Fact]
        public void ASecondJoinOfAJoinedClientIsRefused()
        {
            var room = Room();
            using (var member = Join("member-" + room, room))
            {
                Assert.True(member.IsRunning);
                var again = Task.Run(() => member.JoinRoom(room));
                Assert.True(again.Wait(1000), "the refusal comes at once");
                Assert.False(again.Result);

                using (Join("later-" + room, room))
                {
                    Eventually(() => member.Conference.Any(p => p.Id == "later-" + room), "the member still receives");
                }
            }
        }

        [Fact]
        public void AMemberWhoLogsOutOrDropsIsGoneForTheRest()
        {
            var room = Room();
            var leaving = Join("leaving-" + room, room);
            var dropping = Join("dropping-" + room, room);
            using (var staying = Join("staying-" + room, room))
            {
                Assert.Equal(2, staying.Conference.Count());

                leaving.Dispose();
                dropping.client.Dispose();

                Eventually(() => !staying.Conference.Any(), "both are gone");
                Eventually(() => fixture.Server.AllClients.All(p => !p.Id.EndsWith(room) || p.Id.StartsWith("staying")), "the server let both go");
            }
        }

        [Fact]
        public void AUserWhoReconnectsKeepsTheNewConnection()
        {
            var room = Room();
            using (var other = Join("other-" + room, room))
            {
                var old = Join("back-" + room, room);
                using (var renewed = Join("back-" + room, room))
                {
                    Eventually(() => !old.client.IsConnected, "the old connection is closed");
                    Thread.Sleep(1500);

                    other.StartAudio();
                    Eventually(() => renewed.Conference.Any(p => p.Id == "other-" + room && p.CurrentPeak > 0), "the new connection still receives");
                    Assert.True(fixture.Server.AllClients.Single(p => p.Id == "back-" + room).IsConnected);
                    Assert.Contains(other.Conference, p => p.Id == "back-" + room);
                }
            }
        }

        [Fact]
        public void ASenderWhoseFramesFallBehindIsToldToDowngrade()
        {
            var room = Room();
            using (var slow = Join("slow-" + room, room))
            {
                var quality = slow.client.QualityChooser.Quality;
                var frame = new VideoFrame(new byte[] { 1 }, 1, 1, 0, true);
                for (int i = 0; i < 10 && slow.client.QualityChooser.Quality == quality; i++)
                {
                    // Each frame claims it followed the previous one at once, yet comes 100 ms later.
                    slow.client.Send(new FrameUploadPacket(slow.client.Id, new[] { frame }));
                    Thread.Sleep(100);
                }

                Eventually(() => slow.client.QualityChooser.Quality < quality, "the sender lowers its quality");
            }
        }

        [Fact]
        public void AConnectionThatNeverLogsInIsRefused()
        {
            var room = Room();
            var tcp = new TcpClient();
            tcp.Connect("127.0.0.1", fixture.Port);
            var silent = new ProtoClient<DataPacket>(tcp);
            silent.Send(new PingPacket());

            Eventually(() => fixture.Errors.Any(e => e.StartsWith("Failed to login client")), "the server refuses it");
            using (var member = Join("member-" + room, room))
            {
                Assert.Empty(member.Conference);
                Assert.DoesNotContain(fixture.Server.AllClients, p => p.Id == null);
            }
            silent.Dispose();
        }
    }
}
