using System;
using System.Threading.Tasks;
using Android.App;
using Descubra.Droid.Utils;

namespace Descubra.Droid.Fragments
{
    /// <summary>
    /// Base for app screens. It holds the action bar Title, and its hooks do nothing by default.
    /// LoadAsync awaits a screen's load.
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

        /// <summary>
        /// A load that fails shows the no-internet dialog and gives the default value (null), which
        /// the screen then treats as nothing loaded.
        /// </summary>
        protected async Task<T> LoadAsync<T>(Task<T> load)
        {
            try
            {
                return await load;
            }
            catch (Exception)
            {
                AndroidUtils.ShowTurnOnInternetDialog();
                return default(T);
            }
        }
    }
}
