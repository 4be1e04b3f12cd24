/*
 * Binds Shop items to a RecyclerView showing an image, a name and an address. It uses the same
 * ActivityAndEateryRow layout and view ids as the activity list. ShopViewHolder caches the three
 * views, applies the Helvetica typeface and reports taps by adapter position. The adapter's
 * OnClick then raises ItemClick for subscribers. The image is a downloaded local file when
 * OfflineManager is in offline mode and a Picasso-loaded thumbnail URL otherwise.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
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
    class ShopAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The list passed in is kept by reference. Positions index straight into it.
        /// </summary>
        List<Shop> Items;

        public ShopAdapter(List<Shop> items)
        {
            Items = items;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ShopViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ActivityAndEateryRow, parent, false), OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as ShopViewHolder;

            if (OfflineManager.Instance.OfflineMode)
            {
                // Offline, the file path is the Personal folder joined with '/' to the path
                // OfflineManager maps from the shop's image value.
                vh.Image.SetImageURI(Android.Net.Uri.Parse(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded(Items[position].Image)));
            }
            else
            {
                // Online, Picasso loads the thumbnail URL from ImageHelper.TryToThumbUrl into the
                // recycled view.
                Picasso.With(vh.Image.Context).Load(ImageHelper.TryToThumbUrl(Items[position].Image)).Into(vh.Image);
            }

            // The texts are overwritten on every bind, so a recycled holder never keeps another
            // shop's name or address.
            vh.Name.Text = Items[position].Name;
            vh.Address.Text = Items[position].Address;

        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        void OnClick(int position)
        {
            // With no subscriber, the tap is dropped.
            if (ItemClick != null)

                ItemClick(this, position);

        }

        public event EventHandler<int> ItemClick;

    }

    public class ShopViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Image { get; private set; }

        public TextView Name { get; private set; }

        public TextView Address { get; private set; }

        public ShopViewHolder(View itemView, Action<int> listener)

            : base(itemView)
        {
            // Locate and cache view references:
            Image = itemView.FindViewById<ImageView>(Resource.Id.imgIcone);
            Name = itemView.FindViewById<TextView>(Resource.Id.txtTitulo);
            Address = itemView.FindViewById<TextView>(Resource.Id.txtSubTitulo);

            // The typeface is fetched once per holder and shared by both text views.
            var fontFace = AndroidUtils.GetHelvetica(Android.App.Application.Context);
            Name.Typeface = fontFace;
            Address.Typeface = fontFace;

            // Detect user clicks on the item view and report which item
            // was clicked (by adapter position) to the listener:
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
