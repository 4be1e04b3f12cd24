using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Descubra.Data.Resources;
using Descubra.Droid.Utils;

namespace Descubra.Droid.Adapters
{
    /// <summary>
    /// Cells of a month grid of seven columns: the weekday names from Sunday, blank cells up to the
    /// weekday of the 1st, then the days. Days with events are shown in bold.
    /// </summary>
    class CalendarAdapter : BaseAdapter<string>
    {
        private Context _context;
        private int _width;
        private List<DateTime> _eventDays;
        private List<string> _cells;

        /// <summary>
        /// month is zero-based; width is the grid's width in pixels, which makes the cells square.
        /// </summary>
        public CalendarAdapter(Context context, int month, int year, int width, List<DateTime> eventDays)
        {
            _context = context;
            _width = width;
            _eventDays = eventDays;
            _cells = new List<string> { Strings.dom, Strings.seg, Strings.ter, Strings.qua, Strings.qui, Strings.sex, Strings.sab };

            for (var i = 0; i < (int)new DateTime(year, month + 1, 1).DayOfWeek; i++)
            {
                _cells.Add("");
            }

            for (var day = 1; day <= DateTime.DaysInMonth(year, month + 1); day++)
            {
                _cells.Add(day.ToString());
            }
        }

        public override string this[int position]
        {
            get { return _cells[position]; }
        }

        public override int Count
        {
            get { return _cells.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// The day of the month of a day cell.
        /// </summary>
        public new int GetItem(int position)
        {
            return Convert.ToInt32(_cells[position]);
        }

        /// <summary>
        /// Only day cells can be tapped, not the weekday names or the blanks.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            return position > 6 && _cells[position] != "";
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var cell = convertView as TextView ?? new TextView(_context);
            cell.Text = _cells[position];
            cell.Gravity = GravityFlags.Center;
            cell.SetHeight(_width / 7);
            cell.Typeface = AndroidUtils.GetHelvetica(_context, IsEnabled(position) && _eventDays.Exists(d => d.Day == GetItem(position)));
            return cell;
        }
    }
}
