using System;
using Android.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;

namespace Descubra.Droid
{
    /// <summary>
    /// Drawer toggle of the main toolbar that also reports the drawer's opening, closing, sliding
    /// and state changes as events.
    /// </summary>
    public class MyActionBarDrawerToggle : ActionBarDrawerToggle
    {
        public event EventHandler<ActionBarDrawerEventArgs> DrawerOpened;
        public event EventHandler<ActionBarDrawerEventArgs> DrawerClosed;
        public event EventHandler<ActionBarDrawerEventArgs> DrawerSlide;
        public event EventHandler<ActionBarDrawerEventArgs> DrawerStateChanged;

        public MyActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }

        public override void OnDrawerOpened(View drawerView)
        {
            base.OnDrawerOpened(drawerView);
            if (DrawerOpened != null)
                DrawerOpened(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
        }

        public override void OnDrawerClosed(View drawerView)
        {
            base.OnDrawerClosed(drawerView);
            if (DrawerClosed != null)
                DrawerClosed(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
        }

        public override void OnDrawerSlide(View drawerView, float slideOffset)
        {
            base.OnDrawerSlide(drawerView, slideOffset);
            if (DrawerSlide != null)
                DrawerSlide(this, new ActionBarDrawerEventArgs { DrawerView = drawerView, SlideOffset = slideOffset });
        }

        public override void OnDrawerStateChanged(int newState)
        {
            base.OnDrawerStateChanged(newState);
            if (DrawerStateChanged != null)
                DrawerStateChanged(this, new ActionBarDrawerEventArgs { NewState = newState });
        }
    }
}
