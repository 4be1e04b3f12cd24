/*
 * Feeds a ListView BaseAdapter with agenda event summaries. Each row is an AgendaRow inflated
 * through the hosting fragment's activity and filled with title, image and formatted date text. A
 * convertView passed back by Android is reused, but every child view is found again with
 * FindViewById and typefaces are reapplied on each call. The row position is also written as text
 * into the image's ContentDescription.
 */
using Android.App;
using Android.Widget;
using Descubra.Core;
using Descubra.Core.Helpers;
using Descubra.Core.Managers;
using Descubra.Droid.Utils;
using Java.Lang;
using Square.Picasso;
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Content.Res;
using Descubra.Data.Domain;

namespace Descubra.Droid.Adapters
{
    class AgendaAdapter : BaseAdapter<AgendaEventSummary>
    {

        private List<AgendaEventSummary> items;
        private Fragment context;
        private Resources resources;

        public AgendaAdapter(Fragment context, List<AgendaEventSummary> items, Resources resources)
            : base()
        {

            this.context = context;
            this.items = items;
            this.resources = resources;

        }
        /// <summary>
        /// The id is just the position, so it changes whenever the list is reordered.
        /// </summary>
        public override long GetItemId(int position)
        {

            return position;

        }

        public override AgendaEventSummary this[int position]
        {
            get { return items[position]; }

        }

        public override int Count
        {
            get { return items.Count; }

        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
        {

            AgendaEventSummary item = items[position];

            View view = convertView;
            if (view == null)
            {

                // Inflating with a null parent means the root's layout attributes in AgendaRow are
                // not resolved against the list view.
                view = context.Activity.LayoutInflater.Inflate(Resource.Layout.AgendaRow, null);
            }

            view.FindViewById<TextView>(Resource.Id.agendaName).Text = item.Title;

            if (OfflineManager.Instance.OfflineMode)
            {
                // Offline, the image is a downloaded file: the Personal folder, '/', then the
                // relative path OfflineManager returns for item.Image.
                view.FindViewById<ImageView>(Resource.Id.agendaImage).SetImageURI(Android.Net.Uri.Parse(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded(item.Image)));
            }
            else
            {
                Picasso.With(Android.App.Application.Context).Load(ImageHelper.TryToThumbUrl(item.Image)).Into(view.FindViewById<ImageView>(Resource.Id.agendaImage));
            }


            // DateHelper builds the single date line from the summary, covering whatever dates it
            // holds.
            string eventDate = DateHelper.EventDatesToString(item);

            view.FindViewById<TextView>(Resource.Id.agendaDate).Text = eventDate;

            // The title gets the GetHelvetica variant selected by passing true, and the date gets
            // the default variant.
            view.FindViewById<TextView>(Resource.Id.agendaName).Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, true);
            view.FindViewById<TextView>(Resource.Id.agendaDate).Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context);
            // The position is kept as text, for example "4", so a handler can parse it back to an
            // index.
            view.FindViewById<ImageView>(Resource.Id.agendaImage).ContentDescription = position.ToString();

            return view;

        }
    }
}
