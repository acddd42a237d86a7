/*
 * Declares a single Dispatch method that takes a menu item, its menu and the circle menu panel
 * object.
 */
using dorrono.unity.CircleMenu.MenuItems;
using UnityEngine;

namespace dorrono.unity.CircleMenu.Dispatcher
{
    public interface IMenuItemDispatcher
    {
        void Dispatch(IMenuItem menuItem, Menu menu, GameObject circleMenuPanel);
    }
}
