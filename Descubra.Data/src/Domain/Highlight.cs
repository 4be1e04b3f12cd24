/*
 * Featured item with title, subtitle, image, share link and a type.
 */
namespace Descubra.Data.Domain
{
    public class Highlight
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public string Image { get; set; }

		public string ShareUrl { get; set; }

		public HighlightType HighlightType { get; set; }

		/// <summary>
		/// Nullable, so a highlight may have no related id.
		/// </summary>
		public int? RelatedId { get; set; }
    }
}
