/*
 * Runs one capture and one encoder for several identities. Besides its own connection, it opens an
 * extra connection per user id and re-sends every encoded frame through each of them under that
 * id. Most room and quality operations are forwarded to the extra clients as well as to the main
 * one. Init has to run before JoinRoom for the extra clients to join.
 */
using Bravinex.Conferencing.Client.Tools.Audio;
using Bravinex.Conferencing.Common.Abstract;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using VP8Codec;

namespace Bravinex.Conferencing.Client
{
    public class DuplicatedConferenceClient : ConferenceClient
    {
        List<ConferenceClient> additionalClients = new List<ConferenceClient>();

        public DuplicatedConferenceClient(MyselfParticipant client, ICapturer capturer, AudioDevice audio)
            : base(client, capturer, audio)
        {
            this.audio = audio;
        }

        /// <summary>
        /// Connections are opened one after another, one TcpClient per id, and a failed connect
        /// throws with the clients created so far left in the list. Each extra client shares the
        /// capturer and the audio device, so it also subscribes to the device and sends every audio
        /// buffer under its own id.
        /// </summary>
        public async Task Init(string host, int port, List<string> userIds)
        {
            foreach (var id in userIds)
            {
                var tcp = new TcpClient();
                await tcp.ConnectAsync(host, port);
                var protoClient = new ProtoClient<DataPacket>(tcp);
                var myself = new MyselfParticipant(protoClient, id);
                var additionalClient = new ConferenceClient(myself, capturer, audio);
                additionalClients.Add(additionalClient);
            }
        }

        public override void UpdateCaptureDevice(ICapturer capturer)
        {
            foreach (var ad in additionalClients)
            {
                ad.UpdateCaptureDevice(capturer);
            }

            base.UpdateCaptureDevice(capturer);
        }

        /// <summary>
        /// Only the main client's join result is returned; the extra clients' results are ignored.
        /// </summary>
        public override async Task<bool> JoinRoom(string roomId)
        {
            var mainOk = await base.JoinRoom(roomId);

            foreach (var ad in additionalClients)
            {
                await ad.JoinRoom(roomId);
            }

            return mainOk;
        }

        public override async Task LeaveRoom()
        {
            foreach (var ad in additionalClients)
            {
                await ad.LeaveRoom();
            }

            await base.LeaveRoom();
        }

        public override async Task SendVideo(CancellationToken token, LayerDefinitions layers, Action<FrameUploadPacket> frameReadyCallback = null)
        {
            await base.SendVideo(
                token,
                layers,
                capturedFrame =>
                {
                    // The main client has already sent this packet object when the callback runs.
                    // The same object is then re-stamped with each extra client's id before being
                    // sent, so after the loop it carries the last extra id.
                    foreach (var ad in additionalClients)
                    {
                        capturedFrame.AuthorId = ad.client.Id;
                        ad.client.Send(capturedFrame);
                    }
                });
        }

        /// <summary>
        /// This calls the virtual SendVideo, which resolves to this class's override, so every
        /// frame fans out to the extra clients.
        /// </summary>
        public override Task StartVideo(LayerDefinitions layers)
        {
            forceKeyFrame = true;
            capturer.EnableCapture();
            cancelVideoSource = new CancellationTokenSource();
            var token = cancelVideoSource.Token;

            return Task.Run(async () => await SendVideo(token, layers));
        }

        /// <summary>
        /// Video is never started on the extra clients here, so their cancellation source is null
        /// and the cancel is skipped. Each extra client still waits about a second, disables the
        /// shared capturer and announces video as unavailable, so with two extras the whole call
        /// takes roughly three seconds.
        /// </summary>
        public override async Task StopVideo()
        {
            foreach (var ad in additionalClients)
            {
                await ad.StopVideo();
            }

            await base.StopVideo();
        }

        public override void MaximizeReceivingQualityExclusively(string participantId)
        {
            foreach (var ad in additionalClients)
            {
                ad.MaximizeReceivingQualityExclusively(participantId);
            }

            base.MaximizeReceivingQualityExclusively(participantId);
        }

        public override void ResetReceivingQualities(int defaultMaxQuality = 2)
        {
            foreach (var ad in additionalClients)
            {
                ad.ResetReceivingQualities(defaultMaxQuality);
            }

            base.ResetReceivingQualities(defaultMaxQuality);
        }

        public override void Dispose()
        {
            foreach (var ad in additionalClients)
            {
                ad.Dispose();
            }

            base.Dispose();
        }  
    }
}
