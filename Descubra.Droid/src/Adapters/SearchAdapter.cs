/*
 * Shows search results as a RecyclerView list of titles. OnCreateViewHolder inflates a SearchRow
 * layout and hands the new holder OnClick as its tap listener. When a holder is reused,
 * OnBindViewHolder only replaces the title text, and the typeface set at creation stays. A tapped
 * position goes through OnClick to ItemClick.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Descubra.Data.Domain;
using Descubra.Droid.Utils;

namespace Descubra.Droid.Adapters
{
    /// <summary>
    /// Lists search results by title, and reports taps by adapter position through ItemClick.
    /// </summary>
    class SearchAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// This is the list given to the constructor, not a copy, and it has no setter. To change
        /// the results shown, the caller edits that same list and then notifies the adapter.
        /// </summary>
        List<SearchResultItem> Items;

        public SearchAdapter(List<SearchResultItem> items)
        {
            Items = items;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new SearchViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SearchRow, parent, false), OnClick);
        }

        /// <summary>
        /// The cast always succeeds, because every holder is made by OnCreateViewHolder as a
        /// SearchViewHolder.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as SearchViewHolder).Title.Text = Items[position].Title;
        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        void OnClick(int position)
        {
            // Taps are ignored while nothing is subscribed to ItemClick.
            if (ItemClick != null)
                ItemClick(this, position);
        }

        public event EventHandler<int> ItemClick;
    }

    public class SearchViewHolder : RecyclerView.ViewHolder
    {
        public TextView Title { get; private set; }

        public SearchViewHolder(View itemView, Action<int> listener)
            : base(itemView)
        {
            Title = itemView.FindViewById<TextView>(Resource.Id.txtTitulo);
            Title.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context);

            // The position is read at tap time, so a recycled row reports the item it shows now.
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
