/*
 * ASP.NET Core MVC controller for listing, viewing, creating, editing and deleting welcome
 * messages through a per-user messenger client. Each action that talks to the messenger first
 * looks up that client by the signed-in user's name and redirects to logout when none exists. The
 * list goes through WelcomeMessageService plus a user list that supplies each author, and the
 * other actions call the messenger directly. Uploaded images are re-encoded to JPEG on creation,
 * while edits send only the text fields and the active flag.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Shared.Models;
using Bravinex.Communicator.Management.Helpers;
using Bravinex.Communicator.Management.Models;
using Bravinex.Communicator.Management.Services;
using Bravinex.Communicator.Management.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;

namespace Bravinex.Communicator.Management.Controllers
{
    /// <summary>
    /// These roles gate every action, and the narrower Authorize on the write actions is checked as
    /// well, so both must pass and GlobalAdministrator alone reaches only Index and Details.
    /// </summary>
    [Authorize(Roles = "Administrators,Operators,GlobalAdministrator")]
    public class WelcomeMessageController : Controller
    {
        /// <summary>
        /// Reassigned by each action that uses the messenger, so it only holds the client for the
        /// current request.
        /// </summary>
        private MessengerClient client = null;
        /// <summary>
        /// Passed as ItemsPerPage both to the service query and to the PagedList built from its
        /// result.
        /// </summary>
        private readonly int pageSize = 25;

        /// <summary>
        /// Accepts either a bound filter object or the same fields as loose query values; the loose
        /// values only rebuild the filter shown back in the view when filter is null, while the
        /// service always receives filter itself, even when it is null.
        /// </summary>
        public IActionResult Index(int page = 1, WelcomeMessageFilterVM filter = null,
            DateTime? DateFrom = null, DateTime? DateTo = null, 
            string Text = null, bool? IsActive = null)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                PagingInfo pagingInfo = new PagingInfo
                {
                    CurrentPage = page,
                    ItemsPerPage = this.pageSize
                };

                WelcomeMessageService service = new WelcomeMessageService(client);

                var result = service.GetWelcomeMessages(filter, pagingInfo);
                // Fetched once so each message's AuthorId is matched in memory; an author missing
                // from this list gives WelcomeMessageExtended a null user.
                var users = client.messenger.GetUsers();

                PagedList<WelcomeMessageExtended> pagedList = new PagedList<WelcomeMessageExtended>(
                    result.item.ConvertAll(s => {
                        User user = users.FirstOrDefault(u => u.UserId == s.AuthorId);
                        return new WelcomeMessageExtended(s, user);
                    }), pagingInfo
                );

                ViewBag.Paging = pagedList.Pagination;
                if (filter == null)
                {
                    ViewBag.Filter = new WelcomeMessageFilterVM
                    {
                        DateFrom = DateFrom,
                        DateTo = DateTo,
                        Text = Text,
                        IsActive = IsActive

                    };
                }
                else
                {
                    ViewBag.Filter = filter;
                }

                return View(pagedList.Items);
            }
            else
            {
                // With no messenger connection for this user name, the session is ended rather
                // than showing an error.
                return RedirectToAction("Logout", "Account");
            }
        }

        public IActionResult Details(int id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                // Passed to the view as returned, including null for an unknown id.
                var model = client.messenger.GetWelcomeMessage(id);
                return View(model);
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }
        }

        [Authorize(Roles = "Administrators,Operators")]
        public IActionResult Create()
        {
            return View();
        }

        [Authorize(Roles = "Administrators,Operators")]
        [HttpPost]
        public IActionResult Create(WelcomeMessageEditVM model)
        {
            // Validation runs before the client lookup, so an invalid form is redisplayed even
            // when the connection is gone.
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    List<DBImage> images = new List<DBImage>();
                    // A null upload list and an empty one both leave images empty, so the message
                    // is created without pictures.
                    if (model.FileImages != null)
                    {
                        if (model.FileImages.Any())
                        {
                            foreach (var fileBase in model.FileImages)
                            {
                                byte[] bytes = JpegBytesFromFileBase(fileBase);
                                // A file that fails conversion comes back as null and is left out,
                                // and the message is still created with the remaining images.
                                if (bytes != null)
                                {
                                    // The stored name is a fixed prefix plus the hex hash of the
                                    // current UTC time as text.
                                    images.Add(new DBImage
                                    {
                                        Data = bytes,
                                        FileName = "welcome_image_" + DateTime.UtcNow.ToString().GetHashCode().ToString("x")
                                    });
                                }
                            }
                        }
                    }

                    client.messenger.CreateWelcomeMessage(model.Title, model.Text, images, model.IsActive);
                    TempData["SuccessMessage"] = "Utworzono nową wiadomość powitalną.";
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
                // The success text stored in TempData survives this redirect and is shown on the
                // list.
                return RedirectToAction("Index");
            }
            else
            {
                return View(model);
            }
        }

        /// <summary>
        /// Re-encodes an uploaded image as JPEG and returns its bytes, or null if opening,
        /// converting or copying throws; the using blocks dispose the converted stream and the
        /// buffer in both cases.
        /// </summary>
        private byte[] JpegBytesFromFileBase(Microsoft.AspNetCore.Http.IFormFile fileBase)
        {
            try
            {
                using (var result = ImageConverter.ConvertImage(fileBase.OpenReadStream(), ImageFormat.Jpeg))
                {
                    using (var memStream = new MemoryStream())
                    {
                        result.CopyTo(memStream);
                        return memStream.ToArray();
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        [Authorize(Roles = "Administrators,Operators")]
        public IActionResult Edit(int id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var rule = client.messenger.GetWelcomeMessage(id);
                // A message that cannot be found falls through to the NotFound at the end.
                if (rule != null)
                {
                    var model = new WelcomeMessageEditVM
                    {
                        MessageId = rule.MessageId,
                        IsActive = rule.IsActive,
                        Text = rule.Text,
                        Title = rule.Title
                    };
                    if (model != null)
                        return View(model);
                    else
                        return NotFound();
                }
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }
            return NotFound();
        }

        [Authorize(Roles = "Administrators,Operators")]
        [HttpPost]
        public IActionResult Edit(WelcomeMessageEditVM model)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    // Only id, title, text and the active flag are sent, and any uploaded files on
                    // the model are not used when editing.
                    var rule = new WelcomeMessage
                    {
                        IsActive= model.IsActive, MessageId = model.MessageId, Text = model.Text, Title = model.Title
                    };
                    client.messenger.UpdateWelcomeMessage(rule);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
                return RedirectToAction("Index");
            }
            else
            {
                return View(model);
            }
        }


        [Authorize(Roles = "Administrators,Operators")]
        public IActionResult Delete(int id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                // Loads the message so the confirmation view can show it before the POST removes
                // it.
                var model = client.messenger.GetWelcomeMessage(id);
                return View(model);
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }
        }

        [Authorize(Roles = "Administrators,Operators")]
        [HttpPost]
        public IActionResult Delete(WelcomeMessage model)
        {
            try
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    client.messenger.RemoveWelcomeMessage(model.MessageId);
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
                return RedirectToAction("Index");
            }
            catch
            {
                // Any exception from the lookup or the removal redisplays the delete view without
                // a model.
                return View();
            }
        }
    }
}
