/*
 * A plain data holder for one point of interest: its title, rich-text description, coordinates,
 * share link, image list, contact details and route file link, with no behaviour of its own.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class InterestPoint
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public List<RichTextNode> Description { get; set; }
        public Coordinates Coordinates { get; set; }
        public string ShareUrl { get; set; }
        public List<string> Images { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string RouteFileUrl { get; set; }
    }
}
