/*
 * Shows GalleryImage items as a RecyclerView of images only, one ImageGalleryRow per holder. Each
 * ImageViewHolder forwards taps as its adapter position, and the adapter's OnClick raises
 * ItemClick with it. Binding sets only the image: a downloaded local file in offline mode,
 * otherwise a thumbnail URL loaded by Picasso. No text or typeface is involved.
 */
using Android.App;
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
    class ImageAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The caller's list is stored as is, and its count and order decide positions.
        /// </summary>
        List<GalleryImage> Items;

        public ImageAdapter(List<GalleryImage> items)
        {
            Items = items;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ImageViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ImageGalleryRow, parent, false), OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as ImageViewHolder;

            if (OfflineManager.Instance.OfflineMode)
            {
                // Offline, the path is the Personal folder, '/', and the relative path
                // OfflineManager returns for the image, parsed as a URI.
                vh.Image.SetImageURI(Android.Net.Uri.Parse(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded(Items[position].Image)));
            }
            else
            {
                // Picasso ties a request to its target ImageView, so when a holder is rebound, the
                // newer load replaces the older one.
                Picasso.With(vh.Image.Context).Load(ImageHelper.TryToThumbUrl(Items[position].Image)).Into(vh.Image);
            }



        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        void OnClick(int position)
        {
            // Taps are ignored while no handler is attached.
            if (ItemClick != null)

                ItemClick(this, position);

        }

        public event EventHandler<int> ItemClick;

    }

    public class ImageViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Image { get; private set; }

        public ImageViewHolder(View itemView, Action<int> listener)

            : base(itemView)
        {
            // Locate and cache view references:
            Image = itemView.FindViewById<ImageView>(Resource.Id.imageGallery);

            // Detect user clicks on the item view and report which item
            // was clicked (by adapter position) to the listener:
            itemView.Click += (sender, e) => listener(base.AdapterPosition);

        }
    }
}
