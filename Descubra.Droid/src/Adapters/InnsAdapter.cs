/*
 * Binds a list of inns to Android list rows for a fragment, showing each inn's name, address and
 * image. GetView reuses a recycled row when it gets one and otherwise inflates a new one through
 * the fragment's activity. The image source depends on OfflineManager's mode: a downloaded local
 * file when offline, or a remote URL when online.
 */
using System;
using System.Collections.Generic;

using Android.Content.Res;
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Provider;
using Android.Database;

using Lorvolia.SD.PCL.Core.Data;
using Lorvolia.SD.PCL.Core.Logic.Managers;
using Lorvolia.SD.PCL.Core.Localization;
using Descubra.Core.Intefaces.Managers;
using Descubra.Core.Managers;
using Descubra.Core.Localization;
using Descubra.Data.Data;
using Descubra.Data.Domain;
using Descubra.Core.Intefaces.Data;
using Descubra.Droid.Fragments;
using Descubra.Droid.Utils;
using UrlImageViewHelper;

namespace Descubra.Droid.Adapters
{
    class InnsAdapter : BaseAdapter<Inn>
    {
        List<Inn> items;
        /// <summary>
        /// Only its Activity is used, to get the LayoutInflater; the resources field is stored but
        /// never read here.
        /// </summary>
        Fragment context;
        Android.Content.Res.Resources resources;

        public InnsAdapter(Fragment context, List<Inn> items, Android.Content.Res.Resources resources)
            : base()
        {
            this.context = context;
            this.items = items;
            this.resources = resources;
        }

        /// <summary>
        /// The row index serves as the id, so an inn's id shifts if the list is reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override Inn this[int position]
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
            View view = convertView;

            // A recycled row still holds the previous inn's text, image and tag, so every field
            // below is set again on each call.
            if (view == null) // no view to re-use, create new
                view = context.Activity.LayoutInflater.Inflate(Resource.Layout.InnsListItem, null);

            view.FindViewById<TextView>(Resource.Id.inns_list_item_title).Text = item.Name;
            view.FindViewById<TextView>(Resource.Id.inns_list_item_direccio).Text = item.Address;

            if (OfflineManager.Instance.OfflineMode)
            {
                // The downloaded file's relative path is joined to the personal folder path with a
                // "/" separator.
                string pathToImage = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded(item.Image);
                view.FindViewById<ImageView>(Resource.Id.inns_list_item_image).SetImageURI(Android.Net.Uri.Parse(pathToImage));
            }
            else
            {
                string urlImage = item.Image;
                // The width parameter is added only for these lower-case endings. For example,
                // "a.png" becomes "a.png?width=600", while "a.PNG" is left unchanged.
                if (urlImage.EndsWith(".jpg") || urlImage.EndsWith(".jpeg") || urlImage.EndsWith(".png"))
                {
                    urlImage += "?width=" + 600;
                }

                view.FindViewById<ImageView>(Resource.Id.inns_list_item_image).SetUrlDrawable(urlImage);
            }

            view.FindViewById<TextView>(Resource.Id.inns_list_item_title).Typeface = AndroidUtils.GetHelvetica(Application.Context, true);
            view.FindViewById<TextView>(Resource.Id.inns_list_item_direccio).Typeface = AndroidUtils.GetHelvetica(Application.Context, false);

            // The row position is stored as text on the favourite button, so the button carries
            // its row index.
            view.FindViewById<ImageView>(Resource.Id.list_item_button_favourite).ContentDescription = position.ToString();
            return view;
        }

    }
}
