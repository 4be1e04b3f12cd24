/*
 * Binds Highlight items to a RecyclerView, each HighlightRow showing an image, a title and a
 * subtitle. HighlightViewHolder finds its views once, sets their typeface, and forwards taps as
 * adapter positions to the adapter's OnClick, which raises ItemClick. Items has a public setter,
 * so the list can be replaced; binding and ItemCount always read the current list.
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

	class HighlightsAdapter : RecyclerView.Adapter
	{

		public List<Highlight> Items { get; set; }

		public HighlightsAdapter(List<Highlight> items)
		{
			Items = items;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{

			return new HighlightViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.HighlightRow, parent, false), OnClick);

		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{

			var vh = holder as HighlightViewHolder;

			if (OfflineManager.Instance.OfflineMode)
			{
				// Offline, the image is loaded from the Personal folder plus the relative path
				// OfflineManager gives for the item's image.
				vh.Image.SetImageURI(Android.Net.Uri.Parse(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded(Items[position].Image)));
			}
			else
			{
				// Online, Picasso fetches the thumbnail URL asynchronously into the holder's
				// ImageView.
				Picasso.With(vh.Image.Context).Load(ImageHelper.TryToThumbUrl(Items[position].Image)).Into(vh.Image);
			}

			vh.Title.Text = Items[position].Title;
			vh.Subtitle.Text = Items[position].Subtitle;

		}

		public override int ItemCount
		{

			get { return Items.Count; }

		}

		void OnClick(int position)
		{

			// A tap during a layout change can report RecyclerView.NoPosition (-1). It is
			// forwarded unchanged.
			if (ItemClick != null)
				ItemClick(this, position);

		}

		public event EventHandler<int> ItemClick;

	}

	public class HighlightViewHolder : RecyclerView.ViewHolder
	{

		public ImageView Image { get; private set; }

		public TextView Title { get; private set; }

		public TextView Subtitle { get; private set; }

		public HighlightViewHolder(View itemView, Action<int> listener)

			: base(itemView)
		{
			// Locate and cache view references:
			Image = itemView.FindViewById<ImageView>(Resource.Id.image);
			Title = itemView.FindViewById<TextView>(Resource.Id.title);
			// In HighlightRow the subtitle is the view with id txtSchedule. If that id is missing,
			// FindViewById returns null and the Typeface assignment below throws.
			Subtitle = itemView.FindViewById<TextView>(Resource.Id.txtSchedule);

			var fontFace = AndroidUtils.GetHelvetica(Android.App.Application.Context);
			Title.Typeface = fontFace;
			Subtitle.Typeface = fontFace;

			// Detect user clicks on the item view and report which item
			// was clicked (by adapter position) to the listener:
			itemView.Click += (sender, e) => listener(base.AdapterPosition);
		}
	}
}
