/*
 * Backs the message input box: text changes, emoticon choices and dropped files are published as
 * Prism events for other components. A flag tracks whether files are being dragged over the box.
 * The flag relies on a repeating 400 ms timer: each DragOver restarts it, and once DragOver calls
 * stop for a full interval, the Elapsed handler clears IsDragOver. Passing hideFileInput through
 * the second constructor turns off both file dropping and the file input.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using static Bravinex.Communicator.Infrastructure.Events.MsgInputEvents;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public class MsgInputBoxVM : BindableBase, IDropTarget
    {
        private string text;
        private IEventAggregator events;
        private Emoticon selectedEmoticon;
        private bool focusMessageBox;
        private bool isSending = false;
        private bool hideFileInput;

        public bool FileInputVisible => !hideFileInput;

        public MsgInputBoxVM(IEventAggregator events)
        {
            this.events = events;

            this.dragTimer = new System.Timers.Timer(400) { AutoReset = true };
            this.dragTimer.Elapsed += this.DragTimer_Elapsed;
            this.dragTimer.Start();
        }

        /// <summary>
        /// Fires every interval on a timer thread rather than the UI thread, and only writes when
        /// the flag is set.
        /// </summary>
        private void DragTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (this.IsDragOver)
                this.IsDragOver = false;
        }

        public MsgInputBoxVM(IEventAggregator events, bool hideFileInput) :
            this(events)
        {
            this.hideFileInput = hideFileInput;
        }

        public ICommand SendCommand { get; set; }
        public ICommand UploadFileCommand { get; set; }

        public bool IsNullOrWhiteSpace => string.IsNullOrWhiteSpace(Text);

        public bool FocusMessageBox
        {
            get{ return this.focusMessageBox; }
            set
            {
                this.focusMessageBox = value;
                this.OnPropertyChanged("FocusMessageBox");
            }      
        }

        private bool isDragOver;
        public bool IsDragOver
        {
            get { return isDragOver; }
            set { SetProperty(ref isDragOver, value); }
        }

        private int count = 0;
        private System.Timers.Timer dragTimer;

        /// <summary>
        /// Setting false and then true makes the property raise a change even when it was already
        /// true, so a bound view can take focus again.
        /// </summary>
        public void Focus()
        {
            this.FocusMessageBox = false;
            this.FocusMessageBox = true;
        }

        public Emoticon SelectedEmoticon
        {
            get { return selectedEmoticon; }
            set
            {
                // The emoticon event is published only when the value actually changes.
                if(SetProperty(ref selectedEmoticon, value))
                    events.GetEvent<EmoticonSelected>().Publish(value);
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                // Null or empty text is stored but not published.
                if (SetProperty(ref text, value) && !string.IsNullOrEmpty(value))
                    events.GetEvent<TextChanged>().Publish(value);
            }
        }

        public bool IsSending
        {
            get { return isSending; }
            set
            {
                // IsNotSending is computed, so its change is raised alongside.
                if (SetProperty(ref isSending, value))
                    this.RaisePropertyChanged("IsNotSending");
            }
        }

        public bool IsNotSending => !isSending;

        //DraggDrop
        void global::GongSolutions.Wpf.DragDrop.IDropTarget.DragOver(global::GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            if(!this.IsDragOver)
                this.IsDragOver = true;

            // Stopping and starting resets the countdown, so the flag is cleared only 400 ms after
            // the last DragOver.
            this.dragTimer.Stop();
            this.dragTimer.Start();

            // Copy is offered when the file input is shown and some dropped path has a non-null
            // extension lookup; otherwise the drop is refused.
            var files = ((DataObject)dropInfo.Data).GetFileDropList().Cast<string>();
            dropInfo.Effects = files.Any(
                item => Path.GetExtension(item) != null && !this.hideFileInput) ? 
                DragDropEffects.Copy : DragDropEffects.None;
        }

        async void global::GongSolutions.Wpf.DragDrop.IDropTarget.Drop(global::GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {

            var files = ((DataObject)dropInfo.Data).GetFileDropList().Cast<string>();
            dropInfo.Effects = files.Any(
                item => Path.GetExtension(item) != null && !this.hideFileInput) ? 
                DragDropEffects.Copy : DragDropEffects.None;

            // Publishes the dropped paths as one list, only when there are any and the file input
            // is not hidden.
            if (files != null && files.Any() && !this.hideFileInput)
            {
                this.events.GetEvent<FilesSelected>().Publish(files.ToList());
            }                
        }
    }
}
