/*
 * Serves the statement pages: it lists, shows, creates and deletes statements through a messenger
 * client that belongs to the signed-in user. Each action first gets that client from
 * CommunicatorConnection.ClientForUser by the user's name, and if none comes back it redirects to
 * Account/Logout. Index loads one page through StatementService and attaches each statement's
 * author from the user list. Create pre-fills a form with active users, and its POST converts
 * uploaded images to JPEG before sending them. DeleteFiltered removes every statement matching a
 * filter, then redirects back to Index with the same filter values.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Shared.Models;
using Bravinex.Communicator.Management.Helpers;
using Bravinex.Communicator.Management.Models;
using Bravinex.Communicator.Management.Services;
using Bravinex.Communicator.Management.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNetCore.Mvc;
using System.Data;
using Bravinex.Communicator.Common;
using Aqua.Dynamic;
namespace Bravinex.Communicator.Management.Controllers
{
    /// <summary>
    /// Several Authorize attributes must all pass, so actions marked for Administrators and
    /// Operators are closed to a user who holds only GlobalAdministrator; that user can still list
    /// and view.
    /// </summary>
    [Authorize(Roles = "Administrators,Operators,GlobalAdministrator")]
    public class StatementController : Controller
    {
        /// <summary>
        /// Number of statements per Index page, passed to both the service query and PagedList.
        /// </summary>
        private readonly int pageSize = 25;

        /// <summary>
        /// Set again at the start of every action; ASP.NET Core creates a controller per request,
        /// so nothing carries over between requests.
        /// </summary>
        private MessengerClient client;

        // GET: Statment
        public IActionResult Index(int page = 1, StatementFilterVM filter = null,
            DateTime? DateFrom = null,
            DateTime? DateTo = null,
            string AuthorDisplayName = null,
            string Text = null,
            bool? IsImportant = null)
        {
            // A null client means this user has no live connection, so the session is ended
            // instead of showing the page.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                PagingInfo info = new PagingInfo()
                {
                    CurrentPage = page,
                    ItemsPerPage = pageSize,
                };

                StatementService service = new StatementService(client);
                Paged<List<Statement>> statements = service.GetStatements(filter, info);

                List<User> users = client.messenger.GetUsers();

                // Each statement is paired with the user whose UserId equals its AuthorId; if no
                // user matches, FirstOrDefault gives null and StatementExtended gets a null
                // author.
                PagedList<StatementExtended> pagedList = new PagedList<StatementExtended>(statements.item.ConvertAll(
                    s =>
                    {
                        User author = users.FirstOrDefault(u => u.UserId == s.AuthorId);
                        return new StatementExtended(s, author);
                    }
                    ), info);

                ViewBag.Paging = pagedList.Pagination;

                // When no filter object is bound, one is rebuilt from the separate query values,
                // such as those DeleteFiltered puts in its redirect, so the view still shows the
                // active filter.
                if (filter == null) { 
                    ViewBag.Filter = new StatementFilterVM
                    {
                        AuthorDisplayName = AuthorDisplayName,
                        Text = Text,
                        DateTo = DateTo,
                        DateFrom = DateFrom,
                        IsImportant = IsImportant
                    };
                }
                else
                {
                    ViewBag.Filter = filter;
                }
                return View(pagedList.Items);
            }
            return RedirectToAction("Logout", "Account");
        }
        public IActionResult Details(int id = -1)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                // With no id in the request, -1 is passed straight to the messenger.
                List<StatementSignature> stateSign = client.messenger.GetStatementSignatures(id);
                // Ajax calls get the view without the layout, and the flag tells the view which
                // form it is in.
                if (Request.IsAjaxRequest())
                {
                    ViewBag.IsAjaxRequest = true;
                    return PartialView(stateSign);
                }
                ViewBag.IsAjaxRequest = false;
                return View(stateSign);
            }
            return RedirectToAction("Logout", "Account");
        }

        /// <summary>
        /// A Statement cannot convert to int, so View(statement) below resolves to
        /// Controller.View(object) and not back to this action.
        /// </summary>
        public IActionResult View(int id = -1)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                Statement statement = client.messenger.GetStatement(id);
                if (Request.IsAjaxRequest())
                {
                    ViewBag.IsAjaxRequest = true;
                    return PartialView(statement);
                }
                ViewBag.IsAjaxRequest = false;
                return View(statement);
            }
            return RedirectToAction("Logout", "Account");
        }

        [Authorize(Roles = "Administrators,Operators")]
        public IActionResult Create(bool important = false)
        {
            // The expiry defaults to one month after today at midnight; AddMonths clamps to the
            // last day of a shorter month.
            StatementCreateVM vm = new StatementCreateVM
            {
                IsImportant = important,
                Expiration = DateTime.Now.Date.AddMonths(1)
            };

            client = CommunicatorConnection.ClientForUser(User.Identity.Name);

            UserService userService = new UserService(client);
            if (client != null)
            {
                var users = userService.GetActiveUsers().OrderBy(u => u.DisplayName);
                vm.Users = users.ToList();
                // Every active user starts selected, so the form targets everyone unless the
                // operator deselects some.
                vm.SelectedGroups = users.Select(x => x.UserId).ToArray();
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }

            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            ViewBag.IsAjaxRequest = false;
            return View(vm);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [Authorize(Roles = "Administrators,Operators")]
        public async Task<IActionResult> Create(StatementCreateVM statement)
        {
            // An invalid model skips the send and falls through to redraw the form with its
            // errors.
            if (ModelState.IsValid)
            {
                // SelectedGroups carries the recipients' user ids, the same values the GET form
                // pre-selects.
                var users = statement.SelectedGroups;
                if (users != null)
                {
                    client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                    if (client != null)
                    {
                        List<DBImage> images = new List<DBImage>();
                        if (statement.FileImages != null && statement.FileImages.Any())
                        {
                            foreach (IFormFile fileBase in statement.FileImages)
                            {
                                // A file that fails conversion comes back as null and is left out,
                                // so the statement is still created with the other images.
                                byte[] jpeg = JpegBytesFromFileBase(fileBase);
                                if (jpeg != null)
                                {
                                    images.Add(new DBImage()
                                    {
                                        Data = jpeg,
                                        FileName = fileBase.FileName
                                    });
                                }
                            }
                        }

                        client.messenger.CreateStatement(
                        statement.Content,
                        statement.IsImportant,
                        users.ToList(),
                        statement.Title,
                        statement.Expiration,
                        statement.PublishDate,
                        images);

                        // TempData keeps the message through the redirect to Index below.
                        TempData["SuccessMessage"] = "Utworzono nowy komunikat";
                    }
                    else
                    {
                        return RedirectToAction("Logout", "Account");
                    }

                    // An Ajax caller gets a JSON string to check instead of a redirect.
                    if (Request.IsAjaxRequest())
                    {
                        return Json("true");
                    }
                    return RedirectToAction("Index");
                }
                ModelState.AddModelError("", "Nie wybrano użytkowników");


            }


            // The user list is not posted back, so it is reloaded before the form is shown again.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                UserService userService = new UserService(client);
                var users = userService.GetActiveUsers().OrderBy(u => u.DisplayName);
                statement.Users = users.ToList();
                // A null selection becomes an empty array so the view can test membership.
                statement.SelectedGroups = statement.SelectedGroups ?? new string[0];
            }

            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(statement);
            }
            ViewBag.IsAjaxRequest = false;
            return View(statement);
        }

        [Authorize(Roles = "Administrators,Operators")]
        public IActionResult Delete(int id = -1)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                Statement statement = client.messenger.GetStatement(id);
                // Shows the confirmation page; the deletion itself needs the POST below.
                return View(statement);
            }
            return RedirectToAction("Logout", "Account");
        }

        /// <summary>
        /// ActionName puts this POST on the Delete route, and the separate method name avoids a
        /// clash with the GET Delete(int) signature.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        [Authorize(Roles = "Administrators,Operators")]
        public IActionResult DeleteConfirmed(int id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                client.messenger.RemoveStatement(id);
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }
            return RedirectToAction("Index");
        }



        [HttpPost]
        [ValidateAntiForgeryToken]
        [Authorize(Roles = "Administrators,Operators")]
        public IActionResult DeleteFiltered(int page = 1,
            DateTime? DateFrom = null,
            DateTime? DateTo = null,
            string AuthorDisplayName = null,
            string Text = null,
            bool? IsImportant = null)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            var statementFilter = new StatementFilterVM();
            if (client != null)
            {
                statementFilter = new StatementFilterVM
                {
                    AuthorDisplayName = AuthorDisplayName,
                    Text = Text,
                    DateTo = DateTo,
                    DateFrom = DateFrom,
                    IsImportant = IsImportant
                };
                StatementService statementService = new StatementService(client);
                // No paging info is passed, so deletion covers whatever the service returns for
                // this filter without a page limit.
                var statements = statementService.GetStatements(statementFilter, null).item;
                try
                {
                    // Deletes one statement at a time; a FaultException stops the loop part way,
                    // keeps the earlier deletions and shows the fault text in place of the count.
                    foreach (Statement statement in statements)
                    {
                        client.messenger.RemoveStatement(statement.StatementId);
                    }
                    TempData["SuccessMessage"] = string.Format("Usunięto {0} komunikaty(ów)", statements.Count);
                }
                catch (System.ServiceModel.FaultException e)
                {
                    TempData["SuccessMessage"] = e.Message;
                }
            }
            ViewBag.Enabled = true;
            // The filter object becomes route values, so Index receives DateFrom, Text and the
            // rest as separate query parameters; if the client was null, an empty filter is sent.
            return RedirectToAction("Index", statementFilter);
        }


        /// <summary>
        /// Re-encodes an upload as JPEG bytes: ImageConverter converts the stream, the result is
        /// copied into memory, and any exception gives null, which the caller skips.
        /// </summary>
        private byte[] JpegBytesFromFileBase(IFormFile fileBase)
        {
            try
            {
                using (var img = ImageConverter.ConvertImage(fileBase.OpenReadStream(), System.Drawing.Imaging.ImageFormat.Jpeg))
                using (var ms = new System.IO.MemoryStream())
                {
                    img.CopyTo(ms);
                    return ms.ToArray();
                }
            }
            catch { }
            return null;
        }
    }
}
