/*
 * Video-quality settings page. It copies the camera and screen-capture profile lists from
 * SettingsService.Video and holds one selection for each. Every changed selection is written back
 * to the settings as the profile's Id parsed into a Guid.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Settings;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Settings
{
    public class VideoSettingsVM : SettingsVM
    {
        // Fields
        VideoProfile selectedCameraProfile;
        VideoProfile selectedScreenCaptureProfile;

        private VideoConferenceSettings settings;
        public VideoSettingsVM(SettingsService settings)
        {
                SettingsGroupName = (string)Application.Current.Resources["VideoQuality"];
                this.settings = settings.Video;
            // ToList takes snapshots, so later changes to the settings' profile collections do not
            // show here.
            CameraProfiles = this.settings.CameraProfiles.ToList();
            ScreenCaptureProfiles = this.settings.ScreenCaptureProfiles.ToList();
            // The backing fields start null, so a non-null initial profile counts as a change and
            // is written straight back to the settings.
            SelectedCameraProfile = this.settings.GetSelectedCameraProfile();
            SelectedScreenCaptureProfile = this.settings.GetSelectedScreenCaptureProfile();
        }

        
        // Properties
        public List<VideoProfile> CameraProfiles { get; }
        public List<VideoProfile> ScreenCaptureProfiles {get;}
        /// <summary>
        /// The currently selected video profile
        /// </summary>
        public VideoProfile SelectedCameraProfile
        {
            get { return selectedCameraProfile; }
            set
            {
                // Settings are written only when the value changes; a null profile or an Id that
                // is not a Guid stores Guid.Empty.
                if (SetProperty(ref selectedCameraProfile, value))
                    settings.SelectedCameraProfile = Guid.TryParse(value?.Id, out var id) ? id : Guid.Empty;
            }
        }

        public VideoProfile SelectedScreenCaptureProfile
        {
            get { return selectedScreenCaptureProfile; }
            set
            {
                // Follows the same rule as the camera profile: a null profile or an Id that is not
                // a Guid stores Guid.Empty.
                if (SetProperty(ref selectedScreenCaptureProfile, value))
                    settings.SelectedScreenCaptureProfile = Guid.TryParse(value?.Id, out var id) ? id : Guid.Empty;
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
