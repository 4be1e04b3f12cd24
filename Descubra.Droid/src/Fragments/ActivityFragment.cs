/*
 * Lists the activities of one parish. The parish id comes from the "ParisheId" argument, and
 * OnViewCreated awaits the list for the current language and binds it to a RecyclerView, or shows
 * a "no information" text when it is empty. Tapping a row looks the item up by its index in the
 * loaded list and asks ScreenManager to switch to the activity detail screen with that item's ids.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Data.Domain;
using Descubra.Droid.Adapters;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.Utils;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using Exception = System.Exception;

namespace Descubra.Droid.Fragments
{
    public class ActivityFragment : ExtFragment
    {
        #region Private Members
        private int _parisheId;
        /// <summary>
        /// The list is kept after loading so that ItemClick can map a row index back to an
        /// Activity.
        /// </summary>
        private IList<Activity> _activities;
        private RecyclerView activityList;
        private ActivityAdapter activityAdapter;
        private RecyclerView.LayoutManager activityLayoutManager;

        #endregion

        #region Public Methods & Overrides

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            Utils.AndroidUtils.ShowLoading(true);
            Title = Resources.GetString(Resource.String.menu_activities);
            ActionBarManager.Instance.SetActionBarText(Title);

            _parisheId = Arguments.GetInt("ParisheId");

            // ActivityListLayout is also inflated by ShopFragment and holds the RecyclerView and
            // the empty-text view.
            return inflater.Inflate(Resource.Layout.ActivityListLayout, container, false);
        }

        public async override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The toolbar is set before loading because it depends on no loaded data.
            SetupToolbar();

            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            _activities = await LoadAsync(dataManager.GetActivitiesAsync(_parisheId, SettingsManager.Language));
            // View is null when the view was destroyed during the wait. A null list also ends
            // here, with only the loading indicator hidden.
            if (View == null || _activities == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }

            activityList = view.FindViewById<RecyclerView>(Resource.Id.ActivityList);
            var tvEmpty = view.FindViewById<TextView>(Resource.Id.tvEmpty);

            // With no activities the list is hidden and a localized "no information" message is
            // shown; a null result has already returned above.
            if (_activities.Count > 0)
            {
                // The layout manager, divider and adapter are only attached when there are rows,
                // so an empty result never gets an adapter.
                activityLayoutManager = new LinearLayoutManager(Activity);
                activityList.SetLayoutManager(activityLayoutManager);

                activityList.AddItemDecoration(new Utils.DividerItemDecoration(Activity));

                // ToList gives the adapter a copy in the same order as _activities, so the int it
                // reports can be used as an index into _activities in ItemClick.
                activityAdapter = new ActivityAdapter(_activities.ToList());
                activityAdapter.ItemClick += ItemClick;

                activityList.SetAdapter(activityAdapter);

                activityList.Visibility = ViewStates.Visible;
                tvEmpty.Visibility = ViewStates.Gone;
            }
            else
            {
                activityList.Visibility = ViewStates.Gone;
                tvEmpty.Visibility = ViewStates.Visible;
                tvEmpty.Text = Resources.GetString(Resource.String.NoInformationAvailable);
                tvEmpty.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, false);
            }

            AndroidUtils.ShowLoading(false);
        }

         #endregion

        #region Events

        private void ItemClick(object sender, int e)
        {
            // The int argument is used as a row index. For example, with three activities, tapping
            // the second row gives e = 1, which reads _activities[1].
            Activity item = _activities[e];

            ChangeScreenEventArgs args = new ChangeScreenEventArgs();
            args.Screen = "SCREEN_ACTIVITY";
            args.ActivityId = item.Id;
            // The item's own Parish is sent, not _parisheId. These are the two ids
            // ActivityDetailsFragment reads as its "ActivityId" and "ParisheId" arguments.
            args.ParisheId = item.Parish;

            ScreenManager.Instance.ChangeScreen(args);
        }

        #endregion

        #region Private & Protected Members

        private void SetupToolbar()
        {
            // On the list screen the back, menu and share buttons are all hidden.
            ActionBarManager.Instance.SetVisible(Resource.Id.imgBackButton, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.imgMenu, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.share, false);
        }

        public override void OnBackNavigation()
        {
            // This is reapplied on return, because the detail screens make the back button visible
            // on the same shared action bar.
            base.OnBackNavigation();
            SetupToolbar();
        }

        #endregion


    }
}
