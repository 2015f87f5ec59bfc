using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Bravinex.Communicator.Infrastructure.Model.Controls
{
    /// <summary>
    /// A collection of items (view models) with a view of it that filters, groups and sorts them
    /// for a list control, which binds to ItemsView. Every instance makes a view of its own, so
    /// several lists over one collection can each filter it differently. The view follows the
    /// collection's changes when the collection is an IList that reports them (an
    /// ObservableCollection).
    /// </summary>
    public class FilterableList<T> : BindableBase
    {
        private ListCollectionView view;

        /// <summary>
        /// One group level per name, in the given order, and the sort keys in the given order.
        /// </summary>
        public FilterableList(ICollection<T> items, IEnumerable<string> groupNames = null, IEnumerable<Sorting> sortings = null)
        {
            this.SetItems(items);

            if (groupNames != null)
            {
                foreach (var name in groupNames)
                {
                    this.view.GroupDescriptions.Add(new PropertyGroupDescription(name));
                }
            }

            if (sortings != null)
            {
                this.UpdateSortings(sortings.ToArray());
            }
        }

        /// <summary>
        /// Groups by groupName and sorts by sortName when they are given. With live filtering or
        /// live sorting the view places an item again by itself when one of the named properties
        /// of the item changes; several names are separated by commas ("VideoEnabled,IsSelected").
        /// </summary>
        public FilterableList(ICollection<T> items, string groupName, string sortName = null, bool desc = false,
            bool isLiveFiltering = false, string liveFilterProp = null, bool isLiveSorting = false, string liveSortProp = null)
        {
            this.SetItems(items);
            this.UpdateGrouping(groupName);

            if (sortName != null)
            {
                this.UpdateSorting(sortName, desc);
            }

            this.view.IsLiveFiltering = isLiveFiltering;
            AddNames(this.view.LiveFilteringProperties, liveFilterProp);
            this.view.IsLiveSorting = isLiveSorting;
            AddNames(this.view.LiveSortingProperties, liveSortProp);
        }

        public ICollection<T> Items { get; private set; }

        public ICollectionView ItemsView
        {
            get { return this.view; }
        }

        /// <summary>
        /// Shows only the items for which filter is true; null shows all.
        /// </summary>
        public void SetFilter(Predicate<object> filter)
        {
            this.view.Filter = filter;
        }

        /// <summary>
        /// SetFilter with the item's own type.
        /// </summary>
        public void SetFilterConcrete(Predicate<T> filter)
        {
            this.view.Filter = (item) => filter((T)item);
        }

        /// <summary>
        /// Groups by the named property; null or "" removes the grouping.
        /// </summary>
        public void UpdateGrouping(string propertyName)
        {
            this.view.GroupDescriptions.Clear();

            if (!string.IsNullOrEmpty(propertyName))
            {
                this.view.GroupDescriptions.Add(new PropertyGroupDescription(propertyName));
            }
        }

        /// <summary>
        /// Sorts by the named property alone.
        /// </summary>
        public void UpdateSorting(string propertyName, bool desc = false)
        {
            this.UpdateSortings(new Sorting(propertyName, desc));
        }

        /// <summary>
        /// Replaces the sort keys; the first one decides first.
        /// </summary>
        public void UpdateSortings(params Sorting[] sortings)
        {
            using (this.view.DeferRefresh())
            {
                this.view.SortDescriptions.Clear();

                foreach (var sorting in sortings)
                {
                    this.view.SortDescriptions.Add(new SortDescription(sorting.PropertyName,
                        sorting.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending));
                }
            }
        }

        /// <summary>
        /// Places the item again after a change of a property that the filter, grouping or sorting
        /// reads, as editing it through the view would.
        /// </summary>
        public void EditItem(T item)
        {
            this.view.EditItem(item);
            this.view.CommitEdit();
        }

        /// <summary>
        /// Applies the filter, grouping and sorting again. Given items, the list shows those from
        /// now on, with the same filter, grouping, sorting and live settings, in a new ItemsView.
        /// </summary>
        public void Refresh(ICollection<T> items = null)
        {
            if (items == null)
            {
                this.view.Refresh();
                return;
            }

            var old = this.view;
            this.SetItems(items);

            using (this.view.DeferRefresh())
            {
                this.view.Filter = old.Filter;

                foreach (var group in old.GroupDescriptions)
                {
                    this.view.GroupDescriptions.Add(group);
                }

                foreach (var sort in old.SortDescriptions)
                {
                    this.view.SortDescriptions.Add(sort);
                }
            }

            this.view.IsLiveFiltering = old.IsLiveFiltering;
            AddNames(this.view.LiveFilteringProperties, string.Join(",", old.LiveFilteringProperties));
            this.view.IsLiveSorting = old.IsLiveSorting;
            AddNames(this.view.LiveSortingProperties, string.Join(",", old.LiveSortingProperties));

            this.RaisePropertyChanged(nameof(this.Items));
            this.RaisePropertyChanged(nameof(this.ItemsView));
        }

        private void SetItems(ICollection<T> items)
        {
            this.Items = items;
            // ListCollectionView needs an IList; any other collection is shown as it is now.
            this.view = new ListCollectionView(items as IList ?? items.ToList());
        }

        private static void AddNames(ICollection<string> names, string commaSeparated)
        {
            if (string.IsNullOrEmpty(commaSeparated))
            {
                return;
            }

            foreach (var name in commaSeparated.Split(','))
            {
                names.Add(name.Trim());
            }
        }
    }
}
