using System.Collections.Generic;

namespace Bravinex.Conferencing.Common.Tools
{
    /// <summary>
    /// What each video quality level needs: level 0 is the quarter-size layer, 1 the half-size
    /// and 2 the full-size one.
    /// </summary>
    public class MediaDescriptor
    {
        public MediaDescriptor(double requiredBandwidthMBS)
        {
            RequiredBandwidthMBS = requiredBandwidthMBS;
        }

        /// <summary>
        /// Megabytes per second a stream of this level takes.
        /// </summary>
        public double RequiredBandwidthMBS { get; private set; }

        public static List<MediaDescriptor> GetDescriptors()
        {
            return new List<MediaDescriptor>
            {
                new MediaDescriptor(0.03),
                new MediaDescriptor(0.08),
                new MediaDescriptor(0.15),
            };
        }
    }
}
