// Stand-in for Prism 6's interaction request trigger and popup window action, with the part of the
// Blend interactivity library (System.Windows.Interactivity) that Prism 6 brings for them: an
// InteractionRequest raised by a view model shows the view given in XAML in a window of its own.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;
using Prism.Interactivity.InteractionRequest;
using TriggerAction = System.Windows.Interactivity.TriggerAction;
using TriggerBase = System.Windows.Interactivity.TriggerBase;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Interactivity")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Interactivity.InteractionRequest")]

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        // Registered under another name, so that XAML adds to the collection GetTriggers gives.
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection { AssociatedObject = obj };
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    /// <summary>
    /// Kept as a property value of its element, so the triggers' bindings see the element's
    /// DataContext.
    /// </summary>
    public class TriggerCollection : FreezableCollection<TriggerBase>
    {
        public TriggerCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                foreach (var trigger in e.NewItems?.Cast<TriggerBase>() ?? Enumerable.Empty<TriggerBase>())
                    trigger.AssociatedObject = this.AssociatedObject;
            };
        }

        internal DependencyObject AssociatedObject { get; set; }

        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : Freezable
    {
        public Collection<TriggerAction> Actions { get; } = new Collection<TriggerAction>();

        public DependencyObject AssociatedObject { get; internal set; }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in this.Actions)
            {
                action.AssociatedObject = this.AssociatedObject;
                action.Invoke(parameter);
            }
        }
    }

    public abstract class TriggerAction
    {
        public DependencyObject AssociatedObject { get; internal set; }

        protected internal abstract void Invoke(object parameter);
    }
}

namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>Runs its actions with the InteractionRequestedEventArgs of each Raise.</summary>
    public class InteractionRequestTrigger : TriggerBase
    {
        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register(
            nameof(SourceObject), typeof(object), typeof(InteractionRequestTrigger), new PropertyMetadata(OnSourceObjectChanged));

        public object SourceObject
        {
            get => this.GetValue(SourceObjectProperty);
            set => this.SetValue(SourceObjectProperty, value);
        }

        protected override Freezable CreateInstanceCore() => new InteractionRequestTrigger();

        private static void OnSourceObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (InteractionRequestTrigger)d;
            if (e.OldValue is IInteractionRequest oldRequest)
                oldRequest.Raised -= trigger.OnRaised;
            if (e.NewValue is IInteractionRequest newRequest)
                newRequest.Raised += trigger.OnRaised;
        }

        private void OnRaised(object sender, InteractionRequestedEventArgs e) => this.InvokeActions(e);
    }
}

namespace Prism.Interactivity
{
    /// <summary>
    /// Shows WindowContent, or a new instance of WindowContentType for each request, in a window
    /// titled with the notification; content that is
    /// IInteractionRequestAware (the view or its view model) gets the notification and closes the
    /// window with FinishInteraction. The request's callback runs when the window closes.
    /// </summary>
    public class PopupWindowAction : TriggerAction
    {
        public FrameworkElement WindowContent { get; set; }

        public Type WindowContentType { get; set; }

        public bool IsModal { get; set; }

        public bool CenterOverAssociatedObject { get; set; }

        protected internal override void Invoke(object parameter)
        {
            // A content still showing in a window is not shown again.
            var content = this.WindowContentType != null ? (FrameworkElement)Activator.CreateInstance(this.WindowContentType) : this.WindowContent;
            if (!(parameter is InteractionRequestedEventArgs args) || content.Parent != null)
                return;

            var window = new Window
            {
                Title = args.Context.Title,
                DataContext = args.Context,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = Window.GetWindow(this.AssociatedObject)
            };
            if (this.CenterOverAssociatedObject)
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            foreach (var aware in new object[] { content, content.DataContext }.OfType<IInteractionRequestAware>().Distinct())
            {
                aware.Notification = args.Context;
                aware.FinishInteraction = window.Close;
            }
            window.Content = content;
            window.Closed += (s, e) =>
            {
                // Freed before the callback, which may raise the next request for the same content.
                window.Content = null;
                args.Callback();
            };

            if (this.IsModal)
                window.ShowDialog();
            else
                window.Show();
        }
    }
}
