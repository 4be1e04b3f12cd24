/*
 * Shows the county's history text as rich content in the shared Detail layout. OnCreateView shows
 * the loading indicator, sets the title and inflates the layout. OnViewCreated loads the County
 * when none was given, then renders County.History through RichTextUserControl into the layout's
 * detail, non-video and video containers. SetupToolbar exposes sharing with the county's ShareUrl
 * and hides the agenda and map-filter buttons. OnBackNavigation reapplies it.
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
	public class HistoryFragment : ExtFragment
	{

		public County County { get; set; }

		private LinearLayout _detailLinearLayout;
		public LinearLayout DetailLinearLayout
		{
			get
			{
				// Resolved on first access and cached afterwards. Because it needs the fragment's
				// View, it must not be read before the layout exists.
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
			Title = Resources.GetString(Resource.String.hist_menu);
			ActionBarManager.Instance.SetActionBarText(Title);
			return inflater.Inflate(Resource.Layout.Detail, container, false);
		}

		public override async void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			var dataPathManager = DataManagerFactory.Create<ContentDataManager>();
			// Only a missing County triggers a load. One set by the caller is shown as is.
			if (County == null)
				County = await LoadAsync(dataPathManager.GetCountyAsync(SettingsManager.Language, DataSourcePolicy.NetworkPriority));

			// After the await, the view may be gone or the load may have produced nothing. Both
			// cases end with the loading indicator hidden and nothing rendered.
			if (View == null || County == null)
			{
				AndroidUtils.ShowLoading(false);
				return;
			}

			SetupToolbar();

			// History is rendered in black at the font size from SettingsManager.
			RichTextUserControl.Init(County.History, View.Context, DetailLinearLayout, Color.Black, SettingsManager.Fontsize, NonVideoLayout, VideoLayout);

			AndroidUtils.ShowLoading(false);
		}

		void SetupToolbar()
		{
			ActionBarManager.Instance.SetVisible(Resource.Id.share, true);
			ActionBarManager.Instance.SetVisible(Resource.Id.button_agenda, false);
			ActionBarManager.Instance.SetVisible(Resource.Id.button_filters_map, false);
			// Writes the static share URL shared by every screen, so this must run whenever this
			// fragment becomes visible.
			ActionBarManager.SHARE_URL = County.ShareUrl;
		}

		public override void OnBackNavigation()
		{
			// Reapplies this screen's toolbar after returning from another fragment.
			base.OnBackNavigation();
			SetupToolbar();
		}

	}
}
