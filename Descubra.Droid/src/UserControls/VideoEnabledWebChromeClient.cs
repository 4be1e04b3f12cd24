using System;
using Android.Views;
using Android.Webkit;

namespace Descubra.Droid.UserControls
{
    /// <summary>
    /// Plays a web view's video full screen: the video's view goes into videoLayout while
    /// nonVideoLayout is hidden, and back. Without a videoLayout, full screen is refused.
    /// </summary>
    public class VideoEnabledWebChromeClient : WebChromeClient
    {
        private View _nonVideoLayout;
        private ViewGroup _videoLayout;
        private View _loadingView;
        private ICustomViewCallback _callback;

        /// <summary>
        /// Raised with true on entering full screen and false on leaving it.
        /// </summary>
        public event Action<bool> ToggledFullscreen;

        public VideoEnabledWebChromeClient(View nonVideoLayout, ViewGroup videoLayout, View loadingView)
        {
            _nonVideoLayout = nonVideoLayout;
            _videoLayout = videoLayout;
            _loadingView = loadingView;
        }

        public override View VideoLoadingProgressView
        {
            get { return _loadingView; }
        }

        public override void OnShowCustomView(View view, ICustomViewCallback callback)
        {
            if (_videoLayout == null)
            {
                callback.OnCustomViewHidden();
                return;
            }

            _callback = callback;
            if (_nonVideoLayout != null)
            {
                _nonVideoLayout.Visibility = ViewStates.Invisible;
            }
            _videoLayout.AddView(view);
            _videoLayout.Visibility = ViewStates.Visible;

            if (ToggledFullscreen != null)
                ToggledFullscreen(true);
        }

        public override void OnHideCustomView()
        {
            if (_callback == null)
            {
                return;
            }

            _videoLayout.RemoveAllViews();
            _videoLayout.Visibility = ViewStates.Invisible;
            if (_nonVideoLayout != null)
            {
                _nonVideoLayout.Visibility = ViewStates.Visible;
            }
            _callback.OnCustomViewHidden();
            _callback = null;

            if (ToggledFullscreen != null)
                ToggledFullscreen(false);
        }
    }
}
