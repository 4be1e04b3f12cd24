/*
 * Descriptive content for the county, with characterization and history as rich-text node lists
 * plus a share link.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class County
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public List<RichTextNode> Characterization { get; set; }

        public List<RichTextNode> History { get; set; }

		public string ShareUrl { get; set; }
    }
}
