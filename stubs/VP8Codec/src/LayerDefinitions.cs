// Stand-in for the VP8 codec (native, not available): the layer settings an encoder is made from.
namespace VP8Codec
{
    /// <summary>
    /// The resolution of the full-size layer and the rate settings of the encoder.
    /// </summary>
    public class LayerDefinitions
    {
        public int maxQuantizer = 63;

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int Bitrate { get; private set; }

        public void ChangeResolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void ChangeBitrate(int bitrate)
        {
            Bitrate = bitrate;
        }
    }
}
