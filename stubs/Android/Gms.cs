// Stand-in for the Android host: the maps binding (a map holds its markers; the camera is not simulated) and the services check.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps
{
    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;
        internal readonly List<Marker> Markers = new List<Marker>();
        public bool MyLocationEnabled { get; set; }
        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;
        /// <summary>The device has no location fixes.</summary>
        public event EventHandler<MyLocationChangeEventArgs> MyLocationChange { add { } remove { } }

        public class InfoWindowClickEventArgs : EventArgs
        {
            internal InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public Marker Marker { get; }
        }

        public class MyLocationChangeEventArgs : EventArgs
        {
            public Locations.Location Location { get; }
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var m = new Marker("m" + Markers.Count, options);
            Markers.Add(m);
            return m;
        }

        internal CameraUpdate Camera;
        public void MoveCamera(CameraUpdate update) => Camera = update;
        public void AnimateCamera(CameraUpdate update) { }
        internal void OnInfoWindowClick(Marker m) => InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(m));
    }

    public class GoogleMapOptions : Java.Lang.Object
    {
        public GoogleMapOptions InvokeMapType(int mapType) => this;
        public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled) => this;
        public GoogleMapOptions InvokeCompassEnabled(bool enabled) => this;
    }

    /// <summary>The map's view; it holds the map.</summary>
    public class MapView : FrameLayout
    {
        internal readonly GoogleMap Map = new GoogleMap();
        public MapView(Context context) : base(context) { }
    }

    public class MapFragment : Fragment
    {
        public static MapFragment NewInstance(GoogleMapOptions options) => new MapFragment();
        /// <summary>Null until the fragment's view exists.</summary>
        public GoogleMap Map => (View as MapView)?.Map;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new MapView(Activity);
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal LatLng Target;
        internal float Zoom;
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Target = latLng, Zoom = zoom };
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate();
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position;
        internal string Title;
        internal BitmapDescriptor Icon;
        public MarkerOptions SetPosition(LatLng latLng) { Position = latLng; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions InvokeIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker(string id, MarkerOptions o) { Id = id; Title = o.Title; Position = o.Position; Icon = o.Icon; }
        internal readonly BitmapDescriptor Icon;
        public string Id { get; }
        public string Title { get; }
        public LatLng Position { get; }
        public bool Visible { get; set; } = true;
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal Bitmap Bitmap;
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor { Bitmap = image };
    }

    public class CameraPosition : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder Target(LatLng location) => this;
            public Builder Zoom(float zoom) => this;
            public Builder Bearing(float bearing) => this;
            public Builder Tilt(float tilt) => this;
            public CameraPosition Build() => new CameraPosition();
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    /// <summary>The device has the services.</summary>
    public static class GooglePlayServicesUtil
    {
        public static int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public static bool IsUserRecoverableError(int errorCode) => errorCode != ConnectionResult.Success;
        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode) => new AlertDialog.Builder(activity).SetMessage("Google Play services error " + errorCode).Create();
    }
}
