/*
 * Builds on AgendaEventSummary, so it also carries AgendaEvent's title, schedule and image, and
 * adds description, images and contacts.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class AgendaEventDetail : AgendaEventSummary
    {
		public List<RichTextNode> Description { get; set; }

		public string ShareUrl { get; set; }

		public List<string> Images { get; set; }

		public string Phone { get; set; }

		public string Email { get; set; }

		public string SiteUrl { get; set; }
	}
}
