using System;
using System.Linq;
using Prism.Regions;

namespace Bravinex.Communicator.Infrastructure.MVVM
{
    public static class PrismHelper
    {
        /// <summary>
        /// Called from OnNavigatedFrom of a view that filled a side region: unless the navigation
        /// goes to the view named viewName (e.g. the same view with other parameters, which fills
        /// the region again itself), the views shown in the region are deactivated, so the region
        /// is left empty.
        /// </summary>
        public static void ClearIfOutOfContext(this IRegion region, string viewName, NavigationContext navigationContext)
        {
            var target = navigationContext?.Uri?.OriginalString.Split('?')[0];
            if (string.Equals(target, viewName, StringComparison.Ordinal))
            {
                return;
            }

            foreach (var view in region.ActiveViews.Cast<object>().ToList())
            {
                region.Deactivate(view);
            }
        }
    }
}
