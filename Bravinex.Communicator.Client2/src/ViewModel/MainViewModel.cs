/*
 * Holds state for the main window. It subscribes to the MenuToggled event and mirrors the
 * published value into the bindable MenuToggled property, and it exposes the region manager it was
 * given.
 */
using static Bravinex.Communicator.Infrastructure.Events.MenuEvents;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Windows.Threading;

namespace Bravinex.Communicator.Client2.ViewModel
{
    public class MainViewModel : BindableBase
    {
        public MainViewModel(RegionManager manager, IEventAggregator aggregator)
        {
            aggregator.GetEvent<MenuToggled>().Subscribe(OnMenuToggled);
            this.manager = manager;
        }

        void OnMenuToggled(bool toggled)
        {
            // The update is marshalled to the UI thread at Background priority, so the event may
            // be published from any thread.
            ThreadContext.RunOnUIThread(new Action(() =>
            {
                MenuToggled = toggled;
            }), DispatcherPriority.Background);

        }

        /// <summary>
        /// The menu starts in the toggled state until the first event arrives.
        /// </summary>
        bool menuToggled = true;
        public bool MenuToggled
        {
            get
            {
                return menuToggled;
            }
            set
            {
                SetProperty(ref menuToggled, value);
            }
        }

        RegionManager manager;
        public RegionManager Manager
        {
            get
            {
                return manager;
            }
            set
            {
                manager = value;
            }
        }
    }
}
