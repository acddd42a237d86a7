/*
 * A menu root that is itself a MenuItem. SelectedItem marks which container level is open, and
 * null means the root level.
 */
using dorrono.unity.CircleMenu.MenuItems;
using System.Collections.Generic;

namespace dorrono.unity.CircleMenu
{
    public class Menu : MenuItem
    {
        public IMenuItem SelectedItem { get; set; }

        /// <summary>
        /// Returns the given item's sub-items; without an item, it returns the selected item's
        /// sub-items, or its own when nothing is selected. The list can be null if that SubItems
        /// was never set.
        /// </summary>
        public List<IMenuItem> GetMenuItems(IMenuItem menuItem = null)
        {
            List<IMenuItem> list = null;
            if(menuItem != null)
            {
                list = menuItem.SubItems;
            }
            else
            {
                if (this.SelectedItem != null)
                {
                    list = this.SelectedItem.SubItems;
                }
                else
                {
                    list = this.SubItems;
                }
            }
            
            return list;
        }
    }
}
