// Stand-in for the Android host: views and view groups, inflation of the app's res/layout, menus, windows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Center = 17, Start = 8388611 }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 0x80, Fullscreen = 0x400, ForceNotFullscreen = 0x800 }

    [Flags]
    public enum StatusBarVisibility { Visible = 0 }

    [Flags]
    public enum SystemUiFlags { LayoutStable = 0x100, LayoutFullscreen = 0x400 }

    public class View : Java.Lang.Object
    {
        ViewTreeObserver observer;
        internal string LayoutGravity;
        internal App.Fragment Owner;
        internal IOnTouchListener Touch;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public Context Context { get; }
        public Content.Res.Resources Resources => Context.Resources;
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup Parent { get; internal set; }
        public Java.Lang.Object Tag { get; set; }
        public string ContentDescription { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        /// <summary>Nothing is measured or laid out here: sizes and positions are 0.</summary>
        public int Bottom => 0;
        public int Width => 0;
        public int MeasuredWidth => 0;
        public IBinder WindowToken => null;
        public ViewTreeObserver ViewTreeObserver => observer ??= new ViewTreeObserver();
        public event EventHandler Click;

        /// <summary>
        /// Padding and background color are ignored in this stub; Android applies them to the view.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetBackgroundColor(Color color) { }
        public void SetOnTouchListener(IOnTouchListener l) { Touch = l; }
        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;
        internal bool Clickable => Click != null;

        internal virtual bool PerformClick()
        {
            if (!Enabled || Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public int Width, Height;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source.Width, source.Height)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }

            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }

        public int ChildCount => Children.Count;
        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        public void AddView(View child)
        {
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent.");
            child.Parent = this;
            Children.Add(child);
        }

        public void AddView(View child, LayoutParams p)
        {
            child.LayoutParameters = p;
            AddView(child);
        }

        public void RemoveView(View child)
        {
            if (Children.Remove(child)) child.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var c in Children) c.Parent = null;
            Children.Clear();
        }

        internal override View Find(int id) => base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
    }

    /// <summary>Builds views from res/layout: android tags to the widgets here, full names to the app's own views.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        readonly Context context;

        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var v = Build(AppRes.Xml("layout", resource));
            if (root == null || !attachToRoot) return v;
            root.AddView(v);
            return root;
        }

        View Build(XElement e)
        {
            // Views are built with a null attribute set, so no constructor sees its XML
            // attributes. Only id, visibility, layout_gravity, text, numColumns and imeOptions are
            // read below, and layout_width and layout_height give no LayoutParameters. In Android,
            // every attribute reaches the constructor and the layout parameters.
            var v = (View)Activator.CreateInstance(TypeOf(e.Name.LocalName), context, null);
            string A(string name) => (string)e.Attribute(AppRes.A + name);
            var id = A("id");
            if (id != null) v.Id = AppRes.Id("Id", id.Substring(id.IndexOf('/') + 1));
            v.Visibility = A("visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            v.LayoutGravity = A("layout_gravity");
            if (v is Widget.TextView t && A("text") != null) t.Text = AppRes.Value(A("text"));
            if (v is Widget.GridView g && int.TryParse(A("numColumns"), out var n)) g.Columns = n;
            if (v is Widget.EditText et && A("imeOptions") is string ime) et.Ime = Enum.TryParse<InputMethods.ImeAction>(ime.Replace("action", ""), true, out var a) ? a : 0;
            foreach (var c in e.Elements()) ((ViewGroup)v).AddView(Build(c));
            return v;
        }

        static Type TypeOf(string tag)
        {
            lock (types)
            {
                if (types.TryGetValue(tag, out var t)) return t;
                var mine = typeof(View).Assembly.GetTypes();
                t = tag.Contains('.')
                    ? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).FirstOrDefault(x => string.Equals(x.FullName, tag, StringComparison.OrdinalIgnoreCase))
                    : mine.FirstOrDefault(x => x.Name == tag && typeof(View).IsAssignableFrom(x));
                return types[tag] = t ?? throw new InvalidOperationException("no view class for <" + tag + ">");
            }
        }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetVisible(bool visible);
    }

    sealed class Menu : IMenu
    {
        internal readonly List<Item> Items = new List<Item>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    sealed class Item : IMenuItem
    {
        internal string Title;
        internal bool Visible;
        public int ItemId { get; internal set; }
        public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
    }

    /// <summary>Reads the items of res/menu.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var e in AppRes.Xml("menu", menuRes).Descendants("item"))
            {
                var id = (string)e.Attribute(AppRes.A + "id");
                ((Menu)menu).Items.Add(new Item
                {
                    ItemId = AppRes.Id("Id", id.Substring(id.IndexOf('/') + 1)),
                    Title = AppRes.Value((string)e.Attribute(AppRes.A + "title")),
                    Visible = (string)e.Attribute(AppRes.A + "visible") != "false"
                });
            }
        }
    }

    public class Window : Java.Lang.Object
    {
        internal readonly Widget.FrameLayout Decor;
        internal WindowManagerFlags Flags;
        internal Window(Context context) { Decor = new Widget.FrameLayout(context); }
        public View DecorView => Decor;
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        /// <summary>
        /// The status bar color is ignored in this stub, unlike Android, which colors the status
        /// bar.
        /// </summary>
        public void SetStatusBarColor(Color color) { }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>A portrait screen of 1080 x 1920 pixels at density 2.</summary>
    public class Display : Java.Lang.Object, IWindowManager
    {
        internal Display() { }
        public Display DefaultDisplay => this;

        public void GetSize(Point outSize)
        {
            outSize.X = 1080;
            outSize.Y = 1920;
        }

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.Density = 2;
            outMetrics.WidthPixels = 1080;
            outMetrics.HeightPixels = 1920;
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }

        /// <summary>The listener is called on the next layout pass, after the work posted before it.</summary>
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener l)
        {
            listeners.Add(l);
            // Each added listener is called at most once in this stub, unlike Android, which calls
            // it on every global layout until it is removed.
            Host.Post(() => { if (listeners.Contains(l)) l.OnGlobalLayout(); });
        }

        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener l) => listeners.Remove(l);
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

    public class MotionEvent : Java.Lang.Object
    {
        /// <summary>
        /// Nothing sets these fields, so coordinates are always 0 and Action is always Down in this
        /// stub.
        /// </summary>
        float x, y;
        public MotionEventActions Action { get; }
        public float RawY => y;
        public float GetX() => x;
        public float GetY() => y;
    }

    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener listener;
        public GestureDetector(IOnGestureListener listener) { this.listener = listener; }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }

        /// <summary>No touches reach the device's screen; a down event is passed on.</summary>
        public bool OnTouchEvent(MotionEvent e) => e.Action == MotionEventActions.Down && listener.OnDown(e);
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Done = 6 }

    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// In this stub true is returned and nothing is hidden, while Android asks the input method
        /// to hide the keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(OS.IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}
