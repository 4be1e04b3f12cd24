/*
 * Shows one highlight's detail screen. OnCreateView reads the highlight id from the fragment
 * arguments, and OnViewCreated awaits the highlight from the content data manager before filling
 * in the image, title, subtitle and rich-text body. When offline mode is on, the image comes from
 * the downloaded file in the personal folder; otherwise Picasso fetches it. A "see more" area
 * appears only when the highlight has a related id, and tapping it opens the agenda event or
 * gallery image that id points to.
 */
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Descubra.Core;
using Descubra.Core.Data;
using Descubra.Core.Managers;
using Descubra.Data.Domain;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.Utils;
using Java.Lang;
using Square.Picasso;
using System;

namespace Descubra.Droid.Fragments
{
    public class HighlightFragment : ExtFragment
    {
        /// <summary>
        /// Read from the "HighlightId" argument in OnCreateView; Bundle.GetInt gives 0 when that
        /// argument is missing.
        /// </summary>
        private int HighlightId;
        /// <summary>
        /// Null until the load in OnViewCreated completes; SetupToolbar, SeeMore_Click and the
        /// rich-text setup all read it after that point.
        /// </summary>
        private HighlightDetail Highlight;

        private TextView _subtitleTextView;
        private TextView _titleTextView;
        private ImageView _detailImageView;
        private LinearLayout _detailLinearLayout;
        private View _nonVideoLayout;
        private ViewGroup _videoLayout;
        
        private RelativeLayout _seeMoreLayout;


        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // The loading indicator stays on until OnViewCreated has either filled the view or
            // given up.
            AndroidUtils.ShowLoading(true);

            Title = Resources.GetString(Resource.String.TitleDetaqueClick);
            ActionBarManager.Instance.SetActionBarText(Title);

            HighlightId = Arguments.GetInt("HighlightId");
            
            return inflater.Inflate(Resource.Layout.HighlightDetails, container, false);        
        }

        public override async void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Hidden first, so it becomes visible only if the loaded highlight turns out to have a
            // related id.
            SeeMoreLayout.Visibility = ViewStates.Gone;

            Highlight = await LoadAsync(DataManagerFactory.Create<ContentDataManager>().GetHighlightAsync(HighlightId, SettingsManager.Language, DataSourcePolicy.Auto));
            // The fragment may have lost its view while the load was awaited, or no highlight came
            // back; in either case only the loading indicator is turned off.
            if (View == null || Highlight == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }
            // Called only after Highlight is set, because it copies Highlight.ShareUrl into the
            // action bar.
            SetupToolbar();

            // It is offline
            if (OfflineManager.Instance.OfflineMode)
            {
                // The path is the personal folder, a slash, and the relative path the offline
                // manager reports for the image URL; e.g. folder "/data/x" and path "img/a.jpg"
                // give "/data/x/img/a.jpg".
                DetailImageView.SetImageURI(Android.Net.Uri.Parse(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded(Highlight.Image)));
            }
            else
            {
                // Online, Picasso loads the image asynchronously into the view from the URL as
                // returned by ImageHelper.TryToThumbUrl.
                Picasso.With(Android.App.Application.Context)
                    .Load(ImageHelper.TryToThumbUrl(Highlight.Image))
                    .Into(DetailImageView);
            }

            SubtitleTextView.Text = Highlight.Subtitle;
            TitleTextView.Text = Highlight.Title;

            SubtitleTextView.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, false);
            TitleTextView.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, true);

            // The description is rendered into DetailLinearLayout in black at the user's font
            // size, and the non-video and video layouts are passed along with it.
            UserControls.RichTextUserControl.Init(Highlight.Description,
                View.Context, 
                DetailLinearLayout, 
                Android.Graphics.Color.Black, 
                SettingsManager.Fontsize, NonVideoLayout, VideoLayout);

            // Show only if there is a relatedId for the highlight
            if (Highlight.RelatedId.HasValue)
            {
                // The handler is attached only here, so SeeMore_Click runs only for highlights
                // whose RelatedId has a value.
                SeeMoreLayout.Click += SeeMore_Click;
                SeeMoreLayout.Visibility = ViewStates.Visible;
            }

            AndroidUtils.ShowLoading(false);
        }


        /// <summary>
        /// In offline mode this only shows the online-only dialog. Otherwise the highlight type
        /// picks the target screen and RelatedId becomes the event or image id; any other type does
        /// nothing.
        /// </summary>
        private void SeeMore_Click(object sender, EventArgs e)
        {
            if (OfflineManager.Instance.OfflineMode)
            {
                AndroidUtils.ShowOnlineOnlyDialog();
                return;
            }

            switch (Highlight.HighlightType)
            {
                case Data.Domain.HighlightType.EventHighlight:
                    // RelatedId.Value cannot be empty here, because the click handler is attached
                    // only when RelatedId.HasValue.
                    ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs()
                    {
                        Screen = "SCREEN_AGENDA_DETAILS",
                        AgendaEventId = Highlight.RelatedId.Value
                    });
                
                    break;

                case Data.Domain.HighlightType.ImageHighlight:
                    ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs()
                    {
                        Screen = "SCREEN_GALLERY_DETAILS",
                        ImageId = Highlight.RelatedId.Value
                    });
                
                    break;
            }
        }

        /// <summary>
        /// Shows only the home action and publishes this highlight's share URL through the static
        /// ActionBarManager.SHARE_URL.
        /// </summary>
        private void SetupToolbar()
        {
            // Home
            ActionBarManager.Instance.SetVisible(Resource.Id.graphic_action_home, true);

            // Menu
            ActionBarManager.Instance.SetVisible(Resource.Id.graphic_action_menu, false);

            // Map
            ActionBarManager.Instance.SetVisible(Resource.Id.graphic_action_map, false);

            ActionBarManager.SHARE_URL = Highlight.ShareUrl;
        }

        /// <summary>
        /// Reapplies the toolbar actions and share URL when back navigation returns to this screen.
        /// </summary>
        public override void OnBackNavigation()
        {
            base.OnBackNavigation();

            SetupToolbar();
        }

        /// <summary>
        /// Each view property looks up its widget on first read and caches it afterwards; it needs
        /// View to be set.
        /// </summary>
        public TextView SubtitleTextView
        {
            get { return _subtitleTextView ?? (_subtitleTextView = View.FindViewById<TextView>(Resource.Id.subtitleTextView)); }
        }

        public TextView TitleTextView
        {
            get { return _titleTextView ?? (_titleTextView = View.FindViewById<TextView>(Resource.Id.titleTextView)); }
        }

        public ImageView DetailImageView
        {
            get { return _detailImageView ?? (_detailImageView = View.FindViewById<ImageView>(Resource.Id.detailImageView)); }
        }

        public LinearLayout DetailLinearLayout
        {
            get { return _detailLinearLayout ?? (_detailLinearLayout = View.FindViewById<LinearLayout>(Resource.Id.detailLinearLayout)); }
        }

        public View NonVideoLayout
        {
            get { return _nonVideoLayout ?? (_nonVideoLayout = View.FindViewById<View>(Resource.Id.nonVideoLayout)); }
        }

        public ViewGroup VideoLayout
        {
            get { return _videoLayout ?? (_videoLayout = View.FindViewById<ViewGroup>(Resource.Id.videoLayout)); }
        }

        public RelativeLayout SeeMoreLayout
        {
            get { return _seeMoreLayout ?? (_seeMoreLayout = View.FindViewById<RelativeLayout>(Resource.Id.seeMoreLayout)); }
        }
    }
}
