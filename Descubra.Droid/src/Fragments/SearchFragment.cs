/*
 * Free-text search screen: the search button or the keyboard's Done action sends the typed text to
 * the content service. The results are shown in a RecyclerView through SearchAdapter. Tapping a
 * result opens a screen chosen by the item's NodeType. The item is looked up by its position in
 * _searchResultItems, the list the current adapter was built from.
 */
using System.Collections.Generic;
using System.Linq;

using Android.Support.V7.Widget;

using Descubra.Droid.Adapters;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.Utils;

using Descubra.Core.Services;

using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Descubra.Data.Domain;

using Lorvolia.SD.PCL.Core.Management;

using System;


namespace Descubra.Droid.Fragments
{
	public  class SearchFragment : ExtFragment
	{
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			Descubra.Droid.Utils.AndroidUtils.ShowLoading(true);

			Title = Resources.GetString(Resource.String.search);
			ActionBarManager.Instance.SetActionBarText(Title);

			return inflater.Inflate(Resource.Layout.SearchFragment, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
		
			base.OnViewCreated(view, savedInstanceState);

			// Set toolbars
			SetupToolbar();

			// The view exists from this point on, so the lazy view properties can be used.
			SearchButton.Click += SearchFragment_Click;
			SearchEditText.EditorAction += SearchFragment_EditorAction;		

			AndroidUtils.ShowLoading(false);
		}
		void SearchFragment_EditorAction (object sender, TextView.EditorActionEventArgs evt)
		{
			// Only the Done action starts a search. It passes null sender and args, which
			// SearchFragment_Click does not read.
			if(evt.ActionId == Android.Views.InputMethods.ImeAction.Done)
			{
				SearchFragment_Click(null, null);
			}
		}

		async void SearchFragment_Click (object sender, EventArgs e)
		{
			// Empty text is ignored. The text is not trimmed, so a query made only of spaces still
			// runs.
			if(SearchEditText.Text != "")
			{
				// The keyboard is hidden before the query so the results are not covered.
				AndroidUtils.ShowLoading(true);

				((InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(SearchEditText.WindowToken, HideSoftInputFlags.None);

				var service = ServiceFactory.Create <ContentService>();

				// The service query uses the current language setting, so results follow the
				// language the user picked. A failed search keeps the previous results.
				_searchResultItems = await LoadAsync(service.SearchAsync(SearchEditText.Text, SettingsManager.Language)) ?? _searchResultItems;
				// The view may be gone after the await. Null results with no earlier results also
				// stop here.
				if (View == null || _searchResultItems == null)
				{
					AndroidUtils.ShowLoading(false);
					return;
				}

				// A new layout manager is attached on every search.
				searchLayoutManager = new LinearLayoutManager(Activity);
				SearchList.SetLayoutManager (searchLayoutManager);
				// divider line under items, added with the first results only
				if (searchAdapter == null)
					SearchList.AddItemDecoration(new DividerItemDecoration (Activity));

				// set adapter
				searchAdapter = new SearchAdapter (_searchResultItems.ToList ());
				// Each search creates a new adapter and subscribes ItemClick to it. The previous
				// adapter is dropped with its subscription.
				searchAdapter.ItemClick += ItemClick;
				SearchList.SetAdapter (searchAdapter);

				AndroidUtils.ShowLoading(false);
			}
		}

		private void ItemClick (object sender, int e)
		{
		    // The position e indexes _searchResultItems because the adapter was built from a copy
		    // of it in the same order.
		    var item = _searchResultItems[e];
			switch (item.NodeType)
			{
				case NodeType.Map:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_INTERESTPOINT",
						InterestPointId = item.Id
					});
					break;
				// County and Informations results open screens without an id. Node types not
				// listed here do nothing.
				case NodeType.County:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_HISTORY"
					});
					break;
				case NodeType.Parish:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_PARISH",
						ParisheId = item.Id
					});
					break;
				case NodeType.Eatery:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_EATERY_DETAILS",
						EateryId = item.Id,
                		ParisheId = 0
					});
					break;
				case NodeType.Inn:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_INNS_DETAILS",
						InnId = item.Id,
                		ParisheId = 0
					});
					break;
				case NodeType.AgendaEvent:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_AGENDA_DETAILS" ,
						AgendaEventId = item.Id
					});
					break;
				case NodeType.GalleryImage:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_GALLERY_DETAILS",
						ImageId = item.Id
					});
					break;
				case NodeType.Informations:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_INFORMATION"
					});
					break;
				case NodeType.Highlight:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_HIGHLIGHT",
						Id = item.Id
					});
					break;
				case NodeType.Activity:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_ACTIVITY",
						ActivityId = item.Id,
						ParisheId = 0
					});
					break;
				case NodeType.Shop:
					ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
					{
						Screen = "SCREEN_SHOP",
						ShopId = item.Id,
						ParisheId = 0
					});
					break;
			}
		}

		/// <summary>
		/// The search screen hides all three toolbar actions.
		/// </summary>
		private void SetupToolbar()
		{
			ActionBarManager.Instance.SetVisible(Resource.Id.action_search, false);
			ActionBarManager.Instance.SetVisible(Resource.Id.action_map, false);
			ActionBarManager.Instance.SetVisible(Resource.Id.button_filters_map, false);
		}

		public override void OnBackNavigation()
		{
			base.OnBackNavigation();

			SetupToolbar();
		}

		/// <summary>
		/// The views are looked up on first access and cached after that. View must already exist.
		/// </summary>
		public EditText SearchEditText
		{
			get { return _searchEditText ?? (_searchEditText = View.FindViewById<EditText>(Resource.Id.fragmentContentSearch_editText)); }
		}
		public Button SearchButton
		{
			get { return _searchButton ?? (_searchButton = View.FindViewById<Button>(Resource.Id.fragmentContentSearch_searchButton)); }
		}
		public RecyclerView SearchList
		{
			get { return _searchList ?? (_searchList = View.FindViewById<RecyclerView>(Resource.Id.fragmentSearch_list)); }
		}

		/// <summary>
		/// The last successful result set, kept when a later search fails.
		/// </summary>
		private IList<SearchResultItem> _searchResultItems;
		SearchAdapter searchAdapter;
		private RecyclerView.LayoutManager searchLayoutManager;
		private EditText _searchEditText;
		private Button _searchButton;
		private RecyclerView _searchList;
	}
}
