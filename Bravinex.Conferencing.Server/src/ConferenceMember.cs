/*
 * Pairs an authenticated participant with the conference id it asked to join; the constructor
 * rejects a null for either one.
 */
using Bravinex.Conferencing.Common.Tools;
using System;

namespace Bravinex.Conferencing.Server
{
    public class ConferenceMember
    {
        public ConferenceMember(Participant user,string conferenceId)
        {
            if (user == null || conferenceId == null) throw new ArgumentNullException();

            User = user;
            ConferenceId = conferenceId;
        }

        public Participant User { get; set; }

        public string ConferenceId { get; set; }
    }
}
