// Stand-in for Prism 6's regions (Prism.Regions, WPF half): a ContentControl or ItemsControl named
// with RegionManager.RegionName shows its region's active view; navigation finds the view in the
// region or resolves it by name from the Unity container, and tells the INavigationAware views and
// view models, IActiveAware ones whether they are active, and drops views whose KeepAlive is false.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Unity;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Regions
{
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        private readonly Dictionary<string, List<Type>> registeredViews = new Dictionary<string, List<Type>>();

        public RegionManager(IUnityContainer container)
        {
            this.Container = container;
            this.Regions = new RegionCollection(this);
        }

        /// <summary>The manager whose regions the XAML hosts show; the bootstrapper sets it.</summary>
        internal static RegionManager Current { get; set; }

        internal IUnityContainer Container { get; }

        public IRegionCollection Regions { get; }

        public static string GetRegionName(DependencyObject host) => (string)host.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject host, string regionName) => host.SetValue(RegionNameProperty, regionName);

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!this.registeredViews.TryGetValue(regionName, out var viewTypes))
                this.registeredViews.Add(regionName, viewTypes = new List<Type>());
            viewTypes.Add(viewType);

            // A region already on screen gets the view now; the others when their host appears.
            var region = ((RegionCollection)this.Regions).Get(regionName);
            if (region.Host != null)
                region.Add(this.Container.Resolve(viewType));
            return this;
        }

        public void RequestNavigate(string regionName, string source) => this.Regions[regionName].RequestNavigate(source);

        internal void Populate(Region region)
        {
            if (this.registeredViews.TryGetValue(region.Name, out var viewTypes))
                foreach (var viewType in viewTypes)
                    region.Add(this.Container.Resolve(viewType));
        }

        private static void OnRegionNameChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            if (Current != null && e.NewValue is string regionName)
                ((RegionCollection)Current.Regions).Get(regionName).Attach(host);
        }
    }

    public class RegionCollection : IRegionCollection
    {
        private readonly Dictionary<string, Region> regions = new Dictionary<string, Region>();
        private readonly RegionManager manager;

        internal RegionCollection(RegionManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// A region is made on first use of its name, so view models may take a region before the
        /// view holding its host has been built.
        /// </summary>
        public IRegion this[string regionName] => this.Get(regionName);

        internal Region Get(string regionName)
        {
            if (!this.regions.TryGetValue(regionName, out var region))
                this.regions.Add(regionName, region = new Region(this.manager, regionName));
            return region;
        }
    }

    public class Region : IRegion
    {
        private readonly List<object> views = new List<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();
        private readonly RegionManager manager;
        private IRegionNavigationJournal journal;

        internal Region(RegionManager manager, string name)
        {
            this.manager = manager;
            this.Name = name;
            this.activeViews.CollectionChanged += (s, e) => this.ShowActiveView();
        }

        public IEnumerable<object> ActiveViews => this.activeViews;

        internal string Name { get; }

        internal DependencyObject Host { get; private set; }

        /// <summary>An ItemsControl shows all its views at once; a ContentControl one at a time.</summary>
        private bool AllActive => this.Host is ItemsControl;

        public void RequestNavigate(string target) => this.RequestNavigate(target, null);

        public void RequestNavigate(string target, NavigationParameters parameters)
        {
            var context = new NavigationContext(new Uri(target, UriKind.RelativeOrAbsolute), parameters);
            try
            {
                foreach (var active in this.activeViews.ToList())
                    foreach (var aware in ViewAndModel<INavigationAware>(active))
                        aware.OnNavigatedFrom(context);

                // Views are registered in the container as object under their type name.
                var viewName = target.Split('?')[0];
                var view = this.views.FirstOrDefault(v => v.GetType().Name == viewName
                    && ViewAndModel<INavigationAware>(v).All(aware => aware.IsNavigationTarget(context)));
                if (view == null)
                {
                    view = this.manager.Container.Resolve<object>(viewName);
                    this.Add(view);
                }
                this.Activate(view);

                if (this.journal == null && this.manager.Container.IsRegistered<IRegionNavigationJournal>())
                    this.journal = this.manager.Container.Resolve<IRegionNavigationJournal>();
                this.journal?.RecordNavigation(context);

                foreach (var aware in ViewAndModel<INavigationAware>(view))
                    aware.OnNavigatedTo(context);
            }
            catch (Exception ex)
            {
                // As in Prism, a failed navigation goes to the navigation callback, not to the caller.
                Trace.TraceError("Navigation of region " + this.Name + " to " + target + " failed: " + ex);
            }
        }

        public void Deactivate(object view)
        {
            if (!this.activeViews.Remove(view))
                return;
            foreach (var aware in ViewAndModel<IActiveAware>(view))
                aware.IsActive = false;
            if (!(ViewAndModel<IRegionMemberLifetime>(view).FirstOrDefault()?.KeepAlive ?? true))
                this.views.Remove(view);
        }

        /// <summary>A ContentControl region shows the first view added while none is active.</summary>
        internal void Add(object view)
        {
            this.views.Add(view);
            if (this.AllActive || this.activeViews.Count == 0)
                this.Activate(view);
        }

        internal void Activate(object view)
        {
            if (this.activeViews.Contains(view))
                return;
            if (!this.AllActive)
                foreach (var active in this.activeViews.ToList())
                    this.Deactivate(active);
            this.activeViews.Add(view);
            foreach (var aware in ViewAndModel<IActiveAware>(view))
                aware.IsActive = true;
        }

        /// <summary>
        /// A view built anew with its region's name (a view made again) takes the region over, and
        /// the first host of a region gets the views registered with it.
        /// </summary>
        internal void Attach(DependencyObject host)
        {
            if (!(host is ContentControl) && !(host is ItemsControl))
                throw new InvalidOperationException("Region " + this.Name + " needs a ContentControl or an ItemsControl, not " + host.GetType() + ".");
            var first = this.Host == null;
            if (this.Host is ContentControl oldContent)
                oldContent.Content = null;
            else if (this.Host is ItemsControl oldItems)
                oldItems.ItemsSource = null;

            this.Host = host;
            if (host is ItemsControl items)
                items.ItemsSource = this.activeViews;
            else
                this.ShowActiveView();
            if (first)
                this.manager.Populate(this);
        }

        private void ShowActiveView()
        {
            if (this.Host is ContentControl content)
                content.Content = this.activeViews.FirstOrDefault();
        }

        /// <summary>The view and then its DataContext, as far as they implement T.</summary>
        private static IEnumerable<T> ViewAndModel<T>(object view) where T : class
        {
            if (view is T awareView)
                yield return awareView;
            if ((view as FrameworkElement)?.DataContext is T awareModel && !ReferenceEquals(awareModel, view))
                yield return awareModel;
        }
    }
}
