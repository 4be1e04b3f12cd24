// Stand-in for the Android host: the support library's app bar, drawer, drawer toggle and RecyclerView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity
    {
        internal Toolbar Bar;
        bool menuMade;
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar)
        {
            Bar = toolbar;
            SupportActionBar = new ActionBar(toolbar);
        }

        /// <summary>The options menu is made once the activity has resumed.</summary>
        internal override void Resume()
        {
            base.Resume();
            if (Bar == null || menuMade) return;
            menuMade = true;
            OnCreateOptionsMenu(Bar.Menu);
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Toolbar bar;
        internal ActionBar(Toolbar toolbar) { bar = toolbar; }
        public string Title { get => bar.Title; set => bar.Title = value; }
        public void Hide() => bar.Visibility = ViewStates.Gone;
        public void Show() => bar.Visibility = ViewStates.Visible;
    }

    /// <summary>Puts a navigation button on the toolbar that opens and closes the drawer; its description tells which.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        readonly DrawerLayout drawer;
        readonly ImageView nav;
        readonly int open, close;

        public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            drawer = drawerLayout;
            open = openDrawerContentDescRes;
            close = closeDrawerContentDescRes;
            nav = new ImageView(activity);
            nav.Click += (s, e) => { if (drawer.IsDrawerOpen(drawer.Drawer)) drawer.CloseDrawers(); else drawer.OpenDrawer(drawer.Drawer); };
            toolbar.AddView(nav);
            SyncState();
        }

        public void SyncState() => nav.ContentDescription = drawer.Resources.GetString(drawer.IsDrawerOpen(drawer.Drawer) ? close : open);
        public virtual void OnDrawerOpened(View drawerView) => SyncState();
        public virtual void OnDrawerClosed(View drawerView) => SyncState();
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>The content and one drawer (the child with a layout_gravity), open or closed.</summary>
    public class DrawerLayout : ViewGroup
    {
        IDrawerListener listener;
        bool open;

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }

        internal View Drawer => Children.FirstOrDefault(c => c.LayoutGravity != null);
        public void SetDrawerListener(IDrawerListener l) => listener = l;
        public void SetDrawerShadow(int resId, int gravity) { }
        /// <summary>
        /// The drawer gravity is ignored: the one open flag is returned, unlike Android, which
        /// checks the drawer at the given gravity.
        /// </summary>
        public bool IsDrawerOpen(int drawerGravity) => open;
        public bool IsDrawerOpen(View drawer) => open;
        public void CloseDrawer(View drawer) => CloseDrawers();

        public void OpenDrawer(View drawer)
        {
            if (open) return;
            open = true;
            // In this stub the drawer opens at once, with one slide at offset 1 and then
            // OnDrawerOpened, both called synchronously. Android animates the drawer, sends many
            // slide offsets and calls OnDrawerOpened only when the drawer settles.
            listener?.OnDrawerSlide(Drawer, 1);
            listener?.OnDrawerOpened(Drawer);
        }

        public void CloseDrawers()
        {
            if (!open) return;
            open = false;
            listener?.OnDrawerSlide(Drawer, 0);
            listener?.OnDrawerClosed(Drawer);
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
        public IMenu Menu { get; } = new Menu();
    }

    /// <summary>A list of the adapter's rows: every row is bound and is a child, in position order.</summary>
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Owner;
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            /// <summary>
            /// In this stub the rows are rebound at once, inside this call, while Android only
            /// requests a layout pass and rebinds later.
            /// </summary>
            public void NotifyDataSetChanged() => Owner?.Bind();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public class State : Java.Lang.Object
        {
        }

        /// <summary>Decorations are kept off: nothing is drawn.</summary>
        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }

        /// <summary>
        /// The layout manager is dropped in this stub, unlike Android, which uses it to measure and
        /// place the rows.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) { }
        public void AddItemDecoration(ItemDecoration decor) { }
        public void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);
        public Adapter GetAdapter() => adapter;
        public int GetChildAdapterPosition(View child) => Holders.FindIndex(h => h.ItemView == child);

        public void SetAdapter(Adapter a)
        {
            if (adapter != null) adapter.Owner = null;
            adapter = a;
            // A null adapter throws here at a.Owner, unlike Android, where SetAdapter(null)
            // removes the current adapter.
            a.Owner = this;
            RemoveAllViews();
            Holders.Clear();
            Bind();
        }

        void Bind()
        {
            while (Holders.Count > adapter.ItemCount)
            {
                RemoveView(Holders[^1].ItemView);
                Holders.RemoveAt(Holders.Count - 1);
            }
            for (int i = 0; i < adapter.ItemCount; i++)
            {
                if (i == Holders.Count)
                {
                    Holders.Add(adapter.OnCreateViewHolder(this, 0));
                    AddView(Holders[i].ItemView);
                }
                Holders[i].AdapterPosition = i;
                adapter.OnBindViewHolder(Holders[i], i);
            }
        }

        /// <summary>Scrolls to the last row: the scroll listeners are told.</summary>
        internal void ScrollToEnd()
        {
            foreach (var s in scrollListeners.ToList()) s.OnScrolled(this, 0, 1);
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
        /// <summary>Every row is on the device's screen, from the first.</summary>
        public int FindFirstVisibleItemPosition() => 0;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { }
    }
}
