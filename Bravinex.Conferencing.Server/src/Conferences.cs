/*
 * Holds conferences and their participants in concurrent lists looked up by id. A Conference
 * exposes its participants directly and also through a Participants view built over a lazy
 * enumeration, so Members reflects later additions and removals. Conferences adds lookup,
 * broadcast to every room and removal of rooms that have emptied.
 */
using Bravinex.Conferencing.Common;
using Bravinex.Conferencing.Common.Abstract;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using Bravinex.Conferencing.Server.Tools;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Conferencing.Server
{
    public class Conference : IIdentifiable<string>, IEnumerable<Participant>
    {
        private ConcurrentList<Participant> participants = new ConcurrentList<Participant>();

        public Conference(string id)
        {
            Id = id;
            // Members wraps the lazy AsEnumerable sequence, so every use of it reads
            // participants.Items again.
            Members = new Participants(AsEnumerable());
        }

        public IEnumerable<Participant> AsEnumerable()
        {
            foreach (var other in participants.Items)
            {
                yield return other;
            }
        }

        public void Broadcast(DataPacket data)
        {
            Members.Send(data);
        }

        public bool AddMember(Participant participant)
        {
            return participants.Add(participant);
        }

        public bool RemoveMember(string participantId)
        {
            return participants.RemoveById(participantId);
        }

        public Participant GetMember(string participantId)
        {
            return participants.GetById(participantId);
        }

        /// <summary>
        /// Enumerating a Conference goes straight to the concurrent list's enumerator, while
        /// AsEnumerable goes through its Items collection.
        /// </summary>
        public IEnumerator<Participant> GetEnumerator()
        {
            return participants.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public Participants Members { get; private set; }
        public string Id { get; private set; }
        public bool Empty { get => participants.Items.Count == 0; }
    }

    /// <summary>
    /// Event arguments that carry a conference together with an author id.
    /// </summary>
    public class ConferenceArgs : ItemsEventArgs<Conference>
    {
        public string AuthorId { get; set; }

        public ConferenceArgs(Conference item, string authorId) : base(item)
        {
            AuthorId = authorId;
        }
    }

    public class Conferences
    {
        ConcurrentList<Conference> items;

        public Conferences()
        {
            items = new ConcurrentList<Conference>();
        }

        public Conference GetById(string conferenceId)
        {
            return items.GetById(conferenceId);
        }

        public bool TryAdd(Conference conference)
        {
            return items.Add(conference);
        }

        /// <summary>
        /// Sends the packet to every member of every conference, one room after another.
        /// </summary>
        public void Broadcast(DataPacket data)
        {
            foreach (var member in Items)
            {
                member.Broadcast(data);
            }
        }


        public void RemoveEmpty()
        {
            // Ids of empty rooms are picked from Items, and each one is then removed by id from
            // the concurrent list.
            foreach (var id in Items.Where(c => c.Empty).Select(c => c.Id))
            {
                items.RemoveById(id);
            }
        }

        public IEnumerable<Conference> AsEnumerable()
        {
            foreach (var conference in Items)
            {
                yield return conference;
            }
        }

        public ICollection<Conference> Items => items.Items;
    }

}
