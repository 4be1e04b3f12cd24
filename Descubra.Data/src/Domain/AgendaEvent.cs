/*
 * Summary data for an agenda event; its EventSchedule list lets one event carry several dated
 * occurrences.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public class AgendaEvent
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public List<AgendaEventSchedule> EventSchedule { get; set; }

        public string Image { get; set; }
    }
}
