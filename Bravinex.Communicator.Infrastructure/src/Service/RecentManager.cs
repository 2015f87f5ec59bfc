/*
 * Keeps an observable list of recent contacts, each matched by the set of its participants' user
 * ids, so that a conversation or a plain participant list maps to a single entry whatever the id
 * order or repeats. AddOrUpdate and AddEmptyIfNotExists both look for an entry with
 * GetByParticipants and, when none matches, build one from the users that UserService returns for
 * those ids. Clear empties the whole list.
 */
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Users;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class RecentManager
    {
        #region Public Fields

        /// <summary>
        /// The collection is observable, so bound views see each addition and each clear; in this
        /// class entries are only appended or cleared all at once.
        /// </summary>
        public ObservableCollection<RecentContact> RecentContacts;

        #endregion Public Fields

        #region Private Fields

        private UserService service;

        #endregion Private Fields

        #region Public Constructors

        public RecentManager(UserService service)
        {
            this.service = service;
            this.RecentContacts = new ObservableCollection<RecentContact>();
        }

        #endregion Public Constructors


        #region Public Methods

        public RecentContact AddEmptyIfNotExists(List<string> participantIds)
        {
            // Reusing the matched entry keeps one entry per participant set, so calling this twice
            // with the same ids returns the same object.
            var existing = this.GetByParticipants(participantIds);

            if (existing == null)
            {
                existing = new RecentContact(this.service.GetUsersByIds(participantIds).ToList());
                this.RecentContacts.Add(existing);
            }

            return existing;
        }

        public void AddOrUpdate(ExtendedConversation conversation)
        {
            // This is a lazy query over the participants, and both the lookup and the user fetch
            // enumerate it.
            var ids = conversation.Participants.Select(p => p.UserId);
            var existing = this.GetByParticipants(ids);

            if (existing != null)
            {
                // A conversation whose id is already attached is skipped, so repeated calls for
                // the same conversation attach it only once.
                if (!existing.Conversations.Any(c => c.ConversationId == conversation.ConversationId))
                {
                    existing.AddConversation(conversation);
                }
            }
            else
            {
                var newRecent = new RecentContact(this.service.GetUsersByIds(ids).ToList());
                newRecent.AddConversation(conversation);
                this.RecentContacts.Add(newRecent);
            }
        }
        public RecentContact GetByParticipants(IEnumerable<string> participants)
        {
            return this.RecentContacts.FirstOrDefault(recent => this.AreSame(recent.Contacts.Select(p => p.UserId), participants));
        }

        #endregion Public Methods

        #region Private Methods

        private bool AreSame(IEnumerable<string> ids1, IEnumerable<string> ids2)
        {
            // Order and duplicates are ignored, so {"a","b","a"} equals {"b","a"}. A null on
            // either side yields false, which means a null participant list matches no entry.
            return ids1 != null && ids2 != null && new HashSet<string>(ids1).SetEquals(ids2);
        }

        public void Clear()
        {
            this.RecentContacts.Clear();
        }
        #endregion Private Methods
    }
}
