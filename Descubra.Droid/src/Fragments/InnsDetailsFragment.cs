/*
 * Shows the detail screen for one inn. OnCreateView reads the inn and parish ids from the fragment
 * arguments and inflates the layout. OnViewCreated then loads the inn asynchronously and fills the
 * address, name, rich-text description, image slider and a bar of action buttons. The loaded
 * InnDetail stays in a field that the button handlers and SetupToolbar read. SetupToolbar runs
 * again on back navigation to restore the action bar and share URL.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Core.Managers;
using Descubra.Data.Domain;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.UserControls;
using Descubra.Droid.Utils;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;

namespace Descubra.Droid.Fragments
{
    public class InnsDetailsFragment : ExtFragment
    {
        /// <summary>
        /// Filled from the "InnId" and "ParisheId" arguments in OnCreateView and used by the load
        /// in OnViewCreated.
        /// </summary>
        private int _innId;
        private int _parisheId;
        /// <summary>
        /// Null until the load in OnViewCreated finishes. The buttons whose handlers read it are
        /// only added after it is known to be non-null.
        /// </summary>
        private InnDetail InnDetail;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The loading indicator is hidden at the end of OnViewCreated, so it stays on until
            // the inn is loaded and every control is filled.
            AndroidUtils.ShowLoading(true);

            Title = Resources.GetString(Resource.String.SCREEN_INNS_DETAILS_HEADER);
            ActionBarManager.Instance.SetActionBarText(Title);

            _innId = Arguments.GetInt("InnId");
            _parisheId = Arguments.GetInt("ParisheId");

            return inflater.Inflate(Resource.Layout.Screen_Inns_Details, container,
                false);
        }

        /// <summary>
        /// Because this is async void, Android returns from the call at the first await, and the
        /// rest runs once the load finishes.
        /// </summary>
        public async override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            // Uses the ids captured in OnCreateView, so that method must have run before this one.
            InnDetail = await LoadAsync(dataManager.GetInnAsync(_parisheId, _innId, SettingsManager.Language, DataSourcePolicy.LocalOrRemote));

            // Nothing is shown when the screen was left or the inn was not loaded (with nothing
            // stored and no connection, it comes back empty, without images).
            if (View == null || InnDetail == null || InnDetail.Images == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }

            // Runs after the null check because it reads ShareUrl from the loaded inn.
            SetupToolbar();
            
            View.FindViewById<TextView>(Resource.Id.numberTextView).Text = InnDetail.Address;
            View.FindViewById<TextView>(Resource.Id.titleTextView).Text = InnDetail.Name;

            View.FindViewById<TextView>(Resource.Id.numberTextView).Typeface =
                AndroidUtils.GetHelvetica(Android.App.Application.Context, false);
            View.FindViewById<TextView>(Resource.Id.titleTextView).Typeface =
                AndroidUtils.GetHelvetica(Android.App.Application.Context, true);

            
            var parent = View.FindViewById<LinearLayout>(Resource.Id.mainLinearLayout);
            RichTextUserControl.Init(InnDetail.Description, View.Context, parent, Color.Black, SettingsManager.Fontsize, null, null);

            //carrega as imagens
            var imageList = InnDetail.Images.ToList();

            //alto das imagens
            const int imgHeight = 200;
            //converte para dpi - for any screen resolution images height will match same in all screen sizes
            var scale = View.Context.Resources.DisplayMetrics.Density;
            // This value is in pixels, not dp. With density 1.5 it gives 200 * 1.5 = 300, and with
            // density 2.625 it gives 525, since the cast truncates.
            int imgHeightInDpi = (int)(imgHeight * scale);

            //screen size
            var screenSize = new Point();
            // GetSize fills the point with the display width and height in pixels, and only the
            // width is passed to the slider.
            Activity.WindowManager.DefaultDisplay.GetSize(screenSize);
            int screenWidth = screenSize.X;
            var sliderControl = View.FindViewById<ImageSliderControl>(Resource.Id.imageSliderControlView);
            sliderControl.Init(screenWidth, imageList, imgHeightInDpi);

            var iconsView = View.FindViewById<IconsBarView>(Resource.Id.iconsBarViewView);

            iconsView.Init(default(Color));

            // The call, mail and site buttons are added only when their field holds non-whitespace
            // text. The map and go-to buttons are always added because Coordinates is not checked.
            if (!string.IsNullOrWhiteSpace(InnDetail.Phone))
            {
                iconsView.AddButton(iconsView.CreateCallButton(CallButtonClicked, Color.Black));
            }

            if (!string.IsNullOrWhiteSpace(InnDetail.Email))
            {
                iconsView.AddButton(iconsView.CreateMailButton(MailButtonClicked, Color.Black));
            }

            if (!string.IsNullOrWhiteSpace(InnDetail.SiteUrl))
            {
                iconsView.AddButton(iconsView.CreateSiteButton(SiteButtonClicked, Color.Black));
            }

            iconsView.AddButton(iconsView.CreateMapButton(MapButtonClicked, Color.Black));
            iconsView.AddButton(iconsView.CreateGotoButton(GotoButtonClicked, Color.Black));

            AndroidUtils.ShowLoading(false);
        }

        private void CallButtonClicked(Object sender, EventArgs e)
        {
            IntentManager.Call(View.Context, InnDetail.Phone);
        }

        private void MailButtonClicked(Object sender, EventArgs e)
        {
            IntentManager.SendMail(View.Context, InnDetail.Email);
        }

        private void SiteButtonClicked(Object sender, EventArgs e)
        {
            IntentManager.OpenUrl(View.Context, InnDetail.SiteUrl);
		}
		
		private void MapButtonClicked(Object sender, EventArgs e)
        {
            // In offline mode the in-app map screen is not opened and a dialog is shown instead.
            // The go-to button has no such check.
            if (OfflineManager.Instance.OfflineMode)
            {
                AndroidUtils.ShowOnlineOnlyDialog();
                return;
            }
            // Switches to the inns map screen by its key and passes this inn's coordinates to it.
            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs() { Screen = "SCREEN_INNS_MAP", Coordinates = InnDetail.Coordinates });
        }

		private void GotoButtonClicked(Object sender, EventArgs e)
        {
            // Hands the coordinates to an external map app through an intent rather than an in-app
            // screen.
            IntentManager.GotoGoogleMaps(View.Context, InnDetail.Coordinates);
        }

		private void SetupToolbar()
		{
			ActionBarManager.Instance.SetVisible(Resource.Id.logo, true);
			ActionBarManager.Instance.SetVisible(Resource.Id.linkButton, false);
			ActionBarManager.Instance.SetVisible(Resource.Id.menuButton, false);
			// SHARE_URL is a static value shared by all screens, so it is set again on every setup
			// to make sharing use this inn's URL.
			ActionBarManager.SHARE_URL = InnDetail.ShareUrl;
		}

		/// <summary>
		/// Returning to this fragment reapplies its toolbar state and share URL, which another
		/// screen may have changed.
		/// </summary>
		public override void OnBackNavigation()
		{
			base.OnBackNavigation();
			SetupToolbar();
		}
    }
}
