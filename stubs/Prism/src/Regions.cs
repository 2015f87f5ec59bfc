// Stand-in for Prism 6's navigation parameters (Prism.Regions): what a view is navigated with.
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
        void RequestNavigate(string target);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }
}
