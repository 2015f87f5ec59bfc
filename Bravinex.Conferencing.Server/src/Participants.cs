/*
 * Wraps a sequence of participants with helpers for lookup, broadcast, filtering and disposal. The
 * filters are lazy LINQ queries over the wrapped sequence, so a result such as GetDisconnected is
 * evaluated again each time it is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Conferencing.Server
{
    public class Participants : IDisposable, IEnumerable<Participant>
    {
        IEnumerable<Participant> participants;

        public Participants(IEnumerable<Participant> participants)
        {
            this.participants = participants;
        }

        public int Count()
        {
            // Walks the whole sequence on every call.
            return participants.Count();
        }

        public void Dispose()
        {
            foreach (var participant in participants)
            {
                participant.Dispose();
            }
        }

        public Participant GetById(string id)
        {
            return participants.FirstOrDefault(p => p.Id == id);
        }

        public Participants GetDisconnected()
        {
            return new Participants(participants.Where(p => !p.IsConnected));
        }

        public IEnumerator<Participant> GetEnumerator()
        {
            return participants.GetEnumerator();
        }

        public void Send(Common.Model.DataPacket dataPacket)
        {
            foreach (var participant in participants)
            {
                participant.Send(dataPacket);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The string overload compares ids. The Participant overload compares references, so a
        /// different instance with the same id is kept.
        /// </summary>
        public Participants Without(string userId)
        {
            return new Participants(participants.Where(p => p.Id != userId));
        }

        public IEnumerable<Participant> Without(Participant participant)
        {
            return new Participants(participants.Where(p => p != participant));
        }
    }
}
