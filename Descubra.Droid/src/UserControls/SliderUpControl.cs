/*
 * Lets the user drag a panel up and down by its handle. The panel's top margin runs from 0, fully
 * up, to end, the distance between the panel's bottom and the handle's bottom. The constructor
 * registers as the handle's touch listener and sets the margin to end. Moves follow the finger
 * within that range, and on release a 500 ms animation snaps the panel to one end. GetEndMargin
 * reads the views' current positions, so end is recomputed on every touch.
 */
using Android.Animation;
using Android.App;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Threading;

namespace Descubra.Droid.UserControls
{
    class SliderUpControl : Java.Lang.Object, View.IOnTouchListener
    {
        float _initialY;
        float _deltaY;
        private ValueAnimator _animator;
        private float _startY;
        LinearLayout _slider, _sliderButton;
        Fragment _fragment;

        public SliderUpControl(Fragment fragment, LinearLayout slider, LinearLayout sliderButton)
        {
            _fragment = fragment;
            _slider = slider;
            _sliderButton = sliderButton;
            sliderButton.SetOnTouchListener(this);
            SetMarginTop(GetEndMargin());
        }


        public bool OnTouch(View v, MotionEvent e)
        {
            Thread.Sleep(16);
            int end = GetEndMargin();
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    DisplayMetrics metrics = new DisplayMetrics();
                    _fragment.Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
                    int remainingScreenHeight = metrics.HeightPixels - _slider.Bottom;
                    // _startY offsets the finger's position so that, on a move, RawY minus _startY
                    // gives the new top margin.
                    _startY = e.GetY() + remainingScreenHeight;
                    _deltaY = 0;
                    _initialY = e.RawY;
                    break;
                case MotionEventActions.Move:
                    // Clamped to the range: with end 800, a value of 900 gives 800 and -20 gives
                    // 0.
                    int margin = (int)(e.RawY - _startY);
                    if (margin < 0)
                    {
                        margin = 0;
                    }
                    if (margin > end)
                    {
                        margin = end;
                    }
                    SetMarginTop(margin);
                    break;
                case MotionEventActions.Up:
                    int currentMargin = ((ViewGroup.MarginLayoutParams)_slider.LayoutParameters).TopMargin;
                    // At either end the touch counts as a tap and sends the panel to the other
                    // end. Otherwise the drag direction decides: from RawY 1000 to 1100 the delta
                    // is 100, so the panel goes to end, while any upward or zero delta opens it to
                    // 0.
                    if (currentMargin == 0)
                    {
                        SetMarginAnimatedTop(end);
                        return true;
                    }
                    else if (currentMargin == end)
                    {
                        SetMarginAnimatedTop(0);
                        return true;
                    }
                    _deltaY = e.RawY - _initialY;
                    if (_deltaY > 0)
                    {
                        SetMarginAnimatedTop(end);
                    }
                    else
                    {
                        SetMarginAnimatedTop(0);
                    }
                    break;
            }

            return true;
        }

        private int GetEndMargin()
        {
            return _slider.Bottom - _sliderButton.Bottom;
        }

        private void SetMarginAnimatedTop(int end)
        {
            // Each call starts a new animator from the current margin without stopping one that is
            // already running.
            int start = ((ViewGroup.MarginLayoutParams)_slider.LayoutParameters).TopMargin;

            _animator = ValueAnimator.OfInt(start, end);
            _animator.Update += animator_Update;
            _animator.AnimationEnd += animator_AnimationEnd;
            _animator.SetDuration(500);
            _animator.Start();
        }

        void animator_AnimationEnd(object sender, System.EventArgs e)
        {
            // The animator that ended, which a later one may have replaced in _animator.
            var animator = (ValueAnimator)sender;
            animator.Update -= animator_Update;
            animator.AnimationEnd -= animator_AnimationEnd;
        }

        private void SetMarginTop(int margin)
        {
            // Each call replaces the panel's layout params, so its size becomes match-parent and
            // only the top margin is set.
            FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.MatchParent, GravityFlags.NoGravity);
            layoutParams.SetMargins(0, margin, 0, 0);
            _slider.LayoutParameters = layoutParams;
        }

        void animator_Update(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            SetMarginTop((int)e.Animation.AnimatedValue);
        }
    }
}
