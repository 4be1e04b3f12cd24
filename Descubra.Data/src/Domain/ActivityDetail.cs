/*
 * Adds to Activity the fields a detail view shows: image list, email, site, rich-text description
 * and share URL.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class ActivityDetail : Activity
    {
    	public List<string> Images { get; set; }

		public string Email { get; set; }

		public string SiteUrl { get; set; }

		public List<RichTextNode> Description { get; set; }

		public string ShareUrl { get; set; }
	}
}
