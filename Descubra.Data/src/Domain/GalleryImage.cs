/*
 * One gallery entry: an integer id plus its image string.
 */
namespace Descubra.Data.Domain
{
    public class GalleryImage
    {
        public int Id { get; set; }

        public string Image { get; set; }
    }
}
