/*
 * Shows the county's characterization text as rich content in the shared Detail layout.
 * OnCreateView turns the loading indicator on, sets and shows the title, and inflates the layout.
 * OnViewCreated loads the County with DataSourcePolicy.NetworkPriority when none was assigned. It
 * then passes the Characterization text and the layout's three containers to RichTextUserControl
 * and turns loading off. SetupToolbar shows the share button with the county's ShareUrl and hides
 * the agenda and map-filter buttons. It runs again on back navigation.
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
	public class CharacterizationFragment : ExtFragment
	{

		public County County { get; set; }

		private LinearLayout _detailLinearLayout;
		public LinearLayout DetailLinearLayout
		{
			get
			{
				// The view is found once and then cached. It uses the fragment's View, so it works
				// only after OnCreateView has returned a layout.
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
			Title = Resources.GetString(Resource.String.char_menu);
			ActionBarManager.Instance.SetActionBarText(Title);
			return inflater.Inflate(Resource.Layout.Detail, container, false);
		}

		public override async void OnViewCreated(View view, Bundle savedInstanceState)
		{
      base.OnViewCreated(view, savedInstanceState);
		  var dataPathManager = DataManagerFactory.Create<ContentDataManager>();

		  // A County assigned before display skips the load entirely.
		  if (County == null)
				County = await LoadAsync(dataPathManager.GetCountyAsync(SettingsManager.Language, DataSourcePolicy.NetworkPriority));

			// Loading can return null, and the fragment may have lost its view by the time the
			// await finishes. In either case only the loading indicator is hidden.
			if (View == null || County == null)
			{
				AndroidUtils.ShowLoading(false);
				return;
			}

			SetupToolbar();

			// Text size comes from SettingsManager.Fontsize. The non-video and video containers go
			// along so the rich content can place video separately.
			RichTextUserControl.Init(County.Characterization, View.Context, DetailLinearLayout, Color.Black, SettingsManager.Fontsize, NonVideoLayout, VideoLayout);

			AndroidUtils.ShowLoading(false);
		}

		void SetupToolbar()
		{
			ActionBarManager.Instance.SetVisible(Resource.Id.share, true);
			ActionBarManager.Instance.SetVisible(Resource.Id.button_agenda, false);
			ActionBarManager.Instance.SetVisible(Resource.Id.button_filters_map, false);
			// SHARE_URL is a static shared across screens, so it is set here and again on back
			// navigation to point at this county.
			ActionBarManager.SHARE_URL = County.ShareUrl;
		}

		public override void OnBackNavigation()
		{
			// Coming back to this fragment restores its toolbar buttons and share URL, which
			// another screen may have changed.
			base.OnBackNavigation();
			SetupToolbar();
		}

	}
}
