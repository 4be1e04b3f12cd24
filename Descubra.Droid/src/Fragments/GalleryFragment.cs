/*
 * Shows the gallery as a three-column grid that loads further pages of images as the user scrolls.
 * The scroll listener raises LoadMoreEvent whenever the last item is in view. The fragment then
 * fetches the next page into its item list and refreshes the adapter. The item list, page number
 * and end flag live on the fragment, so they survive a recreated view. The grid reference, layout
 * manager and adapter are rebuilt each time the view is created. Tapping an image opens its
 * details screen by id.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Lorvolia.SD.PCL.Core.Management;
using Descubra.Core.Data;
using Descubra.Data.Domain;
using System.Collections.Generic;
using Descubra.Droid.Adapters;
using Descubra.Droid.Managers;
using System.Threading.Tasks;
using Descubra.Core.Managers;
using Lorvolia.SD.Win8.Data.Enums;
using Descubra.Droid.Utils;
using Descubra.Droid.Model;

namespace Descubra.Droid.Fragments
{
	/// <summary>
	/// Reports that a grid's last item has come into view; the owner decides whether to load more.
	/// </summary>
	public class XamarinRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
	{
		public delegate void LoadMoreEventHandler(object sender, EventArgs e);
		public event LoadMoreEventHandler LoadMoreEvent;

		private GridLayoutManager LayoutManager;

		public XamarinRecyclerViewOnScrollListener(GridLayoutManager layoutManager){
			LayoutManager = layoutManager;
		}

		public override void OnScrolled (RecyclerView recyclerView, int dx, int dy) {
			base.OnScrolled (recyclerView, dx, dy);

			// ChildCount counts the item views currently attached. For example, with 30 items, the
			// first visible at 21 and 9 children, 21 + 9 = 30 reaches the total and the event
			// fires. It fires again on every scroll while that still holds.
			var visibleItemCount = recyclerView.ChildCount;
			var totalItemCount = recyclerView.GetAdapter().ItemCount;
			var pastVisiblesItems = LayoutManager.FindFirstVisibleItemPosition();

			if ((visibleItemCount + pastVisiblesItems) >= totalItemCount) {
				// End has been reached
				LoadMoreEvent(this, null);
			}
		}
	}

	public class GalleryFragment : ExtFragment {
		/// <summary>
		/// The adapter is built over this same list, so appending to it and then calling
		/// NotifyDataSetChanged shows the new images.
		/// </summary>
		private List<GalleryImage> _imageItems;
		private ImageAdapter imageAdapter;
		private GridLayoutManager imageLayoutManager;
		private RecyclerView _galleryGridView;

		/// <summary>
		/// True while a page fetch is awaiting.
		/// </summary>
		private bool _loadingMore;

		public int PageNumber { get; set; }
		public bool NoMoreItems { get; set; }

		public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			AndroidUtils.ShowLoading (true);

			this.Title = this.Resources.GetString (Resource.String.gallery);
			ActionBarManager.Instance.SetActionBarText (this.Title);

			return inflater.Inflate (Resource.Layout.fragment_gallery, container, false);
		}

		public override async void OnViewCreated (View view, Bundle savedInstanceState) {
			base.OnViewCreated (view, savedInstanceState);
			
			this.SetupToolbar ();

			// Only the first view creation starts at page 1. A recreated view keeps the loaded
			// items and continues from the current page.
			if (this._imageItems == null) {
				this._imageItems = new List<GalleryImage>();
				this.PageNumber = 1;
				this.NoMoreItems = false;
			}
			
			// The grid belongs to the view, so a recreated view looks it up again.
			this._galleryGridView = null;
			// Three columns, matching the count given to SpacesItemDecoration below.
			this.imageLayoutManager = new GridLayoutManager (this.Activity, 3);
			var scrollListener = new XamarinRecyclerViewOnScrollListener(this.imageLayoutManager);
			// The scroll listener can fire while an earlier load is still awaiting; LoadMoreGallery
			// then starts no other.
			scrollListener.LoadMoreEvent += async (object sender, EventArgs e) => { 	
				await this.LoadMoreGallery();
				this.imageAdapter.NotifyDataSetChanged();
			};
			this.GalleryGridView.AddOnScrollListener (scrollListener);
			this.GalleryGridView.SetLayoutManager (this.imageLayoutManager);
			this.GalleryGridView.AddItemDecoration (new SpacesItemDecoration (3, 10, true));

			this.imageAdapter = new ImageAdapter (this._imageItems);
			this.imageAdapter.ItemClick += ItemClick;
			this.GalleryGridView.SetAdapter (this.imageAdapter);

			// The first page loads after the adapter is attached, and the grid is then refreshed
			// to show it.
			await LoadMoreGallery ();
			this.imageAdapter.NotifyDataSetChanged ();

			AndroidUtils.ShowLoading (false);
		}

		public RecyclerView GalleryGridView {
			get { return this._galleryGridView ?? (this._galleryGridView = View.FindViewById<RecyclerView>(Resource.Id.galleryGridView)); }
		}

		private async void galleryGridView_Scroll(object sender, AbsListView.ScrollEventArgs e)
		{
			GridView gridView = sender as GridView;
			var gridViewAdapter = gridView.Adapter as ImageAdapter;

			if (e.FirstVisibleItem + e.VisibleItemCount < (e.TotalItemCount - 6) || this.NoMoreItems) return;

			await LoadMoreGallery ();
			gridViewAdapter.NotifyDataSetChanged ();
			gridView.InvalidateViews ();
		}

		/// <summary>
		/// Pages start at 1, and the number is incremented even when the fetch returns nothing. A
		/// null or empty page, or a failed fetch, stops all further loading. A call while a page
		/// loads does nothing.
		/// </summary>
		public async Task LoadMoreGallery() {
			if (!this.NoMoreItems && !this._loadingMore) {
				this._loadingMore = true;
				// The post-increment passes the old value, so with PageNumber at 1 this requests
				// page 1 and leaves PageNumber at 2.
				var newGallery = await LoadAsync (DataManagerFactory.Create<ContentDataManager>().GetGalleryAsync (SettingsManager.Language, this.PageNumber++, DataSourcePolicy.CacheOrLive));
				this._loadingMore = false;

				if (newGallery == null || newGallery.Images == null || newGallery.Images.Count == 0) {
					this.NoMoreItems = true;
				} else {
					// New images are appended, so earlier pages keep their positions in the grid.
					this._imageItems.AddRange(newGallery.Images);
				}
			}
		}

		/// <summary>
		/// The int argument is the tapped position, used directly as the index into _imageItems.
		/// </summary>
		private void ItemClick (object sender, int e)
        {
            var selectedGallery = this._imageItems [e];

            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
            {
                Screen = "SCREEN_GALLERY_DETAILS",
                ImageId = selectedGallery.Id
            });
        }

		/// <summary>
		/// All three toolbar entries are hidden on the grid screen.
		/// </summary>
		private void SetupToolbar() {
			ActionBarManager.Instance.SetVisible (Resource.Id.menu_idea, false);
			ActionBarManager.Instance.SetVisible (Resource.Id.button_agenda, false);
			ActionBarManager.Instance.SetVisible (Resource.Id.menu_favorite, false);
		}

		/// <summary>
		/// Returning here reapplies this toolbar, which the detail screen changes.
		/// </summary>
		public override void OnBackNavigation ()
		{
			base.OnBackNavigation ();
			this.SetupToolbar ();
		}
	}
}
