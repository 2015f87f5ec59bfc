using System;
using System.Collections.Generic;
using System.Linq;
using Bravinex.Communicator.Common.DTO;

namespace Bravinex.Communicator.Infrastructure.Model.Settings
{
    /// <summary>
    /// The video profiles the server offers (its active ones, received at each login) and the
    /// user's choice among them, kept by profile id (a Guid, as the settings page stores it; the
    /// profiles' ids are compared in their text form).
    /// </summary>
    public class VideoConferenceSettings
    {
        public VideoConferenceSettings()
        {
            this.CameraProfiles = new List<VideoProfile>();
            this.ScreenCaptureProfiles = new List<VideoProfile>();
        }

        public List<VideoProfile> CameraProfiles { get; set; }

        public List<VideoProfile> ScreenCaptureProfiles { get; set; }

        public Guid SelectedCameraProfile { get; set; }

        public Guid SelectedScreenCaptureProfile { get; set; }

        /// <summary>
        /// Called once the server's profiles are in: an empty list is made for a missing one, and
        /// a choice that is not among the profiles falls to the first profile (Guid.Empty when
        /// there is none). A choice that is still offered stays.
        /// </summary>
        public void LoadDefaults()
        {
            this.CameraProfiles = this.CameraProfiles ?? new List<VideoProfile>();
            this.ScreenCaptureProfiles = this.ScreenCaptureProfiles ?? new List<VideoProfile>();

            if (Find(this.CameraProfiles, this.SelectedCameraProfile) == null)
            {
                this.SelectedCameraProfile = FirstId(this.CameraProfiles);
            }

            if (Find(this.ScreenCaptureProfiles, this.SelectedScreenCaptureProfile) == null)
            {
                this.SelectedScreenCaptureProfile = FirstId(this.ScreenCaptureProfiles);
            }
        }

        /// <summary>
        /// Null when the chosen camera profile is not offered.
        /// </summary>
        public VideoProfile GetSelectedCameraProfile()
        {
            return Find(this.CameraProfiles, this.SelectedCameraProfile);
        }

        /// <summary>
        /// Null when the chosen screen capture profile is not offered.
        /// </summary>
        public VideoProfile GetSelectedScreenCaptureProfile()
        {
            return Find(this.ScreenCaptureProfiles, this.SelectedScreenCaptureProfile);
        }

        private static VideoProfile Find(IEnumerable<VideoProfile> profiles, Guid id)
        {
            return profiles?.FirstOrDefault(p => Guid.TryParse(Convert.ToString(p.Id), out var profileId) && profileId == id);
        }

        private static Guid FirstId(IEnumerable<VideoProfile> profiles)
        {
            return profiles.Select(p => Guid.TryParse(Convert.ToString(p.Id), out var id) ? id : Guid.Empty).FirstOrDefault(id => id != Guid.Empty);
        }
    }
}
