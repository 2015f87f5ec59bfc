// Stand-in for MaterialDesignThemes.Wpf's DialogHost: a content control that shows a dialog over
// its content. DialogHost.Show(content, identifier) puts the content in the loaded host with that
// Identifier and returns the parameter it is closed with (CloseDialogCommand's parameter, or
// DialogSession.Close's); closing it through IsOpen returns null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf
{
    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogOpenedEventArgs : EventArgs
    {
        public DialogOpenedEventArgs(DialogSession session)
        {
            this.Session = session;
        }

        public DialogSession Session { get; }
    }

    public class DialogClosingEventArgs : EventArgs
    {
        public DialogClosingEventArgs(DialogSession session, object parameter)
        {
            this.Session = session;
            this.Parameter = parameter;
        }

        public DialogSession Session { get; }

        /// <summary>
        /// What the dialog is being closed with; Show returns it.
        /// </summary>
        public object Parameter { get; }

        public bool IsCancelled { get; private set; }

        /// <summary>
        /// Keeps the dialog open.
        /// </summary>
        public void Cancel() => this.IsCancelled = true;
    }

    /// <summary>
    /// One showing of a dialog in a DialogHost.
    /// </summary>
    public class DialogSession
    {
        private readonly DialogHost owner;

        internal DialogSession(DialogHost owner)
        {
            this.owner = owner;
        }

        public bool IsEnded { get; internal set; }

        public object Content => this.owner.DialogContent;

        public void Close() => this.Close(null);

        public void Close(object parameter)
        {
            if (!this.IsEnded)
                this.owner.Close(parameter);
        }
    }

    public class DialogHost : ContentControl
    {
        /// <summary>
        /// Closes the dialog of the nearest open DialogHost above the element that executes it;
        /// the command parameter is what Show returns.
        /// </summary>
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand(nameof(CloseDialogCommand), typeof(DialogHost));

        public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(
            nameof(Identifier), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(DialogHost),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DialogHost)d).OnIsOpenChanged((bool)e.NewValue)));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            nameof(DialogContent), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        private static readonly HashSet<DialogHost> LoadedInstances = new HashSet<DialogHost>();

        private TaskCompletionSource<object> dialogTask;
        private DialogClosingEventHandler closingHandler;
        private DialogSession session;
        private object closeParameter;
        private bool contentFromShow;

        static DialogHost()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(typeof(DialogHost)));
        }

        public DialogHost()
        {
            this.Loaded += (s, e) => LoadedInstances.Add(this);
            this.Unloaded += (s, e) => LoadedInstances.Remove(this);

            // A closed host leaves the command to a host further up, so a dialog shown in an
            // outer host can be closed from inside an inner one.
            this.CommandBindings.Add(new CommandBinding(CloseDialogCommand,
                (s, e) =>
                {
                    this.Close(e.Parameter);
                    e.Handled = true;
                },
                (s, e) => e.CanExecute = this.IsOpen));
        }

        /// <summary>
        /// Names the host for Show.
        /// </summary>
        public object Identifier
        {
            get => this.GetValue(IdentifierProperty);
            set => this.SetValue(IdentifierProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)this.GetValue(IsOpenProperty);
            set => this.SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// What is shown over the content while IsOpen.
        /// </summary>
        public object DialogContent
        {
            get => this.GetValue(DialogContentProperty);
            set => this.SetValue(DialogContentProperty, value);
        }

        public static Task<object> Show(object content, object dialogIdentifier)
        {
            return Show(content, dialogIdentifier, null, null);
        }

        /// <summary>
        /// Shows content in the loaded host whose Identifier equals dialogIdentifier (the only
        /// loaded host when it is null); the task ends with the parameter the dialog is closed with.
        /// </summary>
        public static Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler, DialogClosingEventHandler closingEventHandler)
        {
            var targets = LoadedInstances.Where(h => dialogIdentifier == null || Equals(h.Identifier, dialogIdentifier)).ToList();
            if (targets.Count == 0)
                throw new InvalidOperationException("No loaded DialogHost has the Identifier '" + dialogIdentifier + "'.");
            if (targets.Count > 1)
                throw new InvalidOperationException("More than one loaded DialogHost has the Identifier '" + dialogIdentifier + "'.");

            return targets[0].ShowDialog(content, openedEventHandler, closingEventHandler);
        }

        internal void Close(object parameter)
        {
            if (!this.IsOpen)
                return;

            var args = new DialogClosingEventArgs(this.session, parameter);
            this.closingHandler?.Invoke(this, args);
            if (args.IsCancelled)
                return;

            this.closeParameter = parameter;
            this.SetCurrentValue(IsOpenProperty, false);
        }

        private Task<object> ShowDialog(object content, DialogOpenedEventHandler openedEventHandler, DialogClosingEventHandler closingEventHandler)
        {
            if (this.IsOpen)
                throw new InvalidOperationException("The DialogHost is already open.");

            this.dialogTask = new TaskCompletionSource<object>();
            this.closingHandler = closingEventHandler;
            if (content != null)
            {
                this.DialogContent = content;
                this.contentFromShow = true;
            }
            this.SetCurrentValue(IsOpenProperty, true);

            openedEventHandler?.Invoke(this, new DialogOpenedEventArgs(this.session));
            return this.dialogTask.Task;
        }

        private void OnIsOpenChanged(bool isOpen)
        {
            if (isOpen)
            {
                this.session = new DialogSession(this);
                this.closeParameter = null;
                return;
            }

            // Everything is reset before the waiting caller resumes, since it may show the next
            // dialog straight away.
            var task = this.dialogTask;
            var parameter = this.closeParameter;
            this.session.IsEnded = true;
            this.dialogTask = null;
            this.closingHandler = null;
            this.closeParameter = null;
            if (this.contentFromShow)
            {
                this.contentFromShow = false;
                this.DialogContent = null;
            }

            task?.TrySetResult(parameter);
        }
    }
}
