// Stand-in for the Android host: contexts, intents, shared preferences, resources and configuration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater", InputMethodService = "input_method", ConnectivityService = "connectivity";
        public Resources Resources => Host.Resources;
        public string PackageName => Host.R.Namespace.ToLowerInvariant();

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => LayoutInflater.From(this),
            InputMethodService => new Views.InputMethods.InputMethodManager(),
            ConnectivityService => new Net.ConnectivityManager(),
            _ => null
        };

        /// <summary>An intent naming one of the app's activities starts it; any other is recorded.</summary>
        public void StartActivity(Intent intent) => Host.StartActivity(intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Prefs.Get(name);
    }

    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NoHistory = 0x40000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW", ActionSend = "android.intent.action.SEND", ActionCall = "android.intent.action.CALL",
            ActionInsert = "android.intent.action.INSERT", ActionChooser = "android.intent.action.CHOOSER",
            ExtraText = "android.intent.extra.TEXT", ExtraEmail = "android.intent.extra.EMAIL";
        internal Type Component;
        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();
        public string Action { get; }
        public Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) : this(action) { Data = uri; }
        public Intent(Context context, Type type) { Component = type; }

        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetData(Net.Uri uri) { Data = uri; return this; }
        public Intent SetDataAndType(Net.Uri uri, string type) { Data = uri; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        Intent Put(string k, object v) { Extras[k] = v; return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).Put("android.intent.extra.INTENT", target).Put("android.intent.extra.TITLE", title);

        public override string ToString() => string.Join(" ", new[] { Action, Data?.ToString(), Type == null ? null : "type=" + Type }.Where(s => s != null)
            .Concat(Extras.Select(e => e.Key.Replace("android.intent.extra.", "") + "=" + (e.Value is string[] a ? string.Join(",", a) : e.Value is Intent i ? "{" + i + "}" : e.Value))));
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
        void Apply();
    }

    /// <summary>A preferences file: data folder/shared_prefs/name.xml.</summary>
    sealed class Prefs : ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly Dictionary<string, Prefs> all = new Dictionary<string, Prefs>();
        readonly string path;
        readonly Dictionary<string, string> map = new Dictionary<string, string>(), edits = new Dictionary<string, string>();

        Prefs(string name)
        {
            path = Path.Combine(Host.DataDir, "shared_prefs", name + ".xml");
            if (File.Exists(path))
                foreach (var e in XDocument.Load(path).Root.Elements("string")) map[(string)e.Attribute("name")] = e.Value;
        }

        internal static Prefs Get(string name)
        {
            lock (all) return all.TryGetValue(name, out var p) ? p : all[name] = new Prefs(name);
        }

        public string GetString(string key, string defValue) { lock (map) return map.TryGetValue(key, out var v) ? v : defValue; }
        /// <summary>
        /// In this stub, Edit returns the preferences object itself, so all editors share one set
        /// of pending edits. In Android, each call to Edit gives a new editor.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) { lock (map) edits[key] = value; return this; }
        /// <summary>
        /// In this stub, Apply writes the file at once. Android updates memory at once and writes
        /// to disk in the background.
        /// </summary>
        public void Apply() => Commit();

        public bool Commit()
        {
            lock (map)
            {
                foreach (var e in edits) map[e.Key] = e.Value;
                edits.Clear();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                new XElement("map", map.Select(e => new XElement("string", new XAttribute("name", e.Key), e.Value))).Save(path);
            }
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Landscape = 0, Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal Resources(Configuration c)
        {
            Configuration = c;
            new Display().GetMetrics(DisplayMetrics);
        }
        public Configuration Configuration { get; private set; }
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();
        /// <summary>
        /// In this stub, the DisplayMetrics argument is ignored and only the configuration is
        /// replaced. Android applies both.
        /// </summary>
        public void UpdateConfiguration(Configuration config, Util.DisplayMetrics dm) { Configuration = config; }

        /// <summary>A string of res/values for the configured locale's language.</summary>
        public string GetString(int id) => GetString(AppRes.Name("String", id) ?? throw new InvalidOperationException("no string resource " + id));
        internal string GetString(string name) => AppRes.String(name, Configuration.Locale.Language) ?? throw new InvalidOperationException("no string " + name);
        /// <summary>
        /// In this stub, defPackage is ignored, and only the capitalized type and the name choose
        /// the resource.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => AppRes.Id(char.ToUpper(defType[0]) + defType.Substring(1), name);
    }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; }
    }
}
