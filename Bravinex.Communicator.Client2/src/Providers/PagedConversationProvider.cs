/*
 * Supplies pages of conversation view models to a virtualizing collection. Counts and ranges come
 * from the remote repository under the current filter, and each fetched conversation is enriched,
 * wrapped and turned into a view model by the injected converter. Update must set the filter
 * before counts or pages are requested. GetCountAsync stores the filtered count of the active
 * conversations in localCount, and GetItemsAt later subtracts it from the page offset, so the
 * count should be taken before pages are fetched.
 */
using AlphaChiTech.Virtualization;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Bravinex.Communicator.Client2.Providers
{
    public class PagedConversationProvider : IPagedSourceProviderAsync<ConversationVM>
    {
        private ConversationFilter filter;
        private RemoteRepository repository = null;
        private Func<ExtendedConversation, ConversationVM> converter;
        /// <summary>
        /// Locally held conversations; only their filtered count is used here, both to raise the
        /// total and to shift repository offsets.
        /// </summary>
        private ObservableCollection<ExtendedConversation> activeConversations;
        /// <summary>
        /// Counts only repository conversations under the filter, unlike GetCountAsync, which also
        /// adds the local ones.
        /// </summary>
        public int Count
        {
            get
            {
            return repository.GetConversations(filter).Count();
            }
        }

        public PagedConversationProvider(RemoteRepository repository, ObservableCollection<ExtendedConversation> activeConversations,
            Func<ExtendedConversation, ConversationVM> converter)
        {
            this.repository = repository;
            this.converter = converter;
            this.activeConversations = activeConversations;
        }

        public void Update(ConversationFilter filter)
        {
            this.filter = filter;
        }

        /// <summary>
        /// Runs the synchronous GetItemsAt on the thread pool, so the repository calls happen off
        /// the calling thread.
        /// </summary>
        public Task<PagedSourceItemsPacket<ConversationVM>> GetItemsAtAsync(int pageoffset, int count, bool usePlaceholder)
        {
            return Task.Run(() =>
            {
                return GetItemsAt(pageoffset, count, usePlaceholder);
            });
        }

        /// <summary>
        /// No lookup is done: -1 is returned for every item, as IndexOfAsync also does.
        /// </summary>
        public int IndexOf(ConversationVM item)
        {
            return -1;
        }

        public void OnReset(int count)
        {
        }

        public ConversationVM GetPlaceHolder(int index, int page, int offset)
        {
            return ConversationFactory.GetPlaceholder();
        }

        /// <summary>
        /// The total is repository matches plus filtered active conversations, e.g. 40 + 3 = 43;
        /// any exception from either call yields 0 instead of faulting the task.
        /// </summary>
        public Task<int> GetCountAsync()
        {
            return Task.Run(() =>
            {
                try
                {
                    int repoCount = repository.GetConversations(filter).Count();
                    // As a side effect, caches the local count for the offset shift in GetItemsAt.
                    localCount = RemoteRepository.ApplyFilter(activeConversations, filter).Count();
                    return repoCount + localCount;
                }
                catch
                {
                    return 0;
                }
            });
        }

        public Task<int> IndexOfAsync(ConversationVM item)
        {
            return Task.Run(() =>
            {
                return -1;
            });
        }

        /// <summary>
        /// Written by GetCountAsync on a pool thread and read by GetItemsAt; it stays 0 until a
        /// count has been taken.
        /// </summary>
        int localCount = 0;
        public PagedSourceItemsPacket<ConversationVM> GetItemsAt(int pageoffset, int count, bool usePlaceholder)
        {
            List<ConversationVM> items = new List<ConversationVM>();

            // items is still empty here, so this branch runs on every call and requests the full
            // count.
            if (items.Count < count)
            {
                // Skips the slots of the local conversations: with localCount 3, offset 20 asks
                // the repository from 17, and offset 2 clamps to 0.
                int newOffset = pageoffset - localCount;
                if (newOffset < 0) newOffset = 0;

                // Materializes the range before projecting; LastMessage comes from the last
                // message in the order returned, while the wrapper receives the messages sorted by
                // MessageId.
                var newItems = repository.GetConversationsRange(filter, newOffset, count - items.Count)
                    .ToList()
                    .Select(m =>
                    {
                        m.LastMessage = m.Messages.LastOrDefault()?.Text;
                        m.ParticipantsIds = m.Participants.Select(p => p.UserRefId).ToList();
                        return m;
                    }).ToList()
                    .ConvertAll(c => new ExtendedConversation(c, c.Messages?.OrderBy(m => m.MessageId).ToList()));

                foreach (var item in newItems)
                {
                    // Conversations without messages get an empty string rather than null.
                    item.LastMessage = item.LastMessage ?? "";
                }

                items.AddRange(newItems.ConvertAll(item => converter.Invoke(item)));

            }

            // LoadedAt is stamped in UTC.
            return new PagedSourceItemsPacket<ConversationVM>()
            {
                LoadedAt = DateTime.UtcNow,
                Items = items
            };
        }
    }
}
