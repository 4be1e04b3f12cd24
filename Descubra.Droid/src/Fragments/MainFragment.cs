/*
 * Menu screen: OnCreateView sets the action bar title and inflates the layout, then OnViewCreated
 * fills the single TextView with a fixed text and a Helvetica typeface from AndroidUtils.
 */
using Descubra.Droid.Managers;
using Android.OS;
using Android.Views;
using Android.Widget;
using Descubra;
using Descubra.Droid.Utils;

namespace Descubra.Droid.Fragments
{
    /// <summary>
    /// Exemple
    /// </summary>
    public class MainFragment : ExtFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ActionBarManager.Instance.SetActionBarText("Menu");
            return inflater.Inflate(Resource.Layout.MainFragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            MainTextView.Text = "teldalia";
			MainTextView.Typeface = Descubra.Droid.Utils.AndroidUtils.GetHelvetica(Android.App.Application.Context, true);
        }

        /// <summary>
        /// Looks the view up once and caches it. It reads View, so it only works after OnCreateView
        /// has returned a view.
        /// </summary>
        public TextView MainTextView { get { return _mainTextView ?? (_mainTextView = View.FindViewById<TextView>(Resource.Id.fragment_main_text)); } }

        private TextView _mainTextView;
    }
}
