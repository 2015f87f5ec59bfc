using Prism.Regions;

namespace Bravinex.Communicator.Infrastructure.Extensions
{
    /// <summary>
    /// The client's navigation journal. The bootstrapper registers one for all regions, so it keeps
    /// the latest navigation only, not a growing history of every region's views and parameters.
    /// </summary>
    public class RegionNavigationJournalWrapper : IRegionNavigationJournal
    {
        public NavigationContext CurrentEntry { get; private set; }

        public void RecordNavigation(NavigationContext entry)
        {
            this.CurrentEntry = entry;
        }
    }
}
