/*
 * Serves the administration pages for the communicator's users, user groups and organizational
 * units. Most actions start by resolving a per-user MessengerClient from the signed-in name
 * through CommunicatorConnection.ClientForUser, store it in the client field, and send the browser
 * to Account/Logout when none comes back. Lists and lookups mostly go through a UserService built
 * on that client, while every write calls client.messenger directly, and a FaultException from a
 * write usually becomes a model error on the re-rendered form. Form pages come as GET/POST pairs.
 * The GET builds a view model with its select lists, and the POST saves and then returns
 * Json("true") to AJAX callers or redirects otherwise; on failure it rebuilds the select lists and
 * renders the form again. GetFullOus rewrites organizational unit names into slash-joined paths
 * for the parent pickers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravinex.Communicator.Management.Models;
using Bravinex.Communicator.Management.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Bravinex.Communicator.Management.Services;
using Bravinex.Communicator.Management.Helpers;
using System.IO;
using System.Drawing.Imaging;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Authorization;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Shared.Models;
using System.ServiceModel;

namespace Bravinex.Communicator.Management.Controllers
{
    /// <summary>
    /// Any of the comma-separated roles grants access, and the requirement covers every action in
    /// the class, because none of them overrides it.
    /// </summary>
    [Authorize(Roles = "Administrators,GlobalAdministrator")]
    public class UserController : Controller
    {
        /// <summary>
        /// Sent as ItemsPerPage next to the requested page number when Index pages users and Groups
        /// pages groups.
        /// </summary>
        private readonly int pageSize = 25;
        /// <summary>
        /// Reassigned at the start of each action that uses it from the current user's name, so no
        /// action relies on a value left by another; a null result means no connection is available
        /// for this user.
        /// </summary>
        private MessengerClient client;



        // GET: User
        public IActionResult Index(UserFilterVM filter = null, int page = 1, string DisplayName = null, string Name = null, string AdGroup = null, string SelectedManagementGroup = null, string SelectedSourceType = null, bool ShowDeleted = false, bool? IsActive = null)
        {
            // A null client sends the user to logout instead of rendering the list.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                // The page number comes from the query string and defaults to 1.
                PagingInfo pagingInfo = new PagingInfo { CurrentPage = page, ItemsPerPage = pageSize };
                UserService service = new UserService(client);
                // The result carries both the users for the page (item) and the paging data the
                // view reads from ViewBag.Paging.
                var usersObj = service.GetUsers(filter, pagingInfo);
                ViewBag.Paging = usersObj.paging;
                // When no bound filter arrives, ViewBag.Filter is rebuilt from the loose query
                // parameters so the filter form shows them again. The query above still uses
                // filter exactly as it was passed.
                if (filter == null)
                {
                    ViewBag.Filter = new UserFilterVM
                    {
                        DisplayName = DisplayName,
                        Name = Name,
                        AdGroup = AdGroup,
                        SelectedManagementGroup = SelectedManagementGroup,
                        SelectedSourceType = SelectedSourceType,
                        IsActive = IsActive,
                        ShowDeleted = ShowDeleted
                    };
                }
                else
                    ViewBag.Filter = filter;
                // The organizational unit picker is keyed by Id and shows FullName, sorted by that
                // full name.
                ViewBag.AvalaibleOUs = new SelectList(service.GetOUs().OrderBy(ou => ou.FullName), "Id", "FullName");
                return View(usersObj.item);
            }
            else
                return RedirectToAction("Logout", "Account");
        }

        // GET: User/Details/5
        public IActionResult Details(string id = null)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                UserService service = new UserService(client);

                // Loads the user with the extra true argument, then its directly managed users and
                // the chain of organizational units GetOUStack returns for the unit the user
                // belongs to.
                User user = client.messenger.GetUser(id, true);
                List<User> managedUsers = service.GetManagedBy(id);
                List<EFOrganizationalUnit> ousStack = service.GetOUStack(user.OrganizationalUnitId);
                var vm = new UserVM { User = user };
                // The manager is fetched with a second GetUser call only when ManagerId is set;
                // otherwise vm.Manager stays unset.
                if (user.ManagerId != null)
                {
                    User manager = client.messenger.GetUser(user.ManagerId);
                    vm.Manager = manager;
                }
                vm.ManagedUsers = managedUsers;
                vm.OrganizationalUnits = ousStack;
                // AJAX callers get the partial view without the layout, others get the full page.
                // ViewBag.IsAjaxRequest tells the shared view which case it is rendering.
                if (Request.IsAjaxRequest())
                {
                    ViewBag.IsAjaxRequest = true;
                    return PartialView(vm);
                }
                else
                {
                    ViewBag.IsAjaxRequest = false;
                    return View(vm);
                }
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }
        }

        /// <summary>
        /// Enables one user and returns only the _UserActivationPanel partial, with the id as model
        /// and ViewBag.Enabled giving the new state the panel should show.
        /// </summary>
        public IActionResult EnableUser(string id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                // The service call takes a list, so the single id is wrapped in a one-element
                // list.
                client.messenger.SetUsersEnabled(new List<string> { id }, true);
            }
            else
                return RedirectToAction("Logout", "Account");
            ViewBag.Enabled = true;
            return PartialView("_UserActivationPanel", id);
        }


        /// <summary>
        /// Enables or disables every user matching the filter built from the query parameters,
        /// across all pages and not only the page currently shown.
        /// </summary>
        public IActionResult SetUsersEnabled(int page = 1, bool Enabled = true, string DisplayName = null, string Name = null, string AdGroup = null, string SelectedManagementGroup = null, string SelectedSourceType = null, bool? IsActive = null, bool ShowDeleted = false)
        {

            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            // Starts as an empty filter, so the redirect at the end has route values even when no
            // client is available. In that case nothing changes and Index itself then sends the
            // user to logout.
            UserFilterVM filter = new UserFilterVM();
            if (client != null)
            {
                UserService service = new UserService(client);
                filter = new UserFilterVM { DisplayName = DisplayName, Name = Name, AdGroup = AdGroup, SelectedManagementGroup = SelectedManagementGroup, SelectedSourceType = SelectedSourceType, IsActive = IsActive, ShowDeleted = ShowDeleted };
                // GetUserIds resolves the ids of all users the filter matches, with no paging.
                List<string> usersId = service.GetUserIds(filter);

                try
                {
                    client.messenger.SetUsersEnabled(usersId, Enabled);
                }
                catch (FaultException ex)
                {
                    // The fault message travels to the next request through TempData under the
                    // "SuccessMessage" key, and the redirect still happens.
                    TempData["SuccessMessage"] = ex.Message;
                }
            }
            ViewBag.Enabled = true;
            // Passing the filter object turns its public properties into route values, so Index
            // reopens with the same filter applied.
            return RedirectToAction("Index", filter);
        }

        /// <summary>
        /// Enables or disables one group, then reloads that group so the _GroupActivationPanel
        /// partial is rendered from its state after the change.
        /// </summary>
        public IActionResult SetGroupEnabled(string id, bool enabled)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            UserService service = new UserService(client);
            if (client != null)
            {
                client.messenger.SetGroupsEnabled(new List<string> { id }, enabled);
            }
            else
                return RedirectToAction("Logout", "Account");
            EFUserGroup group = service.GetGroup(id);
            return PartialView("_GroupActivationPanel", group);
        }

        /// <summary>
        /// Applies the enabled flag to every group matching the Name, IsEnabled and IsCustom
        /// filter, not only to the groups on one page.
        /// </summary>
        public IActionResult SetGroupsEnabled(string id, bool enabled, int page = 1, string Name = null, bool? IsCustom = null, bool? IsEnabled = null)
        {

            GroupFilterVM filter = null;

            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                UserService service = new UserService(client);
                filter = new GroupFilterVM { Name = Name, IsEnabled = IsEnabled, IsCustom = IsCustom };
                // GetGroups is called without paging. A null result or null Items leaves groups
                // null, and the update is then skipped.
                List<EFUserGroup> groups = service.GetGroups(filter)?.Items;
                // The service is called only when at least one group matches, with each group Id
                // converted to its string form.
                if (groups != null && groups.Any())
                    client.messenger.SetGroupsEnabled(groups.Select(g => g.Id.ToString()).ToList(), enabled);
            }
            else
                return RedirectToAction("Logout", "Account");
            // The filter goes back as route values so the Groups list keeps its filter.
            return RedirectToAction("Groups", filter);
        }

        /// <summary>
        /// Mirror of EnableUser: disables one user and renders the same panel with ViewBag.Enabled
        /// set to false.
        /// </summary>
        public IActionResult DisableUser(string id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                client.messenger.SetUsersEnabled(new List<string> { id }, false);
            }
            else
                return RedirectToAction("Logout", "Account");
            ViewBag.Enabled = false;
            return PartialView("_UserActivationPanel", id);
        }

        /// <summary>
        /// Moves one user into the given CommunicatorGroup and returns the _UserPanel partial, with
        /// the group as model and the user id in ViewBag.UserId.
        /// </summary>
        public IActionResult SetUserGroup(string id, CommunicatorGroup group)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                client.messenger.SetGroup(id, group);
            }
            else
                return RedirectToAction("Logout", "Account");
            ViewBag.UserId = id;
            return PartialView("_UserPanel", group);
        }

        /// <summary>
        /// Assigns the group to every user matching the filter. When no group is posted, the
        /// default CommunicatorGroup.Normal is what gets applied.
        /// </summary>
        public IActionResult SetUsersGroup(int page = 1, CommunicatorGroup group = CommunicatorGroup.Normal, string DisplayName = null, string Name = null, string AdGroup = null, string SelectedManagementGroup = null, string SelectedSourceType = null, bool? IsActive = null, bool ShowDeleted = false)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            UserFilterVM filter = new UserFilterVM();
            if (client != null)
            {
                UserService service = new UserService(client);
                filter = new UserFilterVM { DisplayName = DisplayName, Name = Name, AdGroup = AdGroup, SelectedManagementGroup = SelectedManagementGroup, SelectedSourceType = SelectedSourceType, IsActive = IsActive, ShowDeleted = ShowDeleted };
                List<string> usersId = service.GetUserIds(filter);
                client.messenger.SetUsersGroup(usersId, group);
            }
            ViewBag.Enabled = true;
            return RedirectToAction("Index", filter);
        }



        // GET: User/Create
        public IActionResult Create()
        {
            // Prepares an empty local-user form. The client is used here without the null check
            // the other actions make.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            LocalUserFormVM vm = new LocalUserFormVM();
            // Manager candidates are all active users sorted by DisplayName; the select list value
            // is UserId and the text is DisplayName.
            var managers = client.messenger.GetActiveUsers().OrderBy(u => u.DisplayName);
            vm.AvalibleManagers = new SelectList(managers?.ToList(), "UserId", "DisplayName");
            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(vm);
            }
        }

        // POST: User/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(LocalUserFormVM vm)
        {
            // The client is resolved before validation because the redisplay path below needs it
            // to reload manager candidates.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (ModelState.IsValid)
            {
                if (client != null)
                {
                    try
                    {
                        // The new user is sent as vm.UserVM; a FaultException from the service
                        // keeps the form open with its message as a model error.
                        client.messenger.AddUser(vm.UserVM);
                        // The message survives the redirect through TempData; it tells the admin
                        // the new user appears only after user sources are synchronized.
                        TempData["SuccessMessage"] = "Utworzono nowego użytkownika, będzie on dostępny dopiero po synchronizacji <i>(Ustawienia->Źródła użytkowników->Synchronizuj)</i>.";
                        if (Request.IsAjaxRequest())
                        {
                            ViewBag.IsAjaxRequest = true;
                            // AJAX callers get the JSON string "true", not a JSON boolean.
                            return Json("true");
                        }
                        return RedirectToAction(nameof(Index));
                    }
                    catch (FaultException ex)
                    {
                        ModelState.AddModelError("", ex.Message);
                    }
                }
                else
                    return RedirectToAction("Logout", "Account");
            }
            // Select lists are not posted back with the form, so the manager list is rebuilt
            // before the form is shown again.
            var managers = client.messenger.GetActiveUsers().OrderBy(u => u.DisplayName);
            vm.AvalibleManagers = new SelectList(managers?.ToList(), "UserId", "DisplayName");
            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(vm);
            }
        }

        // GET: User/Edit/5
        public IActionResult Edit(string id = null)
        {
            // Only users returned as LocalUser can be edited here. Other user types, and a null
            // result, fall through to NotFound.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                User user = client.messenger.GetUser(id, true);
                UserService service = new UserService(client);
                if (user is LocalUser)
                {
                    LocalUserFormVM vm = new LocalUserFormVM();

                    // The user being edited is left out of the manager candidates, so nobody can
                    // be chosen as their own manager.
                    var managers = client.messenger.GetActiveUsers().Where(u => u.UserId != user.UserId).OrderBy(u => u.DisplayName);

                    // The unit picker offers only the units GetLocalOUs returns, keyed by Id and
                    // labelled with Name.
                    var ous = service.GetLocalOUs();

                    vm.UserVM = user as LocalUser;
                    vm.AvalibleManagers = new SelectList(managers?.ToList(), "UserId", "DisplayName");
                    vm.AvalibleOUs = new SelectList(ous, "Id", "Name");
                    if (Request.IsAjaxRequest())
                    {
                        ViewBag.IsAjaxRequest = true;
                        return PartialView(vm);
                    }
                    else
                    {
                        ViewBag.IsAjaxRequest = false;
                        return View(vm);
                    }
                }
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }
            return NotFound();
        }

        // POST: User/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(LocalUserFormVM vm)
        {
            // The client is resolved before validation because the redisplay path needs it for the
            // select lists.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (ModelState.IsValid)
            {
                if (client != null)
                {
                    // THIS IS NEEDED, BECAUSE OTHER VALUES DON'T MATTER - ONLY KEY VALUES
                    var user = client.messenger.GetUser(vm.UserVM.UserId, true);
                    // Replaces whatever AccountImage came from model binding with the stored one,
                    // so UpdateUser writes back the current avatar. In this controller the image
                    // is changed only through EditAvatar.
                    if (user != null)
                        vm.UserVM.AccountImage = user.AccountImage;
                    try
                    {
                        client.messenger.UpdateUser(vm.UserVM);
                    }
                    catch (FaultException ex)
                    {

                        ModelState.AddModelError("", ex.Message);
                    }
                    // Checking ErrorCount after the try lets a caught fault fall through to the
                    // redisplay path below instead of reporting success.
                    if (ModelState.ErrorCount == 0)
                    {
                        TempData["SuccessMessage"] = "Zmiany zostały zapisane. Zmiany będą dostępne dopiero po synchronizacji<i> (Ustawienia->Źródła użytkowników->Synchronizuj)</i>.";
                        if (Request.IsAjaxRequest())
                        {
                            ViewBag.IsAjaxRequest = true;
                            return Json("true");
                        }
                        ViewBag.IsAjaxRequest = false;
                        return RedirectToAction(nameof(Index));
                    }
                }
                else
                    return RedirectToAction("Logout", "Account");
            }
            // The redisplay rebuilds both select lists, since neither is posted back.
            UserService service = new UserService(client);
            var ous = service.GetLocalOUs();
            // The user is again left out of their own manager candidates; this list is not sorted,
            // unlike the GET.
            var managers = client.messenger.GetActiveUsers().Where(u => u.UserId != vm.UserVM.UserId);
            vm.AvalibleManagers = new SelectList(managers?.ToList(), "UserId", "DisplayName");
            vm.AvalibleOUs = new SelectList(ous, "Id", "Name");
            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(vm);
            }
        }

        /// <summary>
        /// Shows the avatar form for local users only, filled with their current image and display
        /// name. Other user types and unknown ids get NotFound.
        /// </summary>
        public IActionResult EditAvatar(string id = null)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                User user = client.messenger.GetUser(id, true);
                if (user is LocalUser)
                {
                    UserEditAvatarVM vm = new UserEditAvatarVM();
                    vm.UserId = user.UserId;
                    vm.AccountImage = user.AccountImage;
                    vm.DisplayName = user.DisplayName;

                    if (Request.IsAjaxRequest())
                    {
                        ViewBag.IsAjaxRequest = true;
                        return PartialView(vm);
                    }
                    else
                    {
                        ViewBag.IsAjaxRequest = false;
                        return View(vm);
                    }
                }
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }
            return NotFound();
        }

        // POST: User/EditAvatar/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult EditAvatar(UserEditAvatarVM vm)
        {
            byte[] imageBytes = null;
            // Uploads larger than 100000 bytes are rejected with a model error. Processing
            // continues, but the ModelState check below then skips saving.
            if (vm.AvatarImage != null && vm.AvatarImage.Length > 100000)
            {
                ModelState.AddModelError("", "Maksymalny rozmiar awataru to 100KB.");
            }
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            // The user is looked up before validation so the invalid path can still show the
            // current image. The cast yields null for users that are not LocalUser.
            var user = client?.messenger.GetUser(vm.UserId, true) as LocalUser;
            if (ModelState.IsValid)
            {
                try
                {
                    // The upload is converted to JPEG by ImageConverter and copied into a byte
                    // array that becomes the new AccountImage.
                    using (var input = ImageConverter.ConvertImage(vm.AvatarImage.OpenReadStream(), ImageFormat.Jpeg))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            input.CopyTo(memoryStream);
                            imageBytes = memoryStream.ToArray();
                        }
                    }
                }
                catch
                {
                    // With no file posted, OpenReadStream on null throws, and no error is added
                    // here. ModelState stays valid and imageBytes stays null, so the stored avatar
                    // is replaced with null.
                    if (vm.AvatarImage != null)
                        ModelState.AddModelError("", "Plik nie jest obrazem.");
                }

                if (client != null && ModelState.IsValid)
                {
                    // If the user is not a local user, nothing is saved, but the request still
                    // ends with the success response below.
                    if (user != null)
                    {
                        user.AccountImage = imageBytes;
                        client.messenger.UpdateUser(user);
                        TempData["SuccessMessage"] = "Zmiany zostały zapisane(Zmiany będą widoczne po restarcie)";
                    }
                    if (Request.IsAjaxRequest())
                    {
                        // This action answers AJAX callers with a JSON boolean true, unlike the
                        // string "true" returned by the other forms.
                        return Json(true, new Newtonsoft.Json.JsonSerializerSettings());
                    }
                    return RedirectToAction(nameof(Index));
                }
                else if (client == null)
                    return RedirectToAction("Logout", "Account");
            }
            // The uploaded file is not shown back, so the form re-renders with the image still
            // stored for the user.
            vm.AccountImage = user?.AccountImage;

            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(vm);
            }

        }


        /// <summary>
        /// The user is loaded before RestoreUser so a fault can re-render the Restore view with
        /// that user as model.
        /// </summary>
        public IActionResult Restore(string id = null)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                User user = client.messenger.GetUser(id);
                try
                {
                    client.messenger.RestoreUser(id);
                }
                catch (FaultException ex)
                {
                    ModelState.AddModelError("", ex.Message);
                    // On a fault the method returns the Restore view, with the message in
                    // ModelState, instead of redirecting.
                    return View(user);
                }

            }
            else
                return RedirectToAction("Logout", "Account");
            return RedirectToAction(nameof(Index));
        }

        // GET: User/Delete/5
        public IActionResult Delete(string id = null)
        {
            // Renders the confirmation page for the user; the deletion itself happens in the POST
            // below.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                User user = client.messenger.GetUser(id);
                return View(user);
            }
            else
                return RedirectToAction("Logout", "Account");
        }


        // POST: User/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public IActionResult DeleteConfirmed(string id)
        {
            // Bound to the Delete action name, so the confirmation form posts to the same URL.
            // With no client, nothing is deleted and the browser is sent to Index.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                User user = client.messenger.GetUser(id);
                try
                {
                    client.messenger.DeleteUser(id);
                }
                catch (FaultException ex)
                {
                    ModelState.AddModelError("", ex.Message);
                    return View(user);
                }

            }
            return RedirectToAction(nameof(Index));
        }


        public IActionResult Groups(GroupFilterVM filter = null, int page = 1)
        {

            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                PagingInfo pagingInfo = new PagingInfo { CurrentPage = page, ItemsPerPage = pageSize };
                UserService service = new UserService(client);
                // The paged result carries Items for the view and Pagination for ViewBag.Paging.
                var groups = service.GetGroups(filter, pagingInfo);
                ViewBag.Paging = groups.Pagination;
                // An empty GroupFilterVM stands in when none was bound, so the filter form always
                // has a model.
                if (filter == null)
                    ViewBag.Filter = new GroupFilterVM();
                else
                    ViewBag.Filter = filter;
                return View(groups.Items);
            }
            else
                return RedirectToAction("Logout", "Account");
        }

        /// <summary>
        /// Builds the group form with the current members preselected and the users who may be
        /// added.
        /// </summary>
        public IActionResult EditGroup(string id = null)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                UserService service = new UserService(client);
                EFUserGroup group = service.GetGroup(id);
                List<User> users = service.GetActiveUsers();
                IOrderedEnumerable<User> avalibleUsers = null;
                // Custom groups accept only local users as candidates; other groups offer every
                // active user, sorted by DisplayName in both cases.
                if (group.IsCustom)
                    avalibleUsers = users.Where(u => u is LocalUser).OrderBy(u => u.DisplayName);
                else
                    avalibleUsers = users.OrderBy(u => u.DisplayName);
                // The id must parse as a Guid. A null or malformed id makes the Guid constructor
                // throw before the view is built.
                var managedUsers = service.GetUsers(new UserFilterVM { GroupId = new Guid(id) });
                var vm = new UserGroupFormVM { Group = group, SelectedUsers = managedUsers.item.Select(u => u.UserId).ToArray(), AvalibleUsers = avalibleUsers?.ToList() };
                if (Request.IsAjaxRequest())
                {
                    ViewBag.IsAjaxRequest = true;
                    return PartialView(vm);
                }
                else
                {
                    ViewBag.IsAjaxRequest = false;
                    return View(vm);
                }
            }
            else
                return RedirectToAction("Logout", "Account");

        }

        // POST: User/EditGroup/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EditGroup(UserGroupFormVM vm)
        {
            // The client is resolved before validation because the redisplay path needs it to
            // reload the candidate users.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (ModelState.IsValid)
            {
                if (client != null)
                {
                    try
                    {
                        // The group is updated before membership is assigned; if UpdateGroup
                        // faults, AssignGroup is not called.
                        client.messenger.UpdateGroup(vm.Group);
                        // An empty selection is sent as an empty list rather than null.
                        client.messenger.AssignGroup(vm.SelectedUsers?.ToList() ?? new List<string>(), vm.Group.Id);
                    }
                    catch (FaultException ex)
                    {
                        ModelState.AddModelError("", ex.Message);
                    }
                    if (ModelState.ErrorCount == 0)
                    {
                        TempData["SuccessMessage"] = "Zmiany zostały zapisane. Zmiany będą dostępne dopiero po synchronizacji<i> (Ustawienia->Źródła użytkowników->Synchronizuj)</i>.";
                        if (Request.IsAjaxRequest())
                        {
                            ViewBag.IsAjaxRequest = true;
                            return Json("true");
                        }
                        ViewBag.IsAjaxRequest = false;
                        return RedirectToAction(nameof(Groups));
                    }
                }
                else
                    return RedirectToAction("Logout", "Account");
            }
            // Candidate users are rebuilt with the same custom-group rule as the GET;
            // SelectedUsers keeps the posted selection.
            UserService service = new UserService(client);
            var users = service.GetActiveUsers();
            IOrderedEnumerable<User> avalibleUsers = null;
            if (vm.Group.IsCustom)
                avalibleUsers = users.Where(u => u is LocalUser).OrderBy(u => u.DisplayName);
            else
                avalibleUsers = users.OrderBy(u => u.DisplayName);
            vm.AvalibleUsers = avalibleUsers.ToList();
            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(vm);
            }
        }

        /// <summary>
        /// Renders a blank group form without contacting the server.
        /// </summary>
        public IActionResult CreateGroup(string id = null)
        {

            EFUserGroup group = new EFUserGroup();
            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(group);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(group);
            }
        }

        // POST: User/CreateGroup
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CreateGroup(EFUserGroup vm)
        {
            // The client is resolved only for valid input. Invalid input goes straight back to the
            // form with no server call.
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    try
                    {
                        client.messenger.AddGroup(vm);
                    }
                    catch (FaultException ex)
                    {
                        ModelState.AddModelError("", ex.Message);
                    }
                    if (ModelState.ErrorCount == 0)
                    {
                        TempData["SuccessMessage"] = "Zmiany zostały zapisane. Zmiany będą dostępne dopiero po synchronizacji<i> (Ustawienia->Źródła użytkowników->Synchronizuj)</i>.";

                        if (Request.IsAjaxRequest())
                        {
                            ViewBag.IsAjaxRequest = true;
                            return Json("true");
                        }
                        ViewBag.IsAjaxRequest = false;
                        return RedirectToAction(nameof(Groups));
                    }
                }
                else
                    return RedirectToAction("Logout", "Account");
            }
            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(vm);
            }
        }

        /// <summary>
        /// Renders the confirmation page for deleting the group with this id.
        /// </summary>
        public IActionResult DeleteGroup(string id = null)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                UserService service = new UserService(client);
                EFUserGroup group = service.GetGroup(id);
                return View(group);
            }
            else
                return RedirectToAction("Logout", "Account");
        }

        // POST: User/DeleteGroup/5
        [HttpPost, ActionName("DeleteGroup")]
        [ValidateAntiForgeryToken]
        public IActionResult DeleteGroupConfirmed(string id)
        {
            // Bound to the DeleteGroup action name. The group is loaded before deletion so a fault
            // can re-render the confirmation view with it.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                UserService service = new UserService(client);
                EFUserGroup group = service.GetGroup(id);
                try
                {
                    client.messenger.DeleteGroup(id);
                }
                catch (FaultException ex)
                {
                    ModelState.AddModelError("", ex.Message);
                    return View(group);
                }

            }
            return RedirectToAction(nameof(Groups));
        }

        /// <summary>
        /// The organizational unit tree list is loaded with the optional filter.
        /// </summary>
        public IActionResult OUs(OUFilterVM filter = null, int page = 1)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                UserService service = new UserService(client);
                var ous = service.GetOUs(filter);
                // Top-level entries are sorted by Unit.Name, and RecursiveOrder is then called on
                // each entry.
                ous = ous.OrderBy(o => o.Unit.Name).ToList();
                ous.ForEach(o => o.RecursiveOrder());
                return View(ous);
            }
            else
                return RedirectToAction("Logout", "Account");
        }

        /// <summary>
        /// Receives the ids of the checked units and enables exactly those, disabling all the
        /// others.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult OUs(string[] selectedOUs)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                UserService service = new UserService(client);
                List<EFOrganizationalUnit> ous = service.GetOUs();
                // Every known unit id not among the checked ones is disabled. For units a, b and c
                // with only b checked, disable is a and c and enable is b. The ids are compared as
                // plain strings against each Id's ToString form.
                List<string> disable = (ous?.Select(o => o.Id.ToString())).Except(selectedOUs).ToList();
                List<string> enable = selectedOUs.ToList();

                // Disabling runs before enabling, and each call is made only when its list is
                // non-empty.
                if (disable != null && disable.Any())
                {
                    client.messenger.SetOUsEnabled(disable, false);
                }

                if (selectedOUs != null && selectedOUs.Any())
                {
                    client.messenger.SetOUsEnabled(enable, true);
                }
                            
                // Set only on the path where a client was available and the calls ran.
                TempData["SuccessMessage"] = "Zmiany zostały zapisane. Zmiany będą dostępne dopiero po synchronizacji<i> (Ustawienia->Źródła użytkowników->Synchronizuj)</i>.";
            }
            else
                return RedirectToAction("Logout", "Account");
            return RedirectToAction(nameof(OUs));
        }

        // GET: User/CreateOU
        public IActionResult CreateOU(Guid? parentId = null)
        {
            // Prepares the new-unit form with every unit offered as a parent under its full path
            // name.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            UserService service = new UserService(client);
            List<EFOrganizationalUnit> OUs = service.GetOUs();
            // A null exclude keeps every unit whose stack comes back non-null.
            OUs = GetFullOus(OUs, service, null);
            // A parentId from the query string preselects that parent in the form.
            OUFormVM vm = new OUFormVM { OU = new EFOrganizationalUnit { ParentId = parentId }, AvalibleOUs = new SelectList(OUs, "Id", "Name") };
            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(vm);
            }
        }

        // POST: User/CreateOU
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CreateOU(OUFormVM vm)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (ModelState.IsValid)
            {
                if (client != null)
                {
                    try
                    {
                        client.messenger.AddOU(vm.OU);
                    }
                    catch (FaultException ex)
                    {
                        ModelState.AddModelError("", ex.Message);
                    }
                    if (ModelState.ErrorCount == 0)
                    {
                        TempData["SuccessMessage"] = "Zmiany zostały zapisane. Zmiany będą dostępne dopiero po synchronizacji<i> (Ustawienia->Źródła użytkowników->Synchronizuj)</i>.";

                        if (Request.IsAjaxRequest())
                        {
                            ViewBag.IsAjaxRequest = true;
                            return Json("true");
                        }
                        ViewBag.IsAjaxRequest = false;
                        return RedirectToAction("OUs");
                    }
                }
                else
                    return RedirectToAction("Logout", "Account");
            }
            // The parent list is rebuilt with full path names, since select lists are not posted
            // back.
            UserService service = new UserService(client);
            List<EFOrganizationalUnit> OUs = service.GetOUs();
            OUs = GetFullOus(OUs, service, null);
            vm.AvalibleOUs = new SelectList(OUs, "Id", "Name");
            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(vm);
            }
        }

        /// <summary>
        /// Rewrites each unit's Name into its full path and returns the units sorted by that path.
        /// Units whose stack contains exclude, or whose stack is null, are dropped.
        /// </summary>
        public List<EFOrganizationalUnit> GetFullOus(List<EFOrganizationalUnit> ous, UserService service, Guid? exclude)
        {
            // fullNames holds the computed path for each unit; a unit with no entry is dropped in
            // the second pass.
            Dictionary<Guid, string> fullNames = new Dictionary<Guid, string>();
            List<Guid> excluded = new List<Guid>();
            foreach (var ou in ous)
            {
                // GetOUStack is given the whole list, so every path is built from the same
                // in-memory set of units.
                var stack = service.GetOUStack(ou.Id, ous);
                // When exclude is set, a unit whose stack contains the excluded id gets no path
                // and is later dropped.
                if (exclude.HasValue && stack.Any(o => o.Id == exclude))
                    continue;
                if (stack != null)
                {
                    var temp = stack.Select(c => c.Name);
                    // Stack names A, B and C join to "A / B / C".
                    string fullName = String.Join(" / ", temp);
                    // Dictionary.Add throws ArgumentException if the same Id appears twice in ous.
                    fullNames.Add(ou.Id, fullName);

                }
            }
            // The second pass writes the path into Name on the unit objects passed in, so callers
            // see the changed names on those objects.
            foreach (var ou in ous)
            {
                if (fullNames.TryGetValue(ou.Id, out string temp))
                {
                    ou.Name = temp;
                }
                else
                {
                    excluded.Add(ou.Id);
                }
            }
            // Sorting by the path string keeps a unit just ahead of its children, for example "A",
            // then "A / B", then "B".
            return ous.Where(ou => !excluded.Any(ex => ex == ou.Id)).OrderBy(o => o.Name).ToList();
        }

        /// <summary>
        /// Builds the edit form with the unit, its possible parents, all active users and the users
        /// currently in the unit preselected.
        /// </summary>
        public IActionResult EditOU(Guid id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            UserService service = new UserService(client);
            EFOrganizationalUnit ou = service.GetOU(id);
            List<EFOrganizationalUnit> OUs = service.GetOUs();
            List<User> users = service.GetActiveUsers().OrderBy(u => u.DisplayName).ToList();
            // Users already in this unit are found through the OuId filter and become the initial
            // selection.
            List<string> managed = service.GetUserIds(new UserFilterVM { OuId = id });
            // Passing the unit's own id drops every unit whose stack contains it from the parent
            // list.
            OUs = GetFullOus(OUs, service, id);
            
            // The unit itself is filtered out once more before the parent list is built.
            OUFormVM vm = new OUFormVM { OU = ou, AvalibleOUs = new SelectList(OUs.Where(o => o.Id != id), "Id", "Name"), AvalibleUsers = users, SelectedUsers = managed.ToArray() };
            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(vm);
            }
        }

        // POST: User/EditOU/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EditOU(OUFormVM vm)
        {
            // The client is resolved before validation because the redisplay path needs it for the
            // lists.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (ModelState.IsValid)
            {
                if (client != null)
                {
                    try
                    {
                        // The unit is updated before its users are assigned; a fault in UpdateOU
                        // skips AssignOU.
                        client.messenger.UpdateOU(vm.OU);
                        client.messenger.AssignOU(vm.SelectedUsers?.ToList() ?? new List<string>(), vm.OU.Id);
                    }
                    catch (FaultException ex)
                    {
                        ModelState.AddModelError("", ex.Message);
                    }
                    if (ModelState.ErrorCount == 0)
                    {
                        TempData["SuccessMessage"] = "Zmiany zostały zapisane. Zmiany będą dostępne dopiero po synchronizacji<i> (Ustawienia->Źródła użytkowników->Synchronizuj)</i>.";
                        if (Request.IsAjaxRequest())
                        {
                            ViewBag.IsAjaxRequest = true;
                            return Json("true");
                        }
                        ViewBag.IsAjaxRequest = false;
                        return RedirectToAction(nameof(UserController.OUs));
                    }
                }
                else
                    return RedirectToAction("Logout", "Account");
            }
            UserService service = new UserService(client);
            var users = service.GetActiveUsers().OrderBy(u => u.DisplayName);
            var OUs = service.GetOUs();
            // With a null OU the exclude is null, so no unit is dropped from the parent list.
            OUs = GetFullOus(OUs, service, vm.OU?.Id);
            vm.AvalibleOUs = new SelectList(OUs.Where(o => o.Id != vm.OU?.Id), "Id", "Name");
            vm.AvalibleUsers = users.ToList();
            if (Request.IsAjaxRequest())
            {
                ViewBag.IsAjaxRequest = true;
                return PartialView(vm);
            }
            else
            {
                ViewBag.IsAjaxRequest = false;
                return View(vm);
            }
        }
        
        // GET: User/DeleteOU/5
        public IActionResult DeleteOU(Guid id)
        {
            // Renders the confirmation page for removing the unit with this id.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                UserService service = new UserService(client);
                EFOrganizationalUnit ou = service.GetOU(id);
                return View(ou);
            }
            else
                return RedirectToAction("Logout", "Account");
        }

        // POST: User/DeleteOU/5
        [HttpPost, ActionName("DeleteOU")]
        [ValidateAntiForgeryToken]
        public IActionResult DeleteOUConfirmed(Guid id)
        {
            // Bound to the DeleteOU action name. The unit is loaded before removal so a fault can
            // re-render the view with it; with no client it just redirects.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                UserService service = new UserService(client);
                EFOrganizationalUnit ou = service.GetOU(id);
                try
                {
                    client.messenger.RemoveOU(id);
                }
                catch (FaultException ex)
                {
                    ModelState.AddModelError("", ex.Message);
                    return View(ou);
                }

            }
            return RedirectToAction(nameof(OUs));
        }

        /// <summary>
        /// Adds nothing beyond the base Controller disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
