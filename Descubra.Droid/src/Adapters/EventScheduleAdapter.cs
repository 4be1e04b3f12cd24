/*
 * Lists AgendaEventSchedule entries in a ListView. Each AgendaScheduleRow shows one schedule line
 * built by DateHelper.EventScheduleToString in the Helvetica typeface. A convertView is reused
 * when given, and the row position is stored in the icon's ContentDescription.
 */
using Android.App;
using Android.Widget;
using Descubra.Core;
using Descubra.Core.Helpers;
using Descubra.Core.Managers;
using Descubra.Droid.Utils;
using Java.Lang;
using Square.Picasso;
using System.Collections.Generic;
using Android.Views;
using Android.Content.Res;
using Descubra.Data.Domain;

namespace Descubra.Droid.Adapters
{
    class EventScheduleAdapter : BaseAdapter<AgendaEventSchedule>
    {
        private Fragment context;
        private Resources resources;
        /// <summary>
        /// The setter is public, so a caller can replace the list. Count, the indexer and GetView
        /// all read whichever list is current at the time of the call.
        /// </summary>
        public List<AgendaEventSchedule> Items { get; set; }

        public EventScheduleAdapter(Fragment context, List<AgendaEventSchedule> items, Resources resources)
            : base()
        {
            this.context = context;
            Items = items;
            this.resources = resources;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override AgendaEventSchedule this[int position]
        {
            get { return Items[position]; }
        }

        public override int Count
        {
            get { return Items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            AgendaEventSchedule item = Items[position];
            View view = convertView;
            if (view == null)
            {
                // A row is inflated only when no recycled view is offered. With a null parent, the
                // row's root layout attributes are not applied by the list.
                view = context.Activity.LayoutInflater.Inflate(Resource.Layout.AgendaScheduleRow, null);
            }
            string eventSchedule = DateHelper.EventScheduleToString(item);
            view.FindViewById<TextView>(Resource.Id.txtSchedule).Text = eventSchedule;
            view.FindViewById<TextView>(Resource.Id.txtSchedule).Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context);
            // Stores the position as text, for example "2", on the schedule icon.
            view.FindViewById<ImageView>(Resource.Id.scheduleIcon).ContentDescription = position.ToString();
            return view;
        }
    }
}
