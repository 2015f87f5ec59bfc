/*
 * Abstracts a switchable capture source returning each frame with its size.
 */
using System.Threading.Tasks;

namespace Bravinex.Conferencing.Common.Abstract
{
    public interface ICapturer
    {
        object Capture(out int width, out int height);
        void EnableCapture();
        Task DisableCapture();
    }
}
