/*
 * Shows one point of interest whose id comes from the "InterestPointId" argument. OnCreateView
 * only reads that id and inflates the layout. OnViewCreated awaits the load, then fills the title,
 * rich-text description, image slider and icon bar, in that order. Icon-bar handlers read the
 * loaded InterestPoint when pressed; they are attached only after a successful load, so the field
 * is set by then. The share URL and action-bar icons are set once after loading and again on back
 * navigation, because other screens overwrite them.
 */
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Android.Content;
using Descubra.Core.Data;
using Descubra.Core.Managers;
using Descubra.Data.Domain;
using Descubra.Droid.Managers;
using Descubra.Droid.UserControls;
using Descubra.Droid.Utils;
using System.Linq;
using Descubra.Core;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Locations;
using Square.Picasso;
using Descubra.Droid;
using Java.Lang;
using System;
using Descubra.Droid.Adapters;
using Android.Media;
using System.IO;
using Android;
using Android.Content.PM;
using Android.Webkit;
using Android.Net;
using Descubra.Droid.Model;

namespace Descubra.Droid.Fragments
{
    /// <summary>
    /// Detail screen for one point of interest, read from the "InterestPointId" argument, with rich
    /// text, an image slider and buttons for its contact and location actions.
    /// </summary>
    public class InterestPointFragment : ExtFragment
    {
        /// <summary>
        /// Bundle.GetInt returns 0 when "InterestPointId" is missing, so 0 is then requested as an
        /// id.
        /// </summary>
        private int _interestPointId;
        /// <summary>
        /// Stays null until the load finishes, and stays null if it fails.
        /// </summary>
        private InterestPoint InterestPoint;

        /// <summary>
        /// These fields are filled on first use by the matching view properties below and are not
        /// cleared afterwards.
        /// </summary>
        private TextView _titleTextView;
        private LinearLayout _detailLinearLayout;
        private IconsBarView _iconsBarView;
        private ImageSliderControl _imageSliderControl;
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);

            Title = Resources.GetString(Resource.String.TitleInterestPoint);
            ActionBarManager.Instance.SetActionBarText(Title);
            _interestPointId = Arguments.GetInt("InterestPointId");

            return inflater.Inflate(Resource.Layout.InterestPointDetails, container, false);
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // SetupToolbar must run after this await because it reads InterestPoint.ShareUrl.
            InterestPoint = await LoadAsync(DataManagerFactory.Create<ContentDataManager>().GetInterestPointAsync(_interestPointId, SettingsManager.Language, DataSourcePolicy.Auto));
            // Nothing is shown when the screen was left or the point was not loaded (with nothing
            // stored and no connection, it comes back empty, without images).
            if (View == null || InterestPoint == null || InterestPoint.Images == null)
            {
                // The loading indicator is hidden on this early exit too, so it is not left on
                // screen.
                AndroidUtils.ShowLoading(false);
                return;
            }
            SetupToolbar();

            TitleTextView.Text = InterestPoint.Title;

            TitleTextView.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, true);

            // No video layouts are passed, unlike the highlight screen.
            UserControls.RichTextUserControl.Init(InterestPoint.Description, 
                View.Context, 
                DetailLinearLayout, 
                Android.Graphics.Color.Black, SettingsManager.Fontsize, null, null);

            // Slider
            var sliderImages = InterestPoint.Images.ToList();
            // Slider height is 200 dp turned into pixels, for example 200 × 2.0 density = 400
            // pixels.
            var height = 200;
            var dens = View.Context.Resources.DisplayMetrics.Density;
            // The cast truncates toward zero, so a density of 1.3312 gives 266.24, which becomes
            // 266 pixels.
            var sliderHeight = (int)(height * dens);

            Point size = new Point();
            // The slider is as wide as the display in pixels.
            Activity.WindowManager.DefaultDisplay.GetSize(size);
            int width = size.X;

            // Arguments go in the order width, images, height, all in pixels.
            ImageSliderControl.Init(width, sliderImages, sliderHeight);

            // ICons
            IconsBarView.Init();
            // Call, mail and route buttons are added only for non-blank values, so their handlers
            // never get an empty phone, email or file URL.
            if (!string.IsNullOrWhiteSpace(InterestPoint.Phone)) { IconsBarView.AddButton(IconsBarView.CreateCallButton(CallButtonClicked, Android.Graphics.Color.Black)); }
            if (!string.IsNullOrWhiteSpace(InterestPoint.Email)) { IconsBarView.AddButton(IconsBarView.CreateMailButton(MailButtonClicked, Android.Graphics.Color.Black)); }
            if (!string.IsNullOrWhiteSpace(InterestPoint.RouteFileUrl)) { IconsBarView.AddButton(IconsBarView.CreateRouteButton(RouteButtonClicked, Android.Graphics.Color.Black)); }
            // The map and directions buttons are always added, whatever the point's data.
            IconsBarView.AddButton(IconsBarView.CreateMapButton(MapButtonClicked, Android.Graphics.Color.Black));
            IconsBarView.AddButton(IconsBarView.CreateGotoButton(GotoButtonClicked, Android.Graphics.Color.Black));
            
            // The indicator is hidden only after every view is filled, so the screen never shows
            // half-built content.
            AndroidUtils.ShowLoading(false);
        }

        private void CallButtonClicked(object sender, EventArgs e)
        {
            IntentManager.Call(View.Context, InterestPoint.Phone);
        }

        private void MailButtonClicked(object sender, EventArgs e)
        {
            IntentManager.SendMail(View.Context, InterestPoint.Email);
        }

        private void RouteButtonClicked(object sender, EventArgs e)
        {
            // The point's Id is passed along with the PDF URL.
            IntentManager.OpenPdf(View.Context, InterestPoint.RouteFileUrl, InterestPoint.Id);
        }

        private void MapButtonClicked(object sender, EventArgs e)
        {
            // The target screen is chosen by this name string, so it must match what ScreenManager
            // expects.
            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs()
            {
                Screen = "SCREEN_INTERESTPOINT_MAP",
                Coordinates = InterestPoint.Coordinates
            });
        }

        private void GotoButtonClicked(object sender, EventArgs e)
        {
            IntentManager.GotoGoogleMaps(View.Context, InterestPoint.Coordinates);
        }

        private void SetupToolbar()
        {
            // Home
            ActionBarManager.Instance.SetVisible(Resource.Id.graphic_action_home, true);

            // Menu
            ActionBarManager.Instance.SetVisible(Resource.Id.graphic_action_menu, false);

            // Map
            ActionBarManager.Instance.SetVisible(Resource.Id.graphic_action_map, false);

            // SHARE_URL is static and shared by every screen, so each detail screen overwrites it
            // with its own link.
            ActionBarManager.SHARE_URL = InterestPoint.ShareUrl;
        }

        public override void OnBackNavigation()
        {
            base.OnBackNavigation();

            // Restores this screen's icons and share URL after a later screen changed them.
            SetupToolbar();
        }

        public TextView TitleTextView
        {
            // Each property looks its view up once and caches it; View must not be null, so the
            // properties work only after OnCreateView has returned.
            get { return _titleTextView ?? (_titleTextView = View.FindViewById<TextView>(Resource.Id.tituloLabel)); }
        }

        public LinearLayout DetailLinearLayout
        {
            get { return _detailLinearLayout ?? (_detailLinearLayout = View.FindViewById<LinearLayout>(Resource.Id.descricaoLinearLayout)); }
        }

        public IconsBarView IconsBarView
        {
            get { return _iconsBarView ?? (_iconsBarView = View.FindViewById<IconsBarView>(Resource.Id.iconsBarView)); }
        }

        public ImageSliderControl ImageSliderControl
        {
            get { return _imageSliderControl ?? (_imageSliderControl = View.FindViewById<ImageSliderControl>(Resource.Id.imageSliderControl)); }
        }
    }
}
