/*
 * Wraps an authenticated client as a conference member: a participant with the authenticated user
 * id and the client stream's statistics, bound to the authenticated conference id.
 */
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;

namespace Bravinex.Conferencing.Server.Factory
{
    public class ConferenceMemberFactory
    {
        public static ConferenceMember Create(ProtoClient<DataPacket> client, AuthenticationResult authenticationResult)
        {
            var participant = new Participant(client, authenticationResult.UserId)
            {
                Statistics = client.Stream.Stats
            };
            return new ConferenceMember(participant, authenticationResult.ConferenceId);
        }
    }
}
