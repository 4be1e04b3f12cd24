/*
 * Extends Parish with a rich-text description and a share link.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class ParishDetail : Parish
    {
        public List<RichTextNode> Description { get; set; }
        public string ShareUrl { get; set; }
    }
}
