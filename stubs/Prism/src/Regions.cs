// Stand-in for Prism 6's navigation parameters and region contracts (Prism.Regions): what a view is
// navigated with, and what regions, views and view models offer each other. WPF-free; the regions
// themselves are in the Prism.Wpf stand-in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Regions
{
    public class NavigationParameters : Dictionary<string, object>
    {
        public NavigationParameters() { }

        /// <summary>Reads "?key=value&amp;key2=value2" as string parameters.</summary>
        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                this[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
            }
        }

        public new object this[string key]
        {
            get => this.TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }

        /// <summary>The "?key=value&amp;key2=value2" query that the constructor above reads back.</summary>
        public override string ToString()
            => this.Count == 0 ? "" : "?" + string.Join("&", this.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value?.ToString() ?? "")));
    }

    public class NavigationContext
    {
        public NavigationContext(Uri uri, NavigationParameters parameters = null)
        {
            this.Uri = uri;
            this.Parameters = parameters ?? new NavigationParameters();
            var query = uri?.OriginalString.IndexOf('?') ?? -1;
            if (query >= 0)
                foreach (var pair in new NavigationParameters(uri.OriginalString.Substring(query)))
                    this.Parameters[pair.Key] = pair.Value;
        }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }
}

namespace Prism.Regions
{
    public interface IRegion
    {
        IEnumerable<object> ActiveViews { get; }

        /// <summary>Navigates to "ViewName" or "ViewName?key=value".</summary>
        void RequestNavigate(string target);

        void RequestNavigate(string target, NavigationParameters parameters);

        void Deactivate(object view);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>The view is built from the container when the region appears, or now if it exists.</summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        void RequestNavigate(string regionName, string source);
    }

    /// <summary>Views or their view models told when a region navigates to or away from them.</summary>
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>A view (or view model) with KeepAlive false leaves its region when deactivated.</summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    /// <summary>
    /// Views or view models told whether they are the active view of their region. (Prism 6 has it
    /// in namespace Prism; the client names it with Prism.Regions only.)
    /// </summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }

    /// <summary>Regions record each navigation here.</summary>
    public interface IRegionNavigationJournal
    {
        void RecordNavigation(NavigationContext entry);
    }
}
