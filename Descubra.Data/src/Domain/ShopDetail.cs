/*
 * Extends Shop with image list, email, site URL, rich-text description and share URL, like
 * InnDetail.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class ShopDetail : Shop
    {
    	public List<string> Images { get; set; }

		public string Email { get; set; }

		public string SiteUrl { get; set; }

		public List<RichTextNode> Description { get; set; }

		public string ShareUrl { get; set; }
	}
}
