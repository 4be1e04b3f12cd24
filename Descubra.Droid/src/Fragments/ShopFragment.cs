/*
 * Lists the shops of one parish in a RecyclerView, in the same way the activity list works. The
 * parish id comes from the "ParisheId" argument. OnViewCreated awaits the shops for the current
 * language and shows them, or a "no information" text when there are none. Tapping a row switches
 * ScreenManager to the shop detail screen with the tapped shop's ids. It reuses the activity list
 * layout and its view ids.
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
using Descubra.Droid.Utils;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using Descubra.Droid.Model;
using Exception = System.Exception;

namespace Descubra.Droid.Fragments
{
    public class ShopFragment : ExtFragment
    {
        #region Private Members
        private int _parisheId;
        /// <summary>
        /// The loaded list is kept so that ItemClick can turn a row index back into a Shop.
        /// </summary>
        private IList<Shop> _shopping;
        private RecyclerView shopList;
        private ShopAdapter shopAdapter;
        private RecyclerView.LayoutManager shopLayoutManager;

        #endregion

        #region Public Methods & Overrides

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);
            Title = Resources.GetString(Resource.String.menu_shoppings);
            ActionBarManager.Instance.SetActionBarText(Title);

            _parisheId = Arguments.GetInt("ParisheId");

            // ActivityFragment inflates this same layout, which is why the ids below are named
            // ActivityList and tvEmpty.
            return inflater.Inflate(Resource.Layout.ActivityListLayout, container, false);
        }

        public async override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The toolbar is set before loading because it needs no loaded data.
            SetupToolbar();

            var dataManager = Lorvolia.SD.PCL.Core.Management.DataManagerFactory.Create<ContentDataManager>();
            _shopping = await LoadAsync(dataManager.GetShoppingAsync(_parisheId, SettingsManager.Language));
            // View is null if the view was destroyed during the wait, and a null list also ends
            // here.
            if (View == null || _shopping == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }

            shopList = view.FindViewById<RecyclerView>(Resource.Id.ActivityList);
            var tvEmpty = view.FindViewById<TextView>(Resource.Id.tvEmpty);

            // An empty result hides the list and shows the "no information" text instead; a null
            // result has already returned above.
            if (_shopping.Count > 0)
            {
                // The layout manager, divider and adapter are only attached when shops exist.
                shopLayoutManager = new LinearLayoutManager(Activity);
                shopList.SetLayoutManager(shopLayoutManager);

                shopList.AddItemDecoration(new DividerItemDecoration(Activity));

                // ToList gives the adapter a copy in the same order as _shopping, so the index the
                // adapter reports can be used as an index into _shopping in ItemClick.
                shopAdapter = new ShopAdapter(_shopping.ToList());
                shopAdapter.ItemClick += ItemClick;

                shopList.SetAdapter(shopAdapter);

                shopList.Visibility = ViewStates.Visible;
                tvEmpty.Visibility = ViewStates.Gone;
            }
            else
            {
                shopList.Visibility = ViewStates.Gone;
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
            // For example, with four shops, tapping the last row gives e = 3, which reads
            // _shopping[3].
            Shop item = _shopping[e];

            ChangeScreenEventArgs args = new ChangeScreenEventArgs();
            args.Screen = "SCREEN_SHOP";
            args.ShopId = item.Id;
            // The shop's own Parish is sent rather than _parisheId. These are the ids
            // ShopDetailsFragment reads as "ShopId" and "ParisheId".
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
            // This is reapplied on return, because the detail screens turn the back button on in
            // the shared action bar.
            base.OnBackNavigation();
            SetupToolbar();
        }

        #endregion


    }
}
