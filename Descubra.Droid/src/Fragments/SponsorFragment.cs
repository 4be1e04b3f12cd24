/*
 * SponsorsManager.SetupAsync fills a queue of sponsor images, and with none queued the app goes
 * straight to the main screen. Otherwise the window is made fullscreen and the action bar hidden.
 * Each image is then loaded with Picasso into the single sponsorImage view and left up for four
 * seconds. Once the queue drains, the window flags and action bar are restored before the main
 * screen opens.
 */
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Descubra.Core.Managers;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Square.Picasso;
using System.Threading.Tasks;

namespace Descubra.Droid.Fragments
{
    /// <summary>
    /// A full-screen sponsor slideshow that ends by switching to the main screen, unless its view
    /// is gone first.
    /// </summary>
    public class SponsorFragment : ExtFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.sponsor, container, false);
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            await SponsorsManager.Instance.SetupAsync();
            if (SponsorsManager.Instance.SponsorsQueue.Count == 0)
            {
                ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs() { Screen = "SCREEN_MAIN" });
            }
            else
            {
                // Window flags are changed through ScreenManager's current fragment's activity.
                // Adding Fullscreen and clearing ForceNotFullscreen are undone in reverse order
                // after the loop.
                ScreenManager.Instance.CurrentFragment.Activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
                ScreenManager.Instance.CurrentFragment.Activity.Window.ClearFlags(WindowManagerFlags.ForceNotFullscreen);
                (ScreenManager.Instance.CurrentFragment.Activity as AppCompatActivity).SupportActionBar.Hide();
                while (SponsorsManager.Instance.SponsorsQueue.Count > 0)
                {
                    // Dequeue removes each image as it is shown, so the loop makes a single pass;
                    // three queued images take about 12 seconds.
                    Picasso.With(Android.App.Application.Context).Load(SponsorsManager.Instance.SponsorsQueue.Dequeue()).Into(this.View.FindViewById<ImageView>(Resource.Id.sponsorImage));
                    await Task.Delay(4000);
                    // The fragment's view is gone, e.g. the app was closed during the slideshow.
                    if (this.View == null)
                    {
                        return;
                    }
                }

                ScreenManager.Instance.CurrentFragment.Activity.Window.AddFlags(WindowManagerFlags.ForceNotFullscreen);
                ScreenManager.Instance.CurrentFragment.Activity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
                (ScreenManager.Instance.CurrentFragment.Activity as AppCompatActivity).SupportActionBar.Show();
                ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs() { Screen = "SCREEN_MAIN" });
            }
        }
    }
}
