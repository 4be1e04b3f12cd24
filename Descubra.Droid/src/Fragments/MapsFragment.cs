/*
 * Map screen that shows landmarks as markers, with a side panel of filters that decide which
 * markers are visible. OnCreateView checks Google Play Services and, if they are present, adds a
 * child MapFragment. OnViewCreated loads landmarks, filters and pin icons into the shared
 * SimpleMapManagement cache the first time only. It then builds one marker per landmark. The
 * _markers array keeps the same index order as _landmarks, so FilterMarkers and the info-window
 * handler can map a marker back to its landmark by position. OnResume and SetupMapIfNeeded
 * reconnect the map and move the camera on each call.
 */
using Android.App;
using Android.OS;
using Android.Gms.Maps;
using Android.Gms.Common;
using Android.Gms.Maps.Model;
using Lorvolia.SD.PCL.Core.Management;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Descubra.Core.Services;
using Android.Views;
using Android.Widget;
using Descubra.Droid.Adapters;

using Descubra.Data.Domain;
using System.Linq;

using Descubra.Droid.Managers;
using Descubra.Droid.Model;

using Android.Graphics;
using System.Net.Http;
using Descubra.Droid.Utils;

namespace Descubra.Droid.Fragments
{
    public class MapsFragment : ExtFragment
    {
        /// <summary>
        /// Request code passed to the Play Services error dialog.
        /// </summary>
        public static readonly int InstallGooglePlayServicesId = 1000;
        public bool IsFiltersOpen { get; set; }

        public  override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);

            // Android keeps the fragment instance across configuration changes, so fields such as
            // _coordinates survive a rotation.
            RetainInstance = true;

            Title = Resources.GetString(Resource.String.tool_map);
            ActionBarManager.Instance.SetActionBarText(Resources.GetString(Resource.String.tool_map));

            // Coordinates passed as arguments make SetupMapIfNeeded centre on them at zoom 17.
            // Without arguments it uses the default constants at zoom 10.
            if (Arguments != null)
            {
                _coordinates = new Coordinates()
                    {
                        Latitude = Arguments.GetDouble("Latitude"),
                        Longitude = Arguments.GetDouble("Longitude")
                    };
            }

            var view = inflater.Inflate(Resource.Layout.MapsFragment, container, false);

            var linearFilters = view.FindViewById<LinearLayout>(Resource.Id.linearFilters);

            // The filter panel starts hidden. ShowFilters and the title click change it later.
            linearFilters.Visibility = ViewStates.Gone;

            // When this returns false no child map is added and _mapFragment stays null.
            // SetupMapIfNeeded then leaves _map null, and OnViewCreated stops before creating
            // markers.
            if (TestIfGooglePlayServicesIsInstalled(view))
            {
                var opts = new GoogleMapOptions()
                    .InvokeMapType(GoogleMap.MapTypeNormal)
                    .InvokeZoomControlsEnabled(true)
                    .InvokeCompassEnabled(true);

                _mapFragment = MapFragment.NewInstance(opts);

                ChildFragmentManager.BeginTransaction()
                    .Add(Resource.Id.frameMap, _mapFragment, "map")
                    .Commit();

            }
            return view;
        }

        /// <summary>
        /// This is async void and awaits several times, so the fragment's view can be destroyed
        /// before it resumes; the View check further down covers that.
        /// </summary>
        public async override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Set Toolbars
            SetupToolbar();

            var contentService = ServiceFactory.Create<ContentService>();

            //dist: Convert pixels to dips based on screen density            
            //Dip = pixels/(dpi/160)
            var scale = Resources.DisplayMetrics.Density;

            // Converts dp to pixels, rounding half up. For example, at density 2.0 this gives
            // (int)40.5 = 40 px wide and (int)52.5 = 52 px high. At density 1.5 it gives 30 by 39.
            var pinWidth = (int) (20 * scale + 0.5f); // 40 / 2 = 20
            var pinHeight = (int) (26 * scale + 0.5f); // 52 / 2 = 26
            
            // The cache is shared by every MapsFragment, so landmarks and icons are fetched only
            // while it is still empty.
            if (SimpleMapManagement.Instance.Landmarks == null)
            {
                // A null result leaves the cache null and stops here, so the next visit tries the
                // load again.
                SimpleMapManagement.Instance.Landmarks = (await LoadAsync(contentService.GetLandmarksAsync(SettingsManager.Language)))?.ToList();
                if (SimpleMapManagement.Instance.Landmarks == null)
                {
                    AndroidUtils.ShowLoading(false);
                    return;
                }

                // Several landmarks can share one icon URL, so each distinct URL is downloaded
                // once. A null URL can appear in the list.
                var urls = SimpleMapManagement.Instance.Landmarks.Select(l => l.PinIcon).Distinct().ToList();
                SimpleMapManagement.Instance.MarkersBitmaps = new Dictionary<string, Bitmap>();

                // The array is sized for all URLs, null included. Null entries are removed from
                // both tasks and urls in the same order, so index j still pairs each task with its
                // URL. For example, urls [a, null, b] give tasks [Ta, null, Tb], and both become
                // two-element lists [a, b] and [Ta, Tb].
                var tasks = new Task<Bitmap>[urls.Count];
		
					int i = 0;
                    foreach (var url in urls)
                    {
						if(url != null)
						{
                        	tasks[i++] = GetBitmapAsync(url);
						}
						else
						{
							tasks[i++] = null;
						}
						
                    }

					// Filter null tasks out
					tasks	= tasks.Where ((task) => {return task != null;}).ToArray ();
					urls = urls.Where(u => u != null).ToList();

                // Downloads run concurrently; a failed download gives no bitmap, so its landmarks
                // keep the default marker.
                await Task.WhenAll(tasks);

                for (int j = 0; j < tasks.Length; j++)
                {
					if(urls[j] != null)
					{
                    // Every task is already complete after WhenAll, so this only reads its result.
                    var bitmap = await tasks[j];
                    if (bitmap == null) continue;
                    // Scales the icon to the pin size computed above, with filtering off.
                    var scaledBitmap = Bitmap.CreateScaledBitmap(bitmap, pinWidth, pinHeight, false);
                    // Add cannot meet a duplicate key here because the URLs were made distinct.
                    SimpleMapManagement.Instance.MarkersBitmaps.Add(urls[j], scaledBitmap);
					}
                }
            }

            _landmarks = SimpleMapManagement.Instance.Landmarks;


            // Filters are cached the same way. A failed load leaves the cache null and causes the
            // early return below.
            if (SimpleMapManagement.Instance.Filters == null)
            {
                SimpleMapManagement.Instance.Filters = (await LoadAsync(contentService.GetMapFiltersAsync(SettingsManager.Language)))?.ToList();
            }

            _filters = SimpleMapManagement.Instance.Filters;

			await Task.Delay (10);

            // View is null when the fragment's view was torn down during the awaits.
            if (View == null || _filters == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }

            SetupMapIfNeeded();

            // Without Play Services, or with the child map not ready yet, there is no map for the
            // markers.
            if (_map == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }

            // One slot per landmark, at the same index as its landmark.
            _markers = new Marker[_landmarks.Count];

            var listView = View.FindViewById<ListView>(Resource.Id.listMapFilters);
            // The list from ToList holds the same MapFilter objects as _filters. Checking an item
            // therefore changes the IsOpen value that FilterMarkers reads.
            listView.Adapter = new FilterAdapter(this, _filters.ToList());
            (listView.Adapter as FilterAdapter).OnChecked += MapsFragmentFilter_OnChecked;

            for (var i = 0; i < _landmarks.Count; i++)
            {
                var marker = new MarkerOptions();
                marker.SetPosition(new LatLng(_landmarks[i].Coordinates.Latitude, _landmarks[i].Coordinates.Longitude));
                marker.SetTitle(_landmarks[i].Title);

                Bitmap bitmap = null;

                // Landmarks with no icon URL, or whose download failed, keep the default marker
                // icon.
                if (_landmarks[i].PinIcon != null && SimpleMapManagement.Instance.MarkersBitmaps.TryGetValue(_landmarks[i].PinIcon, out bitmap))
                {
                    marker.InvokeIcon(BitmapDescriptorFactory.FromBitmap(SimpleMapManagement.Instance.MarkersBitmaps[_landmarks[i].PinIcon]));
                }
                _markers[i] = _map.AddMarker(marker);
                // A marker is visible only if an open filter has the landmark's Filter id. For
                // example, a landmark with Filter 3 stays hidden unless filter 3 exists and IsOpen
                // is true.
                _markers[i].Visible = _filters.Any(
                    l => l.IsOpen && l.Id == _landmarks[i].Filter
                );
            }
				var txtTitle = View.FindViewById<TextView>(Resource.Id.txtFilters);
				txtTitle.Typeface = Descubra.Droid.Utils.AndroidUtils.GetHelvetica(Android.App.Application.Context, false);

            // Tapping the filters title closes the panel; it does not toggle it.
            View.FindViewById<TextView>(Resource.Id.txtFilters).Click += MapsFragment_Click;

            AndroidUtils.ShowLoading(false);
        }

        /// <summary>
        /// Uses a new HttpClient for each download, disposed when the method ends. Any exception,
        /// such as a network error, gives null. The caller treats null as "use the default pin".
        /// </summary>
        private async Task<Bitmap> GetBitmapAsync(string url)
        {
            using HttpClient httpClient = new HttpClient();

            try
            {
                var imageBytes = await httpClient.GetByteArrayAsync(url);

                return Android.Graphics.BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }

		private void MapsFragment_Click (object sender, EventArgs e)
		{
			var linearFilters = View.FindViewById<LinearLayout>(Resource.Id.linearFilters);
             linearFilters.Visibility = ViewStates.Gone;
             IsFiltersOpen = false;
		}

        /// <summary>
        /// Recomputes every marker with the same rule used when the markers were created. It needs
        /// _markers to have been built, so it only works after OnViewCreated got past the map
        /// check.
        /// </summary>
        private void FilterMarkers()
        {
            for (var i = 0; i < _markers.Length; i++)
            {
                _markers[i].Visible = _filters.Any(
                    l => l.IsOpen && l.Id == _landmarks[i].Filter
                );
            }
        }

        void MapsFragmentFilter_OnChecked(object sender, EventArgs e)
        {
            // Single throws unless exactly one filter has the id from the event, so filter ids
            // must be unique and must match the adapter's items.
            var item = _filters.Single(f => f.Id == ((e as ChangeScreenEventArgs).MapFilterId));
            item.IsOpen = (e as ChangeScreenEventArgs).Checked;

            FilterMarkers();
        }

        /// <summary>
        /// Toggles the panel and keeps IsFiltersOpen equal to whether the panel is visible.
        /// </summary>
        public void ShowFilters()
        {
            var linearFilters = View.FindViewById<LinearLayout>(Resource.Id.linearFilters);

            if (linearFilters.Visibility == ViewStates.Gone)
            {
                linearFilters.Visibility = ViewStates.Visible;
                IsFiltersOpen = true;
            }
            else
            {
                linearFilters.Visibility = ViewStates.Gone;
                IsFiltersOpen = false;
            }
        }

        /// <summary>
        /// Moves the camera at once, with no animation. The default zoom is 10.
        /// </summary>
        private void ChangeLocation(LatLng latlng, float zoom = 10.0f)
        {
            var update = CameraUpdateFactory.NewLatLngZoom(latlng, zoom);

            _map.MoveCamera(update);
        }


        /// <summary>
        /// Centres the camera on the first location fix, then unsubscribes itself, so later fixes
        /// do not move the map.
        /// </summary>
        void _map_MyLocationChange(object sender, GoogleMap.MyLocationChangeEventArgs e)
        {
            ChangeLocation(new LatLng(e.Location.Latitude, e.Location.Longitude));

            _map.MyLocationChange -= _map_MyLocationChange;
        }

        //this stops and starts the map accordingly
        public override void OnPause()
        {
            // Location tracking is switched off while the fragment is paused and switched back on
            // in OnResume.
            base.OnPause();

            if (_map != null)
            {
                _map.MyLocationEnabled = false;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            
            // Runs again on each resume because the child map may have become available only after
            // OnViewCreated.
            SetupMapIfNeeded();
            
            if (_map != null)
            {
                _map.MyLocationEnabled = true;
            }
        }

        /// <summary>
        /// Reads the map from the child fragment; it stays null when there is no child fragment or
        /// its map is not ready. The camera is moved only once landmarks are loaded, and it is
        /// moved again on every call. Each resume therefore resets the view to the passed
        /// coordinates or the default location.
        /// </summary>
        void SetupMapIfNeeded()
        {
            if (_mapFragment != null)
            {
                _map = _mapFragment.Map;

                if (_map != null)
                {
                    _map.MyLocationEnabled = true;

                    if (_landmarks != null)
                    {
                        // Removing the handler before adding it keeps one subscription even though
                        // this method runs on every resume.
                        _map.InfoWindowClick -= infoWindowClickListener_OnWindowClick;
                        _map.InfoWindowClick += infoWindowClickListener_OnWindowClick;

                        if (_coordinates != null)
                        {
                            ChangeLocation(new LatLng(_coordinates.Latitude, _coordinates.Longitude), 17.0f);
                        }
                        else
                        {
                           	// Any exception while moving to the default location is written to the
                           	// console and does not stop the setup.
                           	try
							{
								ChangeLocation(new LatLng(Descubra.Data.Constants.LATITUDE, Descubra.Data.Constants.LONGITUDE));
							} catch(Exception e)
							{
								Console.WriteLine(e.Message);
							}                            }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the tapped marker by Id and uses its index to get the landmark. It then opens the
        /// detail screen for that landmark type. Types not listed here do nothing.
        /// </summary>
        void infoWindowClickListener_OnWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            for (int i = 0; i < _markers.Length; i++)
            {
                if (_markers[i] != null && _markers[i].Id.Equals(e.Marker.Id))
                {
                    var landmark = _landmarks[i];
                    switch (landmark.LandmarkType)
                    {
						case LandmarkType.Point:
							ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs { Screen = "SCREEN_INTERESTPOINT", InterestPointId = landmark.Id });
							break;
                        case LandmarkType.Eatery:
                            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs { Screen = "SCREEN_EATERY_DETAILS", EateryId = landmark.Id, ParisheId = 0 });
                            break;
                        case LandmarkType.Inn:
                            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs { Screen = "SCREEN_INNS_DETAILS" , InnId = landmark.Id, ParisheId = 0});
                            break;
                        case LandmarkType.Image:
                            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs { Screen = "SCREEN_GALLERY_DETAILS", ImageId = landmark.Id});
                            break;
                        case LandmarkType.Activity:
                            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs { Screen = "SCREEN_ACTIVITY" , ActivityId = landmark.Id, ParisheId = 0});
                            break;
                        case LandmarkType.Shop:
                            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs { Screen = "SCREEN_SHOP" , ShopId = landmark.Id, ParisheId = 0});
                            break;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Animates to the tapped marker at zoom 18, with a bearing of 155 degrees and a tilt of 25
        /// degrees.
        /// </summary>
        private void MapOnMarkerClick(object sender, GoogleMap.MarkerClickEventArgs markerClickEventArgs)
        {
            var marker = markerClickEventArgs.Marker;

            var cPos = new CameraPosition.Builder();
            cPos.Target(marker.Position);
            cPos.Zoom(18);
            cPos.Bearing(155);
            cPos.Tilt(25);
            var camPos = cPos.Build();

            _map.AnimateCamera(CameraUpdateFactory.NewCameraPosition(camPos));
        }

        /// <summary>
        /// Returns true only for Success. A user-recoverable error shows the Play Services dialog,
        /// but the method still returns false, so no map is created on this pass.
        /// </summary>
        private bool TestIfGooglePlayServicesIsInstalled(View view)
        {
            var queryResult = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(view.Context);

            if (queryResult == ConnectionResult.Success) return true;

            // check if error can be resolved
            if (GooglePlayServicesUtil.IsUserRecoverableError(queryResult))
            {
                var errorDialogFragment = new ErrorDialogFragment(GooglePlayServicesUtil.GetErrorDialog(queryResult, Activity, InstallGooglePlayServicesId));
                
                errorDialogFragment.Show(FragmentManager, "GooglePlayServicesDialog");
            }

            return false;
        }

        /// <summary>
        /// On the map screen the toolbar hides search and map actions and shows the filters button.
        /// </summary>
        private void SetupToolbar()
        {
            ActionBarManager.Instance.SetVisible(Resource.Id.action_search, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.action_map, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.button_filters_map, true);
        }

        public override void OnBackNavigation()
        {
            base.OnBackNavigation();
            
            // restore toolbar state 
            SetupToolbar();            
        }

        /// <summary>
        /// These fields hold the same lists as the SimpleMapManagement cache, so changes to filter
        /// IsOpen values are shared with later map visits.
        /// </summary>
        IList<Landmark> _landmarks;
        IList<MapFilter> _filters;
        Marker[] _markers;

        GoogleMap _map;
        MapFragment _mapFragment;

        Coordinates _coordinates; 
    }
}
