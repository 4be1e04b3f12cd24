/*
 * Lists the eateries of one parish. OnCreateView sets the title and reads the parish id.
 * OnViewCreated then hides three action bar buttons, loads the eateries online first, and either
 * binds them to a RecyclerView or shows an empty-list message. Tapping a row opens the eatery
 * details screen for that row's eatery.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using Android.App;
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
    public class EateryFragment : ExtFragment
    {
        private int _parisheId;
        /// <summary>
        /// Kept as loaded; ItemClick indexes into it with the adapter position, so its order must
        /// match the adapter's list.
        /// </summary>
        private IList<Eatery> _eateries;

        private RecyclerView eateryList;
        private EateryAdapter eateryAdapter;
        private RecyclerView.LayoutManager eateryLayoutManager;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);
            this.Title = this.Resources.GetString(Resource.String.eateries);
            ActionBarManager.Instance.SetActionBarText(this.Title);
            this._parisheId = this.Arguments.GetInt("ParisheId");
            return inflater.Inflate(Resource.Layout.eateries, container, false);
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.SetupToolbar();
            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            this._eateries = await LoadAsync(dataManager.GetEateriesAsync(this._parisheId, SettingsManager.Language, DataSourcePolicy.UseOnlineFirst));
            // A null list means the view was torn down or the load failed, in which case LoadAsync
            // has already shown its dialog. An empty list is handled below instead.
            if (this.View == null || this._eateries == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }
            this.eateryList = View.FindViewById<RecyclerView>(Resource.Id.eateryListView);
            var noRestTv = View.FindViewById<TextView>(Resource.Id.tv_no_eateries);
            if (this._eateries.Count > 0)
            {
                eateryLayoutManager = new LinearLayoutManager(this.Activity);
                eateryList.SetLayoutManager(eateryLayoutManager);
                eateryList.AddItemDecoration(new DividerItemDecoration(this.Activity));
                // The adapter gets a ToList copy in the same order, which keeps its positions
                // aligned with _eateries.
                eateryAdapter = new EateryAdapter(_eateries.ToList());
                this.eateryAdapter.ItemClick += this.ItemClick;
                this.eateryList.SetAdapter(this.eateryAdapter);
                eateryList.Visibility = ViewStates.Visible;
                noRestTv.Visibility = ViewStates.Gone;
            }
            else
            {
                this.eateryList.Visibility = ViewStates.Gone;
                noRestTv.Visibility = ViewStates.Visible;
                noRestTv.Text = this.Resources.GetString(Resource.String.no_eateries);
                noRestTv.Typeface = AndroidUtils.GetHelvetica(Application.Context, false);
            }
            AndroidUtils.ShowLoading(false);
        }

        private void ItemClick(object sender, int e)
        {
            var eatery = this._eateries[e];
            // ParisheId comes from the tapped eatery's own Parish value, not from _parisheId.
            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs() { Screen = "SCREEN_EATERY_DETAILS", EateryId = eatery.Id, ParisheId = eatery.Parish });
        }

        void SetupToolbar()
        {
            ActionBarManager.Instance.SetVisible(Resource.Id.speakButton, false );
            ActionBarManager.Instance.SetVisible(Resource.Id.share, false );
            ActionBarManager.Instance.SetVisible(Resource.Id.partNotificationButton, false );
        }

        /// <summary>
        /// Calls SetupToolbar again so the speak, share and notification buttons are hidden when
        /// back navigation returns here; EateryDetailsFragment turns the speak button on.
        /// </summary>
        public override void OnBackNavigation()
        {
            base.OnBackNavigation();

            this.SetupToolbar();
        }
    }
}
