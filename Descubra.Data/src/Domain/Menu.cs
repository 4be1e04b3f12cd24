/*
 * Holds a menu as a list of MenuItemServiceModel entries, named here through the MenuItem alias,
 * with no logic beyond the accessor.
 */
using System.Collections.Generic;
using MenuItem = Descubra.Data.Domain.MenuItemServiceModel;

namespace Descubra.Data.Domain
{
    public class Menu
    {
        private IList<MenuItem> _menuItems;
        public IList<MenuItem> MenuItems
        {
            get { return _menuItems; }
            set { _menuItems = value; }
        }

    }
}
