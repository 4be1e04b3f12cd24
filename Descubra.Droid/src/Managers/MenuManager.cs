/*
 * Builds and runs the app's navigation drawer, a RecyclerView of menu rows that is swapped in
 * place between a home menu and several submenus, and turns taps on rows into screen changes.
 * Setup must run first to store the activity, resources and saved state. Init then finds the
 * drawer views, builds the home list through RefreshSettingsMenu, sends the adapter's clicks to
 * SelectItem and fills the social bar. SelectItem either replaces the adapter's list with a
 * submenu from one of the Get methods, or asks ScreenManager to show a screen and then closes the
 * drawer. The drawer, the adapter and MenuItems are shared state that these methods read and
 * replace.
 */
using Android.App;
using Activity = Android.App.Activity;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Net;
using Descubra.Data.Domain;
using System;
using System.Collections.Generic;
using Descubra.Core.Managers;
using Descubra.Droid.Adapters;
using Descubra.Droid.Utils;
using Descubra.Data;

namespace Descubra.Droid.Managers
{
    public class MenuManager
    {
        /// <summary>
        /// Chooses which list GetParishes builds. Eatery, Inn, Activity and Shop each pair a
        /// category row on the home menu, such as ParishesInnsView, with the per-parish Path its
        /// rows open, such as ParishInnsView. Parish lists the plain parish pages.
        /// </summary>
        private enum ParishType
        {
            Parish,
            Eatery,
            Inn,
            Activity,
            Shop
        }

        /// <summary>
        /// Backing field for Instance, created lazily; syncRoot is the object locked while it is
        /// created.
        /// </summary>
        private static volatile MenuManager instance;
        private static object syncRoot = new Object();

        /// <summary>
        /// Public so other code can reach the drawer; SelectItem closes it after a leaf row is
        /// tapped, and Click opens or closes it.
        /// </summary>
        public DrawerLayout _drawer;
        private RecyclerView _drawerList;
        private HomeScreenMenuAdapter _homeScreenMenuAdapter;
        RecyclerView.LayoutManager menuLayoutManager;
        private Activity _activity;
        private Resources _resources;
        /// <summary>
        /// Used only by Init to tell a fresh start (null) from a restore; on a fresh start Init
        /// opens the sponsor screen.
        /// </summary>
        private Bundle _savedInstanceState;

        /// <summary>
        /// Returns the shared manager and creates it under the lock when none exists yet. There are
        /// no constructor arguments, so callers configure it through Setup.
        /// </summary>
        public static MenuManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        instance = new MenuManager();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Home menu built by RefreshSettingsMenu; the BackView row puts this same list object back
        /// into the adapter.
        /// </summary>
        public List<MenuItem> MenuItems { get; set; }

        /// <summary>
        /// Optional extra categories. For each Shopping or Activities entry, RefreshSettingsMenu
        /// adds a row in this list's order; it ignores other types and a null or empty list.
        /// </summary>
        public IList<MenuItemServiceModel> DynamicMenuItems { get; set; }

        /// <summary>
        /// Must be set before a parish submenu is opened, because GetParishes iterates it to build
        /// one row per parish.
        /// </summary>
        public IList<Parish> Parishes { get; set; }
        /// <summary>
        /// Must be set before Init, which iterates it without a null check to fill the social bar.
        /// </summary>
        public IList<SocialNetwork> SocialNetworks { get; set; }

        /// <summary>
        /// Stores the context that every other method reads. Call it before RefreshSettingsMenu,
        /// Init or any Get method, since they all resolve titles and icons through these fields.
        /// </summary>
        public void Setup(Activity activity, Resources resources, Bundle savedInstanceState)
        {
            _activity = activity;
            _resources = resources;
            _savedInstanceState = savedInstanceState;
        }

        /// <summary>
        /// Rebuilds the home menu into a new list: eight fixed rows, then one row per Shopping or
        /// Activities entry in DynamicMenuItems, then Agenda, Information and Settings last. For
        /// example, DynamicMenuItems holding Activities then Shopping gives 8 + 2 + 3 = 13 rows,
        /// with Activities before Shopping. A duplicated type adds a duplicate row. Icons are
        /// looked up by drawable name in the activity's package.
        /// </summary>
        public void RefreshSettingsMenu()
        {
            MenuItems = new List<MenuItem>
            {
                new MenuItem
                {
                    // SelectItem refuses rows marked OnlineOnly while OfflineManager reports
                    // offline mode. Rows marked HasChildren open a submenu, so the drawer stays
                    // open after they are tapped.
                    Title = _resources.GetString(Resource.String.menu_search),
                    Path = "SearchView",
                    Image = _resources.GetIdentifier("icon0", "drawable", _activity.PackageName),
                    OnlineOnly = true
                },
                new MenuItem
                {
                    Title = _resources.GetString(Resource.String.menu_highlights),
                    Path = "HighlightsView",
                    Image = _resources.GetIdentifier("highlights", "drawable", _activity.PackageName)
                },
                new MenuItem
                {
                    Title = _resources.GetString(Resource.String.menu_map),
                    Path = "MapView",
                    Image = _resources.GetIdentifier("icon1", "drawable", _activity.PackageName),
                    OnlineOnly = true
                },
                new MenuItem
                {
                    Title = _resources.GetString(Resource.String.menu_gallery),
                    Path = "GalleryView",
                    Image = _resources.GetIdentifier("icon7", "drawable", _activity.PackageName)
                },
                new MenuItem
                {
                    Title = _resources.GetString(Resource.String.menu_counties),
                    Path = "CountyView",
                    Image = _resources.GetIdentifier("icon2", "drawable", _activity.PackageName),
                    HasChildren = true
                },
                new MenuItem
                {
                    Title = _resources.GetString(Resource.String.menu_parishes),
                    Path = "ParishesView",
                    Image = _resources.GetIdentifier("icon3", "drawable", _activity.PackageName),
                    HasChildren = true
                },
                new MenuItem
                {
                    Title = _resources.GetString(Resource.String.menu_eateries),
                    Path = "ParishesEateriesView",
                    Image = _resources.GetIdentifier("icon4", "drawable", _activity.PackageName),
                    HasChildren = true
                },
                new MenuItem
                {
                    Title = _resources.GetString(Resource.String.menu_inns),
                    Path = "ParishesInnsView",
                    Image = _resources.GetIdentifier("icon5", "drawable", _activity.PackageName),
                    HasChildren = true
                }
            };

            // An exception while reading the dynamic entries is swallowed. Rows already added
            // stay, later entries are skipped, and the trailing Agenda, Information and Settings
            // rows are still appended.
            try
            {
                if (DynamicMenuItems != null &&
                    DynamicMenuItems.Count > 0)
                {
                    foreach (var dynamicMenuItem in DynamicMenuItems)
                    {
                        // Only Shopping and Activities produce rows; any other type is passed
                        // over.
                        switch (dynamicMenuItem.Type)
                        {
                            case MenuItemType.Shopping: 
                                MenuItems.Add(new MenuItem
                                {
                                    Title = _resources.GetString(Resource.String.menu_shoppings),
                                    Path = "ParishesShoppingView",
                                    Image = _resources.GetIdentifier("icon18", "drawable", _activity.PackageName),
                                    HasChildren = true
                                });
                                break;
                            case MenuItemType.Activities:
                                MenuItems.Add(new MenuItem
                                {
                                    Title = _resources.GetString(Resource.String.menu_activities),
                                    Path = "ParishesActivitiesView",
                                    Image = _resources.GetIdentifier("icon17", "drawable", _activity.PackageName),
                                    HasChildren = true
                                });
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
                
            MenuItems.Add(new MenuItem
            {
                Title = _resources.GetString(Resource.String.menu_agenda),
                Path = "AgendaView",
                Image = _resources.GetIdentifier("icon6", "drawable", _activity.PackageName)
            });
            MenuItems.Add(new MenuItem
            {
                Title = _resources.GetString(Resource.String.menu_information),
                Path = "InformationView",
                Image = _resources.GetIdentifier("icon8", "drawable", _activity.PackageName)
            });
            // Settings is marked HasChildren because selecting it swaps in the settings submenu
            // instead of opening a screen.
            MenuItems.Add(new MenuItem
                {
                    Title = _resources.GetString(Resource.String.menu_settings),
                    Path = "SettingsView",
                    Image = _resources.GetIdentifier("icon9", "drawable", _activity.PackageName),
                    HasChildren = true
                });
        }

        /// <summary>
        /// Requires Setup to have run and the activity's layout to contain drawer_layout,
        /// left_drawer, left_drawer_container and social_bar. SocialNetworks must be non-null.
        /// </summary>
        public void Init()
        {
            // set a custom shadow that overlays the main content when the drawer opens
            _drawer = _activity.FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            _drawer.SetDrawerShadow(Resource.Drawable.drawer_shadow, (int)GravityFlags.Start);
            // set up the drawer's list view with items and click listener
            _drawerList = _activity.FindViewById<RecyclerView>(Resource.Id.left_drawer);

            // A vertical LinearLayoutManager stacks the rows as a plain list; the RecyclerView
            // cannot lay out anything until it has a layout manager.
            menuLayoutManager = new LinearLayoutManager(_activity);
            _drawerList.SetLayoutManager(menuLayoutManager);
            _drawerList.AddItemDecoration(new DividerItemDecoration(_activity));

            // The home list must exist before the adapter is created, because the adapter is
            // handed MenuItems directly.
            RefreshSettingsMenu();
            _homeScreenMenuAdapter = new HomeScreenMenuAdapter(this.MenuItems);
            // The position passed on click indexes whatever list the adapter holds at that moment,
            // which may be a submenu rather than MenuItems.
            _homeScreenMenuAdapter.ItemClick += delegate(object sender, int position)
                                                    {
                                                        SelectItem(sender, position);
                                                    };

            _drawerList.SetAdapter(_homeScreenMenuAdapter);

            var socialBar = _activity.FindViewById<Descubra.Droid.UserControls.SocialBarView>(Resource.Id.social_bar);
            socialBar.Init();

            // The foreach variable is scoped to each iteration, so every button's closure opens
            // its own network's Url through an ActionView intent.
            foreach (var socialNetwork in SocialNetworks)
            {
                socialBar.AddButton(socialBar.CreateSocialButton(() =>
                    {
                        var uri = Android.Net.Uri.Parse(socialNetwork.Url);
                        var intent = new Intent(Intent.ActionView, uri);
                        _activity.StartActivity(intent);
                    }, socialNetwork));
            }

            // A non-null saved state means the activity is being restored, so the sponsor screen
            // is shown only on a fresh start. SelectItem treats -1 as that request.
            if (_savedInstanceState == null)
            {
                SelectItem(null, -1);
            }
        }

        /// <summary>
        /// Swaps the settings submenu into the adapter and redraws it. The drawer stays open
        /// because SelectItem closes it only for rows without children.
        /// </summary>
        public void SetSettingsMenu()
        {
            this._homeScreenMenuAdapter.Items = GetSettingsMenu();
            this._homeScreenMenuAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Turns a tap into either a list swap or a screen change. Position -1 asks for the sponsor
        /// screen; any other value indexes the adapter's current list. OnlineOnly rows are rejected
        /// in offline mode with a dialog, and the drawer stays open. Category paths such as
        /// CountyView or ParishesEateriesView replace the list. Per-parish paths pass
        /// item.PathParameter to ScreenManager as ParisheId, so an "All" row sends 0. A path with
        /// no case does nothing apart from the drawer check at the end.
        /// </summary>
        private void SelectItem(object sender, int position)
        {
            if (position == -1)
            {
                ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_SPONSOR" });
                return;
            }

            // Precondition: position is a valid index into the adapter's current Items.
            var item = this._homeScreenMenuAdapter.Items[position];

            if (item.OnlineOnly && OfflineManager.Instance.OfflineMode)
            {
                AndroidUtils.ShowOnlineOnlyDialog();
                return;
            }

            switch (item.Path)
            {
                case "SearchView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_SEARCH" });
                    break;
                case "HighlightsView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_HIGHLIGHTS" });
                    break;
                case "MapView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_MAP" });
                    break;

                // COUNTIES
                case "CountyView":
                    // The county submenu replaces the list; NotifyDataSetChanged is what makes the
                    // RecyclerView redraw with the new rows.
                    this._homeScreenMenuAdapter.Items = GetCountyMenu();
                    this._homeScreenMenuAdapter.NotifyDataSetChanged();
                    break; 

                // PARISHES
                case "ParishesView":
                    this._homeScreenMenuAdapter.Items = GetParishes();
                    this._homeScreenMenuAdapter.NotifyDataSetChanged();
                    break;
                case "ParishView":
                    // PathParameter carries the parish Id that GetParishes set on this row.
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_PARISH", ParisheId = item.PathParameter });
                    break;

                // PARISHES - EATERIES
                case "ParishesEateriesView":
                    this._homeScreenMenuAdapter.Items = GetParishes(ParishType.Eatery);
                    this._homeScreenMenuAdapter.NotifyDataSetChanged();
                    break;
                case "ParishEateriesView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_EATERY", ParisheId = item.PathParameter });
                    break;


                // PARISHES - INNS
                case "ParishesInnsView":
                    this._homeScreenMenuAdapter.Items = GetParishes(ParishType.Inn);
                    this._homeScreenMenuAdapter.NotifyDataSetChanged();
                    break;
                case "ParishInnsView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_INNS", ParisheId = item.PathParameter });
                    break;

                // PARISHES - ACTIVITIES
                case "ParishesActivitiesView":
                    this._homeScreenMenuAdapter.Items = GetParishes(ParishType.Activity);
                    this._homeScreenMenuAdapter.NotifyDataSetChanged();
                    break;
                case "ParishActivitiesView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_ACTIVITIES", ParisheId = item.PathParameter });
                    break;

                // PARISHES - SHOPPING
                case "ParishesShoppingView":
                    this._homeScreenMenuAdapter.Items = GetParishes(ParishType.Shop);
                    this._homeScreenMenuAdapter.NotifyDataSetChanged();
                    break;
                case "ParishShoppingView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_SHOPPING", ParisheId = item.PathParameter });
                    break;
                case "AgendaView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_AGENDA" });
                    break;
                case "HistoryView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_HISTORY" });
                    break;
                case "CharacterizationView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_CHARACTERIZATION" });
                    break;
                case "GalleryView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_GALLERY" });
                    break;
                case "InformationView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_INFORMATION" });
                    break;
                case "SettingsView":
                    SetSettingsMenu();
                    break;
                case "FontSizeView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_FONTSIZE" });
                    break;
                case "LanguageView":
                    ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_LANGUAGE" });
                    break;
                    case "OfflineModeView":
                        ScreenManager.Instance.ChangeScreen(new Model.ChangeScreenEventArgs { Screen = "SCREEN_OFFLINE_MODE" });     
                        break;
                case "BackView":
                    // Restores the home list. Because GetHomeMenu returns MenuItems itself, a
                    // RefreshSettingsMenu run while a submenu was shown takes effect here.
                    this._homeScreenMenuAdapter.Items = GetHomeMenu();
                    this._homeScreenMenuAdapter.NotifyDataSetChanged();
                    break;
            }

            // Rows that open a submenu, and the Back row, keep the drawer open so the user can
            // keep navigating. Every other path, handled or not, closes it. Rows rejected as
            // offline return earlier and never reach this.
            if (!item.HasChildren && item.Path != "BackView")
            {
                _drawer.CloseDrawers();
            }
        }

        /// <summary>
        /// Returns the MenuItems list object itself, not a copy.
        /// </summary>
        private List<MenuItem> GetHomeMenu()
        {
            return this.MenuItems;
        }

        /// <summary>
        /// Builds a fresh four-row county submenu: Back, Search (OnlineOnly), History and
        /// Characterization, each of which SelectItem maps to a screen.
        /// </summary>
        private List<MenuItem> GetCountyMenu()
        {
            return new List<MenuItem>
            {
                new MenuItem
                {   
                    Title = _resources.GetString(Resource.String.menu_back),
                    Path = "BackView",
                    Image = _resources.GetIdentifier("seta_back", "drawable", _activity.PackageName)
                },
                new MenuItem
                { 
                   Title = _resources.GetString(Resource.String.menu_search),
                   Path = "SearchView",
                   Image = _resources.GetIdentifier("icon0", "drawable", _activity.PackageName),
                   OnlineOnly = true
                },
                new MenuItem
                {
                   Title = _resources.GetString(Resource.String.menu_history),
                   Path = "HistoryView",
                   Image = _resources.GetIdentifier("icon14", "drawable", _activity.PackageName)
                },
                new MenuItem
                {
                   Title = _resources.GetString(Resource.String.menu_characterization),
                   Path = "CharacterizationView",
                   Image = _resources.GetIdentifier("icon2", "drawable", _activity.PackageName)
                }
            };
        }

        /// <summary>
        /// Builds the settings submenu: Back, an optional Language row, Font size and Offline mode,
        /// so it has three or four rows.
        /// </summary>
        private List<MenuItem> GetSettingsMenu()
        {
            var settingsMenu = new List<MenuItem>
            {
                new MenuItem
                {   
                    Title = _resources.GetString(Resource.String.menu_back),
                    Path = "BackView",
                    Image = _resources.GetIdentifier("seta_back", "drawable", _activity.PackageName)
                }
            };

            // The language row is offered only when there is more than one supported language to
            // choose from.
            if (Descubra.Data.Constants.SUPPORTED_LANGUAGES.Count > 1)
            {
                settingsMenu.Add(new MenuItem
                {
                    Title = _resources.GetString(Resource.String.menu_language),
                    Path = "LanguageView",
                    Image = _resources.GetIdentifier("icon15", "drawable", _activity.PackageName)
                });
            }

            settingsMenu.Add(new MenuItem
            {
                Title = _resources.GetString(Resource.String.menu_fontsize),
                Path = "FontSizeView",
                Image = _resources.GetIdentifier("icon16", "drawable", _activity.PackageName)
            });

            settingsMenu.Add(new MenuItem
            {
                Title = _resources.GetString(Resource.String.menu_offline),
                Path = "OfflineModeView",
                Image = _resources.GetIdentifier("offline", "drawable", _activity.PackageName)
            });
            
            return settingsMenu;
        }

        /// <summary>
        /// Builds a parish submenu. Back and Search come first; then, for every type except Parish,
        /// an "All" row with PathParameter 0; then one row per entry in Parishes, using the parish
        /// Title and Id. With three parishes, Eatery gives 3 + 3 = 6 rows and Parish gives 2 + 3 =
        /// 5.
        /// </summary>
        private List<MenuItem> GetParishes(ParishType parishType = ParishType.Parish)
        {
            var items = new List<MenuItem>
            {
                new MenuItem
                {   
                    Title = _resources.GetString(Resource.String.menu_back),
                    Path = "BackView",
                    Image = _resources.GetIdentifier("seta_back", "drawable", _activity.PackageName)
                },
                new MenuItem
                {
                   Title = _resources.GetString(Resource.String.menu_search),
                   Path = "SearchView",
                   Image = _resources.GetIdentifier("icon0", "drawable", _activity.PackageName),
                   OnlineOnly = true
                }
            };

            // The "All" row uses the same Path and icon as the per-parish rows of its type, so
            // SelectItem sends both to the same screen, and only PathParameter 0 tells them apart.
            if (parishType == ParishType.Eatery)
            {
                items.Add(new MenuItem
                    {   
                        Title = _resources.GetString(Resource.String.menu_all),
                        Path = "ParishEateriesView",
                        PathParameter = 0,
                        Image = _resources.GetIdentifier("icon4", "drawable", _activity.PackageName)
                    });
            }
            else if (parishType == ParishType.Inn)
            {
                items.Add(new MenuItem
                    {   
                        Title = _resources.GetString(Resource.String.menu_all),
                        Path = "ParishInnsView",
                        PathParameter = 0,
                        Image = _resources.GetIdentifier("icon5", "drawable", _activity.PackageName)
                    });
            }
            else if (parishType == ParishType.Activity)
            {
                items.Add(new MenuItem
                {
                    Title = _resources.GetString(Resource.String.menu_all),
                    Path = "ParishActivitiesView",
                    PathParameter = 0,
                    Image = _resources.GetIdentifier("icon17", "drawable", _activity.PackageName)
                });
            }
            else if (parishType == ParishType.Shop)
            {
                items.Add(new MenuItem
                    {
                        Title = _resources.GetString(Resource.String.menu_all),
                        Path = "ParishShoppingView",
                        PathParameter = 0,
                        Image = _resources.GetIdentifier("icon18", "drawable", _activity.PackageName)
                    });
            }

            // The switch is repeated for each parish, so every row from one call shares the Path
            // and icon of the chosen type.
            foreach (var parish in this.Parishes)
            {
                switch (parishType)
                {
                    case ParishType.Parish: 
                        items.Add(new MenuItem
                        {   
                            Title = parish.Title,
                            Path = "ParishView",
                            PathParameter = parish.Id,
                            Image = _resources.GetIdentifier("icon3", "drawable", _activity.PackageName)
                       });
                        break;

                    case ParishType.Eatery:
                        items.Add(new MenuItem
                        {   
                            Title = parish.Title,
                            Path = "ParishEateriesView",
                            PathParameter = parish.Id,
                            Image = _resources.GetIdentifier("icon4", "drawable", _activity.PackageName)
                        });
                        break;

                    case ParishType.Inn:
                        items.Add(new MenuItem
                            {   
                                Title = parish.Title,
                                Path = "ParishInnsView",
                                PathParameter = parish.Id,
                                Image = _resources.GetIdentifier("icon5", "drawable", _activity.PackageName)
                            });
                        break;

                    case ParishType.Activity:
                        items.Add(new MenuItem
                        {
                            Title = parish.Title,
                            Path = "ParishActivitiesView",
                            PathParameter = parish.Id,
                            Image = _resources.GetIdentifier("icon17", "drawable", _activity.PackageName)
                        });
                        break;

                    case ParishType.Shop:
                        items.Add(new MenuItem
                        {
                            Title = parish.Title,
                            Path = "ParishShoppingView",
                            PathParameter = parish.Id,
                            Image = _resources.GetIdentifier("icon18", "drawable", _activity.PackageName)
                        });
                        break;
                }
            }

            return items;
        }

        /// <summary>
        /// Toggles the drawer that holds left_drawer_container: it opens the drawer when closed and
        /// closes it when open. Init must have set _drawer first.
        /// </summary>
        public void Click()
        {
            LinearLayout ll = _activity.FindViewById<LinearLayout>(Resource.Id.left_drawer_container);

            if (!this._drawer.IsDrawerOpen(ll))
                this._drawer.OpenDrawer(ll);
            else
                this._drawer.CloseDrawer(ll);
        }
    }
}
