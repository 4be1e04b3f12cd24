/*
 * Shows one eatery's details. It reads the eatery and parish ids from the fragment arguments and
 * loads the eatery online first through LoadAsync. It then fills in the name, address, rich-text
 * description, image slider and a bar of contact buttons. The loading indicator that OnCreateView
 * turns on is turned off on every path out of OnViewCreated. The click handlers read _eateryDetail
 * and View, and both are set by the time the buttons exist, because the buttons are created only
 * after a successful load.
 */
using System.Linq;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Core.Managers;
using Descubra.Data.Domain;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.UserControls;
using Descubra.Droid.Utils;

namespace Descubra.Droid.Fragments
{
    public class EateryDetailsFragment : ExtFragment
    {
        /// <summary>
        /// Read from the "EateryId" argument; Bundle.GetInt gives 0 when that key is absent.
        /// </summary>
        private int _eateryId;
        private int _parisheId;
        /// <summary>
        /// Null until the load in OnViewCreated finishes, and every click handler below reads it.
        /// </summary>
        private EateryDetail _eateryDetail;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);
            this._eateryId = this.Arguments.GetInt("EateryId");
            this._parisheId = this.Arguments.GetInt("ParisheId");
            return inflater.Inflate(Resource.Layout.eateryDetails, container, false);
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            ActionBarManager.Instance.SetVisible(Resource.Id.speakButton, true);
            this.Title = this.Resources.GetString(Resource.String.eateries);
            ActionBarManager.Instance.SetActionBarText(this.Title);
            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            // LoadAsync turns a failed load into null after showing the no-internet dialog, so the
            // check below also covers failures.
            this._eateryDetail = await LoadAsync(dataManager.GetEateryAsync(this._parisheId, this._eateryId, SettingsManager.Language, DataSourcePolicy.UseOnlineFirst));
            // Nothing is shown when the screen was left or the eatery was not loaded (with nothing
            // stored and no connection, it comes back empty, without images).
            if (this.View == null || this._eateryDetail == null || this._eateryDetail.Images == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }
            // SHARE_URL is a static field on ActionBarManager, so this replaces whatever share
            // link the previous screen set.
            ActionBarManager.SHARE_URL = this._eateryDetail.ShareUrl;
            this.View.FindViewById<TextView>(Resource.Id.eateryAddressText).Text = this._eateryDetail.Address;
            this.View.FindViewById<TextView>(Resource.Id.eateryNameText).Text = this._eateryDetail.Name;
            // Address and name use the same Helvetica helper, with a different flag for each.
            this.View.FindViewById<TextView>(Resource.Id.eateryAddressText).Typeface = AndroidUtils.GetHelvetica(Application.Context, false);
            this.View.FindViewById<TextView>(Resource.Id.eateryNameText).Typeface = AndroidUtils.GetHelvetica(Application.Context, true);
            var layout = this.View.FindViewById<LinearLayout>(Resource.Id.eateryScrollDescription);
            // The two trailing nulls mean no non-video or video layouts are given here, unlike
            // ParishFragment, which passes both.
            RichTextUserControl.Init(this._eateryDetail.Description, this.View.Context, layout, Color.Black, SettingsManager.Fontsize, null, null);
            var lstIdString = this._eateryDetail.Images.ToList<string>();
            var density = View.Context.Resources.DisplayMetrics.Density;
            // The slider height is a fixed 200 density-independent pixels: at density 2.0 it is
            // 400 px, and at 1.5 it is 300 px. The width is the full display width in pixels.
            int heightPx = (int)(200 * density);
            var point = new Point();
            this.Activity.WindowManager.DefaultDisplay.GetSize(point);
            int widthPx = point.X;
            // Init takes the width first, then the image ids, then the height.
            this.View.FindViewById<ImageSliderControl>(Resource.Id.imageSliderEatery).Init(widthPx, lstIdString, heightPx);
            var iconsBar = this.View.FindViewById<IconsBarView>(Resource.Id.eatery_icon_bar_view);
            iconsBar.Init(default(Color));
            // Call, mail and site buttons are added only when their field has non-whitespace text;
            // the map and directions buttons below are always added, and in this order.
            if (!string.IsNullOrWhiteSpace(this._eateryDetail.Phone))
            {
                iconsBar.AddButton(iconsBar.CreateCallButton(this.CallButtonClicked, Color.Black));
            }

            if (!string.IsNullOrWhiteSpace(this._eateryDetail.Email))
            {
                iconsBar.AddButton(iconsBar.CreateMailButton(this.MailButtonClicked, Color.Black));
            }

            if (!string.IsNullOrWhiteSpace(this._eateryDetail.SiteUrl))
            {
                iconsBar.AddButton(iconsBar.CreateSiteButton(this.SiteButtonClicked, Color.Black));
            }

            iconsBar.AddButton(iconsBar.CreateMapButton(this.MapButtonClicked, Color.Black));
            iconsBar.AddButton(iconsBar.CreateGotoButton(this.GotoButtonClicked, Color.Black));
            AndroidUtils.ShowLoading(false);
        }

        private void CallButtonClicked(object sender, System.EventArgs e)
        {
            IntentManager.Call(this.View.Context, this._eateryDetail.Phone);
        }

        private void MailButtonClicked(object sender, System.EventArgs e)
        {
            IntentManager.SendMail(this.View.Context, this._eateryDetail.Email);
        }

        private void SiteButtonClicked(object sender, System.EventArgs e)
        {
            IntentManager.OpenUrl(this.View.Context, this._eateryDetail.SiteUrl);
        }

        private void MapButtonClicked(object sender, System.EventArgs e)
        {
            // In offline mode the map screen is not opened and the online-only dialog is shown
            // instead.
            if (OfflineManager.Instance.OfflineMode)
            {
                AndroidUtils.ShowOnlineOnlyDialog();
            }
            else
            {
                ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs()
                {
                    Screen = "SCREEN_EATERY_MAP",
                    Coordinates = this._eateryDetail.Coordinates
                });
            }
        }

        private void GotoButtonClicked(object sender, System.EventArgs e)
        {
            // Unlike the map button, this passes the coordinates to IntentManager without checking
            // offline mode.
            IntentManager.GotoGoogleMaps(this.View.Context, this._eateryDetail.Coordinates);
        }
    }
}
