/*
 * Extends GalleryImage with name, place, coordinates, audio and route file references, rich-text
 * description and share URL.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class GalleryImageDetail : GalleryImage
    {
		public string Name { get; set; }

		public string Local { get; set; }

		public Coordinates Coordinates { get; set; }

		public string AudioFile { get; set; }

		public string RouteFileUrl { get; set; }

		public List<RichTextNode> Description { get; set; }

		public string ShareUrl { get; set; }

		/// <summary>
		/// Additional image list, separate from the inherited single Image.
		/// </summary>
		public List<string> Images { get; set; }
    }
}
