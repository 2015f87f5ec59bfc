using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// Joins or leaves a conference. A client sends it to log in to a room; the server broadcasts
    /// it to the room's members when someone joins (Active) or leaves (not Active).
    /// </summary>
    [ProtoContract]
    public class LoginPacket : DataPacket
    {
        public LoginPacket() { }

        public LoginPacket(string authorId, string conferenceId, bool active)
        {
            AuthorId = authorId;
            ConferenceId = conferenceId;
            Active = active;
        }

        public static LoginPacket CreateJoin(string userId, string roomId) => new LoginPacket(userId, roomId, true);
        public static LoginPacket CreateLeave(string userId, string roomId) => new LoginPacket(userId, roomId, false);

        [ProtoMember(1)]
        public string AuthorId { get; set; }

        [ProtoMember(2)]
        public string ConferenceId { get; set; }

        [ProtoMember(3)]
        public bool Active { get; set; }
    }
}
