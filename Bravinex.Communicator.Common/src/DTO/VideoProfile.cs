using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// Encoder parameters clients use for one kind of video.
    /// </summary>
    [DataContract]
    public class VideoProfile
    {
        /// <summary>
        /// A new profile gets a fresh id, so it can be told apart once it is added.
        /// </summary>
        public VideoProfile()
        {
            Id = Guid.NewGuid().ToString();
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        [Required]
        [Display(Name = "Nazwa")]
        public string Name { get; set; }

        [DataMember]
        [Display(Name = "Aktywny")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Percent, 0 to 100; the client maps it onto the encoder's quantizer.
        /// </summary>
        [DataMember]
        [Range(0, 100)]
        [Display(Name = "Minimalna jakość [%]")]
        public int MinQuality { get; set; }

        [DataMember]
        [Range(1, 100000)]
        [Display(Name = "Przepływność [kb/s]")]
        public int Bitrate { get; set; }
    }
}
