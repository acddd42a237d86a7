/*
 * Turns a click on a menu item into behaviour. It runs the item's action unless the item is
 * already selected, then opens or leaves it as a container level, and finally hides the panel when
 * the item asks for that. CircleMenuController renders whatever level Menu.SelectedItem points to
 * afterwards.
 */
using dorrono.unity.CircleMenu.MenuItems;
using System;
using UnityEngine;

namespace dorrono.unity.CircleMenu.Dispatcher
{
    public class MenuItemDispatcher : IMenuItemDispatcher
    {
        public void Dispatch(IMenuItem menuItem, Menu menu, GameObject circleMenuPanel)
        {
            // Clicking the currently open container again does not re-run its action; it only
            // steps back in Open.
            bool isActionNeccessary = (menu.SelectedItem != menuItem);

            if (isActionNeccessary)
            {
                this.Action(menuItem, menu, circleMenuPanel);
            }

            this.Open(menuItem, menu, circleMenuPanel);

            if(menuItem.CloseOnClick)
            {
                circleMenuPanel.SetActive(false);
            }
        }

        private void Open(IMenuItem menuItem, Menu menu, GameObject circleMenuPanel)
        {

            if (menuItem.IsContainer)
            {
                // A container whose sub-items have loaded as an empty list does not open. In any
                // other status it opens.
                if (menuItem.SubItemsStatus == ESubItemsStatus.Loaded
                    && menuItem.SubItems.Count == 0)
                {
                    return;
                }

                // The old level's buttons are hidden here because the renderer only activates the
                // new level's items.
                if (menu.SelectedItem != null && menu.SelectedItem.GameObject != null)
                {
                    menu.SelectedItem.GameObject.SetActive(false);
                }
                var list = menu.GetMenuItems();
                foreach (var subItem in list)
                {
                    if (subItem.GameObject != null)
                    {
                        subItem.GameObject.SetActive(false);
                    }
                }

                // Selecting the open container again returns to its parent; selecting any other
                // container enters it.
                if (menu.SelectedItem == menuItem)
                {
                    menu.SelectedItem = menuItem.Parent;
                }
                else
                {
                    menu.SelectedItem = menuItem;
                }

                Debug.Log(menuItem.Name);
                

            }

            

        }

        public void Action(IMenuItem menuItem, Menu menu, GameObject circleMenuPanel) 
        {
            menuItem.Action(menu, circleMenuPanel);
            Debug.Log("Action: " + menuItem.Name);
        }
    }
}
