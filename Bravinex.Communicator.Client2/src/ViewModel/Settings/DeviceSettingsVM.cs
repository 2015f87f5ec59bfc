/*
 * Drives the device settings page. It exposes the selection fields of a DeviceSettings object,
 * lists the audio and video devices found on navigation, and runs a live microphone test and
 * camera preview. Starting the preview also starts the audio test, and stopping it stops both.
 * Changing the camera or size selection restarts a running preview, and leaving the page stops the
 * tests while discarding any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Bravinex.Conferencing.Client.Tools.Audio;
using Bravinex.Conferencing.Client.Tools.Images;
using Bravinex.Conferencing.Client.Tools.Videos;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Infrastructure.Model.Settings;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Size = OpenCvSharp.Size;
using System.Windows.Media.Imaging;
using Bravinex.Communicator.Infrastructure.MVVM;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace Bravinex.Communicator.Client2.ViewModel.Settings
{
    public class DeviceSettingsVm : SettingsVM
    {
        /// <summary>
        /// Shared settings object; the index and quality properties read and write it directly.
        /// </summary>
        private readonly DeviceSettings _settings;
        private IEnumerable<string> _avalibleAudioDevices;
        private IEnumerable<string> _avalibleVideoDevices;
        private bool _testingAudioSettings = false;
        private bool _testingVideoSettings = false;




        #region Public Properties

        public IEnumerable<string> AvalibleAudioDevices
        {
            get { return _avalibleAudioDevices; }
            set
            {
                SetProperty(ref _avalibleAudioDevices, value);
            }
        }

        public IEnumerable<string> AvalibleVideoDevices
        {
            get { return _avalibleVideoDevices; }
            set
            {
                SetProperty(ref _avalibleVideoDevices, value);
            }
        }


        public int SelectedAudioDeviceIndex
        {
            get
            {
                return _settings.SelectedAudioDeviceIndex;
            }
            set
            {
                _settings.SelectedAudioDeviceIndex = value;
                OnPropertyChanged(nameof(SelectedAudioDeviceIndex));
            }
        }

        public int VideoQuality
        {
            get { return _settings.VideoQuality; }
            set
            {
                _settings.VideoQuality = value;
                OnPropertyChanged(nameof(VideoQuality));
            }
        }

        public int SelectedVideoSizeIndex
        {
            get { return _settings.SelectedVideoSizeIndex; }
            set
            {
                _settings.SelectedVideoSizeIndex = value;
                OnPropertyChanged(nameof(SelectedVideoSizeIndex));
                UpdateCameraTest();
            }
        }

        public int SelectedVideoDeviceIndex
        {
            get
            {
                return _settings.SelectedVideoDeviceIndex;
            }
            set
            {
                _settings.SelectedVideoDeviceIndex = value;
                OnPropertyChanged(nameof(SelectedVideoDeviceIndex));
                UpdateCameraTest();
            }
        }

        /// <summary>
        /// Turns raw camera frames into WPF bitmaps for CurrentFrame.
        /// </summary>
        private WritableSource ws = new WritableSource();
        public bool TestingAudioSettings
        {
            get { return _testingAudioSettings; }
            set
            {
                // The test is started or stopped on every assignment, even when the value did not
                // change, since the SetProperty result is not checked.
                SetProperty(ref _testingAudioSettings, value);

                if (TestingAudioSettings)
                {

                    TestAudio();

                }
                else
                {

                    StopTestAudio();
                }
            }
        }

        public bool TestingVideoSettings
        {
            get { return _testingVideoSettings; }
            set
            {
                // A repeated true does not open a second preview, because TestVideo only builds a
                // device when none exists.
                SetProperty(ref _testingVideoSettings, value);

                if (TestingVideoSettings)
                {

                    TestVideo();


                }
                else
                {
                    StopTestVideo();

                }
            }
        }

        private BitmapSource _currentFrame;



        public BitmapSource CurrentFrame
        {
            get { return _currentFrame; }
            set
            {
                SetProperty(ref _currentFrame, value);
            }
        }


        public void TestAudio()
        {
           
            // Each start stops and replaces any previous instance.
            StopTestAudio();
            _testAudioDevice = new AudioDevice(SelectedAudioDeviceIndex);
            _testAudioDevice.StartRecording();
            _testAudioDevice.DataAvailable += TestAudioDevice_DataAvailable;

        }

        private void TestAudioDevice_DataAvailable(byte[] bytes)
        {
            // Recorded bytes are handed back to the same device through AddSamples. The
            // null-conditional covers a buffer that arrives after StopTestAudio has cleared the
            // field.
            _testAudioDevice?.AddSamples(bytes, 0, bytes.Length);
        }

        private AudioDevice _testAudioDevice;

        public async void StopTestAudio()
        {
            // The field is copied and cleared before the await, so a TestAudio call made while the
            // old device is still stopping gets a fresh instance instead of this one. Dispose runs
            // only after StopRecording completes.
            var device = _testAudioDevice;
            if (device != null)
            {

                device.DataAvailable -= TestAudioDevice_DataAvailable;
                _testAudioDevice = null;
                await device.StopRecording();

                device.Dispose();
            }
        }

        /// <summary>
        /// Records that a preview was requested, so UpdateCameraTest restarts only a running
        /// preview.
        /// </summary>
        private bool testingVideo = false;

        VideoDevice videoDev;



        public void TestVideo()
        {
            testingVideo = true;
            if (videoDev == null)
            {
                // The capture size is fixed at 640 by 480 here.
                videoDev = new VideoDevice(SelectedVideoDeviceIndex,
                    640, 480);

                videoDev.StartPreview();
                videoDev.PreviewAvalible += ImageCaptured;
                TestAudio();
            }
        }

        private void ImageCaptured(object sender, Conferencing.Common.ItemsEventArgs<OpenCvSharp.Mat> e)
        {
            // Invoke runs the conversion on the UI dispatcher, since CurrentFrame is bound to the
            // view, and waits until it finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Frame data is read as 24 bits per pixel, using the width and height carried by
                // the frame.
                CurrentFrame = ws.PtrToBitmapSource(e.Item.Data, e.Item.Width, e.Item.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            });
        }

        public async void StopTestVideo()
        {
            // Cleared first so a later UpdateCameraTest does not restart the preview.
            testingVideo = false;

            if (videoDev != null)
            {
                videoDev.StopPreview();

                videoDev.PreviewAvalible -= ImageCaptured;
                videoDev = null;
                CurrentFrame = null;
            }

            // Called even when no preview exists, so this also ends an audio test started through
            // TestingAudioSettings.
            StopTestAudio();
            Task.Delay(1000).Wait();
        }

        /// <summary>
        /// Called from the device and size setters. Restarting opens a new device for the current
        /// SelectedVideoDeviceIndex.
        /// </summary>
        private void UpdateCameraTest()
        {
            if (testingVideo)
            {
                StopTestVideo();
                TestVideo();
            }
        }

     


        private double _currentMicrophoneValue;


        public double CurrentMicrophoneValue
        {
            get { return _currentMicrophoneValue; }
            set
            {
                SetProperty(ref _currentMicrophoneValue, value);
            }
        }
        #endregion

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Both stops run before the page is left, and an exception from either is discarded so
            // navigation continues.
            try
            {
                StopTestAudio();
                StopTestVideo();
            }
            catch
            {

            }

        }

        public ICommand VideoDeviceSettingsCommand { get; set; }


        public DeviceSettingsVm(SettingsService settings) 
        {
        SettingsGroupName = Application.Current.Resources["Devices"]?.ToString();

            _settings = settings.Devices;
            // An unset quality is taken from the client settings.
            if (VideoQuality == DeviceSettings.UnsetVideoQuality) VideoQuality = settings.Client.VideoQuality;

            VideoDeviceSettingsCommand = new DelegateCommand(ShowVideoSettings, CanShowVideoSettings);
        }

        /// <summary>
        /// Device enumeration runs on thread-pool threads, audio first and then video. The results
        /// are stored as lists, so the Count() calls below are cheap.
        /// </summary>
        public override async void OnNavigatedTo(NavigationContext navigationContext)
        {
            {
                var tmp = await Task<List<string>>.Run(() => AudioDevice.GetAvalibleDevices().ToList());
                AvalibleAudioDevices = tmp;
                RaisePropertyChanged(nameof(AvalibleAudioDevices));

                tmp = await Task<List<string>>.Run(() => VideoDevice.GetAvalibleDevices().ToList());
                AvalibleVideoDevices = tmp;
                RaisePropertyChanged(nameof(AvalibleVideoDevices));

                // A saved index beyond the list is clamped to the last device: index 3 with two
                // devices becomes 1. With no devices the result is -1.
                if (SelectedAudioDeviceIndex > AvalibleAudioDevices.Count() - 1)
                {
                    SelectedAudioDeviceIndex = AvalibleAudioDevices.Count() - 1;
                }
            }
        }

        private bool CanShowVideoSettings()
        {
            // Before the video list is loaded it is null, and null > 0 is false, so the command
            // starts disabled.
            return AvalibleVideoDevices?.Count() > 0;
        }

        private void ShowVideoSettings()
        {
        }
    }
}
