// Stand-in for the Android host: Java base types, bundles, build info, display metrics, URIs, network state, media, animation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Android.Content;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language) { Language = language.ToLowerInvariant(); }
        public string Language { get; }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        internal readonly string Path;
        public File(string path) { Path = path; }
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        T Get<T>(string key) => map.TryGetValue(key, out var v) && v is T t ? t : default;
        public void PutInt(string key, int value) => map[key] = value;
        public void PutLong(string key, long value) => map[key] = value;
        public void PutDouble(string key, double value) => map[key] = value;
        public int GetInt(string key) => Get<int>(key);
        public long GetLong(string key) => Get<long>(key);
        public double GetDouble(string key) => Get<double>(key);
    }

    public enum BuildVersionCodes { M = 23 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// SdkInt is always API level 23 (M) in this stub, unlike Android, where it is the API
            /// level of the device the app runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
        }
    }

    public interface IBinder
    {
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string s;
        Uri(string s) { this.s = s; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);
        public override string ToString() => s;
    }

    /// <summary>Connected when Host.Connected says so, else when this machine has a network interface up besides loopback.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => (Host.Connected ?? NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)) ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// IsConnected is always true in this stub, unlike Android's NetworkInfo, which reports
        /// whether that network is connected.
        /// </summary>
        public bool IsConnected => true;
    }
}

namespace Android.Media
{
    /// <summary>Nothing is played: the player keeps its source and play state.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        internal string Source;
        public bool IsPlaying { get; private set; }

        public static MediaPlayer Create(Context context, Net.Uri uri)
        {
            if (uri.ToString().StartsWith("/") && !System.IO.File.Exists(uri.ToString())) return null;  // a local file that is not there
            var p = new MediaPlayer { Source = uri.ToString() };
            lock (Host.Players) Host.Players.Add(p);
            return p;
        }

        public void Start() => IsPlaying = true;
        public void Stop() => IsPlaying = false;

        public void Release()
        {
            IsPlaying = false;
            lock (Host.Players) Host.Players.Remove(this);
        }
    }
}

namespace Android.Animation
{
    /// <summary>Runs at once, on the next turn of the UI loop: one update with the end value, then the end.</summary>
    public class ValueAnimator : Java.Lang.Object
    {
        int[] values;
        public bool IsRunning { get; private set; }
        public object AnimatedValue { get; private set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;
        public event EventHandler AnimationEnd;

        public class AnimatorUpdateEventArgs : EventArgs
        {
            internal AnimatorUpdateEventArgs(ValueAnimator a) { Animation = a; }
            public ValueAnimator Animation { get; }
        }

        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { values = values };
        public ValueAnimator SetDuration(long duration) => this;

        public void Start()
        {
            IsRunning = true;
            Host.Post(() =>
            {
                AnimatedValue = values[^1];
                Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
                IsRunning = false;
                AnimationEnd?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}

namespace Android.Locations
{
    /// <summary>
    /// Latitude and Longitude have no setters here and stay 0, unlike Android's Location, which
    /// carries the coordinates of a fix.
    /// </summary>
    public class Location : Java.Lang.Object
    {
        public double Latitude { get; }
        public double Longitude { get; }
    }
}

// Namespaces the app imports without naming a type of theirs: one type each, so that the imports resolve.
namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class RegisterAttribute : Attribute
    {
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }
}

namespace Android.Text
{
    public static class Html
    {
    }
}

namespace Android.Text.Method
{
    public class LinkMovementMethod : Java.Lang.Object
    {
    }
}

namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
    }
}
