using Android.App;

namespace Descubra.Droid.Fragments
{
    /// <summary>
    /// Base for app screens. It holds the action bar Title, and its hooks do nothing by default.
    /// </summary>
    public class ExtFragment : Fragment
    {
        public string Title { get; set; }

        public virtual void Dispose()
        {
        }

        public virtual void OnBackNavigation()
        {
        }
    }
}
