using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// The video profiles offered to clients for the camera and for screen sharing, and the
    /// default of each, by profile id.
    /// </summary>
    [DataContract]
    public class VideoSettings : SettingBase
    {
        public VideoSettings()
        {
            CameraProfiles = new List<VideoProfile>();
            ScreenCaptureProfiles = new List<VideoProfile>();
        }

        [DataMember]
        public List<VideoProfile> CameraProfiles { get; set; }

        [DataMember]
        public List<VideoProfile> ScreenCaptureProfiles { get; set; }

        [DataMember]
        [Display(Name = "Domyślny profil kamery")]
        public string DefaultCameraProfile { get; set; }

        [DataMember]
        [Display(Name = "Domyślny profil udostępniania ekranu")]
        public string DefaultScreenCaptureProfile { get; set; }

        /// <summary>
        /// Looks in both lists; null when no profile has this id.
        /// </summary>
        public VideoProfile GetProfile(string id)
        {
            return CameraProfiles.Concat(ScreenCaptureProfiles).FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// Replaces the profile with the same id in whichever list holds it. Returns false when no
        /// profile has that id, so the caller can add it as a new one.
        /// </summary>
        public bool UpdateProfile(VideoProfile profile)
        {
            foreach (var list in new[] { CameraProfiles, ScreenCaptureProfiles })
            {
                int index = list.FindIndex(p => p.Id == profile.Id);
                if (index >= 0)
                {
                    list[index] = profile;
                    return true;
                }
            }
            return false;
        }

        public void RemoveProfile(string id)
        {
            CameraProfiles.RemoveAll(p => p.Id == id);
            ScreenCaptureProfiles.RemoveAll(p => p.Id == id);
        }
    }
}
