// Stand-in for the Android host: widgets (text, buttons, images, layouts, lists with adapters, spinners) and the web view.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android
{
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }
            public ImeAction ActionId { get; }
        }

        public string Text { get; set; } = "";
        public Typeface Typeface { get; set; }
        public float TextSize { get; set; }
        public GravityFlags Gravity { get; set; }
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf?.Family, style);
        public void SetTextColor(Color color) { }
        public void SetTextIsSelectable(bool selectable) { }
        public void SetLineSpacing(float add, float mult) { }
        public void SetHeight(int pixels) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
        internal void OnEditorAction(ImeAction a) => EditorAction?.Invoke(this, new EditorActionEventArgs(a));
    }

    public class EditText : TextView
    {
        internal ImeAction Ime = ImeAction.Done;
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        bool check;
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => check;
            set
            {
                if (check == value) return;
                check = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal override bool PerformClick()
        {
            if (!Enabled) return false;
            Checked = !Checked;
            base.PerformClick();
            return true;
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Nothing is drawn: the image's source (a URI or a drawable name) is kept.</summary>
    public class ImageView : View
    {
        internal string Source;
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public enum ScaleType { CenterCrop }

        public void SetImageURI(Net.Uri uri) => Source = uri?.ToString();
        public void SetImageResource(int resId) => Source = resId == 0 ? null : "@drawable/" + AppRes.Name("Drawable", resId);
        public void SetScaleType(ScaleType scaleType) { }
        public void SetAdjustViewBounds(bool adjustViewBounds) { }
    }

    public class ProgressBar : View
    {
        int progress, max = 100;
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Max { get => max; set { max = Math.Max(0, value); Progress = progress; } }
        public int Progress { get => progress; set => progress = Math.Clamp(value, 0, max); }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public float Weight;
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public GravityFlags Gravity;
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public interface IListAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool IsEnabled(int position) => true;
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override object GetItem(int position) => this[position];
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context context;
        readonly IList<T> items;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) { this.context = context; items = objects; }

        public override T this[int position] => items[position];
        public override int Count => items.Count;
        public override long GetItemId(int position) => position;
        public int GetPosition(T item) => items.IndexOf(item);
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { Text = items[position]?.ToString() };
    }

    public class ArrayAdapter : ArrayAdapter<object>
    {
        public ArrayAdapter(Context context, int textViewResourceId, object[] objects) : base(context, textViewResourceId, objects) { }
    }

    /// <summary>A list of the adapter's rows: all of them are children, one per position.</summary>
    public class AdapterView : ViewGroup
    {
        IListAdapter adapter;
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        internal BaseAdapter Rows => adapter as BaseAdapter;

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (Rows != null) Rows.Changed -= OnChanged;
                adapter = value;
                if (Rows != null) Rows.Changed += OnChanged;
                OnAdapterSet();
            }
        }

        public object GetItemAtPosition(int position) => Rows?.GetItem(position);
        public int SelectedItemPosition { get; internal set; } = -1;

        internal virtual void OnAdapterSet() => OnChanged();

        internal virtual void OnChanged()
        {
            RemoveAllViews();
            for (int i = 0; Rows != null && i < Rows.Count; i++) AddView(Rows.GetView(i, null, this));
        }

        /// <summary>A tap on an enabled row.</summary>
        internal bool PerformItemClick(int position)
        {
            if (Rows == null || position < 0 || position >= Rows.Count || !Rows.IsEnabled(position) || ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, GetChildAt(position), position, Rows.GetItemId(position)));
            return true;
        }

        internal void OnItemSelected(int position) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, Rows.GetItemId(position)));
    }

    public class AbsListView : AdapterView
    {
        public AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ScrollEventArgs : EventArgs
        {
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class GridView : AbsListView
    {
        internal int Columns = 1;
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void InvalidateViews() => OnChanged();
    }

    /// <summary>Shows its selection; a changed selection is reported once, after the work posted before it.</summary>
    public class Spinner : AdapterView
    {
        int reported = -1;
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override void OnAdapterSet() => SetSelection(Rows?.Count > 0 ? 0 : -1);
        internal override void OnChanged() { }

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            Host.Post(() =>
            {
                if (SelectedItemPosition < 0 || SelectedItemPosition == reported) return;
                reported = SelectedItemPosition;
                OnItemSelected(reported);
            });
        }
    }
}

namespace Android.Webkit
{
    /// <summary>Nothing is loaded: the page asked for is kept.</summary>
    public class WebView : ViewGroup
    {
        internal string Url;
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebSettings Settings { get; } = new WebSettings();
        public void SetWebChromeClient(WebChromeClient client) { }
        public void LoadUrl(string url) => Url = url;
        public void OnPause() { }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public interface ICustomViewCallback
        {
            void OnCustomViewHidden();
        }

        public virtual View VideoLoadingProgressView => null;
        public virtual void OnShowCustomView(View view, ICustomViewCallback callback) { }
        public virtual void OnHideCustomView() { }
    }
}
