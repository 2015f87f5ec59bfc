/*
 * Lets administrators browse stored conversations and the messages in each one, and shows a
 * conversation create form. Index and MessagesList both start by resolving the messenger client
 * for the signed-in user's name, and send the user to log off when there is none. Browsing then
 * needs either the GlobalAdministrator role or the AllowBrowsingMessageHistory console setting.
 * The fetched conversations or messages are matched in memory against the full user list, so the
 * views receive author and recipient users instead of bare ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Bravinex.Communicator.Management.Models;
using Bravinex.Communicator.Management.ViewModels;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Shared.Models;
using Bravinex.Communicator.Management.Services;
using Bravinex.Communicator.Management.Configuration;
using Microsoft.AspNetCore.Authorization;

namespace Bravinex.Communicator.Management.Controllers
{
    [Authorize(Roles = "Administrators,GlobalAdministrator")]
    public class ConversationController : Controller
    {
        /// <summary>
        /// Set at the start of each action from the current user's name before any use.
        /// </summary>
        private MessengerClient client;
        /// <summary>
        /// Number of conversations requested per page from the service.
        /// </summary>
        private readonly int pageSize = 25;

        public IActionResult Index(ConversationFilterVM filter = null, int page = 1,
            DateTime? DateFrom = null, DateTime? DateTo = null, string AuthorDisplayName = null, string Text = null)
        {
            client = CommunicatorConnection.ClientForUser(this.User.Identity.Name);
            if (client == null)
                return this.RedirectToAction("LogOff", "Account");

            if (this.User.IsInRole("GlobalAdministrator") || ConsoleConfiguration.ConsoleSettings.AllowBrowsingMessageHistory)
            {
                PagingInfo pagingInfo = new PagingInfo()
                {
                    CurrentPage = page,
                    ItemsPerPage = pageSize
                };

                // The user list is loaded once per request, so the per-conversation lookups below
                // run in memory.
                ConversationService conversationManagerService = new ConversationService(client);
                List<User> users = client.messenger.GetUsers();
                Paged<List<ConversationExtended>> pagedResult = conversationManagerService.GetConversations(filter, pagingInfo);

                ViewBag.Paging = pagedResult.paging;

                // With no bound filter model, one is rebuilt from the separate query values so the
                // view can redisplay them. These values are not passed to GetConversations, which
                // received the null filter.
                if (filter == null)
                    ViewBag.Filter = new ConversationFilterVM()
                    {
                        DateFrom = DateFrom,
                        DateTo = DateTo,
                        AuthorDisplayName = AuthorDisplayName,
                        Text = Text
                    };
                else
                    ViewBag.Filter = filter;

                foreach (ConversationExtended conversation in pagedResult.item)
                {
                    // Author is null when no listed user has the conversation's AuthorId.
                    User author = users.FirstOrDefault(u => u.UserId == conversation.AuthorId);

                    // Iterating users rather than ParticipantsIds means a repeated participant id
                    // yields one recipient, and ids with no matching user are dropped.
                    List<User> recipients = users.Where(u => conversation.ParticipantsIds.Any(p => p == u.UserId)).ToList();

                    conversation.Author = author;
                    conversation.Recipients = recipients;
                }

                return View(pagedResult.item);
            }

            return this.RedirectToAction("LogOff", "Account");
        }

        /// <summary>
        /// Without an id in the route or query, -1 is passed to GetMessagesForConversation.
        /// </summary>
        public IActionResult MessagesList(int id = -1)
        {
            client = CommunicatorConnection.ClientForUser(this.User.Identity.Name);
            if (client == null)
                return this.RedirectToAction("Logout", "Account");

            if (this.User.IsInRole("GlobalAdministrator") || ConsoleConfiguration.ConsoleSettings.AllowBrowsingMessageHistory)
            {
                List<User> users = client.messenger.GetUsers();

                // ConvertAll keeps the message order, and pairs a message with a null user when
                // its author is not in the list.
                List<MessageExtended> messages = client.messenger.GetMessagesForConversation(id).ConvertAll(
                    delegate (Message m)
                    {
                        User user = users.FirstOrDefault(x => x.UserId == m.AuthorId);
                        return new MessageExtended(m, user);
                    }
                );

                return View(messages);
            }

            return this.RedirectToAction("Logout", "Account", null);
        }

        //
        // GET: /Conversation/Create

        public ActionResult Create()
        {
            return View();
        }

        //
        // POST: /Conversation/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Conversation conversation)
        {
            // A valid model redirects to Index, and an invalid one redisplays the form with the
            // submitted values.
            if (ModelState.IsValid)
            {
                return RedirectToAction("Index");
            }
            return View(conversation);
        }
    }
}
