using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

namespace Bravinex.Communicator.Infrastructure.MVVM
{
    /// <summary>
    /// A collection of view models that follows a collection of models: each model gets the view
    /// model the factory makes for it, at the same position, and adds, removes, moves, replacements
    /// and resets of the source are repeated here until Unsubscribe. Items added to this collection
    /// directly are kept after the followed ones (a reset of the source drops them).
    /// </summary>
    public class ObservableViewModelCollection<TViewModel, TModel> : RangeEnabledObservableCollection<TViewModel>
    {
        private readonly ObservableCollection<TModel> source;
        private readonly Func<TModel, TViewModel> viewModelFactory;
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// With useDispatcher, changes of the source made on another thread are applied on the
        /// thread that created this collection (the UI thread the list is bound on); without it
        /// they are applied on the thread that changed the source.
        /// </summary>
        public ObservableViewModelCollection(ObservableCollection<TModel> source, Func<TModel, TViewModel> viewModelFactory, bool useDispatcher = true)
            : base(source.Select(viewModelFactory).ToList())
        {
            this.source = source;
            this.viewModelFactory = viewModelFactory;
            this.dispatcher = useDispatcher ? Dispatcher.CurrentDispatcher : null;
            this.source.CollectionChanged += this.OnSourceCollectionChanged;
        }

        /// <summary>
        /// Stops following the source; the view models stay as they are.
        /// </summary>
        public void Unsubscribe()
        {
            this.source.CollectionChanged -= this.OnSourceCollectionChanged;
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.dispatcher != null && !this.dispatcher.CheckAccess())
            {
                this.dispatcher.Invoke(() => this.ApplyChange(e));
            }
            else
            {
                this.ApplyChange(e);
            }
        }

        private void ApplyChange(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        this.Insert(e.NewStartingIndex + i, this.viewModelFactory((TModel)e.NewItems[i]));
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        this.RemoveAt(e.OldStartingIndex);
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        this.Move(e.OldStartingIndex + i, e.NewStartingIndex + i);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        this[e.NewStartingIndex + i] = this.viewModelFactory((TModel)e.NewItems[i]);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    this.Clear();
                    this.InsertRange(this.source.Select(this.viewModelFactory).ToList());
                    break;
            }
        }
    }
}
