/*
 * Passes every argument unchanged to ActionBarDrawerToggle and adds no behavior of its own. The
 * two ints are string resource ids, used as the content descriptions for opening and closing the
 * drawer.
 */
using Android.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;

namespace Descubra.Droid
{
    /// <summary>
    /// Drawer toggle of the main toolbar.
    /// </summary>
    public class MyActionBarDrawerToggle : ActionBarDrawerToggle
    {
        public MyActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }
    }
}
