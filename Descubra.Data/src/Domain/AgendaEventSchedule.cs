/*
 * One occurrence of an agenda event.
 */
using System;

namespace Descubra.Data.Domain
{
    public class AgendaEventSchedule
    {

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Nullable: null means unspecified, which is distinct from false.
        /// </summary>
        public bool? IsAllDay { get; set; }
    }
}
