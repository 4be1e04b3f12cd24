/*
 * Shows the app's information text as rich content in the shared Detail layout. OnCreateView turns
 * the loading indicator on, sets the title and inflates the layout. OnViewCreated loads
 * Information for the current language with DataSourcePolicy.NetworkPriority, then passes its
 * Description and the layout's containers to RichTextUserControl. SetupToolbar enables sharing
 * with Information.ShareUrl and hides the agenda and map-filter buttons. It needs Information
 * loaded, and it is rerun on back navigation.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Data.Domain;
using Descubra.Droid.Constants;
using Descubra.Droid.Managers;
using Descubra.Droid.UserControls;
using Descubra.Droid.Utils;
using System;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;

namespace Descubra.Droid.Fragments
{
    public class InformationFragment : ExtFragment
	{
        public Information Information { get; set; }
        
        private LinearLayout _detailLinearLayout;
        public LinearLayout DetailLinearLayout
        {
	        get
	        {
		        // Cached after the first lookup. It reads the fragment's View, so it is valid only
		        // once the layout is inflated.
		        return _detailLinearLayout ?? (_detailLinearLayout = View.FindViewById<LinearLayout>(Resource.Id.detailLinearLayout));
	        }
        }

		View _nonVideoLayout;
		public View NonVideoLayout
		{
			get
			{
				return _nonVideoLayout ?? (_nonVideoLayout = View.FindViewById<View>(Resource.Id.nonVideoLayout));
			}
		}

		ViewGroup _videoLayout;
		public ViewGroup VideoLayout
		{
			get
			{
				return _videoLayout ?? (_videoLayout = View.FindViewById<ViewGroup>(Resource.Id.videoLayout));
			}
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);
            Title = Resources.GetString(Resource.String.infos_menu);
            ActionBarManager.Instance.SetActionBarText(Title);
            return inflater.Inflate(Resource.Layout.Detail, container, false);
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var dataPathManager = DataManagerFactory.Create<ContentDataManager>();
            // Unlike the county screens, this always loads, replacing any Information assigned
            // before display.
            Information = await LoadAsync(dataPathManager.GetInformationAsync(SettingsManager.Language, DataSourcePolicy.NetworkPriority));
            // A missing view after the await, or a null result, stops here with only the loading
            // indicator hidden.
            if (View == null || Information == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }
            SetupToolbar();
            // The Description is rendered in black at SettingsManager's font size, with video
            // content kept apart from the other layout.
            RichTextUserControl.Init(Information.Description, View.Context, DetailLinearLayout,  Color.Black, SettingsManager.Fontsize, NonVideoLayout, VideoLayout);
            AndroidUtils.ShowLoading(false);
        }

        void SetupToolbar()
        {
            ActionBarManager.Instance.SetVisible(Resource.Id.share, true);
            ActionBarManager.Instance.SetVisible(Resource.Id.button_agenda, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.button_filters_map, false);
            // Information must be non-null here. Both callers reach this only after a successful
            // load.
            ActionBarManager.SHARE_URL = Information.ShareUrl;
        }

        public override void OnBackNavigation()
        {
            // Restores this screen's toolbar and share URL when the user navigates back to it.
            base.OnBackNavigation();
            SetupToolbar();
        }

	}
}
