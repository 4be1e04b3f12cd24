/*
 * Supplies the drawer menu rows to a RecyclerView. OnCreateViewHolder inflates a MenuRow layout
 * and gives the new MenuViewHolder the private OnClick as its listener. OnBindViewHolder fills the
 * row's icon and title from Items at that position. A tap then flows from the row view through
 * OnClick to any ItemClick subscribers.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Descubra.Droid.Utils;

namespace Descubra.Droid.Adapters
{
    /// <summary>
    /// Rows of the drawer menu, icon and title. Items can be replaced by a submenu; the caller then
    /// notifies the adapter. Taps are reported by position in the current Items.
    /// </summary>
    class HomeScreenMenuAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The constructor stores the caller's own list, so later changes the caller makes to that
        /// list are what ItemCount and OnBindViewHolder read.
        /// </summary>
        public List<MenuItem> Items { get; set; }

        public HomeScreenMenuAdapter(List<MenuItem> items)
        {
            Items = items;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new MenuViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.MenuRow, parent, false), OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Every holder comes from OnCreateViewHolder, so the cast always finds a
            // MenuViewHolder here.
            var vh = holder as MenuViewHolder;

            vh.Image.SetImageResource(Items[position].Image);
            vh.Title.Text = Items[position].Title;
        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        void OnClick(int position)
        {
            // With no subscribers the tap is dropped.
            if (ItemClick != null)
                ItemClick(this, position);
        }

        public event EventHandler<int> ItemClick;
    }

    public class MenuViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Image { get; private set; }

        public TextView Title { get; private set; }

        public MenuViewHolder(View itemView, Action<int> listener)
            : base(itemView)
        {
            Image = itemView.FindViewById<ImageView>(Resource.Id.menuIcon);
            Title = itemView.FindViewById<TextView>(Resource.Id.menuTitle);
            // The typeface is set once when the holder is created, so binding a recycled holder
            // needs only to change the image and the text.
            Title.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context);

            // AdapterPosition is read when the row is tapped, not when it is bound, so a recycled
            // holder reports the position it shows at that moment.
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
