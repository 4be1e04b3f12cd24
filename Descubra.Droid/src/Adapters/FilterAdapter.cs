/*
 * Shows map filters as rows with a coloured title and a checkbox, and turns checkbox changes into
 * OnChecked events carrying the filter id and its new state. GetView looks for a FilterViewHolder
 * in a recycled view's Tag; if none is found, it inflates FilterRow and builds a new holder.
 * Tapping the title flips the checkbox, so both kinds of tap reach the same checked-change
 * handler. The handlers recover the row from ContentDescription text, so that text must stay the
 * bare position number.
 */
using Android.App;
using Android.Widget;
using Descubra.Core;
using Descubra.Core.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.Utils;
using Square.Picasso;
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Graphics;
using Android.Util;
using Descubra.Data.Domain;

namespace Descubra.Droid.Adapters
{
    /// <summary>
    /// Derives from Java.Lang.Object because View.Tag can only hold Java objects.
    /// </summary>
    public class FilterViewHolder : Java.Lang.Object
    {
        public TextView Text { get; set; }
        public CheckBox CheckBox { get; set; }
    }

    class FilterAdapter : BaseAdapter<MapFilter>
    {

        public event EventHandler OnChecked;

        private Dictionary<int, MapFilter> _interalItems;

        private List<MapFilter> items;
        private Fragment context;

        public FilterAdapter(Fragment context, List<MapFilter> items)
            : base()
        {
            this.context = context;
            this.items = items;
            _interalItems = new Dictionary<int, MapFilter>();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override MapFilter this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            FilterViewHolder holder = null;

            var view = convertView;
            // A recycled view without a FilterViewHolder tag is treated as if no view had been
            // passed, and a fresh row is inflated.
            if (view != null)
                holder = view.Tag as FilterViewHolder;

            if (holder == null)
            {
                holder = new FilterViewHolder();
                view = context.Activity.LayoutInflater.Inflate(Resource.Layout.FilterRow, null);
                holder.Text = view.FindViewById<TextView>(Resource.Id.filterTitle);
                holder.CheckBox = view.FindViewById<CheckBox>(Resource.Id.checkBox);
            }

            holder.Text.Text = item.Title;
            // item.Color must be text Color.ParseColor accepts, such as "#FF0000". Unknown text
            // makes it throw.
            holder.Text.SetTextColor(Color.ParseColor(item.Color));
            holder.CheckBox.Checked = item.IsOpen;
            holder.Text.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context);

            // Removing each handler before adding it keeps a single subscription per widget,
            // however often a row is rebound, so one tap raises one event.
            holder.Text.Click -= FilterAdapter_Click;
            holder.Text.Click += FilterAdapter_Click;
            holder.Text.ContentDescription = position.ToString();
            holder.CheckBox.CheckedChange -= FilterAdapter_CheckedChange;
            holder.CheckBox.CheckedChange += FilterAdapter_CheckedChange;
            holder.CheckBox.ContentDescription = position.ToString();
            
            return view;
        }

        void FilterAdapter_CheckedChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            var check = e.IsChecked;

            // The position is parsed only when someone is listening.
            if (OnChecked != null)
            {
                // Reads back the position written in GetView, for example "3" → 3 → items[3].Id.
                var position = Convert.ToInt32((sender as CheckBox).ContentDescription);
                OnChecked(this, new ChangeScreenEventArgs() { MapFilterId = items[position].Id, Checked = check });
            }
        }

        void FilterAdapter_Click(object sender, System.EventArgs e)
        {
            // Depends on FilterRow's structure: the title's parent is a LinearLayout whose first
            // child is the checkbox. Flipping Checked raises FilterAdapter_CheckedChange.
            var check = (CheckBox)(((LinearLayout)(((TextView)sender).Parent)).GetChildAt(0));
            check.Checked = !check.Checked;
        }
        
    }
}
