/*
 * Drives one user's session: it joins a room, runs a background receive loop, and sends captured
 * video and audio through a MyselfParticipant connection. JoinRoom sends a join, waits for the
 * member list, then starts Receive, which passes each packet to ServerRequestHandler. That handler
 * updates the shared Conference, and the Conference's events come back here to set forceKeyFrame,
 * relay media changes and hook slowdown reports. SendVideo encodes frames only while the quality
 * chooser and the connection allow it. The forceKeyFrame flag is shared between the event path and
 * the video loop.
 */
using Bravinex.Conferencing.Client.Factory;
using Bravinex.Conferencing.Client.Tools.Audio;
using Bravinex.Conferencing.Common;
using Bravinex.Conferencing.Common.Abstract;
using Bravinex.Conferencing.Common.Model;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VP8Codec;

namespace Bravinex.Conferencing.Client
{
    public class MediaChangedEventArgs : EventArgs
    {
        public bool Available { get; set; }
        public MediaType MediaType { get; set; }
        public RemoteParticipant Participant { get; set; }

        public MediaChangedEventArgs(RemoteParticipant participant, MediaType mediaType, bool available)
        {
            Participant = participant;
            MediaType = mediaType;
            Available = available;
        }
    }

    public class ConferenceClient: IDisposable
    {
        public MyselfParticipant client;
        MultiResEncoder encoder;
        PacketFactory factory;
        protected ICapturer capturer;
        public CancellationTokenSource cancelVideoSource;
        private CancellationTokenSource cancelReceiveSource;
        protected AudioDevice audio;
        private Task receiveTask;
        private ServerRequestHandler requestHandler;

        public Conference Conference { get; private set; }

        /// <summary>
        /// This is true only while a receive task exists and has not completed. Before the first
        /// join receiveTask is null, the comparison null == false evaluates to false, and the
        /// client reads as not running.
        /// </summary>
        public bool IsRunning
        {
            get { return receiveTask?.IsCompleted == false; }
        }

        /// <summary>
        /// The flag starts true so the first encoded frame is a keyframe. Keyframe requests and
        /// StartVideo set it, and it is cleared after the next frame is built.
        /// </summary>
        public bool forceKeyFrame = true;

        public event EventHandler<MediaChangedEventArgs> ParticipantMediaChanged;

        public event EventHandler Disconnected;

        public ConferenceClient(MyselfParticipant client, ICapturer capturer, AudioDevice audio)
        {
            this.client = client;
            this.capturer = capturer;
            this.audio = audio;
            this.Conference = new Conference();

            requestHandler = new ServerRequestHandler(client, this.Conference);

            this.Conference.ParticipantAdded += Conference_ParticipantAdded;
            this.Conference.ParticipantRemoved += Conference_ParticipantRemoved;
            this.Conference.RequestedKeyframe += Conference_RequestedKeyframe;
            this.Conference.ParticipantMediaChanged += Conference_ParticipantMediaChanged;

            // Every buffer the audio device raises is sent at once as a sound packet under this
            // client's id, whether or not StartAudio was called on this instance.
            audio.DataAvailable += bytes =>
            {
                var packet = PacketFactory.CreateSoundPacket(client.Id, bytes);
                client.Send(packet);
            };
        }

        public virtual void Conference_ParticipantMediaChanged(object sender, MediaChangedEventArgs e)
        {
            ParticipantMediaChanged?.Invoke(this, e);
        }

        private void Conference_RequestedKeyframe(object sender, EventArgs e)
        {
            forceKeyFrame = true;
        }

        /// <summary>
        /// Slowdown reports are hooked when a participant is added and unhooked when it is removed,
        /// so a removed participant no longer causes downgrade packets.
        /// </summary>
        private void Conference_ParticipantAdded(object sender, ItemsEventArgs<RemoteParticipant> e)
        {
            e.Item.SlowdownOccured += OnReceivingToSlowFromParticipant;
        }

        private void Conference_ParticipantRemoved(object sender, ItemsEventArgs<RemoteParticipant> e)
        {
            e.Item.SlowdownOccured -= OnReceivingToSlowFromParticipant;
        }

        public bool IsCapurerOfType<T>() where T : ICapturer
        {
            return capturer is T;
        }

        public virtual void UpdateCaptureDevice(ICapturer capturer)
        {
            this.capturer = capturer;
        }

        public virtual async Task<bool> JoinRoom(string roomId)
        {
            // A second join while the receive loop runs returns false without sending anything.
            // Any exception during the join or login is swallowed and also yields false.
            if (!IsRunning)
            {
                try
                {
                    cancelReceiveSource = new CancellationTokenSource();
                    var token = cancelReceiveSource.Token;

                    client.Send(LoginPacket.CreateJoin(client.Id, roomId));

                    if (ReadLoginResponse())
                    {
                        receiveTask = Task.Run(async () => await Receive(token), token);
                        return true;
                    }
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Up to 1000 packets are read, and anything that is not a RoomMembersPacket, including
        /// null, is dropped and counts as a try. Every member id other than this client's own is
        /// added to the conference. The result is true once a member list arrives, even if its id
        /// list is null.
        /// </summary>
        private bool ReadLoginResponse()
        {
            var maxTries = 1000;
            RoomMembersPacket membership = null;
            do
            {
                membership = client.Receive() as RoomMembersPacket;
                maxTries--;
            }
            while (membership == null && maxTries > 0);

            if (membership != null)
            {
                if (membership.MemberIds != null)
                {
                    foreach (var m in membership.MemberIds.Where(m => m != client.Id))
                    {
                        Conference.AddOrGetParticipant(m);
                    }
                }

                return true;
            }

            return false;
        }

        private async Task Receive(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var packet = client.Receive();

                if (!requestHandler.Handle(packet))
                {
                    // When the handler does not take a packet, the loop checks liveness. It ends
                    // and raises Disconnected if the connection is down or the last interaction is
                    // more than 10000 old, in the statistics' own unit.
                    if (!client.IsConnected || client.Statistics.LastInteractionElapsed > 10000)
                    {
                        Console.WriteLine("Server disconnected");
                        Disconnected?.Invoke(this, new EventArgs());
                        break;
                    }

                    // Past 1000 without interaction the loop sleeps 10 ms per pass, so polling an
                    // idle connection does not spin.
                    if (client.Statistics.LastInteractionElapsed > 1000)
                    {
                        await Task.Delay(TimeSpan.FromMilliseconds(10));
                    }
                }
            }

            // After a cancel this throws, so the task ends cancelled rather than completed; in
            // either case IsRunning turns false.
            token.ThrowIfCancellationRequested();
        }

        public virtual async Task LeaveRoom()
        {
            if (IsRunning)
            {
                cancelReceiveSource.Cancel();
                // This waits at most 5 seconds for the loop to observe the cancellation and does
                // not fail if it has not.
                await Task.WhenAny(receiveTask, Task.Delay(5000));
            }
        }
        public virtual async Task SendVideo(CancellationToken token, LayerDefinitions layers, Action<FrameUploadPacket> frameReadyCallback = null)
        {
            while (!token.IsCancellationRequested)
            {
                if (capturer.Capture(out var width, out var height) is var data && data != null)
                {
                    // The chooser value is shifted by one, so a value of -1 gives 0, and the loop
                    // then idles 2 ms instead of sending.
                    int quality = client.QualityChooser.Quality + 1;

                    //idle if no time to send
                    if (quality == 0 || !client.CanSendWithoutBlocking)
                    {
                        await Task.Delay(2);
                    }
                    else
                    {
                        // The encoder and packet factory are built on the first frame and rebuilt
                        // whenever the capture size changes, e.g. from 1280x720 to 640x480. The
                        // layers are resized first so the new encoder is built for the new size.
                        if (factory == null || encoder.width != width || encoder.height != height)
                        {
                            encoder?.Dispose();
                            layers.ChangeResolution(width, height);
                            encoder = new MultiResEncoder(layers);
                            factory = new PacketFactory(encoder);
                        }

                        var packet = factory.Create(client.Id, data, width, height, quality, forceKeyFrame);

                        // The flag is cleared after one packet is built, so each request forces
                        // only a single keyframe.
                        if (forceKeyFrame)
                        {
                            forceKeyFrame = false;
                        }

                        client.Send(packet);
                        // The callback receives each packet after it has already gone out on this
                        // client's connection.
                        frameReadyCallback?.Invoke(packet);
                    }
                }
            }
        }

        public bool IsCapturing
        {
            get
            {
                return cancelVideoSource == null
                     ? false
                     : !cancelVideoSource.IsCancellationRequested;
            }
        }

        public virtual Task StartVideo(LayerDefinitions layers)
        {
            forceKeyFrame = true;
            capturer.EnableCapture();
            cancelVideoSource = new CancellationTokenSource();
            var token = cancelVideoSource.Token;

            // The loop runs on the thread pool, and the returned task finishes once StopVideo
            // cancels the token.
            return Task.Run(async () => await SendVideo(token, layers));
        }

        public virtual async Task StopVideo()
        {
            try
            {
                cancelVideoSource?.Cancel();
                // The first pause gives the send loop time to see the cancellation before the
                // capturer is disabled. The second pause precedes the announcement that video is
                // gone, and a failure to send that announcement is ignored.
                await Task.Delay(500);
            }
            finally
            {
                if (capturer != null)
                {
                    await capturer.DisableCapture();
                }

                await Task.Delay(500);
                try
                {
                    client.Send(new MediaAvailabilityChangedPacket(MediaType.Video, false));
                }
                catch { }
            }
        }

        public void StartAudio()
        {
            client.Send(new MediaAvailabilityChangedPacket(MediaType.Audio, true));
            audio.StartRecording();
        }

        public async Task StopAudio()
        {
            client.Send(new MediaAvailabilityChangedPacket(MediaType.Audio, false));
            await audio.StopRecording();
        }

        public double TestOverhead { get; set; }

        /// <summary>
        /// This sets a default maximum of 0 for every sender and 2 for the given one only. A null
        /// id sends nothing.
        /// </summary>
        public virtual void MaximizeReceivingQualityExclusively(string participantId)
        {
            if (participantId == null) return;
            
            var packet = new SetMaximumReceivingQualityPacket { DefaultMaximumQuality = 0 };
            packet.MaximumQualities.Add(new MaximumReceivingQuality { ParticipantId = participantId, MaxQuality = 2 });
            client.Send(packet);
        }

        /// <summary>
        /// The same maximum is written as the default and for each participant currently in the
        /// conference, e.g. 2 for all of them when no argument is given.
        /// </summary>
        public virtual void ResetReceivingQualities(int defaultMaxQuality = 2)
        {
            var packet = new SetMaximumReceivingQualityPacket { DefaultMaximumQuality = defaultMaxQuality };
            foreach (var p in Conference)
            {
                packet.MaximumQualities.Add(new MaximumReceivingQuality { ParticipantId = p.Id, MaxQuality = defaultMaxQuality });
            }
            client.Send(packet);
        }

        /// <summary>
        /// Sends a downgrade packet naming the participant whose frame delay reached 200 (see
        /// RemoteParticipant.AddFrame).
        /// </summary>
        private void OnReceivingToSlowFromParticipant(RemoteParticipant participant)
        {
            client.Send(new DowngradeVideoParametersPacket(participant.Id));
        }

        public virtual void Dispose()
        {
            // Shutdown runs on the thread pool while this call blocks until it finishes, so its
            // awaits do not need the caller's synchronization context. Logout goes out first, then
            // participants and audio are released, the receive loop and video are stopped, and the
            // connection is closed last. Any failure is swallowed, and the encoder is disposed in
            // every case.
            try
            {
                Task.Run(async () =>
                {
                    client.Send(new LogoutPacket());
                    Conference.Dispose();
                    audio?.Dispose();

                    await LeaveRoom();
                    await StopVideo();
                    client.Dispose();
                }).Wait();
            }
            catch { }
            finally
            {
                encoder?.Dispose();
            }
        }
    }
}
