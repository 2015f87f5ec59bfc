// Stand-in for the client's audio device: what its sound reader gives (not available here).
using System;

namespace Bravinex.Conferencing.Client.Tools.Audio
{
    /// <summary>
    /// A chunk of read sound: the buffer and how many of its bytes hold samples.
    /// </summary>
    public class AudioFrameEventArgs : EventArgs
    {
        public AudioFrameEventArgs(byte[] frame, int produced)
        {
            Frame = frame;
            Produced = produced;
        }

        public byte[] Frame { get; private set; }

        public int Produced { get; private set; }
    }
}
