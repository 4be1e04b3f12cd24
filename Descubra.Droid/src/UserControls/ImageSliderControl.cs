/*
 * Shows a row of images that the user pages through by swiping, wrapping from the last image to
 * the first and back. Init builds one full-width ImageView per URL inside the FrgSlider container,
 * leaving the first in place and parking the others hidden one width to the right. A horizontal
 * fling seen by MyGestureDetector raises an event that starts a 500 ms ValueAnimator. Its update
 * handler moves the left margins of the current image and its neighbour together, and its end
 * handler hides the old image, parks it again and moves _currentImage. _animator and _currentImage
 * are the state these handlers share.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Descubra.Core;
using Square.Picasso;
using System;
using System.Collections.Generic;
using Android.Animation;
using Descubra.Core.Managers;
using Android.Net;
using Android.App;

namespace Descubra.Droid.UserControls
{
    public class ImageSliderControl : FrameLayout, View.IOnTouchListener
    {
        /// <summary>
        /// Only one slide runs at a time, because both directions check IsRunning before replacing
        /// this.
        /// </summary>
        private ValueAnimator _animator;
        private List<ImageView> _imageViewList;
        /// <summary>
        /// Index into _imageViewList of the image on screen; it changes only when a slide ends.
        /// </summary>
        private int _currentImage;
        private GestureDetector gdt;
        private List<String> _listImages = new List<string>();
        Context _context;
        private int _appWidth;
        private int _height;

        public ImageSliderControl(Context context)
            : base(context)
        {
            _context = context;
        }

        public ImageSliderControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _context = context;
        }

        public ImageSliderControl(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            _context = context;
        }

        /// <summary>
        /// Call this only after the layout holding FrgSlider has been inflated into this control,
        /// since the container is looked up among its children. Width and height are in pixels and
        /// set the size of every image.
        /// </summary>
        public void Init(int width, List<string> images, int height)
        {
            _imageViewList = new List<ImageView>();
            _appWidth = width;
            _listImages = images;
            _height = height;
            var container = FindViewById<FrameLayout>(Resource.Id.FrgSlider);
            for (var x = 0; x < _listImages.Count; x++)
            {
                var rl = new LinearLayout(_context);
                rl.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                container.AddView(rl);
                ImageView img = new ImageView(_context);
                img.SetOnTouchListener(this);
                var url = _listImages[x];
                // Offline, the image is read from the file OfflineManager downloaded under the
                // app's personal folder; online, Picasso loads it from the address
                // ImageHelper.TryToThumbUrl returns.
                if (OfflineManager.Instance.OfflineMode)
                {
                    img.SetImageURI(Android.Net.Uri.Parse(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded(url)));
                }
                else
                {
                    Picasso.With(Android.App.Application.Context).Load(ImageHelper.TryToThumbUrl(url)).Into(img);
                }
                LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(_appWidth, height);
                // Every image after the first starts hidden with a left margin of one width, off
                // the right edge, ready to slide in.
                if (x > 0)
                {
                    param.LeftMargin = _appWidth;
                    img.Visibility = ViewStates.Invisible;
                }
                img.LayoutParameters = param;
                img.SetScaleType(ImageView.ScaleType.CenterCrop);
                _imageViewList.Add(img);
                rl.AddView(img);
            }
            // With zero or one image no detector is made, so OnTouch returns false and swipes do
            // nothing.
            if (_listImages != null && _listImages.Count > 1)
            {
                MyGestureDetector myGestureDetector = new MyGestureDetector();
                myGestureDetector.OnLeftEvent += gestureDetector_OnLeftEvent;
                myGestureDetector.OnRightEvent += gestureDetector_OnRightEvent;
                gdt = new GestureDetector(myGestureDetector);
            }
        }

        /// <summary>
        /// Slides to the next image, which is index 0 after the last. The incoming image is shown
        /// and set one width to the right before the animation moves it in.
        /// </summary>
        void SetMarginAnimatedRight()
        {
            ImageView newImage;
            if (_currentImage < _imageViewList.Count - 1)
            {
                newImage = _imageViewList[_currentImage + 1];
            }
            else
            {
                newImage = _imageViewList[0];
            }

            newImage.Visibility = ViewStates.Visible;
            var newParams = new LinearLayout.LayoutParams(newImage.LayoutParameters);
            newParams.LeftMargin = _appWidth;
            newImage.LayoutParameters = newParams;

            if (_animator == null || !_animator.IsRunning)
            {
                // The animated value runs from 0 to -width. With width 1080, the current image's
                // margin goes from 0 to -1080 while the incoming one goes from 1080 to 0, keeping
                // the two edge to edge.
                _animator = ValueAnimator.OfInt(0, -_appWidth);
                _animator.Update += _animator_UpdateRight;
                _animator.AnimationEnd += _animator_AnimationEndRight;
                _animator.SetDuration(500);
                _animator.Start();
            }
        }

        /// <summary>
        /// Mirror of SetMarginAnimatedRight for the previous image, which is the last one when at
        /// index 0. The incoming image is first moved one width to the left, because hidden images
        /// are parked on the right.
        /// </summary>
        void SetMarginAnimatedLeft()
        {
            ImageView newImage;
            if (_currentImage > 0)
            {
                newImage = _imageViewList[_currentImage - 1];
            }
            else
            {
                newImage = _imageViewList[_imageViewList.Count - 1];
            }

            newImage.Visibility = ViewStates.Visible;
            var newParams = new LinearLayout.LayoutParams(newImage.LayoutParameters);
            newParams.LeftMargin = -_appWidth;
            newImage.LayoutParameters = newParams;

            if (_animator == null || !_animator.IsRunning)
            {
                // The value runs from 0 to width, so the current image leaves to the right while
                // the incoming one moves from -width to 0.
                _animator = ValueAnimator.OfInt(0, _appWidth);
                _animator.Update += _animator_UpdateLeft;
                _animator.AnimationEnd += _animator_AnimationEndLeft;
                _animator.SetDuration(500);
                _animator.Start();
            }
        }

        /// <summary>
        /// Removing both handlers keeps this animator from driving later slides. The old image is
        /// hidden and parked one width to the right, and the index advances and wraps, so with
        /// three images 2 becomes 0.
        /// </summary>
        private void _animator_AnimationEndRight(object sender, EventArgs e)
        {
            _animator.Update -= _animator_UpdateRight;
            _animator.AnimationEnd -= _animator_AnimationEndRight;
            View tempView = _imageViewList[_currentImage];
            tempView.Visibility = ViewStates.Invisible;
            var tempParams = new LinearLayout.LayoutParams(tempView.LayoutParameters);
            tempParams.LeftMargin = _appWidth;
            tempView.LayoutParameters = tempParams;
            _currentImage++;
            if (_currentImage == _imageViewList.Count)
            {
                _currentImage = 0;
            }

        }

        /// <summary>
        /// Picks the same neighbour as SetMarginAnimatedRight and sets both margins from one
        /// animated value, so the pair stays exactly one width apart on every frame.
        /// </summary>
        private void _animator_UpdateRight(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {

            View tempView = _imageViewList[_currentImage];
            ImageView newImage;
            if (_currentImage < _imageViewList.Count - 1)
            {
                newImage = _imageViewList[_currentImage + 1];
            }
            else
            {
                newImage = _imageViewList[0];
            }
            var tempParams = new LinearLayout.LayoutParams(tempView.LayoutParameters);
            tempParams.LeftMargin = (int)e.Animation.AnimatedValue;
            tempView.LayoutParameters = tempParams;
            var newParams = new LinearLayout.LayoutParams(newImage.LayoutParameters);
            newParams.LeftMargin = _appWidth + ((int)e.Animation.AnimatedValue);
            newImage.LayoutParameters = newParams;
        }

        /// <summary>
        /// Left-direction counterpart: the incoming margin is -width plus the value, which reaches
        /// 0 as the value reaches width.
        /// </summary>
        private void _animator_UpdateLeft(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {

            View tempView = _imageViewList[_currentImage];
            ImageView newImage;
            if (_currentImage > 0)
            {
                newImage = _imageViewList[_currentImage - 1];
            }
            else
            {
                newImage = _imageViewList[_imageViewList.Count - 1];
            }
            var tempParams = new LinearLayout.LayoutParams(tempView.LayoutParameters);
            tempParams.LeftMargin = (int)e.Animation.AnimatedValue;
            tempView.LayoutParameters = tempParams;
            var newParams = new LinearLayout.LayoutParams(newImage.LayoutParameters);
            newParams.LeftMargin = -_appWidth + ((int)e.Animation.AnimatedValue);
            newImage.LayoutParameters = newParams;
        }

        /// <summary>
        /// Hides the image that slid out and parks it on the right like every other hidden image,
        /// then steps the index back, so from 0 it wraps to the last.
        /// </summary>
        private void _animator_AnimationEndLeft(object sender, EventArgs e)
        {
            _animator.Update -= _animator_UpdateLeft;
            _animator.AnimationEnd -= _animator_AnimationEndLeft;
            View tempView = _imageViewList[_currentImage];
            tempView.Visibility = ViewStates.Invisible;
            var tempParams = new LinearLayout.LayoutParams(tempView.LayoutParameters);
            tempParams.LeftMargin = _appWidth;
            tempView.LayoutParameters = tempParams;
            _currentImage--;
            if (_currentImage == -1)
            {
                _currentImage = _imageViewList.Count - 1;
            }
        }


        /// <summary>
        /// A left-to-right fling shows the previous image; a right-to-left fling, handled below,
        /// shows the next.
        /// </summary>
        private void gestureDetector_OnRightEvent(object sender, EventArgs e)
        {
            SetMarginAnimatedLeft();
        }

        private void gestureDetector_OnLeftEvent(object sender, EventArgs e)
        {
            SetMarginAnimatedRight();
        }

        /// <summary>
        /// Returning true once the detector accepts the down event keeps the rest of the touch
        /// sequence coming to this listener, and the detector needs that sequence to see a fling.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {

            if (gdt != null && gdt.OnTouchEvent(e))
            {
                return true;
            }


            return false;
        }

    }

    /// <summary>
    /// Turns a fling into a left or right event when it is mostly horizontal, long enough and fast
    /// enough. Distances are in pixels and velocity in pixels per second.
    /// </summary>
    class MyGestureDetector : GestureDetector.SimpleOnGestureListener
    {
        private static int SWIPE_MIN_DISTANCE = 60;
        private static int SWIPE_MAX_OFF_PATH = 150;
        private static int SWIPE_THRESHOLD_VELOCITY = 200;
        public event EventHandler OnLeftEvent;
        public event EventHandler OnRightEvent;


        /// <summary>
        /// Returning true here makes the detector consume the down event, so OnTouch keeps
        /// receiving the gesture.
        /// </summary>
        public override bool OnDown(MotionEvent e)
        {
            Console.WriteLine((int)e.GetX());
            Console.WriteLine((int)e.GetY());
            return true;
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            try
            {
                // A fling that drifts more than 150 pixels vertically is ignored. Otherwise, a
                // fling from x 500 to x 420 at 300 px/s moves 80 pixels leftward, which is above
                // 60, and raises OnLeftEvent.
                if (Math.Abs(e1.GetY() - e2.GetY()) > SWIPE_MAX_OFF_PATH)
                {
                    return false;
                }

                // right to left swipe
                if (e1.GetX() - e2.GetX() > SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > SWIPE_THRESHOLD_VELOCITY)
                {
                    if (OnLeftEvent != null)
                    {
                        OnLeftEvent(this, EventArgs.Empty);
                    }
                }
                else if (e2.GetX() - e1.GetX() > SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > SWIPE_THRESHOLD_VELOCITY)
                {
                    if (OnRightEvent != null)
                    {
                        OnRightEvent(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // The result is false whether or not an event was raised; any exception above is
            // written to the console instead of propagating.
            return false;
        }
    }
}
