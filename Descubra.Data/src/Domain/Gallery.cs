/*
 * Holds a gallery as a list of GalleryImage entries.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class Gallery
    {
        public List<GalleryImage> Images { get; set; }
    }
}
