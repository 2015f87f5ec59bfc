// Stand-in for Prism 6's Unity bootstrapper (Prism.Unity): builds the Unity container with the
// region manager and the event aggregator, then the shell, then the modules.
using System;
using System.Windows;
using Prism.Events;
using Prism.Regions;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity
{
    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; protected set; }

        public void Run()
        {
            this.Container = new UnityContainer();
            this.ConfigureContainer();
            if (this.CreateShell() != null)
                this.InitializeShell();
            this.InitializeModules();
        }

        /// <summary>
        /// Classes take RegionManager and EventAggregator as well as their interfaces, so both names
        /// give the same instance. The XAML regions belong to this region manager.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            var regionManager = new RegionManager(this.Container);
            RegionManager.Current = regionManager;
            this.Container.RegisterInstance<IRegionManager>(regionManager);
            this.Container.RegisterInstance(regionManager);

            var eventAggregator = new EventAggregator();
            this.Container.RegisterInstance<IEventAggregator>(eventAggregator);
            this.Container.RegisterInstance(eventAggregator);
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        /// <summary>The client has no Prism modules; the override registers its default views.</summary>
        protected virtual void InitializeModules()
        {
        }

        protected void RegisterTypeIfMissing(Type fromType, Type toType, bool registerAsSingleton)
        {
            if (this.Container.IsRegistered(fromType))
                return;
            if (registerAsSingleton)
                this.Container.RegisterType(fromType, toType, new ContainerControlledLifetimeManager());
            else
                this.Container.RegisterType(fromType, toType);
        }
    }
}
