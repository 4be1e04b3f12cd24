/*
 * Adds a place name and map coordinates to the basic AgendaEvent fields.
 */
namespace Descubra.Data.Domain
{
    public class AgendaEventSummary : AgendaEvent
    {
        public string Local { get; set; }

        public Coordinates Coordinates { get; set; }
    }
}
