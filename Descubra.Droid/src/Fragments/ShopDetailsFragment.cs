/*
 * Shows the detail screen for one shop, following the same steps as the activity detail screen.
 * The ids come from the "ShopId" and "ParisheId" arguments, and after the layout is inflated, an
 * awaited load in the current language fills in the name, address, description, image slider and
 * contact and map buttons. Unlike the activity screen, the title and back button are set in
 * OnViewCreated before the load. The share URL is stored only once the shop has loaded, and the
 * ShopDetail stays in a field for the click handlers.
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
    public class ShopDetailsFragment : ExtFragment
    {
        #region Private Members

        /// <summary>
        /// Bundle.GetInt gives 0 when the "ShopId" or "ParisheId" key is absent.
        /// </summary>
        private int _shopId;
        private int _parisheId;
        /// <summary>
        /// This is set once the load succeeds. The handlers read it, and their buttons are only
        /// added after that point.
        /// </summary>
        private ShopDetail _shopDetail;

        #endregion

        #region Public Methods & Overrides

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            // The indicator turned on here is turned off at each return from OnViewCreated.
            AndroidUtils.ShowLoading(true);

            _shopId = Arguments.GetInt("ShopId");
            _parisheId = Arguments.GetInt("ParisheId");

            return inflater.Inflate(Resource.Layout.ShopDetailsLayout, container, false);
        }

        public async override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            //ToolBar
            ActionBarManager.Instance.SetVisible(Resource.Id.imgBackButton, true);
            // The title is set here rather than in OnCreateView. Together with the back button
            // above, it is visible while the data loads. The menu and share visibility are left as
            // they were.
            Title = Resources.GetString(Resource.String.menu_shoppings);
            ActionBarManager.Instance.SetActionBarText(Title);

            // The factory is written with its full namespace, which is the same DataManagerFactory
            // the using directives already import.
            var dataManager = Lorvolia.SD.PCL.Core.Management.DataManagerFactory.Create<ContentDataManager>();
            _shopDetail = await LoadAsync(dataManager.GetShopAsync(_parisheId, _shopId, SettingsManager.Language));
            // Nothing is shown when the screen was left or the shop was not loaded (with nothing
            // stored and no connection, it comes back empty, without images).
            if (View == null || _shopDetail == null || _shopDetail.Images == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }
            // SHARE_URL is static and shared across screens. It is written only after a successful
            // load, so a failed load leaves whatever value it held before.
            ActionBarManager.SHARE_URL = _shopDetail.ShareUrl;

            //TextViews
            var tvAddress = view.FindViewById<TextView>(Resource.Id.tvActivityAddress);
            var tvName = view.FindViewById<TextView>(Resource.Id.tvActivityName);
            tvAddress.Text = _shopDetail.Address;
            tvName.Text = _shopDetail.Name;
            tvAddress.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, false);
            tvName.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, true);


            //Description
            var llDescription = view.FindViewById<LinearLayout>(Resource.Id.llActivityDescriptionText);
            RichTextUserControl.Init(
                    _shopDetail.Description,
                    view.Context,
                    llDescription,
                    Color.Black,
                    SettingsManager.Fontsize,
                    null,
                    null);

            //Images
            var images = _shopDetail.Images.ToList();
            var density = View.Context.Resources.DisplayMetrics.Density;
            // The slider height is 200 dp converted to pixels. For example, a density of 3.0 gives
            // 600 px.
            var height = (int)(200 * density); //Altura de la imagen

            Point size = new Point();
            // GetSize fills the point with the display size in pixels, and only the width is
            // passed to the slider.
            Activity.WindowManager.DefaultDisplay.GetSize(size);
            int screenWidth = size.X;

            view.FindViewById<ImageSliderControl>(Resource.Id.imageSliderUserControl).Init(screenWidth, images, height);

            //Icons
            var iconsBar = view.FindViewById<IconsBarView>(Resource.Id.IconsBar);
            iconsBar.Init();

            // The phone, email and site buttons appear only for non-blank values. The map and
            // navigation buttons follow them on every successful load.
            if (!string.IsNullOrWhiteSpace(_shopDetail.Phone))
                iconsBar.AddButton(iconsBar.CreateCallButton(CallButtonClicked, Color.Black));

            if (!string.IsNullOrWhiteSpace(_shopDetail.Email))
                iconsBar.AddButton(iconsBar.CreateMailButton(MailButtonClicked, Color.Black));

            if (!string.IsNullOrWhiteSpace(_shopDetail.SiteUrl))
                iconsBar.AddButton(iconsBar.CreateSiteButton(SiteButtonClicked, Color.Black));

            iconsBar.AddButton(iconsBar.CreateMapButton(MapButtonClicked, Color.Black));

            iconsBar.AddButton(iconsBar.CreateGotoButton(GotoButtonClicked, Color.Black));

            AndroidUtils.ShowLoading(false);
        }

        #endregion

        #region Events

        private void CallButtonClicked(object sender, System.EventArgs e)
        {
            IntentManager.Call(View.Context, _shopDetail.Phone);
        }

        private void MailButtonClicked(object sender, System.EventArgs e)
        {
            IntentManager.SendMail(View.Context, _shopDetail.Email);
        }

        private void SiteButtonClicked(object sender, System.EventArgs e)
        {
            IntentManager.OpenUrl(View.Context, _shopDetail.SiteUrl);
        }

        private void MapButtonClicked(object sender, System.EventArgs e)
        {
            // Offline mode shows a dialog instead of switching to the in-app map screen.
            if (Core.Managers.OfflineManager.Instance.OfflineMode)
            {
                Utils.AndroidUtils.ShowOnlineOnlyDialog();
            }
            else
            {
                // This asks ScreenManager for the "SCREEN_EATERY_MAP" screen and passes the shop's
                // coordinates in the arguments.
                ChangeScreenEventArgs args = new ChangeScreenEventArgs();
                args.Screen = "SCREEN_EATERY_MAP";
                args.Coordinates = _shopDetail.Coordinates;

                ScreenManager.Instance.ChangeScreen(args);
            }
        }

        private void GotoButtonClicked(object sender, System.EventArgs e)
        {
            // The coordinates go to IntentManager.GotoGoogleMaps with no offline check.
            IntentManager.GotoGoogleMaps(View.Context, _shopDetail.Coordinates);
        }

        #endregion

       
    }
}
