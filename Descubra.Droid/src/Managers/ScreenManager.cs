/*
 * Swaps the activity's content area between screens. ChangeScreen maps a screen name from
 * ChangeScreenEventArgs to a new fragment, passes the needed ids through its arguments Bundle and
 * adds it to content_frame in a fragment transaction. Before switching, it settles offline mode
 * when leaving the offline-mode screen and, when online, checks the connection. The current
 * fragment and a running StackNumber are shared state, used for tags, back stack names and map
 * filters. Setup must supply the activity before the first ChangeScreen; WebViews collects web
 * views that StopWebViews pauses together.
 */
using Android.App;
using Android.OS;
using Descubra.Core.Managers;
using Descubra.Droid.Fragments;
using Descubra.Droid.Model;
using Descubra.Droid.UserControls;
using Descubra.Droid.Utils;
using System;
using System.Collections.Generic;

namespace Descubra.Droid.Managers
{
    public class ScreenManager
    {
        private static volatile ScreenManager instance;
        private static object syncRoot = new Object();

        private Activity _activity;

        /// <summary>
        /// The most recent fragment ChangeScreen added, including sponsor and main screens;
        /// ShowMapFilters reads it.
        /// </summary>
        private ExtFragment _currentFragment;

        /// <summary>
        /// Incremented on every ChangeScreen. Its text is both the fragment tag and the back stack
        /// entry name, so the first screen is tagged "1", the next "2", and so on.
        /// </summary>
        public int StackNumber;

        /// <summary>
        /// Returns the shared manager and creates it under the lock when none exists yet.
        /// </summary>
        public static ScreenManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        instance = new ScreenManager();
                    }
                }

                return instance;
            }
        }

        public List<VideoEnabledWebView> WebViews { get; set; }

        public ExtFragment CurrentFragment
        {
            get { return this._currentFragment; }
            set { this._currentFragment = value; }
        }

        /// <summary>
        /// WebViews starts as an empty list, so StopWebViews can iterate it before any screen
        /// registers a view.
        /// </summary>
        public ScreenManager()
        {
            this.WebViews = new List<VideoEnabledWebView>();
        }

        public void Setup(Activity activity)
        {
            _activity = activity;
        }

        /// <summary>
        /// Builds and shows the fragment named by args.Screen. A name with no case falls through to
        /// a bare ExtFragment, which is still added. The caller must fill the fields of args that
        /// each case reads; for example, the *_MAP names read Coordinates, and detail screens read
        /// both ParisheId and their item id.
        /// </summary>
        public void ChangeScreen(ChangeScreenEventArgs args)
        {
            // When leaving the offline-mode screen while offline, a null LastUpdate switches
            // offline mode off; otherwise CancelUpdate is called and offline mode stays on.
            if (this.CurrentFragment is OfflineModeFragment && OfflineManager.Instance.OfflineMode)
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

            // The connection is checked only when not in offline mode, so offline browsing goes
            // ahead without a network.
            if (!OfflineManager.Instance.OfflineMode)
            {
                AndroidUtils.CheckInternetConnection();
            }
                
            
            // Right-hand action bar items are cleared so the new screen starts without them.
            ActionBarManager.Instance.ClearRightActionBar();
            ExtFragment fragment = new ExtFragment();
            Bundle arguments = new Bundle();

            switch (args.Screen)
            {
                case "SCREEN_SEARCH":
                    fragment = new SearchFragment();
                    fragment.Arguments = arguments;
                    break;
                // These five names share MapsFragment, given args.Coordinates as Latitude and
                // Longitude. SCREEN_MAP below opens the same fragment with no arguments.
                case "SCREEN_INTERESTPOINT_MAP":
                case "SCREEN_INNS_MAP":
                case "SCREEN_EATERY_MAP":
                case "SCREEN_AGENDA_MAP":
                case "SCREEN_GALLERY_MAP":
                    fragment = new MapsFragment();
                    arguments.PutDouble("Latitude", args.Coordinates.Latitude);
                    arguments.PutDouble("Longitude", args.Coordinates.Longitude);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_HIGHLIGHTS":
                    fragment = new HighlightsFragment();
                    break;
                case "SCREEN_HIGHLIGHT":
                    fragment = new HighlightFragment();
                    arguments.PutInt("HighlightId", args.Id);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_MAP":
                    fragment = new MapsFragment();
                    break;
                case "SCREEN_INTERESTPOINT":
                    fragment = new InterestPointFragment();
                    arguments.PutInt("InterestPointId", args.InterestPointId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_GALLERY":
                    fragment = new GalleryFragment();
                    break;
                case "SCREEN_GALLERY_DETAILS":
                    fragment = new GalleryDetailsFragment();
                    arguments.PutInt("ImageId", args.ImageId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_HISTORY":
                    fragment = new HistoryFragment();
                    break;
                case "SCREEN_LANGUAGE":
                    fragment = new LanguageFragment();
                    break;
                case "SCREEN_OFFLINE_MODE":
                    fragment = new OfflineModeFragment();
                    break;
                case "SCREEN_CHARACTERIZATION":
                    fragment = new CharacterizationFragment();
                    break;
                case "SCREEN_FONTSIZE":
                    fragment = new FontSizeFragment();
                    break;
                case "SCREEN_PARISH":
                    fragment = new ParishFragment();
                    arguments.PutInt("ParisheId", args.ParisheId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_EATERY":
                    fragment = new EateryFragment();
                    arguments.PutInt("ParisheId", args.ParisheId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_EATERY_DETAILS":
                    fragment = new EateryDetailsFragment();
                    arguments.PutInt("ParisheId", args.ParisheId);
                    arguments.PutInt("EateryId", args.EateryId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_ACTIVITIES":
                    fragment = new ActivityFragment();
                    arguments.PutInt("ParisheId", args.ParisheId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_ACTIVITY":
                    fragment = new ActivityDetailsFragment();
                    arguments.PutInt("ParisheId", args.ParisheId);
                    arguments.PutInt("ActivityId", args.ActivityId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_SHOPPING":
                    fragment = new ShopFragment();
                    arguments.PutInt("ParisheId", args.ParisheId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_SHOP":
                    fragment = new ShopDetailsFragment();
                    arguments.PutInt("ParisheId", args.ParisheId);
                    arguments.PutInt("ShopId", args.ShopId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_INNS":
                    fragment = new InnsFragment();
                    arguments.PutInt("ParisheId", args.ParisheId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_INNS_DETAILS":
                    fragment = new InnsDetailsFragment();
                    arguments.PutInt("ParisheId", args.ParisheId);
                    arguments.PutInt("InnId", args.InnId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_AGENDA":
                    fragment = new AgendaFragment();

                    // Date is put only when it is non-zero, so the fragment can tell a requested
                    // date from none by whether the key is present.
                    if (args.Date != default(long))
                    {
                        arguments.PutLong("Date", args.Date);
                    }

                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_AGENDA_DETAILS":
                    fragment = new AgendaDetailsFragment();
                    arguments.PutInt("AgendaEventId", args.AgendaEventId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_AGENDA_CALENDAR":
                    fragment = new AgendaCalendarFragment();
                    arguments.PutInt("AgendaEventId", args.AgendaEventId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_EVENT_SCHEDULE":
                    fragment = new EventScheduleFragment();
                    arguments.PutInt("AgendaEventId", args.AgendaEventId);
                    fragment.Arguments = arguments;
                    break;
                case "SCREEN_INFORMATION":
                    fragment = new InformationFragment();
                    break;
                case "SCREEN_MAIN":
                    fragment = new MainFragment();
                    break;
                case "SCREEN_SPONSOR":
                    fragment = new SponsorFragment();
                    break;
            }

            // Add keeps the earlier fragments in content_frame beneath the new one instead of
            // replacing them.
            var transaction = _activity.FragmentManager.BeginTransaction();
            StackNumber++;
            transaction.Add(Resource.Id.content_frame, fragment, StackNumber.ToString());

            // Sponsor and main screens are kept off the back stack, so Back never pops them. Every
            // other screen gets an entry named with the same StackNumber as its tag.
            if (!(fragment is SponsorFragment) &&
                !(fragment is MainFragment))
            {
                transaction.AddToBackStack(StackNumber.ToString());
                ScreenManager.Instance.CurrentFragment = fragment;
            }

            transaction.Commit();               
            // Records the new fragment as current for every screen, including the sponsor and main
            // screens that the block above skips.
            _currentFragment = fragment;                             
        }

        /// <summary>
        /// Call this only while a MapsFragment is current. For any other fragment the as cast
        /// yields null and the call throws NullReferenceException.
        /// </summary>
        public void ShowMapFilters()
        {
            var fragment = this._currentFragment as MapsFragment;
            fragment.ShowFilters();
        }

        /// <summary>
        /// Pauses every registered web view and then empties the list, so screens must register
        /// again for a later call to reach them.
        /// </summary>
        public void StopWebViews()
        {
            foreach (var webView in WebViews)
            {
                webView.OnPause();
            }

            WebViews.Clear();
        }
    }
}
