/*
 * Shows one gallery image. The image id comes from the arguments, and its details are loaded in
 * OnViewCreated. The loaded details fill a slider sized to the display, the name and place texts,
 * a rich-text description and an icon bar. The audio button toggles a MediaPlayer kept in a field,
 * and Dispose releases it. The route, map and go-to buttons use the loaded detail to open a PDF,
 * the gallery map screen or an external maps app. Child views are looked up lazily through caching
 * properties, and a one-shot layout listener builds a slide-up control once the grid has been laid
 * out.
 */
using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

using Descubra.Data.Domain;
using GoogleMaps = Android.Gms.Maps;

using Lorvolia.SD.PCL.Core.Management;

using Descubra.Droid.Utils;
using Descubra.Droid.Managers;
using Descubra.Core.Data;
using Descubra.Droid.UserControls;
using Android.Media;
using Android.Graphics;
using Descubra.Core.Managers;
using Lorvolia.SD.Win8.Data.Enums;
using Android.Net;
using Descubra.Droid.Model;
using System.IO;
using Android.Graphics.Drawables;

namespace Descubra.Droid.Fragments
{
	public class GalleryDetailsFragment : ExtFragment
	{
		/// <summary>
		/// Read from the ImageId argument in OnCreateView, so Arguments must be set. A missing key
		/// reads as 0.
		/// </summary>
		private int _imageId;
		/// <summary>
		/// Null until the load in OnViewCreated completes. SetupToolbar and every button handler
		/// read it.
		/// </summary>
		private GalleryImageDetail _galleryImageDetail;
		/// <summary>
		/// Replaced on each new playback. Only one player is kept, and the previous one is released
		/// before a new one is created.
		/// </summary>
		private MediaPlayer _mediaPlayer;
		private ImageSliderControl _imageSliderControl;
		private TextView _nameTextView;
		private TextView _localTextView;
		private LinearLayout _detailLinearLayout;
		private LinearLayout _gridLinearLayout;
		private IconsBarView _iconsBarView;
		public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			// The loading indicator is cleared at the end of OnViewCreated, or when the screen is
			// left while loading or a failure there is caught.
			AndroidUtils.ShowLoading (true);

			this.Title = this.Resources.GetString (Resource.String.gallery);
			ActionBarManager.Instance.SetActionBarText (this.Title);

			this._imageId = this.Arguments.GetInt ("ImageId");

			return inflater.Inflate (Resource.Layout.fragment_gallerydetails, container, false);
		}

		/// <summary>
		/// Stops playback that is running, then releases the player.
		/// </summary>
		public override void Dispose ()
		{
			if (this._mediaPlayer != null && this._mediaPlayer.IsPlaying) {
				this._mediaPlayer.Stop ();
			}
			if (this._mediaPlayer != null) {
				this._mediaPlayer.Release ();
			}
		}

		/// <summary>
		/// Each view property looks its view up on first read and then returns the cached
		/// reference, so it needs this.View to exist on that first read.
		/// </summary>
		public ImageSliderControl ImageSliderControl {
			get { return this._imageSliderControl ?? (this._imageSliderControl = this.View.FindViewById<ImageSliderControl>(Resource.Id.imageControl)); }
		}

		public TextView NameTextView {
			get { return this._nameTextView ?? (this._nameTextView = this.View.FindViewById<TextView>(Resource.Id.name)); }
		}

		public TextView LocalTextView {
			get { return this._localTextView ?? (this._localTextView = this.View.FindViewById<TextView>(Resource.Id.local)); }
		}

		public LinearLayout DetailLinearLayout {
			get { return this._detailLinearLayout ?? (this._detailLinearLayout = this.View.FindViewById<LinearLayout>(Resource.Id.detailLinearLayout)); }
		}

		public LinearLayout GridLinearLayout {
			get { return this._gridLinearLayout ?? (this._gridLinearLayout = this.View.FindViewById<LinearLayout>(Resource.Id.gridLinearLayout)); }
		}

		public IconsBarView IconsBarView {
			get { return this._iconsBarView ?? (this._iconsBarView = this.View.FindViewById<IconsBarView>(Resource.Id.iconsBar)); }
		}

		public override async void OnViewCreated (View view, Bundle savedInstanceState) {
			base.OnViewCreated (view, savedInstanceState);

			try {
				this._galleryImageDetail = await DataManagerFactory.Create<ContentDataManager>().GetImageAsync (this._imageId, SettingsManager.Language, DataSourcePolicy.CacheOrLive);
				if (this.View == null) {
					AndroidUtils.ShowLoading (false);
					return;
				}
								
				this.SetupToolbar ();
				
				// The image list is copied out of the detail and passed to the slider.
				var images = this._galleryImageDetail.Images.ToList ();
				
				// The slider is given the full display size in pixels, width and height, from the
				// activity's default display.
				var size = new Android.Graphics.Point();
				this.Activity.WindowManager.DefaultDisplay.GetSize(size);
				
				var width = size.X;
				var height = size.Y;
				
				this.ImageSliderControl.Init (width, images, height);
				
				this.NameTextView.Text = this._galleryImageDetail.Name;
				this.LocalTextView.Text = this._galleryImageDetail.Local;
				
				RichTextUserControl.Init(this._galleryImageDetail.Description, this.View.Context, this.DetailLinearLayout, Android.Graphics.Color.White, SettingsManager.Fontsize, null, null);
				
				this.NameTextView.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, true);
				this.LocalTextView.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, false);
				
				// The slide-up panel needs the grid's measured layout, so building it waits for
				// the next global layout pass.
				var vto = this.GridLinearLayout.ViewTreeObserver;
				var ll = new LinearLayoutClass(this.View, this.GridLinearLayout, this);
				vto.AddOnGlobalLayoutListener(ll);
				
				// The audio and route buttons are added only when their values are not blank. The
				// map and go-to buttons are always added after them, in that order.
				this.IconsBarView.Init(new Color (255, 255, 255));
				if (!String.IsNullOrWhiteSpace(this._galleryImageDetail.AudioFile)) {
					this.IconsBarView.AddButton(this.IconsBarView.CreateAudioButton(this.AudioButtonClicked, Color.White));
				}
				if (!String.IsNullOrWhiteSpace(this._galleryImageDetail.RouteFileUrl)) {
					this.IconsBarView.AddButton(this.IconsBarView.CreateRouteButton(this.RouteButtonClicked, Color.White));
				}
				this.IconsBarView.AddButton(this.IconsBarView.CreateMapButton(this.MapButtonClicked, Color.White));
				this.IconsBarView.AddButton(this.IconsBarView.CreateGotoButton(this.GotoButtonClicked, Color.White));
			
				AndroidUtils.ShowLoading (false);

			} catch (Exception ex) {
				Console.WriteLine (ex.Message);
				AndroidUtils.ShowLoading (false);
				AndroidUtils.ShowTurnOnInternetDialog ();
			}
		}

		private void AudioButtonClicked(object sender, System.EventArgs e) {
			
			try {
				// One button toggles playback. If nothing is playing, the previous player is
				// released and a new one is created and started. Otherwise the current one is
				// stopped.
				if (this._mediaPlayer == null || !this._mediaPlayer.IsPlaying) {
					Android.Net.Uri uri;
					if (OfflineManager.Instance.OfflineMode) {
						// In offline mode the audio is read from the downloaded copy under the
						// Personal folder. Otherwise the stored value is parsed as a remote
						// URI.
						uri = Android.Net.Uri.Parse (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded (this._galleryImageDetail.AudioFile));
					}
					else {
						uri = Android.Net.Uri.Parse (this._galleryImageDetail.AudioFile);
					}

					// The old player is released before its reference is overwritten.
					if (this._mediaPlayer != null) {
						this._mediaPlayer.Release ();
					}
					this._mediaPlayer = MediaPlayer.Create (this.View.Context, uri);
					this._mediaPlayer.Start ();
				}
				else if (this._mediaPlayer != null && this._mediaPlayer.IsPlaying) {
					this._mediaPlayer.Stop ();
				}
			}
			catch (Exception ex) {
				System.Console.WriteLine(ex.Message);
			}
		}

		private void RouteButtonClicked(object sender, System.EventArgs e) {
			// Opens the route file through IntentManager, passing the image id along with the file
			// URL.
			IntentManager.OpenPdf(this.View.Context, this._galleryImageDetail.RouteFileUrl, this._galleryImageDetail.Id);
		}

		private void MapButtonClicked(object sender, System.EventArgs e) {
			// The map screen needs a connection, so in offline mode a dialog is shown and the user
			// stays on this screen.
			if (OfflineManager.Instance.OfflineMode) {
				AndroidUtils.ShowOnlineOnlyDialog ();
				return;
			}

			ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs {
				Screen = "SCREEN_GALLERY_MAP",
				Coordinates = this._galleryImageDetail.Coordinates
			});
		}

		private void GotoButtonClicked(object sender, System.EventArgs e) {
			// Has no offline check; the coordinates are handed to an external maps app through
			// IntentManager.
			IntentManager.GotoGoogleMaps (this.View.Context, this._galleryImageDetail.Coordinates);
		}

		private void SetupToolbar() {
			ActionBarManager.Instance.SetVisible (Resource.Id.menu_idea, true);
			ActionBarManager.Instance.SetVisible (Resource.Id.button_agenda, false);
			ActionBarManager.Instance.SetVisible (Resource.Id.menu_favorite, false);
			// The share link becomes this image's URL. SHARE_URL is a static field, so the value
			// stays until another screen sets it.
			ActionBarManager.SHARE_URL = this._galleryImageDetail.ShareUrl;
		}

		public override void OnBackNavigation ()
		{
			base.OnBackNavigation ();
			this.SetupToolbar ();
		}

		/// <summary>
		/// A layout listener that acts once: on its first callback it unregisters itself, then
		/// builds a SliderUpControl over the gridmain layout and the given grid.
		/// </summary>
		public class LinearLayoutClass : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
		{
			LinearLayout _linearLayout;
			View _view;
			Android.App.Fragment _fragment;
			
			public LinearLayoutClass(View view, LinearLayout linearLayout, Android.App.Fragment fragment) {
				_linearLayout = linearLayout;
				_view = view;
				_fragment = fragment;
			}

			public void OnGlobalLayout ()
			{
				// Removing itself first keeps later layout passes from building more controls.
				_linearLayout.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
				var sliderUpControl = new SliderUpControl(this._fragment, this._view.FindViewById<LinearLayout>(Resource.Id.gridmain), this._linearLayout);
			}
		}
	}
}
