/*
 * Keeps the server's conferences and their participants and moves participants between them.
 * Joining first removes any participant with the same id, then finds or creates the conference,
 * raising ConferenceStarted only when it is created, and broadcasts a join packet. Removal leaves
 * the room, broadcasts a leave packet and disposes the participant. Periodic callers prune
 * disconnected users and empty rooms, ping every conference, and cap each member's receiving
 * quality by conference size.
 */
using System;
using System.Linq;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;

namespace Bravinex.Conferencing.Server.Service
{
    public class ConferenceService : IDisposable
    {
        public Conferences Conferences { get; private set; }
        public Participants Participants { get; private set; }

        public event EventHandler<ConferenceArgs> ConferenceStarted;

        public ConferenceService()
        {
            Conferences = new Conferences();
            // Participants is given a deferred LINQ query over the members of all conferences, not
            // a separate list of its own.
            Participants = new Participants(
                Conferences.AsEnumerable().SelectMany(c => c.Members)
            );
        }

        public void AddUserToConference(Participant participant, string conferenceId)
        {
            // Removing an existing participant with the same id first keeps a single entry per
            // user id across conferences.
            var oldParticipant = Participants.GetById(participant.Id);
            if (oldParticipant != null)
            {
                RemoveUser(oldParticipant);
            }
            JoinRoom(participant, conferenceId);
        }

        public string DebugInfo()
        {
            string info = "";
            info += $"\t(DEBUG)\t Conf:{Conferences.Items.Count} Clients:{Participants.Count()}\r\n";
            foreach (var conf in Conferences.Items)
            {
                info += $"\t Conference {conf.Id} participants({conf.Members.Count()})\r\n";
                foreach (var member in conf.Members)
                {
                    info += $"\t -> ({member.Id}) connected ({member.IsConnected})\r\n";
                }
            }

            return info;
        }

        public void Dispose()
        {
            Participants.Dispose();
        }

        public void PingAllConferences()
        {
            Conferences.Broadcast(new PingPacket());
        }

        public void RemoveDisconnectedUsers()
        {
            foreach (var disconnected in Participants.GetDisconnected())
            {
                RemoveUser(disconnected);
            }
        }

        public void RemoveEmptyRooms()
        {
            Conferences.RemoveEmpty();
        }

        public void RemoveUser(Participant participant)
        {
            // A null participant, such as an id lookup that found nothing, is ignored.
            if (participant == null)
            {
                return;
            }
            LeaveRoom(participant);
            participant.Dispose();
        }

        private void JoinRoom(Participant user, string roomId)
        {
            var room = Conferences.GetById(roomId);
            if (room == null)
            {
                room = new Conference(roomId);
                Conferences.TryAdd(room);
                // Raised only for a conference created by this join, with the id of the user who
                // started it.
                this.ConferenceStarted?.Invoke(this, new ConferenceArgs(room, user.Id));
            }
            user.SetMembership(room);
            room.AddMember(user);
            //Notify room participants about new member
            room.Broadcast(LoginPacket.CreateJoin(user.Id, roomId));
        }

        public void UpdateUsersReceivingStreamsQualities()
        {
            foreach (var member in this.Participants)
            {
                // The member's own upload estimate and current upload rate, in megabytes, set the
                // budget for raising the qualities it receives.
                var estUploadThroughput = member.Statistics.EstimatedUploadTroughput.MegaBytes;
                var currentUploadMbs = member.Statistics.AvgUploadSpeed.MegaBytes;
                member.ReceivingQualities.Update(estUploadThroughput, currentUploadMbs);
            }
        }

        internal void LimitReceivingQualities()
        {
            foreach (var conf in this.Conferences.Items)
            {
                // Caps by size: 8 or more members get level 0, 4 to 7 get 1, fewer get 2; a
                // 5-member conference is capped at 1.
                if (conf.Members.Count() >= 8)
                {
                    this.SetMaxQuality(conf, 0);
                }
                else if (conf.Members.Count() >= 4)
                {
                    this.SetMaxQuality(conf, 1);
                }
                else
                {
                    this.SetMaxQuality(conf, 2);
                }
            }
        }

        internal void SetMaxQuality(Conference conference, int maxQuality)
        {
            foreach (var member in conference.Members)
            {
                foreach (var stream in member.ReceivingQualities)
                {
                    stream.MaxQuality = maxQuality;
                    // Only lowers: a desired 2 under cap 1 becomes 1, while a desired 0 stays 0
                    // and may later climb up to the cap.
                    stream.DesiredQuality = stream.DesiredQuality > maxQuality ? maxQuality : stream.DesiredQuality;
                }
                // Also applies to streams this member starts receiving later, which take the
                // default when first created.
                member.ReceivingQualities.DefaultMaxReceivingQuality = maxQuality;
            }
        }

        private void LeaveRoom(Participant participant)
        {
            var room = participant.Membership;
            var userId = participant.Id;

            if (room == null)
            {
                return;
            }
            room.RemoveMember(userId);
            // Having left, the participant has no room; a later removal of the same participant
            // (its loop ending after a reconnect) then cannot take its successor out of the room.
            participant.SetMembership(null);
            room.Broadcast(LoginPacket.CreateLeave(userId, room.Id));
        }
    }
}
