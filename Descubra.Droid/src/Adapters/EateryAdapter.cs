using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Descubra.Core;
using Descubra.Core.Managers;
using Descubra.Data.Domain;
using Square.Picasso;

namespace Descubra.Droid.Adapters
{
    /// <summary>
    /// Lists eateries by image, name and address in the shops' row, and reports taps by adapter
    /// position through ItemClick.
    /// </summary>
    class EateryAdapter : RecyclerView.Adapter
    {
        List<Eatery> Items;

        public EateryAdapter(List<Eatery> items)
        {
            Items = items;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ShopViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ActivityAndEateryRow, parent, false), OnClick);
        }

        /// <summary>
        /// Offline, the image is the downloaded file under the personal folder; online, Picasso
        /// loads a thumbnail URL.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as ShopViewHolder;

            if (OfflineManager.Instance.OfflineMode)
            {
                vh.Image.SetImageURI(Android.Net.Uri.Parse(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded(Items[position].Image)));
            }
            else
            {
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
            if (ItemClick != null)
                ItemClick(this, position);
        }

        public event EventHandler<int> ItemClick;
    }
}
