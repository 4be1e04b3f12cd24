/*
 * Adds a rich-text description to the Highlight fields.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class HighlightDetail : Highlight
    {
		public List<RichTextNode> Description { get; set; }
    }
}
