/*
 * Media kinds, sent on the wire as Audio 0, Video 1.
 */
namespace Bravinex.Conferencing.Common.Model
{
    public enum MediaType
    {
        Audio,
        Video,
    }
}
