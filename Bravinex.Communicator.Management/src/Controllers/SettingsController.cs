/*
 * Serves the administration pages for the messenger server's configuration. Most settings sections
 * have a GET action and a POST action. The GET action finds the signed-in user's server connection
 * through CommunicatorConnection.ClientForUser, reads the whole settings object with GetSettings
 * and renders one section of it. The POST action sends the edited section back through
 * UpdateSettings and redirects to the GET action with a success message in TempData. When no
 * connection exists for the user name, most actions redirect to Account/Logout. User-source
 * actions work on acquirer parameters by id instead. A few actions work locally: they rewrite
 * settings files, restart services through the command shell, or upload a client installer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Bravinex.Communicator.Management.Models;
using System.ServiceModel;
using Bravinex.Communicator.Common.DTO;
using Microsoft.AspNetCore.Mvc;
using Bravinex.Communicator.Common.Tools;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Bravinex.Communicator.Management.Configuration;
using Bravinex.Communicator.Management.Services;
using Bravinex.Communicator.Management.ViewModels.Settings;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Bravinex.Communicator.Management.ViewModels;
using Bravinex.Communicator.Management.ViewModels.Account;

namespace Bravinex.Communicator.Management.Controllers
{
    /// <summary>
    /// Every action needs one of these two roles, and some actions add a stricter
    /// GlobalAdministrator check. Antiforgery validation applies automatically to unsafe HTTP
    /// methods such as POST, so each posting form must carry the token.
    /// </summary>
    [Authorize(Roles = "Administrators,GlobalAdministrator")]
    [AutoValidateAntiforgeryToken]
    public class SettingsController : Controller
    {
        /// <summary>
        /// Holds the connection for the current request's user. Each action that talks to the
        /// server sets it again first. Controllers are created per request by default, so nothing
        /// is carried between requests through this field.
        /// </summary>
        MessengerClient client;

        /// <summary>
        /// Renders the full settings object. A null result from GetSettings falls through to
        /// NotFound, while a missing connection logs the user out instead.
        /// </summary>
        public IActionResult Edit()
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                if (settings != null)
                {
                    return View(settings);
                }
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }

            return NotFound();
        }

        [HttpPost]
        public IActionResult Edit(Settings settings)
        {
            // With valid input and a live connection, the action redirects to the GET page, which
            // reads the settings from the server again.
            if (ModelState.IsValid)
            {
                string settFile = Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), "settings.txt");
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    return RedirectToAction("Edit");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            // Invalid input renders the Edit view again by name, without passing a model.
            return View("Edit");
        }

        /// <summary>
        /// Loads the same full settings object as Edit for the license page, with the same NotFound
        /// and logout outcomes.
        /// </summary>
        public IActionResult EditLicense()
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                if (settings != null)
                {
                    return View(settings);
                }
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }

            return NotFound();
        }

        [HttpPost]
        public IActionResult EditLicense(string cd)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    // A blank or whitespace-only key adds a model-level error, so UpdateCDKey is
                    // only ever called with text that has at least one visible character.
                    if (string.IsNullOrWhiteSpace(cd))
                    {
                        ModelState.AddModelError("", "Klucz nie może być pusty.");
                    }
                    else
                    {
                        client.messenger.UpdateCDKey(cd);
                        TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    }
                    // Both branches redirect to the GET page (post-redirect-get), so refreshing
                    // the browser does not send the key again.
                    return RedirectToAction("EditLicense");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            return View("EditLicense");
        }

        [HttpGet]
        public IActionResult General()
        {
            // Renders only the GeneralSettings section of the settings object; the matching POST
            // below sends that one section back.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                return View(settings.GeneralSettings);
            }
            return RedirectToAction("Logout", "Account");
        }

        [HttpPost]
        public IActionResult General(GeneralSettings model)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    // UpdateSettings is called with a different section type in each POST action
                    // of this controller, so each call hands over only the section edited on its
                    // page.
                    client.messenger.UpdateSettings(model);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    return RedirectToAction("General");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            // Invalid input renders the view again by name without the posted model.
            return View("General");
        }

        [HttpGet]
        public IActionResult Database()
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                return View(settings.DatabaseSettings);
            }
            return RedirectToAction("Logout", "Account");
        }

        [HttpPost]
        public IActionResult Database(DatabaseSettings model)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    client.messenger.UpdateSettings(model);
                    // This action saves the database settings but does not restart the server, so
                    // the message asks for a restart. The Restart action further down does that
                    // separately.
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane. Proszę zrestartować serwer.";
                    return RedirectToAction("Database");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            return View("Database");
        }

        [HttpGet]
        public IActionResult Client()
        {
            // The client section shown here is merged field by field into the stored section by
            // the POST below, not replaced.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                return View(settings.ClientSettings);
            }
            return RedirectToAction("Logout", "Account");
        }

        [HttpPost]
        public IActionResult Client(ClientSettings model)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    // Reads the server's current client section and copies onto it only the fields
                    // listed below from the form. Other ClientSettings fields, such as AutoUpdate
                    // and AutoUpdateFileName managed by the Updater page, keep their stored values
                    // instead of being reset to model defaults.
                    var settings = client.messenger.GetSettings()?.ClientSettings;
                    settings.AllowClose = model.AllowClose;
                    settings.AllowLogout = model.AllowLogout;
                    settings.DisableAttachments = model.DisableAttachments;
                    settings.DisableFileTransfer = model.DisableFileTransfer;
                    settings.DisableSavingCredentials = model.DisableSavingCredentials;
                    settings.DisableVideoConferences = model.DisableVideoConferences;
                    settings.DisableConversationHistory = model.DisableConversationHistory;
                    settings.DisableCalendar = model.DisableCalendar;
                    settings.IconName = model.IconName;
                    settings.VideoQuality = model.VideoQuality;
                    settings.DefaultUserListView = model.DefaultUserListView;
                    settings.CustomFileSavePath = model.CustomFileSavePath;
                    // Sends the merged section, not the raw posted model.
                    client.messenger.UpdateSettings(settings);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    return RedirectToAction("Client");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            return View("Client");
        }

        [HttpGet]
        public IActionResult Mailing()
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                return View(settings.EMailSettings);
            }
            return RedirectToAction("Logout", "Account");
        }

        [HttpPost]
        public IActionResult Mailing(EMailSettings model)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    client.messenger.UpdateSettings(model);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    return RedirectToAction("Mailing");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            return View("Mailing");
        }

        [HttpGet]
        public IActionResult Server()
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                // Shows the server section; besides saving it, the POST below also rewrites a
                // local address file.
                var settings = client.messenger.GetSettings();
                return View(settings.ServerSettings);
            }
            return RedirectToAction("Logout", "Account");
        }

        [HttpPost]
        public IActionResult Server(ServerSettings model)
        {
            // Builds the path of a text file in the application's DataDirectory. After the server
            // settings are saved, this file is overwritten with the callback endpoint address made
            // from the new host and port.
            string settFile = Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), "settings.txt");
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    // Settings go to the server first, so if this call throws, the local file
                    // keeps its old address.
                    client.messenger.UpdateSettings(model);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";

                    using (StreamWriter sr = new StreamWriter(System.IO.File.Open(settFile, FileMode.Create)))
                    {
                        sr.Write($"net.tcp://{model.ServerHost}:{model.MainPort}/CallbackService");
                    }

                    return RedirectToAction("Server");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            return View("Server");
        }

        /// <summary>
        /// This method has no verb attribute; for POST requests, ASP.NET Core picks the HttpPost
        /// overload below because its method constraint matches.
        /// </summary>
        public IActionResult Video()
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                return View(settings.VideoSettings);
            }
            return RedirectToAction("Logout", "Account");
        }

        [HttpPost]
        public IActionResult Video(VideoSettings model)
        {
            // Only the two default-profile choices come from the form. The camera and
            // screen-capture profile lists are taken from the server's current VideoSettings, so
            // saving this page keeps every stored profile.
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    var communicatorSettings = client.messenger.GetSettings();
                    communicatorSettings.VideoSettings.DefaultCameraProfile = model.DefaultCameraProfile;
                    communicatorSettings.VideoSettings.DefaultScreenCaptureProfile = model.DefaultScreenCaptureProfile;

                    client.messenger.UpdateSettings(communicatorSettings.VideoSettings);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    return RedirectToAction("Video");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }

            // Invalid input also redirects to the GET page, so the form is reloaded from the
            // server's values instead of showing the posted ones.
            return RedirectToAction("Video");
        }

        /// <summary>
        /// With no id, a blank VideoProfile is shown for creating a new one; with an id, the form
        /// is filled from GetProfile. The profileType argument is not used here; the POST reads
        /// profileType from the request query string.
        /// </summary>
        public IActionResult UpdateVideoProfile(string id = null, string profileType = null)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();

                VideoProfile profile = new VideoProfile();
                if (id != null)
                {
                    profile = settings.VideoSettings.GetProfile(id);
                }
                return View(profile);
            }
            return RedirectToAction("Logout", "Account");
        }

        [HttpPost]
        public IActionResult UpdateVideoProfile(VideoProfile profile)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    var settings = client.messenger.GetSettings();

                    // A false result from UpdateProfile is taken as no existing profile to update,
                    // and the posted profile is then appended. The query value camera selects
                    // CameraProfiles, and any other value selects ScreenCaptureProfiles. With no
                    // profileType in the query nothing is appended, yet the section is still saved
                    // and the success message set.
                    if (!settings.VideoSettings.UpdateProfile(profile))
                    {
                        if (Request.Query.TryGetValue("profileType", out var profileType))
                        {
                            if (profileType.ToString() == "camera")
                            {
                                settings.VideoSettings.CameraProfiles.Add(profile);
                            }
                            else
                            {
                                settings.VideoSettings.ScreenCaptureProfiles.Add(profile);
                            }
                        }
                    }

                    // The whole VideoSettings section, including the edited or appended profile,
                    // goes back in one call.
                    client.messenger.UpdateSettings(settings.VideoSettings);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    return RedirectToAction("Video");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            return View("UpdateVideoProfile");
        }

        /// <summary>
        /// This GET action changes data: it removes the profile with this id from the server's
        /// VideoSettings and saves the section. A null id changes nothing. A missing connection
        /// also redirects to Video rather than logging out.
        /// </summary>
        public IActionResult DeleteVideoProfile(string id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                if (id != null)
                {
                    settings.VideoSettings.RemoveProfile(id);
                    client.messenger.UpdateSettings(settings.VideoSettings);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                }
                return RedirectToAction("Video");
            }
            return RedirectToAction("Video");
        }

        [HttpGet]
        public IActionResult UserSources()
        {
            // Without a connection this returns NotFound, as the Synchronization and Calendar GET
            // actions do, instead of redirecting to logout.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                return View(settings.DataSourcesSettings);
            }
            return NotFound();
        }

        [HttpPost]
        public IActionResult UserSources(DataSourcesSettings model)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    client.messenger.UpdateSettings(model);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    return RedirectToAction("UserSources");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            return View("UserSources");
        }

        [HttpGet]
        public IActionResult Synchronization()
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                return View(settings.SynchronizationSettings);
            }
            return NotFound();
        }

        [HttpPost]
        public IActionResult Synchronization(SynchronizationSettings model)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    client.messenger.UpdateSettings(model);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    return RedirectToAction("Synchronization");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            // Invalid input renders the view again with the posted model, so entered values and
            // validation messages stay on the page.
            return View(model);
        }

        [HttpGet]
        public IActionResult Calendar()
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                return View(settings.CalendarSettings);
            }
            return NotFound();
        }

        [HttpPost]
        public IActionResult Calendar(CalendarSettings model)
        {
            // This rule runs before the IsValid check, so a short working day blocks saving. For
            // example, start 08:00 and end 08:30 give 00:30, which is under one hour, so the model
            // error makes IsValid false. An end before the start gives a negative span and fails
            // the same way.
            if (model.WorkingHoursEnd - model.WorkingHoursStart < TimeSpan.FromHours(1))
            {
                ModelState.AddModelError("", "Dzień pracy musi trwać przynajmniej 1 godzinę.");
            }

            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    client.messenger.UpdateSettings(model);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    return RedirectToAction("Calendar");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            return View(model);
        }

        /// <summary>
        /// Shows one source's acquirer parameters by id; the two edit GET actions below load the
        /// same data and differ only in the view they render.
        /// </summary>
        [HttpGet]
        public IActionResult GetUserSource(Guid id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetAcquirerParameters(id);
                return View(settings);
            }
            return RedirectToAction("Logout", "Account");
        }

        [HttpGet]
        public IActionResult EditUserSource(Guid id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetAcquirerParameters(id);
                return View(settings);
            }
            return RedirectToAction("Logout", "Account");
        }

        [HttpGet]
        public IActionResult EditITMUserSource(Guid id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetAcquirerParameters(id);
                return View(settings);
            }
            return RedirectToAction("Logout", "Account");
        }

        /// <summary>
        /// A blank or whitespace-only InstanceName adds an error on that field before the IsValid
        /// check, so such parameters are never sent to the server.
        /// </summary>
        [HttpPost]
        public IActionResult EditUserSource(DomainUserAcquirerParameters parameters)
        {
            if (string.IsNullOrWhiteSpace(parameters.InstanceName))
            {
                ModelState.AddModelError("InstanceName", "Nazwa nie może być pusta");
            }

            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    // The server returns a result object whose Result field tells whether the
                    // parameters passed. It goes into ViewBag in every case so the view can show
                    // the outcome, and the same view is rendered again rather than redirected.
                    var result = client.messenger.EditAcquirerParameters(parameters);
                    if (result.Result == ValidationResult.Success)
                    {
                        TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    }

                    ViewBag.Result = result;
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }

            return View(parameters);
        }

        [HttpPost]
        public IActionResult EditITMUserSource(ITMUserAcquirerParameters parameters)
        {
            // Same flow as EditUserSource above, bound to the ITM parameter type.
            if (string.IsNullOrWhiteSpace(parameters.InstanceName))
            {
                ModelState.AddModelError("InstanceName", "Nazwa nie może być pusta");
            }

            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    var result = client.messenger.EditAcquirerParameters(parameters);
                    if (result.Result == ValidationResult.Success)
                    {
                        TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    }

                    ViewBag.Result = result;
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }

            return View(parameters);
        }

        /// <summary>
        /// Starts the form with a new parameters object of the type for this kind of source.
        /// </summary>
        [HttpGet]
        public IActionResult AddUserSource()
        {
            return View(new DomainUserAcquirerParameters());
        }

        [HttpGet]
        public IActionResult AddITMUserSource()
        {
            return View(new ITMUserAcquirerParameters());
        }


        /// <summary>
        /// Only a Success result leaves this page, redirecting to the source list with the number
        /// of users the server found. FoundUsers?.Count gives null for a null list, which
        /// interpolates as empty text inside the parentheses. Any other result is placed in
        /// ViewBag, and the form is rendered again with the posted parameters.
        /// </summary>
        [HttpPost]
        public IActionResult AddUserSource(DomainUserAcquirerParameters parameters)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    var result = client.messenger.AddAcquirerParameters(parameters);
                    if (result.Result == ValidationResult.Success)
                    {
                        TempData["SuccessMessage"] = $"Dodano źródło ({result.FoundUsers?.Count})";
                        return RedirectToAction("UserSources");
                    }

                    ViewBag.Result = result;
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }

            return View(parameters);
        }

        /// <summary>
        /// Same flow as AddUserSource, bound to the ITM parameter type.
        /// </summary>
        [HttpPost]
        public IActionResult AddITMUserSource(ITMUserAcquirerParameters parameters)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    var result = client.messenger.AddAcquirerParameters(parameters);
                    if (result.Result == ValidationResult.Success)
                    {
                        TempData["SuccessMessage"] = $"Dodano źródło ({result.FoundUsers?.Count})";
                        return RedirectToAction("UserSources");
                    }

                    ViewBag.Result = result;
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }

            return View(parameters);
        }

        /// <summary>
        /// Asks the server to synchronize users, passing null as the argument, and returns a
        /// partial view without a layout.
        /// </summary>
        public IActionResult SynchronizeUsers()
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                client.messenger.SynchronizeUsers(null);
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }

            return PartialView();
        }

        /// <summary>
        /// This role check sits on top of the class-level rule. Members of Administrators can reach
        /// the action but get a JSON failure; only GlobalAdministrator starts the migration. Every
        /// outcome is JSON with success and an optional message, except a missing connection, which
        /// is a redirect.
        /// </summary>
        public IActionResult MigrateDatabase()
        {
            if (!User.IsInRole("GlobalAdministrator"))
            {
                return Json(new { success = false, message = "Tylko administrator bezpieczeństwa może rozpocząć migrację." });
            }

            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {

                try
                {
                    // A FaultException from the server becomes a JSON failure carrying the
                    // server's message plus a hint to check that PostgreSQL is the current
                    // provider and that the server was restarted after switching. Other exception
                    // types are not caught here.
                    client.messenger.MigrateDataFromSqlCeToPostgreSql();
                }
                catch (FaultException e)
                {
                    ViewBag.Message = e.Message;
                    return Json(new
                    {
                        success = false,
                        message = e.Message +
                        "\r\n Proszę sprawdzić czy aktualny dostawca to PostgreSQL, a serwer został zrestartowany po zmianie dostawcy."
                    });
                }
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }

            return Json(new { success = true });
        }

        /// <summary>
        /// Same role gate, JSON results and fault handling as MigrateDatabase, but it calls the
        /// server's Fix variant of the migration.
        /// </summary>
        public IActionResult MigrateDatabaseFix()
        {
            if (!User.IsInRole("GlobalAdministrator"))
            {
                return Json(new { success = false, message = "Tylko administrator bezpieczeństwa może rozpocząć migrację." });
            }

            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {

                try
                {
                    client.messenger.MigrateDataFromSqlCeToPostgreSqlFix();
                }
                catch (FaultException e)
                {
                    ViewBag.Message = e.Message;
                    return Json(new { success = false, message = e.Message + "\r\n Proszę sprawdzić czy aktualny dostawca to PostgreSQL, a serwer został zrestartowany po zmianie dostawcy." });
                }
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }

            return Json(new { success = true });
        }

        /// <summary>
        /// Runs the server's e-mail test and returns a partial view. ViewBag.Success holds the
        /// boolean result and stays false when a FaultException occurs; in that case
        /// ViewBag.Message and a model-level error carry the fault text.
        /// </summary>
        public IActionResult TestMailing(EMailSettings settings)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            ViewBag.Message = "";
            bool result = false;
            if (client != null)
            {

                try
                {
                    result = client.messenger.TestEmailSettings(null);
                }
                catch (FaultException e)
                {
                    ViewBag.Message = e.Message;
                    ModelState.AddModelError("", e.Message);
                }

            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }

            ViewBag.Success = result;
            return PartialView();
        }

        [HttpGet]
        public IActionResult Archivization()
        {
            // Renders the archivization section; the matching POST is below the user-source
            // deletion actions.
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetSettings();
                return View(settings.ArchivizationSettings);
            }
            return RedirectToAction("Logout", "Account");
        }

        /// <summary>
        /// This is the confirmation page: it shows the source, or NotFound when the server returns
        /// null for the id. The deletion itself happens only in the POST action below.
        /// </summary>
        public IActionResult DeleteUserSource(Guid id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                var settings = client.messenger.GetAcquirerParameters(id);
                if (settings != null)
                {
                    return View(settings);
                }
                else
                {
                    return NotFound();
                }
            }
            else
            {
                return RedirectToAction("Logout", "Account");
            }
        }

        /// <summary>
        /// ActionName maps this method to the DeleteUserSource route for POST, because an overload
        /// with the same Guid signature as the GET method would not compile. Without a connection,
        /// it still redirects to UserSources, having deleted nothing.
        /// </summary>
        [HttpPost, ActionName("DeleteUserSource")]
        [ValidateAntiForgeryToken]
        public IActionResult DeleteUserSourceConfirmed(Guid id)
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                client.messenger.DeleteAcquirerParameters(id);
                TempData["SuccessMessage"] = "Usunięto źródło";
            }
            return RedirectToAction("UserSources");
        }

        [HttpPost]
        public IActionResult Archivization(ArchivizationSettings model)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    client.messenger.UpdateSettings(model);
                    TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                    return RedirectToAction("Archivization");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            return View("Archivization");
        }

        /// <summary>
        /// Reads the management application's own JSON settings file from
        /// ManagementData.GetSettingsPath. It shows the server.urls value, which ASP.NET Core
        /// hosting uses for the addresses it listens on.
        /// </summary>
        [HttpGet]
        public IActionResult Console()
        {
            var vm = new ConsoleAddressVM();
            string path = ManagementData.GetSettingsPath();
            JObject json = JObject.Parse(System.IO.File.ReadAllText(path));
            vm.Address = json["server.urls"].ToString();
            
            return View(vm);
        }

        [HttpPost]
        public IActionResult Console(ConsoleAddressVM vm)
        {
            string path = ManagementData.GetSettingsPath();
            JObject json = JObject.Parse(System.IO.File.ReadAllText(path));
            // Only server.urls is replaced; JObject.ToString writes the rest of the parsed file
            // back, indented.
            json["server.urls"] = vm.Address;
            string result = json.ToString();
            System.IO.File.WriteAllText(path, result);

            // Restarts this management service through cmd. /C runs net stop and then net start,
            // joined by &, so start runs after stop ends whatever stop's outcome. Process.Start
            // returns without waiting, a launch failure is swallowed, and the view is returned
            // either way. The new address takes effect only once the service has restarted.
            string serviceName = "Bravinex.Communicator.Management";
            try
            {
                string cmd = "/C net stop \"" + serviceName + "\"&net start \"" + serviceName + "\"";
                Process.Start("CMD.exe", cmd);
            }
            catch
            {
            }

            return View(vm);
        }

        /// <summary>
        /// The method-level Authorize is combined with the class-level one, and both must pass, so
        /// only GlobalAdministrator reaches these two actions.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "GlobalAdministrator")]
        public IActionResult ConsoleGeneral()
        {
            return View(ConsoleConfiguration.ConsoleSettings);
        }

        [HttpPost]
        [Authorize(Roles = "GlobalAdministrator")]
        public IActionResult ConsoleGeneral(ConsoleSettings model)
        {
            // ConsoleConfiguration.Update applies the model, and the view is rendered directly
            // with the posted values instead of redirecting.
            ConsoleConfiguration.Update(model);
            TempData["SuccessMessage"] = "Zmiany zostały zapisane";
        
            return View(model);
        }

        /// <summary>
        /// The previous key is asked for only when one is already stored. A blank or whitespace
        /// SecretKey in GlobalAdministration marks a first change, so IsPreviousPasswordRequired is
        /// false.
        /// </summary>
        public IActionResult ChangeGlobalKey()
        {
            client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client != null)
            {
                bool firstChange = string.IsNullOrWhiteSpace(client.messenger.GetSettings()
                    .GlobalAdministration.SecretKey);
                var vm = new ResetGlobalKeyViewModel()
                {
                    IsPreviousPasswordRequired = !firstChange
                };
                return View(vm);
            }
            return RedirectToAction("Logout", "Account");
        }

        [HttpPost]
        public IActionResult ChangeGlobalKey(ResetGlobalKeyViewModel vm)
        {
            if (ModelState.IsValid)
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    try
                    {
                        
                        // The server checks the previous key and stores the new one. A
                        // FaultException becomes a model-level error, and the form is rendered
                        // again with the entered values.
                        client.messenger.UpdateGlobalKey(vm.PreviousSecretKey, vm.NewSecretKey);
                        TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                        return RedirectToAction("ChangeGlobalKey");
                    }
                    catch (FaultException fe)
                    {
                        ModelState.AddModelError("", fe.Message);
                    }
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            return View("ChangeGlobalKey", vm);
        }

        /// <summary>
        /// RestartServer only reports whether cmd could be launched, not whether the service came
        /// back. When it launches, the user is logged out with a message to sign in later.
        /// Otherwise they return to General with a message suggesting a restart through
        /// services.msc.
        /// </summary>
        public IActionResult Restart()
        {
            if (RestartServer())
            {
                TempData["SuccessMessage"] = "Trwa ponowne uruchomienie serwera, spróbuj zalogować się za jakiś czas";
                return RedirectToAction("Logout", "Account");
            }
            else
            {
                TempData["SuccessMessage"] = "Nie udało się ponownie uruchomić serwera, spróbuj lokalnie za pomocą \"services.msc\"";
            }
            return RedirectToAction("General");
        }

        /// <summary>
        /// When a connection exists, the auto-update flag and current installer file name come from
        /// the server's client section. Installer info comes from a local UpdaterService in every
        /// case. Without a connection the page still renders, with those two fields at their
        /// defaults.
        /// </summary>
        [HttpGet]
        public IActionResult Updater()
        {
            var vm = new UpdaterSettingsVM();

            var client = CommunicatorConnection.ClientForUser(User.Identity.Name);

            if (client != null)
            {
                var settings = client.messenger.GetSettings()?.ClientSettings;
                vm.AutoUpdate = settings.AutoUpdate;
                vm.CurrentFile = settings.AutoUpdateFileName;
            }

            UpdaterService updaterService = new UpdaterService();
            vm.Info = updaterService.GetInfo();

            return View(vm);
        }

        [HttpPost]
        public IActionResult Updater(UpdaterSettingsVM model)
        {
            // The uploaded installer is buffered whole in memory and sent as a byte array with its
            // file name. On Windows, Path.GetFileName drops any directory part the browser sent;
            // for example, C:\setup\client.msi becomes client.msi.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                client = CommunicatorConnection.ClientForUser(User.Identity.Name);
                if (client != null)
                {
                    try
                    {
                        var settings = client.messenger.GetSettings()?.ClientSettings;
                        if (model.ClientInstaller != null)
                        {
                            model.ClientInstaller.OpenReadStream().CopyTo(memoryStream);
                            byte[] packageContent = memoryStream.ToArray();
                            string filename = Path.GetFileName(model.ClientInstaller.FileName);
                            client.messenger.UploadClientPackage(filename, packageContent);
                            // The client section is saved only after the upload call returns, so
                            // AutoUpdateFileName names a package the server took without error.
                            // With no file, the stored name is kept and only AutoUpdate changes.
                            settings.AutoUpdateFileName = filename;
                        }

                        settings.AutoUpdate = model.AutoUpdate;
                        client.messenger.UpdateSettings(settings);

                        TempData["SuccessMessage"] = "Zmiany zostały zapisane";
                        return RedirectToAction("Updater");
                    }
                    catch
                    {
                        TempData["SuccessMessage"] = "Błąd. Paczka nie została zapisana na serwerze.";
                    }
                }
            }

            // The failure and no-connection paths render a fresh view model holding only installer
            // info, so the AutoUpdate and file fields show defaults rather than the posted values.
            UpdaterService updaterService = new UpdaterService();
            var info = updaterService.GetInfo();
            var vm = new UpdaterSettingsVM()
            {
                Info = info
            };

            return View(vm);
        }

        /// <summary>
        /// Uses no controller state. Launches cmd to stop and then start the server's Windows
        /// service. It returns true once the process is launched, and false only when Process.Start
        /// throws, for example when CMD.exe cannot be started.
        /// </summary>
        public static bool RestartServer()
        {
            string serviceName = "Bravinex.Communicator.Server";
            try
            {
                string cmd = "/C net stop \"" + serviceName + "\"&net start \"" + serviceName + "\"";
                Process.Start("CMD.exe", cmd);
                return true;
            }
            catch
            {
            }

            return false;
        }

    }
}
