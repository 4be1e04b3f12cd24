/*
 * Formats an agenda event's schedule as dd/MM/yyyy text for display, picking a single date, a date
 * with time, or a "start - end" range. EventDatesToString summarizes a whole event's list of
 * schedule entries without times except for an open-ended single entry, while
 * EventScheduleToString formats one entry and adds times unless it is all day. Both return an
 * empty string for null input.
 */
using Descubra.Data.Domain;

namespace Descubra.Core.Helpers
{
    public static class DateHelper
    {
        public static string EventDatesToString(AgendaEvent agendaEvent)
        {
            if (agendaEvent == null || agendaEvent.EventSchedule == null || agendaEvent.EventSchedule.Count == 0)
            {
                return "";
            }
            var schedule = agendaEvent.EventSchedule;

            // With several entries the range runs from the first entry's start to the last entry's
            // end, or to its start if it has none; entries starting on the 3rd and 7th, the last
            // without an end, give the 3rd through the 7th.
            if (schedule.Count > 1)
            {
                return schedule[0].StartDate.ToString("dd/MM/yyyy") + " - "
                       + (schedule[schedule.Count-1].EndDate ?? schedule[schedule.Count - 1].StartDate).ToString("dd/MM/yyyy");
            }

            if (schedule[0].EndDate == null)
            {
                
                // An event lasting all day shows only the date; an unset IsAllDay shows the time.
                return schedule[0].StartDate.ToString("dd/MM/yyyy" + (schedule[0].IsAllDay == true ? "" : " HH:mm"));
            }

            // Only the calendar day parts are compared, so times are ignored and a same-day span
            // shows just the date, even when not all day.
            if (schedule[0].StartDate.Day == schedule[0].EndDate.Value.Day &&
                schedule[0].StartDate.Month == schedule[0].EndDate.Value.Month &&
                schedule[0].StartDate.Year == schedule[0].EndDate.Value.Year)
            {
                return schedule[0].StartDate.ToString("dd/MM/yyyy");
            }

            // A single entry spanning several days shows both dates without times.
            return schedule[0].StartDate.ToString("dd/MM/yyyy") + " - "
                   + schedule[0].EndDate.Value.ToString("dd/MM/yyyy");
        }
        public static string EventScheduleToString(AgendaEventSchedule schedule)
        {
            if (schedule == null)
            {
                return "";
            }
            if (schedule.EndDate == null)
            {
                return schedule.StartDate.ToString("dd/MM/yyyy" + (schedule.IsAllDay == true ? "" : " HH:mm"));
            }

            // Same-day check on day, month and year, ignoring times.
            if (schedule.StartDate.Day == schedule.EndDate.Value.Day &&
                schedule.StartDate.Month == schedule.EndDate.Value.Month &&
                schedule.StartDate.Year == schedule.EndDate.Value.Year)
            {
                if(schedule.IsAllDay == true )
                {
                    return schedule.StartDate.ToString("dd/MM/yyyy");
                }
                // A non-all-day entry from 10:00 to 12:30 on one day gives the date, then "10:00 -
                // 12:30".
                return schedule.StartDate.ToString("dd/MM/yyyy HH:mm - ") + schedule.EndDate.Value.ToString("HH:mm");
            }

            // Multi-day span: times appear on both ends unless all day.
            return schedule.StartDate.ToString("dd/MM/yyyy" + (schedule.IsAllDay == true?"":" HH:mm")) + " - "
                   + schedule.EndDate.Value.ToString("dd/MM/yyyy" + (schedule.IsAllDay == true ? "" : " HH:mm"));
        }
    }
}
