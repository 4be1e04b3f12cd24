/*
 * Lists the inns of one parish with the same flow as the eatery list. OnCreateView sets the title
 * and reads the parish id. OnViewCreated hides three action bar buttons, loads the inns online
 * first, and either binds them to a RecyclerView or shows an empty-list message. Tapping a row
 * opens the inn details screen for that row's inn.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Data.Domain;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.Utils;
using Descubra.Droid.Adapters;
using Android.Support.V7.Widget;

namespace Descubra.Droid.Fragments
{
    public class InnsFragment : ExtFragment
    {
        private int _parisheId;
        /// <summary>
        /// Kept as loaded; ItemClick indexes into it with the adapter position, so its order must
        /// match the adapter's list.
        /// </summary>
        private IList<Inn> _inns;

        private RecyclerView innList;
        private InnAdapter innAdapter;
        private RecyclerView.LayoutManager innLayoutManager;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);            
            this.Title = this.Resources.GetString(Resource.String.inns);
            ActionBarManager.Instance.SetActionBarText(this.Title);
            this._parisheId = this.Arguments.GetInt("ParisheId");
            // Reuses the eateries layout, so the list and empty-message views below are looked up
            // by the eatery view ids.
            return inflater.Inflate(Resource.Layout.eateries, container, false);
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.SetupToolbar();

            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            this._inns = await LoadAsync(dataManager.GetInnsAsync(this._parisheId, SettingsManager.Language, DataSourcePolicy.UseOnlineFirst));
            // Null means the view was torn down or the load failed after LoadAsync showed its
            // dialog. An empty list is handled separately below.
            if (this.View == null || this._inns == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }
            this.innList = View.FindViewById<RecyclerView>(Resource.Id.eateryListView);
            var noRestTv = View.FindViewById<TextView>(Resource.Id.tv_no_eateries);
            if (this._inns.Count > 0)
            {
                innLayoutManager = new LinearLayoutManager(this.Activity);
                innList.SetLayoutManager(innLayoutManager);
                innList.AddItemDecoration(new DividerItemDecoration(this.Activity));
                // The adapter gets a ToList copy in the same order, so a clicked position maps
                // straight back into _inns.
                this.innAdapter = new InnAdapter(_inns.ToList());
                this.innAdapter.ItemClick += this.ItemClick;
                this.innList.SetAdapter(this.innAdapter);
                innList.Visibility = ViewStates.Visible;
                noRestTv.Visibility = ViewStates.Gone;
            }
            else
            {
                this.innList.Visibility = ViewStates.Gone;
                noRestTv.Visibility = ViewStates.Visible;
                // The empty message is the no_eateries string, the same one the eatery list shows.
                noRestTv.Text = this.Resources.GetString(Resource.String.no_eateries);
                noRestTv.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, false);
            }
            AndroidUtils.ShowLoading(false);
        }

        private void ItemClick(object sender, int e)
        {
            var innDetail = this._inns[e];
            // ParisheId comes from the tapped inn's own Parish value, not from _parisheId.
            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs()
            {
                Screen = "SCREEN_INNS_DETAILS",
                InnId = innDetail.Id,
                ParisheId = innDetail.Parish
            });
        }

        void SetupToolbar()
        {
            ActionBarManager.Instance.SetVisible(Resource.Id.speakButton, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.share, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.partNotificationButton, false);
        }

        /// <summary>
        /// Calls SetupToolbar again so the three buttons are hidden again when back navigation
        /// returns here.
        /// </summary>
        public override void OnBackNavigation()
        {
            base.OnBackNavigation();

            this.SetupToolbar();
        }
    }
}
