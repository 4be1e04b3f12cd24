/*
 * Builds the action bar of a detail screen. Init clears the bar and records an optional divider
 * color. Each Create…Button method returns a new Button with a top icon, a label, a text color and
 * the caller's click handler, but does not place it. The caller passes each result to AddButton,
 * which inserts a divider when needed and gives the button an equal share of the width. To rebuild
 * the bar, call Init first and then add the buttons again.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Descubra.Data.Resources;
using Descubra.Droid.Utils;

namespace Descubra.Droid.UserControls
{
    /// <summary>
    /// Row of equally wide action buttons (icon over label) of a detail screen.
    /// </summary>
    public class IconsBarView : LinearLayout
    {
        /// <summary>
        /// default(Color) means no dividers are drawn. Only Init sets this field, so it keeps its
        /// value until Init runs again.
        /// </summary>
        private Color _lineColor;

        public IconsBarView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Removes the buttons of an earlier build; a color other than the default draws a line of
        /// that color between the buttons.
        /// </summary>
        public void Init(Color color = default(Color))
        {
            RemoveAllViews();
            _lineColor = color;
        }

        public void AddButton(View button)
        {
            // A line goes in only before the second and later buttons. For example, three buttons
            // give the children button, line, button, line, button.
            if (ChildCount > 0 && _lineColor != default(Color))
            {
                var line = new View(Context);
                line.SetBackgroundColor(_lineColor);
                // The line is 1 pixel wide (not 1 dp) and as tall as the bar.
                AddView(line, new LinearLayout.LayoutParams(1, LinearLayout.LayoutParams.MatchParent));
            }

            // Width 0 with weight 1 makes the LinearLayout split the free width evenly. For
            // example, four buttons and three 1 px lines on a 400 px bar leave 397 px, about 99 px
            // per button.
            AddView(button, new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 1));
        }

        public View CreateCallButton(EventHandler handler, Color color)
        {
            return CreateButton(handler, color, Resource.Drawable.icon_call, Strings.ligar);
        }

        public View CreateMailButton(EventHandler handler, Color color)
        {
            return CreateButton(handler, color, Resource.Drawable.icon_mail, Strings.email);
        }

        public View CreateSiteButton(EventHandler handler, Color color)
        {
            return CreateButton(handler, color, Resource.Drawable.icon_site, Strings.site);
        }

        public View CreateMapButton(EventHandler handler, Color color)
        {
            return CreateButton(handler, color, Resource.Drawable.icon_map, Strings.mapa);
        }

        public View CreateGotoButton(EventHandler handler, Color color)
        {
            return CreateButton(handler, color, Resource.Drawable.icon_goto, Strings.ir_para);
        }

        public View CreateAudioButton(EventHandler handler, Color color)
        {
            return CreateButton(handler, color, Resource.Drawable.icon_audio, Strings.audio);
        }

        public View CreateRouteButton(EventHandler handler, Color color)
        {
            // This is the only label taken from the Android string resources instead of Strings.
            return CreateButton(handler, color, Resource.Drawable.icon_route, Resources.GetString(Resource.String.route));
        }

        private View CreateButton(EventHandler handler, Color color, int icon, string text)
        {
            var button = new Button(Context);
            button.Text = text;
            button.SetTextColor(color);
            button.Typeface = AndroidUtils.GetHelvetica(Context);
            // The icon goes in the top slot, so it sits above the text; 0 leaves the other three
            // sides empty.
            button.SetCompoundDrawablesWithIntrinsicBounds(0, icon, 0, 0);
            button.Click += handler;
            return button;
        }
    }
}
