/*
 * Starts the app and hosts its single main screen. The launcher splash screen clears the status
 * bar area, loads settings, finishes offline setup, then fetches social networks, parishes and
 * menu items concurrently. It stores the results on the shared MenuManager and only then opens
 * MainActivity. MainActivity builds the toolbar and drawer toggle and registers itself in
 * AndroidUtils. It then wires the ActionBarManager, ScreenManager and MenuManager singletons,
 * which it drives for options and back navigation. Back presses walk the fragment back stack and
 * keep ScreenManager.CurrentFragment and the action bar title in step with its top entry.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using System;
using System.Linq;
using Android.Support.V4.Widget;
using Android.Util;
using Lorvolia.SD.PCL.Core.Management;
using Descubra.Core.Data;
using Lorvolia.SD.Win8.Data.Enums;
using Descubra.Data.Domain;
using Newtonsoft.Json;
using System.IO;
using Android.Content.Res;
using Descubra.Core.Managers;
using Descubra.Core;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Views.InputMethods;
using Android.Views;
using Newtonsoft.Json.Linq;
using Lorvolia.SD.PCL.Core;
using Descubra.Droid.Utils;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.Fragments;
using Descubra.Droid;
using Descubra.Droid.Adapters;
using Android.Gms.Maps;
using Android.Net;

namespace Descubra.Droid
{
    /// <summary>
    /// NoHistory keeps the splash out of the activity stack, so pressing back in MainActivity
    /// cannot return here.
    /// </summary>
    [Activity(MainLauncher = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        /// <summary>
        /// Being async void, the lifecycle call returns at the first await, and MainActivity starts
        /// only after every await below has completed.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Window.SetStatusBarColor exists only from API level 21, so older devices keep the
            // default status bar. The layout flags let the splash draw underneath it.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutStable);
                Window.SetStatusBarColor(Color.Transparent);
            }

            SetContentView(Resource.Layout.Splash);
            // This static must be set before SettingsManager.Load, because MainActivity later
            // reloads settings from the same value.
            AndroidUtils.RESOURCES = Resources;
            SettingsManager.Load(AndroidUtils.RESOURCES);

            // Offline setup is awaited before any data request is created, so the loads below
            // start only after it has finished.
            await OfflineManager.Instance.SetupAsync();
            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            // The three requests start without being awaited, so they run concurrently. The
            // sequential awaits that follow only order the assignments.
            var socialNetworksTask = dataManager.GetSocialNetworksAsync(DataSourcePolicy.LocalOrRemote);
            var parishesTask = dataManager.GetParishesAsync(SettingsManager.Language, DataSourcePolicy.LocalOrRemote);
            var dynamicMenuItemsTask = dataManager.GetMenuAsync(SettingsManager.Language, DataSourcePolicy.LocalOrRemote);

            // The results go onto the MenuManager singleton before MainActivity starts and calls
            // MenuManager.Setup and Init.
            MenuManager.Instance.SocialNetworks = await socialNetworksTask;
            MenuManager.Instance.Parishes = await parishesTask;
            MenuManager.Instance.DynamicMenuItems = await dynamicMenuItemsTask;
            StartActivity(typeof(MainActivity));
        }
    }

    /// <summary>
    /// Orientation and screen-size changes do not recreate this activity. OnConfigurationChanged
    /// runs instead, and the managers keep the references set in OnCreate.
    /// </summary>
    [Activity(Label = "Teldalia", HardwareAccelerated = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// Kept as a field so OnPostCreate can sync it after state restoration.
        /// </summary>
        MyActionBarDrawerToggle _drawerToggle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            this.SupportActionBar.Title = this.Resources.GetString(Resource.String.app_name);

            // Initialise Variables
            var _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            _drawerToggle = new MyActionBarDrawerToggle(this, _drawerLayout, toolbar, Resource.String.drawer_open, Resource.String.drawer_close);
            // Registering the toggle as the drawer listener lets it follow the drawer's slide and
            // open/close events.
            _drawerLayout.SetDrawerListener(_drawerToggle);

            // The static reference is set before the managers are set up. MenuManager.Setup
            // receives the saved state and must run before Init.
            AndroidUtils.MAINACTIVITY = this;
            ActionBarManager.Instance.Setup(toolbar);
            ScreenManager.Instance.Setup(this);
            MenuManager.Instance.Setup(this, Resources, savedInstanceState);
            MenuManager.Instance.Init();
        }

        #region Options
        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            // This menu holds the share, agenda and map filter items that OnBackPressed hides at
            // the root screen.
            MenuInflater.Inflate(Resource.Menu.MainMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// The three checks are independent. Every path, handled or not, returns the base
        /// implementation's result.
        /// </summary>
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            if (item.ItemId == Resource.Id.share)
            {
                // The share URL is used both as the intent data and as its text extra, and the
                // chooser title comes from a localized string.
                Android.Net.Uri uri = Android.Net.Uri.Parse(ActionBarManager.SHARE_URL);
                var intent = new Intent(Android.Content.Intent.ActionSend, uri);
                intent.SetType("text/plain");
                intent.PutExtra(Android.Content.Intent.ExtraText, ActionBarManager.SHARE_URL);

                StartActivity(Android.Content.Intent.CreateChooser(intent, Resources.GetString(Resource.String.action_share)));

            }

            if (item.ItemId == Resource.Id.button_agenda)
            {
                // The agenda cannot be shown in offline mode, so a dialog appears instead of the
                // screen change.
                if (OfflineManager.Instance.OfflineMode)
                {
                    AndroidUtils.ShowOnlineOnlyDialog();
                }
                else
                {
                    ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs()
                    {
                        Screen = "SCREEN_AGENDA_CALENDAR",
                    });
                }
                
            }

            if (item.ItemId == Resource.Id.button_filters_map)
            {
                ScreenManager.Instance.ShowMapFilters();
            }

            return base.OnOptionsItemSelected(item);
        }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Syncing after restoration makes the toggle's indicator match whether the drawer is
        /// currently open.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            if (_drawerToggle != null)
            {
                _drawerToggle.SyncState();
            }
        }

        /// <summary>
        /// Back is handled in priority order: close an open drawer, then close open map filters,
        /// then settle offline mode, then pop the fragment back stack, and finally fall back to the
        /// default behaviour.
        /// </summary>
        public override void OnBackPressed()
        {
            if (MenuManager.Instance._drawer.IsDrawerOpen((int)GravityFlags.Start))
            {
                MenuManager.Instance._drawer.CloseDrawers();
                return;
            }

            if (ScreenManager.Instance.CurrentFragment is Descubra.Droid.Fragments.MapsFragment)
            {
                MapsFragment mapsFrag = ScreenManager.Instance.CurrentFragment as MapsFragment;
                // With map filters open, back goes to ShowFilters and stops there, leaving the
                // back stack untouched.
                if (mapsFrag.IsFiltersOpen)
                {
                    mapsFrag.ShowFilters();
                    return;
                }       
            }

            //hack to fix this, on this fragment, the back should set offline mode to false
            if (ScreenManager.Instance.CurrentFragment is OfflineModeFragment)
            {
                // With no LastUpdate recorded, offline mode is simply switched off; otherwise the
                // running update is cancelled. Navigation continues in both cases.
                if (OfflineManager.Instance.OfflineMode)
                {
                    if (OfflineManager.Instance.LastUpdate == null)
                    {
                        OfflineManager.Instance.OfflineMode = false;
                    } 
                    else
                    {
                        OfflineManager.Instance.CancelUpdate();
                    }
                }
            }               

            //should stop all webviews by default, this means that for every fragment with a webview you need to cover this method with the webview you wish to stop loading in stopping
            ScreenManager.Instance.StopWebViews();
            // Right-side action bar items are cleared before popping, so the revealed fragment
            // starts without the previous screen's items.
            ActionBarManager.Instance.ClearRightActionBar();

            if (FragmentManager.BackStackEntryCount > 0)
            {
                // After a language change, popping inclusively back to the entry with id 0 clears
                // the whole stack instead of a single screen.
                if (ScreenManager.Instance.CurrentFragment is LanguageFragment && (ScreenManager.Instance.CurrentFragment as LanguageFragment).changedLanguage)
                {
                    FragmentManager.PopBackStackImmediate(0, Android.App.PopBackStackFlags.Inclusive);
                }
                else
                {
                    FragmentManager.PopBackStackImmediate();
                }

                

                if(FragmentManager.BackStackEntryCount > 0)
                {
                    // The top entry's Name is used as the fragment tag. This relies on fragments
                    // being added with a back stack name equal to their tag.
                    ScreenManager.Instance.CurrentFragment = FragmentManager.FindFragmentByTag(FragmentManager.GetBackStackEntryAt(FragmentManager.BackStackEntryCount - 1).Name) as ExtFragment;
                    ScreenManager.Instance.CurrentFragment.OnBackNavigation();
                    ActionBarManager.Instance.SetActionBarText(ScreenManager.Instance.CurrentFragment.Title);
                }
                else
                {
                    // An empty stack means the root menu screen: no current fragment, the title
                    // "Menu", and all three action items hidden.
                    ScreenManager.Instance.CurrentFragment = null;
                    ActionBarManager.Instance.SetActionBarText("Menu");
                    ActionBarManager.Instance.SetVisible(Resource.Id.share, false);
                    ActionBarManager.Instance.SetVisible(Resource.Id.button_agenda, false);
                    ActionBarManager.Instance.SetVisible(Resource.Id.button_filters_map, false);
                }

            }
            else
            {
                // With nothing on the back stack, the default handling runs and leaves the
                // activity.
                base.OnBackPressed();
            }

            
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Settings are reloaded from the resources saved by the splash, since a configuration
            // change can alter them.
            SettingsManager.Load(AndroidUtils.RESOURCES);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Settings are reloaded on every resume as well, not only on configuration changes.
            SettingsManager.Load(AndroidUtils.RESOURCES);
        }
        #endregion

    }
}
