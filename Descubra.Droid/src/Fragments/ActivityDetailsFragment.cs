/*
 * Shows the detail screen for one activity. OnCreateView reads the activity and parish ids from
 * the fragment arguments and inflates the layout. OnViewCreated then awaits the activity detail in
 * the current language and fills in the name, address, rich-text description, an image slider and
 * a bar of contact and map buttons. The loaded ActivityDetail is kept in a field so that the
 * button handlers and SetupToolbar can read its phone, email, site, coordinates and share URL
 * later. The loading indicator is turned on in OnCreateView and turned off at each exit from
 * OnViewCreated.
 */
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Data.Domain;
using Descubra.Droid.Adapters;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.UserControls;
using Descubra.Droid.Utils;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using Square.Picasso;

namespace Descubra.Droid.Fragments
{
    public class ActivityDetailsFragment : ExtFragment
    {
        #region Private Members

        /// <summary>
        /// Both ids come from Bundle.GetInt, which gives 0 when the "ActivityId" or "ParisheId" key
        /// is absent.
        /// </summary>
        private int _activityId;
        private int _parisheId;
        /// <summary>
        /// This is null until the load in OnViewCreated succeeds. The click handlers read it, and
        /// their buttons are only added after that point.
        /// </summary>
        private ActivityDetail _activityDetail;

        #endregion

        #region Public Methods & Overrides

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            Utils.AndroidUtils.ShowLoading(true);
            Title = Resources.GetString(Resource.String.menu_activities);
            ActionBarManager.Instance.SetActionBarText(Title);

            _activityId = Arguments.GetInt("ActivityId");
            _parisheId = Arguments.GetInt("ParisheId");

            // The activity screen inflates ShopDetailsLayout, the same layout ShopDetailsFragment
            // inflates, so both fragments fill the same view ids.
            return inflater.Inflate(Resource.Layout.ShopDetailsLayout, container, false);
        }

        /// <summary>
        /// Because this is async void, the caller does not wait for it. When the await resumes, the
        /// fragment's view may already be destroyed, which the check below handles.
        /// </summary>
        public async override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            _activityDetail = await LoadAsync(dataManager.GetActivityAsync(_parisheId, _activityId, SettingsManager.Language));
            // Nothing is shown when the screen was left or the activity was not loaded (with
            // nothing stored and no connection, it comes back empty, without images).
            if (View == null || _activityDetail == null || _activityDetail.Images == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }

            // The toolbar is set up only after a successful load because SetupToolbar copies the
            // share URL from _activityDetail.
            SetupToolbar();

            //TextViews
            var tvAddress = view.FindViewById<TextView>(Resource.Id.tvActivityAddress);
            var tvName = view.FindViewById<TextView>(Resource.Id.tvActivityName);
            tvAddress.Text = _activityDetail.Address;
            tvName.Text = _activityDetail.Name;
            tvAddress.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, false);
            tvName.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, true);


            //Description
            var llDescription = view.FindViewById<LinearLayout>(Resource.Id.llActivityDescriptionText);
            RichTextUserControl.Init(
                    _activityDetail.Description,
                    view.Context,
                    llDescription,
                    Color.Black,
                    SettingsManager.Fontsize,
                    null,
                    null);

            //Images
            var images = _activityDetail.Images.ToList();
            // The slider height is 200 dp converted to pixels. For example, a density of 2.0 gives
            // 400 px and a density of 1.5 gives 300 px.
            var density = View.Context.Resources.DisplayMetrics.Density;
            var height = (int)(200 * density); //Altura de la imagen

            Point size = new Point();
            // GetSize fills the point with the display size in pixels, and only the width goes to
            // the slider.
            Activity.WindowManager.DefaultDisplay.GetSize(size);
            int screenWidth = size.X;

            view.FindViewById<ImageSliderControl>(Resource.Id.imageSliderUserControl).Init(screenWidth, images, height);

            //Icons
            var iconsBar = view.FindViewById<IconsBarView>(Resource.Id.IconsBar);
            iconsBar.Init();

            // The call, mail and site buttons are added only when their field holds non-blank
            // text, so the bar ends up with two to five buttons. The map and navigation buttons
            // are added last, in that order, after every successful load.
            if (!string.IsNullOrWhiteSpace(_activityDetail.Phone))
                iconsBar.AddButton(iconsBar.CreateCallButton(CallButtonClicked, Color.Black));

            if (!string.IsNullOrWhiteSpace(_activityDetail.Email))
                iconsBar.AddButton(iconsBar.CreateMailButton(MailButtonClicked, Color.Black));

            if (!string.IsNullOrWhiteSpace(_activityDetail.SiteUrl))
                iconsBar.AddButton(iconsBar.CreateSiteButton(SiteButtonClicked, Color.Black));

            iconsBar.AddButton(iconsBar.CreateMapButton(MapButtonClicked, Color.Black));

            iconsBar.AddButton(iconsBar.CreateGotoButton(GotoButtonClicked, Color.Black));

            AndroidUtils.ShowLoading(false);
        }

        #endregion

        #region Events

        private void CallButtonClicked(object sender, System.EventArgs e)
        {
            IntentManager.Call(View.Context, _activityDetail.Phone);
        }

        private void MailButtonClicked(object sender, System.EventArgs e)
        {
            IntentManager.SendMail(View.Context, _activityDetail.Email);
        }

        private void SiteButtonClicked(object sender, System.EventArgs e)
        {
            IntentManager.OpenUrl(View.Context, _activityDetail.SiteUrl);
        }

        private void MapButtonClicked(object sender, System.EventArgs e)
        {
            // In offline mode the in-app map screen is not opened and a dialog is shown instead.
            // GotoButtonClicked has no such check.
            if (Core.Managers.OfflineManager.Instance.OfflineMode)
            {
                Utils.AndroidUtils.ShowOnlineOnlyDialog();
            }
            else
            {
                // This asks ScreenManager for the "SCREEN_EATERY_MAP" screen and passes the
                // activity's coordinates in the arguments.
                ChangeScreenEventArgs args = new ChangeScreenEventArgs();
                args.Screen = "SCREEN_EATERY_MAP";
                args.Coordinates = _activityDetail.Coordinates;

                ScreenManager.Instance.ChangeScreen(args);
            }
        }

        private void GotoButtonClicked(object sender, System.EventArgs e)
        {
            // The coordinates go to IntentManager.GotoGoogleMaps whether or not the app is
            // offline.
            IntentManager.GotoGoogleMaps(View.Context, _activityDetail.Coordinates);
        }

        #endregion

        #region Private & Protected Members

        /// <summary>
        /// This shows the back button, hides the menu and share buttons on the shared
        /// ActionBarManager, and stores this activity's share URL in the static SHARE_URL. It
        /// relies on _activityDetail having been loaded.
        /// </summary>
        private void SetupToolbar()
        {
            ActionBarManager.Instance.SetVisible(Resource.Id.imgBackButton, true);
            ActionBarManager.Instance.SetVisible(Resource.Id.imgMenu, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.share, false);
            ActionBarManager.SHARE_URL = _activityDetail.ShareUrl;
        }

        /// <summary>
        /// The toolbar is reapplied when navigation returns here, because the list fragments set
        /// the same action bar buttons differently, for example hiding the back button.
        /// </summary>
        public override void OnBackNavigation()
        {
            base.OnBackNavigation();
            SetupToolbar();
        }

        #endregion


    }
}
