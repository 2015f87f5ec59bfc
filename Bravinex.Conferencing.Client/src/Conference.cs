/*
 * Keeps the thread-shared set of remote participants for one room, keyed by id, and turns
 * membership and media changes into events. Incoming traffic reaches it through
 * AddOrGetParticipant and RemoveParticipant. A participant is created the first time its id is
 * seen and disposed once it is removed. Keyframe requests and media-availability changes are only
 * relayed as events, and ConferenceClient subscribes to them.
 */
using Bravinex.Conferencing.Common;
using Bravinex.Conferencing.Common.Abstract;
using System;
using System.Collections.Generic;

namespace Bravinex.Conferencing.Client
{
    public class Conference : IEnumerable<RemoteParticipant>, IDisposable
    {
        private ConcurrentList<RemoteParticipant> participants;

        public Conference()
        {
            participants = new ConcurrentList<RemoteParticipant>();
        }

        public event EventHandler<ItemsEventArgs<RemoteParticipant>> ParticipantRemoved;

        public event EventHandler<ItemsEventArgs<RemoteParticipant>> ParticipantAdded;

        public event EventHandler<MediaChangedEventArgs> ParticipantMediaChanged;

        public event EventHandler RequestedKeyframe;

        /// <summary>
        /// ParticipantAdded fires before the new participant is in the list, so a handler that
        /// enumerates the conference does not yet see it. A later call with the same id returns the
        /// stored instance without raising the event.
        /// </summary>
        public RemoteParticipant AddOrGetParticipant(string participantId)
        {
            var p = participants.GetById(participantId);

            if (p == null)
            {
                p = new RemoteParticipant(participantId);

                ParticipantAdded?.Invoke(this, new ItemsEventArgs<RemoteParticipant>(p));

                participants.Add(p);
            }

            return p;
        }

        public void RemoveParticipant(string participantId)
        {
            var p = participants.GetById(participantId);

            if (p != null)
            {
                // The event and the disposal happen only when Remove reports success, and the
                // event carries the participant before it is disposed.
                if (participants.Remove(p))
                {
                    ParticipantRemoved?.Invoke(this, new ItemsEventArgs<RemoteParticipant>(p));
                    p.Dispose();
                }
            }
        }

        public void OnForcedKeyframe()
        {
            RequestedKeyframe?.Invoke(this, new EventArgs());
        }

        public void OnParticipantMediaChanged(MediaChangedEventArgs args)
        {
            ParticipantMediaChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Enumeration goes over the Items that ConcurrentList exposes.
        /// </summary>
        public IEnumerator<RemoteParticipant> GetEnumerator()
        {
            return participants.Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            foreach (var p in participants.Items)
            {
                p.Dispose();
            }
        }
    }
}
