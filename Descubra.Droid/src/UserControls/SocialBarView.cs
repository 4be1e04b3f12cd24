using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Descubra.Data.Domain;
using Square.Picasso;

namespace Descubra.Droid.UserControls
{
    /// <summary>
    /// Row of social network buttons under the drawer menu; each shows its network's icon.
    /// </summary>
    public class SocialBarView : LinearLayout
    {
        public SocialBarView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Removes the buttons of an earlier build.
        /// </summary>
        public void Init()
        {
            RemoveAllViews();
        }

        public View CreateSocialButton(Action action, SocialNetwork socialNetwork)
        {
            var button = new ImageView(Context);
            button.ContentDescription = socialNetwork.Name;

            if (!string.IsNullOrEmpty(socialNetwork.Icon))
            {
                Picasso.With(Context).Load(socialNetwork.Icon).Into(button);
            }

            button.Click += (sender, e) => action();
            return button;
        }

        public void AddButton(View button)
        {
            AddView(button);
        }
    }
}
