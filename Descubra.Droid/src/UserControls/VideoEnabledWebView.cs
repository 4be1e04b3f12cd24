using Android.Content;
using Android.Util;
using Android.Webkit;

namespace Descubra.Droid.UserControls
{
    /// <summary>
    /// Web view of an embedded video; going full screen is handled by its
    /// VideoEnabledWebChromeClient.
    /// </summary>
    public class VideoEnabledWebView : WebView
    {
        public VideoEnabledWebView(Context context)
            : base(context)
        {
        }

        public VideoEnabledWebView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}
