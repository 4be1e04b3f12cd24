/*
 * Describes menu entries that nest into a tree through their Children list, each tagged with a
 * MenuItemType and a free-form Parameters string.
 */
using System;
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public enum MenuItemType
    {
        /// <summary>
        /// As the zero value, this is what Type reads when it is never set.
        /// </summary>
        Undefinied = 0,
        Shopping,
        Activities
    }

    public class MenuItemServiceModel
    {
        public string Icon { get; set; }
        public string Name { get; set; }
        public MenuItemType Type { get; set; }
        public string Parameters { get; set; }
        public List<MenuItemServiceModel> Children { get; set; }
    }
}
