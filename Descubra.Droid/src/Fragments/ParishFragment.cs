/*
 * Shows one parish's rich-text description. It reads the parish id from the arguments, loads the
 * parish online first, and hands the description to RichTextUserControl together with three
 * layouts that are looked up lazily in the view. The toolbar shows the speak button, hides share
 * and notification, and puts the parish share link into the static SHARE_URL.
 */
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Data.Domain;
using Descubra.Droid.Managers;
using Descubra.Droid.UserControls;
using Descubra.Droid.Utils;

namespace Descubra.Droid.Fragments
{
    using Descubra.Core.Managers;

    public class ParishFragment : ExtFragment   {
        private int _parisheId;
        private LinearLayout _detailLinearLayout;
        private View _nonVideoLayout;
        private ViewGroup _videoLayout;

        /// <summary>
        /// Null until the load finishes; SetupToolbar reads its ShareUrl, which is why SetupToolbar
        /// runs only after the null check.
        /// </summary>
        public ParishDetail Parish { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);            
            this.Title = this.Resources.GetString(Resource.String.parish);
            ActionBarManager.Instance.SetActionBarText(this.Title);
            this._parisheId = this.Arguments.GetInt("ParisheId");
            return inflater.Inflate(Resource.Layout.parish, container, false);
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            this.Parish = await LoadAsync(dataManager.GetParishAsync(this._parisheId, SettingsManager.Language, DataSourcePolicy.UseOnlineFirst));
            if (this.View == null || this.Parish == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }
            this.SetupToolbar();
            
            // Unlike the eatery screen, this passes both the non-video and video layouts.
            RichTextUserControl.Init(this.Parish.Description, this.View.Context, this.DetailLinearLayout, Color.Black, SettingsManager.Fontsize, this.NonVideoLayout, this.VideoLayout);
            AndroidUtils.ShowLoading(false);
        }

        private void SetupToolbar()
        {
            ActionBarManager.Instance.SetVisible(Resource.Id.speakButton, true );
            ActionBarManager.Instance.SetVisible(Resource.Id.share, false );
            ActionBarManager.Instance.SetVisible(Resource.Id.partNotificationButton, false );
            ActionBarManager.SHARE_URL = this.Parish.ShareUrl;
        }

        /// <summary>
        /// Repeats SetupToolbar so SHARE_URL points at this parish again after another screen has
        /// set it.
        /// </summary>
        public override void OnBackNavigation()
        {
            base.OnBackNavigation();

            this.SetupToolbar();
        }

        /// <summary>
        /// Looked up on first read and cached in _detailLinearLayout; View must exist at that first
        /// read.
        /// </summary>
        public LinearLayout DetailLinearLayout
        {
            get
            {
                return this._detailLinearLayout ?? (this._detailLinearLayout = View.FindViewById<LinearLayout>(Resource.Id.parishDetailLinearLayout));
            }
        }

        public View NonVideoLayout
        {
            get
            {
                return this._nonVideoLayout ?? (this._nonVideoLayout = View.FindViewById<View>(Resource.Id.nonVideoLayout));
            }
        }

        public ViewGroup VideoLayout
        {
            get
            {
                return this._videoLayout ?? (this._videoLayout = View.FindViewById<ViewGroup>(Resource.Id.videoLayout));
            }
        }
    }
}
