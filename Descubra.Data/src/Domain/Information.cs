/*
 * One information entry: id, title, rich-text description and share URL.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class Information
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public List<RichTextNode> Description { get; set; }

		public string ShareUrl { get; set; }
    }
}
