// Stand-in for the VP8 codec (native, not available): frames arrive as the raw pixels they were.
namespace VP8Codec
{
    /// <summary>
    /// Gives back the pixels of a layer the stand-in encoder made, or null when the data is not a
    /// frame of the given size.
    /// </summary>
    public class Decoder
    {
        public byte[] Decode(byte[] data, int width, int height, bool keyFrame)
        {
            return data != null && data.Length == width * height * 3 ? data : null;
        }
    }
}
