using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.Views;
using Descubra.Data.Resources;
using Lorvolia.SD.PCL.Utils.Web;

namespace Descubra.Droid.Utils
{
    /// <summary>
    /// App-wide helpers: the loading indicator, the app's font, the connectivity check and its
    /// dialogs. MAINACTIVITY must be set before any of them is used.
    /// </summary>
    public static class AndroidUtils
    {
        public static Resources RESOURCES;
        public static Activity MAINACTIVITY;

        public static void ShowLoading(bool show)
        {
            MAINACTIVITY.FindViewById<View>(Resource.Id.loading_layout).Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// The system's family of that name, so no font file has to ship with the app.
        /// </summary>
        public static Typeface GetHelvetica(Context context, bool bold = false)
        {
            return Typeface.Create("helvetica", bold ? TypefaceStyle.Bold : TypefaceStyle.Normal);
        }

        public static void ShowOnlineOnlyDialog()
        {
            ShowDialog(Strings.necessita_internet);
        }

        public static void ShowTurnOnInternetDialog()
        {
            ShowDialog(Strings.sem_internet);
        }

        /// <summary>
        /// Stores the result where the data managers read it, so they use the stored copies while
        /// there is no connection.
        /// </summary>
        public static void CheckInternetConnection()
        {
            ConnectivityHelper.ConnectedToInternet = IsNetworkConnected(MAINACTIVITY);

            if (ConnectivityHelper.ConnectedToInternet == false)
            {
                ShowTurnOnInternetDialog();
            }
        }

        public static bool IsNetworkConnected(Context context)
        {
            var connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            var networkInfo = connectivityManager.ActiveNetworkInfo;
            return networkInfo != null && networkInfo.IsConnected;
        }

        private static void ShowDialog(string message)
        {
            new AlertDialog.Builder(MAINACTIVITY).SetMessage(message).SetPositiveButton("OK", delegate { }).Show();
        }
    }
}
