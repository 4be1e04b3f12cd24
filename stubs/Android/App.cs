// Stand-in for the Android host: activities, fragments with their manager and back stack, dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Label { get; set; }
        public bool HardwareAccelerated { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; internal set; }
    }

    public class Activity : Android.Content.Context
    {
        Window window;
        FragmentManager fragments;
        public Window Window => window ??= new Window(this);
        public FragmentManager FragmentManager => fragments ??= new FragmentManager(this, null);
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater();
        public IWindowManager WindowManager { get; } = new Display();
        public Content.PM.ScreenOrientation RequestedOrientation { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        /// <summary>
        /// In this stub, Back finishes the activity at once. Android's Activity first pops the
        /// fragment back stack and finishes only when there is nothing to pop.
        /// </summary>
        public virtual void OnBackPressed() => Finish();
        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        public void SetContentView(int layoutResID)
        {
            Window.Decor.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Decor, true);
        }

        public T FindViewById<T>(int id) where T : View => Window.Decor.FindViewById<T>(id);
        public void Finish() => Host.Finish(this);

        internal void Create(Bundle savedInstanceState = null)
        {
            OnCreate(savedInstanceState);
            FragmentManager.Exec();
            OnPostCreate(savedInstanceState);
            Resume();
        }

        internal virtual void Resume() => OnResume();
    }

    public enum PopBackStackFlags { None = 0, Inclusive = 1 }

    public class Fragment : Java.Lang.Object
    {
        FragmentManager children;
        public Activity Activity { get; internal set; }
        public View View { get; internal set; }
        public Bundle Arguments { get; set; }
        public bool RetainInstance { get; set; }
        public Resources Resources => Activity.Resources;
        public FragmentManager FragmentManager { get; internal set; }
        public FragmentManager ChildFragmentManager => children ??= new FragmentManager(Activity, this);
        internal string Tag;

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
    }

    /// <summary>Adds fragments to containers of the activity (or of a parent fragment); keeps the back stack.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly Fragment parent;
        readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        readonly List<FragmentTransaction> stack = new List<FragmentTransaction>();
        internal readonly List<Fragment> Added = new List<Fragment>();

        internal FragmentManager(Activity activity, Fragment parent) { this.activity = activity; this.parent = parent; }

        public interface IBackStackEntry
        {
            string Name { get; }
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public int BackStackEntryCount => stack.Count;
        public IBackStackEntry GetBackStackEntryAt(int index) => stack[index];
        public Fragment FindFragmentByTag(string tag) => Added.LastOrDefault(f => f.Tag == tag);

        public bool PopBackStackImmediate()
        {
            Exec();
            if (stack.Count == 0) return false;
            Pop();
            return true;
        }

        /// <summary>Pops the entries above the one with this id, and that one too with Inclusive.</summary>
        public bool PopBackStackImmediate(int id, PopBackStackFlags flags)
        {
            Exec();
            var i = stack.FindIndex(t => t.Id == id);
            if (i < 0) return false;
            while (stack.Count > (flags == PopBackStackFlags.Inclusive ? i : i + 1)) Pop();
            return true;
        }

        /// <summary>A back stack entry's id is the lowest one free.</summary>
        internal int Commit(FragmentTransaction t)
        {
            // In this stub, only a named transaction joins the back stack, so AddToBackStack(null)
            // leaves it off and Commit returns -1. Android stacks it anyway and returns its id.
            if (t.Name != null)
                for (t.Id = 0; stack.Concat(pending).Any(x => x.Id == t.Id); t.Id++) { }
            pending.Add(t);
            Host.Post(Exec);
            return t.Id;
        }

        internal void Exec()
        {
            while (pending.Count > 0)
            {
                var t = pending[0];
                pending.RemoveAt(0);
                foreach (var (container, f) in t.Ops) Add(container, f);
                if (t.Name != null) stack.Add(t);
            }
        }

        void Add(int containerId, Fragment f)
        {
            f.Activity = activity;
            f.FragmentManager = this;
            Added.Add(f);
            var container = (parent?.View ?? activity.Window.Decor).FindViewById<ViewGroup>(containerId);
            var v = f.OnCreateView(activity.LayoutInflater, container, null);
            // In this stub, a fragment that creates no view is never resumed. Android calls
            // OnResume whether or not the fragment has a view.
            if (v == null) return;
            f.View = v;
            v.Owner = f;
            container.AddView(v);
            f.OnViewCreated(v, null);
            f.OnResume();
        }

        void Pop()
        {
            var t = stack[^1];
            stack.RemoveAt(stack.Count - 1);
            foreach (var (_, f) in t.Ops.AsEnumerable().Reverse())
            {
                if (!Added.Remove(f)) continue;
                f.OnPause();
                f.View?.Parent?.RemoveView(f.View);
                f.View = null;
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object, FragmentManager.IBackStackEntry
    {
        readonly FragmentManager manager;
        internal readonly List<(int, Fragment)> Ops = new List<(int, Fragment)>();
        public string Name { get; private set; }
        internal int Id = -1;

        internal FragmentTransaction(FragmentManager m) { manager = m; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            fragment.Tag = tag;
            Ops.Add((containerViewId, fragment));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            Name = name;
            return this;
        }

        public int Commit() => manager.Commit(this);
    }

    public class DialogFragment : Fragment
    {
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;

        public void Show(FragmentManager manager, string tag)
        {
            Tag = tag;
            // In this stub, the manager argument is ignored and the fragment is never added, so
            // FindFragmentByTag does not find a shown dialog. Android adds the fragment under that
            // tag.
            Host.Post(() => OnCreateDialog(null)?.Show());
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal string Title, Message;
        internal readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();
        public void Show()
        {
            lock (Host.Dialogs) Host.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            lock (Host.Dialogs) Host.Dialogs.Remove(this);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public class AlertDialog : Dialog
    {
        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog d = new AlertDialog();
            public Builder(Android.Content.Context context) { }
            public Builder SetMessage(string message) { d.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { d.Buttons.Add((text, handler)); return this; }
            public AlertDialog Create() => d;

            public AlertDialog Show()
            {
                d.Show();
                return d;
            }
        }
    }
}
