/*
 * Shows one agenda event: its dates, place, title, rich-text description, image slider and a bar
 * of action buttons. OnCreateView reads the event id from the fragment arguments. OnViewCreated
 * loads the event with that id, fills the views, sets the toolbar and wires the buttons, all of
 * which read the loaded _agendaEventDetail. The footer opens the event's schedule screen and the
 * map button opens an in-app map, while call, mail, site and directions hand the event's fields to
 * IntentManager.
 */
using Lorvolia.SD.PCL.Core.Management;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Core.Helpers;
using Descubra.Core.Managers;
using Descubra.Data.Domain;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.UserControls;
using Descubra.Droid.Utils;
using System;
using System.Linq;

namespace Descubra.Droid.Fragments
{ 
    public class AgendaDetailsFragment : ExtFragment
    {
        /// <summary>
        /// Read from the "AgendaEventId" argument; Bundle.GetInt gives 0 when that key is absent.
        /// </summary>
        private int _agendaEventId;
        /// <summary>
        /// Null until the load completes. The click handlers and SetupToolbar dereference it, and
        /// the handlers are attached only after it has loaded with images.
        /// </summary>
        private AgendaEventDetail _agendaEventDetail;

        /// <summary>
        /// The loading indicator turned on here is turned off in OnViewCreated, once the event has
        /// loaded or could not be.
        /// </summary>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);
            Title = this.Resources.GetString(Resource.String.fragment_title_agenda);

            ActionBarManager.Instance.SetActionBarText(Title);

            _agendaEventId = Arguments.GetInt("AgendaEventId");

            return inflater.Inflate(Resource.Layout.fragment_agenda_details, container, false);
        }

        public int AgendaEventId
        {
            get { return _agendaEventId; }
        }

        public override async void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            var dataSourcePolicy = Lorvolia.SD.Win8.Data.Enums.DataSourcePolicy.Any;
            _agendaEventDetail = await LoadAsync(dataManager.GetAgendaEventAsync(_agendaEventId, SettingsManager.Language, dataSourcePolicy));

            // Nothing is shown when the screen was left or the event was not loaded (with nothing
            // stored and no connection, it comes back empty, without images).
            if (View == null || _agendaEventDetail == null || _agendaEventDetail.Images == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }

            // Called only after the load, because it copies the event's ShareUrl into the action
            // bar.
            SetupToolbar();

            // DateHelper formats the event's dates into the single string shown in the date field.
            var eventDates = DateHelper.EventDatesToString(_agendaEventDetail);
            View.FindViewById<TextView>(Resource.Id.agendaDate).Text = eventDates;
            View.FindViewById<TextView>(Resource.Id.agendaLocation).Text = _agendaEventDetail.Local;
            View.FindViewById<TextView>(Resource.Id.agendaTitle).Text = _agendaEventDetail.Title;
            View.FindViewById<TextView>(Resource.Id.agendaDate).Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, false);
            View.FindViewById<TextView>(Resource.Id.agendaLocation).Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, false);
            View.FindViewById<TextView>(Resource.Id.agendaTitle).Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, true);


            var layoutText = View.FindViewById<LinearLayout>(Resource.Id.descriptionAndFooterLayout);
            // The description is rendered by RichTextUserControl into the description-and-footer
            // layout, in black, at the font size from settings.
            RichTextUserControl.Init(this._agendaEventDetail.Description, View.Context, layoutText, Android.Graphics.Color.Black, SettingsManager.Fontsize);

            var images = _agendaEventDetail.Images.ToList();
            // The images are 200 dips high, turned into pixels for this screen; at density 2.0
            // that is 400 px.
            const int imageHeightInDips = 200;
            float density = this.View.Context.Resources.DisplayMetrics.Density;
            int imageHeightInPx = (int)(imageHeightInDips * density);

            // The slider width is the full display width in pixels, read from the activity's
            // default display, and its height is the pixel value computed above.
            Point size = new Point();
            Activity.WindowManager.DefaultDisplay.GetSize(size);
            var Width = size.X;

            View.FindViewById<ImageSliderControl>(Resource.Id.agendaImageSlider).Init(Width, images, imageHeightInPx);

            // Call, mail and site buttons appear only when the matching field is not blank; the
            // map and directions buttons are always added.
            var iconsBar = View.FindViewById<IconsBarView>(Resource.Id.iconsBar);
            iconsBar.Init();
            if (!string.IsNullOrWhiteSpace(_agendaEventDetail.Phone))
            {
                iconsBar.AddButton(iconsBar.CreateCallButton(CallButtonClicked, Android.Graphics.Color.Black));
            }
            if (!string.IsNullOrWhiteSpace(_agendaEventDetail.Email))
            {
                iconsBar.AddButton(iconsBar.CreateMailButton(MailButtonClicked, Android.Graphics.Color.Black));
            }
            if (!string.IsNullOrWhiteSpace(_agendaEventDetail.SiteUrl))
            {
                iconsBar.AddButton(iconsBar.CreateSiteButton(SiteButtonClicked, Android.Graphics.Color.Black));
            }
            iconsBar.AddButton(iconsBar.CreateMapButton(MapButtonClicked, Android.Graphics.Color.Black));
            iconsBar.AddButton(iconsBar.CreateGotoButton(GotoButtonClicked, Android.Graphics.Color.Black));
            // Tapping the footer opens the event's schedule screen.
            View.FindViewById<RelativeLayout>(Resource.Id.agendaDetailFooter).Click += AgendaDetailsFragment_Click;

            AndroidUtils.ShowLoading(false);
        }


        /// <summary>
        /// Passes the id from the loaded detail rather than _agendaEventId.
        /// </summary>
        private void AgendaDetailsFragment_Click(object sender, EventArgs e)
        {
            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
            {
                Screen = "SCREEN_EVENT_SCHEDULE",
                AgendaEventId = _agendaEventDetail.Id
            });
        }

        private void CallButtonClicked(object sender, EventArgs e)
        {
            IntentManager.Call(View.Context, _agendaEventDetail.Phone);
        }
        private void MailButtonClicked(object sender, EventArgs e)
        {
            IntentManager.SendMail(View.Context, _agendaEventDetail.Email);
        }

        private void SiteButtonClicked(object sender, EventArgs e)
        {
            IntentManager.OpenUrl(View.Context, _agendaEventDetail.SiteUrl);
        }

        /// <summary>
        /// The in-app map is online-only: in offline mode a dialog is shown and the screen does not
        /// change.
        /// </summary>
        private void MapButtonClicked(object sender, EventArgs e)
        {
            if (OfflineManager.Instance.OfflineMode)
            {
                AndroidUtils.ShowOnlineOnlyDialog();
                return;
            }

            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
            {
                Screen = "SCREEN_AGENDA_MAP",
                Coordinates = _agendaEventDetail.Coordinates
            });
        }

        /// <summary>
        /// Hands the same coordinates the map button uses to IntentManager.GotoGoogleMaps, which
        /// needs no offline check here.
        /// </summary>
        private void GotoButtonClicked(object sender, EventArgs e)
        {
            IntentManager.GotoGoogleMaps(View.Context, this._agendaEventDetail.Coordinates);
        }

        /// <summary>
        /// Shows home, hides search and settings, and sets the static ActionBarManager.SHARE_URL to
        /// this event's share link. That value stays in place across screens until other code sets
        /// it.
        /// </summary>
        private void SetupToolbar()
        {
            ActionBarManager.Instance.SetVisible(Resource.Id.homeActionBarItem, true);
            ActionBarManager.Instance.SetVisible(Resource.Id.searchActionBarItem, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.settingsActionBarItem, false);

            ActionBarManager.SHARE_URL = _agendaEventDetail.ShareUrl;
        }

        /// <summary>
        /// Runs SetupToolbar again on return, restoring this event's toolbar items and share link.
        /// </summary>
        public override void OnBackNavigation()
        {
            base.OnBackNavigation();

            this.SetupToolbar();
        }
    }
}
