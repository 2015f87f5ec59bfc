using System.Windows;
using MaterialDesignThemes.Wpf;
using Prism.Regions;

namespace Bravinex.Communicator.Infrastructure.Model.Controls
{
    /// <summary>
    /// The calendar's entry of the main menu: shows the calendar list in the sub region. The
    /// client registers it as a NavMenuItem, so the main menu adds it unless the server disables
    /// the calendar.
    /// </summary>
    public class CalendarMenuItem : NavMenuItem
    {
        public CalendarMenuItem(IRegionManager regionManager)
            : base((string)Application.Current.Resources["Calendars"],
                   () => regionManager.Regions["SubRegion"].RequestNavigate("CalendarListPage"))
        {
            this.Icon = PackIconKind.Calendar;
        }
    }
}
