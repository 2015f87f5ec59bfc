/*
 * Sequential layout mirrors the Win32 LASTINPUTINFO structure; cbSize must hold its size, eight
 * bytes, before use.
 */
using System.Runtime.InteropServices;

namespace Bravinex.Communicator.Infrastructure.Service.Tools
{
    [StructLayout(LayoutKind.Sequential)]
    // ReSharper disable once InconsistentNaming
    internal struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }
}
