/*
 * Entity storing an image as raw bytes with an optional file name; MaxLength with no value leaves
 * Data unbounded in size.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System.ComponentModel.DataAnnotations;

    public class EFImage
    {
        public EFImage()
        {
        }

        public EFImage(byte[] data)
        {
            Data = data;
        }

        [Key]
        public int ImageId { get; set; }

        public string FileName { get; set; }

        [MaxLength]
        public byte[] Data { get; set; }
    }
}
