using Android.Support.V7.Widget;

namespace Descubra.Droid.Managers
{
    /// <summary>
    /// Process-wide holder for the toolbar, so that any screen can change its title or its menu
    /// items.
    /// </summary>
    public class ActionBarManager
    {
        private static volatile ActionBarManager instance;
        private static object syncRoot = new object();
        public static string SHARE_URL = "";
        private Toolbar toolbar;
        /// <summary>
        /// The null check runs only outside the lock, so two threads starting together could each
        /// build an instance.
        /// </summary>
        public static ActionBarManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        instance = new ActionBarManager();
                    }
                }

                return instance;
            }
        }

        public void Setup(Toolbar toolbar)
        {
            this.toolbar = toolbar;
        }

        /// <summary>
        /// Define o título da ActionBar
        /// </summary>
        /// <param name="text"></param>
        public void SetActionBarText(string text)
        {
            if (toolbar != null)
            {
                toolbar.Title = text;
            }
        }

        /// <summary>
        /// Needs Setup to have been called first; an id with no item in the toolbar's menu changes
        /// nothing.
        /// </summary>
        public void SetVisible(int ResourceId, bool visible = true)
        {
            toolbar.Menu.FindItem(ResourceId)?.SetVisible(visible);
        }

        /// <summary>
        /// Hides the screen items; the next screen shows its own.
        /// </summary>
        public void ClearRightActionBar()
        {
            SetVisible(Resource.Id.share, false);
            SetVisible(Resource.Id.button_agenda, false);
            SetVisible(Resource.Id.button_filters_map, false);
        }
    }
}
