using Bravinex.Communicator.Management.Models;
using Bravinex.Communicator.Management.ViewModels.Account;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Bravinex.Communicator.Management.Controllers
{
    public class AccountController : Controller
    {
        [HttpGet]
        public IActionResult Login(string returnUrl = null)
        {
            ViewBag.ReturnUrl = returnUrl;
            return View(new LoginViewModel());
        }

        /// <summary>
        /// The server checks the password; the user's group gives the role the cookie carries.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Login(LoginViewModel model, string returnUrl = null)
        {
            if (ModelState.IsValid)
            {
                GlobalAuth.UserRole role;
                try
                {
                    role = GlobalAuth.UserAuthorization(model.UserName, model.Password);
                }
                catch (Exception)
                {
                    role = GlobalAuth.UserRole.NotAuthorized;
                }

                if (role != GlobalAuth.UserRole.NotAuthorized)
                {
                    var identity = new ClaimsIdentity(new[]
                    {
                        new Claim(ClaimTypes.Name, model.UserName),
                        new Claim(ClaimTypes.Role, role.ToString())
                    }, CookieAuthenticationDefaults.AuthenticationScheme);
                    await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, new ClaimsPrincipal(identity));
                    return Url.IsLocalUrl(returnUrl) ? (IActionResult)Redirect(returnUrl) : RedirectToAction("Index", "Home");
                }
                ModelState.AddModelError("", "Nieprawidłowy login lub hasło albo brak uprawnień do konsoli.");
            }
            ViewBag.ReturnUrl = returnUrl;
            return View(model);
        }

        public async Task<IActionResult> Logout()
        {
            if (User.Identity.IsAuthenticated)
            {
                CommunicatorConnection.RemoveClient(User.Identity.Name);
            }
            await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            return RedirectToAction(nameof(Login));
        }

        public Task<IActionResult> LogOff() => Logout();
    }
}
