/*
 * Holds the navigation menu entries in an observable collection for binding; entries appear in the
 * order they are added.
 */
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using System;
using System.Collections.ObjectModel;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using MaterialDesignThemes.Wpf;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class MenuService : IService, IInitializable, IDisposable
    {
        public ObservableCollection<NavMenuItem> Menus { get; set; }

        public MenuService()
        {
            Menus = new ObservableCollection<NavMenuItem>();
        }

        public void Add(NavMenuItem item)
        {
            Menus.Add(item);
        }

        public void Add(string name, Action action, PackIconKind icon, bool alginBottom = false)
        {
            // The menu item is built with its name, action and bottom alignment, and the icon is
            // then set on it.
            Menus.Add(new NavMenuItem(name, action, alginBottom) { Icon = icon });
        }

        /// <summary>
        /// Initialize and Dispose do nothing; they exist only for the service interfaces.
        /// </summary>
        public void Initialize()
        {
            
        }

        public void Dispose()
        {
          
        }
    }
}
