using Bravinex.Communicator.Management.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;

namespace Bravinex.Communicator.Management.Controllers
{
    [Authorize]
    public class HomeController : Controller
    {
        /// <summary>
        /// The users by state and the messages of the last seven days.
        /// </summary>
        public IActionResult Index()
        {
            var client = CommunicatorConnection.ClientForUser(User.Identity.Name);
            if (client == null)
                return RedirectToAction("Logout", "Account");

            var repo = new RemoteRepository(client.messenger);
            var users = repo.Users.Where(u => !u.IsDeleted).Select(u => u.IsActive).ToList();
            var since = DateTime.UtcNow.Date.AddDays(-6);
            var dates = repo.Messages.Where(m => m.Date >= since).Select(m => m.Date).ToList();

            var model = new DashboardModel();
            model.Users.Data.Add(new PieChartData("Aktywni", users.Count(a => a), "#2ecc71", "#27ae60"));
            model.Users.Data.Add(new PieChartData("Nieaktywni", users.Count(a => !a), "#e74c3c", "#c0392b"));
            var messages = new DtatsetModel("Wiadomości");
            for (var day = since; day <= DateTime.UtcNow.Date; day = day.AddDays(1))
            {
                model.Messages.labels.Add(day.ToString("yyyy-MM-dd"));
                messages.data.Add(dates.Count(d => d.Date == day).ToString());
            }
            model.Messages.datasets.Add(messages);
            return View(model);
        }
    }
}
