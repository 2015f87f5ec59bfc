/*
 * Runs one video conference window. Initialize opens a TCP connection to the configured conference
 * host and port, wraps it in a ConferenceClient that has the local audio device and no video
 * device, joins the room, and subscribes to participant and media events. Those events come off
 * the UI thread and are marshalled onto it to update Participants, and two filtered views over
 * that collection feed the grid and the strip of unselected tiles. A timer ticking about every 17
 * ms copies the newest remote frames and the local preview into bitmap sources on the dispatcher.
 * The camera and screen sharing both go through the client's single capture device, so each toggle
 * swaps that device before starting video.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Bravinex.Conferencing.Client;
using Bravinex.Conferencing.Client.Tools.Audio;
using Bravinex.Conferencing.Client.Tools.Images;
using Bravinex.Conferencing.Client.Tools.Videos;
using Bravinex.Conferencing.Common;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using OpenCvSharp;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.Views.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Timers;
using System.Windows.Interop;
using Bravinex.Communicator.Infrastructure.Service;
using System.Windows.Media.Animation;
using ByteSizeLib;
using System.Drawing.Imaging;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using Bravinex.Communicator.Client2.Views.Managers;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Bravinex.Conferencing.Common.Abstract;
using WindowState = System.Windows.WindowState;
using Window = System.Windows.Window;
using Screen = System.Windows.Forms.Screen;
using Timer = System.Timers.Timer;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Bravinex.Communicator.Client2.ViewModel.Users;
using VP8Codec;

namespace Bravinex.Communicator.Client2.ViewModel.Conferences
{
    public class ConferenceVM2 : BindableBase, IDisposable
    {
        /// <summary>
        /// Period of the frame refresh timer: 1000 / 17 gives roughly 59 ticks per second.
        /// </summary>
        private const int MinimalFrameUpdateIntervalMs = 17;

        /*
         STATE
         */
        private bool disposing = false;
        private Prism.Regions.IRegionManager regionManager;
        private Bravinex.Communicator.Infrastructure.Service.SettingsService settings;

        private VideoDevice video;
        private AudioDevice audio;
        private ConferenceClient client;
        private UserService userService;

        private Timer refreshTimer;
        /// <summary>
        /// Assigned from outside after construction; the fullscreen and close commands need it to
        /// be set.
        /// </summary>
        public Window Window;

        /*
         PROPERTIES
         */
        private int selectedScreenIndex = 0;
        /// <summary>
        /// SelectedScreenChanged runs only when the index really changes. It restarts capture on
        /// the new screen, and the setter does not wait for that switch to finish.
        /// </summary>
        public int SelectedScreenIndex
        {
            get => selectedScreenIndex;
            set
            {
                if(SetProperty(ref selectedScreenIndex, value))
                {
                    SelectedScreenChanged(value);
                }
            }
        }

        private DefaulErrorInfo error;
        public DefaulErrorInfo Error
        {
            get => error;
            set { SetProperty(ref error, value); }
        }

        private bool isLoading = true;
        public bool IsLoading
        {
            get => isLoading;
            set { SetProperty(ref isLoading, value); }
        }

        /// <summary>
        /// While true, the video and screen-sharing commands report that they cannot execute,
        /// because both observe this property.
        /// </summary>
        private bool isToggling = false;
        public bool IsToggling
        {
            get => isToggling;
            set { SetProperty(ref isToggling, value); }
        }

        private ParticipantVM2 selectedUser;
        public ParticipantVM2 SelectedUser
        {
            get => this.selectedUser;
            set => SetProperty(ref this.selectedUser, value);
        }

        private bool gridViewChecked = false;
        public bool GridViewChecked
        {
            get => gridViewChecked;
            set => SetProperty(ref gridViewChecked, value);
        }

        private Stretch imageProportions = Stretch.Uniform;
        public Stretch ImageProportions {
            get => imageProportions;
            set => SetProperty(ref imageProportions, value);
        }

        private double testOverhead = 0;
        public double TestOverhead
        {
            get => testOverhead;
            set => SetProperty(ref testOverhead, value);
        }

        public ObservableCollection<ParticipantVM2> Participants { get; private set; }
        public FilterableList<ParticipantVM2> ParticipantsFiltered { get; private set; }

        public FilterableList<ParticipantVM2> ParticipantsWithoutSelected { get; private set; }

        public MyselfParticipantVM2 Myself { get; private set; }
        public ObservableCollection<ScreenRectVM> ScreenRects { get; private set; }

        /*
         Commands
         */
        public DelegateCommand<ParticipantVM2> SelectParticipantCommand { get; set; }
        public DelegateCommand<bool?> ToggleVideoCommand { get;  private set; }
        public DelegateCommand<bool?> ToggleAudioCommand { get; private set; }
        public DelegateCommand<bool?> ToggleScreenSharingCommand { get; private set; }
        public DelegateCommand<bool?> HighQualityCommand { get; private set; }
        public DelegateCommand<bool?> ToogleProportionsCommand { get; private set; }
        public DelegateCommand ToogleFullscreenCommand { get; private set; }
        public DelegateCommand CloseWindowCommand { get; private set; }
        public DelegateCommand ReturnToGridViewCommand { get; private set; }

        /// <summary>
        /// Taken with TryEnter by the refresh timer, so a tick that starts while the previous one
        /// is still working is skipped rather than queued.
        /// </summary>
        private object @lock = new object();
        private string roomId;
        private WindowState previousState;
        private MyselfParticipant myself;
        private int numOfRows = 1;

        /// <summary>
        /// Receiving quality used in grid view, picked from the number of participants that have
        /// video enabled: 3 gives 2, 6 gives 1, and 9 or more give 0.
        /// </summary>
        int currentDefaultVideoQuality
        {
            get => Participants.Count(x => x.VideoEnabled) switch
            {
                var total when total <= 4 => 2,
                var total when total <= 8 => 1,
                _ => 0,
            };
        }

        private string host => settings.Connection.ServiceName;
        private int port => settings.Connection.ConferencePort;
        /// <summary>
        /// Makes a second call to Dispose return at once.
        /// </summary>
        bool isDisposing;

        public ConferenceVM2(Prism.Regions.IRegionManager regionManager, UserService userService, Bravinex.Communicator.Infrastructure.Service.SettingsService settings)
        {
            this.regionManager = regionManager;
            this.userService = userService;
            this.settings = settings;

            // Only video and screen sharing are guarded by IsToggling. The audio command has no
            // such guard.
            ToggleVideoCommand = new DelegateCommand<bool?>(ToogleVideo, toggle => !IsToggling)
                .ObservesProperty(() => IsToggling);
            ToggleAudioCommand = new DelegateCommand<bool?>(ToggleAudio);
            ToggleScreenSharingCommand = new DelegateCommand<bool?>(ToogleScreenSharing, toggle => !IsToggling)
                .ObservesProperty(() => IsToggling);
            HighQualityCommand = new DelegateCommand<bool?>(async (v) => await HQMode(v));
            ToogleProportionsCommand = new DelegateCommand<bool?>(ToggleImageProportions);
            ToogleFullscreenCommand = new DelegateCommand(ToogleFullscreen);
            CloseWindowCommand = new DelegateCommand(Close);
            SelectParticipantCommand = new DelegateCommand<ParticipantVM2>(ParticipantSelected);
            ReturnToGridViewCommand = new DelegateCommand(ReturnToGridView);
        }

        /// <summary>
        /// Builds the encoder settings for the current capturer. A screen capturer gets the
        /// screen-capture profile and anything else gets the camera profile. If there is no
        /// profile, a default LayerDefinitions is returned unchanged.
        /// </summary>
        private LayerDefinitions GetVideoLayersDefintion()
        {
            VideoProfile profile = null;

            if (client.IsCapurerOfType<ScreenCapture>())
                profile = settings.Video.GetSelectedScreenCaptureProfile();
            else
                profile = settings.Video.GetSelectedCameraProfile();

            var layerDefinition = new LayerDefinitions();

            if (profile != null)
            {
                // Maps MinQuality, a percentage, inversely onto a quantizer ceiling of 0–63, and
                // the cast truncates. For example, 100 gives 0, 0 gives 63, and 75 gives 63 × 0.25
                // = 15.75, which becomes 15.
                int maxQuantizer = (int)(63f * (1 - (profile.MinQuality / 100f)));
                layerDefinition.ChangeBitrate(profile.Bitrate);
                layerDefinition.maxQuantizer = maxQuantizer;
            }

            return layerDefinition;
        }

        /// <summary>
        /// A checked toggle shows video at its native pixel size, and an unchecked one scales it
        /// uniformly to fit.
        /// </summary>
        private void ToggleImageProportions(bool? toggle)
        {
            if (toggle == true)
            {
                this.ImageProportions = Stretch.None;
            }
            else
            {
                this.ImageProportions = Stretch.Uniform;
            }
        }

        /// <summary>
        /// Clears the selection and resets receiving qualities to the grid default.
        /// </summary>
        private void ReturnToGridView()
        {
            this.SelectedUser = null;
            this.GridViewChecked = true;
            this.OnToogleGridView(true);
        }

        /// <summary>
        /// Clears IsSelected on every participant before marking the chosen one, so only one
        /// participant stays flagged. ParticipantsWithoutSelected filters on that flag. A null
        /// participant does nothing, which happens when the last participant leaves.
        /// </summary>
        private void ParticipantSelected(ParticipantVM2 participant)
        {
            if (participant == null)
            {
                return;
            }

            foreach (ParticipantVM2 p in this.Participants)
            {
                p.IsSelected = false;
            }

            participant.IsSelected = true;
            this.SelectedUser = participant;
            this.GridViewChecked = false;
            this.OnToogleGridView(false);
        }

        /// <summary>
        /// Enabling delegates to SelectedScreenChanged, which manages IsToggling and the one-second
        /// pause itself. Disabling removes the highlight, stops capture and waits one second. The
        /// camera is not restored here; ToogleVideo does that.
        /// </summary>
        private async void ToogleScreenSharing(bool? toggle)
        {
            IsToggling = true;
            if (toggle == true)
            {
                await SelectedScreenChanged(selectedScreenIndex);
            }
            else
            {
                HighlightWindow.HideBorder();
                await client.StopVideo();
                await Task.Delay(1000);
            }
            IsToggling = false;
        }

        /// <summary>
        /// Any running capture is stopped before the device is replaced.
        /// </summary>
        private async Task SelectedScreenChanged(int value)
        {
            IsToggling = true;
            if (client.IsCapturing)
            {
                await client.StopVideo();
            }

            ScreenCapture capture = new ScreenCapture(value, 100);
            // Draws a border around the bounds of the screen being shared.
            HighlightWindow.ShowBorder(capture.GetSelectedScreen().Bounds);
            client.UpdateCaptureDevice(capture);

            // Runs after UpdateCaptureDevice, so GetVideoLayersDefintion sees a ScreenCapture and
            // picks the screen-capture profile.
            client?.StartVideo(GetVideoLayersDefintion());
            await Task.Delay(1000);
            IsToggling = false;
        }

        private void ToggleAudio(bool? toggle)
        {
            if (toggle == true)
            {
                this.StartAudio();
            }
            else
            {
                this.StopAudio();
            }
        }

        private async void ToogleVideo(bool? toggle)
        {
            IsToggling = true;
            if (toggle == true)
            {
                // Puts the camera back as the capturer, in case screen sharing replaced it
                // earlier. Any running capture is stopped before the device is replaced.
                HighlightWindow.HideBorder();
                if (client.IsCapturing)
                {
                    await client.StopVideo();
                }
                // The camera must be the capturer before StartVideo, so that
                // GetVideoLayersDefintion chooses the camera profile.
                client.UpdateCaptureDevice(video);
                this.StartVideo();
            }
            else
            {
                this.StopVideo();
            }
            // Holds IsToggling for one second after the change, which blocks rapid repeated clicks
            // on the guarded commands.
            await Task.Delay(1000);
            IsToggling = false;
        }

        /// <summary>
        /// Switches the camera between 1280×720 and the 640×480 it is opened with in Initialize.
        /// </summary>
        private async Task HQMode(bool? toggle)
        {
            if (toggle == true)
                video.ChangeResolution(1280, 720);
            else
                video.ChangeResolution(640, 480);
        }

        /// <summary>
        /// The current WindowStyle tells which mode the window is in. The window state before going
        /// fullscreen is saved, so that leaving fullscreen can restore it.
        /// </summary>
        private void ToogleFullscreen()
        {
            if (Window.WindowStyle == WindowStyle.SingleBorderWindow)
            {
                this.previousState = this.Window.WindowState;
                Window.Visibility = Visibility.Hidden;
                Window.WindowStyle = WindowStyle.None;
                Window.ResizeMode = ResizeMode.NoResize;
                Window.Visibility = Visibility.Visible;
                Window.WindowState = WindowState.Maximized;
            }
            else
            {
                Window.Topmost = false;
                Window.WindowStyle = WindowStyle.SingleBorderWindow;
                Window.ResizeMode = ResizeMode.CanResize;
                Window.WindowState = this.previousState;
            }
        }

        private void StartAudio()
        {
            client?.StartAudio();
        }

        private void StopAudio()
        {
            client?.StopAudio();
        }


        /// <summary>
        /// Clears the local preview image and frame, so that a frame from earlier capture is not
        /// shown once video restarts.
        /// </summary>
        private void StartVideo()
        {
            this.Myself.Source.Image = null;
            this.Myself.Frame = null;

            client?.StartVideo(GetVideoLayersDefintion());
        }

        /// <summary>
        /// The preview is cleared only after the stop completes, so the timer cannot redraw the
        /// last frame afterwards.
        /// </summary>
        private async void StopVideo()
        {
            await client?.StopVideo();
            this.Myself.Source.Image = null;
            this.Myself.Frame = null;
        }

        /// <summary>
        /// In grid view every stream returns to the count-based default quality. Otherwise only the
        /// selected participant's stream is maximized, and SelectedUser's Id is passed as null when
        /// nobody is selected.
        /// </summary>
        private void OnToogleGridView(bool toggle)
        {
            if(toggle)
                client.ResetReceivingQualities(currentDefaultVideoQuality);
            else
                client.MaximizeReceivingQualityExclusively(SelectedUser?.Id);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            PrismHelper.ClearIfOutOfContext(regionManager.Regions["RightMenuRegion"], "ActiveConversationView", navigationContext);
        }

        /// <summary>
        /// Exceptions are logged and shown in a message box, and IsLoading is cleared in finally
        /// whatever the outcome. A null roomId does nothing except clear IsLoading.
        /// </summary>
        public async void Initialize(string roomId)
        {
            try
            {
                if (roomId != null)
                {
                    this.roomId = roomId;
                    ScreenRects = new ObservableCollection<ScreenRectVM>();
                    Participants = new ObservableCollection<ParticipantVM2>();
                    ParticipantsFiltered = new FilterableList<ParticipantVM2>(Participants, null, null, false, true, "VideoEnabled", false, null);

                    // Only participants with video enabled appear in the grid view.
                    ParticipantsFiltered.SetFilter(u => ((ParticipantVM2)u).VideoEnabled);
                    ParticipantsFiltered.ItemsView.CollectionChanged += (a, b) => {
                        /*
                        increase layout size to N x N
                        */
                        Application.Current.Dispatcher.Invoke(() => {
                            // The grid uses the rounded square root of the visible tile count. For
                            // example, 5 tiles give 2.24, which rounds to 2 rows; 7 give 2.65,
                            // which rounds to 3; and 0 gives 0, which is raised to 1. Receiving
                            // qualities are then re-applied, because the number of video streams
                            // has changed.
                            var maxRows = (int)Math.Round(Math.Sqrt(ParticipantsFiltered.ItemsView.Cast<object>().Count()));
                            NumOfRows = maxRows > 0 ? maxRows: 1;

                            this.OnToogleGridView(GridViewChecked);
                        });
                    };

                    ParticipantsWithoutSelected = new FilterableList<ParticipantVM2>(Participants, null, null, false, true, "VideoEnabled,IsSelected", false, null);

                    // Feeds the tiles shown beside the selected participant, so it needs both
                    // flags.
                    ParticipantsWithoutSelected.SetFilter(u => ((ParticipantVM2)u).VideoEnabled && !((ParticipantVM2)u).IsSelected);

                    // The camera opens at 640×480. It is attached to the client only when video is
                    // toggled on, because the client below is created with a null video device.
                    video = new VideoDevice(settings.Devices.SelectedVideoDeviceIndex, 640, 480);
                    audio = new AudioDevice(settings.Devices.SelectedAudioDeviceIndex);

                    TcpClient tcp = new TcpClient();
                    await tcp.ConnectAsync(host, port);

                    ProtoClient<DataPacket> pc = new ProtoClient<DataPacket>(tcp);

                    myself = new MyselfParticipant(pc, userService.MyId);

                    client = new ConferenceClient(myself, null, audio);

                    // Handlers are attached before JoinRoom, so any participant events raised
                    // while joining reach OnUserJoined and OnUserLeft.
                    client.Conference.ParticipantAdded += OnUserJoined;
                    client.Conference.ParticipantRemoved += OnUserLeft;
                    client.ParticipantMediaChanged += Participant_MediaChanged;
                    client.Disconnected += OnDisconnected;

                    await client.JoinRoom(roomId);

                    // Audio is switched on right after joining, while video stays off until the
                    // user enables it.
                    ToggleAudio(true);

                    // Myself has to exist before the refresh timer starts, because every tick
                    // reads Myself.SidebarExpanded.
                    this.Myself = new MyselfParticipantVM2(userService.GetMyself(), video);

                    StartUserImageRefresher();

                    foreach (var screen in ScreenCapture.GetScreensBounds(80, 40))
                        ScreenRects.Add(new ScreenRectVM(screen, -1));

                    // The collections were created inside this method, so bindings made before it
                    // need these notifications to pick them up.
                    RaisePropertyChanged(nameof(ScreenRects));

                    RaisePropertyChanged(nameof(Participants));
                    RaisePropertyChanged(nameof(ParticipantsFiltered));
                    RaisePropertyChanged(nameof(ParticipantsWithoutSelected));

                    RaisePropertyChanged(nameof(Myself));

                    // Shows a waiting message when nobody else is in the room yet. OnUserJoined
                    // clears it.
                    if (!Participants.Any())
                        Error = new DefaulErrorInfo(InfoType.Info, Application.Current.Resources["WaitingForParticipantsPleaseWait"] as string);

                    this.GridViewChecked = true;
                }
            }
            catch (Exception ex)
            {
                LogTools.Logger.LogMessage("[VIDEO EXCEPTION] -> " + ex.ToString());
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                IsLoading = false;
            }

        }
        /// <summary>
        /// The disposing flag stops the error message from appearing when the connection drops
        /// because this view model is shutting down.
        /// </summary>
        private void OnDisconnected(object sender, EventArgs e)
        {
            if (!disposing)
            {
                MessageBox.Show(Application.Current.Resources["ConferenceError"] as string);
                ThreadContext.RunOnUIThread(Close);
            }
        }
        /// <summary>
        /// Updates the participant's flags and then re-applies receiving qualities, since the set
        /// of video streams may have changed.
        /// </summary>
        private void Participant_MediaChanged(object sender, MediaChangedEventArgs e)
        {
            ThreadContext.RunOnUIThread(() => {
                // Events for a participant that is not in Participants, for example one that has
                // just left, are ignored.
                var participant = Participants.FirstOrDefault(p => p.Id == e.Participant.Id);
                if (participant == null)
                    return;
                if (e.MediaType == MediaType.Video)
                    participant.VideoEnabled = e.Available;
                else if (e.MediaType == MediaType.Audio)
                    participant.AudioEnabled = e.Available;
                this.OnToogleGridView(GridViewChecked);
            });
        }
        public void StartUserImageRefresher()
        {
            int refreshIndex = 0;
            refreshTimer = new Timer
            {
                AutoReset = true,
                Interval = MinimalFrameUpdateIntervalMs,
            };
            refreshTimer.Elapsed += (a, b) =>
            {
                client.TestOverhead = TestOverhead;
                if (disposing) return;
                if (Monitor.TryEnter(@lock)) //thread-safety
                {
                    Application.Current?.Dispatcher.Invoke(() => {
                        // The local preview is drawn only while the sidebar is expanded, which
                        // matches SwitchPreview subscribing to preview frames only in that state.
                        // MBS shows the estimated upload throughput in megabytes.
                        if (Myself.SidebarExpanded)
                        {
                            Myself.MBS = myself.Statistics.EstimatedUploadTroughput.MegaBytes;
                            // TryEnter skips this tick if the preview callback is writing Frame,
                            // so the UI thread is never blocked waiting for it.
                            if (Myself.Frame != null && Monitor.TryEnter(Myself.FrameLock))
                            {
                                try
                                {
                                    Myself.Source.PtrToBitmapSource(Myself.Frame, PixelFormat.Format24bppRgb);
                                }
                                finally
                                {
                                    Monitor.Exit(Myself.FrameLock);
                                }
                            }
                        }

                        foreach (var user in Participants)
                        {
                            // The peak is copied only when it moves by more than 0.05, so it does
                            // not raise a change notification on every tick. For example, 0.30 to
                            // 0.33 is ignored, while 0.30 to 0.40 is applied.
                            if (Math.Abs(user.Peak - user.model.CurrentPeak) > 0.05)
                            {
                                user.Peak = user.model.CurrentPeak;
                                user.PeakOpacity = user.model.CurrentPeak;
                            }

                            if (Monitor.TryEnter(user.model.FrameLock)) //thread-safety
                            {
                                try
                                {
                                    // Comparing frame ids avoids converting the same frame twice.
                                    // A new frame also sets VideoEnabled, even when no media event
                                    // has arrived.
                                    if (user.model.CurrentFrame != null && user.model.CurrentFrameId != user.CurrentFrameId)
                                    {
                                        user.VideoEnabled = true;
                                        user.CurrentFrameId = user.model.CurrentFrameId;
                                        user.Source.BytesToBitmapSource(user.model.CurrentFrame.Data, user.model.CurrentFrame.Width, user.model.CurrentFrame.Height, PixelFormat.Format24bppRgb);
                                    }
                                }
                                finally
                                {
                                    Monitor.Exit(user.model.FrameLock);
                                }
                            }
                        }
                    });
                    refreshIndex++;
                    Monitor.Exit(@lock);
                }
            };
            refreshTimer.Start();
        }
        /// <summary>
        /// Runs on the UI thread because Participants is bound to the view. The first arrival
        /// clears the waiting message.
        /// </summary>
        private void OnUserJoined(object sender, ItemsEventArgs<RemoteParticipant> e)
        {
            ThreadContext.RunOnUIThread(() => {
                ExtendedUser userModel = userService.GetUser(e.Item.Id);
                var user = new ParticipantVM2(e.Item, userModel);
                Participants.Add(user);
                Error = null;
            });
        }
        /// <summary>
        /// If the participant who left was selected, the first remaining participant is selected
        /// instead.
        /// </summary>
        private void OnUserLeft(object sender, ItemsEventArgs<RemoteParticipant> e)
        {
            ThreadContext.RunOnUIThread(() => {
                var item = Participants.FirstOrDefault(p => p.Id == e.Item.Id);
                Participants.Remove(item);
                if (SelectedUser == item)
                {
                    this.ParticipantSelected(Participants.FirstOrDefault());
                }
            });
            // An empty room gets an informational message saying the user can disconnect.
            if (Participants.Count == 0)
            {
                Error = new DefaulErrorInfo(InfoType.Info, Application.Current.Resources["ConferenceIsEmptyCanDisconnect"] as string);
            }
        }
        /// <summary>
        /// The timer is disposed first so that no tick runs against a disposed client. Setting
        /// disposing makes OnDisconnected stay silent, since that handler is never detached.
        /// Clearing the participants and disposing the client are wrapped separately, so a failure
        /// in one does not skip the other.
        /// </summary>
        public async void Dispose()
        {
            if (isDisposing) return;
            isDisposing = true;
            refreshTimer?.Dispose();
            HighlightWindow.HideBorder();

            disposing = true;
            if (client != null)
            {
                client.Conference.ParticipantAdded -= OnUserJoined;
                client.Conference.ParticipantRemoved -= OnUserLeft;
                client.ParticipantMediaChanged -= Participant_MediaChanged;
            }

            try { Participants?.Clear(); } catch { }
            try { client?.Dispose(); } catch { }
        }

        private void Close()
        {
            Task.Run(() => {
                ThreadContext.RunOnUIThread(() => Window.Close());
            });
        }

        /// <summary>
        /// Number of grid rows, set from the filtered collection's change handler.
        /// </summary>
        public int NumOfRows
        {
            get => numOfRows;
            set => SetProperty(ref numOfRows, value);
        }
    }

    /// <summary>
    /// The local user's tile. It holds the latest camera preview frame for the refresh timer in
    /// ConferenceVM2 to draw.
    /// </summary>
    public class MyselfParticipantVM2 : BindableBase, IDisposable
    {
        public UserVM User { get; private set; }
        public WritableSource Source { get; private set; }
        VideoDevice video;

        private WriteableBitmap img;
        public WriteableBitmap Img
        {
            get => img;
            set => SetProperty(ref img, value);
        }

        /// <summary>
        /// Shared between Video_PreviewAvalible, which writes Frame, and the refresh timer, which
        /// reads it.
        /// </summary>
        public object FrameLock = new object();
        public Mat Frame { get; set; }

        /// <summary>
        /// The preview subscription follows this flag. SetProperty returns true only on a real
        /// change, so the handler is never attached twice. The constructor sets the flag to true,
        /// so a new instance starts out subscribed.
        /// </summary>
        bool sidebarExpanded;
        public bool SidebarExpanded
        {
            get => this.sidebarExpanded;
            set
            {
                if (SetProperty(ref this.sidebarExpanded, value))
                {
                    SwitchPreview(value);
                }
            }
        }

        double mbs;
        public double MBS
        {
            get => this.mbs;
            set => this.SetProperty(ref this.mbs, value);
        }

        private void SwitchPreview(bool value)
        {
            if (value)
            {
                this.video.PreviewAvalible += Video_PreviewAvalible;
            }
            else
            {
                this.video.PreviewAvalible -= Video_PreviewAvalible;
            }
        }

        public MyselfParticipantVM2(Bravinex.Communicator.Infrastructure.Model.Users.ExtendedUser user, VideoDevice video)
        {
            User = UserFactory.Instance.Create(user);
            Source = new WritableSource();
            this.video = video;
            this.SidebarExpanded = true;
        }

        /// <summary>
        /// Replaces Frame under FrameLock. The timer converts it only when it can take the same
        /// lock.
        /// </summary>
        private void Video_PreviewAvalible(object sender, ItemsEventArgs<Mat> e)
        {
            lock (FrameLock)
            {
                this.Frame = e.Item;
            }
        }

        /// <summary>
        /// Detaches the preview handler. Removing a handler that is not attached has no effect, so
        /// this also works when the sidebar is already collapsed.
        /// </summary>
        public void Dispose()
        {
            this.SwitchPreview(false);
        }
    }
}
