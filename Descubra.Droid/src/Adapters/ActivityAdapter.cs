/*
 * Binds a list of Activity items to a RecyclerView, one row per item with an image, a name and an
 * address. OnCreateViewHolder inflates the shared ActivityAndEateryRow layout and hands the
 * adapter's OnClick to each ActivityViewHolder. The holder reports taps as its adapter position,
 * and OnClick turns them into ItemClick events. OnBindViewHolder reads OfflineManager's
 * OfflineMode flag at bind time to pick the image source, so a mode switch only affects rows as
 * they are rebound.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using Descubra.Core;
using Descubra.Core.Managers;
using Descubra.Droid.Utils;
using Java.Lang;
using Java.Util;
using Square.Picasso;
using System;
using System.Collections.Generic;
using Debug = System.Diagnostics.Debug;
using Exception = System.Exception;
using Descubra.Data.Domain;

namespace Descubra.Droid.Adapters
{
    class ActivityAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The caller's list object itself is stored. ItemCount and binding read it directly, so
        /// its size and order define the row positions.
        /// </summary>
        List<Activity> Items;

        public ActivityAdapter(List<Activity> items)
        {
            Items = items;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ActivityViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ActivityAndEateryRow, parent, false), OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as ActivityViewHolder;

            if (OfflineManager.Instance.OfflineMode)
            {
                // In offline mode the image comes from a local file. OfflineManager maps the
                // item's image value to a relative path, which is joined to the Personal folder
                // with '/' and parsed as a URI.
                vh.Image.SetImageURI(Android.Net.Uri.Parse(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded(Items[position].Image)));
            }
            else
            {
                // Online, Picasso loads the URL from ImageHelper.TryToThumbUrl asynchronously into
                // the recycled ImageView.
                Picasso.With(vh.Image.Context).Load(ImageHelper.TryToThumbUrl(Items[position].Image)).Into(vh.Image);
            }


            vh.Name.Text = Items[position].Name;
            vh.Address.Text = Items[position].Address;

        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        void OnClick(int position)
        {
            // When nobody has subscribed, the tap is dropped.
            if (ItemClick != null)

                ItemClick(this, position);

        }

        public event EventHandler<int> ItemClick;

    }

    public class ActivityViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Image { get; private set; }

        public TextView Name { get; private set; }

        public TextView Address { get; private set; }

        public ActivityViewHolder(View itemView, Action<int> listener)

            : base(itemView)
        {
            // Locate and cache view references:
            Image = itemView.FindViewById<ImageView>(Resource.Id.imgIcone);
            Name = itemView.FindViewById<TextView>(Resource.Id.txtTitulo);
            Address = itemView.FindViewById<TextView>(Resource.Id.txtSubTitulo);

            // One typeface object is fetched per holder and shared by both text views, so binding
            // never has to set it again.
            var fontFace = AndroidUtils.GetHelvetica(Android.App.Application.Context);
            Name.Typeface = fontFace;
            Address.Typeface = fontFace;

            // Detect user clicks on the item view and report which item
            // was clicked (by adapter position) to the listener:
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
