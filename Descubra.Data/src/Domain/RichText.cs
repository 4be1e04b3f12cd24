/*
 * Models rich text as a tree in which each RichTextNode carries a type, optional child nodes and
 * an untyped Value; RichTextImage pairs an image source with alternate text.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public enum RichTextNodeType
    {
        Undefined = 0,
        Paragraph,
        Title,
        Text,
        Image,
        LineBreak,
        Embedded
    }

    public class RichTextNode
    {
        public RichTextNodeType NodeType { get; set; }
        public List<RichTextNode> Children { get; set; }
        /// <summary>
        /// Typed as object, so a reader has to check NodeType before casting it.
        /// </summary>
        public object Value { get; set; }
    }

    public class RichTextImage
    {
        public string Source { get; set; }
        public string AlternateText { get; set; }
    }
}
